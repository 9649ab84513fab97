/*
 * These tests run the feature-enabling custom actions end to end on a fresh session. External
 * commands come from stubs/bin, which append their command lines to a log that each test clears
 * first. Results are then checked in the session properties, that log, the registry and the
 * captions of boxes that BoxCloser closed. Registry keys and values a test creates are removed in
 * finally blocks.
 */
using System;
using System.Linq;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.WindowsFeatures;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace InstallerCustomActions.Tests.Windows
{
    /// <summary>
    /// The 001 entry points. Here SystemInfo.Version is Unknown (no Windows), so the actions take
    /// the per-feature DISM branch, which the stand-ins in stubs/bin answer with exit code 0.
    /// </summary>
    public class WindowsFeatureActionsTests
    {
        [Fact]
        public void EnableMSMQ_runs_dism_for_each_MSMQ_feature_then_shows_the_manual_instructions()
        {
            // The log is cleared after the session is created, so it holds only this action's
            // commands.
            var session = TestEnvironment.NewSession();
            StubLog.Clear();

            ActionResult result;
            using (var boxes = new BoxCloser())
            {
                // The action shows its instructions box. It runs inside BoxCloser so the box gets
                // closed and the action can return.
                result = EnableWindowsFeaturesCustomAction.EnableMSMQ(session);
                Assert.Equal(new[] { "WARNING! Microsoft Message Queuing (MSMQ) is required to continue.." }, boxes.Captions);
            }

            Assert.Equal(ActionResult.Success, result);
            // "0" is the stubs' exit code, kept in MSMQ_INSTALL_RESULT.
            Assert.Equal("0", session["MSMQ_INSTALL_RESULT"]);
            // 13 is the length of "/featurename:". Each line is cut to the feature name and its
            // trailing flags.
            var features = StubLog.Lines().Select(l => l.Substring(l.IndexOf("/featurename:") + 13)).ToArray();
            // MSMQ-Server is expected both first and last, so the order of the list matters.
            Assert.Equal(new[] { "MSMQ-Server /all", "MSMQ-ADIntegration /all", "MSMQ-Triggers /all", "MSMQ-HTTP /all", "MSMQ-Multicast /all", "MSMQ-Server /all" }, features);
            Assert.All(StubLog.Lines(), l => Assert.StartsWith("dism /online /norestart /logpath:", l));
        }

        [Fact]
        public void EnableNET35Feature_runs_dism_for_NetFx3_and_keeps_its_exit_code()
        {
            var session = TestEnvironment.NewSession();
            StubLog.Clear();

            Assert.Equal(ActionResult.Success, EnableWindowsFeaturesCustomAction.EnableNET35Feature(session));

            // The exit code lands in NET__INSTALL_RESULT, spelled as it stands.
            Assert.Equal("0", session["NET__INSTALL_RESULT"]);
            var line = Assert.Single(StubLog.Lines());
            Assert.StartsWith("dism /online /norestart /logpath:", line);
            // The log path given to dism ends in NET35Feature.log.
            Assert.EndsWith("NET35Feature.log /enable-feature /featurename:NetFx3", line);
        }

        /// <summary>
        /// WindowsFeature reads the NT version from Environment.OSVersion, here the kernel's: 6.0
        /// takes pkgmgr, 6.1 to 6.3 take DISM (whose feature state query, WMI, fails under Mono, so
        /// the first feature is reported in a box and the action fails), anything else is not
        /// supported and fails at once.
        /// </summary>
        [Fact]
        public void EnableWindowsFeatures_takes_the_branch_of_the_OS_version_and_fails_where_it_is_not_supported()
        {
            // Every version property lists the same features A and B, so whichever branch runs
            // sees the same input.
            var session = TestEnvironment.NewSession("FEATURES_VISTA_2008=A,B", "FEATURES_WIN7_2008R2=A,B", "FEATURES_WIN8_2012=A,B", "FEATURES_WIN81_2012R2=A,B");
            var sysnative = Constants.WindowsSysnative;
            // WindowsSysnative points to an empty folder for this run and is put back after the
            // action returns.
            Constants.WindowsSysnative = TestEnvironment.NewFolder();
            StubLog.Clear();
            var version = Environment.OSVersion.Version;
            // nt is the minor version for NT 6.0 to 6.3, else -1. A 6.1 kernel gives 1, while 5.15
            // or 10.0 gives -1.
            var nt = version.Major == 6 && version.Minor <= 3 ? version.Minor : -1;

            ActionResult result;
            using (var boxes = new BoxCloser())
            {
                result = EnableWindowsFeaturesCustomAction.EnableWindowsFeatures(session);
                // Only the DISM branch (nt 1 to 3) reports the first feature in a box.
                Assert.Equal(nt > 0 ? new[] { "WARNING. Windows Enable Feature" } : new string[0], boxes.Captions);
            }
            Constants.WindowsSysnative = sysnative;

            // Only the pkgmgr branch, nt 0, succeeds.
            Assert.Equal(nt == 0 ? ActionResult.Success : ActionResult.Failure, result);
            // /all is added only for 6.2 and 6.3.
            var all = nt >= 2 ? " /all" : "";
            // pkgmgr gets the features joined by ";". DISM first enables all of them in one
            // command, then A alone. An unsupported version runs nothing.
            var expected = nt == 0 ? new[] { "pkgmgr /quiet /norestart /iu:A;B" }
                : nt > 0 ? new[] { "DISM /online /norestart /enable-feature" + all + " /featurename:A /featurename:B", "DISM /online /norestart /enable-feature" + all + " /featurename:A" }
                : new string[0];
            Assert.Equal(expected, StubLog.Lines());
        }

        [Fact]
        public void DisableSQL2008R2Warning_writes_the_DWORD_under_the_current_users_AppCompatFlags()
        {
            const string appCompat = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags";
            const string warning = "{22fbe76c-ce43-4588-9a1e-f09b342d6179}";
            // Mono keeps HKEY_CURRENT_USER under ~/.mono/registry: remove what the test adds there.
            var firstMissing = Enumerable.Range(1, 5).Select(n => string.Join("\\", appCompat.Split('\\').Take(n))).FirstOrDefault(k => Registry.CurrentUser.OpenSubKey(k) == null);
            using (var key = Registry.CurrentUser.CreateSubKey(appCompat))
            {
                try
                {
                    Assert.Equal(ActionResult.Success, EnableWindowsFeaturesCustomAction.DisableSQL2008R2Warning(TestEnvironment.NewSession()));

                    using (var written = Registry.CurrentUser.OpenSubKey(appCompat))
                    {
                        // 119 is checked as written, read back as an int of kind DWord.
                        Assert.Equal(119, written.GetValue(warning));
                        Assert.Equal(RegistryValueKind.DWord, written.GetValueKind(warning));
                    }
                }
                finally
                {
                    // false keeps DeleteValue from throwing when the action never wrote the value.
                    key.DeleteValue(warning, false);
                    if (firstMissing != null)
                        Registry.CurrentUser.DeleteSubKeyTree(firstMissing);
                }
            }
        }

        /// <summary>
        /// Rows: nothing pending; a RunOnce entry; a pending file rename operation. Only the first
        /// expects no box.
        /// </summary>
        [Theory]
        [InlineData(null, null)]
        [InlineData(@"Software\Microsoft\Windows\CurrentVersion\RunOnce", "ica-test")]
        [InlineData(@"System\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations")]
        public void CheckForPendingReboot_shows_the_restart_box_only_when_a_reboot_is_pending(string pendingKey, string pendingValue)
        {
            // The first row has no key. using accepts null, and the ?. calls below skip it.
            using (var key = pendingKey == null ? null : Registry.LocalMachine.CreateSubKey(pendingKey))
            {
                // The value is a multi-string.
                key?.SetValue(pendingValue, new[] { @"\??\C:\Temp\a.tmp", "" });
                try
                {
                    using (var boxes = new BoxCloser())
                    {
                        Assert.Equal(ActionResult.Success, EnableWindowsFeaturesCustomAction.CheckForPendingReboot(TestEnvironment.NewSession()));
                        Assert.Equal(pendingKey != null ? new[] { "WARNING! The operating system needs to be rebooted." } : new string[0], boxes.Captions);
                    }
                }
                finally
                {
                    // Only the value is removed, so the key itself is left in place.
                    key?.DeleteValue(pendingValue);
                }
            }
        }

        [Theory]
        [InlineData("SetWindowsFirewallRule", "WINDOWS_FIREWALL_ARGUMENTS_INSTALL")]
        [InlineData("RestoreWindowsFirewallRule", "WINDOWS_FIREWALL_ARGUMENTS_UNINSTALL")]
        [InlineData("CleanUpWindowsFirewallRule", "WINDOWS_FIREWALL_ARGUMENTS_CLEANUP")]
        public void Firewall_actions_run_netsh_once_for_each_argument_set_of_their_property(string action, string property)
        {
            // Each property holds two comma-separated argument sets. An action must run netsh only
            // for the sets of its own property.
            var session = TestEnvironment.NewSession(
                "WINDOWS_FIREWALL_ARGUMENTS_INSTALL=install one,install two",
                "WINDOWS_FIREWALL_ARGUMENTS_UNINSTALL=uninstall one,uninstall two",
                "WINDOWS_FIREWALL_ARGUMENTS_CLEANUP=cleanup one,cleanup two");
            StubLog.Clear();

            // The action is found by name and invoked as a static method, hence the null target.
            var result = typeof(EnableWindowsFeaturesCustomAction).GetMethod(action).Invoke(null, new object[] { session });

            Assert.Equal(ActionResult.Success, result);
            // The last segment of the property name, lowercased, is the word its arguments start
            // with: WINDOWS_FIREWALL_ARGUMENTS_CLEANUP gives "cleanup".
            var prefix = property.Substring(property.LastIndexOf('_') + 1).ToLower();
            Assert.Equal(new[] { "netsh " + prefix + " one", "netsh " + prefix + " two" }, StubLog.Lines());
        }
    }
}
