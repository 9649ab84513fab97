/*
 * Custom action that creates an InstallHelper over the wrapped session and calls
 * LaunchGetCrossGradeLicense. The same wrapper object is given as both ILog and ISession, and any
 * exception is logged and then rethrown.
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
        #region GetCrossGradeLicense
        [CustomAction]
        public static ActionResult GetCrossGradeLicense(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetCrossGradeLicenseImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetCrossGradeLicenseImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // Success is returned as soon as this call returns without throwing.
                installHelper.LaunchGetCrossGradeLicense();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Getting Cross Grade License. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
