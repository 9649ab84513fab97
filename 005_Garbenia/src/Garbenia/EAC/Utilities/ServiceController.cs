using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using log4net;

namespace Garbenia.EAC.Utilities
{
    /// <summary>
    /// Looks up Windows services for the installer. Whether a service is installed is read from its
    /// start mode in the registry, through the machine information.
    /// </summary>
    public class ServiceController
    {
        private readonly ILog _log;
        private readonly IMachineInfo _machineInfo;
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromMinutes(1);

        public ServiceController(ILog log, IMachineInfo machineInfo)
        {
            _log = log;
            _machineInfo = machineInfo;
        }

        public bool IsServiceInstalled(string serviceName)
        {
            var installed = _machineInfo.GetServiceStartMode(serviceName) != ServiceStartType.NotInstalled;
            _log.DebugFormat("service {0} installed: {1}", serviceName, installed);
            return installed;
        }

        /// <summary>
        /// Starts the service unless it runs already, and waits until it runs.
        /// </summary>
        public void Start(string serviceName)
        {
            using (var controller = new System.ServiceProcess.ServiceController(serviceName))
            {
                _log.DebugFormat("service {0} status: {1}", serviceName, controller.Status);
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, ServiceTimeout);
                }
            }
        }

        /// <summary>
        /// Stops the service unless it is stopped already, and waits until it is.
        /// </summary>
        public void Stop(string serviceName)
        {
            using (var controller = new System.ServiceProcess.ServiceController(serviceName))
            {
                _log.DebugFormat("service {0} status: {1}", serviceName, controller.Status);
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, ServiceTimeout);
                }
            }
        }
    }

    public static class ServiceControllerExtensions
    {
        /// <summary>
        /// The services of the machine whose names start with the prefix, ignoring case.
        /// </summary>
        public static IEnumerable<IServiceController> GetServices(this ILog log, string machineName, string prefix)
        {
            return System.ServiceProcess.ServiceController.GetServices(machineName)
                .Where(s => s.ServiceName.ToLower().StartsWith(prefix.ToLower()))
                .Select(s => (IServiceController)new ServiceControllerWrapper(log, s))
                .ToList();
        }
    }
}
