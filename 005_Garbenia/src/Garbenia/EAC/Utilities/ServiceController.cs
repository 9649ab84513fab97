using System.Collections.Generic;
using System.Linq;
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
