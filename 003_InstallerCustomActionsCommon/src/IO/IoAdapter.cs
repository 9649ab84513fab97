/*
 * A thin layer over IDirectoryAdapter for finding folders, picking one among several, creating
 * folders and listing local disks, with search results logged through log4net.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Garbenia.EAC.Utilities.IO;

namespace InstallerCustomActions.Common.IO
{
    public class IoAdapter : IIoAdapter
    {
        private readonly IDirectoryAdapter _directoryAdapter;
        private readonly ILog _log;

        public IoAdapter(ILog log, IDirectoryAdapter directoryAdapter)
        {
            _log = log;
            _directoryAdapter = directoryAdapter;
        }

        /// <summary>
        /// Returns the adapter's result unchanged; Count is called only for the log message.
        /// </summary>
        public IEnumerable<string> FindDirectoriesByName(string rootPath, string searchPattern,
                                                         SearchOption searchOption)
        {
            var directories = _directoryAdapter.GetDirectories(rootPath, searchPattern, searchOption);
            _log.InfoFormat("found {0} directories named {1} in {2}", directories.Count(), searchPattern, rootPath);
            return directories;
        }

        /// <summary>
        /// Collects the folder of every matching file, so with SearchOption.AllDirectories a match
        /// in a subfolder yields that subfolder, not the input directory. Distinct drops repeats,
        /// so two matching files in one folder give that folder once. No matches give an empty
        /// sequence.
        /// </summary>
        public IEnumerable<string> FindDirectoriesContainingFile(IEnumerable<string> directories, string searchPattern,
                                                                 SearchOption searchOption)
        {
            var paths = new List<string>();
            foreach (var d in directories)
            {
                var files = _directoryAdapter.GetFiles(d, searchPattern, searchOption);
                if (files.Any())
                    paths.AddRange(files.Select(Path.GetDirectoryName));
            }
            return paths.Distinct();
        }

        /// <summary>
        /// Picks the directory whose fileName was accessed most recently, judged by LastAccessTime
        /// rather than write time. Returns null when directories is empty.
        /// </summary>
        public string GetPathWithNewestFiles(IEnumerable<string> directories, string fileName)
        {
            var file = directories.Select(d => new FileInfo(Path.Combine(d, fileName))).OrderByDescending(
                x => x.LastAccessTime).FirstOrDefault();
            
            if (file == null)
                return null;

            if (file.Directory == null)
                return null;

            return file.Directory.FullName;
        }

        public void CreateFolder(string path)
        {
            _log.InfoFormat("Creating folder {0}", path);
            // Creates the folder only when it is missing, so repeated calls just log.
            if (!_directoryAdapter.Exists(path))
                _directoryAdapter.CreateDirectory(path);
        }

        public IEnumerable<DriveInfo> GetFixedDisks()
        {
            // Keeps fixed drives whose format name is not exactly "FAT".
            return DriveInfo.GetDrives().Where(disk => disk.DriveType == DriveType.Fixed && disk.DriveFormat != "FAT");
        }
    }
}
