/*
 * Exposes single sign-on settings as static properties. Each property looks up one fixed key
 * through a single shared instance of the XMLFileConfiguration base. The file name, override
 * switch and override prefix come from the overrides below.
 */
using System.Configuration;
using Garbenia.EAC.Utilities.CommonEnums;

namespace Garbenia.EAC.Utilities.Configuration
{
    public sealed class SSOOptionsConfiguration : XMLFileConfiguration
    {
        /// <summary>
        /// Sole instance, since the constructor is private; every static property and LogAllValues
        /// read through it.
        /// </summary>
        private static readonly SSOOptionsConfiguration Provider = new SSOOptionsConfiguration();

        private SSOOptionsConfiguration() { }

        public static void LogAllValues()
        {
            Provider.InnerLogAllValues();
        }

        protected override string XMLFileName => "SSOOptions";

        /// <summary>
        /// Parameters should be uppercase
        /// </summary>
        protected override bool AllowEnvironmentVariableOverrides => true;

        protected override string EnvironmentValueOverridePrefix => EnvironmentValueOverridePrefix_Default;

        // SSO related and standard settings
        public static bool EmbeddedSSO => Provider.Value("EmbeddedSSO", false);
        public static string SSOApiClientId => Provider.Value("SSOApiClientId");
        public static string SSOApiSecret => Provider.Value("SSOApiSecret");
        public static string SSOApiTokenUrl => Provider.Value("SSOApiTokenUrl");
        public static string SSOClientId => Provider.Value("SSOClientId");
        /// <summary>
        /// The key keeps an Api part that the property name drops, so match configuration entries
        /// by the key string, not the property name; the same holds for SSOLocalCertPass.
        /// </summary>
        public static string SSOLocalCert => Provider.Value("SSOApiLocalCert");
        public static string SSOLocalCertPass => Provider.Value("SSOApiLocalCertPass");
        public static string SSOPostRedirectUrl => Provider.Value("SSOPostRedirectUrl");
        public static string SSORedirectUrl => Provider.Value("SSORedirectUrl");
        public static string SSOResponseType => Provider.Value("SSOResponseType");
        public static string SSOSecret => Provider.Value("SSOSecret");
        public static string SSOUrl => Provider.Value("SSOUrl");
        /// <summary>
        /// Read from the key SSO rather than UseSSO, with false passed as the default.
        /// </summary>
        public static bool UseSSO => Provider.Value("SSO", false);
    }
}
