/*
 * Gathers the string names of cache entries into one class of constants; since they are const,
 * each value is copied into referencing code at compile time, so changing one means rebuilding
 * that code.
 */
namespace Garbenia.EAC.Utilities.Caching
{
    public class CacheKeys
    {
        public const string DeviceIdKey = "DeviceId";
        public const string DoorSpecifierKey = "DoorSpecifier";
        public const string DoorIdKey = "DoorId";
        /// <summary>
        /// The stored string is shorter than the constant's name, so any lookup must use this value
        /// rather than the name.
        /// </summary>
        public const string PrivilegeDeviceSpecifierKey = "PrivDeviceSpec";
        public const string EmailActionConfig = "EmailActionConfig";
        public const string SecuritySettings = "SecuritySettings";
        public const string SystemOptions = "SystemOptions";
        public const string RefreshRate = "RefreshRate";
        public const string DeviceMac = "DeviceMac";
        public const string TimeoutSettings = "TimeoutSettings";
        public const string ExportSettings = "ExportSettings";
        public const string EngageSettings = "EngageSettings";
        public const string LockdownSettings = "LockdownSettings";
        public const string PasswordAgeHistorySettings = "PasswordAgeHistorySettings";
        public const string VirtualButtonIdKey = "VirtualButtonId";
    }
}
