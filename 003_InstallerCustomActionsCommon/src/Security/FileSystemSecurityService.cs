/*
 * Checks and adds access rules on one directory's ACL through adapter interfaces. The constructor
 * reads the directory's access control once and keeps it. IsRuleApplied reads rules from that kept
 * copy. ApplyRules adds each missing entry of Rules to the same copy and then writes the whole
 * copy back to the directory path. Changes made to the directory after construction are therefore
 * not seen by these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Garbenia.EAC.Utilities.IO;
using Garbenia.EAC.Utilities.Security;

namespace InstallerCustomActions.Common.Security
{
    public class FileSystemSecurityService : IFileSystemSecurityService
    {
        public static readonly FileSystemRights WriteFileSystemRights =
            FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.WriteExtendedAttributes |
            FileSystemRights.WriteAttributes | FileSystemRights.Synchronize;

        public static readonly FileSystemRights ReadFileSystemRights =
            FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ReadAttributes |
            FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;

        /// <summary>
        /// Container plus object inherit makes a rule reach subfolders and files. Combined with
        /// PropagationFlagsInheritOnly, it reaches them but not the folder itself.
        /// </summary>
        public static readonly InheritanceFlags ContainerAndObjectInheritFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                                               System.Security.AccessControl.InheritanceFlags.ObjectInherit;

        public static readonly PropagationFlags PropagationFlagsNone = System.Security.AccessControl.PropagationFlags.None;
        public static readonly PropagationFlags PropagationFlagsInheritOnly = System.Security.AccessControl.PropagationFlags.InheritOnly;

        private readonly IDirectoryAdapter _directoryAdapter;
        private readonly IDirectoryInfoAdapter _directoryInfo;
        private readonly IDirectorySecurityAdapter _directorySecurityAdapter;

        /// <summary>
        /// Starts with an empty, non-null rule list, so ApplyRules writes back the ACL until rules
        /// are added.
        /// </summary>
        public FileSystemSecurityService(IDirectoryInfoAdapter directoryInfo, IDirectoryAdapter directoryAdapter)
            : this(directoryInfo, directoryAdapter, new List<FileSystemAccessRule>())
        {
        }

        public FileSystemSecurityService(IDirectoryInfoAdapter directoryInfo, IDirectoryAdapter directoryAdapter, IList<FileSystemAccessRule> rules)
        {
            _directoryAdapter = directoryAdapter;
            _directoryInfo = directoryInfo;
            _directorySecurityAdapter = _directoryInfo.GetAccessControl(AccessControlSections.All);
            Rules = rules;
        }

        public IList<FileSystemAccessRule> Rules { get; set; }

        public AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited)
        {
            return _directorySecurityAdapter.GetAccessRules(includeExplicit, includeInherited, typeof(NTAccount));
        }

        /// <summary>
        /// A null Rules returns without writing, while an empty list still writes the unchanged
        /// copy back. Rules already present, as judged by AreRulesEqual, are not added again.
        /// </summary>
        public void ApplyRules()
        {
            if (Rules == null)
                return;

            foreach (var rule in Rules.Where(r => !IsRuleApplied(r)))
                _directorySecurityAdapter.AddAccessRule(rule);

            _directoryAdapter.SetAccessControl(_directoryInfo.FullName, _directorySecurityAdapter.DirectorySecurity);
        }

        /// <summary>
        /// Looks at both explicit and inherited entries, with identities given as NTAccount names,
        /// and is true if any entry matches.
        /// </summary>
        public bool IsRuleApplied(FileSystemAccessRule rule)
        {
            return GetAccessRules(true, true).Cast<FileSystemAccessRule>().Where(r => AreRulesEqual(rule, r)).Any();
        }

        /// <summary>
        /// Only identity, rights and allow/deny type are compared, so an entry that differs only in
        /// inheritance or propagation flags still counts as applied. Rights must match as whole
        /// values: an existing FullControl entry does not match a requested ReadFileSystemRights
        /// rule.
        /// </summary>
        private bool AreRulesEqual(FileSystemAccessRule a, FileSystemAccessRule b)
        {
            if (a.IdentityReference.Equals(b.IdentityReference))
                if (a.FileSystemRights.Equals(b.FileSystemRights))
                    if (a.AccessControlType.Equals(b.AccessControlType))
                        return true;

            return false;
        }

        /// <summary>
        /// Returns the NTAccount form that GetAccessRules uses, so a rule built from it can compare
        /// equal in AreRulesEqual. A SID with no account mapping makes Translate throw.
        /// </summary>
        public static IdentityReference GetIdentityReferenceFromSid(SecurityIdentifier sid)
        {
            return sid.Translate(typeof(NTAccount));
        }
    }
}
