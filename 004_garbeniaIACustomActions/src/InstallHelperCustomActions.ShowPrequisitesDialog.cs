/*
 * Custom action that creates an InstallHelper over the wrapped session and calls
 * ShowPrequisitesDialog. Success is returned once that call returns. Any exception is logged and
 * then rethrown.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using Microsoft.Deployment.WindowsInstaller;
using garbenia.IA.InstallHelper;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region ShowPrequisitesDialog
        [CustomAction]
        public static ActionResult ShowPrequisitesDialog(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return ShowPrequisitesDialogImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult ShowPrequisitesDialogImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // This call blocks the action until ShowPrequisitesDialog returns, so the next
                // action runs only after it.
                installHelper.ShowPrequisitesDialog();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Showing Prequistes Dialog. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
