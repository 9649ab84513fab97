/*
 * Writes per-application crash-dump settings into the local-machine registry, and removes them
 * again. CrashDumpConfig holds one application's Windows Error Reporting local-dump settings.
 * SilentProcessExitConfig holds settings that go under both Image File Execution Options and
 * SilentProcessExit. Each config class has a constructor that takes every value and one that fills
 * in defaults. CrashDumpConfigurator takes a list of either kind and, through IMachineInfo, writes
 * or deletes one registry subkey per AppName. Each of its four methods wraps its whole loop in one
 * try block, so the first failing item stops the rest of the list and the error is only logged,
 * never rethrown.
 */
using System;
using System.Collections.Generic;
using log4net;
using Garbenia.EAC.Utilities;
using Microsoft.Win32;

namespace InstallerCustomActions.Common.Diagnostic
{
    public class CrashDumpConfig
    {
        private const int DefaultDumpCount = 2;
        private const DumpType DefaultDumpType = DumpType.Full;

        /// <summary>
        /// Values are stored as given, with no range check, so a zero or negative dumpCount is
        /// written to the registry unchanged.
        /// </summary>
        public CrashDumpConfig(string appName, string dumpFolder, int dumpCount, DumpType dumpType)
        {
            AppName = appName;
            DumpFolder = dumpFolder;
            DumpCount = dumpCount;
            Type = dumpType;
        }

        /// <summary>
        /// Keeps two dumps of type Full, which ConvertTypeToInt32 turns into 2.
        /// </summary>
        public CrashDumpConfig(string appName, string dumpFolder)
        {
            AppName = appName;
            DumpFolder = dumpFolder;
            DumpCount = DefaultDumpCount;
            Type = DefaultDumpType;
        }

        /// <summary>
        /// Used verbatim as the subkey name under LocalDumpsRoot by both Configure and Remove.
        /// </summary>
        public string AppName { get; set; }
        public string DumpFolder { get; set; }
        public int DumpCount { get; set; }
        public DumpType Type { get; set; }

        /// <summary>
        /// Convert.ToInt32 on the enum yields its underlying value, which Configure writes as the
        /// DumpType DWORD; for example, Mini gives 1.
        /// </summary>
        public int ConvertTypeToInt32()
        {
            return Convert.ToInt32(Type);
        }


        /// <summary>
        /// Members are the numbers stored in the DumpType registry value; Custom, 0, is also the
        /// value of an unset field of this enum.
        /// </summary>
        public enum DumpType
        {
            Custom = 0,
            Mini = 1,
            Full = 2
        }
    }

    public class SilentProcessExitConfig
    {
        private const int DefaultDumpCount = 2;
        private const ReportingMode DefaultReportingMode = ReportingMode.LocalDump;
        /// <summary>
        /// Two flags combined, so the default type is 1 | 2 = 3, which is what ConvertTypeToInt32
        /// returns for it.
        /// </summary>
        private const SilentMiniDumpType DefaultDumpType = SilentMiniDumpType.MiniDumpWithDataSegs | SilentMiniDumpType.MiniDumpWithFullMemory;
        /// <summary>
        /// Written unchanged as the GlobalFlag DWORD under Image File Execution Options for
        /// AppName.
        /// </summary>
        private const int DefaultGlobalFlags = 512;

        public SilentProcessExitConfig(string appName, string dumpFolder, int dumpCount, SilentMiniDumpType dumpType, ReportingMode reportingMode, int globalFlags)
        {
            AppName = appName;
            DumpFolder = dumpFolder;
            DumpCount = dumpCount;
            Type = dumpType;
            SilentDumpReportingMode = reportingMode;
            GlobalFlag = globalFlags;
        }

        /// <summary>
        /// Unlike the six-argument constructor, this fills in two dumps, LocalDump reporting, dump
        /// type 3 and global flags 512.
        /// </summary>
        public SilentProcessExitConfig(string appName, string dumpFolder)
        {
            AppName = appName;
            DumpFolder = dumpFolder;
            DumpCount = DefaultDumpCount;
            SilentDumpReportingMode = DefaultReportingMode;
            Type = DefaultDumpType;
            GlobalFlag = DefaultGlobalFlags;
        }

        public string AppName { get; set; }
        public string DumpFolder { get; set; }
        public int DumpCount { get; set; }
        public ReportingMode SilentDumpReportingMode { get; set; }
        public SilentMiniDumpType Type { get; set; }
        public int GlobalFlag { get; set; }

        public int ConvertTypeToInt32()
        {
            return Convert.ToInt32(Type);
        }

        /// <summary>
        /// [Flags] lets values be combined with |, and ToString, as used in the debug log, lists
        /// the set members, for example "MiniDumpWithDataSegs, MiniDumpWithFullMemory" for the
        /// default.
        /// </summary>
        [Flags]
        public enum SilentMiniDumpType
        {
            MiniDumpNormal = 0,
            MiniDumpWithDataSegs = 1,
            MiniDumpWithFullMemory = 2,
            MiniDumpWithHandleData = 4,
            MiniDumpFilterMemory = 8,
            MiniDumpScanMemory = 16,
            MiniDumpWithUnloadedModules = 32,
            MiniDumpWithIndirectlyReferencedMemory = 64,
            MiniDumpFilterModulePaths = 128,
            MiniDumpWithProcessThreadData = 256,
            MiniDumpWithPrivateReadWriteMemory = 512,
            MiniDumpWithoutOptionalData = 1024,
            MiniDumpWithFullMemoryInfo = 2048,
            MiniDumpWithThreadInfo = 4096,
            MiniDumpWithCodeSegs = 8192,
            MiniDumpWithoutAuxiliaryState = 16384,
            MiniDumpWithFullAuxiliaryState = 32768,
            MiniDumpWithPrivateWriteCopyMemory = 65536,
            MiniDumpIgnoreInaccessibleMemory = 131072,
            MiniDumpWithTokenInformation = 262144,
            MiniDumpWithModuleHeaders = 524288,
            MiniDumpFilterTriage = 1048576,
            /// <summary>
            /// Equals 2^21 - 1, with every bit from 1 through 1048576 set, so it covers all the
            /// flags above.
            /// </summary>
            MiniDumpValidTypeFlags = 2097151
        }

        /// <summary>
        /// The chosen member is handed to the ReportingMode registry value; LocalDump, value 2, is
        /// the default.
        /// </summary>
        public enum ReportingMode
        {
            LaunchMonitorProcess = 1,
            LocalDump = 2,
            Notification = 4
        }
    }

    public class CrashDumpConfigurator
    {
        /// <summary>
        /// All three roots are relative to HKEY_LOCAL_MACHINE, and each configured application gets
        /// a subkey named after its AppName under them.
        /// </summary>
        public static string LocalDumpsRoot = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps";
        public static string ImageFileExecutionOptionsRoot =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options";
        public static string SilentProcessExitRoot =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SilentProcessExit";

        private readonly IMachineInfo _machineInfo;
        private readonly ILog _log;

        public CrashDumpConfigurator(ILog log, IMachineInfo machineInfo)
        {
            _log = log;
            _machineInfo = machineInfo;
        }

        /// <summary>
        /// For each config, this builds LocalDumpsRoot\AppName, for example ...\LocalDumps\app.exe.
        /// It writes DumpFolder as an expandable string, so environment-variable references in it
        /// can be expanded by the reader, then writes DumpCount and DumpType as DWORDs. An empty
        /// list writes nothing.
        /// </summary>
        public void Configure(IList<CrashDumpConfig> crashDumpConfigs)
        {
            try
            {
                foreach (var cdc in crashDumpConfigs)
                {
                    _log.DebugFormat("Configuring crash dump for {0} to keep {1} {2} dumps in folder {3}.", cdc.AppName, cdc.DumpCount, cdc.Type, cdc.DumpFolder);
                    var appConfigRegPath = string.Format(@"{0}\{1}", LocalDumpsRoot, cdc.AppName);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "DumpFolder", cdc.DumpFolder,
                                                         RegistryValueKind.ExpandString);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "DumpCount", cdc.DumpCount,
                                                         RegistryValueKind.DWord);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "DumpType", cdc.ConvertTypeToInt32(),
                                                         RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Asks IMachineInfo to delete the AppName subkey under LocalDumpsRoot, the same key
        /// Configure writes, instead of removing its three values one by one.
        /// </summary>
        public void Remove(IList<CrashDumpConfig> crashDumpConfigs)
        {
            try
            {
                foreach (var cdc in crashDumpConfigs)
                {
                    _log.DebugFormat("Removing crash dump for {0}.", cdc.AppName);
                    _machineInfo.DeleteRegSubKey(LocalDumpsRoot, cdc.AppName, RegistryHive.LocalMachine);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Writes two keys per application: first GlobalFlag under Image File Execution
        /// Options\AppName, then DumpType, LocalDumpFolder, MaxNumberOfDumpFiles and ReportingMode
        /// under SilentProcessExit\AppName. LocalDumpFolder is a plain string here, unlike the
        /// expandable DumpFolder in the LocalDumps setup. If the first write throws, no
        /// SilentProcessExit value is written.
        /// </summary>
        public void Configure(IList<SilentProcessExitConfig> crashDumpConfigs)
        {
            try
            {
                foreach (var cdc in crashDumpConfigs)
                {
                    _log.DebugFormat("Configuring SilentProcessExitConfig dump for {0} to keep {1} {2} dumps in folder {3}.", cdc.AppName, cdc.DumpCount, cdc.Type, cdc.DumpFolder);
                   
                    var appConfigRegPath = string.Format(@"{0}\{1}", ImageFileExecutionOptionsRoot, cdc.AppName);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "GlobalFlag", cdc.GlobalFlag,
                                                         RegistryValueKind.DWord);

                    // The variable is reused; from here on it points at the SilentProcessExit
                    // subkey.
                    appConfigRegPath = string.Format(@"{0}\{1}", SilentProcessExitRoot, cdc.AppName);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "DumpType", cdc.ConvertTypeToInt32(),
                                                         RegistryValueKind.DWord);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "LocalDumpFolder", cdc.DumpFolder,
                                                         RegistryValueKind.String);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "MaxNumberOfDumpFiles", cdc.DumpCount,
                                                         RegistryValueKind.DWord);
                    _machineInfo.SetLocalMachineRegValue(appConfigRegPath, "ReportingMode", cdc.SilentDumpReportingMode,
                                                         RegistryValueKind.DWord);



                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Deletes the AppName subkey under both roots, in the same order Configure wrote them.
        /// </summary>
        public void Remove(IList<SilentProcessExitConfig> crashDumpConfigs)
        {
            try
            {
                foreach (var cdc in crashDumpConfigs)
                {
                    _log.DebugFormat("Removing crash dump for {0}.", cdc.AppName);
                    _machineInfo.DeleteRegSubKey(ImageFileExecutionOptionsRoot, cdc.AppName, RegistryHive.LocalMachine);
                    _machineInfo.DeleteRegSubKey(SilentProcessExitRoot, cdc.AppName, RegistryHive.LocalMachine);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }
    }
}
