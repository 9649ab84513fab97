/*
 * Creates and deletes Windows .lnk shortcuts described by IShortcutProperties.
 * IWindowsShortcutService handles the link itself, and the directory and file adapters handle its
 * folder. Both methods build the link path the same way: ShortcutFolder, then ShortcutName plus
 * ".lnk". Deleting a shortcut can also remove its folder, but only when that folder is not special
 * and holds no files or subfolders afterwards.
 */
using System.IO;
using System.Linq;
using log4net;
using Garbenia.EAC.Utilities;
using Garbenia.EAC.Utilities.IO;

namespace InstallerCustomActions.Common.Shortcuts
{
    public class ShortcutManager : IShortcutManager
    {
        private readonly ILog _log;
        private readonly IWindowsShortcutService _shortcutService;
        private readonly IDirectoryAdapter _directoryAdapter;
        private readonly IFileAdapter _fileAdapter;

        public ShortcutManager(ILog log, IWindowsShortcutService windowsShortcutService, IDirectoryAdapter directoryAdapter, IFileAdapter fileAdapter)
        {
            _log = log;
            _shortcutService = windowsShortcutService;
            _directoryAdapter = directoryAdapter;
            _fileAdapter = fileAdapter;
        }

        /// <summary>
        /// Creates ShortcutFolder if it is missing, then the link, then sets the link's icon; the
        /// icon call targets the file just created, so it stays last. For folder C:\X and name Y,
        /// the link is C:\X\Y.lnk.
        /// </summary>
        public void CreateShortcut(IShortcutProperties shortcutProperties)
        {
            _log.DebugFormat("Creating shortcut for {0}", shortcutProperties);

            if (!_directoryAdapter.Exists(shortcutProperties.ShortcutFolder))
                _directoryAdapter.CreateDirectory(shortcutProperties.ShortcutFolder);

            var pathToLnk = Path.Combine(shortcutProperties.ShortcutFolder, shortcutProperties.ShortcutName + ".lnk");

            _log.DebugFormat("Creating shortcut for {0} at {1}", shortcutProperties.TargetExePath, pathToLnk);

            _shortcutService.CreateShortcut(shortcutProperties.TargetExePath, pathToLnk, shortcutProperties.Args,
                                            shortcutProperties.WorkingDirectory);

            _log.DebugFormat("Setting icon to {0}", shortcutProperties.IconFilePath);
            _shortcutService.SetShortcutIcon(pathToLnk, shortcutProperties.IconFilePath, shortcutProperties.IconIndex);
        }

        /// <summary>
        /// When the link is missing, only a log line is written and the folder is left alone.
        /// Cleanup inspects and deletes the folder behind directoryInfoAdapter, so callers must
        /// pass one for ShortcutFolder.
        /// </summary>
        public void DeleteShortcut(IShortcutProperties shortcutProperties, IDirectoryInfoAdapter directoryInfoAdapter)
        {
            var pathToLnk = Path.Combine(shortcutProperties.ShortcutFolder,
                                         shortcutProperties.ShortcutName + ".lnk");

            if (_fileAdapter.Exists(pathToLnk))
            {
                _log.DebugFormat("Removing shortcut {0}", pathToLnk);
                _fileAdapter.Delete(pathToLnk);
                CleanupShortcutDirectory(pathToLnk, directoryInfoAdapter);
            }
            else
                _log.DebugFormat("{0} not found.  no action taken.", pathToLnk);
        }

        private void CleanupShortcutDirectory(string pathToLnk, IDirectoryInfoAdapter directoryInfoAdapter)
        {
            // strDir serves only the log line and the null check; the checks below work on
            // directoryInfoAdapter.
            var strDir = Path.GetDirectoryName(pathToLnk);
            _log.DebugFormat("path for shortcut dir is: {0}", strDir);

            if (strDir != null)
            {
                    // Folders the adapter reports as special are never deleted, even when empty.
                    if (_directoryAdapter.IsSpecialFolder(directoryInfoAdapter))
                    {
                        _log.DebugFormat("{0} is a special folder, skipping delete.", directoryInfoAdapter.FullName);
                        return;
                    }


                    var enumeratedFiles = directoryInfoAdapter.EnumerateFiles();
                    // Reuses the result when it is already an array, otherwise materializes it
                    // once, so the count and the emptiness check do not enumerate it twice.
                    var files = enumeratedFiles as System.IO.FileInfo[] ?? enumeratedFiles.ToArray();
                    _log.DebugFormat("the directory contains {0} files", files.Count());
                    // A folder that still holds subfolders is not empty either.
                    var folderIsEmpty = !files.Any() && _directoryAdapter.GetDirectories(directoryInfoAdapter.FullName, "*", SearchOption.TopDirectoryOnly).Length == 0;

                    if (!folderIsEmpty)
                    {
                        _log.DebugFormat("{0} is not empty.  skipping delete.", directoryInfoAdapter.FullName);
                        return;
                    }
                    else
                    {
                        _log.DebugFormat("deleting folder {0}.", directoryInfoAdapter.FullName);
                        // Reached only when no files and no subfolders remain at the folder's top
                        // level.
                        directoryInfoAdapter.Delete();
                    }
            }
        }
    }
}
