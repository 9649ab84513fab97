/*
 * Reads and writes values in a .NET configuration file given by path, logging each step through
 * the ISession. Every call opens the file again with OpenMappedExeConfiguration, so no state is
 * kept between calls, and a write is saved to disk before SetAppConfigSetting returns. The
 * typed-settings pair goes from a section group to a ClientSettingsSection and then to one
 * setting, and reads or replaces the inner text of its value XML. The three-argument overload
 * reads an appSettings key instead.
 */
using System;
using System.Configuration;
using System.Linq;

namespace InstallerCustomActions.Common
{
    public static class AppConfig
    {
        #region Get Setting

        /// <summary>
        /// Returns the setting's text. It returns an empty string when the group, the section or
        /// the setting is missing, or when the section is not a ClientSettingsSection. Errors from
        /// opening the file are not caught here, unlike in the appSettings overload.
        /// </summary>
        public static string GetAppConfigSetting(ISession session, string appConfigPath, string settingGroup, string settingSection, string settingName)
        {
            session.Log(string.Format("Getting setting from: {0}", appConfigPath));

            String returnValue;
            var exeConfigurationfileMap = new ExeConfigurationFileMap { ExeConfigFilename = appConfigPath };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationfileMap, ConfigurationUserLevel.None);

            // get section group!
            var sectionGroup = config.SectionGroups.Get(settingGroup);
            
            if (sectionGroup != null)
            {
                session.Log(string.Format("getting {0} setting", settingName));
                // The 'as' cast gives null for a section of any other type, and that is handled
                // the same as a missing section.
                var configSection = sectionGroup.Sections.Get(settingSection) as ClientSettingsSection;
                
                if (configSection != null)
                {
                    // get the setting value! A setting the section does not hold reads as empty.
                    returnValue = configSection.Settings.Get(settingName)?.Value.ValueXml.InnerText ?? string.Empty;
                    session.Log(string.Format("{0} = {1}", settingName, returnValue));
                    return returnValue;
                }
                session.Log("unable to get setting, configSection was null.");
            }
            session.Log("sectionGroups were null");
            return string.Empty;
        }

        #endregion
        #region Set Setting

        /// <summary>
        /// The parameter order differs from the reading overload: here the setting name comes
        /// before group and section. Swapped arguments still compile but look up the wrong names.
        /// </summary>
        public static void SetAppConfigSetting(ISession session, string appConfigPath, string settingName, string settingGroup, string settingSection,  string value)
        {
            session.Log(string.Format("setting {0} in file {1} to {2}", settingName, appConfigPath, value));

            var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = appConfigPath };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

            // get section group!
            var sectionGroup = config.SectionGroups.Get(settingGroup);
            if (sectionGroup != null)
            {
                var configSection = sectionGroup.Sections.Get(settingSection) as ClientSettingsSection;
                if (configSection != null)
                {
                    // ForceSave makes Save write this section even when the configuration system
                    // sees no modified property in it. Changing the inner text of the value XML
                    // edits an XmlNode, not a configuration property.
                    configSection.SectionInformation.ForceSave = true;
                    
                    // set the setting value! A setting the section does not hold yet is added as a
                    // string setting.
                    var setting = configSection.Settings.Get(settingName);
                    if (setting == null)
                    {
                        // A setting element stores its text in a 'value' child element, so a new
                        // setting gets one, created from a standalone XmlDocument.
                        setting = new SettingElement(settingName, SettingsSerializeAs.String) { Value = { ValueXml = new System.Xml.XmlDocument().CreateElement("value") } };
                        configSection.Settings.Add(setting);
                    }
                    setting.Value.ValueXml.InnerText = value;
                    
                    config.Save(ConfigurationSaveMode.Minimal);
                    session.Log("finished setting app.config value");
                }
                else
                {
                    session.Log("unable to save setting.  configSection was null.");
                }
            }
            else
            {
                session.Log("sectionGroup was null. value not set.");
            }
        }

        #endregion
        #region AppSetting Get

        /// <summary>
        /// Reads a key from the file's appSettings. A null or empty name returns an empty string
        /// without opening the file. A missing key makes the indexer return null, so reading Value
        /// throws and the catch turns it into an empty string, as it does for any failure to open
        /// the file.
        /// </summary>
        public static string GetAppConfigSetting(ISession session, string appConfigPath, string settingName)
        {
            try
            {
                if (!string.IsNullOrEmpty(settingName))
                {
                    session.Log(string.Format("Getting {0} setting from: {1}", settingName, appConfigPath));
                    var exeConfigurationfileMap = new ExeConfigurationFileMap { ExeConfigFilename = appConfigPath };
                    Configuration config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationfileMap, ConfigurationUserLevel.None);
                    return config.AppSettings.Settings[settingName].Value;

                }
                else
                {
                    session.Log("settingName is null or empty. Returning Empty String.");
                    return string.Empty;
                }

            }
            catch
            {
                session.Log("Unable to get AppSettings for AppSetting: {0}. Returning Empty String.", settingName);
                return string.Empty;
            }
        }

        #endregion
    }
}
