using System.Configuration;
using Garbenia.EAC.Utilities.CommonEnums;

namespace Garbenia.EAC.Utilities.Configuration
{
    /// <summary>
    /// Provide an easy to read, update and access configuration of application values in DSR.WebHAL > CloudOptions.xml or the Environment Variables.
    /// </summary>
    public sealed class CloudOptionsConfiguration : XMLFileConfiguration
    {
        /// <summary>
        /// Private so the static Provider below is the only instance; every static property reads
        /// through it.
        /// </summary>
        private CloudOptionsConfiguration() { }

        public static void LogAllValues()
        {
            Provider.InnerLogAllValues();
        }

        protected override string XMLFileName => "CloudOptions";

        /// <summary>
        /// Parameters should be uppercase
        /// </summary>
        protected override bool AllowEnvironmentVariableOverrides => true;

        /// <summary>
        /// Environment overrides use the shared default prefix, so names must not clash with the
        /// SSO options that use the same prefix.
        /// </summary>
        protected override string EnvironmentValueOverridePrefix => EnvironmentValueOverridePrefix_Default;

        /// <summary>
        /// Initialised when the class is first used, so any static property access loads
        /// CloudOptions with its overrides.
        /// </summary>
        private static readonly CloudOptionsConfiguration Provider = new CloudOptionsConfiguration();

        /// <summary>
        /// Gets the locaiton for the Address base used for front end queues, but needed to be duplicated to be used by various services, such as API, memory archiver, etc.
        /// Sets that all queued requests end up somewhere to publish to other topic, without having to bring hard coded levels down to the API level.
        /// </summary>
        public static string AWSSQSBaseURL => Provider.Value("AWSSQSBaseURL");

        /// <summary>
        /// The key starts lowercase while the environment override must be uppercase, so set the
        /// override as CLOUDHOSTED with the prefix.
        /// </summary>
        public static bool CloudHosted => Provider.Value("cloudHosted", false);

        public static string DASServiceLocation => Provider.Value("DAS_ServiceLocation");

        /// <summary>
        /// Falls back to Local when the key is missing; the result is also written into every
        /// DynatraceMetric's environment dimension.
        /// </summary>
        public static DeploymentEnvironments DeploymentEnvironment => Provider.Value(DeploymentEnvironmentKey, DeploymentEnvironments.Local);
        /// <summary>
        /// Public so other code can look up or override the same key without repeating the string.
        /// </summary>
        public const string DeploymentEnvironmentKey = "DeploymentEnvironment";

        public static string DynatraceEndpoint => Provider.Value("DynatraceEndpoint");
        /// <summary>
        /// Each controller family listens on its own default port: Engage 19800, eIDC32 18800, eIDC
        /// Plus 20800.
        /// </summary>
        public static int EngagePort => Provider.Value("engagePort", 19800);
        public static int EIDC32Port => Provider.Value("eidc32Port", 18800);
        public static int EIDCPlusPort => Provider.Value("eidcPlusPort", 20800);
        public static string CustomerPortalAddress => Provider.Value("customerPortalAddress"); // Usage to display to customer as the Cards Online URL base.
        public static string CustomerPortalWebAddress => Provider.Value("customerPortalWebAddress"); //usage to create the URL when generating client balance statement

        public static bool HealthCheck_CheckMessageCount => Provider.Value("HealthCheck_CheckMessageCount", true);
        /// <summary>
        /// With the defaults of 20 and 30 seconds, the first real API call comes about 600 seconds
        /// after start.
        /// </summary>
        public static int HealthCheck_HealthyResponsesBeforeRealChecking => Provider.Value("HealthCheck_HealthyResponsesBeforeRealChecking", 20); // 20 healthy responses before actually doing the API call
        public static int HealthCheck_IntervalInSeconds => Provider.Value("HealthCheck_IntervalInSeconds", 30);// 30 seconds time frame between healthy checks
        public static int HealthCheck_MaximumMessageCountToBeHealthy => Provider.Value("HealthCheck_MaximumMessageCountToBeHealthy", 2000); // 2000 messages in the AWS SQS
        
        /// <summary>
        /// How many other responses to get, this is IN ADDITION to the one healthy response before logging
        /// </summary>
        public static int HealthCheck_StatusLoggingInterval => Provider.Value("HealthCheck_StatusLoggingInterval", 20); // log healthy response on the 20th response, Which is after 20 healthy responses before real checking + 1 more to log
        /// <summary>
        /// No default, so callers get whatever Value returns for a missing key and must handle it
        /// before posting.
        /// </summary>
        public static string HealthCheck_WebhookURL => Provider.Value("HealthCheck_WebhookURL");

        public static string MetricReporter => Provider.Value("MetricReporter");
        public static bool MultipleWebHalInstances => Provider.Value("MultipleWebHalInstances", false);

        public static string MySqlConnectionString => Provider.Value("MySqlConnectionString");
        public static bool NSBConnectionPerDevice => Provider.Value("NSBConnectionPerDevice", false);
        public static string NSBConnectionString => Provider.Value("NSBConnectionString");
        public static bool NSBEnableOutbox => Provider.Value("NSBEnableOutbox", false);
        public static string NSBErrorQueue => Provider.Value("NSBErrorQueue");
        public static string NSBTransport => Provider.Value("NSBTransport");

        public static int MaxConnections => Provider.Value("MaxConnections", 700);
        /// <summary>
        /// Milliseconds by the size of the default, 45000 being 45 seconds between heartbeats.
        /// </summary>
        public static int MaxHeartbeatElapsed => Provider.Value("MaxHeartbeatElapsed", 45000);
        public static string PFXFileName => Provider.Value("pfx_filename");
        public static string PFXPassword => Provider.Value("pfx_password");
        /// <summary>
        /// The config key is shorter than the property name, so search on
        /// PrivilegeDeviceCacheUpdateTimerSecs when overriding.
        /// </summary>
        public static int PrivilegeDeviceCacheUpdateTimerIntervalInSeconds => Provider.Value("PrivilegeDeviceCacheUpdateTimerSecs", 30);

        /// <summary>
        /// when set use as the email username instead of the user name when creating or updating a users accesscontrol email<br />
        /// - this is used with cloud_dsm
        /// </summary>
        public static bool RequireEmailUsername => Provider.Value("RequireEmailUsername", false);
        public static string RootDomain => Provider.Value("rootDomain");
        /// <summary>
        /// Key uses LB in place of LoadBalancer; keep the two names in step when renaming either.
        /// </summary>
        public static string RuleActionLoadBalancerURL => Provider.Value("RuleAction_LB_ServiceLocation");
        public static string RuleActionServiceLocation => Provider.Value("RuleAction_ServiceLocation");
        public static string SubjectAlternativeNames => Provider.Value("subjectAlternativeNames");
        public static bool UseQueueReservations => Provider.Value("UseQueueReservations", false);
        /// <summary>
        /// The only string setting here with a default, so local runs reach a host without config.
        /// </summary>
        public static string WebHALServiceLocation => Provider.Value("WebHal_ServiceLocation", "http://localhost");


        /// <summary>
        /// Key names use underscores while property names drop them; match the key, not the
        /// property, in the XML.
        /// </summary>
        public static string ADCollectorURL { get { return Provider.Value("ADCollector_URL"); } }
        public static string EndpointJWTToken { get { return Provider.Value("Endpoint_JWTToken"); } }
        public static string EndpointSaveSettings { get { return Provider.Value("Endpoint_SaveSettings"); } }
        public static string EndpointSecret { get => Provider.Value("Endpoint_Secret"); }
        public static string EndpointSettings { get => Provider.Value("Endpoint_Settings"); }

        public static string SecurityServiceAPIKey => Provider.Value("SecurityService_APIKey");
        public static string SecurityServiceURL => Provider.Value("SecurityService_URL");

        /// <summary>
        /// Whether or not to show active directory settings for cloud
        /// </summary>
        public static bool ShowCloudActiveDirectory => Provider.Value("ShowCloudActiveDirectory", false);
    }
}
