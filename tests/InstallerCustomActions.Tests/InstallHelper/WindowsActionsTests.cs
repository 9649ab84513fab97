using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace InstallerCustomActions.Tests.InstallHelper
{
    /// <summary>
    /// The actions that open a window (run under Xvfb; a timer on the test's thread closes the
    /// windows it finds), the service actions and the Windows version check.
    /// </summary>
    public class WindowsActionsTests
    {
        /// <summary>
        /// Runs the action; a second after its window opens, closes every open window and returns
        /// the names of their types.
        /// </summary>
        private static List<string> RunAndClose(Func<ActionResult> action)
        {
            var closed = new List<string>();
            var timer = new Timer { Interval = 1000 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    closed.Add(form.GetType().Name);
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                Assert.Equal(ActionResult.Success, action());
            }
            finally
            {
                timer.Dispose();
            }
            return closed;
        }

        [Fact]
        public void ShowPrequisitesDialog_shows_the_dialog_until_it_is_closed()
        {
            var closed = RunAndClose(() => InstallHelperCustomActions.ShowPrequisitesDialog(TestEnvironment.NewSession()));

            Assert.Equal(new[] { "PrerequisitesDlg" }, closed);
        }

        [Fact]
        public void MessageBox_shows_the_upgrade_message_until_it_is_closed()
        {
            var closed = RunAndClose(() => InstallHelperCustomActions.MessageBox(TestEnvironment.NewSession()));

            Assert.Single(closed);
        }

        [Fact]
        public void ShutdownInstallerIfLessThanVista_lets_Vista_and_later_continue()
        {
            // Mono reports the kernel's version as the OS version.
            var expected = Environment.OSVersion.Version.Major >= 6 ? ActionResult.Success : ActionResult.UserExit;

            Assert.Equal(expected, InstallHelperCustomActions.ShutdownInstallerIfLessThanVista(TestEnvironment.NewSession()));
        }

        /// <summary>
        /// The service is installed (its Start value is in the registry), so the helper asks Mono's
        /// ServiceController for its status, which Mono lacks.
        /// </summary>
        [Fact]
        public void StartService_reaches_Monos_missing_ServiceController_for_an_installed_service()
        {
            var service = "Service" + Guid.NewGuid().ToString("N");
            var key = @"SYSTEM\CurrentControlSet\Services\" + service;
            using (var entry = Registry.LocalMachine.CreateSubKey(key))
            {
                entry.SetValue("Start", 3, RegistryValueKind.DWord);
            }
            try
            {
                var e = Assert.Throws<NotImplementedException>(() => InstallHelperCustomActions.StartService(TestEnvironment.NewSession("IA_START_SERVICES=" + service)));
                Assert.Contains("System.ServiceProcess.ServiceController", e.StackTrace);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void StartService_skips_a_blank_service_name()
        {
            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.StartService(TestEnvironment.NewSession("IA_START_SERVICES=")));
        }

        [Fact]
        public void StopService_skips_services_that_are_not_installed()
        {
            var session = TestEnvironment.NewSession("IA_STOP_SERVICES=Service" + Guid.NewGuid().ToString("N"));

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.StopService(session));
        }
    }
}
