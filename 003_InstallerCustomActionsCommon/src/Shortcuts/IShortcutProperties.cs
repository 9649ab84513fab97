namespace InstallerCustomActions.Common.Shortcuts
{
    /// <summary>
    /// The values used to build one shortcut. The icon index selects which icon is taken from
    /// IconFilePath, and Args is passed to the target when it starts.
    /// </summary>
    public interface IShortcutProperties
    {
        /// <summary>
        /// Shortcut folder directory
        /// </summary>
        string ShortcutFolder {get; set;}
        
        /// <summary>
        /// Shortcut name
        /// </summary>
        string ShortcutName { get; set; }
        
        /// <summary>
        /// The .exe that the shortcut will start
        /// </summary>
        string TargetExePath { get; set; }
        
        /// <summary>
        /// Any arguments needed for the shortcut to run
        /// </summary>
        string Args { get; set; }
        
        /// <summary>
        /// Directory for the .exe that the shortcut starts
        /// </summary>
        string WorkingDirectory { get; set; }
        
        /// <summary>
        /// Location of the icon to set the shortcut
        /// </summary>
        string IconFilePath { get; set; }
        
        /// <summary>
        /// Index of icon to set
        /// </summary>
        int IconIndex { get; set; }
    }
}
