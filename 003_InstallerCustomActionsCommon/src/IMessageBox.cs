/*
 * Shows a Windows Forms message box and returns the clicked result.
 */
using System.Windows.Forms;

namespace InstallerCustomActions.Common
{
    public interface IMessageBox
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons);
    }
}
