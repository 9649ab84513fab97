using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using Garbenia.EAC.Utilities.Caching;
using Garbenia.EAC.Utilities.Log;
using log4net;
using System.Data;
using Cache = Garbenia.EAC.Utilities.Caching.Cache;

namespace Garbenia.EAC.Utilities.Configuration {
    /// <summary>
    /// Static settings reader. Each value is looked up first in a process environment variable
    /// named "IAENV_" plus the property name, then in an XML option file, and is cached under
    /// "&lt;type&gt;_&lt;property&gt;" for CacheExpirationInSeconds. An empty or whitespace result
    /// falls back to the caller's default.
    /// </summary>
    public class IntelliMConfigurationProperties {

        #region DEFAULT CONFIGURATION
        private const string DefaultConnectionString = @"Data Source =.\PHYSICALSECURITY;Initial Catalog = garbenia; Uid=EACUser;Pwd=YOUR_PASSWORD;";
        #endregion DEFAULT CONFIGURATION

        #region Global Constants

        private const string SSOConfigurationType = "SSO";
        private const string CloudConfigurationType = "CLOUD";
        private const string ConfigConfigurationType = "CONFIG";
        private const int CacheExpirationInSeconds = 60;

        #endregion Global Constants

        #region Internal Variables

        private static readonly ILog _logger = LogManager.GetLogger("IntelliMConfigurationProperties");
        private static readonly ICache _cache = new Cache("IntelliMConfigurationPropertiesCache");

        // Rules Engine User
        public const string RulesEngineUser_UserName = "__rulesengine__user__";

        // local system user
        public const string SystemUserName = "GARBENIA";

        // EIDC-Plus
        public const uint EIDCPlus_SerialNumberMinimum = 5000000;

        #endregion

        #region Utilities

        /// <summary>
        /// Returns an empty XmlDocument when no file is found. Queries on it then find no node and
        /// yield "". A malformed file makes Load throw, and GetProperty catches that and logs it.
        /// </summary>
        private static XmlDocument GetDocument(string path)
        {
            XmlDocument document = new XmlDocument();

            string fileName = FindConfigurationPropertiesXmlFile(path);
            if (!String.IsNullOrEmpty(fileName))
            {
                FileInfo fi = new FileInfo(fileName);
                _logger.Verbose($"Configuration Filename: {fileName}, Exists? {fi.Exists}");
                if (fi.Exists)
                {
                    document.Load(fileName);
                }
            }
            else
            {
                _logger.Verbose($"File returned from FindConfigurationPropertiesXmlFile({path}) blank");
            }
            return document;
        }

        /// <summary>
        /// These re-read the file on every access, so readers go through GetCachedProperty to avoid
        /// a disk read per property.
        /// </summary>
        private static XmlDocument ConfigDoc => GetDocument(string.Empty);
        private static XmlDocument CloudDoc => GetDocument(@"Configuration\CloudOptions.xml");
        private static XmlDocument SsoDoc => GetDocument(@"Configuration\SsoOptions.xml");

        /// <summary>
        /// This algorithm will look in a configuration properties xml file (see IntelliMConfigurationProperties.xml sample) in the following order
        /// 1) INTELLIMACCESS_HOME
        /// </summary>
        /// <returns></returns>
        private static string FindConfigurationPropertiesXmlFile(string fileName = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // A null or empty argument selects the main options file, which is what ConfigDoc
                // relies on.
                fileName = @"Configuration\ConfigurationProperties.xml";
            }
            // Keep the relative name: fileName is overwritten below, and each fallback location is
            // built from this value.
            string baseFileName = fileName;
            string path = Environment.GetEnvironmentVariable("INTELLIMACCESS_HOME");
            if (!String.IsNullOrEmpty(path))
            {
                fileName = Path.Combine(path, fileName);
            }
            // If INTELLIMACCESS_HOME is unset, fileName is still relative here, so File.Exists
            // resolves it against the current working directory.
            if (File.Exists(fileName))
            {
                return fileName;
            }
            _logger.Verbose("File (" + fileName + ") not found using the environment variable INTELLIMACCESS_HOME");
            // A missing ProgramFiles variable gives "", so the path stays relative rather than
            // throwing.
            fileName = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") ?? "", @"Garbenia\Intelli-M Access\" + baseFileName);
            if (File.Exists(fileName))
            {
                return fileName;
            }
            _logger.Verbose("File (" + fileName + ") not found at in the standard install directory");
            _logger.Verbose("attempting to look for it near where the DAS is located");

            // I am underwhelmed by the implementation of finding the data access layer.
            // however, registry keys are not safe...
            // C:\Program Files (x86)\Demo\Access Center\bin\Garbenia.Svc.exe
            string imageName = string.Empty;
            fileName = string.Empty;
            using (RegistryKey imagePath = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\garbenia EAC Data Access"))
            {
                if (imagePath != null)
                {
                    imageName = (string)imagePath.GetValue(@"ImagePath", "");
                }
            }
            if (!String.IsNullOrEmpty(imageName))
            {
                // ImagePath values with spaces are usually quoted. The quotes must go before
                // splitting, or they would stay in the first and last segments.
                imageName = imageName.TrimEnd('"');
                imageName = imageName.TrimStart('"');
                string[] Folders = imageName.Split('\\');
                // The trailing separator keeps the drive rooted. Path.Combine("C:", "A") gives the
                // drive-relative "C:A", while "C:\" + "A" gives "C:\A".
                fileName = Path.Combine(fileName, Folders[0] + "\\");
                // Skips the last two segments, the executable and its folder. For
                // "C:\A\B\bin\Svc.exe" the segments are [C:, A, B, bin, Svc.exe] (length 5), i
                // runs 1..2, and the result is C:\A\B\<baseFileName>.
                for (int i = 1; i < (Folders.Length - 2); i++)
                {
                    fileName = Path.Combine(fileName, Folders[i]);
                }
                fileName = Path.Combine(fileName, baseFileName);
                if (!File.Exists(fileName))
                {
                    _logger.Verbose("File (" + fileName + ") not found at where the DAS is located");
                }
            }
            return fileName;
        }

        private static bool TryGetEnvironmentVariable(string property, out string variable)
        {
            // The variable name uses only the property name, not the file type, so one IAENV_
            // variable overrides a property of that name in every options file. Example:
            // IAENV_connectionString. Only the process environment is read.
            variable = Environment.GetEnvironmentVariable("IAENV_" + property, EnvironmentVariableTarget.Process);
            // A variable set to an empty string counts as unset, and lookup falls through to the
            // XML file.
            return !string.IsNullOrEmpty(variable);
        }

        private static CommonEnums.CodeEnvironment GetCodeEnvironment()
        {
            try
            {
                // Enum.Parse is case-insensitive here, so "production" works. A numeric string
                // maps by position in CodeEnvironment, so reordering the enum changes what such a
                // value means.
                return (CommonEnums.CodeEnvironment)Enum.Parse(typeof(CommonEnums.CodeEnvironment), GetCachedProperty(CloudConfigurationType, "codeEnvironment",""), true);
            }
            catch (ArgumentException)
            {
                // An empty or unknown name throws ArgumentException, and that case means Local
                // without logging.
                return CommonEnums.CodeEnvironment.Local;
            }
            catch (Exception ex)
            {
                _logger.Error("Error in GetCodeEnvironment()", ex);
            }
            return CommonEnums.CodeEnvironment.Local;
        }

        private static string GetCachedProperty(string xmlName, string propertyName, string defaultValue = "")
        {
            // The key includes the file type, so the same property name in two files gets two
            // cache entries. Example: "CLOUD_codeEnvironment".
            var key = xmlName + "_" + propertyName;
            // The factory runs only when the key is absent or expired. Edits to a file or to
            // environment variables may therefore not show until the 60 second expiry passes.
            var cachedValue = _cache.GetOrAdd(key, () => GetProperty(xmlName, propertyName), TimeSpan.FromSeconds(CacheExpirationInSeconds));

            // A whitespace-only value is treated as missing, so the default is returned and never
            // the blanks.
            if (!String.IsNullOrWhiteSpace(cachedValue)) return cachedValue;
            return defaultValue;
        }

        private static string GetProperty(string xmlName, string propertyName)
        {
            String propertyStringValue = string.Empty;
            bool getFromEnvironment = false;
            try
            {
                getFromEnvironment = TryGetEnvironmentVariable(propertyName, out propertyStringValue);
                if (getFromEnvironment)
                {
                    return propertyStringValue;
                }

                XmlDocument xmlDocument = null;
                // An unrecognised file type leaves xmlDocument null, and the property reads as "".
                switch (xmlName)
                {
                    case ConfigConfigurationType:
                        xmlDocument = ConfigDoc;
                        break;
                    case CloudConfigurationType:
                        xmlDocument = CloudDoc;
                        break;
                    case SSOConfigurationType:
                        xmlDocument = SsoDoc;
                        break;
                }
                if (xmlDocument != null)
                {
                    // The path is relative to the document root, so the XML must be
                    // <configuration><properties><name>. Element names are case-sensitive.
                    var node = xmlDocument.SelectSingleNode(@"configuration/properties/" + propertyName);
                    propertyStringValue = node == null ? "" : node.InnerText;
                    _logger.Verbose($"GetCachedProperty({propertyName}) found={!string.IsNullOrEmpty(propertyStringValue)}");
                }
                else
                {
                    _logger.Verbose($"Fetching property \"{propertyName}\" from {xmlName} but XmlDocument is null");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed so that a bad file or variable yields the default
                // rather than failing the caller.
                _logger.Error($"NON-FATAL ERROR. Property \"{propertyName}\" from {(getFromEnvironment ? "Environment" : xmlName)} caused exception {ex}");
            }
            // Values from an XML file, including "", are returned and therefore cached.
            return propertyStringValue;
        }

        private static bool GetBool(string xmlName, string propertyName, bool defaultValue = false)
        {
            string booleanString = GetCachedProperty(xmlName, propertyName);
            // bool.TryParse accepts only "true" or "false" in any case, with surrounding
            // whitespace allowed. A value such as "1" or "yes" gives the default.
            if (!string.IsNullOrWhiteSpace(booleanString) && bool.TryParse(booleanString, out var booleanValue))
            {
                return booleanValue;
            }
            return defaultValue;
        }

        private static int GetInt(string xmlName, string propertyName, int defaultValue = 0)
        {
            string intString = GetCachedProperty(xmlName, propertyName);
            // A value that is not an integer or falls outside Int32 range gives the default, not
            // an exception.
            if (!string.IsNullOrWhiteSpace(intString) && int.TryParse(intString, out var intValue))
            {
                return intValue;
            }
            return defaultValue;
        }

        private static ulong GetUlong(string xmlName, string propertyName, ulong defaultValue = 0)
        {
            string ulongString = GetCachedProperty(xmlName, propertyName);
            // A negative value or one beyond UInt64 range gives the default.
            if (!string.IsNullOrWhiteSpace(ulongString) && ulong.TryParse(ulongString, out var ulongValue))
            {
                return ulongValue;
            }
            return defaultValue;
        }

        #endregion Utilities

        #region General Configuration

        /// <summary>
        /// the connection string for the DAS. 
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                string connStr = GetCachedProperty(ConfigConfigurationType, "connectionString");
                // The cached getter already maps blanks to "", so any empty value selects the
                // built-in connection string.
                if (String.IsNullOrEmpty(connStr))
                {
                    connStr = DefaultConnectionString;
                }
                return connStr;
            }
        }

        /// <summary>
        /// this controls how many downloads can occur at any given time
        /// adding for Ticket 3757, enabling the IntelliMConfigurationProperties (using Environment.) so we can set it in the config.
        /// </summary>
        public static string MaxConcurrentDownloads => GetCachedProperty(ConfigConfigurationType, "maxConcurrentDownloads");

        /// <summary>
        /// this controls the onSqlExecuting timeout for dataProviers.
        /// </summary>
        public static string SQLCommandTimeoutSeconds => GetCachedProperty(ConfigConfigurationType, "SQLCommandTimeoutSeconds");

        /// <summary>
        /// URL for eIDC registration server, see RegistrationServerParameters
        /// </summary>
        public static RegistrationServerParameters RegistrationServer
        {
            get
            {
                // An absent value gives a default-constructed RegistrationServerParameters instead
                // of null.
                string regServerStr = GetCachedProperty(ConfigConfigurationType, "CustomerRegistrationServer");
                if (!String.IsNullOrEmpty(regServerStr))
                {
                    return RegistrationServerParameters.FromString(regServerStr);
                }
                return new RegistrationServerParameters();
            }
        }

        /// <summary>
        /// here we can specify the local container/physical install path...
        /// </summary>
        public static string InstallDirectory => GetCachedProperty(ConfigConfigurationType, "installDirectory");

        /// <summary>
        /// the path to the Themes folder
        /// </summary>
        public static string ThemesPath => GetCachedProperty(ConfigConfigurationType, "themesPath");

        /// <summary>
        /// the key for encryption, do not go over 128 bits / 16 chars
        /// </summary>
        public static string EncryptionKey => GetCachedProperty(ConfigConfigurationType, "encryptionKey");

        /// <summary>
        /// the init vector for the encryption, do not go over 128 bits / 16 chars
        /// </summary>
        public static string EncryptionInitVector => GetCachedProperty(ConfigConfigurationType, "encryptionInitVector");

        /// <summary>
        /// list of trusted servers, comma deliminated
        /// </summary>
        public static string TrustedServers => GetCachedProperty(ConfigConfigurationType, "trustedServers");

        /// <summary>
        /// Self-explanatory.
        /// Basically resets every counter if set to true (the one in the XML).
        /// Only used in DAS.
        /// </summary>
        public static bool ResetCounters => GetBool(ConfigConfigurationType, "ResetCounters");

        /// <summary>
        /// sets the number of seconds between DeviceStatus update intervals
        /// default is 60
        /// </summary>
        public static int DeviceStatusTimerInterval => GetInt(ConfigConfigurationType, nameof(DeviceStatusTimerInterval), CacheExpirationInSeconds);

        /// <summary>
        /// Specifies how long in seconds the RulesAction host should wait between activations.
        /// </summary>
        public static int RuleActionBulkSelectTimer => GetInt(ConfigConfigurationType, nameof(RuleActionBulkSelectTimer));

        #endregion General Configuration

        #region Intelli-M Plus Support

        /// <summary>
        /// if using Intelli-M Plus, this points to a Network path where the master certificate is located,
        /// Do not commit to Source Control
        /// </summary>
        public static string SyderoMasterCertAddress => GetCachedProperty(ConfigConfigurationType, "syderoMasterCertAddress");

        /// <summary>
        /// if using Intelli-M Plus this is the apiKey for the Web Service (during the Cert Handshake)
        /// the Cert Manager
        /// Used by the DAS which needs to make certifcate requests to DeviceLayer's CertManager
        /// </summary>
        public static string SyderoCertAPIKey => GetCachedProperty(ConfigConfigurationType, "syderoCertAPIKey", @"YOUR_CERT_API_KEY");

        /// <summary>
        /// If True DAS handles Certificate Issuance CertManager
        /// </summary>
        public static bool IsSyderoCertHolder => GetBool(ConfigConfigurationType, "isSyderoCertHolder");

        /// <summary>
        /// if using Intelli-M Plus, it needs a method to call back to the DAS to get encralled
        /// </summary>
        public static string SyderoDeviceAddress => GetCachedProperty(ConfigConfigurationType, "syderoDeviceAddress");

        /// <summary>
        /// if using Intelli-M Plus, this tells the DAS how long to wait between checks to the device
        /// for auditing purposes.
        /// </summary>
        public static int SyderoAuditTimerInterval => GetInt(ConfigConfigurationType, "syderoAuditTimerInterval", 750);

        /// <summary>
        /// the name of the Passthrough GroupName as defined in the Sydero System
        /// </summary>
        public static string SyderoPassThroughGroupName => GetCachedProperty(ConfigConfigurationType, "syderoPassThroughGroupName", @"EmergencyPassThrough");

        /// <summary>
        /// the name of the Lock Down Clear GroupName as defined in the Sydero System
        /// </summary>
        public static string SyderoLockdownClearGroupName => GetCachedProperty(ConfigConfigurationType, "syderoLockdownClearGroupName", @"LockdownClear");

        #endregion Intelli-M Plus Support

        #region Serial Number Constants

        /// <summary>
        /// we use this from PACE to include valid serial numbers outside of the typical ranges.
        /// format is "serialnumber,serialnumber,serialnumber-serialnumber,serialnumber"
        /// eg  "53506914,80001,80005-80010"
        /// </summary>
        public static string SerialMismatchRanges => GetCachedProperty(ConfigConfigurationType, "SerialMismatchRanges");

        #endregion Serial Number Constants

        #region Throttling

        /// <summary>
        /// controls how often the host prunes credentials considered in 'penalty mode'
        /// to allow legit users to return after being considered for penalty mode
        /// </summary>
        public static int CredentialCachePruneIntervalInSeconds => GetInt(ConfigConfigurationType, "CredentialCachePruneIntervalInSeconds", 7200);
        #endregion Throttling


        /// <summary>
        /// List of comma-separated names to check against for Display Name in User Records / History Records
        /// </summary>
        public static string HistoryUserNameMasks => GetCachedProperty(ConfigConfigurationType, "HistoryUserNameMasks");

        #region SSO Parameters

        /// <summary>
        /// The flag is read from an element named "SSO" in SsoOptions.xml, or from IAENV_SSO.
        /// </summary>
        public static bool UseSSO => GetBool(SSOConfigurationType, SSOConfigurationType);

        public static string SSOUrl => GetCachedProperty(SSOConfigurationType, "SSOUrl");

        public static string SSOClientId => GetCachedProperty(SSOConfigurationType, "SSOClientId");

        public static string SSOSecret => GetCachedProperty(SSOConfigurationType, "SSOSecret");

        public static string SSORedirectUrl => GetCachedProperty(SSOConfigurationType, "SSORedirectUrl");

        public static string SSOPostRedirectUrl => GetCachedProperty(SSOConfigurationType, "SSOPostRedirectUrl");

        public static string SSOResponseType => GetCachedProperty(SSOConfigurationType, "SSOResponseType");

        public static string SSOApiClientId => GetCachedProperty(SSOConfigurationType, "SSOApiClientId");

        public static string SSOApiTokenUrl => GetCachedProperty(SSOConfigurationType, "SSOApiTokenUrl");

        public static string SSOApiSecret => GetCachedProperty(SSOConfigurationType, "SSOApiSecret");

        public static bool EmbeddedSSO => GetBool(SSOConfigurationType, "EmbeddedSSO", false);

        /// <summary>
        /// The key is "SSOApiLocalCert", not the property name, and the same applies to the
        /// password below.
        /// </summary>
        public static string SSOLocalCert => GetCachedProperty(SSOConfigurationType, "SSOApiLocalCert");

        public static string SSOLocalCertPass => GetCachedProperty(SSOConfigurationType, "SSOApiLocalCertPass");

        #endregion SSO Parameters

        #region Cloud Configuration

        public static bool CloudHosted => GetBool(CloudConfigurationType, "cloudHosted");

        public static string SubjectAlternativeNames => GetCachedProperty(CloudConfigurationType, "subjectAlternativeNames");

        public static string RootDomain => GetCachedProperty(CloudConfigurationType, "rootDomain");

        /// <summary>
        /// sets the port for the PACE Device (encapsulated speaker protocol) to arrange connections between 
        /// cloud server and the device
        /// </summary>
        public static int EngagePort => GetInt(CloudConfigurationType, "engagePort", 19800);

        /// <summary>
        /// sets the port for the eIDC 32 Bit (encapsulated speaker protocol) to arrange connections between 
        /// cloud server and the device
        /// </summary>
        public static int eIDC32Port => GetInt(CloudConfigurationType, "eidc32Port", 18800);

        /// <summary>
        /// sets the port for the eIDC 64 Bit (encapsulated speaker protocol) to arrange connections between 
        /// cloud server and the device
        /// </summary>
        public static int EIDCPlusPort => GetInt(CloudConfigurationType, "eidcPlusPort", 20800);

        /// <summary>
        /// nameof ties the XML element and the IAENV_ name to the property name, so renaming the
        /// property changes the key that is read.
        /// </summary>
        public static string MySqlConnectionString => GetCachedProperty(CloudConfigurationType, nameof(MySqlConnectionString));

        public static string CustomerPortalAddress => GetCachedProperty(CloudConfigurationType, "customerPortalAddress");

        public static string CustomerPortalWebAddress => GetCachedProperty(CloudConfigurationType, "customerPortalWebAddress");

        public static bool RequireEmailUsername => GetBool(CloudConfigurationType, nameof(RequireEmailUsername));

        public static string NSBTransport => GetCachedProperty(CloudConfigurationType, "NSBTransport");

        public static string NSBConnectionString => GetCachedProperty(CloudConfigurationType, "NSBConnectionString");

        public static string NSBErrorQueue => GetCachedProperty(CloudConfigurationType, "NSBErrorQueue");

        public static bool NSBEnableOutbox => GetBool(CloudConfigurationType, "NSBEnableOutbox");

        public static bool MultipleWebHalInstances => GetBool(CloudConfigurationType, "MultipleWebHalInstances");

        public static bool NSBConnectionPerDevice => GetBool(CloudConfigurationType, "NSBConnectionPerDevice");

        public static string MaxHeartbeatElapsed => GetCachedProperty(CloudConfigurationType, "MaxHeartbeatElapsed");

        public static string MaxConnections => GetCachedProperty(CloudConfigurationType, "MaxConnections");

        public static bool UseQueueReservations => GetBool(CloudConfigurationType, "UseQueueReservations");

        public static string DynatraceEndpoint => GetCachedProperty(CloudConfigurationType, "DynatraceEndpoint");

        public static string MetricReporter => GetCachedProperty(CloudConfigurationType, "MetricReporter");

        public static string PFXFileName => GetCachedProperty(CloudConfigurationType, "pfx_filename");

        public static string PFXPassword => GetCachedProperty(CloudConfigurationType, "pfx_password");

        /// <summary>
        /// Not cached as an enum; it is parsed from the cached string on every read.
        /// </summary>
        public static CommonEnums.CodeEnvironment CodeEnvironment => GetCodeEnvironment();

        public static string AWSSQSBaseURL => GetCachedProperty(CloudConfigurationType, "AWSSQSBaseURL");

        public static bool HealthCheck_CheckMessageCount => GetBool(CloudConfigurationType, "HealthCheck_CheckMessageCount", true);

        public static int HealthCheck_MaximumMessageCountToBeHealthy => GetInt(CloudConfigurationType, "HealthCheck_MaximumMessageCountToBeHealthy", 2000);

        public static int HealthCheck_HealthyResponsesBeforeRealChecking => GetInt(CloudConfigurationType, "HealthCheck_HealthyResponsesBeforeRealChecking", 20);

        public static int HealthCheck_IntervalInSeconds => GetInt(CloudConfigurationType, "HealthCheck_IntervalInSeconds", 30);

        public static string HealthCheck_WebhookURL => GetCachedProperty(CloudConfigurationType, "HealthCheck_WebhookURL");

        public static int HealthCheck_StatusLoggingInterval => GetInt(CloudConfigurationType, "HealthCheck_StatusLoggingInterval", 20);

        public static string DASServiceLocation => GetCachedProperty(CloudConfigurationType, "DAS_ServiceLocation");

        public static string WebHalLocation => GetCachedProperty(CloudConfigurationType, "WebHal_ServiceLocation");

        public static string RuleActionServiceLocation => GetCachedProperty(CloudConfigurationType, "RuleAction_ServiceLocation");

        public static string PrivilegeDeviceCacheUpdateTimerSecs => GetCachedProperty(CloudConfigurationType, nameof(PrivilegeDeviceCacheUpdateTimerSecs));

        #endregion Cloud Configuration

        #region CCM

        public static string SecurityServiceURL => GetCachedProperty(CloudConfigurationType, "SecurityService_URL");

        public static string SecurityServiceAPIKey => GetCachedProperty(CloudConfigurationType, "SecurityService_APIKey");

        public static string EndpointJWTToken => GetCachedProperty(CloudConfigurationType, "Endpoint_JWTToken");

        public static string EndpointSecret => GetCachedProperty(CloudConfigurationType, "Endpoint_Secret");

        public static string EndpointSettings => GetCachedProperty(CloudConfigurationType, "Endpoint_Settings");

        public static string EndpointSaveSettings => GetCachedProperty(CloudConfigurationType, "Endpoint_SaveSettings");
        #endregion

        #region AD Collector

        public static string ADCollectorURL => GetCachedProperty(CloudConfigurationType, "ADCollector_URL");

        #endregion AD Collector

        #region WebUI

        public static bool ShowCloudActiveDirectory => GetBool(CloudConfigurationType, "ShowCloudActiveDirectory");

        #endregion WebUI

        #region Update Service

        /// <summary>
        /// Defaults to true when absent or unparsable, unlike most flags here.
        /// </summary>
        public static bool UseUpdateService => GetBool(ConfigConfigurationType, "useUpdateService", true);

        /// <summary>
        /// The element read is "apiKey", so the override variable is IAENV_apiKey.
        /// </summary>
        public static string CertApiKey => GetCachedProperty(ConfigConfigurationType, "apiKey", "on_prem");

        #endregion Update Service
    }
}

namespace Garbenia.EAC.Utilities.CommonEnums
{
    /// <summary>
    /// Member names are what codeEnvironment values must match, ignoring case.
    /// </summary>
    public enum CodeEnvironment
    {
        Local,
        Development,
        QA,
        Production,
        SalesDemo,
        Training
    }
}
