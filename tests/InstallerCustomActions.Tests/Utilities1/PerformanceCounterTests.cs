/*
 * Checks that the perfmon custom actions and PerformanceCounterMetricReporter create and remove
 * the reporter's default counter category. The first test expects the category to be absent at the
 * start, so a category left by an earlier run makes it fail before the actions even run.
 */
using System.Diagnostics;
using Garbenia.EAC.Utilities.Diagnostics;
using Garbenia.EAC.Utilities.Diagnostics.Metrics;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities1
{
    public class PerformanceCounterTests
    {
        /// <summary>
        /// Both tests use the same category, so they rely on the assembly-wide setting that runs
        /// tests one at a time.
        /// </summary>
        private const string Category = PerformanceCounterMetricReporter.DefaultCategoryName;

        [Fact]
        public void AddPerformanceCategories_then_DeletePerformanceCategories_creates_and_removes_the_category()
        {
            var session = TestEnvironment.NewSession();
            Assert.False(PerformanceCounterCategory.Exists(Category));

            Assert.Equal(ActionResult.Success, PerfmonCustomActions.AddPerformanceCategories(session));
            Assert.True(PerformanceCounterCategory.Exists(Category));

            Assert.Equal(ActionResult.Success, PerfmonCustomActions.DeletePerformanceCategories(session));
            Assert.False(PerformanceCounterCategory.Exists(Category));
        }

        [Fact]
        public void Reporter_creates_one_counter_per_metric_name_once_and_deletes_only_when_present()
        {
            var reporter = new PerformanceCounterMetricReporter();
            try
            {
                reporter.SetupDefaultCategoryAndCounters();
                // A second setup, with the category and counters already present, must not fail.
                reporter.SetupDefaultCategoryAndCounters();

                // Each listed metric name gets its own counter in the category.
                Assert.True(PerformanceCounterCategory.CounterExists(DynatraceMetric.ConnectionCount, Category));
                Assert.True(PerformanceCounterCategory.CounterExists(DynatraceMetric.HeartbeatInterval, Category));
                Assert.True(PerformanceCounterCategory.CounterExists(DynatraceMetric.ConnectionCountPerDevice, Category));
            }
            finally
            {
                reporter.DeleteDefaultCategory();
            }

            Assert.False(PerformanceCounterCategory.Exists(Category));
            // Deleting again when the category is gone must not throw.
            reporter.DeleteDefaultCategory();
        }
    }
}
