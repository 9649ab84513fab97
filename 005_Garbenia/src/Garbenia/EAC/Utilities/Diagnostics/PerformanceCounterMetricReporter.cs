using System.Diagnostics;
using Garbenia.EAC.Utilities.Diagnostics.Metrics;

namespace Garbenia.EAC.Utilities.Diagnostics
{
    /// <summary>
    /// Registers the default performance-counter category, with one integer counter for each
    /// metric name in Metrics.cs, and removes it again. The category is multi-instance so that
    /// per-device counts can use the device as the instance name.
    /// </summary>
    public class PerformanceCounterMetricReporter : Logger
    {
        public const string DefaultCategoryName = "EAC Metrics";
        private const string DefaultCategoryHelp = "Connection and heartbeat metrics.";

        private static readonly string[] DefaultCounterNames =
        {
            DynatraceMetric.ConnectionCount,
            DynatraceMetric.HeartbeatInterval,
            DynatraceMetric.ConnectionCountPerDevice,
        };

        /// <summary>
        /// Creates the category once; an existing category is left as it is.
        /// </summary>
        public void SetupDefaultCategoryAndCounters()
        {
            if (PerformanceCounterCategory.Exists(DefaultCategoryName))
            {
                Log.DebugFormat("Performance counter category {0} already exists.", DefaultCategoryName);
                return;
            }

            var counters = new CounterCreationDataCollection();
            foreach (var counterName in DefaultCounterNames)
            {
                counters.Add(new CounterCreationData(counterName, counterName, PerformanceCounterType.NumberOfItems32));
            }

            PerformanceCounterCategory.Create(DefaultCategoryName, DefaultCategoryHelp, PerformanceCounterCategoryType.MultiInstance, counters);
            Log.DebugFormat("Created performance counter category {0} with {1} counters.", DefaultCategoryName, counters.Count);
        }

        public void DeleteDefaultCategory()
        {
            if (PerformanceCounterCategory.Exists(DefaultCategoryName))
            {
                PerformanceCounterCategory.Delete(DefaultCategoryName);
                Log.DebugFormat("Deleted performance counter category {0}.", DefaultCategoryName);
            }
        }
    }
}
