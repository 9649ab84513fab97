/*
 * Each test gets a fresh install folder with Configuration/ConfigurationProperties.xml holding a
 * SQL connection string and a report server URL, and INTELLIMACCESS_HOME points to it. Console.Out
 * is redirected, so whatever the session's Log and Message print can be searched afterwards.
 * Dispose restores the console, clears the environment variables the tests set and deletes the SQL
 * Server registry key. External programs such as sqlcmd and CrossGradeLicense are checked through
 * the log that TestEnvironment.ReadStubLog reads.
 */
using System;
using System.IO;
using System.Xml;
using garbenia.IA.CustomActions;
using InstallerCustomActions.Common;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace InstallerCustomActions.Tests.InstallHelper
{
    /// <summary>
    /// The InstallHelper actions that read or write the installed configuration (an install folder
    /// found through INTELLIMACCESS_HOME) and run sqlcmd. The session's log is captured.
    /// </summary>
    public class InstalledConfigurationTests : IDisposable
    {
        private const string SqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        private readonly string _installDir = TestEnvironment.NewFolder();
        private readonly string _xmlPath;
        /// <summary>
        /// Kept before the constructor redirects Console.Out, so Dispose can restore it.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        public InstalledConfigurationTests()
        {
            Directory.CreateDirectory(Path.Combine(_installDir, "Configuration"));
            _xmlPath = Path.Combine(_installDir, "Configuration", "ConfigurationProperties.xml");
            // The connection string gives server .\PHYSICALSECURITY, user EACUser and password
            // pw1, which reappear in the expected sqlcmd lines and the SQL instance checks below.
            File.WriteAllText(_xmlPath, "<configuration><properties>"
                + @"<connectionString>Data Source=.\PHYSICALSECURITY;Initial Catalog=garbenia;Uid=EACUser;Pwd=pw1;</connectionString>"
                + "<reportServerUrl>http://reports/ReportServer_RS</reportServerUrl></properties></configuration>");
            Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", _installDir);
            // From here on, everything the session writes through Log or Message goes into
            // _output.
            Console.SetOut(_output);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", null);
            Environment.SetEnvironmentVariable("COMPUTERNAME", null);
            // With false, no exception is thrown when a test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(SqlKey, false);
        }

        /// <summary>
        /// The local machine, with the instances in the registry where SQL Server lists them.
        /// Mono has no service list, so SqlHelper finds them there.
        /// </summary>
        private static void InstallSqlInstances(params string[] instances)
        {
            // Dispose clears COMPUTERNAME again and deletes the key holding the InstalledInstances
            // multi-string value.
            Environment.SetEnvironmentVariable("COMPUTERNAME", Environment.MachineName);
            using (var key = Registry.LocalMachine.CreateSubKey(SqlKey))
            {
                key.SetValue("InstalledInstances", instances, RegistryValueKind.MultiString);
            }
        }

        private static ActionResult Run(string action, Session session)
        {
            // Any exception the action throws reaches the caller wrapped in
            // TargetInvocationException.
            return (ActionResult)typeof(InstallHelperCustomActions).GetMethod(action).Invoke(null, new object[] { session });
        }

        [Theory]
        [InlineData("GetInstalledSQLInstance", "SQL_SERVER", @".\PHYSICALSECURITY")]
        [InlineData("GetSQLServerInstanceForCustomModeInstall", "SQL_SERVER_CB", @".\PHYSICALSECURITY")]
        [InlineData("GetReportServerInstance", "SQL_REPORTSERVER", @"reports\RS")]
        [InlineData("GetReportServerUrl", "SQL_REPORTSERVERURL", "http://reports/ReportServer_RS")]
        public void Installed_values_are_written_to_their_property(string action, string property, string expected)
        {
            var session = TestEnvironment.NewSession(property + "=before");

            Assert.Equal(ActionResult.Success, Run(action, session));
            Assert.Equal(expected, session[property]);
        }

        [Theory]
        [InlineData("GetInstalledSQLInstance", "SQL_SERVER")]
        [InlineData("GetReportServerUrl", "SQL_REPORTSERVERURL")]
        public void Without_an_installed_configuration_the_property_keeps_its_value(string action, string property)
        {
            // The new folder has no Configuration file, so nothing installed is found; the action
            // must still succeed and leave the property alone.
            Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", TestEnvironment.NewFolder());
            var session = TestEnvironment.NewSession(property + "=before");

            Assert.Equal(ActionResult.Success, Run(action, session));
            Assert.Equal("before", session[property]);
        }

        [Fact]
        public void Without_an_installed_configuration_the_install_directory_is_under_Program_Files()
        {
            // With the variable cleared, InstallationDirectory falls back to garbenia\Intelli-M
            // Access under the 32-bit Program Files folder.
            Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", null);

            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"garbenia\Intelli-M Access"),
                garbenia.IA.InstallHelper.ConfigurationProperties.InstallationDirectory);
        }

        [Fact]
        public void BackupConfigurationPropertiesXML_copies_the_file_aside()
        {
            var session = TestEnvironment.NewSession("INSTALLDIR=" + _installDir);
            // The expected backup path comes from InstalledFile.DestFullPath; deleting it first
            // means the later read only succeeds if the action wrote it.
            var backup = new InstalledFile(Path.Combine(_installDir, @"Configuration\ConfigurationProperties.xml"), new SessionWrapper(session)).DestFullPath;
            File.Delete(backup);

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.BackupConfigurationPropertiesXML(session));
            Assert.Equal(File.ReadAllText(_xmlPath), File.ReadAllText(backup));
        }

        [Fact]
        public void SaveInstallDir_writes_installDirectory_into_ConfigurationProperties()
        {
            var session = TestEnvironment.NewSession("INSTALLDIR=" + _installDir);

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.SaveInstallDir(session));
            var xml = new XmlDocument();
            xml.Load(_xmlPath);
            // SelectSingleNode gives null when the element is missing, which fails here with
            // NullReferenceException rather than an assertion.
            Assert.Equal(_installDir, xml.SelectSingleNode("configuration/properties/installDirectory").InnerText);
        }

        [Fact]
        public void UpdateSQL_runs_the_update_scripts_in_name_order_with_the_configured_server()
        {
            Directory.CreateDirectory(Path.Combine(_installDir, "SQL"));
            // Written out of name order and alongside Create.sql, so the expected log shows that
            // only the update scripts run and that they run sorted by name.
            foreach (var script in new[] { "B_Update.sql", "A_Update.sql", "Create.sql" })
            {
                File.WriteAllText(Path.Combine(_installDir, "SQL", script), "PRINT 'x';");
            }
            var session = TestEnvironment.NewSession("INSTALLDIR=" + _installDir, "SQLCMD_PATH=sqlcmd");

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.UpdateSQL(session));
            // Server, user and password come from the connection string, and each script is its
            // own sqlcmd call with -i and its full path.
            var commands = @"sqlcmd -S .\PHYSICALSECURITY -U EACUser -P pw1 -i " + Path.Combine(_installDir, "SQL", "A_Update.sql") + "\n"
                + @"sqlcmd -S .\PHYSICALSECURITY -U EACUser -P pw1 -i " + Path.Combine(_installDir, "SQL", "B_Update.sql") + "\n";
            Assert.EndsWith(commands, TestEnvironment.ReadStubLog());
        }

        [Theory]
        [InlineData(new[] { "PHYSICALSECURITY", "SQLEXPRESS" }, "found")]
        [InlineData(new[] { "SQLEXPRESS" }, "not found")]
        public void CheckForSQLServer_reports_whether_the_configured_instance_is_installed(string[] installed, string outcome)
        {
            // The configured instance is PHYSICALSECURITY, so the first row has it installed and
            // the second does not; both succeed and only the message text differs.
            InstallSqlInstances(installed);

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.CheckForSQLServer(TestEnvironment.NewSession()));
            // The record's fields are joined with " | ", so an empty first field gives the double
            // space after the colon and an empty last field gives the trailing " | ".
            Assert.Contains(@"Message ActionStart:  | CheckForSQLServer | SQL Server .\PHYSICALSECURITY " + outcome + ". | ", _output.ToString());
        }

        /// <summary>
        /// SqlHelper asks MachineInfo whether SQL Browser is installed, then lists the services,
        /// which Mono's ServiceController cannot: it logs that and reads the registry.
        /// </summary>
        [Fact]
        public void GetLocalSQLServerList_lists_the_instances_found_after_Mono_lacks_the_service_list()
        {
            InstallSqlInstances("PHYSICALSECURITY", "SQLEXPRESS");
            var session = TestEnvironment.NewSession("LOCAL_SQL_SERVER_LIST=before");

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.GetLocalSQLServerList(session));
            // Each instance appears as .\NAME#.\NAME, and the entries are joined with '|'.
            Assert.Equal(@".\PHYSICALSECURITY#.\PHYSICALSECURITY|.\SQLEXPRESS#.\SQLEXPRESS", session["LOCAL_SQL_SERVER_LIST"]);
            Assert.Contains("searching for database instances using the Registry", _output.ToString());
        }

        /// <summary>
        /// UNIFIED_INSTALLER_VERSION is 2.0.0, so an installed 1.5.0 counts as old (1) and an equal
        /// 2.0.0 does not (0).
        /// </summary>
        [Theory]
        [InlineData("1.5.0", "1.5.0", "1")]
        [InlineData("2.0.0", "2.0.0", "0")]
        [InlineData(null, "", "0")]
        public void CheckForInstalledIntellimAccess_publishes_the_installed_version(string installed, string oldVersion, string isOld)
        {
            // A random product name and uninstall key cannot match any other entry in the
            // registry.
            var product = "Product " + Guid.NewGuid().ToString("N");
            var key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + Guid.NewGuid().ToString("B");
            using (var entry = Registry.LocalMachine.CreateSubKey(key))
            {
                // When installed is null the entry carries another name, so the product is not
                // found: the old version is empty and IS_INTELLIM_OLD is 0.
                entry.SetValue("DisplayName", installed == null ? "Another product" : product);
                entry.SetValue("DisplayVersion", installed ?? "1.0.0");
            }
            var session = TestEnvironment.NewSession("ProductName=" + product, "UNIFIED_INSTALLER_VERSION=2.0.0");
            try
            {
                Assert.Equal(ActionResult.Success, InstallHelperCustomActions.CheckForInstalledIntellimAccess(session));
            }
            finally
            {
                // In finally, so the key is removed even when the action throws or the assertion
                // fails.
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
            Assert.Equal(oldVersion, session["OLD_INTELLIM_VERSION"]);
            Assert.Equal(isOld, session["IS_INTELLIM_OLD"]);
        }

        [Fact]
        public void GetCrossGradeLicense_runs_the_licence_program_and_logs_its_refusal()
        {
            var session = TestEnvironment.NewSession("INSTALLDIR=" + _installDir);

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.GetCrossGradeLicense(session));
            // The command logged is the bare name with no arguments; its exit code 1 is reported
            // in the session log as a refusal while the action still returns Success.
            Assert.EndsWith("CrossGradeLicense \n", TestEnvironment.ReadStubLog());
            Assert.Contains("The cross-grade licence was refused (CrossGradeLicense exit code 1).", _output.ToString());
        }

        [Fact]
        public void GetCrossGradeLicense_logs_the_refusal_of_the_install_folders_program_whose_path_holds_braces()
        {
            // The braces end up in the logged path; passed as the format string to
            // Session.Log(format, args), they would make string.Format throw.
            var installDir = Path.Combine(_installDir, "{licence}");
            var program = Path.Combine(installDir, "CrossGradeLicense.exe");
            Directory.CreateDirectory(installDir);
            // With the program copied into the install folder, the message names its full path
            // rather than the bare name.
            File.Copy(Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "bin", "CrossGradeLicense"), program);

            Assert.Equal(ActionResult.Success, InstallHelperCustomActions.GetCrossGradeLicense(TestEnvironment.NewSession("INSTALLDIR=" + installDir)));
            Assert.Contains("The cross-grade licence was refused (" + program + " exit code 1).", _output.ToString());
        }
    }
}
