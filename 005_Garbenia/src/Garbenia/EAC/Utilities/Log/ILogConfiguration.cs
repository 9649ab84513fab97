using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Log
{
    /// <summary>
    /// Lists log4net loggers, changes their levels and writes messages on them at run time.
    /// </summary>
    public interface ILogConfiguration
    {
        List<string> GetLoggers();
        void ChangeLogLevel(string levelName, string loggerName);
        void LogMessage(string levelName, string loggerName, string message);
    }
}
