/*
 * Adds ILog extension methods for three levels: TIMING and NOTES, looked up by name in the default
 * repository when the class initialises, and the built-in Verbose level. Each method first checks
 * that its level is enabled, so formatting and stack walking are skipped when it is off. It then
 * logs through the underlying ILogger and passes this class as the stack-boundary type, so log4net
 * location info points to the caller. The Timing overloads write the elapsed time as minutes,
 * seconds and hundredths.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Garbenia.EAC.Utilities.Log
{
    public static class SecurityExtensions
    {
        #region Timing

        /// <summary>
        /// Looked up once in the static initialiser, so TIMING has to be in the repository's level
        /// map before this class is first used; otherwise null is stored.
        /// </summary>
        private static readonly Level TimingLevel = LogManager.GetRepository().LevelMap["TIMING"];
        public static bool IsTimingEnabled(this ILog log)
        {
            return log.Logger.IsEnabledFor(TimingLevel);
        }

        public static void Timing(this ILog log, DateTime startTime)
        {
            if (!IsTimingEnabled(log)) return;

            // Frame 1 is the method that called this overload, so the message names the timed
            // method.
            var callingMethod = new StackTrace().GetFrame(1).GetMethod().Name;
            Timing(log, callingMethod, startTime);
        }

        public static void Timing(this ILog log, string callingMethod, DateTime startTime)
        {
            if (!IsTimingEnabled(log)) return;

            // startTime must be UTC because it is subtracted from DateTime.UtcNow. E.g. 83.456 s
            // elapsed gives "Foo(): 1:23.45"; the "m" format shows only the minutes component, so
            // hours do not appear.
            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, TimingLevel, $"{callingMethod}(): {DateTime.UtcNow.Subtract(startTime):m\\:ss\\.ff}", null);
        }

        public static void Timing(this ILog log, string callingMethod, DateTime startTime, DateTime endTime)
        {
            if (!IsTimingEnabled(log)) return;

            // Uses the supplied end time instead of the current time, with the same format.
            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, TimingLevel, $"{callingMethod}(): {endTime.Subtract(startTime):m\\:ss\\.ff}", null);
        }

        public static void Timing(this ILog log, string message, Exception exception = null)
        {
            if (!IsTimingEnabled(log)) return;

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, TimingLevel, message, exception);
        }

        public static void TimingFormat(this ILog log, string message, params object[] args)
        {
            if (!IsTimingEnabled(log)) return;

            // string.Format throws FormatException if the placeholders do not match args, but it
            // runs only when the level is enabled.
            var formattedMessage = string.Format(message, args);

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, TimingLevel, formattedMessage, null);
        }

        #endregion Timing

        #region Notes

        /// <summary>
        /// Same one-time lookup as TimingLevel, using the name NOTES.
        /// </summary>
        private static readonly Level NotesLevel = LogManager.GetRepository().LevelMap["NOTES"];

        public static bool IsNotesEnabled(this ILog log)
        {
            return log.Logger.IsEnabledFor(NotesLevel);
        }

        public static void Notes(this ILog log, string message, Exception exception = null)
        {
            if (!IsNotesEnabled(log)) return;

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, NotesLevel, message, exception);
        }

        public static void NotesFormat(this ILog log, string message, params object[] args)
        {
            if (!IsNotesEnabled(log)) return;

            var formattedMessage = string.Format(message, args);

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, NotesLevel, formattedMessage, null);
        }

        #endregion Notes

        #region Verbose

        public static bool IsVerboseEnabled(this ILog log)
        {
            // Uses log4net's built-in Verbose level, so no lookup is needed.
            return log.Logger.IsEnabledFor(Level.Verbose);
        }

        public static void Verbose(this ILog log, string message, Exception exception = null)
        {
            if (!IsVerboseEnabled(log)) return;

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Verbose, message, exception);
        }

        public static void VerboseFormat(this ILog log, string message, params object[] args)
        {
            if (!IsVerboseEnabled(log)) return;

            var formattedMessage = string.Format(message, args);

            log.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Verbose, formattedMessage, null);
        }

        #endregion Verbose
    }
}
