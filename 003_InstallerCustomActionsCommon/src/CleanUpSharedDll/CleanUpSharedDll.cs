/*
 * Removes SharedDLLs registry entries, and the files themselves, for files found under a
 * comma-separated list of directories. CleanUpSharedDLLs collects every file under those
 * directories and every value name of the HKLM SharedDLLs key. It keeps the paths present in both
 * and hands them to CleanUpSharedDLLsFromRegistry, which deletes each value and then each file.
 * Both public entry points log exceptions at debug level instead of throwing, so a failure can
 * leave cleanup partly done without stopping the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using log4net;

namespace InstallerCustomActions.Common.CleanUpSharedDll
{
    public static class CleanUpSharedDll
    {
        /// <summary>
        /// Only value names matter here; a value is read just to test that it exists.
        /// </summary>
        public const string sharedKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs";
        /* Forced Shared DLL Cleanup... after uninstall actions are complete
         * Removes each entry of the given list from the SharedDLLs Registry key
         * and deletes the file if it still exists.
         */
        public static void CleanUpSharedDLLsFromRegistry(ISession session, ILog log, List<string> CleanupList)
        {
            try
            {
                // The key is opened writable because DeleteValue needs it. One try covers the
                // whole loop, so the first failure skips every remaining entry.
                using (RegistryKey SharedRegKey = Registry.LocalMachine.OpenSubKey(sharedKeyPath, true))
                {
                    foreach (string CurrentShareDll in CleanupList)
                    {
                        // Both steps are guarded, so a name already removed or listed twice is
                        // skipped instead of throwing.
                        if (SharedRegKey.GetValue(CurrentShareDll) != null)
                            SharedRegKey.DeleteValue(CurrentShareDll);

                        if (File.Exists(CurrentShareDll))
                            File.Delete(CurrentShareDll);

                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("Exception thrown by CleanUpSharedDLLsFromRegistry: {0}", ex);
            }

        }
        /// <summary>
        /// For example, "C:\A,C:\B" collects all files under both folders and cleans those whose
        /// exact path is a SharedDLLs value name.
        /// </summary>
        public static void CleanUpSharedDLLs(ISession session, ILog log, string Directories)
        {
            try
            {
                
                // If listing files or reading the key fails, the failure is logged here and no
                // entry is removed.
                List<string> AllFilesList = GetAllFilesList(session, Directories);
                List<string> SharedDllsList = GetSharedDLLsList(session);
                List<string> CleanUpSharedDLLsRegistryList = GetCleanUpSharedDLLsRegistryList(session, SharedDllsList, AllFilesList);
                CleanUpSharedDLLsFromRegistry(session,log, CleanUpSharedDLLsRegistryList);

            }
            catch (Exception ex)
            {
                log.Debug("Exception thrown by CleanUpSharedDLLs method.: {0}", ex);
            }
        }
        /// <summary>
        /// Matches keep AllFilesList order, and a null list gives an empty result. Contains
        /// compares exactly and case-sensitively, so "C:\A\x.dll" does not match "c:\a\x.dll".
        /// </summary>
        public static List<string> GetCleanUpSharedDLLsRegistryList(ISession session, List<string> SharedDllsList, List<string> AllFilesList)
        {
            var CleanUpSharedDLLsRegistryList = new List<string>();

            if (SharedDllsList != null && AllFilesList != null)
            {
                foreach (string FileName in AllFilesList)
                {
                    if (SharedDllsList.Contains(FileName))
                        CleanUpSharedDLLsRegistryList.Add(FileName);

                }
            }
            return CleanUpSharedDLLsRegistryList;
        }
        /// <summary>
        /// A value name is added once for each existing listed directory it starts with.
        /// </summary>
        public static List<string> GetSharedDLLsList(ISession session, string folders)
        {
            RegistryKey SharedRegKey = Registry.LocalMachine.OpenSubKey(sharedKeyPath);
            string[] directories = folders.Split(',');
            var SharedDLLsList = new List<string>();
            foreach (string s in SharedRegKey.GetValueNames())
            {
                    foreach (string dir in directories)
                    {
                        if (Directory.Exists(dir) && s.StartsWith(dir))
                        {
                            SharedDLLsList.Add(s);
                        }
                    }
            }

            return SharedDLLsList;
        }
        public static List<string> GetSharedDLLsList(ISession session)
        {
            var SharedDLLsList = new List<string>();
            using (RegistryKey SharedRegKey = Registry.LocalMachine.OpenSubKey(sharedKeyPath))
            {
                foreach (string s in SharedRegKey.GetValueNames())
                {
                    SharedDLLsList.Add(s);
                }
            }

            return SharedDLLsList;
        }
        public static List<string> GetAllFilesList(ISession session, string folders)
        {
            var FileList = new List<string>();
            string[] directories = folders.Split(',');

            foreach (string directory in directories)
            {
                // Missing directories are skipped; existing ones are searched through every
                // subdirectory.
                if (Directory.Exists(directory))
                {
                    string[] files = Directory.GetFiles(directory, ".", System.IO.SearchOption.AllDirectories);
                    FileList.AddRange(files);
                }
            }
            return FileList;
        }
    }
}
