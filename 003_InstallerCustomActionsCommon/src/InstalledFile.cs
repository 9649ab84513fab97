/*
 * Pairs a source path with a destination path parsed from one string, and copies the file in
 * either direction, logging each outcome. The log text calls source-to-destination a backup and
 * the reverse a restore. The constructor fixes both paths; an empty input leaves both empty, so
 * later copies are skipped.
 */
using System;
using System.IO;

namespace InstallerCustomActions.Common
{
    public class InstalledFile
    {
        private readonly ISession _session;
        public InstalledFile(string rawFileString, ISession session)
        {
            _session = session;

            if (rawFileString == string.Empty)
            {
                _session.Log("raw file string is empty");
                SourceFullPath = string.Empty;
                DestFullPath = string.Empty;
                return;
            }

            // Only the first two comma fields are used. With a second field, the file keeps its
            // name under that folder: "C:\App\Bin\a.config, D:\Bak" gives D:\Bak\a.config, with
            // the folder trimmed but the source left as is. A null string throws here.
            string[] fileArray = rawFileString.Split(',');

            if (fileArray.Length > 1)
            {
                SourceFullPath = fileArray[0];
                DestFullPath = string.Format("{0}\\{1}", fileArray[1].Trim(), Path.GetFileName(fileArray[0]));
            }
            else
            {
                SourceFullPath = fileArray[0];
                // With no folder given, the destination is the temp path plus the source's last
                // directory name: C:\App\Bin\a.config goes to Bin\a.config under the temp folder.
                // GetTempPath already ends in a backslash, so the format adds none before the
                // directory name.
                var assemblyLocation = Path.GetDirectoryName(SourceFullPath);
                var assemblyDirectoryName = string.Empty;
                if (assemblyLocation != null)
                {
                    assemblyDirectoryName = assemblyLocation.Substring(assemblyLocation.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                }
                DestFullPath = string.Format("{0}{1}\\{2}", Path.GetTempPath(), assemblyDirectoryName, Path.GetFileName(SourceFullPath));
            }

            _session.Log(String.Format("initialized file - sourcePath: {0}, tempPath: {1}", SourceFullPath, DestFullPath));

        }

        public string SourceFullPath { get; set; }
        public string DestFullPath { get; set; }


        /// <summary>
        /// Creates the destination folder if needed and overwrites any existing file there. A
        /// missing source is only logged, so backing up a file that was never installed does
        /// nothing.
        /// </summary>
        public void CopyFromSourceToDest()
        {
            if (DestFullPath == string.Empty || SourceFullPath == string.Empty)
            {
                _session.Log("skipping file copy, source or temp was empty");
                _session.Log(string.Format("source: {0}, temp: {1}", SourceFullPath, DestFullPath));
                return;
            }

            string destDirectoryName = Path.GetDirectoryName(DestFullPath);
            if (destDirectoryName != null && !Directory.Exists(destDirectoryName))
            {
                Directory.CreateDirectory(destDirectoryName);
            }
            if (destDirectoryName != null && File.Exists(SourceFullPath))
            {
                File.Copy(SourceFullPath, DestFullPath, true);
                _session.Log(String.Format("copying file from: {0} to {1}", SourceFullPath, DestFullPath));
            }
            else
            {
                _session.Log(String.Format("skipped file backup for {0}, file not found.", SourceFullPath));

            }
        }

        /// <summary>
        /// The mirror of CopyFromSourceToDest: it recreates the source folder and copies the saved
        /// file back over the source.
        /// </summary>
        public void CopyFromDestToSource()
        {
            if (DestFullPath == string.Empty || SourceFullPath == string.Empty)
            {
                _session.Log("skipping file copy, source or temp was empty");
                _session.Log(string.Format("source: {0}, temp: {1}", SourceFullPath, DestFullPath));
                return;
            }


            string sourceDirectoryName = Path.GetDirectoryName(SourceFullPath);
            if (sourceDirectoryName != null && !Directory.Exists(sourceDirectoryName))
            {
                Directory.CreateDirectory(sourceDirectoryName);
            }
            if (sourceDirectoryName != null && File.Exists(DestFullPath))
            {
                File.Copy(DestFullPath, SourceFullPath, true);
                _session.Log(String.Format("copying file from: {0} to {1}", DestFullPath, SourceFullPath));
            }
            else
            {
                _session.Log(String.Format("skipped file restore for {0}, file not found.", DestFullPath));

            }

        }

    }
}
