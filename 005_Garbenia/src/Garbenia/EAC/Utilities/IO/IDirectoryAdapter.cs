using System.IO;
using System.Security.AccessControl;

namespace Garbenia.EAC.Utilities.IO
{
    /// <summary>
    /// Directory operations over System.IO, handed in by the caller so that they can be replaced in
    /// tests.
    /// </summary>
    public interface IDirectoryAdapter
    {
        bool Exists(string path);
        void CreateDirectory(string path);
        string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        void SetAccessControl(string path, DirectorySecurity directorySecurity);
        /// <summary>
        /// True when the folder is one of the system's special folders, such as the desktop.
        /// </summary>
        bool IsSpecialFolder(IDirectoryInfoAdapter directoryInfo);
    }
}
