/*
 * Maps the running Windows version to an enum value and a display name. The Version getter does
 * all the work: it sizes and fills an OSVERSIONINFOEX through GetVersionEx, then picks the family
 * from Environment.OSVersion's platform and major/minor numbers, using the structure's product
 * type only to split workstation from server releases. Each read of Version queries the OS again
 * and, on a match, overwrites the shared name field, so VersionString reads Version first to
 * refresh that field before returning it.
 */
using System;
using System.Runtime.InteropServices;
using static InstallerCustomActions.Common.WindowsFeatures.OSVersionEx.Win32Api;

namespace garbenia.IA.InstallHelper {
    public class OSVersionName {
		/// <summary>
		/// The numbering is not in release order (Server2008 comes before WindowsVista), so compare
		/// values for equality, not by range.
		/// </summary>
		public enum OSVersion
		{
			Unknown = 0,
			Windows31 = 1,
			Windows95 = 2,
			Windows98 = 3,
			WindowsME = 4,
			WindowsNT351 = 5,
			WindowsNT40 = 6,
			Windows2000 = 7,
			WindowsXP = 8,
			Server2003 = 9,
			Server2008 = 10,
			WindowsVista = 11,
			WindowsCE = 12,
			Windows7 = 13,
			Windows8 = 14,
			Server2012 = 15,
			Windows81 = 16,
			Server2012R2 = 17
		}

		/// <summary>
		/// Both imports take their structures by ref, so the OS fills the caller's copy in place.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

		[DllImport("kernel32.dll")]
		internal static extern void GetSystemInfo(ref SYSTEM_INFO pSI);

		/// <summary>
		/// Holds the name from the most recent matching Version read. It starts as "Unknown" from
		/// the constructor and is not reset when a read matches no case.
		/// </summary>
		private string _osVersionString = String.Empty;

		public OSVersionName() {
			_osVersionString = "Unknown";
		}
		/// <summary>
		/// The enum is thrown away; Version is read only so that it writes _osVersionString, which
		/// means each access queries the OS again.
		/// </summary>
		public string VersionString
		{
			get
			{
				OSVersion version = this.Version;
				return _osVersionString;
			}
		}
		public OSVersion Version
		{
			get
			{
				OSVersionName.OSVersion result = OSVersionName.OSVersion.Unknown;
				OSVERSIONINFOEX osVersionInfo = default(OSVERSIONINFOEX);
				// GetVersionEx reads dwOSVersionInfoSize to tell which structure layout it was
				// given, so the size must be set before the call.
				osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFOEX));
				SYSTEM_INFO systemInfo = default(SYSTEM_INFO);
				OSVersionName.GetSystemInfo(ref systemInfo);
				// If the call fails, no branch runs, Unknown is returned and the name field keeps
				// its earlier value.
				if (OSVersionName.GetVersionEx(ref osVersionInfo))
				{
					// The family and version numbers come from the managed Environment.OSVersion,
					// not from the filled structure.
					switch (Environment.OSVersion.Platform)
					{
					case PlatformID.Win32S:
						_osVersionString = "Windows 3.1";
						result = OSVersionName.OSVersion.Windows31;
						break;
					case PlatformID.Win32Windows:
						// Only minors 0, 10 and 90 are recognised on this platform; any other
						// minor leaves the result Unknown.
						switch (Environment.OSVersion.Version.Minor)
						{
						case 0:
							_osVersionString = "Windows 95";
							result = OSVersionName.OSVersion.Windows95;
							break;
						case 10:
							_osVersionString = "Windows 98";
							result = OSVersionName.OSVersion.Windows98;
							break;
						case 90:
							_osVersionString = "Windows ME";
							result = OSVersionName.OSVersion.WindowsME;
							break;
						}
						break;
					case PlatformID.Win32NT:
						// Majors 3 and 4 map directly, while 5 and 6 are split by minor; for
						// example, 6.2 on a workstation gives Windows8. Majors above 6 match no
						// case and stay Unknown.
						switch (Environment.OSVersion.Version.Major)
						{
						case 3:
							_osVersionString = "Windows NT 3.51";
							result = OSVersionName.OSVersion.WindowsNT351;
							break;
						case 4:
							_osVersionString = "Windows NT 4.0";
							result = OSVersionName.OSVersion.WindowsNT40;
							break;
						case 5:
							switch (Environment.OSVersion.Version.Minor)
							{
							case 0:
								_osVersionString = "Windows 2000";
								result = OSVersionName.OSVersion.Windows2000;
								break;
							case 1:
								_osVersionString = "Windows XP";
								result = OSVersionName.OSVersion.WindowsXP;
								break;
							case 2:
								_osVersionString = "Windows Server 2003";
								result = OSVersionName.OSVersion.Server2003;
								break;
							}
							break;
						case 6:
							switch (Environment.OSVersion.Version.Minor)
							{
							case 0:
								_osVersionString = "Windows Vista";
								result = OSVersionName.OSVersion.WindowsVista;
								break;
							case 1:
								_osVersionString = "Windows 7/Server 2008";
								// wProductType VER_NT_WORKSTATION marks a workstation edition, and any
								// other value counts as a server. The string names both, so only the
								// enum tells them apart.
								if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
								{
									result = OSVersionName.OSVersion.Windows7;
								}
								else
								{
									result = OSVersionName.OSVersion.Server2008;
								}
								break;
							case 2:
								// Uses the same workstation/server split as 6.1: one combined
								// name, two enum values.
								_osVersionString = "Windows 8/Windows 2012 Server";
								if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
								{
									result = OSVersionName.OSVersion.Windows8;
								}
								else
								{
									result = OSVersionName.OSVersion.Server2012;
								}
								break;
							case 3:
								_osVersionString = "Windows 8.1/Windows 2012 R2 Server";
								if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
								{
									result = OSVersionName.OSVersion.Windows81;
								}
								else
								{
									result = OSVersionName.OSVersion.Server2012R2;
								}
								break;
							}
							break;
						}
						break;
					case PlatformID.WinCE:
						_osVersionString = "Windows CE";
						result = OSVersionName.OSVersion.WindowsCE;
						break;
					}
				}
				return result;
			}
		}
	}
}
