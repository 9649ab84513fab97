/*
 * Inspects and changes the log4net configuration at runtime: it lists logger names, sets a level
 * on one logger or on the root, and writes a message at a level given by name. A level name is
 * upper-cased and looked up in the repository's LevelMap, and a logger is matched by name ignoring
 * case. Errors are caught: GetLoggers returns null, and the other two methods log a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Garbenia.EAC.Utilities.Log
{
    public class LogConfiguration : Logger, ILogConfiguration
    {
        /// <summary>
        /// Used only in log text when loggerName is null.
        /// </summary>
        private static readonly string Root = "Root";

        public List<string> GetLoggers()
        {
            try
            {
                // Names are sorted alphabetically; an exception gives null rather than an empty
                // list.
                return LogManager.GetCurrentLoggers().Select(l => l.Logger.Name).OrderBy(n => n).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void ChangeLogLevel(string levelName, string loggerName)
        {
            try
            {
                Log.Info("Change Log Level for " + (loggerName ?? Root) + ", to " + levelName);

                var hierarchy = LogManager.GetRepository() as Hierarchy;
                // E.g. "info" becomes "INFO"; an unknown name returns null from LevelMap and
                // throws here, which the catch below logs as a warning.
                var level = hierarchy.LevelMap[levelName.ToUpper()] ?? throw new ArgumentException("Unknown log level " + levelName, nameof(levelName));

                // A null or empty name targets the root; a name that matches no current logger
                // changes nothing.
                if (!string.IsNullOrEmpty(loggerName))
                {
                    var changeLogger = hierarchy.GetCurrentLoggers().FirstOrDefault(l => l.Name.Equals(loggerName, StringComparison.InvariantCultureIgnoreCase)) as log4net.Repository.Hierarchy.Logger;
                    if (changeLogger != null)
                        changeLogger.Level = level;
                }
                else
                    hierarchy.Root.Level = level;

                // Notifies listeners on the hierarchy that a level has changed.
                hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Warn("ChangeLogLevel exception:", ex);
            }
        }

        public void LogMessage(string levelName, string loggerName, string message)
        {
            try
            {
                Log.Verbose("Writing Log Message for " + (loggerName ?? Root) + ", to " + levelName);

                var hierarchy = LogManager.GetRepository() as Hierarchy;
                // No null check here, unlike ChangeLogLevel, so an unknown level name is passed on
                // as null.
                var level = hierarchy.LevelMap[levelName.ToUpper()];

                // A logger name that matches nothing writes no message.
                if (!string.IsNullOrEmpty(loggerName))
                {
                    var modLogger = hierarchy.GetCurrentLoggers().FirstOrDefault(l => l.Name.Equals(loggerName, StringComparison.InvariantCultureIgnoreCase)) as log4net.Repository.Hierarchy.Logger;
                    if (modLogger != null)
                        modLogger.Log(level, message, null);
                }
                else
                {
                    hierarchy.Root.Log(level, message, null);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("LogMessage exception:", ex);
            }
        }
    }
}
