/*
 * Reads and writes application settings, either locally by key or in a configuration found by
 * path. The four- and five-argument forms also name a section group and a section. It also checks
 * whether a setting exists and writes a connection string by path.
 */
namespace Garbenia.EAC.Utilities.Configuration
{
    public interface IConfigurationManager
    {
        string GetAppSetting(string key);
        string GetRemoteAppSetting(string path, string key);
        string GetRemoteAppSetting(string path, string group, string section, string key);

        void SetAppSetting(string key, string value);
        void SetRemoteAppSetting(string path, string key, string value);
        void SetRemoteAppSetting(string path, string group, string section, string key, string value);

        bool DoesAppSettingExist(string key);
        bool DoesRemoteAppSettingExist(string path, string group, string section, string key);

        void SetRemoteConnectionStringSetting(string path, string key, string connectionString);
    }
}
