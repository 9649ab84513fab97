using System.Windows.Forms;

namespace InstallerCustomActions.Common
{
    // wrapper class to allow us to use MessageBox in custom actions
    public class MessageBoxWrapper : IMessageBox
    {
        /// <summary>
        /// Shows a modal box from the custom action process; the result is returned so callers can
        /// act on the button pressed.
        /// </summary>
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text ,caption, buttons);
        }
    }
}
