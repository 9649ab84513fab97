using Garbenia.EAC.Utilities.IO;

namespace InstallerCustomActions.Common.Shortcuts
{
    /// <summary>
    /// Creates and removes shortcuts in a shortcut folder. The directory adapter passed to
    /// DeleteShortcut is used to check whether the folder is empty after the delete.
    /// </summary>
    public interface IShortcutManager
    {
        /// <summary>	
        /// Creates a shortcut with the fields specified by shortcutProperties, and writes it into the shortcut folder
        /// </summary>
        /// <param name="shortcutProperties">The shortcut's properties</param>
        void CreateShortcut(IShortcutProperties shortcutProperties);
        
        /// <summary>
        /// Deletes a previously created shortcut, and then removes it from the shortcut folder
        /// </summary>
        /// <param name="shortcutProperties">The shortcut's properties</param>
        /// <param name="directoryInfoAdapter">The directory info adapter for checking if the shortcut folder is empty</param>
        void DeleteShortcut(IShortcutProperties shortcutProperties, IDirectoryInfoAdapter directoryInfoAdapter);
    }
}
