/*
 * Puts a DirectorySecurity object behind IDirectorySecurityAdapter, forwarding rule reads and
 * additions and exposing the wrapped object.
 */
using System;
using System.Security.AccessControl;

namespace Garbenia.EAC.Utilities.Security
{
    public class DirectorySecurityAdapter : IDirectorySecurityAdapter
    {
        private readonly DirectorySecurity _directorySecurity;

        public DirectorySecurityAdapter(DirectorySecurity directorySecurity)
        {
            this._directorySecurity = directorySecurity;
        }

        public AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited, Type targetType)
        {
            return _directorySecurity.GetAccessRules(includeExplicit, includeInherited, targetType);
        }

        /// <summary>
        /// This changes only the in-memory DirectorySecurity; the rule reaches a directory only
        /// when the object is applied with SetAccessControl.
        /// </summary>
        public void AddAccessRule(FileSystemAccessRule rule)
        {
            _directorySecurity.AddAccessRule(rule);
        }

        public DirectorySecurity DirectorySecurity
        {
            get { return _directorySecurity; }
        }
    }
}
