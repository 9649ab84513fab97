/*
 * Each test drives one of the installer helper classes through its public methods, on a
 * SessionWrapper over a fresh session. Adapters, IMachineInfo and ILog are handed in as Recorder
 * proxies. A test then checks either the "Name(args)" strings those proxies recorded, or the real
 * files, folders and registry keys the code touched. Process-wide environment variables changed
 * for a test are put back in finally blocks. External commands come from stubs/bin, which append
 * their command lines to a log that StubLog.Clear empties before the action runs. A BoxCloser
 * closes any message box and keeps its caption for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Garbenia.EAC.Utilities;
using Garbenia.EAC.Utilities.IO;
using Garbenia.EAC.Utilities.Security;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.Database;
using InstallerCustomActions.Common.Diagnostic;
using InstallerCustomActions.Common.IO;
using InstallerCustomActions.Common.Security;
using InstallerCustomActions.Common.Shortcuts;
using InstallerCustomActions.Common.Win32_Interop;
using InstallerCustomActions.Common.WindowsFeatures.IIS;
using log4net;
using Microsoft.Win32;
using Xunit;

namespace InstallerCustomActions.Tests.Windows
{
    /// <summary>
    /// The library calls of 003 (and 001's IISWrapper) through their own public classes; adapters
    /// and IMachineInfo handed in are Recorders.
    /// </summary>
    public class CommonLibraryTests
    {
        /// <summary>
        /// Each call wraps a new session, so no test sees another's session properties.
        /// </summary>
        private static SessionWrapper NewWrapper()
        {
            return new SessionWrapper(TestEnvironment.NewSession());
        }

        [Fact]
        public void AppConfig_sets_and_gets_an_applicationSettings_value_and_reads_appSettings()
        {
            // The same assembly-qualified suffix completes both the section group's type name and
            // the section's type name in the config written below.
            const string type = ", System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            // A folder name holding braces is logged as it is.
            var path = Path.Combine(TestEnvironment.NewFolder(), "Connect {x64}", "Connect.exe.config");
            // File.WriteAllText does not create folders, so the braced folder must exist first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The config starts with KioskModeEnabled=False in the App.Settings section and one
            // appSettings key, ThemeAssembly.
            File.WriteAllText(path, "<configuration><configSections><sectionGroup name=\"applicationSettings\" type=\"System.Configuration.ApplicationSettingsGroup" + type + "\">"
                + "<section name=\"App.Settings\" type=\"System.Configuration.ClientSettingsSection" + type + "\" /></sectionGroup></configSections>"
                + "<appSettings><add key=\"ThemeAssembly\" value=\"Theme.dll\" /></appSettings>"
                + "<applicationSettings><App.Settings><setting name=\"KioskModeEnabled\" serializeAs=\"String\"><value>False</value></setting></App.Settings></applicationSettings></configuration>");
            var session = NewWrapper();

            // The argument order differs between the two calls: Set takes the setting name before
            // the group and section, with the value last, while Get takes group, section, then
            // name.
            AppConfig.SetAppConfigSetting(session, path, "KioskModeEnabled", "applicationSettings", "App.Settings", "True");

            Assert.Equal("True", AppConfig.GetAppConfigSetting(session, path, "applicationSettings", "App.Settings", "KioskModeEnabled"));
            // An unknown section gives "", not null or an exception. So does a setting missing
            // from a known section, on the next line.
            Assert.Equal("", AppConfig.GetAppConfigSetting(session, path, "applicationSettings", "Other.Settings", "KioskModeEnabled"));
            Assert.Equal("", AppConfig.GetAppConfigSetting(session, path, "applicationSettings", "App.Settings", "Theme"));
            // Setting a name that is not there yet adds it, as the read-back on the next line
            // shows.
            AppConfig.SetAppConfigSetting(session, path, "Theme", "applicationSettings", "App.Settings", "Dark");
            Assert.Equal("Dark", AppConfig.GetAppConfigSetting(session, path, "applicationSettings", "App.Settings", "Theme"));
            // The two-argument form reads the appSettings section instead of applicationSettings.
            Assert.Equal("Theme.dll", AppConfig.GetAppConfigSetting(session, path, "ThemeAssembly"));
            Assert.Equal("", AppConfig.GetAppConfigSetting(session, path, "Missing"));
        }

        [Fact]
        public void InstalledFile_backs_a_file_up_into_the_given_folder_and_restores_it()
        {
            // The source sits in its own Bin folder, so the backup folder and the source folder
            // never coincide.
            var source = Path.Combine(TestEnvironment.NewFolder(), "Bin", "app.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            File.WriteAllText(source, "installed");
            var backupFolder = TestEnvironment.NewFolder();
            // The constructor takes source and backup folder as one string joined by ", ". The
            // backup keeps the file's name, as the first assertion reads it from
            // backupFolder/app.dll.
            var file = new InstalledFile(source + ", " + backupFolder, NewWrapper());

            file.CopyFromSourceToDest();
            // Deleting the original between the two copies proves that the restore really
            // recreates it from the backup.
            File.Delete(source);
            file.CopyFromDestToSource();

            Assert.Equal("installed", File.ReadAllText(Path.Combine(backupFolder, "app.dll")));
            Assert.Equal("installed", File.ReadAllText(source));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SetDelayedAutoStartForService_sets_DelayedAutoStart_only_on_an_installed_service(bool installed)
        {
            // A GUID in the key name keeps runs and rows from touching the same service key.
            var key = @"System\CurrentControlSet\Services\ica-test-" + Guid.NewGuid().ToString("N");
            if (installed)
                Registry.LocalMachine.CreateSubKey(key).Close();

            // Only the last path segment, the service name, is passed. The action must find the
            // key under Services by itself.
            SetServiceStartUpType.SetDelayedAutoStartForService(NewWrapper(), key.Substring(key.LastIndexOf('\\') + 1));

            using (var service = Registry.LocalMachine.OpenSubKey(key))
            {
                // In the not-installed row the key must still be missing afterwards, so the action
                // must not create it.
                Assert.Equal(installed, service != null);
                // The value is a DWORD 1, read back as a boxed int. The object cast gives both
                // branches of the conditional one type.
                Assert.Equal(installed ? (object)1 : null, service?.GetValue("DelayedAutoStart"));
            }
        }

        [Fact]
        public void CrashDumpConfigurator_writes_and_removes_the_LocalDumps_and_SilentProcessExit_values()
        {
            // With no Answers, every IMachineInfo call returns its type's default value, so the
            // configurator's registry work is only recorded.
            var machine = new Recorder<IMachineInfo>();
            var configurator = new CrashDumpConfigurator(NewWrapper(), machine.Object);
            var localDumps = new List<CrashDumpConfig> { new CrashDumpConfig("app.exe", @"%LOCALAPPDATA%\Dumps") };
            var silentExit = new List<SilentProcessExitConfig> { new SilentProcessExitConfig("app.exe", @"C:\Dumps") };

            // Configure and Remove run for each list type in turn. The expected calls below follow
            // exactly this order.
            configurator.Configure(localDumps);
            configurator.Configure(silentExit);
            configurator.Remove(localDumps);
            configurator.Remove(silentExit);

            const string wer = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps";
            const string ifeo = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options";
            const string spe = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SilentProcessExit";
            // LocalDumps writes three values under the Windows Error Reporting key.
            // SilentProcessExit writes one value under Image File Execution Options and four under
            // SilentProcessExit. Each Remove deletes the per-executable subkey under every root it
            // wrote to. Numbers and kinds are checked as written, in the Recorder's "Name(arg,
            // ...)" form.
            Assert.Equal(new[]
            {
                @"SetLocalMachineRegValue(" + wer + @"\app.exe, DumpFolder, %LOCALAPPDATA%\Dumps, ExpandString)",
                @"SetLocalMachineRegValue(" + wer + @"\app.exe, DumpCount, 2, DWord)",
                @"SetLocalMachineRegValue(" + wer + @"\app.exe, DumpType, 2, DWord)",
                @"SetLocalMachineRegValue(" + ifeo + @"\app.exe, GlobalFlag, 512, DWord)",
                @"SetLocalMachineRegValue(" + spe + @"\app.exe, DumpType, 3, DWord)",
                @"SetLocalMachineRegValue(" + spe + @"\app.exe, LocalDumpFolder, C:\Dumps, String)",
                @"SetLocalMachineRegValue(" + spe + @"\app.exe, MaxNumberOfDumpFiles, 2, DWord)",
                @"SetLocalMachineRegValue(" + spe + @"\app.exe, ReportingMode, LocalDump, DWord)",
                "DeleteRegSubKey(" + wer + ", app.exe, LocalMachine)",
                "DeleteRegSubKey(" + ifeo + ", app.exe, LocalMachine)",
                "DeleteRegSubKey(" + spe + ", app.exe, LocalMachine)",
            }, machine.Calls);
        }

        [Fact]
        public void ShortcutManager_creates_the_folder_then_the_link_and_its_icon()
        {
            var shortcuts = new Recorder<IWindowsShortcutService>();
            var directories = new Recorder<IDirectoryAdapter>();
            // The file adapter is only there to satisfy the constructor. Its calls are not
            // checked.
            var manager = new ShortcutManager(NewWrapper(), shortcuts.Object, directories.Object, new Recorder<IFileAdapter>().Object);

            // Folder and name combine into /menu/App/App.lnk, as the expected calls show.
            manager.CreateShortcut(new ShortcutProperties { ShortcutFolder = "/menu/App", ShortcutName = "App", TargetExePath = "/app/App.exe", Args = "/kiosk", WorkingDirectory = "/app", IconFilePath = "/app/App.ico", IconIndex = 1 });

            // The unanswered Exists returns false (default bool), which is why CreateDirectory
            // must follow.
            Assert.Equal(new[] { "Exists(/menu/App)", "CreateDirectory(/menu/App)" }, directories.Calls);
            // The link must exist before its icon is set, so the two calls come in this order.
            Assert.Equal(new[] { "CreateShortcut(/app/App.exe, /menu/App/App.lnk, /kiosk, /app)", "SetShortcutIcon(/menu/App/App.lnk, /app/App.ico, 1)" }, shortcuts.Calls);
        }

        /// <summary>
        /// Rows cover: link present with an empty, ordinary folder (folder deleted); a file left
        /// behind; a special folder; and no link at all, where neither the link nor the folder is
        /// deleted.
        /// </summary>
        [Theory]
        [InlineData(true, false, 0, true)]
        [InlineData(true, false, 1, false)]
        [InlineData(true, true, 0, false)]
        [InlineData(false, false, 0, false)]
        public void ShortcutManager_deletes_the_link_and_then_its_folder_only_when_empty_and_not_special(bool linkExists, bool special, int filesLeft, bool folderDeleted)
        {
            var files = new Recorder<IFileAdapter>();
            files.Answers["Exists"] = args => linkExists;
            var directories = new Recorder<IDirectoryAdapter>();
            // IsSpecialFolder decides per row whether the folder counts as special and so must be
            // kept.
            directories.Answers["IsSpecialFolder"] = args => special;
            // No subfolders, so only the files returned by EnumerateFiles decide whether the
            // folder is empty.
            directories.Answers["GetDirectories"] = args => new string[0];
            var folder = new Recorder<IDirectoryInfoAdapter>();
            // filesLeft copies of one FileInfo stand for files still in the folder. A FileInfo is
            // built without touching the disk.
            folder.Answers["EnumerateFiles"] = args => Enumerable.Repeat(new FileInfo("/menu/App/Other.lnk"), filesLeft);
            var manager = new ShortcutManager(NewWrapper(), new Recorder<IWindowsShortcutService>().Object, directories.Object, files.Object);

            // The folder adapter is passed to the call, not the constructor, and its Delete() is
            // what the last assertion looks for.
            manager.DeleteShortcut(new ShortcutProperties { ShortcutFolder = "/menu/App", ShortcutName = "App" }, folder.Object);

            Assert.Equal(linkExists, files.Calls.Contains("Delete(/menu/App/App.lnk)"));
            Assert.Equal(folderDeleted, folder.Calls.Contains("Delete()"));
        }

        [Fact]
        public void FileSystemSecurityService_adds_a_missing_rule_once_and_writes_the_folders_security_back()
        {
            var folder = new Recorder<IDirectoryInfoAdapter>();
            // A real in-memory DirectorySecurity is returned on every GetAccessControl call. That
            // way the rule added by the first ApplyRules is visible to the second.
            var security = new DirectorySecurityAdapter(new DirectorySecurity());
            folder.Answers["GetAccessControl"] = args => security;
            folder.Answers["get_FullName"] = args => "/data/App";
            var directories = new Recorder<IDirectoryAdapter>();
            var rule = new FileSystemAccessRule(new NTAccount("Everyone"), FileSystemSecurityService.WriteFileSystemRights, AccessControlType.Allow);
            var service = new FileSystemSecurityService(folder.Object, directories.Object, new List<FileSystemAccessRule> { rule });

            Assert.False(service.IsRuleApplied(rule));
            // ApplyRules runs twice. The rule must still be there only once (Single), yet
            // SetAccessControl is expected on both calls: the security is written back each time.
            service.ApplyRules();
            service.ApplyRules();

            Assert.True(service.IsRuleApplied(rule));
            Assert.Single(service.GetAccessRules(true, true));
            Assert.Equal(2, directories.Calls.Count(c => c.StartsWith("SetAccessControl(/data/App, ")));
        }

        [Fact]
        public void IoAdapter_finds_the_folder_with_the_newest_copy_of_a_file_and_creates_folders()
        {
            var root = TestEnvironment.NewFolder();
            // The layout is v1/Bin and v2/Bin holding app.exe, with v3/Bin empty. Only v1's copy
            // gets its last access time moved one day back.
            var older = Directory.CreateDirectory(Path.Combine(root, "v1", "Bin")).FullName;
            var newer = Directory.CreateDirectory(Path.Combine(root, "v2", "Bin")).FullName;
            Directory.CreateDirectory(Path.Combine(root, "v3", "Bin"));
            File.WriteAllText(Path.Combine(older, "app.exe"), "");
            File.WriteAllText(Path.Combine(newer, "app.exe"), "");
            File.SetLastAccessTime(Path.Combine(older, "app.exe"), DateTime.Now.AddDays(-1));
            var directories = new Recorder<IDirectoryAdapter>();
            // The directory Recorder forwards these calls to System.IO, so the search runs on the
            // real test folder.
            directories.Answers["GetDirectories"] = args => Directory.GetDirectories((string)args[0], (string)args[1], (SearchOption)args[2]);
            directories.Answers["GetFiles"] = args => Directory.GetFiles((string)args[0], (string)args[1], (SearchOption)args[2]);
            directories.Answers["Exists"] = args => Directory.Exists((string)args[0]);
            // CreateDirectory really creates the folder. The null answer is the adapter's return
            // value.
            directories.Answers["CreateDirectory"] = args =>
            {
                Directory.CreateDirectory((string)args[0]);
                return null;
            };
            var io = new IoAdapter(NewWrapper(), directories.Object);

            var bins = io.FindDirectoriesByName(root, "Bin", SearchOption.AllDirectories);
            var withApp = io.FindDirectoriesContainingFile(bins, "app.exe", SearchOption.AllDirectories);
            io.CreateFolder(Path.Combine(root, "Logs"));

            // All three Bin folders count, including the empty v3.
            Assert.Equal(3, bins.Count());
            // The results are sorted because search order is not fixed. v3 is left out because it
            // has no app.exe.
            Assert.Equal(new[] { older, newer }, withApp.OrderBy(d => d));
            Assert.Equal(newer, io.GetPathWithNewestFiles(withApp, "app.exe"));
            Assert.True(Directory.Exists(Path.Combine(root, "Logs")));
            // Only checks that every listed disk is fixed. An empty list would pass as well.
            Assert.All(io.GetFixedDisks(), d => Assert.Equal(DriveType.Fixed, d.DriveType));
        }

        /// <summary>user32 is Windows' own: under Mono the call ends in a load error after the log line.</summary>
        [Fact]
        public void WindowInteropService_logs_ShowWindow_then_stops_at_user32()
        {
            var log = new Recorder<ILog>();
            IWindow window = new WindowInteropService(log.Object);

            // IsAssignableFrom also accepts types derived from TypeLoadException, such as
            // DllNotFoundException.
            Assert.IsAssignableFrom<TypeLoadException>(Record.Exception(() => window.ShowWindow(new IntPtr(42), WindowInteropService.SW_SHOW)));

            // Both log calls happen before the native call fails. SW_SHOW is logged as 1, next to
            // the handle 42.
            Assert.Equal(new[] { "Info(+ShowWindow)", "DebugFormat(Showing window {0} using command {1}, 42, 1)" }, log.Calls);
        }

        /// <summary>
        /// SQL Browser is installed but not running, and Mono has no ServiceController.GetServices:
        /// that error is logged and the lookup goes on to the registry.
        /// </summary>
        [Fact]
        public void SqlHelper_on_the_local_machine_finds_the_instances_in_the_registry_after_Monos_GetServices_fails()
        {
            // The machine's own value is saved and put back in finally, because the variable is
            // process-wide.
            var computerName = Environment.GetEnvironmentVariable("COMPUTERNAME");
            Environment.SetEnvironmentVariable("COMPUTERNAME", "ICAHOST");
            var machine = new Recorder<IMachineInfo>();
            // The answer goes by argument count. The three-argument registry read gets the
            // instance name list, and every other read gets the version string, so both instances
            // report 15.0.2000.5.
            machine.Answers["GetLocalMachineRegValue"] = args => args.Length == 3 ? new[] { "PHYSICALSECURITY", "SQLEXPRESS" } : (object)"15.0.2000.5";
            var processes = new Recorder<IProcessAdapter>();
            try
            {
                IList<ISqlInstance> instances = null;
                // Output.Of captures console output while GetSqlInstances runs. The logged
                // GetServices failure is found in that text.
                var output = Output.Of(() => instances = new SqlHelper(NewWrapper(), machine.Object, processes.Object, "(local)").GetSqlInstances());

                Assert.Equal(new[] { "PHYSICALSECURITY 15.0.2000.5", "SQLEXPRESS 15.0.2000.5" }, instances.Select(i => i.InstanceName + " " + i.Version));
                Assert.Contains("unable to get list of SQL instances", output);
                // The SQLBrowser start mode is the first IMachineInfo query. Its process is looked
                // up exactly once.
                Assert.Equal("GetServiceStartMode(SQLBrowser)", machine.Calls[0]);
                Assert.Equal(new[] { "GetProcessesByName(SQLBrowser)" }, processes.Calls);
            }
            finally
            {
                Environment.SetEnvironmentVariable("COMPUTERNAME", computerName);
            }
        }

        [Fact]
        public void IISWrapper_enables_each_IIS_feature_with_dism_registers_ASPNET_and_shows_its_instructions()
        {
            var systemRoot = TestEnvironment.NewFolder();
            // aspnet_regiis sits under Framework64 or Framework to match the OS bitness, below a
            // fresh SystemRoot.
            var regiis = Path.Combine(systemRoot, "Microsoft.Net", Environment.Is64BitOperatingSystem ? "Framework64" : "Framework", "v4.0.30319", "aspnet_regiis.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(regiis));
            File.Copy(Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "bin", "aspnet_regiis"), regiis);
            var oldRoot = Environment.GetEnvironmentVariable("SystemRoot");
            Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
            // The two wrappers are built over separate sessions.
            var iis = new IISWrapper(NewWrapper(), NewWrapper());
            // The log is cleared after construction, so only InstallIIS's commands are counted.
            StubLog.Clear();
            try
            {
                iis.InstallIIS();
            }
            finally
            {
                // SystemRoot is put back even if InstallIIS throws.
                Environment.SetEnvironmentVariable("SystemRoot", oldRoot);
            }
            // LaunchInstallIISInstructions shows a box. BoxCloser closes it so the call returns,
            // and keeps its caption.
            using (var boxes = new BoxCloser())
            {
                iis.LaunchInstallIISInstructions();
                Assert.Equal(new[] { "WARNING! Internet Information Services (IIS) is required to continue.." }, boxes.Captions);
            }

            var lines = StubLog.Lines();
            // 50 dism commands, one per feature, plus the final aspnet_regiis make 51 lines. The
            // first feature is TelnetClient and the 50th is IIS-WebServer.
            Assert.Equal(51, lines.Length);
            Assert.All(lines.Take(50), l => Assert.StartsWith("dism /online /norestart /logpath:", l));
            Assert.EndsWith("/enable-feature /featurename:TelnetClient /all", lines[0]);
            Assert.EndsWith("/enable-feature /featurename:IIS-WebServer /all", lines[49]);
            Assert.Equal("aspnet_regiis -iru -enable", lines[50]);
        }
    }
}
