using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Garbenia.EAC.Utilities;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.Database;
using InstallerCustomActions.Common.WindowsFeatures;
using log4net;
using Microsoft.Win32;

namespace garbenia.IA.InstallHelper
{
    /// <summary>
    /// The installer's steps behind the InstallHelperCustomActions entry points: the installed
    /// configuration (ConfigurationProperties.xml), SQL Server, IIS application pools through
    /// appcmd, services, the cross-grade licence program and the prerequisites dialog. Windows tools
    /// run through ExecuteProcess; their exit codes are logged.
    /// </summary>
    public class InstallHelper
    {
        private const string EndOfSection = "--------------------  End of Section  --------------------";
        private const string ConfigurationPropertiesXml = @"Configuration\ConfigurationProperties.xml";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly ILog _log;
        private readonly ISession _session;
        private readonly IExecuteProcess _executeProcess = new ExecuteProcess();

        public InstallHelper(ILog log, ISession session)
        {
            _log = log;
            _session = session;
        }

        /// <summary>
        /// Copies the install folder's ConfigurationProperties.xml aside (InstalledFile: to
        /// %TEMP%Configuration) before the upgrade replaces it.
        /// </summary>
        public void BackupConfigurationPropertiesXML(string installDir)
        {
            _log.DebugFormat("{0}: Backing up {1} of {2}", DateTime.Now.ToShortDateMilliseconds(), ConfigurationPropertiesXml, installDir);
            new InstalledFile(Path.Combine(installDir, ConfigurationPropertiesXml), _session).CopyFromSourceToDest();
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Writes the install folder into configuration/properties/installDirectory of the install
        /// folder's ConfigurationProperties.xml, where ConfigurationProperties.InstallationDirectory
        /// reads it.
        /// </summary>
        public void SaveInstallDir(string installDir)
        {
            _log.DebugFormat("{0}: Saving install directory {1}", DateTime.Now.ToShortDateMilliseconds(), installDir);
            var path = Path.Combine(installDir, ConfigurationPropertiesXml);
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            var node = xmlDoc.SelectSingleNode("configuration/properties/installDirectory");
            if (node == null)
            {
                node = xmlDoc.CreateElement("installDirectory");
                xmlDoc.SelectSingleNode("configuration/properties").AppendChild(node);
            }
            // Stored without the trailing backslash, as InstallationDirectory returns it.
            node.InnerText = installDir.TrimEnd('\\');
            xmlDoc.Save(path);
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// The installed SQL Server (host\instance); the current SQL_SERVER when no configuration
        /// was read.
        /// </summary>
        public string GetInstalledSQLInstance()
        {
            return InstalledValue("SQL Server instance", ConfigurationProperties.GetConnectionStringFromConfigurationPropertiesXmlFile(),
                () => ConfigurationProperties.SQLServerHostNameInstance, Property.instance_SQLSERVER);
        }

        public string GetInstalledSQLInstanceForCustomInstall()
        {
            return InstalledValue("SQL Server instance for a custom install", ConfigurationProperties.GetConnectionStringFromConfigurationPropertiesXmlFile(),
                () => ConfigurationProperties.SQLServerHostNameInstance, Property.instance_SQLServerCustomInstall);
        }

        /// <summary>
        /// The installed report server (host\instance, from its URL); the current SQL_REPORTSERVER
        /// when no configuration was read.
        /// </summary>
        public string GetReportServerInstance()
        {
            return InstalledValue("report server instance", ConfigurationProperties.GetReportServerUrlFromConfigurationPropertiesXmlFile(),
                () => ConfigurationProperties.ReportServerHostname + @"\" + ConfigurationProperties.ReportServerDatabaseInstance, Property.instance_SQLREPORTSERVER);
        }

        public string GetReportServerUrl()
        {
            return InstalledValue("report server URL", ConfigurationProperties.GetReportServerUrlFromConfigurationPropertiesXmlFile(),
                () => ConfigurationProperties.ReportServerUrl, Property.url_SQLREPORTSERVER);
        }

        /// <summary>
        /// The instance names of the SQL Server instances on this machine.
        /// </summary>
        public List<string> GetInstalledLocalSQLIntanceList()
        {
            _log.DebugFormat("{0}: Getting the local SQL Server instances", DateTime.Now.ToShortDateMilliseconds());
            var instances = GetSqlInstances("(local)").Select(i => i.InstanceName).ToList();
            _log.DebugFormat("local SQL Server instances: {0}", string.Join(", ", instances));
            _log.Debug(EndOfSection);
            return instances;
        }

        /// <summary>
        /// Looks for the SQL Server instance the installed configuration names among those found on
        /// its host, and shows and logs the outcome.
        /// </summary>
        public void CheckForSQLServer()
        {
            var server = ConfigurationProperties.SQLServerHostNameInstance;
            _log.DebugFormat("{0}: Checking for SQL Server {1}", DateTime.Now.ToShortDateMilliseconds(), server);
            var machineName = ConfigurationProperties.SQLServerHostnameIsLocal ? "(local)" : ConfigurationProperties.SQLServerHostname;
            var instanceName = ConfigurationProperties.SQLServerInstance;
            var found = GetSqlInstances(machineName).Any(i => string.Equals(i.InstanceName, instanceName, StringComparison.OrdinalIgnoreCase));
            var message = string.Format("SQL Server {0} {1}.", server, found ? "found" : "not found");
            InstallerCommon.UpdateProgressMessage(_session, "CheckForSQLServer", "", message);
            _log.Debug(message);
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Runs each *Update*.sql script of the install folder, in name order, with the sqlcmd of
        /// SQLCMD_PATH against the configured server and credentials.
        /// </summary>
        public void UpdateSQL(string installDir)
        {
            _log.DebugFormat("{0}: Updating SQL from {1}", DateTime.Now.ToShortDateMilliseconds(), installDir);
            var sqlCmd = _session[Property.SqlCmdPath];
            var server = ConfigurationProperties.SQLServerHostNameInstance;
            var user = ConfigurationProperties.SQLServerUsername;
            foreach (var script in Directory.GetFiles(installDir, "*Update*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var arguments = string.Format("-S \"{0}\" -U \"{1}\" -P \"{2}\" -i \"{3}\"", server, user, ConfigurationProperties.SQLServerPassword, script);
                var exitCode = _executeProcess.Start(sqlCmd, arguments, true);
                _log.DebugFormat("{0} -S \"{1}\" -U \"{2}\" -i \"{3}\": exit code {4}", sqlCmd, server, user, script, exitCode);
            }
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Reads the installed version of this product (ProductName) from the Uninstall entries and
        /// publishes it in OLD_INTELLIM_VERSION, and in IS_INTELLIM_OLD ("1" or "0") whether it is
        /// older than UNIFIED_INSTALLER_VERSION.
        /// </summary>
        public bool IsInstalledIntelliMAccessOld()
        {
            var productName = _session[Property.ProductName];
            var newVersion = _session[Property.newIntellimVersion];
            _log.DebugFormat("{0}: Checking for an installed {1} older than {2}", DateTime.Now.ToShortDateMilliseconds(), productName, newVersion);
            var oldVersion = string.Empty;
            using (var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                foreach (var name in uninstall == null ? new string[0] : uninstall.GetSubKeyNames())
                {
                    using (var product = uninstall.OpenSubKey(name))
                    {
                        if (product != null && (string)product.GetValue("DisplayName", "") == productName)
                        {
                            oldVersion = (string)product.GetValue("DisplayVersion", "");
                        }
                    }
                }
            }
            var isOld = oldVersion.Length > 0 && new Version(oldVersion) < new Version(newVersion);
            _session[Property.oldIntellimVersion] = oldVersion;
            _session[Property.IsInstalledIAOld] = isOld ? "1" : "0";
            _log.DebugFormat("installed version: '{0}', older: {1}", oldVersion, isOld);
            _log.Debug(EndOfSection);
            return isOld;
        }

        /// <summary>
        /// Runs the cross-grade licence program (CrossGradeLicense.exe of the install folder, else by
        /// name) and waits for it; a non-zero exit code is its refusal, which is logged.
        /// </summary>
        public void LaunchGetCrossGradeLicense()
        {
            _log.DebugFormat("{0}: Launching the cross-grade licence program", DateTime.Now.ToShortDateMilliseconds());
            var program = FindProgram(Path.Combine(_session[Property.IAInstallDir], "CrossGradeLicense.exe"), "CrossGradeLicense");
            var exitCode = _executeProcess.Start(program, string.Empty, true);
            if (exitCode != 0)
            {
                _log.ErrorFormat("The cross-grade licence was refused ({0} exit code {1}).", program, exitCode);
            }
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Adds the pool (.NET 4.0, integrated pipeline), or sets those on the pool already there.
        /// </summary>
        public void ConfigureApplicationPools(string appPool)
        {
            _log.DebugFormat("{0}: Configuring application pool {1}", DateTime.Now.ToShortDateMilliseconds(), appPool);
            const string settings = "/managedRuntimeVersion:v4.0 /managedPipelineMode:Integrated";
            if (RunAppCmd(string.Format("add apppool /name:\"{0}\" {1}", appPool, settings)) != 0)
            {
                RunAppCmd(string.Format("set apppool \"{0}\" {1}", appPool, settings));
            }
            _log.Debug(EndOfSection);
        }

        public void RemoveApplicationPool(string appPool)
        {
            _log.DebugFormat("{0}: Removing application pool {1}", DateTime.Now.ToShortDateMilliseconds(), appPool);
            RunAppCmd(string.Format("delete apppool \"{0}\"", appPool));
            _log.Debug(EndOfSection);
        }

        public void RecycleApplicationPool(string appPool)
        {
            _log.DebugFormat("{0}: Recycling application pool {1}", DateTime.Now.ToShortDateMilliseconds(), appPool);
            RunAppCmd(string.Format("recycle apppool \"{0}\"", appPool));
            _log.Debug(EndOfSection);
        }

        public void StopApplicationPool(string appPool)
        {
            _log.DebugFormat("{0}: Stopping application pool {1}", DateTime.Now.ToShortDateMilliseconds(), appPool);
            RunAppCmd(string.Format("stop apppool \"{0}\"", appPool));
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Deletes the applications of the website INTELLIMACCESS_WEBSITENAME that run in the pool.
        /// appcmd deletes one named application at a time, so they are listed first.
        /// </summary>
        public void RemoveIISApplicationfromApplicationPool(ILog log, string appPool)
        {
            var website = _session[Property.IAWebSiteName];
            log.DebugFormat("{0}: Removing the applications of {1} in application pool {2}", DateTime.Now.ToShortDateMilliseconds(), website, appPool);
            var startInfo = new ProcessStartInfo(AppCmd, string.Format("list app /site.name:\"{0}\" /apppool.name:\"{1}\" /text:APP.NAME", website, appPool))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
            string[] applications;
            using (var process = Process.Start(startInfo))
            {
                applications = process.StandardOutput.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
            }
            foreach (var application in applications)
            {
                RunAppCmd(string.Format("delete app \"{0}\"", application));
            }
            log.Debug(EndOfSection);
        }

        public void IISRestart()
        {
            var iisReset = _session[Property.IAIISResetExePath];
            _log.DebugFormat("{0}: Restarting IIS with {1}", DateTime.Now.ToShortDateMilliseconds(), iisReset);
            _log.DebugFormat("{0}: exit code {1}", iisReset, _executeProcess.Start(iisReset, string.Empty, true));
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Starts the service; one that is not installed is skipped.
        /// </summary>
        public void StartService(string serviceName)
        {
            _log.DebugFormat("{0}: Starting service {1}", DateTime.Now.ToShortDateMilliseconds(), serviceName);
            var serviceController = new Garbenia.EAC.Utilities.ServiceController(_log, new MachineInfo());
            if (serviceController.IsServiceInstalled(serviceName))
            {
                serviceController.Start(serviceName);
            }
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Stops the service; one that is not installed is skipped.
        /// </summary>
        public void StopService(string serviceName)
        {
            _log.DebugFormat("{0}: Stopping service {1}", DateTime.Now.ToShortDateMilliseconds(), serviceName);
            var serviceController = new Garbenia.EAC.Utilities.ServiceController(_log, new MachineInfo());
            if (serviceController.IsServiceInstalled(serviceName))
            {
                serviceController.Stop(serviceName);
            }
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// Shows the prerequisites dialog until the user closes it (its Cancel button ends with
        /// Application.Exit).
        /// </summary>
        public void ShowPrequisitesDialog()
        {
            _log.DebugFormat("{0}: Showing the prerequisites dialog on {1}", DateTime.Now.ToShortDateMilliseconds(), new OSVersionName().VersionString);
            Application.Run(new PrerequisitesDlg());
            _log.Debug(EndOfSection);
        }

        /// <summary>
        /// The value of the installed configuration, or the property's current value when the
        /// configuration file gave none (read is empty).
        /// </summary>
        private string InstalledValue(string what, string read, Func<string> value, string property)
        {
            _log.DebugFormat("{0}: Getting the installed {1}", DateTime.Now.ToShortDateMilliseconds(), what);
            var result = read.Length > 0 ? value() : _session[property];
            _log.DebugFormat("{0} {1}: {2}", read.Length > 0 ? "installed" : "no configuration read, keeping " + property, what, result);
            _log.Debug(EndOfSection);
            return result;
        }

        private IList<ISqlInstance> GetSqlInstances(string machineName)
        {
            return new SqlHelper(_log, new MachineInfo(), new ProcessAdapter(), machineName).GetSqlInstances();
        }

        /// <summary>
        /// appcmd.exe of the system directory when it is there, else appcmd by name.
        /// </summary>
        private static string AppCmd
        {
            get { return FindProgram(Path.Combine(Environment.SystemDirectory, @"inetsrv\appcmd.exe"), "appcmd"); }
        }

        private static string FindProgram(string path, string name)
        {
            return File.Exists(path) ? path : name;
        }

        private int RunAppCmd(string arguments)
        {
            var exitCode = _executeProcess.Start(AppCmd, arguments, true);
            _log.DebugFormat("appcmd {0}: exit code {1}", arguments, exitCode);
            return exitCode;
        }
    }
}
