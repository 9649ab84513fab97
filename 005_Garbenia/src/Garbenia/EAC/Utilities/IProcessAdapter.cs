/*
 * Mirrors the Process lookup, start, close, kill and wait calls behind an interface. WaitForExit
 * takes a timeout in milliseconds, matching Process.WaitForExit(int).
 */
using System.Diagnostics;

namespace Garbenia.EAC.Utilities
{
    public interface IProcessAdapter
    {
        Process[] GetProcesses();
        Process[] GetProcesses(string machineName);
        Process[] GetProcessesByName(string processName, string machineName);
        Process[] GetProcessesByName(string processName);

        Process GetProcessById(int processId);
        Process GetProcessById(int processId, string machineName);

        void Close(Process p);
        bool CloseMainWindow(Process p);

        void Kill(Process p);

        Process Start(string fileName, string arguments);

        bool WaitForExit(Process p, int milliseconds);
    }
}
