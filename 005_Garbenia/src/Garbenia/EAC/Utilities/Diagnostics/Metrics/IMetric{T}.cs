/*
 * Read-only metric contract: a name, a typed value and its kind.
 */
namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    /// <summary>
    /// Out T lets IMetric&lt;string&gt; serve as IMetric&lt;object&gt;.
    /// </summary>
    public interface IMetric<out T>
    {
        string Name { get; }
        T Value { get;}

        MetricType MetricType { get;}
    }
}
