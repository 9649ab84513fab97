/*
 * Shared string constants for the installer custom actions: driver and device identifiers,
 * executable, service and registry names, command-line arguments, configuration section names and
 * database connection values. Most members are compile-time consts. A few paths are static fields,
 * computed once when the class is first used, from this machine's folders and temp path.
 */
using System;
using System.IO;

namespace InstallerCustomActions.Common
{
    public static class Constants
    {
        public const string UdpNcpDriverName = "OEM";
        public const string UdpCapamDriverName = "CAPAM";
        public const string UdpCapa16DriverName = "CAPA16M";
        public const string UdpEcpsvDriverName = "ECPSV";
        public const string UdpEcpsvcDriverName = "ECPSVC";
        public const string UdpEcpsvdDriverName = "ECPSVD";
        public const string UdpEcpsvuDriverName = "ECPSVU";
        public const string HikDs40XxhcDriverName = "DS40XXHC";
        /// <summary>
        /// The escaped backslashes become single backslashes at run time, which gives the form of a
        /// PCI hardware ID.
        /// </summary>
        public const string NcpAudio = "PCI\\VEN_109E&DEV_0878";
        public const string NcpVideo = "PCI\\VEN_109E&DEV_036E";
        /// <summary>
        /// Windows Installer's UILevel is 5 for a full user interface. It is kept as a string
        /// because session properties are read as strings.
        /// </summary>
        public const string UiLevelFull = "5";
        public const string InstallModeRemove = "remove";
        public const string InstallModeTypical = "typical";

        public const string CalberexExe = "Calberex.exe";
        public const string VideoRecorderService = "Calberex.Video.Recorder.exe";
        public const string NetBackupAgentExe = "CALBEREXNetBackupAgent.exe";
        public const string TwoWayAudioExe = "TwoWayAudio.exe";
        public const string CalberexId = "DIGIOPID.exe";
        public const string SstExe = "Calberex.Enterprise.Client.Configuration.exe";

        /// <summary>
        /// A named SQL Server instance runs as a service called MSSQL$ followed by the instance
        /// name, here the same name as the data instance in the database region below.
        /// </summary>
        public const string CalberexSqlServiceName = "MSSQL$DIGIOPDATA";
        /// <summary>
        /// Value names under the Run key in RegKeyRun, where Windows starts each listed program at
        /// logon.
        /// </summary>
        public const string CalberexRegRunValue = "Calberex";
        public const string CalberexIdRegRunValue = "DIGIOPID";
        public const string NetBackupAgentRegRunValue = "CALBEREXNetBackupAgent";
        public const string TwoWayAudioRegRunValue = "TwoWayAudio";
        public const string ThemeAssemblyAppConfigKey = "ThemeAssembly";
        // ReSharper disable once InconsistentNaming
        public const string ThemeRegValue = "Theme"; 

        public const string CalberexRegKey = @"SOFTWARE\Calberex";
        /// <summary>
        /// The verbatim strings keep single backslashes. Both keys are relative, so the caller
        /// picks the hive; RegKeyRun is the one that ends in a backslash.
        /// </summary>
        public const string RegKeyRun = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run\";

        /// <summary>
        /// A data-only install passes /d; the recorder install adds /r and /n, and the last variant
        /// adds /i on top of those.
        /// </summary>
        public const string EnterpriseConfigArgsForNewVideoRecorderInstall = "/r /d /n";
        public const string EnterpriseConfigArgsForNewGarbeniaNvrInstall = "/r /d /n /i";
        public const string EnterpriseConfigArgsForNewDataOnlyInstall = "/d";

        /// <summary>
        /// The group and section names match the settingGroup and settingSection parameters of
        /// AppConfig's typed-settings methods.
        /// </summary>
        public const string ConnectApplicationSettingsSectionGroup = "applicationSettings";
        public const string ConnectProcessName = "Connect.exe";
        public const string ConnectPropertySettingsSection = "Calberex.Client.Reflection.Properties.Settings";
        public const string KioskModeEnabled = "KioskModeEnabled";
        public const string ConnectExeConfig = "Connect.exe.config";
        public const string RunConnectRegValue = "Connect";
        public const string ConnectThemeDllSearchPattern = "Connect.Theme.*.dll";
        public const string ConnectThemeHostDllName = "Connect.Theme.Host";


        /// <summary>
        /// Sysnative is the alias a 32-bit process on 64-bit Windows uses to reach the real
        /// System32 past file system redirection. 64-bit processes do not see it.
        /// </summary>
        public static string WindowsSysnative = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative");

        /// <summary>
        /// These static fields are set once at type initialization but are not readonly, so any
        /// code can reassign them for the rest of the process.
        /// </summary>
        public static string ConnectProgDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Calberex\\Connect");
        public static string ConnectProgDataProfilesDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Calberex\Connect\Profiles");
        public static string ConnectProfileTemp = Path.Combine(Path.GetTempPath(), "ConnectProfileBak");


        // installer properties
        public const string SetAppDir = "SET_APPDIR";
        public const string SetShortcutDir = "SET_SHORTCUTDIR";

        public const string Sha256CryptoServerProviderRegKey = "SOFTWARE\\Microsoft\\Cryptography\\Defaults\\Provider\\Microsoft Enhanced RSA and AES Cryptographic Provider";
        public const string Sha256CryptoServerProviderPrototypeRegKey = "SOFTWARE\\Microsoft\\Cryptography\\Defaults\\Provider\\Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)";
        public const string Sha256CryptoServerProvider_ImgPath = "Image Path";
        public const string Sha256CryptoServerProvider_Type = "Type";
        public const string Sha256CryptoServerProvider_SigInFile = "SigInFile";

        #region Database Constants

        /// <summary>
        /// Database files, instance names and login values for two SQL Server instances. (local)
        /// names the default server on this machine.
        /// </summary>
        public const string CalberexDataDatabaseFile = "CalberexData.mdf";
        public const string CalberexEnterpriseDatabaseFile = "CalberexEnterprise.mdf";
        public const string DefaultDatabaseServer = "(local)";
        public const string CalberexDataInstance = "DIGIOPDATA";
        public const string CalberexDataSaPassword = "<DATA_SA_PASSWORD>";
        public const string CalberexDataDbUser = "calberex";
        public const string CalberexDataDbUserPwd = "<DATA_DB_USER_PASSWORD>";

        public const string PhysicalSecurityInstance = "PHYSICALSECURITY";
        public const string PhysicalSecuritySaPassword = "<PHYSICAL_SECURITY_SA_PASSWORD>";
        public const string PhysicalSecurityDbUser = "calberex";
        public const string PhysicalSecurityDbUserPwd = "<PHYSICAL_SECURITY_DB_USER_PASSWORD>";
        #endregion
    }
}
