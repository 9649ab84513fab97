/*
 * Custom action that shows a fixed informational message box with a single OK button, through
 * MessageBoxWrapper. The session properties play no part in it, and the log is written only if
 * showing the box throws.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using Microsoft.Deployment.WindowsInstaller;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region MessageBox
        [CustomAction]
        public static ActionResult MessageBox(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return MessageBoxImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult MessageBoxImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // The text and caption are constants, so every run shows the same message whatever
                // the session holds.
                var messageText = "This setup will perform an upgrade of garbenia. No data will be lost.";
                var messageCaption = "garbenia Update";

                var messageBox = new MessageBoxWrapper();
                // Success is returned after Show returns. The button the user presses is not
                // examined.
                messageBox.Show(messageText, messageCaption, MessageBoxButtons.OK);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error showing Mesage Box. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
