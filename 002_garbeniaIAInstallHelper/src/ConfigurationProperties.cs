/*
 * Reads installation and database settings from a ConfigurationProperties.xml file and falls back
 * to fixed defaults when the file or a node can't be read. FindConfigurationPropertiesXmlFile
 * chooses the file, and each property getter loads it again on every read, so nothing is cached
 * between calls. The SQL Server and report server properties pull pieces out of the stored
 * connection string and URL by splitting on fixed separators, so they depend on that text's
 * layout. Derived properties such as SQLServerHostNameInstance, SQLServerUsername and
 * SQLServerPassword call the other getters, and each getter falls back on its own.
 */
using System;
using System.IO;
using System.Xml;

namespace garbenia.IA.InstallHelper
{
    public class ConfigurationProperties
    {
        #region Public Properties

        /// <summary>
        /// An existing INTELLIMACCESS_HOME directory wins, with trailing backslashes removed. An
        /// unset variable gives null, which Directory.Exists treats as missing. Otherwise the
        /// installDirectory node is read. A missing file or node throws, since a null node fails on
        /// InnerXml, and the catch supplies the default folder.
        /// </summary>
        public static string InstallationDirectory
        {
            get
            {
                string installLocation = string.Empty;
                try
                {
                    string environmentVariable = Environment.GetEnvironmentVariable("INTELLIMACCESS_HOME");
                    if (Directory.Exists(environmentVariable))
                    {
                        installLocation = environmentVariable.TrimEnd('\\');
                        return installLocation;
                    }

                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    installLocation = configurationProperties.SelectSingleNode("configuration/properties/installDirectory").InnerXml;
                }
                catch
                {
                    // The fallback is the x86 Program Files folder on 64-bit systems, else Program
                    // Files on the System folder's drive.
                    if (Environment.Is64BitOperatingSystem)
                        installLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"garbenia\Intelli-M Access");
                    else
                        installLocation = Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)), @"Program Files\garbenia\Intelli-M Access");
                }

                return installLocation;
            }
        }

        /// <summary>
        /// Returns the connectionString node as stored, or a fixed local connection string when the
        /// file or node can't be read.
        /// </summary>
        public static string SQLConnectionString
        {
            get
            {
                string connectionString;
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    // InnerXml returns the node's markup, so escaped characters such as &amp; come
                    // back escaped rather than decoded.
                    connectionString = configurationProperties.SelectSingleNode("configuration/properties/connectionString").InnerXml;
                }
                catch
                {
                    connectionString = @"Data Source=.\PHYSICALSECURITY;Initial Catalog=garbenia;Uid=EACUser;Pwd=PASSWORD_PLACEHOLDER;";
                }

                return connectionString;
            }
        }

        public static string SQLServerInstance
        {
            get
            {
                string instanceName;
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    var connectionString = configurationProperties.SelectSingleNode("configuration/properties/connectionString").InnerXml;
                    // Only the first segment, the data source, is split on '=' and backslash. For
                    // example, 'Data Source=.\PHYSICALSECURITY' gives ['Data Source', '.',
                    // 'PHYSICALSECURITY'], so index 2 is the instance name. A data source without
                    // a backslash gives two parts, and an empty string is returned from inside the
                    // try instead of the fallback instance.
                    var connectionStringParts = connectionString.Split(';')[0].Split('=', '\\');
                    if (connectionStringParts.Length > 2)
                    {
                        return connectionStringParts[2];
                    }
                    return string.Empty;
                }
                catch
                {
                    instanceName = "PHYSICALSECURITY";
                }

                return instanceName;
            }
        }

        public static string SQLServerHostname
        {
            get
            {
                string hostname;
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    var connectionString = configurationProperties.SelectSingleNode("configuration/properties/connectionString").InnerXml;
                    // Splitting the whole string on '=', ';' and backslash puts the host at index
                    // 1 when Data Source is the first pair. With the default string that host is
                    // '.'. The instance name and later pairs land at higher indexes and are
                    // ignored.
                    return connectionString.Split('=', ';', '\\')[1];
                }
                catch
                {
                    hostname = ".";
                }
                return hostname;
            }
        }

        public static string SQLServerHostNameInstance
        {
            get
            {
                // SQLServerInstance and SQLServerHostname each load the file separately. An empty
                // instance yields the bare host, such as 'server'. Otherwise the result has the
                // form 'server\INSTANCE'.
                string instanceName = SQLServerInstance;
                if (instanceName.Length > 0)
                {
                    return SQLServerHostname + @"\" + instanceName;
                }
                return SQLServerHostname;
            }
        }

        public static bool SQLServerHostnameIsLocal
        {
            get
            {
                string hostname = SQLServerHostname;
                // The 'local' test is a case-sensitive substring match. So '(local)' and
                // 'localhost' count as local, but 'LOCALHOST' does not.
                if (hostname.Contains("local") || hostname == "." || hostname == "127.0.0.1")
                    return true;
                else
                    return false;
            }
        }

        public static string SQLServerCredentials
        {
            get
            {
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    var connectionString = configurationProperties.SelectSingleNode("configuration/properties/connectionString").InnerXml;
                    var connectionStringParts = connectionString.Split('=', ';', '\\');

                    int idxUID = 0;
                    int idxPWD = 0;
                    // Each key is found by a case-insensitive substring match, and its value is
                    // taken from the next element. A later match overwrites an earlier one. For
                    // '...;Uid=EACUser;Pwd=x;' the indexes point at 'EACUser' and 'x'.
                    for (int i = 0; i < connectionStringParts.Length; ++i)
                    {
                        if (connectionStringParts[i].ToLower().Contains("uid"))
                            idxUID = i + 1;
                        if (connectionStringParts[i].ToLower().Contains("pwd"))
                            idxPWD = i + 1;
                    }

                    // A found key always stores i + 1, so zero means the key never appeared.
                    // Throwing sends that case to the same default as a failed read.
                    if (idxUID == 0 || idxPWD == 0)
                    {
                        throw new Exception();
                    }

                    // The credentials are rebuilt as 'Uid=...;Pwd=...' so that SQLServerUsername
                    // and SQLServerPassword can split them at fixed positions. If a key is the
                    // last element, its index falls past the end, and the IndexOutOfRangeException
                    // also lands in the catch.
                    return string.Format("Uid={0};Pwd={1}", connectionStringParts[idxUID], connectionStringParts[idxPWD]);
                }
                catch
                {
                    return "Uid=EACUser;Pwd=PASSWORD_PLACEHOLDER;";
                }
            }
        }

        public static string SQLServerUsername
        {
            get
            {
                try
                {
                    // Splitting 'Uid=EACUser;Pwd=x' on '=' and ';' gives ['Uid', 'EACUser', 'Pwd',
                    // 'x']. Index 1 is the user name, and SQLServerPassword takes index 3 from the
                    // same split.
                    return SQLServerCredentials.Split('=', ';')[1];
                }
                catch
                {
                    return "EACUser";
                }
            }
        }

        public static string SQLServerPassword
        {
            get
            {
                try
                {
                    return SQLServerCredentials.Split('=', ';')[3];
                }
                catch
                {
                    return "PASSWORD_PLACEHOLDER";
                }
            }
        }

        /// <summary>
        /// Returns the reportServerUrl node as stored, or a fixed localhost report server URL on
        /// any failure.
        /// </summary>
        public static string ReportServerUrl
        {
            get
            {
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    return configurationProperties.SelectSingleNode("configuration/properties/reportServerUrl").InnerXml;
                }
                catch
                {
                    return "http://localhost/ReportServer_PHYSICALSECURITY";
                }
            }
        }

        public static string ReportServerHostname
        {
            get
            {
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    var reportServerUrl = configurationProperties.SelectSingleNode("configuration/properties/reportServerUrl").InnerXml;
                    return reportServerUrl.Split('/')[2];
                }
                catch
                {
                    return "localhost";
                }
            }
        }

        public static string ReportServerDatabaseInstance
        {
            get
            {
                try
                {
                    XmlDocument configurationProperties = new XmlDocument();
                    string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                    configurationProperties.Load(configurationPropertiesXmlPath);
                    var reportServerUrl = configurationProperties.SelectSingleNode("configuration/properties/reportServerUrl").InnerXml;
                    var reportServerUrlList = reportServerUrl.Split('/');
                    // The instance is the piece after the first underscore of the last path
                    // segment, so 'ReportServer_PHYSICALSECURITY' gives 'PHYSICALSECURITY'. A
                    // segment with no underscore, or an empty one left by a trailing slash, throws
                    // IndexOutOfRangeException and returns the default.
                    return reportServerUrlList[reportServerUrlList.Length - 1].Split('_')[1];
                }
                catch
                {
                    return "PHYSICALSECURITY";
                }
            }
        }

        #endregion Public Properties

        #region Helper Functions

        /// <summary>
        /// Tries three locations in order. First is the Configuration folder under
        /// INTELLIMACCESS_HOME, then the same file under the common program files folder, then a
        /// folder derived from a service's registered ImagePath. Only the first two are checked
        /// with File.Exists. The third path is returned unchecked, and an empty string comes back
        /// when the service key or value is absent. In either case the caller's Load throws and it
        /// falls back.
        /// </summary>
        private static string FindConfigurationPropertiesXmlFile()
        {
            string configurationPropertiesXmlPath = string.Empty;
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("INTELLIMACCESS_HOME")))
            {
                configurationPropertiesXmlPath = Path.Combine(Environment.GetEnvironmentVariable("INTELLIMACCESS_HOME"), @"Configuration\ConfigurationProperties.xml");
            }
            // File.Exists returns false for the empty path left when the variable is unset, so
            // that case moves on to the next location.
            if (!File.Exists(configurationPropertiesXmlPath))
            {
                configurationPropertiesXmlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Garbenia\Intelli-M Access\Configuration\ConfigurationProperties.xml");
            }
            if (!File.Exists(configurationPropertiesXmlPath))
            {
                string eacPath = string.Empty;
                // This reset makes the method return an empty string, not the common program files
                // path, when the registry gives no service path.
                configurationPropertiesXmlPath = string.Empty;
                using (Microsoft.Win32.RegistryKey eacKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services\\garbenia EAC Data Access"))
                {
                    if (eacKey != null)
                    {
                        eacPath = (string)eacKey.GetValue("ImagePath", "");
                    }
                }
                if (!string.IsNullOrEmpty(eacPath))
                {
                    // Quotes around the executable path are stripped before splitting so they
                    // don't stay attached to the drive or the file name.
                    eacPath = eacPath.TrimEnd('"');
                    eacPath = eacPath.TrimStart('"');
                    string[] folders = eacPath.Split('\\');
                    // Adding a backslash to the drive makes Path.Combine start from its root. 'C:'
                    // alone would produce a drive-relative path.
                    configurationPropertiesXmlPath = Path.Combine(configurationPropertiesXmlPath, folders[0] + "\\");
                    // The loop stops before the last two segments, dropping the executable and its
                    // folder. For example, 'C:\A\B\bin\svc.exe' yields
                    // 'C:\A\B\Configuration\ConfigurationProperties.xml'.
                    for (int i = 1; i < folders.Length - 2; ++i)
                    {
                        configurationPropertiesXmlPath = Path.Combine(configurationPropertiesXmlPath, folders[i]);
                    }
                    configurationPropertiesXmlPath = Path.Combine(configurationPropertiesXmlPath, @"Configuration\ConfigurationProperties.xml");
                }
            }
            return configurationPropertiesXmlPath;
        }

        /// <summary>
        /// Unlike SQLConnectionString, this returns an empty string instead of a default when
        /// reading fails, so an empty result marks a failed read.
        /// </summary>
        public static string GetConnectionStringFromConfigurationPropertiesXmlFile()
        {
            try
            {
                XmlDocument configurationProperties = new XmlDocument();
                string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                configurationProperties.Load(configurationPropertiesXmlPath);
                return configurationProperties.SelectSingleNode("configuration/properties/connectionString").InnerXml;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string rather than a default URL on failure, unlike ReportServerUrl.
        /// </summary>
        public static string GetReportServerUrlFromConfigurationPropertiesXmlFile()
        {
            try
            {
                XmlDocument configurationProperties = new XmlDocument();
                string configurationPropertiesXmlPath = FindConfigurationPropertiesXmlFile();
                configurationProperties.Load(configurationPropertiesXmlPath);
                return configurationProperties.SelectSingleNode("configuration/properties/reportServerUrl").InnerXml;
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion Helper Functions
    }
}
