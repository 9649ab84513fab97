/*
 * Tests settings read from Configuration\ConfigurationProperties.xml under INTELLIMACCESS_HOME,
 * with IAENV_ environment variables overriding them. It also tests the parsing of
 * registration-server parameters and ConfigurationManagerAdapter's edits to another program's
 * .config file. The settings providers cache values for the whole process. UseProperties therefore
 * writes a fresh file and resets those caches before each read. Each test clears the variables it
 * set in a finally block so later tests start clean.
 */
using System;
using System.IO;
using System.Reflection;
using Garbenia.EAC.Utilities.Configuration;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class SettingsTests
    {
        /// <summary>
        /// Writes Configuration\ConfigurationProperties.xml under a new INTELLIMACCESS_HOME and
        /// clears the process-wide caches of the environment and properties-file settings.
        /// </summary>
        private static void UseProperties(string properties)
        {
            var home = TestEnvironment.NewFolder();
            Directory.CreateDirectory(Path.Combine(home, "Configuration"));
            File.WriteAllText(Path.Combine(home, "Configuration", "ConfigurationProperties.xml"),
                "<configuration><properties>" + properties + "</properties></configuration>");
            // The variable points at the new folder only after the file is in place.
            Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", home);
            foreach (var type in new[] { typeof(EnvironmentConfiguration), typeof(ConfigurationPropertiesConfiguration) })
            {
                // Each settings type holds a non-public static Provider. ResetValues, a non-public
                // instance method of the Configuration base, is invoked on it so the next read
                // reloads both the file and the environment. Without the reset, a value cached by
                // an earlier test would come back. Renaming either member breaks this only at run
                // time.
                var provider = type.GetField("Provider", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                typeof(Configuration).GetMethod("ResetValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(provider, null);
            }
        }

        [Fact]
        public void Settings_come_from_the_properties_file_with_environment_overrides()
        {
            // The override is set before UseProperties resets the caches, so the reload sees it.
            Environment.SetEnvironmentVariable("IAENV_trustedServers", "env-server");
            try
            {
                // The password abc= itself holds an equals sign and must survive the split into
                // name and value. The &amp; in the connection string is XML-escaped.
                UseProperties("<SQLCommandTimeoutSeconds>90</SQLCommandTimeoutSeconds><trustedServers>file-server</trustedServers>" +
                              "<CustomerRegistrationServer>protocol=https,hostname=reg.example,port=8443,username=u,password=abc=</CustomerRegistrationServer>" +
                              "<connectionString>Data Source=db;Pwd=p&amp;q</connectionString>");

                // This typed class gives 90 as a number; IntelliMConfigurationProperties below
                // gives the same setting as the text "90".
                Assert.Equal(90, ConfigurationPropertiesConfiguration.SQLCommandTimeoutSeconds);
                Assert.Equal("env-server", ConfigurationPropertiesConfiguration.TrustedServers);
                // The file has no such element, so the default is returned.
                Assert.Equal("on_prem", ConfigurationPropertiesConfiguration.CertificateServerAPIKey);
                Assert.Equal("https://reg.example:8443", ConfigurationPropertiesConfiguration.RegistrationServerParameters.BaseAddress);
                Assert.Equal("u", ConfigurationPropertiesConfiguration.RegistrationServerParameters.Username);
                // Only the first equals sign in each pair separates name from value, so the
                // trailing one stays in the password.
                Assert.Equal("abc=", ConfigurationPropertiesConfiguration.RegistrationServerParameters.Password);

                Assert.Equal("90", IntelliMConfigurationProperties.SQLCommandTimeoutSeconds);
                Assert.Equal("env-server", IntelliMConfigurationProperties.TrustedServers);
                Assert.Equal(8443, IntelliMConfigurationProperties.RegistrationServer.Port);
                // The XML escape is decoded when the file is read.
                Assert.Equal("Data Source=db;Pwd=p&q", IntelliMConfigurationProperties.ConnectionString);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IAENV_trustedServers", null);
                Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", null);
            }
        }

        /// <summary>
        /// The rows trace the rule. A non-empty override wins, 45 over 30. An empty override is
        /// ignored, so the file's 30 stays. A blank, missing or unparsable file value gives the
        /// default 15. An unparsable override also gives 15 rather than falling back to the file's
        /// 30.
        /// </summary>
        [Theory]
        [InlineData("30", null, 30)]
        [InlineData("30", "45", 45)]
        [InlineData("30", "", 30)]
        [InlineData("", null, 15)]
        [InlineData("thirty", null, 15)]
        [InlineData("30", "forty", 15)]
        [InlineData(null, null, 15)]
        public void An_environment_override_wins_and_blank_or_bad_values_give_the_default(string fileValue, string environmentValue, int expected)
        {
            Environment.SetEnvironmentVariable("IAENV_DeviceStatusTimerInterval", environmentValue);
            try
            {
                UseProperties(fileValue == null ? "" : "<DeviceStatusTimerInterval>" + fileValue + "</DeviceStatusTimerInterval>");

                Assert.Equal(expected, ConfigurationPropertiesConfiguration.DeviceStatusTimerInterval);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IAENV_DeviceStatusTimerInterval", null);
                Environment.SetEnvironmentVariable("INTELLIMACCESS_HOME", null);
            }
        }

        /// <summary>
        /// A missing protocol becomes http and a missing port becomes 24752. The second row shows
        /// the keys are matched without regard to case.
        /// </summary>
        [Theory]
        [InlineData("hostname=reg.example", "http://reg.example:24752")]
        [InlineData("Protocol=https,HostName=reg.example,Port=1", "https://reg.example:1")]
        public void RegistrationServerParameters_default_the_protocol_and_port(string text, string baseAddress)
        {
            Assert.Equal(baseAddress, RegistrationServerParameters.FromString(text).BaseAddress);
        }

        [Fact]
        public void ConfigurationManagerAdapter_reads_and_writes_another_programs_config()
        {
            var path = Path.Combine(TestEnvironment.NewFolder(), "Other.exe.config");
            const string group = "applicationSettings";
            const string section = "Other.Properties.Settings";
            // The applicationSettings group and its ClientSettingsSection are declared in
            // configSections so the typed setting can be read and written. appSettings needs no
            // declaration.
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"" + group + "\" type=\"System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\">" +
                "<section name=\"" + section + "\" type=\"System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" />" +
                "</sectionGroup></configSections>" +
                "<appSettings><add key=\"Mode\" value=\"A\" /></appSettings>" +
                "<applicationSettings><" + section + "><setting name=\"Endpoint\" serializeAs=\"String\"><value>http://old</value></setting></" + section + "></applicationSettings>" +
                "</configuration>");
            var adapter = new ConfigurationManagerAdapter();

            Assert.Equal("A", adapter.GetRemoteAppSetting(path, "Mode"));
            adapter.SetRemoteAppSetting(path, "Mode", "B");
            // Setting a key that is absent adds it.
            adapter.SetRemoteAppSetting(path, "Added", "C");
            adapter.SetRemoteAppSetting(path, group, section, "Endpoint", "http://new");
            // The connection string is checked only by searching the saved file text.
            adapter.SetRemoteConnectionStringSetting(path, "Main", "Data Source=db");

            Assert.Equal("B", adapter.GetRemoteAppSetting(path, "Mode"));
            Assert.Equal("C", adapter.GetRemoteAppSetting(path, "Added"));
            // A missing key reads as an empty string, not null.
            Assert.Equal("", adapter.GetRemoteAppSetting(path, "Missing"));
            Assert.Equal("http://new", adapter.GetRemoteAppSetting(path, group, section, "Endpoint"));
            Assert.Equal("", adapter.GetRemoteAppSetting(path, group, section, "Missing"));
            // A setting absent from the typed section is added by the write and can then be read
            // back.
            adapter.SetRemoteAppSetting(path, group, section, "Timeout", "30");
            Assert.Equal("30", adapter.GetRemoteAppSetting(path, group, section, "Timeout"));
            Assert.True(adapter.DoesRemoteAppSettingExist(path, group, section, "Endpoint"));
            Assert.False(adapter.DoesRemoteAppSettingExist(path, group, section, "Missing"));
            Assert.Contains("Data Source=db", File.ReadAllText(path));
            // Reading from a file that does not exist gives an empty string, but writing to one
            // throws.
            Assert.Equal("", adapter.GetRemoteAppSetting(path + ".missing", "Mode"));
            Assert.Throws<FileNotFoundException>(() => adapter.SetRemoteAppSetting(path + ".missing", "Mode", "B"));

            // This writes to the test process's own config. Reopening that config proves the value
            // was saved to disk, and the key carries the test's name so it cannot clash.
            adapter.SetAppSetting("SettingsTests.Mode", "D");
            var own = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            Assert.Equal("D", own.AppSettings.Settings["SettingsTests.Mode"].Value);
        }
    }
}
