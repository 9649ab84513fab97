/*
 * Contract for installing the .NET 3.5 feature or showing manual install instructions.
 */
using System.Windows.Forms;

namespace InstallerCustomActions.Common.WindowsFeatures.NET_Framework_Features
{
	internal interface IEnableNETFeatures
	{
		void InstallNET35Feature();
		DialogResult LaunchInstallNET35FrameworkInstructions();

	}
}
