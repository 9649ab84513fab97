/*
 * Sets a Windows service to delayed automatic start by writing DelayedAutoStart = 1 as a DWORD
 * under its key in HKLM\System\CurrentControlSet\Services. Windows applies this only to services
 * whose start type is automatic. Failures are logged at debug level and never thrown.
 */
using System;
using log4net;
using Microsoft.Win32;


namespace InstallerCustomActions.Common
{
    public static class SetServiceStartUpType
    {
        public static void SetDelayedAutoStartForService(ILog log, string serviceName)
        {
            try
            {
                byte oneValue = 1;

                log.DebugFormat("Changing Start up type for Service: {0}", serviceName);

                var baseSubKeyName = @"System\CurrentControlSet\Services\" + serviceName;
                using (RegistryKey serviceKeyToChange = Registry.LocalMachine.OpenSubKey(baseSubKeyName, true))
                {
                    // OpenSubKey returns null when the service has no key; that is logged, and no
                    // key is created.
                    if (serviceKeyToChange != null)
                        serviceKeyToChange.SetValue("DelayedAutoStart", oneValue, RegistryValueKind.DWord);
                    else
                        log.DebugFormat("Error opening registry value '{0}'", baseSubKeyName);
                }

            }
            catch (Exception ex)
            {
                // no error thrown, the service will still function just start normally instead of start delay.
                log.DebugFormat("Error Setting Start Up type to Delayed Auto Start for {0}: {1}",serviceName, ex.Message);
            }
        }
    }
}
