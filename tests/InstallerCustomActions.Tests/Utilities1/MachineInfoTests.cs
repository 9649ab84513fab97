/*
 * Checks MachineInfo's reads and writes of local-machine registry values, and that its service
 * start mode comes from a service's Start value. It also checks that ServiceController's installed
 * check follows the same key. Each test writes a service key with a Guid-suffixed name and deletes
 * it in a finally block, so runs neither leave nor see each other's keys.
 */
using System;
using Garbenia.EAC.Utilities;
using log4net;
using Microsoft.Win32;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class MachineInfoTests
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MachineInfoTests));

        [Fact]
        public void MachineInfo_reads_and_writes_the_registry_and_ServiceController_sees_an_installed_service()
        {
            var machineInfo = new MachineInfo();
            var service = "B1Svc" + Guid.NewGuid().ToString("N");
            var servicesKey = @"SYSTEM\CurrentControlSet\Services";
            try
            {
                // Before the key exists, the start mode is NotInstalled rather than an error.
                Assert.Equal(ServiceStartType.NotInstalled, machineInfo.GetServiceStartMode(service));
                Assert.False(new ServiceController(Log, machineInfo).IsServiceInstalled(service));

                // Writing a value creates the service key as needed, and Start 2 reads back as
                // Automatic.
                machineInfo.SetLocalMachineRegValue(servicesKey + @"\" + service, "Start", 2, RegistryValueKind.DWord);
                machineInfo.SetLocalMachineRegValue(servicesKey + @"\" + service, "Instances", new[] { "A", "B" }, RegistryValueKind.MultiString);

                Assert.Equal(ServiceStartType.Automatic, machineInfo.GetServiceStartMode(service));
                Assert.True(new ServiceController(Log, machineInfo).IsServiceInstalled(service));
                // This overload returns the DWord as the text "2", not as a number.
                Assert.Equal("2", machineInfo.GetLocalMachineRegValue(servicesKey + @"\" + service, "Start"));
                // With an explicit registry view, the multi-string value comes back as a string
                // array.
                Assert.Equal(new[] { "A", "B" }, (string[])machineInfo.GetLocalMachineRegValue(servicesKey + @"\" + service, "Instances", RegistryView.Registry64));
                // A value that is not present reads as null.
                Assert.Null(machineInfo.GetLocalMachineRegValue(servicesKey + @"\" + service, "Missing"));
                // The reported architecture follows only whether the operating system is 64-bit.
                Assert.Equal(Environment.Is64BitOperatingSystem ? OSArchitecture.Win64 : OSArchitecture.x86, machineInfo.GetProcessorArchitecture());
            }
            finally
            {
                // The parent path and the child key name are passed separately.
                machineInfo.DeleteRegSubKey(servicesKey, service, RegistryHive.LocalMachine);
            }

            // After deletion, the service reads as not installed again.
            Assert.Equal(ServiceStartType.NotInstalled, machineInfo.GetServiceStartMode(service));
        }

        /// <summary>
        /// Start 3 maps to Manual and 4 to Disabled.
        /// </summary>
        [Theory]
        [InlineData(3, ServiceStartType.Manual)]
        [InlineData(4, ServiceStartType.Disabled)]
        public void GetServiceStartMode_maps_the_registry_Start_value(int start, ServiceStartType expected)
        {
            var machineInfo = new MachineInfo();
            var service = "B1Svc" + Guid.NewGuid().ToString("N");
            machineInfo.SetLocalMachineRegValue(@"SYSTEM\CurrentControlSet\Services\" + service, "Start", start, RegistryValueKind.DWord);
            try
            {
                Assert.Equal(expected, machineInfo.GetServiceStartMode(service));
            }
            finally
            {
                machineInfo.DeleteRegSubKey(@"SYSTEM\CurrentControlSet\Services", service, RegistryHive.LocalMachine);
            }
        }
    }
}
