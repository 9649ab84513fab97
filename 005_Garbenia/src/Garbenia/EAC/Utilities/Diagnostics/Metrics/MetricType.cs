/*
 * Kinds of measurement an IMetric can report.
 */
namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    public enum MetricType
    {
        Counter,
        Gauge,
        Timer,
        Histogram,
        Set,
    }
}
