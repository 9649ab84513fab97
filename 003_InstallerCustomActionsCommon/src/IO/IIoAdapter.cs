/*
 * File-system operations behind an interface: finding directories by name or by a contained file,
 * picking a path by newest files, creating folders and listing fixed disks. Searches default to
 * every subdirectory.
 */
using System.Collections.Generic;
using System.IO;

namespace InstallerCustomActions.Common.IO
{
    public interface IIoAdapter
    {
        IEnumerable<string> FindDirectoriesByName(string rootPath, string searchPattern = null, SearchOption searchOption = SearchOption.AllDirectories);
        IEnumerable<string> FindDirectoriesContainingFile(IEnumerable<string> directories, string searchPattern = null, SearchOption searchOption = SearchOption.AllDirectories);

        string GetPathWithNewestFiles(IEnumerable<string> directories, string fileName);
        void CreateFolder(string path);
        IEnumerable<DriveInfo> GetFixedDisks();
    }
}
