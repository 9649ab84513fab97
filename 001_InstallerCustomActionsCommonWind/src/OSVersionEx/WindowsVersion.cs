namespace InstallerCustomActions.Common.WindowsFeatures.OSVersionEx
{
    /// <summary>
    /// The Windows versions the installer tells apart; Unknown for any other system.
    /// </summary>
    public enum WindowsVersion
    {
        Unknown = 0,
        WindowsXP,
        WindowsServer2003,
        WindowsServer2003R2,
        WindowsVista,
        WindowsServer2008,
        Windows7,
        WindowsServer2008R2,
        Windows8,
        WindowsServer2012,
        Windows81,
        WindowsServer2012R2
    }
}
