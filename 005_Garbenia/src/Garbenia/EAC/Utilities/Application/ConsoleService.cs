/*
 * Hosts a Windows service that can also run in a console window, or install and uninstall itself,
 * depending on command-line flags. Main parses the flags into ConsoleServiceArguments, configures
 * the shared ConsoleLogger, and then takes one path: install, uninstall, terminate, an interactive
 * console loop, or handing the instance to ServiceBase.Run. In console mode, ProcessCommand maps
 * typed commands onto the OnStart, OnStop, OnPause and OnContinue overrides. In service mode, the
 * same method is reached through OnCustomCommand and drives the installed service through a
 * ServiceController. IsRunningAsService and IsRunningInConsole must be set before ProcessCommand
 * runs, because they decide which of those two routes each command takes.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Garbenia.EAC.Utilities.Diagnostics;

namespace Garbenia.EAC.Utilities.Application
{
    /// <summary>
    /// Subclasses override the ServiceBase lifecycle methods and call Main from their own entry
    /// point, passing either their own arguments subclass or null.
    /// </summary>
    public class ConsoleService : ServiceBase
    {
        /// <summary>
        /// Shared by every LogMessage overload. Main copies the verbose and quiet flags and the run
        /// mode onto it before any command is processed.
        /// </summary>
        private readonly ConsoleLogger _logger;

        private ConsoleServiceArguments _arguments = null;

        /// <summary>
        /// Set by Main just before ServiceBase.Run. ProcessCommand reads it to decide whether to
        /// drive the service through a ServiceController.
        /// </summary>
        public bool IsRunningAsService { get; set; }

        /// <summary>
        /// Set by Main before the console loop. When true, ProcessCommand calls the lifecycle
        /// overrides directly instead of going through the service control manager.
        /// </summary>
        public bool IsRunningInConsole { get; set; }

        public ConsoleService()
        {
            _logger = new ConsoleLogger();

            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // The service name is the entry executable's file name with its extension, so an entry
            // assembly Tool.exe gives "Tool.exe". The name falls back to "Service" when there is
            // no managed entry assembly.
            ServiceName = (entryAssembly != null ? Path.GetFileName(entryAssembly.Location) : "Service");
        }

        /// <summary>
        /// Returns ExitCode: 0 on success, or 1 after a usage error or any caught exception. A
        /// nonzero value already set by the service is kept.
        /// </summary>
        protected virtual int Main(ConsoleServiceArguments arguments, string[] args)
        {
            // Read once, so the parse-error branch and the mode checks below judge the session the
            // same way.
            bool isUserInteractive = Environment.UserInteractive;

            try
            {
                if (arguments == null)
                {
                    // A null argument means the default flag set is used.
                    arguments = new ConsoleServiceArguments();
                }

                arguments.ParseCommandLine(args);

                _arguments = arguments;

                _logger.Verbose = arguments.Verbose;
                _logger.Quiet = arguments.Quiet;

                _logger.LogMessageSourceName = ServiceName;
            }
            catch (ArgumentException exception)
            {
                // Outside an interactive session, execution falls through from here; because
                // Console is now true, the check below raises InvalidOperationException.
                arguments.Console = true;

                if (isUserInteractive)
                {
                    LogMessage(exception);

                    Console.WriteLine(arguments.ConsoleUsage);

                    // A parse error in an interactive session prints the error and the usage text,
                    // then exits with code 1 without running anything.
                    ExitCode = 1;

                    return ExitCode;
                }
            }

            // Running in the console and installing both need a user session, so both are refused
            // when the process is started by the service control manager.
            if (!isUserInteractive)
            {
                if (arguments.Console)
                {
                    throw new InvalidOperationException("The service can only be run in a console in user interactive mode.");
                }

                if(arguments.Install || arguments.Uninstall)
                {
                    throw new InvalidOperationException("The service can only be installed or uninstalled in user interactive mode.");
                }
            }

            LogMessage(LogMessageSeverity.Verbose, "Argument - Console:    {0}", arguments.Console);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Help:       {0}", arguments.Help);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Quiet:      {0}", arguments.Quiet);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Verbose:    {0}", arguments.Verbose);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Install:    {0}", arguments.Install);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Uninstall:  {0}", arguments.Uninstall);
            LogMessage(LogMessageSeverity.Verbose, "Argument - Terminate:  {0}", arguments.Terminate);

            try
            {
                // Flags are tested in a fixed order: Install, Uninstall, Terminate, Console, and
                // otherwise run as a service. For example, "-i -u" only installs.
                if (arguments.Install)
                {
                    Install(ServiceName);
                }
                else if (arguments.Uninstall)
                {
                    Uninstall(ServiceName);
                }
                else if (arguments.Terminate)
                {
                    Terminate(ServiceName, arguments);
                }
                else if (arguments.Console)
                {
                    IsRunningAsService = false;
                    IsRunningInConsole = true;

                    _logger.IsRunningAsService = IsRunningAsService;
                    _logger.IsRunningInConsole = IsRunningInConsole;

                    if (!arguments.Quiet)
                    {
                        Console.WriteLine(arguments.ConsoleBanner);
                    }

                    // Trace: "START" calls OnStart and returns true, so the prompt appears. Typing
                    // "pause" pauses and prompts again. An empty line or end of input becomes
                    // "EXIT", which calls OnStop and returns false, and that ends the loop.
                    string command = "START";

                    while (!String.IsNullOrEmpty(command))
                    {
                        if (ProcessCommand(command))
                        {
                            Console.Write("> ");

                            command = Console.ReadLine();

                            // Console.ReadLine returns null at end of input, so redirected input
                            // also ends with a clean stop.
                            if (String.IsNullOrEmpty(command))
                            {
                                command = "EXIT";
                            }
                        }
                        else
                        {
                            // A false result from ProcessCommand, returned for STOP, EXIT or by
                            // OnCommand, ends the loop.
                            command = null;
                        }
                    }
                }
                else
                {
                    IsRunningInConsole = false;
                    IsRunningAsService = true;

                    _logger.IsRunningAsService = IsRunningAsService;
                    _logger.IsRunningInConsole = IsRunningInConsole;

                    // Run blocks until the service control manager stops the service.
                    Run(this);
                }
            }
            catch (Exception exception)
            {
                // An exit code the service has already set is kept; only a zero code is turned
                // into the failure code 1.
                if (ExitCode == 0)
                {
                    ExitCode = 1;
                }

                LogMessage(exception);
            }

            return ExitCode;
        }

        /// <summary>
        /// Returns false when the caller should stop reading commands: on empty input, STOP or
        /// EXIT, or when OnCommand returns false.
        /// </summary>
        private bool ProcessCommand(string command)
        {
            if (String.IsNullOrEmpty(command))
            {
                return false;
            }

            LogMessage(LogMessageSeverity.Verbose, "Processing Command: {0}", command);

            ServiceController service = null;

            // A controller is only needed in service mode, where state changes must go through the
            // service control manager; it is disposed before returning.
            if (IsRunningAsService)
            {
                service = new ServiceController(ServiceName);
            }

            bool result = true;

            // Matching ignores case, so "stop", "Stop" and "STOP" behave the same.
            switch (command.ToUpperInvariant())
            {
                case "START":
                    if (IsRunningInConsole)
                    {
                        LogMessage(LogMessageSeverity.Verbose, "Starting service in console");

                        OnStart(null);
                    }
                    else if (IsRunningAsService)
                    {
                        LogMessage(LogMessageSeverity.Verbose, "Service status: {0}. Starting...", service.Status);

                        if (service.Status == ServiceControllerStatus.Stopped)
                        {
                            service.Start();
                            // This waits up to one minute for the new status.
                            // ServiceController.WaitForStatus throws
                            // System.ServiceProcess.TimeoutException if the status is not reached
                            // in time.
                            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                        }
                    }
                    break;


                case "STOP":
                case "EXIT":
                    if (IsRunningInConsole)
                    {
                        LogMessage(LogMessageSeverity.Verbose, "Stopping service in console");

                        OnStop();
                    }
                    else if (IsRunningAsService)
                    {
                        LogMessage(LogMessageSeverity.Verbose, "Service status: {0}. Stopping...", service.Status);

                        // A paused service can also be stopped, so both Running and Paused lead to
                        // Stop.
                        if (service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.Paused)
                        {
                            service.Stop();
                            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                        }
                    }

                    // STOP and EXIT both end the console loop, whichever mode handled them.
                    result = false;
                    break;


                case "PAUSE":
                    // When CanPauseAndContinue is false, PAUSE and the resume commands are
                    // accepted but do nothing, and the loop keeps going.
                    if (CanPauseAndContinue)
                    {
                        if (IsRunningInConsole)
                        {
                            LogMessage(LogMessageSeverity.Verbose, "Pausing service in console");

                            OnPause();
                        }
                        else if (IsRunningAsService)
                        {
                            LogMessage(LogMessageSeverity.Verbose, "Service status: {0}. Pausing...", service.Status);

                            if (service.Status == ServiceControllerStatus.Running)
                            {
                                service.Pause();
                                service.WaitForStatus(ServiceControllerStatus.Paused, TimeSpan.FromMinutes(1));
                            }
                        }
                    }
                    break;


                case "CONTINUE":
                case "RESUME":
                    if (CanPauseAndContinue)
                    {
                        if (IsRunningInConsole)
                        {
                            LogMessage(LogMessageSeverity.Verbose, "Resuming service in console");

                            OnContinue();
                        }
                        else if (IsRunningAsService)
                        {
                            LogMessage(LogMessageSeverity.Verbose, "Service status: {0}. Resuming...", service.Status);

                            if (service.Status == ServiceControllerStatus.Paused)
                            {
                                service.Continue();
                                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                            }
                        }
                    }
                    break;


                default:
                    // Any other text goes to OnCommand, and its result decides whether the console
                    // loop continues.
                    result = OnCommand(command);
                    break;
            }

            service?.Dispose();
            return result;
        }

        /// <summary>
        /// Sealed, so subclasses shape custom commands through GetCommandName and OnCommand
        /// instead. A code mapped to "STOP", for example, reuses the stop handling.
        /// </summary>
        protected sealed override void OnCustomCommand(int command)
        {
            string commandName = GetCommandName(command);

            ProcessCommand(commandName);
        }

        /// <summary>
        /// Registers the entry executable with the service control manager under the given name, as
        /// a manually started service running under LocalSystem.
        /// </summary>
        private void Install(string name)
        {
            using (Installer installer = new Installer())
            {
                installer.Context = new InstallContext();

                // The "assemblypath" parameter tells ServiceInstaller which executable the service
                // should launch.
                installer.Context.Parameters.Add("assemblypath", Assembly.GetEntryAssembly().Location);

                ServiceInstaller serviceInstaller = new ServiceInstaller();
                ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();

                installer.Installers.Add(serviceInstaller);
                installer.Installers.Add(serviceProcessInstaller);

                serviceInstaller.DisplayName = "Test Console";
                serviceInstaller.Description = "This is a TestService";

                // The DisplayNameAttribute and DescriptionAttribute on the concrete type,
                // including inherited ones, replace the default texts set just above.
                object[] customAttributes = GetType().GetCustomAttributes(typeof(DisplayNameAttribute), true);

                if (customAttributes.GetLength(0) != 0)
                {
                    serviceInstaller.DisplayName = (customAttributes[0] as DisplayNameAttribute).DisplayName;
                }

                customAttributes = GetType().GetCustomAttributes(typeof(DescriptionAttribute), true);

                if (customAttributes.GetLength(0) != 0)
                {
                    serviceInstaller.Description = (customAttributes[0] as DescriptionAttribute).Description;
                }

                serviceInstaller.ServiceName = name;

                serviceInstaller.StartType = ServiceStartMode.Manual;
                serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

                System.Collections.Hashtable state = new System.Collections.Hashtable();

                try
                {
                    // Commit only runs after Install succeeds. Any failure prints its message,
                    // rolls back using the same state table, and rethrows to Main, which logs it
                    // and returns exit code 1.
                    installer.Install(state);
                    installer.Commit(state);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);

                    installer.Rollback(state);

                    throw;
                }
            }
        }

        private void Uninstall(string name)
        {
            // Looks up the installed service by name ignoring case, so uninstalling a service that
            // is not installed is logged and returns without an error.
            if (ServiceController.GetServices().Where(sc => sc.ServiceName.ToLower() == name.ToLower()).FirstOrDefault() == null)
            {         
                LogMessage(LogMessageSeverity.InformationLow, "The service {0} is not installed. Nothing to uninstall.", name);   
                return;
            }

            using (ServiceInstaller serviceInstaller = new ServiceInstaller())
            {
                serviceInstaller.Context = new InstallContext();

                serviceInstaller.ServiceName = name;

                // The InstallContext assigned above must be in place before Uninstall is called; a
                // null saved state is passed because no install state is kept.
                serviceInstaller.Uninstall(null);
            }
        }

        private void Terminate(string name, ConsoleServiceArguments arguments)
        {
        }

        /// <summary>
        /// The default accepts any unknown command and keeps the console loop running.
        /// </summary>
        protected virtual bool OnCommand(string command)
        {
            return true;
        }

        /// <summary>
        /// The default turns the numeric custom-command code into its decimal text; for example,
        /// 130 becomes "130", which then reaches OnCommand unless an override maps it to a known
        /// name.
        /// </summary>
        protected virtual string GetCommandName(int command)
        {
            return command.ToString();
        }

        /// <summary>
        /// Opens the executable's configuration file on every call and returns null when the
        /// appSettings section or the key is missing.
        /// </summary>
        protected string GetAppSetting(string key)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config != null)
            {
                AppSettingsSection appSettingsSection = config.GetSection("appSettings") as AppSettingsSection;
                if (appSettingsSection != null && appSettingsSection.Settings.AllKeys.Contains(key))
                {
                    return appSettingsSection.Settings[key].Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Only updates a key that already exists; an unknown key is ignored. After saving,
        /// RefreshSection makes later ConfigurationManager.AppSettings reads see the new value.
        /// </summary>
        protected void SetAppSetting(string key, string value)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings.AllKeys.Contains(key))
            {
                config.AppSettings.Settings[key].Value = value;
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        /// <summary>
        /// Every overload below ends in the last one. The defaults are: forceEventLog false, event
        /// id 0, severity Error for exceptions and InformationLow for format strings.
        /// </summary>
        protected void LogMessage(Exception error)
        {
            LogMessage(LogMessageSeverity.Error, 0, error);
        }

        protected void LogMessage(LogMessageSeverity severity, Exception error)
        {
            LogMessage(severity, 0, error);
        }

        protected void LogMessage(bool forceEventLog, LogMessageSeverity severity, Exception error)
        {
            LogMessage(forceEventLog, severity, 0, error);
        }

        protected void LogMessage(LogMessageSeverity severity, int eventId, Exception error)
        {
            LogMessage(false, severity, eventId, error);
        }

        protected void LogMessage(bool forceEventLog, LogMessageSeverity severity, int eventId, Exception error)
        {
            string message = null;

            if (error != null)
            {
                // The full ToString text is used, including the exception type, inner exceptions
                // and stack trace. A null exception gives a null message.
                message = error.ToString();
            }

            LogMessage(forceEventLog, severity, eventId, message, null);
        }

        protected void LogMessage(string format, params object[] args)
        {
            LogMessage(LogMessageSeverity.InformationLow, 0, format, args);
        }

        protected void LogMessage(LogMessageSeverity severity, string format, params object[] args)
        {
            LogMessage(severity, 0, format, args);
        }

        protected void LogMessage(bool forceEventLog, LogMessageSeverity severity, string format, params object[] args)
        {
            LogMessage(forceEventLog, severity, 0, format, args);
        }

        protected void LogMessage(LogMessageSeverity severity, int eventId, string format, params object[] args)
        {
            LogMessage(false, severity, eventId, format, args);
        }

        /// <summary>
        /// The only overload that reaches the logger; all the others fill in defaults and forward
        /// to it.
        /// </summary>
        protected void LogMessage(bool forceEventLog, LogMessageSeverity severity, int eventId, string format, params object[] args)
        {
            _logger.LogMessage(forceEventLog, severity, eventId, format, args);
        }
    }
}
