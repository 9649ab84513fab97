using System.Collections.Generic;
using System.Security.AccessControl;

namespace InstallerCustomActions.Common.Security
{
    /// <summary>
    /// Reads and applies access rules for one file system path. The Rules property is both the set
    /// to apply and the set that has been applied.
    /// </summary>
    public interface IFileSystemSecurityService
    {
        /// <summary>
        /// Rules to apply / that are applied
        /// </summary>
        IList<FileSystemAccessRule> Rules { get; set; }

        /// <summary>
        /// Retrieve a list of the rules assigned to the path
        /// </summary>
        /// <param name="includeExplicit">if it should pull just the explicit settings on the folder</param>
        /// <param name="includeInherited">if they should come from inherited permissions</param>
        /// <returns>list of acls</returns>
        AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited);

        /// <summary>
        /// Go thought the directories - folders - files and set them to have the rules we want
        /// </summary>
        void ApplyRules();

        /// <summary>
        /// Checks to see if a rule is applied
        /// </summary>
        /// <param name="rule">rule to check</param>
        /// <returns>if its already set</returns>
        bool IsRuleApplied(FileSystemAccessRule rule);
    }
}
