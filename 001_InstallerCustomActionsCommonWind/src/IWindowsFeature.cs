/*
 * Contract for a Windows feature that reports OS support and enables itself.
 */
namespace InstallerCustomActions.Common.WindowsFeatures
{
	public interface IWindowsFeature
	{
		bool EnableFeatures();
		bool IsOSSupported { get;}
	}
}
