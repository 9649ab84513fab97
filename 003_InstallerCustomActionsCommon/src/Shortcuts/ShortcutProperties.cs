/*
 * A plain data holder for one shortcut, read by ShortcutManager to build the .lnk path and to call
 * the shortcut service.
 */
namespace InstallerCustomActions.Common.Shortcuts
{
    public class ShortcutProperties : IShortcutProperties
    {
        public string ShortcutFolder { get; set; }
        public string ShortcutName { get; set; }
        public string TargetExePath { get; set; }
        public string Args { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconFilePath { get; set; }
        public int IconIndex { get; set; }

        /// <summary>
        /// Feeds ShortcutManager's debug log; IconIndex is left out of the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "shortcut folder: {0}, shortcutName: {1}, targetExePath: {2}, args:{3}, workingDir: {4}, iconFile: {5}",
                ShortcutFolder, ShortcutName, TargetExePath, Args, WorkingDirectory, IconFilePath);
        }
    }
}
