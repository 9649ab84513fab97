/*
 * Tests the log4net-based helpers: LogConfiguration changing levels and writing through named
 * loggers, the TIMING and NOTES extensions once those levels are registered, and ConsoleLogger's
 * routing to the console or, as a service, to the event log. Events are captured by attaching a
 * MemoryAppender to a named logger. The extra-level test runs in its own AppDomain so its
 * level-map changes stay there.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Garbenia.EAC.Utilities.Application;
using Garbenia.EAC.Utilities.Diagnostics;
using Garbenia.EAC.Utilities.Log;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class LoggingTests
    {
        /// <summary>
        /// log4net treats a repository not marked as configured as disabled, so Configured is set
        /// first or no event would reach the appender. The appender is added to the named logger
        /// and returned so its events can be read.
        /// </summary>
        internal static MemoryAppender Attach(string loggerName)
        {
            ((Hierarchy)LogManager.GetRepository()).Configured = true;
            var appender = new MemoryAppender();
            ((Logger)LogManager.GetLogger(loggerName).Logger).AddAppender(appender);
            return appender;
        }

        [Fact]
        public void LogConfiguration_changes_a_loggers_level_at_run_time_and_writes_on_it()
        {
            var appender = Attach("Utilities2.Doors");
            var config = new LogConfiguration();

            // The level and logger names are given in lower case while later writes use mixed and
            // upper case, so both lookups ignore case.
            config.ChangeLogLevel("warn", "utilities2.doors");
            config.LogMessage("info", "Utilities2.Doors", "below the level");
            config.LogMessage("error", "UTILITIES2.DOORS", "written");
            // Writing to a logger that does not exist neither logs anything nor creates it, as
            // GetLoggers shows afterwards.
            config.LogMessage("error", "Utilities2.NoSuchLogger", "lost");

            Assert.Equal(Level.Warn, ((Logger)LogManager.GetLogger("Utilities2.Doors").Logger).Level);
            // Only the error survives: the info message is below Warn, and the third message went
            // to an unknown logger.
            Assert.Equal(new[] { "written" }, appender.GetEvents().Select(e => e.RenderedMessage));
            Assert.Contains("Utilities2.Doors", config.GetLoggers());
            Assert.DoesNotContain("Utilities2.NoSuchLogger", config.GetLoggers());
        }

        [Fact]
        public void LogConfiguration_logs_a_bad_level_name_as_a_warning_instead_of_throwing()
        {
            var logger = (Logger)LogManager.GetLogger("Utilities2.Gates").Logger;
            logger.Level = Level.Info;
            // Attaching to the logger named after LogConfiguration captures the warning it writes
            // about its own failure.
            var warnings = Attach(typeof(LogConfiguration).FullName);

            // A null level name makes the change fail; the exception is logged as a warning and
            // the logger keeps its earlier Info level.
            new LogConfiguration().ChangeLogLevel(null, "Utilities2.Gates");

            Assert.Equal(Level.Info, logger.Level);
            Assert.Contains(warnings.GetEvents(), e => e.Level == Level.Warn && e.RenderedMessage.StartsWith("ChangeLogLevel exception"));
        }

        [Fact]
        public void Extra_TIMING_and_NOTES_levels_log_once_registered_in_a_fresh_repository()
        {
            // The new domain reuses the current setup so the test assemblies load the same way. It
            // has its own log4net repository, so the added levels do not reach other tests.
            var domain = AppDomain.CreateDomain("Utilities2.Log", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(LogExtraLevels);

                // The results come back through domain data as a plain string array, because the
                // log events stay inside the other domain.
                var messages = (string[])domain.GetData("messages");
                // The timed call's own duration depends on the machine's load: only its form is fixed.
                Assert.Matches(@"^TIMING TimedCall\(\): 0:0\d\.\d\d$", messages[1]);
                // All entries except the timed call's are compared exactly. The two suppressed
                // messages must be absent.
                Assert.Equal(new[] { "TIMING Open(): 1:15.45", "TIMING 3 doors", "NOTES note" }, messages.Where((m, i) => i != 1));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void LogExtraLevels()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            // Both values lie between log4net's Info and Warn. They are written while the logger
            // is at Info, and TIMING is dropped once the logger is raised to Warn.
            hierarchy.LevelMap.Add("TIMING", 45000);
            hierarchy.LevelMap.Add("NOTES", 42000);
            var appender = Attach("Utilities2.Timed");
            var log = LogManager.GetLogger("Utilities2.Timed");
            ((Logger)log.Logger).Level = Level.Info;
            var start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // 75456 ms is 1 minute 15.456 seconds and is expected as 1:15.45, so the hundredths
            // are cut rather than rounded. The name is written followed by empty parentheses.
            log.Timing("Open", start, start.AddMilliseconds(75456));
            TimedCall(log);
            log.TimingFormat("{0} doors", 3);
            log.Notes("note");
            // Verbose lies below Info, so this message is dropped.
            log.Verbose("below the level");
            ((Logger)log.Logger).Level = Level.Warn;
            log.Timing("above the level");

            AppDomain.CurrentDomain.SetData("messages", appender.GetEvents().Select(e => e.Level.Name + " " + e.RenderedMessage).ToArray());
        }

        /// <summary>
        /// Inlining is blocked so this method stays its own stack frame. The expected message names
        /// TimedCall even though only a start time is passed, so Timing takes the name from its
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TimedCall(ILog log)
        {
            log.Timing(DateTime.UtcNow);
        }

        [Fact]
        public void ConsoleLogger_writes_an_exception_to_the_console_with_its_braces_as_text()
        {
            var logger = new ConsoleLogger { IsRunningInConsole = true, LogMessageSourceName = "Doors" };

            // The exception message contains a format placeholder, and the expected output keeps
            // it literally, so the text is not used as a format string. An exception is written
            // with id 0 after a time stamp with milliseconds.
            var output = Output.Of(() => logger.LogMessage(new InvalidOperationException("boom {0}")));

            Assert.Matches(@"^\[\d\d:\d\d:\d\d\.\d{3}\] Doors \(0\): System.InvalidOperationException: boom \{0\}", output);
        }

        [Theory]
        [InlineData(LogMessageSeverity.Verbose, false, false, false)]
        [InlineData(LogMessageSeverity.Verbose, true, false, true)]
        [InlineData(LogMessageSeverity.InformationLow, false, true, false)]
        [InlineData(LogMessageSeverity.Error, false, true, true)]
        public void ConsoleLogger_hides_verbose_unless_asked_and_lower_severities_when_quiet(LogMessageSeverity severity, bool verbose, bool quiet, bool shown)
        {
            var logger = new ConsoleLogger { IsRunningInConsole = true, Verbose = verbose, Quiet = quiet, LogMessageSourceName = "Doors" };

            var output = Output.Of(() => logger.LogMessage(severity, 7, "door {0} open", 3));

            Assert.Equal(shown, output.Contains("Doors (7): door 3 open"));
        }

        [Fact]
        public void ConsoleLogger_writes_every_severity_to_the_event_log_when_running_as_a_service()
        {
            var store = TestEnvironment.NewFolder();
            var logger = new ConsoleLogger { IsRunningAsService = true, LogMessageSourceName = "Utilities2Doors" };
            // Mono's local event log type stores entries as files under the given folder, which
            // the test then reads. The variable is cleared in finally so later tests get the
            // default.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            string output;
            try
            {
                output = Output.Of(() => logger.LogMessage(LogMessageSeverity.Verbose, 9, "door {0} open", 3));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }

            // Running as a service, nothing goes to the console, and even a Verbose message
            // reaches the event log with its id and formatted text.
            Assert.Equal("", output);
            var entry = File.ReadAllText(Directory.GetFiles(store, "*.log", SearchOption.AllDirectories).Single());
            Assert.Contains("InstanceID: 9", entry);
            Assert.Contains("EntryType: 4", entry);
            Assert.Contains("door 3 open", entry);
        }
    }
}
