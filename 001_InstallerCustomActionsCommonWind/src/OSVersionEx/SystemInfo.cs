using System;
using System.Runtime.InteropServices;
using static InstallerCustomActions.Common.WindowsFeatures.OSVersionEx.Win32Api;

namespace InstallerCustomActions.Common.WindowsFeatures.OSVersionEx
{
    /// <summary>
    /// The Windows version of this machine, from the version numbers and, as in OSVersionName, the
    /// product type that tells a workstation from a server.
    /// </summary>
    public static class SystemInfo
    {
        public static WindowsVersion Version
        {
            get
            {
                // Only Windows NT has the native calls; any other platform is no Windows version.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return WindowsVersion.Unknown;

                OSVERSIONINFOEX osVersionInfo = default(OSVERSIONINFOEX);
                osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                if (!GetVersionEx(ref osVersionInfo))
                    return WindowsVersion.Unknown;

                bool workstation = osVersionInfo.wProductType == VER_NT_WORKSTATION;
                Version version = Environment.OSVersion.Version;
                switch (version.Major)
                {
                    case 5:
                        switch (version.Minor)
                        {
                            case 1:
                                return WindowsVersion.WindowsXP;
                            case 2:
                                // 5.2 is also 64-bit XP; a server with SM_SERVERR2 set is 2003 R2.
                                if (workstation)
                                    return WindowsVersion.WindowsXP;
                                return GetSystemMetrics(SM_SERVERR2) != 0 ? WindowsVersion.WindowsServer2003R2 : WindowsVersion.WindowsServer2003;
                        }
                        break;
                    case 6:
                        switch (version.Minor)
                        {
                            case 0:
                                return workstation ? WindowsVersion.WindowsVista : WindowsVersion.WindowsServer2008;
                            case 1:
                                return workstation ? WindowsVersion.Windows7 : WindowsVersion.WindowsServer2008R2;
                            case 2:
                                return workstation ? WindowsVersion.Windows8 : WindowsVersion.WindowsServer2012;
                            case 3:
                                return workstation ? WindowsVersion.Windows81 : WindowsVersion.WindowsServer2012R2;
                        }
                        break;
                }
                return WindowsVersion.Unknown;
            }
        }
    }
}
