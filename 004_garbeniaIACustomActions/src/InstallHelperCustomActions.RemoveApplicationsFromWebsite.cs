/*
 * Custom action that walks a fixed list of two application pool names and, for each one, asks
 * InstallHelper to remove the IIS applications assigned to that pool from the website.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using Microsoft.Deployment.WindowsInstaller;
using garbenia.IA.InstallHelper;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region RemoveApplicationsFromWebsite
        [CustomAction]
        public static ActionResult RemoveApplicationsFromWebsite(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return RemoveApplicationsFromWebsiteImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult RemoveApplicationsFromWebsiteImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // The array is called a pool list, and it holds pool names, not application names.
                // The entries are processed in the order written.
                string[] appPoolArray = { "IntelliM", "ASP.NET v4.0" };

                foreach (var appPoolValue in appPoolArray)
                {
                    // The log is passed again here even though the helper was already built with
                    // it. An exception from the first pool stops the second from being processed.
                    installHelper.RemoveIISApplicationfromApplicationPool(log, appPoolValue);
                }
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Removing Applications from Website for selected Pools. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
