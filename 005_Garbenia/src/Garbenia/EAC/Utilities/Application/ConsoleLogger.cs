/*
 * Writes formatted log messages to the console, the Windows event log, or both, depending on flags
 * set on the instance. Every overload funnels into the five-argument string version: the string
 * overloads default to InformationLow, the single-exception overload to Error, event id to 0 and
 * forcing to false. Exception overloads log error.ToString(). Console output is filtered by
 * Verbose and Quiet and colored by severity. Event log writes happen when running as a service or
 * when forced, and their failures are ignored.
 */
using System;
using System.Diagnostics;
using Garbenia.EAC.Utilities.Diagnostics;

namespace Garbenia.EAC.Utilities.Application
{
    /// <summary>
    /// All flags start false and the source name null, so nothing is written until
    /// IsRunningInConsole or IsRunningAsService is set, or a call forces the event log.
    /// </summary>
    public class ConsoleLogger
    {
        public bool IsRunningAsService { get; set; }
        public bool IsRunningInConsole { get; set; }
        public bool Verbose { get; set; }
        public bool Quiet { get; set; }
        /// <summary>
        /// Used both as the label in console lines and as the event log source name.
        /// </summary>
        public string LogMessageSourceName { get; set; }

        public void LogMessage(Exception error)
        {
            LogMessage(LogMessageSeverity.Error, 0, error);
        }
        public void LogMessage(LogMessageSeverity severity, Exception error)
        {
            LogMessage(severity, 0, error);
        }
        public void LogMessage(bool forceEventLog, LogMessageSeverity severity, Exception error)
        {
            LogMessage(forceEventLog, severity, 0, error);
        }
        public void LogMessage(LogMessageSeverity severity, int eventId, Exception error)
        {
            LogMessage(false, severity, eventId, error);
        }
        public void LogMessage(bool forceEventLog, LogMessageSeverity severity, int eventId, Exception error)
        {
            string errorMessage = null;
            if (error != null)
            {
                errorMessage = error.ToString();
            }
            // Passing the text as the argument to "{0}" keeps braces in the exception text from
            // being read as format items; a null error logs an empty message.
            LogMessage(forceEventLog, severity, eventId, "{0}", errorMessage);
        }

        public void LogMessage(string format, params object[] args)
        {
            LogMessage(LogMessageSeverity.InformationLow, 0, format, args);
        }
        public void LogMessage(LogMessageSeverity severity, string format, params object[] args)
        {
            LogMessage(severity, 0, format, args);
        }
        public void LogMessage(bool forceEventLog, LogMessageSeverity severity, string format, params object[] args)
        {
            LogMessage(forceEventLog, severity, 0, format, args);
        }
        public void LogMessage(LogMessageSeverity severity, int eventId, string format, params object[] args)
        {
            LogMessage(false, severity, eventId, format, args);
        }
        public void LogMessage(bool forceEventLog, LogMessageSeverity severity, int eventId, string format, params object[] args)
        {
            // string.Format throws on a null argument array, which a caller can pass explicitly.
            if (args == null)
            {
                args = new object[0];
            }
            if (IsRunningInConsole)
            {
                // Relies on the enum's numeric order: anything at or above Verbose needs Verbose
                // on, and with Quiet on, anything at or above Warning is dropped. Returning here
                // also skips the event log branch below.
                var loggingSeverity = ((int)severity);
                if (loggingSeverity >= (int)LogMessageSeverity.Verbose && !Verbose) return;
                if (loggingSeverity >= (int)LogMessageSeverity.Warning && Quiet) return;
                // The previous color is restored so later console output is unaffected.
                var savedColor = Console.ForegroundColor;
                Console.ForegroundColor = ToConsoleColor(severity);
                // Produces lines like "[09:05:03.042] Src (0): message", using local time to the
                // millisecond.
                Console.WriteLine(string.Format("[{0}] {1} ({2}): {3}", DateTime.Now.ToString("HH:mm:ss.fff"), LogMessageSourceName, eventId, string.Format(format, args)));
                Console.ForegroundColor = savedColor;
            }
            if (IsRunningAsService | forceEventLog)
            {
                // Any exception from writing the entry is swallowed, so logging never fails the
                // caller.
                try
                {
                    var type = ToEventLogEntryType(severity);
                    EventLog.WriteEntry(LogMessageSourceName, string.Format(format, args), type, eventId);
                }
                catch { }
            }
        }

        private EventLogEntryType ToEventLogEntryType(LogMessageSeverity severity)
        {
            // Error and Critical both map to Error; severities not listed, including the
            // Information levels and Verbose, fall back to Information.
            switch (severity)
            {
                case LogMessageSeverity.Error:
                case LogMessageSeverity.Critical:
                    return EventLogEntryType.Error;
                case LogMessageSeverity.Warning:
                    return EventLogEntryType.Warning;

                case LogMessageSeverity.FailureAudit:
                    return EventLogEntryType.FailureAudit;
                case LogMessageSeverity.SuccessAudit:
                    return EventLogEntryType.SuccessAudit;
            }
            return EventLogEntryType.Information;
        }

        private ConsoleColor ToConsoleColor(LogMessageSeverity severity)
        {
            // Severities without a case fall back to White.
            switch (severity)
            {
                case LogMessageSeverity.Critical:
                    return ConsoleColor.Red;
                case LogMessageSeverity.Error:
                    return ConsoleColor.DarkRed;
                case LogMessageSeverity.Warning:
                    return ConsoleColor.Yellow;

                case LogMessageSeverity.FailureAudit:
                    return ConsoleColor.DarkMagenta;
                case LogMessageSeverity.SuccessAudit:
                    return ConsoleColor.DarkGreen;

                case LogMessageSeverity.InformationHigh:
                    return ConsoleColor.White;
                case LogMessageSeverity.InformationMedium:
                    return ConsoleColor.Gray;
                case LogMessageSeverity.InformationLow:
                    return ConsoleColor.DarkGray;

                case LogMessageSeverity.Verbose:
                    return ConsoleColor.DarkCyan;
            }
            return ConsoleColor.White;
        }
    }
}
