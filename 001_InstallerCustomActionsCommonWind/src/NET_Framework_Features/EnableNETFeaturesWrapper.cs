/*
 * Enables the .NET Framework 3.5 Windows feature during installation by running DISM against the
 * online image, and builds per-OS manual instructions shown in a message box for when the user
 * must do it by hand. InstallNET35Feature reads the DISM_EXE entry from the installer session and
 * picks the DISM executable and arguments by Windows version. It then runs DISM, waits for it, and
 * writes its result back to the session as NET__INSTALL_RESULT. The instructions path is
 * independent: it reads only SystemInfo.Version and touches no session state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using InstallerCustomActions.Common.WindowsFeatures.OSVersionEx;
using Microsoft.Win32;
using log4net;

namespace InstallerCustomActions.Common.WindowsFeatures.NET_Framework_Features
{
    
	public class EnableNETFeaturesWrapper : IEnableNETFeatures
	{
		#region --- Variables ---

		private readonly ILog _log;
        private readonly ISession _session;
		/// <summary>
		/// Holds -1 until DISM has been run, and keeps that value if an exception stops the install
		/// before Start returns.
		/// </summary>
		private int _net35FeatureInstallResult = -1;
		#endregion

		#region --- Constructors ---
		/// <summary>
		/// The session is the installer's property bag, read for DISM_EXE and written with the
		/// install result.
		/// </summary>
		public EnableNETFeaturesWrapper(ILog log, ISession session)
		{
		    this._log = log;
		    _session = session;
		}

		#endregion

		#region --- IEnableNETFeatures members ---

		public void InstallNET35Feature()
		{
            ExecuteProcess ep = new ExecuteProcess();
			string dismPath = _session["DISM_EXE"];
			string processToRun = String.Empty;
			string arguments = String.Empty;

		    // The older versions listed here get no DISM call; the method returns with the field
		    // and the session untouched.
		    if (SystemInfo.Version == WindowsVersion.WindowsXP
		        || SystemInfo.Version == WindowsVersion.WindowsServer2003
		        || SystemInfo.Version == WindowsVersion.WindowsVista
		        || SystemInfo.Version == WindowsVersion.WindowsServer2003R2)
		    {
                _log.Debug("Not attempting to install .NET Framework 3.51 as this OS uses an installer instead of Windows Feature");
                return;
            }

            try
            {
                _log.Debug("Installing .NET Framework 3.5.1");

                // Prefers dism.exe in the system directory; otherwise the bare name is passed on
                // for the launcher to resolve. The session's DISM_EXE path is used only if these
                // file checks throw, and then only when that file exists; otherwise processToRun
                // stays empty.
                try
                {
                    if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")))
                    {
                        processToRun = Path.Combine(Environment.SystemDirectory, "dism.exe");
                    }
                    else
                    {
                        processToRun = "dism";
                    }
                }
                catch
                {
                    if (File.Exists(dismPath))
                    {
                        processToRun = _session["DISM_EXE"];
                    }
                }

                // For these four versions, the servicing policy key is created if missing and its
                // RepairContentServerSource value is set to 2 before DISM runs. The /all switch is
                // added so that DISM also enables the feature's parent features.
                if (SystemInfo.Version == WindowsVersion.Windows8 
                    || SystemInfo.Version == WindowsVersion.Windows81
                    || SystemInfo.Version == WindowsVersion.WindowsServer2012
                    || SystemInfo.Version == WindowsVersion.WindowsServer2012R2)
                {
                    var ServicingKey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Servicing";
                    var key = Registry.LocalMachine.CreateSubKey(ServicingKey);
                    key?.SetValue("RepairContentServerSource", 2, RegistryValueKind.DWord);
                    key.Flush();
                    key.Close();

                    // The DISM log goes to NET35Feature.log in the current user's temp folder, and
                    // /norestart keeps DISM from rebooting the machine.
                    arguments = string.Format(@"/online /norestart /logpath:""{0}"" /enable-feature /featurename:NetFx3 /all",Path.Combine(Path.GetTempPath(), "NET35Feature.log"));

                }
                else
                {
                    arguments = string.Format(@"/online /norestart /logpath:""{0}"" /enable-feature /featurename:NetFx3",Path.Combine(Path.GetTempPath(), "NET35Feature.log"));
                }
                // Blocks until the process exits because waitForExit is true. The returned int is
                // both logged and stored in the session as a string; for example, 0 becomes "0".
                _net35FeatureInstallResult = ep.Start(processToRun, arguments, true);
                _session["NET__INSTALL_RESULT"] = _net35FeatureInstallResult.ToString();
                
			    _log.DebugFormat(".NET Install result is {0}", _net35FeatureInstallResult.ToString());
			}
			catch (Exception ex)
			{
				// Failures are logged at debug level and swallowed, so callers can only detect
				// them through the session value, which stays unset if the failure comes before
				// Start returns.
				_log.DebugFormat("InstallNET35Feature Error: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Joins the instruction lines with newlines into one message and shows it with a single OK
		/// button, then returns the result of that dialog.
		/// </summary>
		public DialogResult LaunchInstallNET35FrameworkInstructions()
		{
			MessageBoxWrapper messageDisplayer = new MessageBoxWrapper();
			var caption = "WARNING! Microsoft .NET Framework 3.5.1 is required to continue..";

			List<string> instructions = InstallNET35FrameworkInstructions;
			var message = string.Join(Environment.NewLine, instructions);
			return messageDisplayer.Show(message, caption, MessageBoxButtons.OK);
		}
		/// <summary>
		/// Builds a new list on each read, chosen by SystemInfo.Version. Server 2012 and 2012 R2,
		/// 2008 and 2008 R2, Windows 7 and Windows 8/8.1 get the heading line plus numbered steps.
		/// XP, Server 2003, Vista and any other version get a fresh single-element list.
		/// </summary>
		private List<string> InstallNET35FrameworkInstructions {
			get
			{
				List<string> instructions = new List<string>();
				instructions.Add("To install .NET Framework 3.5.1, please follow the instructions below:");				
				if(SystemInfo.Version == WindowsVersion.WindowsServer2012 || SystemInfo.Version == WindowsVersion.WindowsServer2012R2)
				{
					instructions.Add(" 1. Open Windows Server Manager, click on the Dashboard, and select \"(2) Add roles and features\".");
					instructions.Add(" 2. Click the 'Next' button on the optional \"Before you begin\" page if it is displayed.");
					instructions.Add(" 3. Ensure that the\"Role-based or feature-based installed\" radio button is selected, and click the 'Next' button.");
					instructions.Add(" 4. Ensure that your server is selected, and click the 'Next' button to go to the 'Server Roles' page.");
					instructions.Add(" 5. At the 'Server Roles' page, click the 'Next' button to go to the 'Features' page.");
					instructions.Add(" 6. At the 'Features' page, check the '.NET Framework 3.5 Features' checkbox and click the 'Next' button.");
					instructions.Add("    IMPORTANT: At the 'Confirm installation selections' page, if there is a yellow text box at the top that is asking");
					instructions.Add("        \"Do you need to specify an alternate source path? ...\"");
					instructions.Add("    Then insert your Windows installation media/DVD and click the 'Specify an alternate source path' link at the bottom of the page");
					instructions.Add(" 7. Click the 'Install' button to complete the installation.");
					return instructions;
				}
				if (SystemInfo.Version == WindowsVersion.WindowsXP)
				{
					// XP gets no heading, only a pointer to the standalone installers.
					return new List<string> {" Please Download the .NET 3.5 and .NET 4.0 Installers from Microsoft's website and install them."};
				}
				if (SystemInfo.Version == WindowsVersion.WindowsServer2003 || SystemInfo.Version == WindowsVersion.WindowsServer2003R2)
				{
					// Returned as one element with embedded newlines, so the caller's join adds
					// nothing and the text still spans several lines.
					return new List<string> { 
				    "To install .NET Framework 3.5.1, please follow the instructions below:" + Environment.NewLine +
					" 1. Open the Windows Control Panel." + Environment.NewLine +
					" 2. Go to Add/Remove Programs." + Environment.NewLine +
					" 3. Open Add/Remove Windows Components"};
				}
				if(SystemInfo.Version == WindowsVersion.WindowsServer2008 || SystemInfo.Version == WindowsVersion.WindowsServer2008R2)
				{
					instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
					instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
					instructions.Add(" 3. Select the 'Features' item in the tree view on the left.");
					instructions.Add(" 4. Click the 'Add Features' link in the right side viewing pane.");
					instructions.Add(" 5. Check the '.NET Framework 3.5.1 Features' checkbox.");
					instructions.Add(" 6. Click the 'Install' button to complete the installation.");
					return instructions;
				}
				if(SystemInfo.Version == WindowsVersion.Windows7)
				{
					instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
					instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
					instructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
					instructions.Add(" 4. Select the 'Microsoft .NET Framework 3.5.1' checkbox.");
					instructions.Add(" 5. Click the 'OK' button complete the installation.");
					return instructions;
				}
				if(SystemInfo.Version == WindowsVersion.Windows8 || SystemInfo.Version == WindowsVersion.Windows81)
				{
					instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
					instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
					instructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
					instructions.Add(" 4. Select the '.NET Framework 3.5 (includes .NET 2.0 and 3.0)' checkbox.");
					instructions.Add(" 5. Click the 'OK' button complete the installation.");
					return instructions;
				}
				if(SystemInfo.Version == WindowsVersion.WindowsVista)
				{
					return new List<string> {
				    "To install .NET Framework 3.5.1, please follow the instructions below:" + Environment.NewLine +
					" 1.Open the Control Panel." + Environment.NewLine +
					" 2. Go to Programs and Features." + Environment.NewLine +
					" 3. Turn Windows Features On or Off."};
				}
				// Fallback for every version not matched above.
				return new List<string> {
				    "To install .NET Framework 3.5.1, please follow the instructions below:" + Environment.NewLine +
					" 1. Open the Windows Control Panel." + Environment.NewLine +
					" 2. Go to Add/Remove Programs." };
			}
		}
		#endregion
	}
}
