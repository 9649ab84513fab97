/*
 * Declares queries and changes for the local Windows machine: hardware and OS identity, service
 * start modes, network adapters, registry values, shell restriction policies, automatic logon,
 * drivers, CPU, memory, power profiles, startup items, processes and reboot. Many settings come as
 * a matching getter and setter, such as GetNoRun and SetNoRun. The two enums declared beside the
 * interface carry the processor architecture and the service start type; the latter includes
 * NotInstalled for a service that is not on the machine.
 */
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Garbenia.EAC.Utilities
{
    #region Enums

    /// <summary>
    /// Returned by GetProcessorArchitecture, which reports only one of these two values.
    /// </summary>
    public enum OSArchitecture
    {
        x86,
        Win64
    }

    /// <summary>
    /// Used by GetServiceStartMode and SetServiceStartMode. Its numbering is its own and does not
    /// match ServiceStartMode in System.ServiceProcess, where Automatic is 2 and Manual is 3.
    /// </summary>
    public enum ServiceStartType
    {
        Manual = 0,
        Automatic = 1,
        Disabled = 2,
        NotInstalled = 3,
    };

    #endregion

    public interface IMachineInfo
    {
        #region DCU <gets>

        string GetMotherboardSerialNumber();

        string GetSystemEnclosureSerialNumber();

        string GetComputerName();
        string GetOSVersion();

        string GetOSName();

        ServiceStartType GetServiceStartMode(string serviceName);

        //get the network adapter instances
        NetworkAdapter[] GetNetworkAdapters(bool onlyIPEnabled = true);

        /// <summary>
        /// The policy getters return nullable bools, so a result can be true, false or no value at
        /// all.
        /// </summary>
        bool? GetDisableTaskMgr();

        bool? GetDisableChangePassword();

        bool? GetDisableLockWorkstation();

        bool? GetNoLogoff();

        bool? GetNoClose();

        bool? GetHideFastUserSwitching();

        bool? GetNoRun();

        string GetAutoLogonName();

        string GetAutoLogonPW();

        int GetAutoLogonType();

        OSArchitecture GetProcessorArchitecture();

        string GetLocalMachineRegValue(string key, string value);

        /// <summary>
        /// Unlike the string overload, this one lets the caller choose the 32-bit or 64-bit
        /// registry view, and returns the value as an untyped object.
        /// </summary>
        object GetLocalMachineRegValue(string key, string value, RegistryView view);

        string GetCurrentUserRegValue(string key, string value);

        bool IsWindowsDriverInstalled(string driverName);

        string GetInstalledDriverPath(string driverName);

        string GetFileVersion(string pathToFile);

        List<string> GetSystemDriverPCIStrings(string systemDriverName);

        bool IsRebootRequiredForDriver(string driverName);

        CpuManufacturer GetCPUManufactuer();

        string GetCPUName();

        double GetPhysicalMemorySize();

        string GetCurrentPowerManagementProfile();

        int GetSleepTimeoutForPowerManagementProfile(string powerProfileId);

        #endregion

        #region DCU <sets>

        void SetComputerName(string value);

        /// <summary>
        /// The overload without a reboot flag leaves the restart choice to its implementation.
        /// </summary>
        void SetComputerName(string value, bool reboot);

        void SetServiceStartMode(string service_name, ServiceStartType start_type);

        void SetAutoLogonType(int autoAdminLogonValue);

        void SetAutoLogonUserName(string uid);

        void SetAutoLogonPassword(string pw);

        void SetStartupItems(string[] pathToPrograms);

        void SetDisableTaskMgr(bool set);

        void SetDisableChangePassword(bool set);

        void SetDisableLockWorkstation(bool set);

        void SetNoLogoff(bool set);

        void SetNoClose(bool set);

        void SetHideFastUserSwitching(bool set);

        void SetNoRun(bool set);

        void SetCurrentUserRegValue(string subKey, string keyName, string value);

        void SetCurrentUserRegValue(string subKey, string keyName, object value, RegistryValueKind kind);

        void SetCurrentUserRegValue(string subKey, string keyName, object value, RegistryValueKind kind, RegistryView view);

        void SetLocalMachineRegValue(string subKey, string keyName, string value);

        void SetLocalMachineRegValue(string subKey,  string keyName, object value, RegistryValueKind kind);

        void SetLocalMachineRegValue(string subKey,  string keyName, object value, RegistryValueKind kind, RegistryView view);

        /// <summary>
        /// The most general registry writer. The CurrentUser and LocalMachine setters fix the hive
        /// in their name, while this one takes both the hive and the view as parameters.
        /// </summary>
        void SetRegValue(string subKey, string keyName, object value, RegistryValueKind kind, RegistryView view, RegistryHive hive);

        void DeleteLocalMachineRegKey(string subKeyName, string valueName);

        void DeleteRegKey(string subKeyName, string valueName, RegistryHive hive);

        void DeleteRegKey(string subKeyName, string valueName, RegistryHive hive, RegistryView view);

        /// <summary>
        /// Unlike DeleteRegKey, which names a single value, this one names a child key under a
        /// parent key.
        /// </summary>
        void DeleteRegSubKey(string parentKeyName, string subKeyName, RegistryHive hive);

        void SetSleepTimeoutForPowerManagementProfile(string powerProfileId, int timeout);

        void RebootMachine();

        void StartProcess(string command);

        void StartProcess(string command, string args);

        /// <summary>
        /// With waitForExit set to true, the call is meant to block until the started process ends.
        /// </summary>
        void StartProcess(string command, string args, bool waitForExit);

        #endregion
    }
}
