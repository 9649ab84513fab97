/*
 * Defines three integer metrics with fixed names, and each constructor argument becomes the
 * reported value. Two are connection-count gauges and one is a heartbeat duration timer in
 * milliseconds. Names and types come from property initialisers.
 */
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    public class EngageMetric : IntegerMetric
    {
        public EngageMetric(int connections)
        {
            Value = connections;
        }

        public override string Name { get; set; } = "Engage_Connections";
        public override MetricType MetricType { get; set; } = MetricType.Gauge;
        public override int Value { get; set; }
        /// <summary>
        /// Getter-only with an initialiser, so each instance gets its own empty dictionary and
        /// adding a dimension to one metric leaves the others unchanged.
        /// </summary>
        public override Dictionary<string, string> Dimensions { get; } = new Dictionary<string, string>();
    }

    public class eIDCMetric : IntegerMetric
    {
        public eIDCMetric(int connections)
        {
            Value = connections;
        }

        public override string Name { get; set; } = "eIDC_Connections";
        public override MetricType MetricType { get; set; } = MetricType.Gauge;
        public override int Value { get; set; }
        public override Dictionary<string, string> Dimensions { get; } = new Dictionary<string, string>();
    }

    public class eIDCHeartbeatMetric : IntegerMetric
    {
        public eIDCHeartbeatMetric(int milliseconds)
        {
            Value = milliseconds;
        }

        public override string Name { get; set; } = "eIDC_Heartbeat_Duration";
        /// <summary>
        /// The Datadog reporter renders Timer with the "ms" suffix, which matches the millisecond
        /// value passed to the constructor.
        /// </summary>
        public override MetricType MetricType { get; set; } = MetricType.Timer;
        public override int Value { get; set; }
        public override Dictionary<string, string> Dimensions { get; } = new Dictionary<string, string>();
    }

}
