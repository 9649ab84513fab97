namespace InstallerCustomActions.Common.Theme
{
    /// <summary>
    /// Holds the current theme name and lets it be changed by name.
    /// </summary>
    public interface IThemeManager
    {
        /// <summary>
        /// The name of the theme
        /// </summary>
        string ThemeName { get; }

        /// <summary>
        /// Full path to the theme name, if its not too long
        /// </summary>
        /// <param name="themeName">name of the theme</param>
        void SetTheme(string themeName);
    }
}
