/*
 * Exposes Windows Installer custom actions that enable MSMQ and .NET 3.5, turn on Windows optional
 * features, write a per-user registry value for SQL Server, check for a pending reboot, and run
 * firewall commands. Each [CustomAction] entry point wraps the MSI Session in one SessionWrapper
 * and passes that same object both as the log4net logger and as the ISession to a matching public
 * ...Impl method, so the Impl methods can be driven with other ILog and ISession implementations.
 * The Impl methods read installer properties through the session indexer. Seven of the eight Impl
 * methods log and rethrow any exception; EnableWindowsFeaturesImpl has no catch and returns
 * Failure for its own error cases.
 */
namespace InstallerCustomActions.Common.WindowsFeatures
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Microsoft.Deployment.WindowsInstaller;

    public class EnableWindowsFeaturesCustomAction
    {
        /// <summary>
        /// Compared against both MSMQ_INSTALL_RESULT and NET__INSTALL_RESULT, so the MSMQ and .NET
        /// 3.5 actions recognise the same result code.
        /// </summary>
        private const int MSMQNeedsReboot = 3010;

        /// <summary>
        /// Used only by MSMQInstalled to test whether the MSMQ runtime DLL can be loaded into this
        /// process.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// The wrapper serves as both logger and session, so the Impl method below gets one object
        /// for both parameters.
        /// </summary>
        [CustomAction]
        public static ActionResult EnableMSMQ(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return EnableMSMQImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Installs MSMQ through MSMQWrapper, then reads MSMQ_INSTALL_RESULT from the session.
        /// Every path that does not throw returns Success; the result only decides whether install
        /// instructions are launched.
        /// </summary>
        public static ActionResult EnableMSMQImpl(log4net.ILog log, ISession session)
        {
            try
            {
                InstallerCommon.UpdateProgressMessage(session, "EnableMSMQ", "", "Installing Microsoft Message Queueing Service...");
                MSMQ.MSMQWrapper msmqObj = new MSMQ.MSMQWrapper(log,session);
                msmqObj.InstallMSMQ();

                // Convert.ToInt32 turns a null property into 0, and non-numeric text throws
                // FormatException, which the catch logs and rethrows. A MSMQNeedsReboot result
                // returns at once and skips the mqrt.dll probe and the instructions.
                if (Convert.ToInt32(session["MSMQ_INSTALL_RESULT"]) == MSMQNeedsReboot)
                {
                    return ActionResult.Success;
                }

                // Any other result, e.g. 0, falls through to the DLL probe, and the instructions
                // are launched only if mqrt.dll cannot be loaded.
                if (!MSMQInstalled)
                {
                    msmqObj.LaunchInstallMSMQInstructions();
                }

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error enabling MSMQ on the System. :\n{0}", e);
                throw;
            }
        }

        [CustomAction]
        public static ActionResult EnableNET35Feature(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return EnableNET35FeatureImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Same shape as EnableMSMQImpl, except that the decision rests only on NET__INSTALL_RESULT
        /// and nothing on the machine is probed.
        /// </summary>
        public static ActionResult EnableNET35FeatureImpl(log4net.ILog log, ISession session)
        {
            try
            {
                InstallerCommon.UpdateProgressMessage(session, "EnableNET35Feature", "", "Installing Microsoft .NET Framework 3.5.1...");

                NET_Framework_Features.EnableNETFeaturesWrapper EnableNETFeatures = new NET_Framework_Features.EnableNETFeaturesWrapper(log, session);
                EnableNETFeatures.InstallNET35Feature();

                // Any positive result but 3010 (installed, restart pending) shows the manual
                // instructions. The action still returns Success either way.
                int net35InstallResult = Convert.ToInt32(session["NET__INSTALL_RESULT"]);
                // For example, 1 or 1603 launches the instructions, while 0, -1 and 3010 do not.
                if (net35InstallResult > 0 && net35InstallResult != MSMQNeedsReboot)
                {
                    EnableNETFeatures.LaunchInstallNET35FrameworkInstructions();
                }

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error enabling Microsoft .NET Framework 3.5.1. :\n{0}", e);
                throw;
            }
        }

        [CustomAction]
        public static ActionResult EnableWindowsFeatures(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return EnableWindowsFeaturesImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Exceptions from WindowsFeature are neither caught nor logged here; they propagate to the
        /// installer. Failure is returned when the OS maps to no supported version or when
        /// EnableFeatures reports false.
        /// </summary>
        public static ActionResult EnableWindowsFeaturesImpl(log4net.ILog log, ISession session)
        {
            log.DebugFormat("+InstallerCustomActions.Common.WindowsFeatures EnableFeatureImpl");
            
            InstallerCommon.UpdateProgressMessage(session, "EnableWindowsFeatures", "", "Enabling necessary Windows features...");

            var featureObj = new WindowsFeature(log, session);
            // Returns Failure before any feature work starts; EnableFeatures repeats the same
            // check.
            if (!featureObj.IsOSSupported)
            {
                log.ErrorFormat("Enable Windows Features custom action does not support this OS: {0}", Environment.OSVersion.VersionString);
                return ActionResult.Failure;
            }

           // True when every requested feature ends up enabled on the DISM path, and always true
           // on the pkgmgr path.
           bool retVal =  featureObj.EnableFeatures();

            log.DebugFormat("-InstallerCustomActions.Common.WindowsFeatures EnableFeatureImpl");

            if (retVal == false)
            {
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult DisableSQL2008R2Warning(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return DisableSQL2008R2WarningImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// SQLServerWrapper.DisableSQL2008R2Warning catches its own registry exceptions, so this
        /// action returns Success even when the value is not written.
        /// </summary>
        public static ActionResult DisableSQL2008R2WarningImpl(log4net.ILog log, ISession session)
        {
            try
            {
                SQL_Server.SQLServerWrapper sqlServer = new SQL_Server.SQLServerWrapper(log, session);
                sqlServer.DisableSQL2008R2Warning();
           

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error disabling SQL 2008 R2 Compatibility Assistant Warning. :\n{0}", e);
                throw;
            }
        }
        
        [CustomAction]
        public static ActionResult CheckForPendingReboot(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return CheckForPendingRebootImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Returns Success unless the wrapper throws; any reboot handling takes place inside
        /// MSMQWrapper.
        /// </summary>
        public static ActionResult CheckForPendingRebootImpl(log4net.ILog log, ISession session)
        {
            try
            {
                MSMQ.MSMQWrapper msmqWrapper = new MSMQ.MSMQWrapper(log, session);
                msmqWrapper.CheckForPendingReboot();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Checking For Pending Reboot. :\n{0}", e);
                throw;
            }
        }

        /// <summary>
        /// LoadLibrary reports failure by returning IntPtr.Zero rather than throwing, so the
        /// non-zero handle check carries the result. The catch blocks turn any interop exception
        /// into false.
        /// </summary>
        public static bool MSMQInstalled
        {
            get
            {
                IntPtr pDll = IntPtr.Zero;
                try
                {
                    // Environment.SystemDirectory gives a full path, e.g.
                    // C:\Windows\system32\mqrt.dll, so the DLL search order for bare names does
                    // not apply.
                    pDll = LoadLibrary(Path.Combine(Environment.SystemDirectory, "mqrt.dll"));
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
                return (pDll != IntPtr.Zero);
            }
        }

        [CustomAction]
        public static ActionResult SetWindowsFirewallRule(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return SetWindowsFirewallRuleImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// WINDOWS_FIREWALL_ARGUMENTS_INSTALL holds comma-separated netsh argument strings.
        /// WindowsFirewall runs one netsh per entry and swallows its own errors, so this action
        /// returns Success whatever the netsh exit codes are.
        /// </summary>
        public static ActionResult SetWindowsFirewallRuleImpl(log4net.ILog log, ISession session)
        {
            try
            {
                Windows_Firewall.WindowsFirewall firewall = new Windows_Firewall.WindowsFirewall(log, session);
                var Arguments = session["WINDOWS_FIREWALL_ARGUMENTS_INSTALL"];
                firewall.SetWindowsFirewallRules(log, Arguments);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error while Setting Windows Firewall Rule. :\n{0}", e);
                throw;
            }
        }

        [CustomAction]
        public static ActionResult RestoreWindowsFirewallRule(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return RestoreWindowsFirewallRuleImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Identical to SetWindowsFirewallRuleImpl, except that the arguments come from
        /// WINDOWS_FIREWALL_ARGUMENTS_UNINSTALL.
        /// </summary>
        public static ActionResult RestoreWindowsFirewallRuleImpl(log4net.ILog log, ISession session)
        {
            try
            {
                Windows_Firewall.WindowsFirewall firewall = new Windows_Firewall.WindowsFirewall(log, session);
                var Arguments = session["WINDOWS_FIREWALL_ARGUMENTS_UNINSTALL"];
                firewall.SetWindowsFirewallRules(log, Arguments);
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error while Restoring Windows Firewall Rule. :\n{0}", e);
                throw;
            }
        }

        [CustomAction]
        public static ActionResult CleanUpWindowsFirewallRule(Session session)
        {
            var sessWrapper = new SessionWrapper(session);

            return CleanUpWindowsFirewallRuleImpl(sessWrapper, sessWrapper);
        }

        /// <summary>
        /// Same again with WINDOWS_FIREWALL_ARGUMENTS_CLEANUP; the three firewall actions differ
        /// only in which property supplies the netsh arguments.
        /// </summary>
        public static ActionResult CleanUpWindowsFirewallRuleImpl(log4net.ILog log, ISession session)
        {
            try
            {
                Windows_Firewall.WindowsFirewall firewall = new Windows_Firewall.WindowsFirewall(log, session);
                var Arguments = session["WINDOWS_FIREWALL_ARGUMENTS_CLEANUP"];
                firewall.SetWindowsFirewallRules(log, Arguments);
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error while Cleaning up the Windows Firewall Rule. :\n{0}", e);
                throw;
            }
        }
    }
}
