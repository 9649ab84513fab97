/*
 * Declares the flags read by ConsoleService.Main. Each flag is bound by a CommandLineArgument
 * attribute to a long name and a one-letter short form, and the base CommandLineArguments class
 * fills them in ParseCommandLine. Because all of them are flags, naming one sets it to true and
 * leaving it out keeps it false. Main gives Install precedence, then Uninstall, Terminate and
 * Console, and runs under the service control manager when none of them is set.
 */
namespace Garbenia.EAC.Utilities.Application
{
    public class ConsoleServiceArguments : CommandLineArguments
    {
        [CommandLineArgument("console", ShortForm = 'c', IsFlag = true, Description = "Indicates whether the program will run under the Windows Service Environment or in a Console Window")]
        public bool Console
        {
            get;
            set;
        }

        [CommandLineArgument("install", ShortForm = 'i', IsFlag = true, Description = "Installs the service in the Windows Service Registry and exits")]
        public bool Install
        {
            get;
            set;
        }

        [CommandLineArgument("uninstall", ShortForm = 'u', IsFlag = true, Description = "Uninstalls the service from the Windows Service Registry and exits")]
        public bool Uninstall
        {
            get;
            set;
        }

        [CommandLineArgument("terminate", ShortForm = 't', IsFlag = true, Description = "Stops all running instances of the application")]
        public bool Terminate
        {
            get;
            set;
        }

        [CommandLineArgument("verbose", ShortForm = 'v', IsFlag = true, Description = "Turns on verbose (diagnostic) output")]
        public bool Verbose
        {
            get;
            set;
        }

        /// <summary>
        /// When set, Main skips the console banner and passes the flag on to the logger.
        /// </summary>
        [CommandLineArgument("quiet", ShortForm = 'q', IsFlag = true, Description = "Supresses all output (except fatal errors)")]
        public bool Quiet
        {
            get;
            set;
        }
    }
}
