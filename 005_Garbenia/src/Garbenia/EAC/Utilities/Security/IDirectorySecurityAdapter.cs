/*
 * Wraps a DirectorySecurity object behind an interface, so callers can read its file-system access
 * rules, add new rules, or reach the wrapped object itself.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Garbenia.EAC.Utilities.Security
{
    public interface IDirectorySecurityAdapter
    {
        AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited, Type targetType);
        void AddAccessRule(FileSystemAccessRule rule);
        DirectorySecurity DirectorySecurity { get; }
    }
}
