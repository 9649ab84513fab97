/*
 * Each test writes the appcmd state file, runs one IIS action on a session from TestEnvironment,
 * and then compares either the sorted state file or the end of the log that the external programs
 * write. State lines are pipe-separated, as "apppool|name|state|settings" or "app|site/path|pool".
 */
using System.IO;
using System.Linq;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests.InstallHelper
{
    /// <summary>
    /// The IIS actions, against the appcmd stand-in, which keeps the pools and the website's
    /// applications in appcmd.state beside the stand-ins' log.
    /// </summary>
    public class IisActionsTests
    {
        private static readonly string State = Path.Combine(TestEnvironment.Root, "appcmd.state");

        private static void SetState(params string[] lines)
        {
            File.WriteAllLines(State, lines);
        }

        private static string[] ReadState()
        {
            // Sorted, so the comparisons do not depend on the order in which lines are written
            // back.
            return File.ReadAllLines(State).OrderBy(l => l).ToArray();
        }

        [Fact]
        public void ConfigureApplicationPools_adds_a_new_pool_and_sets_an_existing_one()
        {
            SetState("apppool|B|Stopped|");

            // B already exists and keeps its Stopped state while gaining the settings; A is new
            // and comes out Started with the same settings.
            var result = InstallHelperCustomActions.ConfigureApplicationPools(TestEnvironment.NewSession("APPLICATION_POOLS=A,B"));

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal(new[]
                {
                    "apppool|A|Started|/managedRuntimeVersion:v4.0 /managedPipelineMode:Integrated",
                    "apppool|B|Stopped|/managedRuntimeVersion:v4.0 /managedPipelineMode:Integrated",
                }, ReadState());
        }

        [Fact]
        public void RemoveApplicationPools_deletes_the_IntelliM_pool()
        {
            SetState("apppool|IntelliM|Started|", "apppool|WebHal|Started|");

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.RemoveApplicationPools(TestEnvironment.NewSession()));
            // Only the IntelliM pool goes; WebHal stays exactly as it was.
            Assert.Equal(new[] { "apppool|WebHal|Started|" }, ReadState());
        }

        [Theory]
        [InlineData("RecycleApplicationPools", "Recycled")]
        [InlineData("StopApplicationPools", "Stopped")]
        public void The_three_pools_are_recycled_or_stopped(string action, string state)
        {
            SetState("apppool|ASP.NET v4.0|Started|", "apppool|IntelliM|Started|", "apppool|WebHal|Started|");

            // Looked up by name through reflection so one theory covers both actions; each of the
            // three pools must end in the state given by the second argument.
            var result = typeof(InstallHelperCustomActions).GetMethod(action).Invoke(null, new object[] { TestEnvironment.NewSession() });

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal(new[] { "apppool|ASP.NET v4.0|" + state + "|", "apppool|IntelliM|" + state + "|", "apppool|WebHal|" + state + "|" }, ReadState());
        }

        [Fact]
        public void RemoveApplicationsFromWebsite_deletes_the_sites_applications_of_both_pools()
        {
            SetState("app|Site A/IntelliM|IntelliM", "app|Site A/Api|ASP.NET v4.0", "app|Site A/Other|DefaultAppPool", "app|Site B/IntelliM|IntelliM");

            var result = InstallHelperCustomActions.RemoveApplicationsFromWebsite(TestEnvironment.NewSession("INTELLIMACCESS_WEBSITENAME=Site A"));

            Assert.Equal(ActionResult.Success, result);
            // Only Site A's applications in the IntelliM and ASP.NET v4.0 pools are deleted; Site
            // A's DefaultAppPool application and Site B's IntelliM application remain.
            Assert.Equal(new[] { "app|Site A/Other|DefaultAppPool", "app|Site B/IntelliM|IntelliM" }, ReadState());
        }

        [Fact]
        public void IISRestart_runs_the_iisreset_of_IIS_RESET()
        {
            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.IISRestart(TestEnvironment.NewSession("IIS_RESET=iisreset")));
            // The log line is the program, a space and its arguments (none here) and a newline, so
            // IIS_RESET names the program that is run.
            Assert.EndsWith("iisreset \n", TestEnvironment.ReadStubLog());
        }
    }
}
