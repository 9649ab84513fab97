/*
 * Formats integer metrics as DogStatsD text lines and sends each one as a UDP datagram to an
 * endpoint resolved once at construction. The constructor resolves the configured endpoint and
 * builds the tag list only when that endpoint is found. Report wraps the metric with those tags,
 * renders it through ToString and hands the string to TransmitAsync. Errors during setup and
 * sending are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Garbenia.EAC.Utilities.Configuration;
using Garbenia.EAC.Utilities.Diagnostics.Metrics;
using Garbenia.EAC.Utilities.Network;

namespace Garbenia.EAC.Utilities.Diagnostics
{
    public class DatadogMetricReporter : Logger, IMetricReporter
    {
        private class DataDogMetric
        {
            private readonly string _name;
            private readonly string _value;
            private readonly MetricType _type;
            private readonly decimal? _sampleRate;
            private readonly Tuple<string,string>[] _tags;

            public DataDogMetric(IntegerMetric metric, Tuple<string, string>[] tags)
            {
                _name = metric.Name;
                _value = metric.Value.ToString();
                _type = metric.MetricType;
                _sampleRate = null;
                _tags = tags;
            }

            /// <summary>
            /// Maps the metric kind to its wire suffix. An unrecognised kind throws, and Report
            /// catches and logs that exception.
            /// </summary>
            private string GetMetricType()
            {
                switch (_type)
                {
                    case MetricType.Counter:
                        return "c";
                    case MetricType.Gauge:
                        return "g";
                    case MetricType.Timer:
                        return "ms";
                    case MetricType.Histogram:
                        return "h";
                    case MetricType.Set:
                        return "s";
                    default:
                        throw new InvalidOperationException("Unknown metric type");
                }
            }

            /// <summary>
            /// Example: an EngageMetric with value 5 and tags (hostname, HOST) and (team, null)
            /// renders as "Engage_Connections:5|g|#hostname:HOST,team".
            /// </summary>
            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.Append($"{_name}:{_value}|{GetMetricType()}");

                if (_sampleRate != null)
                {
                    builder.Append($"|@{_sampleRate}");
                }

                if (_tags.Length > 0)
                {
                    builder.Append("|#");
                    var list = new List<string>();
                    foreach (var tag in _tags)
                    {
                        // A tag whose value is null or empty is written as its bare key, with no
                        // colon.
                        list.Add(string.IsNullOrEmpty(tag.Item2)?tag.Item1 : $"{tag.Item1}:{tag.Item2}");
                    }
                    builder.Append(string.Join(",", list));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Null when resolution returned nothing or threw; in that case Report sends nothing.
        /// </summary>
        readonly IPEndPoint _dataDogEndpoint;

        /// <summary>
        /// Set only when the endpoint resolved, so it can stay null, but Report returns before
        /// reading it in that case.
        /// </summary>
        private readonly Tuple<string, string>[] _tags;

        public DatadogMetricReporter()
        {
            try
            {
                var resolver = new IPHostnameResolver(new DnsWrapper());
                _dataDogEndpoint = resolver.GetEndPoint(IntelliMConfigurationProperties.DatadogEndpoint);
                if (_dataDogEndpoint != null)
                {
                    _tags = GetTags(IntelliMConfigurationProperties.DatadogTags);
                }
            }
            catch (Exception exception)
            {
                Log.Error($"Failed to set up Datadog endpoint: {exception}");
            }
        }

        /// <summary>
        /// Starts the list with a hostname tag taken from the machine name, then splits the
        /// comma-separated setting into key:value pairs. For "env:prod,team" the result is
        /// hostname, ("env","prod"), ("team", null). For "a:b:c" only "a" and "b" are kept.
        /// </summary>
        private Tuple<string, string>[] GetTags(string tagsStr)
        {
            var tagsList = new List<Tuple<string, string>>();
            tagsList.Add(new Tuple<string, string>("hostname", Environment.MachineName));
            if (!string.IsNullOrEmpty(tagsStr))
            {
                var tags = tagsStr.Split(new[] { ',' });
                foreach (var tag in tags)
                {
                    var keyValue = tag.Split(new [] {':'});
                    tagsList.Add(new Tuple<string, string>(keyValue[0], keyValue.Length > 1 ? keyValue[1] : null));
                }
            }

            return tagsList.ToArray();
        }

        /// <summary>
        /// Formatting and send failures are caught and logged with the metric name, so this task
        /// does not fault for them and callers can await it without their own handling.
        /// </summary>
        public async Task Report(IntegerMetric metric)
        {
            try
            {
                if (_dataDogEndpoint == null)
                {
                    return;
                }

                var data = new DataDogMetric(metric, _tags).ToString();
                await TransmitAsync(data);
            }
            catch (Exception exception)
            {
                Log.Error($"Failed to report '{metric.Name}' metric: {exception}");
            }
        }

        /// <summary>
        /// Creates a new UdpClient for each metric and disposes it after one datagram is sent; no
        /// reply is awaited. ASCII encoding turns any non-ASCII character in names or tags into
        /// '?'.
        /// </summary>
        private async Task TransmitAsync(string data)
        {
            using (var client = new UdpClient())
            {
                Log.Debug($"Metric payload: {data}");
                var bytes = Encoding.ASCII.GetBytes(data);
                await client.SendAsync(bytes, bytes.Length, _dataDogEndpoint);
            }
        }
    }
}
