/*
 * Starts a hidden, windowless process and, when asked, waits for it and returns its exit code.
 */
namespace InstallerCustomActions.Common.WindowsFeatures
{
    using System.Diagnostics;

    public class ExecuteProcess : IExecuteProcess
    {
        /// <summary>
        /// Returns the exit code only when waitForExit is true and Process.Start returned a
        /// process; otherwise it returns -1, which a caller cannot tell apart from a real exit code
        /// of -1. Disposing the Process object does not end the child, so a process that is not
        /// waited on keeps running.
        /// </summary>
        public int Start(string exe, string args, bool waitForExit, string workingDirectory = null)
        {
            var startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = exe,
                    Arguments = !string.IsNullOrEmpty(args) ? args : string.Empty,
                };
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                startInfo.WorkingDirectory = workingDirectory;
            }
            using (var process = Process.Start(startInfo))
            {
                if (process != null && waitForExit)
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
                return -1;
            }
        }
    }
}
