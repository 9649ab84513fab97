/*
 * Wraps the System.Configuration ConfigurationManager so callers can read and write appSettings,
 * both for this process's own config file and for any other config file named by path. It also
 * handles client settings sections inside named section groups, and connection strings. Each
 * remote method reopens the file at the given path as a mapped exe configuration, so no state is
 * shared between calls. Every write is saved to disk before the method returns. Missing files,
 * groups, sections or keys are handled differently by different members: some return empty or
 * false, some throw FileNotFoundException, and one returns quietly.
 */
using System.Configuration;
using System.IO;
using System.Linq;

namespace Garbenia.EAC.Utilities.Configuration
{
	public class ConfigurationManagerAdapter : IConfigurationManager
	{
		public string GetAppSetting(string key)
		{
			return System.Configuration.ConfigurationManager.AppSettings[key];
		}

		/// <summary>
		/// Returns an empty string both when the file does not exist and when the key is absent.
		/// The file is reopened on each call, so values saved earlier are read back.
		/// </summary>
		public string GetRemoteAppSetting(string path, string key)
		{
			var value = string.Empty;
			if (File.Exists(path))
			{
				var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
				if (configFile.AppSettings.Settings.AllKeys.Contains(key))
				{
					value = configFile.AppSettings.Settings[key].Value;
				}
			}
			return value;
		}

		public string GetRemoteAppSetting(string path, string group, string section, string key)
		{
			// Unlike the two-argument overload there is no file check; a missing key in an existing
			// section reads as an empty string.
			var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);

			// SectionGroups.Get returns null for an unknown group, and the `as` cast yields null
			// for a section that is missing or is not a ClientSettingsSection. Either case falls
			// through to an empty string rather than throwing.
			ConfigurationSectionGroup configGroup = configFile.SectionGroups.Get(group);
			if (configGroup != null)
			{
				ClientSettingsSection connSection = configGroup.Sections.Get(section) as ClientSettingsSection;
				if (connSection != null) return connSection.Settings.Get(key)?.Value.ValueXml.InnerText ?? string.Empty;
			}
			return string.Empty;
		}

		public void SetAppSetting(string key, string value)
		{
			// The process's AppSettings collection is read-only: the value is written to this
			// application's config file, and the section is reloaded so GetAppSetting sees it.
			var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			// Replaces the value of an existing key, and adds a new entry only when the key is not
			// there yet.
			if (configFile.AppSettings.Settings.AllKeys.Contains(key))
			{
				configFile.AppSettings.Settings[key].Value = value;
			}
			else
			{
				configFile.AppSettings.Settings.Add(key, value);
			}
			configFile.Save();
			System.Configuration.ConfigurationManager.RefreshSection("appSettings");
		}

		/// <summary>
		/// Unlike the reading overload, a missing file is an error here: it throws
		/// FileNotFoundException and never creates a file.
		/// </summary>
		public void SetRemoteAppSetting(string path, string key, string value)
		{
			if (File.Exists(path))
			{
				var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
				if (configFile.AppSettings.Settings.AllKeys.Contains(key))
				{
					configFile.AppSettings.Settings[key].Value = value;
				}
				else
				{
					configFile.AppSettings.Settings.Add(key, value);
				}
				configFile.Save();
			}
			else
			{
				throw new FileNotFoundException($"The file {path} was not found.");
			}
		}

		public void SetRemoteAppSetting(string path, string group, string section, string key, string value)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException($"The file {path} was not found.");
			}

			var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
			var configGroup = configFile.SectionGroups.Get(group);
			// A missing group or section returns without saving and without an error, even though
			// a missing file throws.
			if (configGroup != null)
			{
				var connSection = configGroup.Sections.Get(section) as ClientSettingsSection;
				if (connSection != null)
				{
					// ForceSave makes the section get written even under the Minimal save mode
					// used below, which otherwise writes only what changed.
					connSection.SectionInformation.ForceSave = true;
					// A key the section does not hold yet is added as a string setting.
					var setting = connSection.Settings.Get(key);
					if (setting == null)
					{
						// The new setting gets a `value` element from a throwaway XmlDocument, so
						// the text assignment below works the same for new and existing settings.
						setting = new SettingElement(key, SettingsSerializeAs.String) { Value = { ValueXml = new System.Xml.XmlDocument().CreateElement("value") } };
						connSection.Settings.Add(setting);
					}
					setting.Value.ValueXml.InnerText = value;
					configFile.Save(ConfigurationSaveMode.Minimal);
				}
			}
		}

		public void SetRemoteConnectionStringSetting(string path, string key, string connectionString)
		{
			if (File.Exists(path))
			{
				var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
				bool foundKey = false;
				// Compares names with case-sensitive string equality and updates every entry whose
				// name matches. A new entry is added only when none matched.
				foreach (ConnectionStringSettings connStrSetting in configFile.ConnectionStrings.ConnectionStrings)
				{
					if (connStrSetting.Name == key)
					{
						connStrSetting.ConnectionString = connectionString;
						foundKey = true;
					}
				}

				if (!foundKey)
				{
					var newConStringSetting = new ConnectionStringSettings();
					newConStringSetting.Name = key;
					newConStringSetting.ConnectionString = connectionString;
					configFile.ConnectionStrings.ConnectionStrings.Add(newConStringSetting);
				}


				configFile.Save();
			}
			else
			{
				throw new FileNotFoundException($"The file {path} was not found.");
			}
		}

		/// <summary>
		/// Checks only the running process's appSettings. The key comparison is case-sensitive.
		/// </summary>
		public bool DoesAppSettingExist(string key)
		{
			return System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains(key);
		}

		/// <summary>
		/// Throws when the file is missing. A missing group, section or key returns false instead.
		/// </summary>
		public bool DoesRemoteAppSettingExist(string path, string group, string section, string key)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException($"The file {path} was not found.");
			}

			bool exists = false;
			var configFile = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
			var configGroup = configFile.SectionGroups.Get(group);
			if (configGroup != null)
			{
				var connSection = configGroup.Sections.Get(section) as ClientSettingsSection;
				exists = connSection?.Settings.Get(key) != null;
			}
			return exists;
		}
	}
}
