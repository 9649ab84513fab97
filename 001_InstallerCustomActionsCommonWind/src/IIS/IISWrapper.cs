/*
 * Installs Internet Information Services (IIS) on the local Windows machine, choosing the tool and
 * its input file from the detected Windows version, and then registers ASP.NET with IIS.
 * InstallIIS reads fallback tool paths from the installer session and checks the registry through
 * IISInstalled. It then writes a temp-folder answer or unattend file from one of the string-array
 * templates, filling in the architecture and version placeholders, and runs sysocmgr, DISM or
 * pkgmgr through ExecuteProcess. On the remaining versions it instead calls DISM once per feature
 * name, followed by one closing IIS-WebServer call. When the main try block finishes or its
 * exception has been logged, InstallIIS calls InstallASPNET, except on the early return for an XP
 * or 2003 machine that already has IIS. InstallIISInstructions and LaunchInstallIISInstructions
 * provide version-specific manual steps as text shown in a message box.
 */
namespace InstallerCustomActions.Common.WindowsFeatures.IIS
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using InstallerCustomActions.Common.WindowsFeatures.OSVersionEx;
using log4net;

    /// <summary>
    /// Each instance holds its own template arrays, and InstallIIS overwrites the version and
    /// architecture placeholder elements of the chosen array in place, so the substituted lines
    /// stay in that instance's array after the first successful substitution.
    /// </summary>
    public class IISWrapper : IIIS
    {
        /// <summary>
        /// Exceptions caught inside InstallIIS are reported here at debug level instead of being
        /// rethrown, so callers only see failures through this log.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Read through its string indexer with the keys DISM_EXE, PKG_MANAGER_EXE and
        /// SYSOCMGR_EXE, which supply alternative tool paths alongside the system-directory
        /// lookups.
        /// </summary>
        private readonly ISession _session;
        /// <summary>
        /// Holds the int returned by ExecuteProcess.Start for the last install command. It stays -1
        /// when InstallIIS never reaches that call, either because an exception is thrown earlier
        /// in the try block or because an XP or 2003 machine already has IIS.
        /// </summary>
        private int _iisInstallResult = -1;

        

        /// <summary>
        /// Answer-file lines for the XP and 2003 group: a [Components] section that switches each
        /// listed component on. The lines are written one per line to IA_IIS.txt, and the path is
        /// passed to sysocmgr with /u.
        /// </summary>
        private string[] _XpIis = new string[]{
            "[Components]",
            "iis_common = on",
            "iis_inetmgr = on",
            "iis_www = on",
            "iis_ftp = on",
            "iis_htmla = on",
            "iis_webdav = on",
            "iis_nntp = on",
            "iis_smtp = on",
            "iis_asp = on",
            "iis_serversideincludes = on",
            "aspnet = on",
            "iis_internetdataconnector = on",
            "fp_extensions = on"
         };

        /// <summary>
        /// Unattend XML template for Windows 7 and Vista, applied by DISM /apply-unattend or pkgmgr
        /// /n. The version= and processorArchitecture= elements are placeholders that InstallIIS
        /// finds by exact string match and replaces with quoted values. Every other line is written
        /// exactly as it stands.
        /// </summary>
        private string[] _Win7Iis = new string[]{
            "<?xml version=\"1.0\" ?> ",
                "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
                "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
                "	<servicing> ",
                "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
                "		<package action=\"configure\"> ",
                "			<AssemblyIdentity ",
                "				name=\"Microsoft-Windows-Foundation-Package\"",
                            "				version=",
                "				language=\"neutral\"",
                            "				processorArchitecture=",
                "				publicKeyToken=\"31bf3856ad364e35\"",
                "				versionScope=\"nonSxS\"",
                "			/>",
                "			<selection name=\"TelnetClient\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServerRole\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServer\" state=\"true\"/>",
                "			<selection name=\"IIS-CommonHttpFeatures\" state=\"true\"/>",
                "			<selection name=\"IIS-StaticContent\" state=\"true\"/>",
                "			<selection name=\"IIS-DefaultDocument\" state=\"true\"/>",
                "			<selection name=\"IIS-DirectoryBrowsing\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpErrors\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpRedirect\" state=\"true\"/>",
                "			<selection name=\"IIS-ApplicationDevelopment\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET\" state=\"true\"/>",
                "			<selection name=\"IIS-NetFxExtensibility\" state=\"true\"/>",
                "			<selection name=\"IIS-ASP\" state=\"true\"/>",
                "			<selection name=\"IIS-CGI\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIExtensions\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIFilter\" state=\"true\"/>",
                "			<selection name=\"IIS-ServerSideIncludes\" state=\"true\"/>",
                "			<selection name=\"IIS-HealthAndDiagnostics\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-LoggingLibraries\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestMonitor\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpTracing\" state=\"true\"/>",
                "			<selection name=\"IIS-CustomLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-ODBCLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-Security\" state=\"true\"/>",
                "			<selection name=\"IIS-BasicAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-WindowsAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-DigestAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-ClientCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-IISCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-URLAuthorization\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestFiltering\" state=\"true\"/>",
                "			<selection name=\"IIS-IPSecurity\" state=\"true\"/>",
                "			<selection name=\"IIS-Performance\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionStatic\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionDynamic\" state=\"true\"/>",
                "			<selection name=\"IIS-WebServerManagementTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementConsole\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementScriptingTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementService\" state=\"true\"/>",
                "			<selection name=\"IIS-IIS6ManagementCompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-Metabase\" state=\"true\"/>",
                "			<selection name=\"IIS-WMICompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacyScripts\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacySnapIn\" state=\"true\"/>",
                "\t\t\t</package> ",
                "	</servicing> ",
                "</unattend>",
        };

        /// <summary>
        /// Windows 8 and 8.1 template. Compared with _Win7Iis, it adds the two NetFx4 selections,
        /// IIS-ApplicationInit, IIS-ASPNET45 and IIS-NetFxExtensibility45, and it has no
        /// IIS-ODBCLogging selection. Its placeholder elements are matched and replaced in the same
        /// way.
        /// </summary>
        private string[] _Win8Iis = new string[]{
            "<?xml version=\"1.0\" ?> ",
                "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
                "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
                "	<servicing> ",
                "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
                "		<package action=\"configure\"> ",
                "			<AssemblyIdentity ",
                "				name=\"Microsoft-Windows-Foundation-Package\"",
                            "				version=",
                "				language=\"neutral\"",
                            "				processorArchitecture=",
                "				publicKeyToken=\"31bf3856ad364e35\"",
                "				versionScope=\"nonSxS\"",
                "			/>",
                "			<selection name=\"TelnetClient\" state=\"true\"/> ",
                "			<selection name=\"NetFx4-AdvSrvs\" state=\"true\"/>",
                "			<selection name=\"NetFx4Extended-ASPNET45\" state=\"true\"/>",
                "			<selection name=\"IIS-WebServerRole\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServer\" state=\"true\"/>",
                "			<selection name=\"IIS-CommonHttpFeatures\" state=\"true\"/>",
                "			<selection name=\"IIS-StaticContent\" state=\"true\"/>",
                "			<selection name=\"IIS-DefaultDocument\" state=\"true\"/>",
                "			<selection name=\"IIS-DirectoryBrowsing\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpErrors\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpRedirect\" state=\"true\"/>",
                "			<selection name=\"IIS-ApplicationDevelopment\" state=\"true\"/>",
                "			<selection name=\"IIS-ApplicationInit\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET45\" state=\"true\"/>",
                "			<selection name=\"IIS-NetFxExtensibility\" state=\"true\"/>",
                "			<selection name=\"IIS-NetFxExtensibility45\" state=\"true\"/>",
                "			<selection name=\"IIS-ASP\" state=\"true\"/>",
                "			<selection name=\"IIS-CGI\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIExtensions\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIFilter\" state=\"true\"/>",
                "			<selection name=\"IIS-ServerSideIncludes\" state=\"true\"/>",
                "			<selection name=\"IIS-HealthAndDiagnostics\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-LoggingLibraries\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestMonitor\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpTracing\" state=\"true\"/>",
                "			<selection name=\"IIS-CustomLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-Security\" state=\"true\"/>",
                "			<selection name=\"IIS-BasicAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-WindowsAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-DigestAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-ClientCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-IISCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-URLAuthorization\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestFiltering\" state=\"true\"/>",
                "			<selection name=\"IIS-IPSecurity\" state=\"true\"/>",
                "			<selection name=\"IIS-Performance\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionStatic\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionDynamic\" state=\"true\"/>",
                "			<selection name=\"IIS-WebServerManagementTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementConsole\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementScriptingTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementService\" state=\"true\"/>",
                "			<selection name=\"IIS-IIS6ManagementCompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-Metabase\" state=\"true\"/>",
                "			<selection name=\"IIS-WMICompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacyScripts\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacySnapIn\" state=\"true\"/>",
                "\t\t\t</package> ",
                "	</servicing> ",
                "</unattend>",
        };

        /// <summary>
        /// Server 2008 and 2008 R2 template, with the same selections as _Win7Iis. Its placeholder
        /// elements spell the four leading tabs as \t escapes, which is exactly the form InstallIIS
        /// searches for with Array.IndexOf.
        /// </summary>
        private string[] _Server2008Iis = new string[]{
            "<?xml version=\"1.0\" ?> ",
                "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
                "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
                "	<servicing> ",
                "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
                "		<package action=\"configure\"> ",
                "			<AssemblyIdentity ",
                "				name=\"Microsoft-Windows-Foundation-Package\"",
                "\t\t\t\tversion=",
                "				language=\"neutral\"",
                "\t\t\t\tprocessorArchitecture=",
                "				publicKeyToken=\"31bf3856ad364e35\"",
                "				versionScope=\"nonSxS\"",
                "			/>",
                "			<selection name=\"TelnetClient\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServerRole\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServer\" state=\"true\"/>",
                "			<selection name=\"IIS-CommonHttpFeatures\" state=\"true\"/>",
                "			<selection name=\"IIS-StaticContent\" state=\"true\"/>",
                "			<selection name=\"IIS-DefaultDocument\" state=\"true\"/>",
                "			<selection name=\"IIS-DirectoryBrowsing\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpErrors\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpRedirect\" state=\"true\"/>",
                "			<selection name=\"IIS-ApplicationDevelopment\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET\" state=\"true\"/>",
                "			<selection name=\"IIS-NetFxExtensibility\" state=\"true\"/>",
                "			<selection name=\"IIS-ASP\" state=\"true\"/>",
                "			<selection name=\"IIS-CGI\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIExtensions\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIFilter\" state=\"true\"/>",
                "			<selection name=\"IIS-ServerSideIncludes\" state=\"true\"/>",
                "			<selection name=\"IIS-HealthAndDiagnostics\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-LoggingLibraries\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestMonitor\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpTracing\" state=\"true\"/>",
                "			<selection name=\"IIS-CustomLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-ODBCLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-Security\" state=\"true\"/>",
                "			<selection name=\"IIS-BasicAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-WindowsAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-DigestAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-ClientCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-IISCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-URLAuthorization\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestFiltering\" state=\"true\"/>",
                "			<selection name=\"IIS-IPSecurity\" state=\"true\"/>",
                "			<selection name=\"IIS-Performance\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionStatic\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionDynamic\" state=\"true\"/>",
                "			<selection name=\"IIS-WebServerManagementTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementConsole\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementScriptingTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementService\" state=\"true\"/>",
                "			<selection name=\"IIS-IIS6ManagementCompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-Metabase\" state=\"true\"/>",
                "			<selection name=\"IIS-WMICompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacyScripts\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacySnapIn\" state=\"true\"/>",
                "\t\t\t</package> ",
                "	</servicing> ",
                "</unattend>",
        };

        /// <summary>
        /// Server 2012 unattend template: the _Server2008Iis selections plus IIS-ASPNET45.
        /// InstallIIS handles Server 2012 by enabling features one at a time from
        /// _Server2012_IIS_List rather than by applying a template.
        /// </summary>
        private string[] _Server2012Iis = new string[]{
            "<?xml version=\"1.0\" ?> ",
                "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
                "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
                "	<servicing> ",
                "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
                "		<package action=\"configure\"> ",
                "			<AssemblyIdentity ",
                "				name=\"Microsoft-Windows-Foundation-Package\"",
                            "				version=",
                "				language=\"neutral\"",
                            "				processorArchitecture=",
                "				publicKeyToken=\"31bf3856ad364e35\"",
                "				versionScope=\"nonSxS\"",
                "			/>",
                "			<selection name=\"TelnetClient\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServerRole\" state=\"true\"/> ",
                "			<selection name=\"IIS-WebServer\" state=\"true\"/>",
                "			<selection name=\"IIS-CommonHttpFeatures\" state=\"true\"/>",
                "			<selection name=\"IIS-StaticContent\" state=\"true\"/>",
                "			<selection name=\"IIS-DefaultDocument\" state=\"true\"/>",
                "			<selection name=\"IIS-DirectoryBrowsing\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpErrors\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpRedirect\" state=\"true\"/>",
                "			<selection name=\"IIS-ApplicationDevelopment\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET\" state=\"true\"/>",
                "			<selection name=\"IIS-ASPNET45\" state=\"true\"/>",
                "			<selection name=\"IIS-NetFxExtensibility\" state=\"true\"/>",
                "			<selection name=\"IIS-ASP\" state=\"true\"/>",
                "			<selection name=\"IIS-CGI\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIExtensions\" state=\"true\"/>",
                "			<selection name=\"IIS-ISAPIFilter\" state=\"true\"/>",
                "			<selection name=\"IIS-ServerSideIncludes\" state=\"true\"/>",
                "			<selection name=\"IIS-HealthAndDiagnostics\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-LoggingLibraries\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestMonitor\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpTracing\" state=\"true\"/>",
                "			<selection name=\"IIS-CustomLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-ODBCLogging\" state=\"true\"/>",
                "			<selection name=\"IIS-Security\" state=\"true\"/>",
                "			<selection name=\"IIS-BasicAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-WindowsAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-DigestAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-ClientCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-IISCertificateMappingAuthentication\" state=\"true\"/>",
                "			<selection name=\"IIS-URLAuthorization\" state=\"true\"/>",
                "			<selection name=\"IIS-RequestFiltering\" state=\"true\"/>",
                "			<selection name=\"IIS-IPSecurity\" state=\"true\"/>",
                "			<selection name=\"IIS-Performance\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionStatic\" state=\"true\"/>",
                "			<selection name=\"IIS-HttpCompressionDynamic\" state=\"true\"/>",
                "			<selection name=\"IIS-WebServerManagementTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementConsole\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementScriptingTools\" state=\"true\"/>",
                "			<selection name=\"IIS-ManagementService\" state=\"true\"/>",
                "			<selection name=\"IIS-IIS6ManagementCompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-Metabase\" state=\"true\"/>",
                "			<selection name=\"IIS-WMICompatibility\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacyScripts\" state=\"true\"/>",
                "			<selection name=\"IIS-LegacySnapIn\" state=\"true\"/>",
                "\t\t\t</package> ",
                "	</servicing> ",
                "</unattend>",
        };

        private string[] _Win8_IIS_List = new string[]{
            "TelnetClient", 			
            "NetFx4-AdvSrvs",
            "NetFx4Extended-ASPNET45", 								
            "IIS-WebServerRole",
            "IIS-WebServer",
            "IIS-CommonHttpFeatures",
            "IIS-StaticContent",
            "IIS-DefaultDocument",
            "IIS-DirectoryBrowsing",
            "IIS-HttpErrors", 									
            "IIS-HttpRedirect", 										
            "IIS-ApplicationDevelopment", 										
            "IIS-ApplicationInit",
            "IIS-ASPNET",
            "IIS-ASPNET45",
            "IIS-NetFxExtensibility", 										
            "IIS-NetFxExtensibility45",
            "IIS-ASP",  										
            "IIS-CGI",  										
            "IIS-ISAPIExtensions",
            "IIS-ISAPIFilter",
            "IIS-ServerSideIncludes", 										
            "IIS-HealthAndDiagnostics", 										
            "IIS-HttpLogging", 										
            "IIS-LoggingLibraries",
            "IIS-RequestMonitor",
            "IIS-HttpTracing",
            "IIS-CustomLogging",
            "IIS-ODBCLogging",
            "IIS-Security",
            "IIS-BasicAuthentication",
            "IIS-WindowsAuthentication",
            "IIS-DigestAuthentication",
            "IIS-ClientCertificateMappingAuthentication",
            "IIS-IISCertificateMappingAuthentication",
            "IIS-URLAuthorization", 										
            "IIS-RequestFiltering", 										
            "IIS-IPSecurity", 										
            "IIS-Performance", 										
            "IIS-HttpCompressionStatic",
            "IIS-HttpCompressionDynamic",
            "IIS-WebServerManagementTools",
            "IIS-ManagementConsole", 										
            "IIS-ManagementScriptingTools",
            "IIS-ManagementService",
            "IIS-IIS6ManagementCompatibility",
            "IIS-Metabase",
            "IIS-WMICompatibility",
            "IIS-LegacyScripts",
            "IIS-LegacySnapIn",
        };

        /// <summary>
        /// Feature names passed one at a time, in this order, to DISM /enable-feature
        /// /featurename:NAME /all on the per-feature path. DISM's /all also enables the parent
        /// features a name needs. This list has the same entries as _Win8_IIS_List except
        /// NetFx4-AdvSrvs.
        /// </summary>
        private string[] _Server2012_IIS_List = new string[]{
            "TelnetClient",				
            "NetFx4Extended-ASPNET45", 								
            "IIS-WebServerRole",
            "IIS-WebServer",
            "IIS-CommonHttpFeatures",
            "IIS-StaticContent",
            "IIS-DefaultDocument",
            "IIS-DirectoryBrowsing",
            "IIS-HttpErrors", 									
            "IIS-HttpRedirect", 										
            "IIS-ApplicationDevelopment", 										
            "IIS-ApplicationInit",
            "IIS-ASPNET",
            "IIS-ASPNET45",
            "IIS-NetFxExtensibility", 										
            "IIS-NetFxExtensibility45",
            "IIS-ASP",  										
            "IIS-CGI",  										
            "IIS-ISAPIExtensions",
            "IIS-ISAPIFilter",
            "IIS-ServerSideIncludes", 										
            "IIS-HealthAndDiagnostics", 										
            "IIS-HttpLogging", 										
            "IIS-LoggingLibraries",
            "IIS-RequestMonitor",
            "IIS-HttpTracing",
            "IIS-CustomLogging",
            "IIS-ODBCLogging",
            "IIS-Security",
            "IIS-BasicAuthentication",
            "IIS-WindowsAuthentication",
            "IIS-DigestAuthentication",
            "IIS-ClientCertificateMappingAuthentication",
            "IIS-IISCertificateMappingAuthentication",
            "IIS-URLAuthorization", 										
            "IIS-RequestFiltering", 										
            "IIS-IPSecurity", 										
            "IIS-Performance", 										
            "IIS-HttpCompressionStatic",
            "IIS-HttpCompressionDynamic",
            "IIS-WebServerManagementTools",
            "IIS-ManagementConsole", 										
            "IIS-ManagementScriptingTools",
            "IIS-ManagementService",
            "IIS-IIS6ManagementCompatibility",
            "IIS-Metabase",
            "IIS-WMICompatibility",
            "IIS-LegacyScripts",
            "IIS-LegacySnapIn",
        };

        /// <summary>
        /// Only stores the two collaborators. No registry, file or process work happens until a
        /// method or property is called.
        /// </summary>
        public IISWrapper(ILog log, ISession session)
        {
            // Neither argument is checked for null here. A null log or session would surface
            // later, at the first DebugFormat call or the first session lookup in InstallIIS.
            this._log = log;
            this._session = session;
        }

        public void InstallIIS()
        {
            // A single runner serves both the per-feature DISM loop and the final install call.
            ExecuteProcess myExecuteProcess = new ExecuteProcess();

            // These session values sit outside the try block, so a failing session lookup here
            // propagates to the caller instead of being logged. DISM_EXE and PKG_MANAGER_EXE are
            // consulted only inside the catch blocks around the system-directory checks;
            // SYSOCMGR_EXE is used whenever that file exists.
            string myDismCommand = this._session["DISM_EXE"];
            string myPkgManagerCommand = this._session["PKG_MANAGER_EXE"];
            string mySysocMgrCommand = this._session["SYSOCMGR_EXE"];

            // One path serves both the answer file and the unattend file. With a temp folder of
            // C:\Temp\, it is C:\Temp\IA_IIS.txt, and the log path derived from it later is
            // C:\Temp\IA_IISLog.
            string unattendFilePath = Path.Combine(Path.GetTempPath(), "IA_IIS.txt");
            // Removes a file left by an earlier run before anything new is written. File.Delete
            // does not fail on a missing file, and any other error, such as a locked file, is
            // ignored so the install still proceeds.
            try { File.Delete(unattendFilePath); } catch { }

            //
            // Check and if necessary, install Internet Information Services (IIS)...
            //

            try
            {
                // Everything from the registry check to the final process run is inside this try,
                // so a failure at any step is logged and execution continues to InstallASPNET.
                _log.Debug("Checking for Internet Information Services...");

                // IISInstalled is true only when the InetStp key holds a non-empty PathWWWRoot.
                // Only XP and the 2003 group stop on that result; every newer version goes on to
                // run its installer even when the value is present.
                if (IISInstalled == true)
                {
                    // XP, Server 2003 and 2003 R2 form one group throughout this method: they use
                    // sysocmgr and a plain answer file rather than DISM or pkgmgr with XML.
                    if ((SystemInfo.Version == WindowsVersion.WindowsXP) || (SystemInfo.Version == WindowsVersion.WindowsServer2003) || (SystemInfo.Version == WindowsVersion.WindowsServer2003R2))
                    {
                        _log.Debug("Internet Information Services already installed.");
                        // Returning from inside the try leaves the whole method, so InstallASPNET
                        // at the end is not called on this path.
                        return;
                    }
                }

                _log.Debug("Installing Internet Information Services...");

                //
                // Create the IIS install file text file...
                //

                string myCommand = string.Empty;
                // Every branch below assigns both values on its normal path. myCommand can stay
                // empty only when a catch fallback below finds no session file, and the final
                // Start call then receives an empty command.
                string myCommandParams = string.Empty;

                //
                // Create unattend file for Windows XP and Windows 2003...
                //

                if ((SystemInfo.Version == WindowsVersion.WindowsXP) || (SystemInfo.Version == WindowsVersion.WindowsServer2003) || (SystemInfo.Version == WindowsVersion.WindowsServer2003R2))
                {
                    // If writing the answer file fails, the failure is logged and sysocmgr still
                    // runs below with /u pointing at the path, whether or not the file was
                    // written.
                    try
                    {
                        // StreamWriter creates or overwrites the file as UTF-8 text.
                        TextWriter tw = new StreamWriter(unattendFilePath);

                        // write a line of text to the file
                        foreach (string mLine in this._XpIis)
                        {
                            // Each array element becomes one line followed by Environment.NewLine,
                            // so the section header and component entries land on separate lines
                            // as the answer-file format expects.
                            tw.WriteLine(mLine);
                        }

                        // close the stream
                        tw.Flush();
                        // Closing releases the file handle before the external tool is started, so
                        // that tool can open the file.
                        tw.Close();

                    }
                    catch (Exception ex)
                    {
                        _log.DebugFormat("An exception has occurred trying to create the IIS install unattend file: {0}", ex.Message);
                    }


                    // Prefers the sysocmgr path from the session when that file exists. Otherwise
                    // it falls back to the bare name sysocmgr, leaving resolution to however
                    // ExecuteProcess starts it.
                    try
                    {
                        if (File.Exists(mySysocMgrCommand) == true)
                        {
                            myCommand = _session["SYSOCMGR_EXE"];
                        }
                        else
                        {
                            myCommand = "sysocmgr";
                        }
                    }
                    catch
                    {
                        myCommand = "sysocmgr";
                    }

                    // Example: with unattendFilePath C:\Temp\IA_IIS.txt, the arguments are
                    // /i:%WINDIR%\inf\sysoc.inf /u:"C:\Temp\IA_IIS.txt". The %WINDIR% token is
                    // passed exactly as written in this string.
                    myCommandParams = string.Format("/i:%WINDIR%\\inf\\sysoc.inf /u:\"{0}\"", unattendFilePath);
                }
                else
                {
                    //
                    // Create unattend file for Windows Vista / 7 / 8 and Windows 2008 / 2008R2 / 2012...
                    //

                    string[] myIIS = null;
                    // Picks the XML template. Server 2012, 2012 R2 and any version not named in
                    // these tests leave myIIS null; those versions take the per-feature branch
                    // further down, which assigns myIIS before using it.
                    if ((SystemInfo.Version == WindowsVersion.Windows8) || (SystemInfo.Version == WindowsVersion.Windows81))
                    {
                        // Windows 8 and 8.1 share one template, matching how
                        // InstallIISInstructions treats them as one case.
                        myIIS = this._Win8Iis;
                    }
                    else if ((SystemInfo.Version == WindowsVersion.Windows7) || (SystemInfo.Version == WindowsVersion.WindowsVista))
                    {
                        // Vista uses the Windows 7 template; the two are handled alike here and
                        // share the same selections.
                        myIIS = this._Win7Iis; 
                    }
                    else if ((SystemInfo.Version == WindowsVersion.WindowsServer2008) || (SystemInfo.Version == WindowsVersion.WindowsServer2008R2))
                    {
                        // The last template choice. Any version not matched by these three tests
                        // keeps myIIS null at this point.
                        myIIS = this._Server2008Iis;  
                    }

                    //
                    // Determine what tool to use to install IIS...
                    //

                    if ((SystemInfo.Version == WindowsVersion.Windows8) || (SystemInfo.Version == WindowsVersion.Windows81) ||
                        (SystemInfo.Version == WindowsVersion.WindowsVista) || 
                        (SystemInfo.Version == WindowsVersion.WindowsServer2008) || (SystemInfo.Version == WindowsVersion.WindowsServer2008R2) || 
                        (SystemInfo.Version == WindowsVersion.Windows7))
                    {
                        // This condition lists exactly the versions that received a template
                        // above, so myIIS is non-null inside this block.
                        try
                        {
                            // The placeholder is found by exact string, including four leading
                            // tabs. If no element matches, IndexOf returns -1 and the indexing
                            // throws IndexOutOfRangeException; the catch logs it, and no unattend
                            // file is written on this run. The assignment replaces the element
                            // inside the field array itself.
                            int myIndex = Array.IndexOf(myIIS, "\t\t\t\tprocessorArchitecture=");
                            // A 64-bit OS gives processorArchitecture="amd64" and a 32-bit OS
                            // gives "x86". The choice follows the operating system's bitness, not
                            // that of this process.
                            myIIS[myIndex] = string.Format("\t\t\t\tprocessorArchitecture=\"{0}\"", (Is64BitOS == true) ? "amd64" : "x86");

                            // The version placeholder is located the same way after the
                            // architecture line has been filled in. A miss here also throws into
                            // the catch below, before any file is opened.
                            myIndex = Array.IndexOf(myIIS, "\t\t\t\tversion=");
                            // Writes the value of RegeditVersionNumber into the attribute. For
                            // example, a value of 6.1.7601.17514 gives version="6.1.7601.17514",
                            // and a null value gives version="".
                            myIIS[myIndex] = string.Format("\t\t\t\tversion=\"{0}\"", RegeditVersionNumber);

                            // Recreates the IA_IIS.txt file that was deleted at the start. The
                            // file is only written after both placeholders have been replaced.
                            TextWriter tw = new StreamWriter(unattendFilePath);

                            // write a line of text to the file
                            foreach (string mLine in myIIS)
                            {
                                tw.WriteLine(mLine);
                            }

                            // close the stream
                            tw.Flush();
                            // Closing releases the handle before DISM or pkgmgr is started against
                            // this file.
                            tw.Close();

                        }
                        catch (Exception ex)
                        {
                            _log.DebugFormat("An exception has occurred trying to create the IIS install unattend file: {0}", ex.Message);
                        }


                        //
                        // Use DISM when it is available...
                        // Otherwise use PKG_MANAGER...
                        //

                        if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")) == true)
                        {
                            // DISM is chosen whenever dism.exe exists in the system directory. The
                            // inner check repeats that test, and the session DISM_EXE path is used
                            // only if evaluating the test throws.
                            try
                            {
                                if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")) == true)
                                {
                                    // The full system-directory path is used so the command does
                                    // not depend on PATH.
                                    myCommand = Path.Combine(Environment.SystemDirectory, "dism.exe");
                                }
                                else
                                {
                                    myCommand = "dism";
                                }
                            }
                            catch
                            {
                                // If this fallback file is missing too, myCommand keeps its
                                // earlier value of string.Empty.
                                if (File.Exists(myDismCommand) == true)
                                {
                                    myCommand = _session["DISM_EXE"];
                                }
                            }

                            // Example: /online /norestart /logpath:"C:\Temp\IA_IISLog"
                            // /apply-unattend:"C:\Temp\IA_IIS.txt". /online targets the running
                            // Windows installation, and /norestart stops DISM from restarting the
                            // machine.
                            myCommandParams = string.Format("/online /norestart /logpath:\"{0}\" /apply-unattend:\"{1}\"",
                                Path.Combine(Path.GetDirectoryName(unattendFilePath), Path.GetFileNameWithoutExtension(unattendFilePath) + "Log"),
                                unattendFilePath);

                        }
                        else
                        {
                            // pkgmgr branch, taken when the system directory has no dism.exe. It
                            // uses the system-directory pkgmgr.exe if present, otherwise the bare
                            // name pkgmgr, and the session PKG_MANAGER_EXE only if the check
                            // throws.
                            try
                            {
                                if (File.Exists(Path.Combine(Environment.SystemDirectory, "pkgmgr.exe")) == true)
                                {
                                    myCommand = Path.Combine(Environment.SystemDirectory, "pkgmgr.exe");
                                }
                                else
                                {
                                    myCommand = "pkgmgr";
                                }
                            }
                            catch
                            {
                                // If the session file is also absent, myCommand stays empty;
                                // myCommandParams is still built below.
                                if (File.Exists(myPkgManagerCommand) == true)
                                {
                                    myCommand = _session["PKG_MANAGER_EXE"];
                                }
                            }


                            // Example: /n:"C:\Temp\IA_IIS.txt" /l:"C:\Temp\IA_IISLog" /norestart.
                            // It uses the same unattend file and the same log base as the DISM
                            // form.
                            myCommandParams = string.Format("/n:\"{0}\" /l:\"{1}\" /norestart",
                                unattendFilePath,
                                Path.Combine(Path.GetDirectoryName(unattendFilePath), Path.GetFileNameWithoutExtension(unattendFilePath) + "Log"));
                        }

                    }
                    else
                    {
                        //
                        // This is Server 2012 and above. Layout is Different.
                        //
                        //Loop Through the list of Features:
       
                        myIIS = this._Server2012_IIS_List;

                        // Holds only the latest feature's result. Each value is logged and then
                        // overwritten, and no value stops the loop or changes what runs
                        // afterwards.
                        int FeatureInstallResult = 0;

                        //
                        // For 2012 and above use DISM...
                        //

                        try
                        {
                            // The same DISM lookup as the XML branch, but without an outer
                            // existence test: if the system directory has no dism.exe, the bare
                            // name dism is used.
                            if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")) == true)
                            {
                                myCommand = Path.Combine(Environment.SystemDirectory, "dism.exe");
                            }
                            else
                            {
                                myCommand = "dism";
                            }
                        }
                        catch
                        {
                            // Reached only if the existence test throws. myCommand then stays
                            // empty unless the session DISM_EXE file exists.
                            if (File.Exists(myDismCommand) == true)
                            {
                                myCommand = _session["DISM_EXE"];
                            }
                        }


                        // Runs one DISM process per feature, sequentially and in list order. A
                        // failing feature is logged, and the loop moves on to the next name.
                        foreach (string IISFeature in myIIS)
                        {
                            // Example for IIS-CGI: /online /norestart /logpath:"C:\Temp\IA_IISLog"
                            // /enable-feature /featurename:IIS-CGI /all. The name is inserted
                            // without quotes, and none of the listed names contains a space.
                            myCommandParams = string.Format("/online /norestart /logpath:\"{0}\" /enable-feature /featurename:{1} /all",
                                  Path.Combine(Path.GetDirectoryName(unattendFilePath), Path.GetFileNameWithoutExtension(unattendFilePath) + "Log"),
                                  IISFeature);

                            // Every process this class starts uses the same trailing arguments,
                            // true and null. Each call returns before the next one is started.
                            FeatureInstallResult = myExecuteProcess.Start(myCommand, myCommandParams, true, null);
                            // This logged line is the only record of how each individual feature
                            // fared.
                            _log.DebugFormat("Install feature {0} Result is {1}", IISFeature, FeatureInstallResult.ToString());

                        }

                        //Set the final IIS-WebServer install that runs below.
                        myCommandParams = string.Format("/online /norestart /logpath:\"{0}\" /enable-feature /featurename:IIS-WebServer /all",
                             Path.Combine(Path.GetDirectoryName(unattendFilePath), Path.GetFileNameWithoutExtension(unattendFilePath) + "Log"));

                    }
                }

                //
                // Execute the IIS installation...
                //

                _iisInstallResult = myExecuteProcess.Start(myCommand, myCommandParams, true, null);
                // This is the single result stored in _iisInstallResult. It comes from the
                // sysocmgr run, the DISM unattend run or the pkgmgr run on the older versions, or
                // from the closing IIS-WebServer enable on the per-feature path.
                _log.DebugFormat("IIS Install Result is {0}", _iisInstallResult.ToString());

            }
            catch (Exception ex)
            {
                // Catches anything thrown since the registry check, including template, path, file
                // and process errors, so InstallASPNET below still runs.
                _log.DebugFormat("Exception running IIS install: {0}", ex.Message);
            }

            // Runs after the IIS attempt without looking at _iisInstallResult, so ASP.NET
            // registration is tried whether or not the IIS install succeeded.
            InstallASPNET();
        }


        /// <summary>
        /// Builds the version-specific steps from InstallIISInstructions, joins them into one
        /// newline-separated text and shows it with a single OK button. The DialogResult returned
        /// is whatever MessageBoxWrapper.Show reports.
        /// </summary>
        public DialogResult LaunchInstallIISInstructions()
        {
            MessageBoxWrapper myMessageBoxWrapper = new MessageBoxWrapper();

            string myTitleText = "WARNING! Internet Information Services (IIS) is required to continue..";
            List<string> myIIsInstructions = InstallIISInstructions;
            // Example: the header plus entries such as " 1. Open ..." become one multi-line body.
            // On unrecognised versions, the list has a single entry that already contains its own
            // newlines, so the join leaves it unchanged.
            string myIIsInstructionsText = String.Join(Environment.NewLine, myIIsInstructions);

            return myMessageBoxWrapper.Show(myIIsInstructionsText, myTitleText, MessageBoxButtons.OK);
        }



        /// <summary>
        /// Detection rests on one registry value: true only when HKLM\Software\Microsoft\InetStp
        /// exists and its PathWWWRoot value is a non-empty string.
        /// </summary>
        public bool IISInstalled
        {
            get
            {
                try
                {
                    string sInetStpPath = string.Empty;

                    // OpenSubKey returns null for a missing key, which leaves sInetStpPath empty
                    // and the result false. In a 32-bit process on a 64-bit OS, registry
                    // redirection applies, so this read can come from the WOW6432Node view.
                    using (RegistryKey inetStpKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp"))
                    {
                        if (inetStpKey != null)
                        {
                            // A missing value yields the "" default. A value stored as a
                            // non-string type makes the cast throw InvalidCastException, which the
                            // catch below turns into false.
                            sInetStpPath = (string)inetStpKey.GetValue("PathWWWRoot", "");
                        }
                    }

                    // A PathWWWRoot value of just a space counts as installed, because only the
                    // length is checked.
                    return (sInetStpPath.Length > 0);

                }
                catch (Exception ex)
                {
                    // Errors go to the console rather than to _log, and the getter then falls
                    // through to false.
                    Console.WriteLine(ex.Message);
                }

                return false;
            }
        }

        private bool Is64BitOS
        {
            get
            {
                // Reports the OS bitness even when this process runs as 32-bit. It decides both
                // the unattend architecture attribute and the Framework64 folder in InstallASPNET.
                return Environment.Is64BitOperatingSystem;
            }
        }

        /// <summary>
        /// Supplies the version written into the unattend AssemblyIdentity. It is read each time
        /// the property is accessed, not cached.
        /// </summary>
        private string RegeditVersionNumber
        {
            get
            {
                // First source: the Version value under HKLM\Software\Microsoft\DataAccess. If the
                // key exists but Version is absent or not a string, the as-cast gives null, and
                // InstallIIS then writes version="".
                using (RegistryKey myKlm = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\DataAccess"))
                {
                    if (myKlm != null)
                    {
                        return myKlm.GetValue("Version") as string;
                    }
                    else
                    {
                        // Second source, used only when the DataAccess key is missing: the file
                        // version of regedit.exe under %WINDIR%. GetVersionInfo throws
                        // FileNotFoundException for a missing file, and the catch in InstallIIS
                        // logs it.
                        FileVersionInfo myVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "regedit.exe"));

                        // Joins the four numeric parts with dots. For example, major 6, minor 3,
                        // build 9600 and private 16384 give 6.3.9600.16384.
                        return string.Format("{0}.{1}.{2}.{3}", myVersionInfo.FileMajorPart, myVersionInfo.FileMinorPart, myVersionInfo.FileBuildPart, myVersionInfo.FilePrivatePart);
                    }
                }
            }
        }


        /// <summary>
        /// Builds a new list on every read, so callers may modify the result without affecting
        /// later reads.
        /// </summary>
        public List<string> InstallIISInstructions
        {
            get
            {
                // On every recognised version, this header is the first entry and the numbered
                // steps follow as separate entries.
                List<string> myIIsInstructions = new List<string>();

                myIIsInstructions.Add("To install Internet Information Services (IIS), please follow the instructions below:");

                // Versions are tested in this order, and the first match returns. Server 2012 and
                // 2012 R2 use the Server Manager roles wizard.
                if ((SystemInfo.Version == WindowsVersion.WindowsServer2012) || (SystemInfo.Version == WindowsVersion.WindowsServer2012R2))
                {
                    myIIsInstructions.Add(" 1. Open Windows Server Manager, click on the Dashboard, and select \"(2) Add roles and features\".");
                    myIIsInstructions.Add(" 2. Click the 'Next' button on the optional \"Before you begin\" page if it is displayed.");
                    myIIsInstructions.Add(" 3. Ensure that the\"Role-based or feature-based installed\" radio button is selected, and click the 'Next' button.");
                    myIIsInstructions.Add(" 4. Ensure that your server is selected, and click the 'Next' button to go to the 'Server Roles' page.");
                    myIIsInstructions.Add(" 5. At the 'Server Roles' page, click the 'Web Server (IIS)' checkbox.");
                    myIIsInstructions.Add(" 6. The 'Add Roles and Features Wizard' popup dialog will appear.  Click the 'Add Features' button.");
                    myIIsInstructions.Add(" 7. Click the 'Next' button to go to the 'Features' page.");
                    myIIsInstructions.Add(" 8. Click the 'Next' button to go to the 'Web Server Role (IIS)' page.");
                    myIIsInstructions.Add(" 9. Click the 'Next' button to go to the 'Select role services' page.");
                    myIIsInstructions.Add("10. Check ALL checkboxes in the list except for the 'FTP Server' and its child checkboxes.");
                    myIIsInstructions.Add("11. Click the 'Next' button to go to the 'Confirm installation selections' page.");
                    // The IMPORTANT note is split into three entries so that each part appears on
                    // its own line once LaunchInstallIISInstructions joins the list.
                    myIIsInstructions.Add("    IMPORTANT: At the 'Confirm installation selections' page, if there is a yellow text box at the top that is asking");
                    myIIsInstructions.Add("        \"Do you need to specify an alternate source path? ...\"");
                    myIIsInstructions.Add("    Then insert your Windows installation media/DVD and click the 'Specify an alternate source path' link at the bottom of the page");
                    myIIsInstructions.Add("12. Click the 'Install' button to complete the installation.");
                    return myIIsInstructions;
                }
                else if (SystemInfo.Version == WindowsVersion.WindowsXP)
                {
                    // The XP steps use the Add/Remove Windows Components wizard, which is the
                    // manual counterpart of the sysocmgr answer file used by InstallIIS.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and double-click 'Add or Remove Programs'.");
                    myIIsInstructions.Add(" 2. Click the 'Add/Remove Windows Components' button in the left pane.");
                    myIIsInstructions.Add(" 3. A 'Windows Component Wizard' popup dialog will appear.");
                    myIIsInstructions.Add(" 4. Check the 'Internet Information Services (IIS)' checkbox and then click the 'Details...' button.");
                    myIIsInstructions.Add(" 5. An 'Internet Information Services (IIS)' Details popup dialog will appear.");
                    myIIsInstructions.Add(" 6. Click on the 'World Wide Web Service' entry (make sure it's still checked) and click the 'Details...' button.");
                    myIIsInstructions.Add(" 7. A 'World Wide Web Service' Details popup dialog will appear.");
                    myIIsInstructions.Add(" 8. Ensure that all checkboxes in the 'World Wide Web Service' Details window are checked, and click the 'OK' button.");
                    myIIsInstructions.Add(" 9. Click the 'OK button in the 'Internet Information Services (IIS)' 'Details popup dialog to continue.");
                    myIIsInstructions.Add("10. Click the 'Next' button to complete the installation.");
                    myIIsInstructions.Add("    NOTE: You must have your Windows XP SP2 or SP3 installation CD inserted in your CD drive to complete the installation.");
                    return myIIsInstructions;
                }
                else if ((SystemInfo.Version == WindowsVersion.WindowsServer2003) || (SystemInfo.Version == WindowsVersion.WindowsServer2003R2))
                {
                    // The 2003 steps go through the Application Server component before reaching
                    // IIS and the World Wide Web Service details.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and double-click 'Add or Remove Programs'.");
                    myIIsInstructions.Add(" 2. Click the 'Add/Remove Windows Components' button in the left pane.");
                    myIIsInstructions.Add(" 3. A 'Windows Component Wizard' popup dialog will appear.");
                    myIIsInstructions.Add(" 4. Ensure that the 'Application Server' checkbox is checked.");
                    myIIsInstructions.Add(" 5. Click on the 'Application Server' name, and click the 'Details...' button.");
                    myIIsInstructions.Add(" 6. An 'Application Server' popup dialog will appear.  Ensure the following checkbox items are checked:");
                    myIIsInstructions.Add("        Application Server Console.");
                    myIIsInstructions.Add("        ASP.NET");
                    myIIsInstructions.Add("        Internet Information Services (IIS)");
                    myIIsInstructions.Add("        Message Queuing");
                    myIIsInstructions.Add(" 7. Click on the 'Internet Information Services (IIS)' name, and click the 'Details...' button.");
                    myIIsInstructions.Add(" 8. An 'Internet Information Services (IIS)' Details popup dialog box will appear.");
                    myIIsInstructions.Add(" 9. Ensure that all checkboxes in the Internet Information Services (IIS)' Details window are checked.");
                    myIIsInstructions.Add("10. Click on the 'World Wide Web Service' name, and click the 'Details...' button.");
                    myIIsInstructions.Add("11. A 'World Wide Web Service' popup dialog will appear.");
                    myIIsInstructions.Add("12. Ensure that all checkboxes are checked, and press the 'OK' button to close the window.");
                    myIIsInstructions.Add("13. Press the 'OK' button on the 'Internet Information Services (ISS)' dialog to close the window.");
                    myIIsInstructions.Add("14. Press the 'OK' button on the 'Application Server' dialog to close the window.");
                    myIIsInstructions.Add("15. Click the 'Next' button to complete the installation.");
                    myIIsInstructions.Add("    NOTE: You must have your Windows 2003 installation CD inserted in your CD drive to complete the installation.");
                    return myIIsInstructions;
                }
                else if (SystemInfo.Version == WindowsVersion.WindowsVista)
                {
                    // Vista gets the Windows Features dialog steps, the same as Windows 7 and 8.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and double-click 'Programs and Features'.");
                    myIIsInstructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    myIIsInstructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    myIIsInstructions.Add(" 4. Click the '+' sign next to the 'Internet Information Services' option to view its children.");
                    myIIsInstructions.Add(" 5. Click the '+' sign next to the 'Web Management Tools' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 6. Click the '+' sign next to the 'World Wide Web Services' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 7. Do not check the 'FTP Service' option or any of its children.");
                    myIIsInstructions.Add(" 8. Click the 'OK' button complete the installation.");
                    return myIIsInstructions;
                }
                else if ((SystemInfo.Version == WindowsVersion.WindowsServer2008) || (SystemInfo.Version == WindowsVersion.WindowsServer2008R2))
                {
                    // Server 2008 and 2008 R2 reach IIS through the Roles pages rather than the
                    // Windows Features dialog.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
                    myIIsInstructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    myIIsInstructions.Add(" 3. Select the 'Roles' item in the tree view on the left.");
                    myIIsInstructions.Add(" 4. Click the 'Add Roles' link in the right side viewing pane.");
                    myIIsInstructions.Add(" 5. If the 'Before You Begin' Wizard page is visible, click the 'Next' button to go to the 'Select Server Roles' page.");
                    myIIsInstructions.Add(" 6. In the 'Select Server Roles' page, check the 'Web Server (IIS)' checkbox, and click the 'Next' button.");
                    myIIsInstructions.Add(" 7. Click the 'Next' button again to continue to the 'Select Role Services' page.");
                    myIIsInstructions.Add(" 8. Check ALL of the checkboxes except those in the 'FTP Server' section, and click the 'Next' button when finished.");
                    myIIsInstructions.Add(" 9. Click the 'Install' button to complete the installation.");
                    return myIIsInstructions;
                }
                else if (SystemInfo.Version == WindowsVersion.Windows7) // Windows 7
                {
                    // The Windows 7 steps are identical to the Vista and Windows 8 steps.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
                    myIIsInstructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    myIIsInstructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    myIIsInstructions.Add(" 4. Click the '+' sign next to the 'Internet Information Services' option to view its children.");
                    myIIsInstructions.Add(" 5. Click the '+' sign next to the 'Web Management Tools' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 6. Click the '+' sign next to the 'World Wide Web Services' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 7. Do not check the 'FTP Service' option or any of its children.");
                    myIIsInstructions.Add(" 8. Click the 'OK' button complete the installation.");
                    return myIIsInstructions;
                }
                else if (SystemInfo.Version == WindowsVersion.Windows8 || SystemInfo.Version == WindowsVersion.Windows81) // Windows 8 + 8.1 same...
                {
                    // Windows 8 and 8.1 are matched together here, just as they share _Win8Iis in
                    // InstallIIS.
                    myIIsInstructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
                    myIIsInstructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    myIIsInstructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    myIIsInstructions.Add(" 4. Click the '+' sign next to the 'Internet Information Services' option to view its children.");
                    myIIsInstructions.Add(" 5. Click the '+' sign next to the 'Web Management Tools' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 6. Click the '+' sign next to the 'World Wide Web Services' option and select ALL child checkboxes (including any children's children).");
                    myIIsInstructions.Add(" 7. Do not check the 'FTP Service' option or any of its children.");
                    myIIsInstructions.Add(" 8. Click the 'OK' button complete the installation.");
                    return myIIsInstructions;
                }
                else
                {
                    // Fallback for any other version: a new list, not the one built above, holding
                    // one entry that embeds the header and two steps separated by
                    // Environment.NewLine.
                    List<string> myInstructions = new List<string>();
                    myInstructions.Add("To install Internet Information Services (IIS), please follow the instructions below:" + Environment.NewLine +
                        " 1. Open the Windows Control Panel." + Environment.NewLine +
                        " 2. Go to Add/Remove Programs.");

                    return myInstructions;
                }

            }
        }


        /// <summary>
        /// Registers ASP.NET with IIS by running aspnet_regiis from a .NET Framework folder under
        /// %SystemRoot%. The method is public, so callers can run it without InstallIIS.
        /// </summary>
        public void InstallASPNET()
        {
            // Empty until one of the branches below sets the Framework path.
            string myCommand = string.Empty;
            // Starts at -1 and is overwritten by the Start result before it is logged.
            int myResult = -1;

            // A 64-bit OS takes paths under Microsoft.Net\Framework64; a 32-bit OS takes paths
            // under Microsoft.Net\Framework.
            if (Is64BitOS == true)
            {
                // The path is built from the SystemRoot environment variable, so it follows the
                // Windows directory of the running system.
                myCommand = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.Net\Framework64\v2.0.50727\aspnet_regiis.exe");
                myCommand = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.Net\Framework64\v4.0.30319\aspnet_regiis.exe");
            }
            else
            {
                // The 32-bit branch builds the same kinds of paths under the Framework folder.
                myCommand = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.Net\Framework\v2.0.50727\aspnet_regiis.exe");
                myCommand = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.Net\Framework\v4.0.30319\aspnet_regiis.exe");
            }

            // A new runner is created here, so this method does not depend on any state left by
            // InstallIIS.
            ExecuteProcess myExecuteProcess = new ExecuteProcess();
            // -iru installs this ASP.NET version without switching existing ASP.NET applications
            // over to it, and -enable turns ASP.NET on in IIS. The int result is only logged; it
            // is not returned or stored.
            myResult = myExecuteProcess.Start(myCommand, "-iru -enable", true, null);

            _log.DebugFormat("ASP NET Install Result is {0}", myResult.ToString());
        }
    }
}
