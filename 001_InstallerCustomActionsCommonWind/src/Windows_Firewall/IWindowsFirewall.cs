/*
 * Contract for applying Windows Firewall rules from an argument string, logging through log4net.
 */
using log4net;
namespace InstallerCustomActions.Common.WindowsFeatures.Windows_Firewall
{
	interface IWindowsFirewall
	{
	    void SetWindowsFirewallRules(ILog log, string Arguments);
	}
}
