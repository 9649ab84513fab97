/*
 * Mirrors the members of System.ServiceProcess.ServiceController as an interface: status,
 * capability flags, and the start, stop, pause, continue and custom-command calls. Its dependency
 * properties still return the concrete ServiceController type.
 */
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Garbenia.EAC.Utilities
{
    public interface IServiceController
    {
        bool CanPauseAndContinue { get; }
        bool CanShutdown { get; }
        bool CanStop { get; }
        string DisplayName { get; set; }
        string MachineName { get; set; }
        SafeHandle ServiceHandle { get; }
        string ServiceName { get; set; }
        ServiceType ServiceType { get; }
        ServiceControllerStatus Status { get; }

        System.ServiceProcess.ServiceController[] DependentServices { get; }
        System.ServiceProcess.ServiceController[] ServicesDependedOn { get; }
        
        void Start();

        void Start(string[] args);

        void Stop();

        void Refresh();

        void Pause();

        void ExecuteCommand(int command);

        void Continue();

        void Close();
    }
}
