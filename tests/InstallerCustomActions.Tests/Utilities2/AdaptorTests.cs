/*
 * Checks the thin adaptors over timers, the thread pool, the clock, processes, service control,
 * files, directory security and assembly information. Several tests start real operating-system
 * processes or timers. They depend on sh and sleep being found on PATH and on short sleeps for
 * timing, so a very slow host can upset them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Garbenia.EAC.Utilities;
using Garbenia.EAC.Utilities.AssemblyInfo;
using Garbenia.EAC.Utilities.IO;
using Garbenia.EAC.Utilities.Security;
using Garbenia.EAC.Utilities.Threading;
using Garbenia.EAC.Utilities.Time;
using Garbenia.EAC.Utilities.Timers;
using log4net;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class AdaptorTests
    {
        [Fact]
        public void Timer_thread_pool_and_clock_adaptors_run_work_and_tell_UTC_time()
        {
            var fired = 0;
            var queued = new ManualResetEventSlim();
            // The interval is 20 ms, and with AutoReset off the timer should fire only once.
            var timer = new TimerAdaptorFactory().Create(20);
            timer.AutoReset = false;
            timer.Elapsed += (sender, e) => Interlocked.Increment(ref fired);

            timer.Start();
            // QueueUserWorkItem must report the work as queued. The 5-second wait keeps a lost
            // work item from hanging the test.
            Assert.True(new ThreadPoolAdaptor().QueueUserWorkItem(state => queued.Set()));
            Assert.True(queued.Wait(5000));
            // 300 ms covers many 20 ms intervals, so a timer that kept firing would show a count
            // above 1.
            Thread.Sleep(300);

            Assert.Equal(1, fired);
            Assert.Equal(DateTimeKind.Utc, new DateTimeAdaptor().GetNowAsUtc().Kind);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-5)]
        public void TimerAdaptor_refuses_an_interval_that_is_not_positive(double interval)
        {
            // Zero and negative intervals are rejected when the timer is created.
            Assert.Throws<ArgumentException>(() => new TimerAdaptorFactory().Create(interval));
        }

        [Fact]
        public void ProcessAdapter_starts_finds_waits_for_and_kills_a_process()
        {
            var processes = new ProcessAdapter();
            // sh exits at once with code 3, while sleep keeps running for 30 seconds and can be
            // caught still alive.
            var exiting = processes.Start("sh", "-c \"exit 3\"");
            var sleeping = processes.Start("sleep", "30");

            Assert.True(processes.WaitForExit(exiting, 10000));
            Assert.Equal(3, exiting.ExitCode);
            // After only 100 ms the sleeping process is still running, so the wait returns false.
            Assert.False(processes.WaitForExit(sleeping, 100));
            Assert.Equal(sleeping.Id, processes.GetProcessById(sleeping.Id).Id);
            // After Kill, waiting must succeed well within the 10-second limit.
            processes.Kill(sleeping);
            Assert.True(processes.WaitForExit(sleeping, 10000));
            // Both processes are closed to release their handles.
            processes.Close(exiting);
            processes.Close(sleeping);
        }

        [Fact]
        public void ServiceControllerWrapper_logs_its_creation_before_Monos_ServiceController_throws()
        {
            var appender = LoggingTests.Attach("Utilities2.Services");

            // The ServiceController argument is built before the wrapper runs, so the
            // NotImplementedException is raised inside the wrapper's constructor. The single
            // logged event shows it logs before that throw.
            var error = Record.Exception(() => new ServiceControllerWrapper(LogManager.GetLogger("Utilities2.Services"),
                new System.ServiceProcess.ServiceController("Utilities2NoSuchService")));

            Assert.IsType<NotImplementedException>(error);
            Assert.Equal("creating service controller wrapper.", appender.GetEvents().Single().RenderedMessage);
        }

        [Fact]
        public void FileAdapter_writes_and_reads_text_through_the_retrying_calls()
        {
            var path = Path.Combine(TestEnvironment.NewFolder(), "doors.txt");
            var files = new FileAdapter();

            files.WriteAllTextWithRetry(path, "door 1");
            Assert.Equal("door 1", files.ReadAllTextWithRetry(path));
            using (var writer = files.CreateTextWithRetry(path))
                writer.Write("door 2");
            using (var reader = files.OpenTextWithRetry(path))
                Assert.Equal("door 2", reader.ReadToEnd());
        }

        /// <summary>
        /// The rows trace the retry rule. Two in-use failures lead to three calls, success and two
        /// handled events. Endless in-use failures stop at 10 calls with the error passed on. A
        /// different IOException gets one call, no retry and no event. Only the text of the in-use
        /// message tells the two failures apart.
        /// </summary>
        [Theory]
        [InlineData(2, true, 3, 2)]
        [InlineData(int.MaxValue, true, 10, 10)]
        [InlineData(int.MaxValue, false, 1, 0)]
        public void FileActionWithRetry_retries_only_a_file_in_use_and_at_most_10_times(int failures, bool inUse, int calls, int handled)
        {
            var files = new FileAdapter();
            int called = 0, raised = 0;
            files.FileInUseExceptionHandled += (sender, e) => raised++;
            var message = inUse
                ? "The process cannot access the file 'doors.txt' because it is being used by another process."
                : "Disk full.";

            var error = Record.Exception(() => files.FileActionWithRetry(() =>
            {
                if (++called <= failures) throw new IOException(message);
                return "done";
            }));

            // The action succeeds exactly when it stops failing before the calls run out.
            Assert.Equal(failures < calls, error == null);
            Assert.Equal(calls, called);
            Assert.Equal(handled, raised);
        }

        [Fact]
        public void DirectorySecurityAdapter_adds_and_lists_access_rules()
        {
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // The security object is built in memory, so no real folder is touched.
            var security = new DirectorySecurityAdapter(new DirectorySecurity());

            security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.Read, AccessControlType.Allow));

            // Asking for explicit rules only, without inherited ones, leaves just the rule added
            // above.
            var rule = (FileSystemAccessRule)security.GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<object>().Single();
            Assert.Equal(everyone, rule.IdentityReference);
            Assert.Equal(AccessControlType.Allow, rule.AccessControlType);
        }

        [Fact]
        public void GarbeniaAssemblyInformation_describes_the_utilities_assembly()
        {
            var name = typeof(GarbeniaAssemblyInformation).Assembly.GetName();

            Assert.Equal("Garbenia.EAC.Utilities", GarbeniaAssemblyInformation.AssemblyName.Name);
            // The reported version must match the Utilities assembly's own version, part by part.
            Assert.Equal(name.Version, GarbeniaAssemblyInformation.AssemblyVersion);
            Assert.Equal(new[] { name.Version.Major, name.Version.Minor, name.Version.Build },
                new[] { GarbeniaAssemblyInformation.AssemblyMajorVersion, GarbeniaAssemblyInformation.AssemblyMinorVersion, GarbeniaAssemblyInformation.AssemblyBuildNumber });
            Assert.Equal("Copyright &copy; 2015 Contoso All rights reserved.", GarbeniaAssemblyInformation.Copyright);
        }
    }
}
