/*
 * Writes one DWORD value under the current user's AppCompatFlags registry key, and adds a
 * timestamp-formatting extension for its log line. Registry failures are logged at debug level and
 * swallowed, so they never reach the caller.
 */
namespace InstallerCustomActions.Common.WindowsFeatures.SQL_Server
{
    using System;
    using Microsoft.Win32;

    public class SQLServerWrapper : ISQLServer
    {
        private readonly log4net.ILog _log;
        private readonly ISession _session;

        public SQLServerWrapper(log4net.ILog log, ISession session)
        {
            _log = log;
            _session = session;
        }


        /// <summary>
        /// Opens the key for writing under HKEY_CURRENT_USER, so the value lands in the hive of
        /// whichever user runs the custom action. A missing key is not created; the method only
        /// logs the problem.
        /// </summary>
        public void DisableSQL2008R2Warning()
        {
            int sqlVal = 119;
            var DisableWarningGUID = "{22fbe76c-ce43-4588-9a1e-f09b342d6179}";
            var appCompatPathStr = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags";

            try
            {
                _log.DebugFormat("{0}: Disabling SQL Server 2008 R2 Compatibility Assistant Warning", DateTime.Now.ToShortDateMilliseconds());
                // OpenSubKey returns null when the key is absent and throws when write access is
                // denied; the catch below handles the thrown case.
                using (var rKey = Registry.CurrentUser.OpenSubKey(appCompatPathStr, true))
                {
                    if (rKey != null)
                    {
                        // SetValue overwrites any existing value of that name, so repeated runs
                        // leave a single entry.
                        rKey.SetValue(DisableWarningGUID, sqlVal, RegistryValueKind.DWord);
                    }
                    else
                    {
                        _log.DebugFormat("Error opening registry value '{0}'", appCompatPathStr);
                    }
                }
            }

            catch (Exception ex)
            {
                _log.DebugFormat("Error disabling SQL Server 2008 R2 Compatibility Assistant Warning: {0}", ex.Message);
            }
            finally
            {
               // Runs on every path, including the missing-key and exception cases.
               _log.Debug("--------------------  End of Section  --------------------");
            }
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Month/day/year, then 12-hour time with milliseconds and an AM/PM marker. The "/" and ":"
        /// characters are culture date and time separators, so the output varies with the current
        /// culture.
        /// </summary>
        public static string ToShortDateMilliseconds(this DateTime d)
        {
            return d.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
        }
    }
}
