namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    /// <summary>
    /// Reports the current Engage connection count as a gauge, so each value replaces the previous
    /// one.
    /// </summary>
    public class EngageMetric : IntegerMetric
    {
        public EngageMetric(int connections)
        {
            Value = connections;
        }

        public override string Name => "Engage_Connections";
        public override MetricType MetricType => MetricType.Gauge;
    }

    /// <summary>
    /// Current eIDC connection count, sent as a gauge.
    /// </summary>
    public class eIDCMetric : IntegerMetric
    {
        public eIDCMetric(int connections)
        {
            Value = connections;
        }

        public override string Name => "eIDC_Connections";
        public override MetricType MetricType => MetricType.Gauge;
    }

    /// <summary>
    /// Heartbeat duration in milliseconds, sent as a timer so the agent can aggregate the
    /// distribution.
    /// </summary>
    public class eIDCHeartbeatMetric : IntegerMetric
    {
        public eIDCHeartbeatMetric(int milliseconds)
        {
            Value = milliseconds;
        }

        public override string Name => "eIDC_Heartbeat_Duration";
        public override MetricType MetricType => MetricType.Timer;
    }

}
