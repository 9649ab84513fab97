/*
 * Declares the native structures, constants and calls that SystemInfo uses to tell Windows
 * editions apart. GetVersionEx fills an OSVERSIONINFOEX whose product type separates workstations
 * from servers, and GetSystemMetrics with SM_SERVERR2 separates Server 2003 R2 from 2003. The
 * caller must set dwOSVersionInfoSize before calling GetVersionEx.
 */
using System;
using System.Runtime.InteropServices;

namespace InstallerCustomActions.Common.WindowsFeatures.OSVersionEx
{
    /// <summary>
    /// The kernel32 and user32 structures and calls used to tell Windows versions apart.
    /// </summary>
    public static class Win32Api
    {
        public const byte VER_NT_WORKSTATION = 1;
        public const int SM_SERVERR2 = 89;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Must equal Marshal.SizeOf of this struct. With CharSet.Auto that size depends on the
            /// character width chosen for szCSDVersion, so it is computed at run time rather than
            /// fixed.
            /// </summary>
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            /// <summary>
            /// SystemInfo compares this with VER_NT_WORKSTATION and treats any other value as a
            /// server.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);
    }
}
