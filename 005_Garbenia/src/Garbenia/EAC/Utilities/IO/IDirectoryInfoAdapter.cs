using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Garbenia.EAC.Utilities.Security;

namespace Garbenia.EAC.Utilities.IO
{
    /// <summary>
    /// One folder over System.IO.DirectoryInfo, handed in by the caller.
    /// </summary>
    public interface IDirectoryInfoAdapter
    {
        string FullName { get; }
        IEnumerable<FileInfo> EnumerateFiles();
        void Delete();
        IDirectorySecurityAdapter GetAccessControl(AccessControlSections includeSections);
    }
}
