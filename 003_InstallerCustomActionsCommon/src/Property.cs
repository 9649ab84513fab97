/*
 * Names of Windows Installer properties that custom actions read and set through the session's
 * string indexer. The lookup uses each constant's value, not its identifier, and installer
 * property names are case-sensitive, so the exact spelling matters. The class holds only
 * constants, grouped by area.
 */
namespace InstallerCustomActions.Common
{
	public class Property
	{
		public const string AiProductNameArp = "AI_PRODUCTNAME_ARP";
		public const string AiConnectThemeHost = "AI_CONNECT.THEME.HOST.DLL";
		public const string AppDir = "APPDIR";
		/// <summary>
		/// Names with lowercase letters, such as BackupFiles and Bin_DIR, are private installer
		/// properties. Unlike all-uppercase public names, they cannot be set on the command line
		/// and are not passed from the client UI sequence to the execute sequence.
		/// </summary>
		public const string BackupFiles = "BackupFiles";
		public const string BinDir = "Bin_DIR";
		/// <summary>
		/// CommonAppDataFolder, DesktopFolder and ProgramFilesFolder are standard folder properties
		/// that Windows Installer sets to full paths on the target machine, each ending in a
		/// backslash.
		/// </summary>
		public const string CommonAppDataFolder = "CommonAppDataFolder";
		public const string CommonApplicationDataCompanyNameDir = "COMMON_APPLICATION_DATA_COMPANY_NAME_DIR";
		public const string CompanyName = "COMPANY_NAME";
		public const string ConnectProfilesDir = "Profiles_DIR";
		public const string ConnectArgs = "CONNECT_ARGS";
		public const string DbInstance = "DB_INSTANCE";
		public const string DbPath = "DB_PATH";
		public const string DbSaPwd = "DB_SAPWD";
		public const string DbServer = "DB_SERVER";
		public const string DbUser = "DB_USER";
		public const string DbUserPwd = "DB_USER_PWD";
		public const string DBMaintenanceSubPath = "DB_MAINT_SUB_PATH";
		public const string DesktopFolder = "DesktopFolder";
		public const string EnableKioskCb = "ENABLE_KIOSK_CB";
		public const string EnterpriseConfigArgs = "ENTERPRISE_CONFIG_ARGS";
		public const string EnterpriseConfigDir = "EnterpriseConfiguration_DIR";
		public const string EnterpriseSettingsExists = "ENTERPRISE_SETTINGS_EXISTS";
		public const string EnterpriseWebLogDir = "Log_Dir";
		public const string IconFileName = "ICON_FILE_NAME";
		/// <summary>
		/// Holds a mode string that can be compared with Constants.InstallModeRemove and
		/// InstallModeTypical.
		/// </summary>
		public const string InstallMode = "InstallMode";
		public const string InstallDataServer = "INSTALL_DATA_SERVER";
		public const string InstallVideoRecorder = "INSTALL_VIDEO_RECORDER";
		public const string LegacyCalberexExeVersion = "LEGACY_CALBEREX_EXE_VERSION";
		public const string LaunchOnExit = "LAUNCH_ON_EXIT";
        /// <summary>
        /// Manufacturer and ProductName are required Property table entries in every package.
        /// </summary>
        public const string Manufacturer = "Manufacturer";
		public const string MinDbDirveSizeInGb = "MIN_DB_DRIVE_GB";
		public const string NeedsLoginInfo = "NEEDS_LOGIN_INFO";
		public const string ProductDisplayName = "Product_Display_Name";
		public const string ProductName = "ProductName";
		public const string ProgramFilesFolder = "ProgramFilesFolder";
		public const string PackageType = "PACKAGE_TYPE";
		public const string RecorderStartTypeBeofreUpgrade = "RECORDER_START_TYPE_B4_UPGRADE";
		public const string RelatedApps = "RELATED_APPS";
		/// <summary>
		/// REMOVE lists the features being removed and is ALL on a full uninstall. It is empty or
		/// unset when nothing is being removed.
		/// </summary>
		public const string Remove = "REMOVE";
		public const string SearchDir = "search_DIR";
		public const string ShortcutDir = "SHORTCUTDIR";
		public const string SqlCmdPath = "SQLCMD_PATH";
		public const string SstNeedsLicense = "SST_NEEDS_LICENSE";
		public const string TempDir = "TEMP_DIR";
		public const string Theme = "THEME";
		public const string ThemeAssembly = "THEME_ASSEMBLY";
		/// <summary>
		/// UILevel holds the installer's user-interface level as a number string; 5 means full UI,
		/// which matches Constants.UiLevelFull.
		/// </summary>
		public const string UiLevel = "UILevel";
		public const string UserDefinedInstallType = "INSTALL_TYPE";
		public const string VideoRecorderInstalled = "VIDEO_RECORDER_INSTALLED";
		public const string BuildTheme = "BUILD_THEME";
        

        // install atomics uiSpec properties

        public const string IAApplicationPools = "APPLICATION_POOLS";
        public const string IAInstallDir = "INSTALLDIR";
        public const string IAIISResetExePath = "IIS_RESET";
        public const string dismExePath = "DISM_EXE";
        public const string pkgmgrExePath = "PKG_MANAGER_EXE";
        public const string sysocmgrExePath = "SYSOCMGR_EXE";
        public const string IAStartServices = "IA_START_SERVICES";
        public const string IAStopServices = "IA_STOP_SERVICES";
        public const string IAWebSiteName = "INTELLIMACCESS_WEBSITENAME";

        public const string MessageQueues = "MSG_QUEUES";
        public const string MessageQueueExts = "MSG_QUEUE_EXTS";

        public const string msmqInstallResult = "MSMQ_INSTALL_RESULT";

        /// <summary>
        /// The lookup uses the value NET__INSTALL_RESULT, with two underscores, whatever the
        /// identifier says.
        /// </summary>
        public const string net35FeatureInstallResult = "NET__INSTALL_RESULT";

        // Unifed installer Properties for macroView and Server Components

			// macroView
        public const string PbSQLCONNECTIONSTRING = "PB_SQLCONNECTIONSTRING";
        /// <summary>
        /// All PB_ names are uppercase, so they are public properties that can be set on the
        /// msiexec command line as NAME=value pairs.
        /// </summary>
        public const string PbREGISTRATIONSERVER = "PB_REGISTRATIONSERVER";
        public const string PbMAXQUEUEDDOWNLOADS = "PB_MAXQUEUEDDOWNLOADS";
        public const string PbMAXCONCURRENTDOWNLOADS = "PB_MAXCONCURRENTDOWNLOADS";
        public const string PbAGINGTIMERDELAY = "PB_AGINGTIMERDELAY";
        public const string PbAGINGTIMERINTERVAL = "PB_AGINGTIMERINTERVAL";
        public const string PbCANNEDVIDEODATA = "PB_CANNEDVIDEODATA";
        public const string PbREPORTUSENETWORKAUTH = "PB_REPORTUSENETWORKAUTH";
        public const string PbREPORTSERVERLOGIN = "PB_REPORTSERVERLOGIN";
        public const string PbREPORTSERVERPASSWORD = "PB_REPORTSERVERPASSWORD";
        public const string PbREPORTSERVERDOMAIN = "PB_REPORTSERVERDOMAIN";
        public const string PbREPORTSERVICE2005URL = "PB_REPORTSERVICE2005URL";
        public const string PbREPORTEXECUTION2005URL = "PB_REPORTEXECUTION2005URL";
        public const string PbDISCOVERYTIMERDELAY = "PB_DISCOVERYTIMERDELAY";
        public const string PbDISCOVERYTIMERINTERVAL = "PB_DISCOVERYTIMERINTERVAL";
        public const string PbEVENTSPAGECACHELIMIT = "PB_EVENTSPAGECACHELIMIT";
        public const string PbEVENTSPAGECACHEREFRESHMINUTES = "PB_EVENTSPAGECACHEREFRESHMINUTES";
        public const string PbEVENTSPAGECACHING = "PB_EVENTSPAGECACHING";
        public const string PbEVENTSPAGETIMER = "PB_EVENTSPAGETIMER";
        public const string PbFILTEREVENTS = "PB_FILTEREVENTS";
        public const string PbGROUPEDITSHOWSITEWIDEPEOPLE = "PB_GROUPEDITSHOWSITEWIDEPEOPLE";
        public const string PbMINIMIZER = "PB_MINIMIZER";
        public const string PbTHEME = "PB_THEME";
        public const string PbUDPLISTENPORT = "PB_UDPLISTENPORT";
        public const string PbUSEENCRYPTION = "PB_USEENCRYPTION";

			// server components install app.config
        public const string PbSERVICEURI = "PB_SERVICEURI";
        public const string PbINITIALIZESERVICEHOSTS = "PB_INITIALIZESERVICEHOSTS";

			// Main Install SQL Properties
        public const string instance_SQLSERVER = "SQL_SERVER";
        /// <summary>
        /// The identifiers begin with instance_ or url_, but the property names drop that part and
        /// start with SQL_.
        /// </summary>
        public const string instance_SQLREPORTSERVER = "SQL_REPORTSERVER";
        public const string url_SQLREPORTSERVER = "SQL_REPORTSERVERURL";

		// Shared Files
		public const string sharedDllDirectoryList = "SHARED_DLL_DIRECTORIES";

		// Itb Files
		public const string WindowsFirewallArgumentsOnInstall = "WINDOWS_FIREWALL_ARGUMENTS_INSTALL";
		/// <summary>
		/// Each phase reads its own argument property: install, uninstall, or cleanup after an
		/// older installer.
		/// </summary>
		public const string WindowsFirewallArgumentsOnUninstall = "WINDOWS_FIREWALL_ARGUMENTS_UNINSTALL";
		public const string WindowsFirewallArgumentsForOldInstallerCleanup = "WINDOWS_FIREWALL_ARGUMENTS_CLEANUP";

        //SQL Customization for users with Prexisting SQL Server
        public const string instance_SQLServerCustomInstall = "SQL_SERVER_CB";
        /// <summary>
        /// SQL_SERVER_CB is a different name from SQL_SERVER, so a custom instance choice does not
        /// overwrite the main SQL server property.
        /// </summary>
        public const string instanceList_LocalInstalledSQLServer = "LOCAL_SQL_SERVER_LIST";
        
        // UnifiedInstaller.msi if upgrading properties
        public const string oldIntellimVersion = "OLD_INTELLIM_VERSION";
        /// <summary>
        /// Upgrade properties: the installed version, a flag property for an old install, and this
        /// installer's version.
        /// </summary>
        public const string IsInstalledIAOld = "IS_INTELLIM_OLD";
        public const string newIntellimVersion = "UNIFIED_INSTALLER_VERSION";

        // Radius Server Properties
        public const string RA_PROP_USESSL = "RA_PROP_USESSL";
        /// <summary>
        /// The RA_ and IASPEC_ names are kept as given. Port and SSL values are strings, like every
        /// installer property, and must be parsed before numeric or boolean use.
        /// </summary>
        public const string RA_PROP_SSLPORT = "RA_PROP_SSLPORT";
        public const string RA_PROP_SSLCERTNAME = "RA_PROP_SSLCERTNAME";
        public const string IASPEC_PROP_ENCRYPTIONKEY = "IASPEC_PROP_ENCRYPTIONKEY";
        public const string IASPEC_PROP_USERNAME = "IASPEC_PROP_USERNAME";
        public const string IASPEC_PROP_USESSL = "IASPEC_PROP_USESSL";
        public const string IASPEC_PROP_PASSWORD = "IASPEC_PROP_PASSWORD";
        public const string IASPEC_PROP_WEBROOT = "IASPEC_PROP_WEBROOT";
        public const string IASPEC_PROP_HOSTNAME = "IASPEC_PROP_HOSTNAME";
        public const string IASPEC_PROP_PORT = "IASPEC_PROP_PORT";

        // Windows Features
        public const string WindowsFeatures_Win81_2012R2 = "FEATURES_WIN81_2012R2";
        /// <summary>
        /// One property for each Windows generation, each named after the client and server
        /// releases it covers.
        /// </summary>
        public const string WindowsFeatures_Win8_2012 = "FEATURES_WIN8_2012";
        public const string WindowsFeatures_Win7_2008R2 = "FEATURES_WIN7_2008R2";
        public const string WindowsFeatures_Vista_2008 = "FEATURES_VISTA_2008";
	}
}
