/*
 * Creates and inspects Windows shell shortcut files. Shortcuts can be created from a target
 * executable with optional arguments, working directory or special-folder location. It also sets
 * icons, runs verbs, reads back the target and arguments, and sends shell notifications and
 * icon-cache refreshes.
 */
using System;

namespace Garbenia.EAC.Utilities
{
    public interface IWindowsShortcutService
    {
        void CreateShortcut(string fullPathToExe, string fullPathToLnk, string args);

        void CreateShortcut(string fullPathToExe, string fullPathToLnk, string args, string workingDirectory);

        void CreateShortcut(string fullPathToExe, Environment.SpecialFolder specialFolder, string linkName);

        void CreateShortcut(string fullPathToExe, string fullPathToLnk);

        void SetShortcutIcon(string fullPathToShortcut, string fullPathToIcon, int iconIndex);

        void ExecuteVerb(string fullPathToShortcut, string verbToExecute);

        void SendNotifyMessage(string path);

        void InvalidateIconCache();

        string GetArguments(string fullPathToShortcut);

        String GetTargetPath(String fullPathToShortcut);
    }
}
