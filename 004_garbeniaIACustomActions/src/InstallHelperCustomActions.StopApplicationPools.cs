/*
 * Custom action that stops three application pools named in the code, one at a time, through
 * InstallHelper.StopApplicationPool. It uses the same list and order as RecycleApplicationPools.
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
        #region StopApplicationPools
        [CustomAction]
        public static ActionResult StopApplicationPools(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return StopApplicationPoolsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult StopApplicationPoolsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // The pool names are constants and are not taken from a session property, unlike
                // ConfigureApplicationPools, which reads APPLICATION_POOLS.
                string[] appPoolArray = { "ASP.NET v4.0", "IntelliM", "WebHal" };

                foreach (var appPool in appPoolArray)
                {
                    // The first pool that throws ends the loop. Its exception is logged and
                    // rethrown, and the later pools are left unchanged.
                    installHelper.StopApplicationPool(appPool);
                }

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Stopping Application Pools. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
