/*
 * Custom action that removes application pools named in a fixed array, which holds one name, by
 * calling InstallHelper.RemoveApplicationPool for each entry.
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
        #region RemoveApplicationPools
        [CustomAction]
        public static ActionResult RemoveApplicationPools(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return RemoveApplicationPoolsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult RemoveApplicationPoolsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // The list is written into the code and not read from the session, so adding a
                // pool to remove means extending this array.
                string[] appPoolArray = { "IntelliM" };

                foreach (var appPoolValue in appPoolArray)
                {
                    // If the removal throws, the exception is logged below and rethrown, and no
                    // later entries would be processed.
                    installHelper.RemoveApplicationPool(appPoolValue);
                }
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Removing Application Pools. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
