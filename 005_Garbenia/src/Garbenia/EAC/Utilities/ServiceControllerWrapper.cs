/*
 * Wraps a Windows ServiceController behind IServiceController. The constructor copies the
 * service's state into properties once, while the control methods forward to the wrapped
 * controller. Afterward the properties are a snapshot. Start, Stop, Pause, Continue and Refresh
 * act on the real service or controller but never update them. To see the current state, the
 * caller must build a new wrapper.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using log4net;

namespace Garbenia.EAC.Utilities
{
    /// <summary>
    /// A wrapper class for the service controller.
    /// This is designed to look like the service controller in terms of behavior,
    /// but reads all values once in the constructor.
    /// </summary>
    public class ServiceControllerWrapper : IServiceController, IDisposable
    {
        #region Variables
        private readonly ILog _log;
        /// <summary>
        /// The wrapped controller receives every control call, and Dispose disposes it.
        /// </summary>
        private readonly System.ServiceProcess.ServiceController _controller;
        /// <summary>
        /// The setters are private and only the constructor assigns these values, so they describe
        /// the service as it was when the wrapper was created.
        /// </summary>
        public bool CanPauseAndContinue { get; private set; }

        public bool CanShutdown { get; private set; }

        public bool CanStop { get; private set; }

        /// <summary>
        /// DisplayName, MachineName and ServiceName have public setters, but changing them affects
        /// only the wrapper, not the wrapped controller.
        /// </summary>
        public string DisplayName { get; set; }

        public string MachineName { get; set; }

        public SafeHandle ServiceHandle { get; private set; }

        public string ServiceName { get; set; }

        public ServiceType ServiceType { get; private set; }

        public ServiceControllerStatus Status { get; private set; }

        public System.ServiceProcess.ServiceController[] DependentServices { get; private set; }

        public System.ServiceProcess.ServiceController[] ServicesDependedOn { get; private set; }
        #endregion

        public ServiceControllerWrapper(ILog log, System.ServiceProcess.ServiceController controller)
        {
            _log = log;
            _controller = controller;
            // Every property read below goes to the service, so the constructor throws if the
            // service does not exist or cannot be queried; only the handle read is guarded.
            _log.Info("creating service controller wrapper.");

            CanPauseAndContinue = controller.CanPauseAndContinue;
            CanShutdown = controller.CanShutdown;
            CanStop = controller.CanStop;
            DisplayName = controller.DisplayName;
            MachineName = controller.MachineName;
            ServiceName = controller.ServiceName;
            ServiceType = controller.ServiceType;
            Status = controller.Status;
            DependentServices = controller.DependentServices;
            ServicesDependedOn = controller.ServicesDependedOn;
            // Any exception while opening the handle is caught so the wrapper can still be built;
            // ServiceHandle is then null, and callers must check for that.
            try
            {
                ServiceHandle = controller.ServiceHandle;
            }
            catch (Exception ex)
            {
                // log4net's Error takes a message and an exception, so "{0}" is logged literally
                // and the exception details are added after it.
                _log.Error("Unable to get service handle. {0}", ex);
                ServiceHandle = null;
            }
        }

        public void Start()
        {
            _controller.Start();
        }

        public void Start(string[] args)
        {
            _controller.Start(args);
        }

        public void Stop()
        {
            _controller.Stop();
        }

        /// <summary>
        /// Refreshes only the wrapped controller's cached values; this wrapper's properties keep
        /// their constructor-time values.
        /// </summary>
        public void Refresh()
        {
            _controller.Refresh();
        }

        public void Pause()
        {
            _controller.Pause();
        }

        public void ExecuteCommand(int command)
        {
            _controller.ExecuteCommand(command);
        }

        public void Continue()
        {
            _controller.Continue();
        }

        public void Close()
        {
            _controller.Close();
        }

        public void Dispose()
        {
            _controller.Dispose();
        }
    }
}
