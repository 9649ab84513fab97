/*
 * Contract for installing IIS and ASP.NET, or showing IIS install instructions as a dialog.
 */
using System.Windows.Forms;

namespace InstallerCustomActions.Common.WindowsFeatures.IIS
{
    interface IIIS
    {
        void InstallIIS();

        void InstallASPNET();

        DialogResult LaunchInstallIISInstructions();
    }
}
