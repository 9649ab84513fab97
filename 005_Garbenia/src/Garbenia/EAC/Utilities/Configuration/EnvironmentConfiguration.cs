/*
 * Loads every environment variable of the current process into the base Configuration cache and
 * reloads them once the refresh interval has passed. It is the source that the other
 * configurations consult through OverrideValue. Names are stored lowercased, so lookups ignore
 * case. It leaves AllowEnvironmentVariableOverrides at false, so its own lookups never call back
 * into OverrideValue.
 */
using Garbenia.EAC.Utilities.CommonEnums;
using System;
using System.Collections;

namespace Garbenia.EAC.Utilities.Configuration
{
	public sealed class EnvironmentConfiguration : Configuration
	{
		private static readonly EnvironmentConfiguration Provider = new EnvironmentConfiguration();
		private static readonly EnvironmentVariableTarget EnvironmentVariableTarget = EnvironmentVariableTarget.Process;

		private const string ResetValuesIntervalInMinutesKey = "IAENV_ResetValuesIntervalInMinutes";

		private EnvironmentConfiguration()
			: base()
		{
		}

		public static void LogAllValues()
		{
			Provider.InnerLogAllValues();
		}

		/// <summary>
		/// An absent or empty variable comes back as an empty string, which
		/// TryEnvironmentValueOverride treats as "no override".
		/// </summary>
		internal static string OverrideValue(string name)
		{
			return Provider.Value(name);
		}

		protected override string SourceDescription => "Environment";

		protected override void LoadValues()
		{
			// Only the Process target is read, so variables changed at Machine or User level are
			// seen only if the process inherited them.
			var environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget);
			foreach (DictionaryEntry property in environmentVariables)
			{
				AddValue(property.Key.ToString(), property.Value.ToString());
			}
		}

		public static string AWSAccessKeyId => Provider.Value("AWS_ACCESS_KEY_ID");

		public static DeploymentEnvironments DeploymentEnvironment => Provider.Value<DeploymentEnvironments>("IAENV_DeploymentEnvironment", DeploymentEnvironments.Local);

		public static string IntelliMAccessHome => Provider.Value("INTELLIMACCESS_HOME");

		public static string ProgramData => Provider.Value("ProgramData");

		public static string ProgramFiles => Provider.Value("ProgramFiles");

		public static string WebHALPluginsPath => Provider.Value("WebHALPlugins");

		public static string WebHALPluginsRelativePath => Provider.Value("WebHALPlugins_Rel");

		/// <summary>
		/// Reads the variable directly instead of through Value. This getter runs inside the base
		/// Values getter while the cache is still stale, so going through Value would re-enter that
		/// refresh. A missing or non-integer value gives 5 minutes.
		/// </summary>
		internal static int ResetValuesIntervalInMinutes
		{
			get
			{
				string tmp = Environment.GetEnvironmentVariable(ResetValuesIntervalInMinutesKey, EnvironmentVariableTarget);
				return Provider.As(ResetValuesIntervalInMinutesKey, tmp, 5);
			}
		}
	}
}
