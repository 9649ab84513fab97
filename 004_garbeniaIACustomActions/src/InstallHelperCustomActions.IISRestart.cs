/*
 * Custom action that builds an InstallHelper over the wrapped session and calls its IISRestart
 * method. Success is returned once that call comes back.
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
        #region IISRestart
        [CustomAction]
        public static ActionResult IISRestart(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return IISRestartImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult IISRestartImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                installHelper.IISRestart();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // The message text names iisreset. The exception itself is logged and then
                // rethrown unchanged, so the action still fails.
                log.ErrorFormat("Error Restarting IIS (iisreset). :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
