/*
 * Single static instance of an XML-file configuration backed by ConfigurationProperties.xml,
 * exposing typed static properties for each setting. Every property read goes through the base
 * Value lookup, and the lookup order depends on the mode. In container mode it first checks the
 * key with `_container` appended; otherwise it goes straight to an environment variable with the
 * IAENV_ prefix, then to the cached XML values. For example, with container mode off,
 * ConnectionString checks IAENV_connectionString, then the `connectionString` element, and falls
 * back to the default if both are empty.
 */
namespace Garbenia.EAC.Utilities.Configuration
{
	public sealed class ConfigurationPropertiesConfiguration : XMLFileConfiguration
	{
		public const uint EIDCPlus_SerialNumberMinimum = 5000000;
		public const string RulesEngineUser_UserName = "__rulesengine__user__";

		public const string DefaultAPIPassword = "<default-api-password>";
		public const string SystemUserName = "GARBENIA";
		public const string UnknownUserName = "Unknown";

		/// <summary>
		/// The constructor is private, so this is the only instance. Constructing it only marks the
		/// cache stale; the XML file is located and read on the first property access.
		/// </summary>
		private static readonly ConfigurationPropertiesConfiguration Provider = new ConfigurationPropertiesConfiguration();

		private const string ConnectionString_Default = "Data Source =.\\PHYSICALSECURITY;Initial Catalog = garbenia; Uid=EACUser;Pwd=<password>;";
		private ConfigurationPropertiesConfiguration()
			: base()
		{
		}

		/// <summary>
		/// Writes every loaded key at Info level, masking keys that look secret. It also writes
		/// IsContainerMode, because the base logger checks for this exact type.
		/// </summary>
		public static void LogAllValues()
		{
			Provider.InnerLogAllValues();
		}


		protected override string XMLFileName => "ConfigurationProperties";

		/// <summary>
		/// Environment lookups go through EnvironmentConfiguration, which stores names lowercased.
		/// So IAENV_sqlcommandtimeoutseconds and IAENV_SQLCommandTimeoutSeconds both override
		/// SQLCommandTimeoutSeconds.
		/// </summary>
		protected override bool AllowEnvironmentVariableOverrides => true;
		protected override string EnvironmentValueOverridePrefix => EnvironmentValueOverridePrefix_Default;

		/// <summary>
		/// Parsed again on every get. When the setting is empty, the result has null strings and
		/// port 0, not the http/24752 defaults that FromString applies.
		/// </summary>
		public static RegistrationServerParameters RegistrationServerParameters
		{
			get
			{
				var cParams = Provider.Value("CustomerRegistrationServer");
				if (!string.IsNullOrEmpty(cParams))
				{
					return RegistrationServerParameters.FromString(cParams);
				}
				return new RegistrationServerParameters();
			}
		}

		/// <summary>
		/// The API Key to use when registering with the cert server
		/// </summary>
		public static string CertificateServerAPIKey => Provider.Value("CertificateServerAPIKey", "on_prem");
		public static string ConnectionString => Provider.Value("connectionString", ConnectionString_Default);
		/// <summary>
		/// 2 * 60 * 60 = 7200 seconds, which is two hours. Values that are not integers fall back
		/// to this default, with a debug log.
		/// </summary>
		public static int CredentialCachePruneIntervalInSeconds => Provider.Value<int>("CredentialCachePruneIntervalInSeconds", 2 * 60 * 60);
		public static int DeviceStatusTimerInterval => Provider.Value<int>("DeviceStatusTimerInterval", 15);
		public static string EncryptionInitVector => Provider.Value("encryptionInitVector");
		public static string EncryptionKey => Provider.Value("encryptionKey");
		public static bool ExecuteMinuteTasks => Provider.Value<bool>("ExecuteMinuteTasks", true);
		public static string HistoryUserNameMasks => Provider.Value("HistoryUserNameMasks");
		public static string GARBENIASupportSiteLink => Provider.Value("GARBENIASupportSiteLink");
		public static string GarbeniaWebAddress => Provider.Value("GarbeniaWebAddress", "Localhost");
		public static string InstallDirectory => Provider.Value("installDirectory");
		public static int MaxConcurrentDownloads => Provider.Value<int>("maxConcurrentDownloads", 5);
		public static bool ResetCounters => Provider.Value<bool>("ResetCounters", false);
		/// <summary>
		/// A default of 0 is also returned when the value is missing or not an integer.
		/// </summary>
		public static int RuleActionBulkSelectTimer => Provider.Value<int>("RuleActionBulkSelectTimer", 0);
		public static string RuleActionPluginsRelativePath => Provider.Value("RuleActionPlugins_Rel", @"Application\RuleActionPlugins");
		public static string SerialMismatchRanges => Provider.Value("SerialMismatchRanges");
		public static int SQLCommandTimeoutSeconds => Provider.Value<int>("SQLCommandTimeoutSeconds", 60);
		public static string ThemesPath => Provider.Value("themesPath");
		public static string TrustedServers => Provider.Value("trustedServers");
		public static string VigilCloudAPI => Provider.Value("VigilCloudAPI");
		public static string VigilCloudLink => Provider.Value("VigilCloudLink");

		/// <summary>
		/// With an int or bool default, overload resolution picks the generic Value&lt;T&gt; with T
		/// inferred from the default. These settings are therefore parsed exactly like the explicit
		/// Value&lt;int&gt; ones above.
		/// </summary>
		public static int AllegionAuditTimerInterval => Provider.Value("allegionAuditTimerInterval", 750);
		public static string AllegionCertAPIKey => Provider.Value("allegionCertAPIKey", "<allegion-cert-api-key>");
		public static bool IsAllegionCertHolder => Provider.Value("isAllegionCertHolder", false);
		public static string AllegionDeviceAddress => Provider.Value("allegionDeviceAddress");
		public static string AllegionLockdownClearGroupName => Provider.Value("allegionLockdownClearGroupName", "LockdownClear");
		public static string AllegionMasterCertAddress => Provider.Value("allegionMasterCertAddress");
		public static string AllegionPassThroughGroupName => Provider.Value("allegionPassThroughGroupName", "EmergencyPassThrough");
		public static int AllegionDeviceStatusCommandTimeoutInSeconds => Provider.Value("allegionDeviceStatusCommandTimeoutInSeconds", 2);
		public static int AllegionDeviceCommandTimeoutInSeconds => Provider.Value("allegionDeviceCommandTimeoutInSeconds", 5);
	}
}
