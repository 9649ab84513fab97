/*
 * Runs netsh once for each comma-separated argument string and logs every exit code. All errors
 * are logged at debug level and swallowed.
 */
namespace InstallerCustomActions.Common.WindowsFeatures.Windows_Firewall
{
    public class WindowsFirewall : IWindowsFirewall
    {
        private readonly log4net.ILog _log;
        private readonly ISession _session;

        public WindowsFirewall(log4net.ILog log, ISession session)
        {
            _log = log;
            _session = session;
        }

        /// <summary>
        /// Each entry becomes the whole argument string of one netsh run, waited on in turn; e.g.
        /// "a b,c d" runs netsh a b and then netsh c d. A failing entry is logged and the loop
        /// continues with the next one. A null Arguments ends in the outer catch, so nothing is
        /// thrown to the caller.
        /// </summary>
        public void SetWindowsFirewallRules(log4net.ILog log, string Arguments)
        {
            try
            {
                ExecuteProcess process = new ExecuteProcess();
                foreach (string argument in Arguments.Split(','))
                {
                    try
                    {
                        const string exe = "netsh";
                        var exit = process.Start(exe, argument, true);
                        log.DebugFormat("Windows Firewall Rule set using args: {0} returning process exit code as {1}. ", argument, exit);
                    }
                    catch
                    {
                        log.DebugFormat("Catched exception setting Windows Firewall rules using argument: {0} .", argument);
                    }
                }
            }
            catch
            {
                log.Debug("Error setting up the Windows Firewall Rules.");
            }
        }
    }
}
