/*
 * Thin instance wrappers over the static and instance members of System.Diagnostics.Process,
 * exposed through IProcessAdapter so callers can swap in a substitute. Each method forwards its
 * arguments unchanged and returns the framework result, and any exception from Process passes
 * straight through to the caller.
 */
using System.Diagnostics;

namespace Garbenia.EAC.Utilities
{
    public class ProcessAdapter : IProcessAdapter
    {
        public Process[] GetProcesses()
        {
            return Process.GetProcesses();
        }

        public Process[] GetProcesses(string machineName)
        {
            return Process.GetProcesses(machineName);
        }

        public Process[] GetProcessesByName(string processName, string machineName)
        {
            return Process.GetProcessesByName(processName, machineName);
        }

        public Process[] GetProcessesByName(string processName)
        {
            return Process.GetProcessesByName(processName);
        }

        public Process GetProcessById(int processId)
        {
            return Process.GetProcessById(processId);
        }

        public Process GetProcessById(int processId, string machineName)
        {
            return Process.GetProcessById(processId, machineName);
        }

        /// <summary>
        /// Close releases this object's resources only; Kill, below, is the method that ends the
        /// process.
        /// </summary>
        public void Close(Process p)
        {
            p.Close();
        }

        /// <summary>
        /// Returns the framework's result, which is false when no close message could be sent.
        /// </summary>
        public bool CloseMainWindow(Process p)
        {
            return p.CloseMainWindow();
        }

        public void Kill(Process p)
        {
            p.Kill();
        }

        public Process Start(string fileName, string arguments)
        {
            return Process.Start(fileName, arguments);
        }

        /// <summary>
        /// Returns false if the process is still running after the given number of milliseconds.
        /// </summary>
        public bool WaitForExit(Process p, int milliseconds)
        {
            return p.WaitForExit(milliseconds);
        }
    }
}
