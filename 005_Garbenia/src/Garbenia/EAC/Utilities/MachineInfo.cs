/*
 * Implements IMachineInfo over the registry and Environment, but only a few members do work: the
 * service start mode, the processor architecture, reading and writing local-machine registry
 * values, and deleting a subkey tree. Every other member throws NotImplementedException. The
 * registry members dispose every key they open through using blocks, so no handle outlives a call.
 * GetServiceStartMode reads the service's key directly instead of asking the service manager.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Garbenia.EAC.Utilities
{
    /// <summary>
    /// Machine information read from the registry and the environment. Only the members the
    /// installer calls are written; the others throw NotImplementedException.
    /// </summary>
    public class MachineInfo : IMachineInfo
    {
        /// <summary>
        /// The trailing backslash lets a service name be appended directly. With a null or empty
        /// name the path is the Services key itself.
        /// </summary>
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";

        /// <summary>
        /// This and the other stubs fail only when called, so a caller that reaches one gets
        /// NotImplementedException at run time, not at build time.
        /// </summary>
        public string GetMotherboardSerialNumber()
        {
            throw new NotImplementedException();
        }

        public string GetSystemEnclosureSerialNumber()
        {
            throw new NotImplementedException();
        }

        public string GetComputerName()
        {
            throw new NotImplementedException();
        }

        public string GetOSVersion()
        {
            throw new NotImplementedException();
        }

        public string GetOSName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Read from the service's Start value: 2 is Automatic, 4 Disabled, anything else Manual;
        /// a service without a key, or a blank name, is NotInstalled.
        /// </summary>
        public ServiceStartType GetServiceStartMode(string serviceName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ServicesKey + serviceName))
            {
                // Both checks are needed. A null or empty name opens the Services key itself,
                // which exists, so the null test alone would not catch it.
                if (key == null || string.IsNullOrEmpty(serviceName))
                {
                    return ServiceStartType.NotInstalled;
                }

                // A missing Start value is null, and Convert.ToInt32 turns that into 0 (Boot).
                // Boot, System and Manual all fall to the default case, so each becomes Manual.
                // Example: Start = 2 casts to Automatic, and Start = 4 casts to Disabled.
                switch ((ServiceStartMode)Convert.ToInt32(key.GetValue("Start")))
                {
                    case ServiceStartMode.Automatic:
                        return ServiceStartType.Automatic;
                    case ServiceStartMode.Disabled:
                        return ServiceStartType.Disabled;
                    default:
                        return ServiceStartType.Manual;
                }
            }
        }

        public NetworkAdapter[] GetNetworkAdapters(bool onlyIPEnabled)
        {
            throw new NotImplementedException();
        }

        public bool? GetDisableTaskMgr()
        {
            throw new NotImplementedException();
        }

        public bool? GetDisableChangePassword()
        {
            throw new NotImplementedException();
        }

        public bool? GetDisableLockWorkstation()
        {
            throw new NotImplementedException();
        }

        public bool? GetNoLogoff()
        {
            throw new NotImplementedException();
        }

        public bool? GetNoClose()
        {
            throw new NotImplementedException();
        }

        public bool? GetHideFastUserSwitching()
        {
            throw new NotImplementedException();
        }

        public bool? GetNoRun()
        {
            throw new NotImplementedException();
        }

        public string GetAutoLogonName()
        {
            throw new NotImplementedException();
        }

        public string GetAutoLogonPW()
        {
            throw new NotImplementedException();
        }

        public int GetAutoLogonType()
        {
            throw new NotImplementedException();
        }

        public OSArchitecture GetProcessorArchitecture()
        {
            // Reports the operating system's bitness, not the process's, so a 32-bit installer on
            // 64-bit Windows still gets Win64.
            return Environment.Is64BitOperatingSystem ? OSArchitecture.Win64 : OSArchitecture.x86;
        }

        /// <summary>
        /// The value as text, or null when the key or the value is missing.
        /// </summary>
        public string GetLocalMachineRegValue(string key, string value)
        {
            // Uses the default view; a 32-bit process on 64-bit Windows therefore reads the
            // redirected 32-bit view. Non-string values are turned into text, so a DWORD 5 comes
            // back as "5".
            return GetLocalMachineRegValue(key, value, RegistryView.Default)?.ToString();
        }

        /// <summary>
        /// Lets the caller pick the 32- or 64-bit view. Returns the raw registry object, such as an
        /// int for a DWORD or a string for a string value.
        /// </summary>
        public object GetLocalMachineRegValue(string key, string value, RegistryView view)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (var regKey = baseKey.OpenSubKey(key))
            {
                // The null-conditional returns null for a missing subkey instead of throwing;
                // GetValue itself returns null for a missing value.
                return regKey?.GetValue(value);
            }
        }

        public string GetCurrentUserRegValue(string key, string value)
        {
            throw new NotImplementedException();
        }

        public bool IsWindowsDriverInstalled(string driverName)
        {
            throw new NotImplementedException();
        }

        public string GetInstalledDriverPath(string driverName)
        {
            throw new NotImplementedException();
        }

        public string GetFileVersion(string pathToFile)
        {
            throw new NotImplementedException();
        }

        public List<string> GetSystemDriverPCIStrings(string systemDriverName)
        {
            throw new NotImplementedException();
        }

        public bool IsRebootRequiredForDriver(string driverName)
        {
            throw new NotImplementedException();
        }

        public CpuManufacturer GetCPUManufactuer()
        {
            throw new NotImplementedException();
        }

        public string GetCPUName()
        {
            throw new NotImplementedException();
        }

        public double GetPhysicalMemorySize()
        {
            throw new NotImplementedException();
        }

        public string GetCurrentPowerManagementProfile()
        {
            throw new NotImplementedException();
        }

        public int GetSleepTimeoutForPowerManagementProfile(string powerProfileId)
        {
            throw new NotImplementedException();
        }

        public void SetComputerName(string value)
        {
            throw new NotImplementedException();
        }

        public void SetComputerName(string value, bool reboot)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. Here the start mode can only be read, through GetServiceStartMode.
        /// </summary>
        public void SetServiceStartMode(string service_name, ServiceStartType start_type)
        {
            throw new NotImplementedException();
        }

        public void SetAutoLogonType(int autoAdminLogonValue)
        {
            throw new NotImplementedException();
        }

        public void SetAutoLogonUserName(string uid)
        {
            throw new NotImplementedException();
        }

        public void SetAutoLogonPassword(string pw)
        {
            throw new NotImplementedException();
        }

        public void SetStartupItems(string[] pathToPrograms)
        {
            throw new NotImplementedException();
        }

        public void SetDisableTaskMgr(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetDisableChangePassword(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetDisableLockWorkstation(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetNoLogoff(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetNoClose(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetHideFastUserSwitching(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetNoRun(bool set)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentUserRegValue(string subKey, string keyName, string value)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentUserRegValue(string subKey, string keyName, object value, RegistryValueKind kind)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentUserRegValue(string subKey, string keyName, object value, RegistryValueKind kind, RegistryView view)
        {
            throw new NotImplementedException();
        }

        public void SetLocalMachineRegValue(string subKey, string keyName, string value)
        {
            throw new NotImplementedException();
        }

        public void SetLocalMachineRegValue(string subKey,  string keyName, object value, RegistryValueKind kind)
        {
            // Only this overload is routed to SetRegValue. It fixes the hive to the local machine
            // and the view to the default.
            SetRegValue(subKey, keyName, value, kind, RegistryView.Default, RegistryHive.LocalMachine);
        }

        /// <summary>
        /// Throws despite taking a view; a caller that needs an explicit view has to call
        /// SetRegValue directly.
        /// </summary>
        public void SetLocalMachineRegValue(string subKey,  string keyName, object value, RegistryValueKind kind, RegistryView view)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates the subkey when it is missing.
        /// </summary>
        public void SetRegValue(string subKey, string keyName, object value, RegistryValueKind kind, RegistryView view, RegistryHive hive)
        {
            // CreateSubKey opens the subkey for writing when it exists, and creates it along with
            // any missing parents when it does not.
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var regKey = baseKey.CreateSubKey(subKey))
            {
                // The value is converted to the given kind, and one that cannot be converted makes
                // SetValue throw.
                regKey.SetValue(keyName, value, kind);
            }
        }

        public void DeleteLocalMachineRegKey(string subKeyName, string valueName)
        {
            throw new NotImplementedException();
        }

        public void DeleteRegKey(string subKeyName, string valueName, RegistryHive hive)
        {
            throw new NotImplementedException();
        }

        public void DeleteRegKey(string subKeyName, string valueName, RegistryHive hive, RegistryView view)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes the subkey with everything under it; a missing parent or subkey is left as is.
        /// </summary>
        public void DeleteRegSubKey(string parentKeyName, string subKeyName, RegistryHive hive)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var parentKey = baseKey.OpenSubKey(parentKeyName, true))
            {
                // The parent is opened writable because deleting a child needs write access to it.
                // Passing false stops DeleteSubKeyTree from throwing on a missing subkey, and the
                // null-conditional covers a missing parent.
                parentKey?.DeleteSubKeyTree(subKeyName, false);
            }
        }

        public void SetSleepTimeoutForPowerManagementProfile(string powerProfileId, int timeout)
        {
            throw new NotImplementedException();
        }

        public void RebootMachine()
        {
            throw new NotImplementedException();
        }

        public void StartProcess(string command)
        {
            throw new NotImplementedException();
        }

        public void StartProcess(string command, string args)
        {
            throw new NotImplementedException();
        }

        public void StartProcess(string command, string args, bool waitForExit)
        {
            throw new NotImplementedException();
        }
    }
}
