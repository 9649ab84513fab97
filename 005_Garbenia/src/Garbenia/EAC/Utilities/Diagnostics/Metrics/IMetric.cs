/*
 * One metric sample: a name, an integer value, a kind, and a dictionary of string dimensions that
 * callers fill in place.
 */
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    public interface IMetric
    {
        string Name { get; set; }

        int Value { get; set; }

        MetricType MetricType { get; set; }

        Dictionary<string, string> Dimensions { get; }
    }
}
