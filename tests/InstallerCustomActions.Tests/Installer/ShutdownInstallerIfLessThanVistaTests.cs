using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests.Installer
{
    public class ShutdownInstallerIfLessThanVistaTests
    {
        [Fact]
        public void ShutdownInstallerIfLessThanVista_lets_a_version_6_or_newer_system_continue()
        {
            Assert.True(System.Environment.OSVersion.Version.Major >= 6);

            var result = InstallHelperCustomActions.ShutdownInstallerIfLessThanVista(TestEnvironment.NewSession());

            Assert.Equal(ActionResult.Success, result);
        }
    }
}
