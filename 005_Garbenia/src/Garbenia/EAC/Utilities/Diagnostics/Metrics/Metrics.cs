/*
 * Defines integer metrics: IntegerMetric declares name, type, value and dimensions and prints as
 * "Name: Value", and DynatraceMetric implements it. Each DynatraceMetric starts with host id and
 * deployment environment dimensions read at construction, then merges caller dimensions without
 * replacing keys already present. The string constants give callers metric names and dimension
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Garbenia.EAC.Utilities.Diagnostics.Metrics
{
    public abstract class IntegerMetric : IMetric
    {
        public abstract string Name { get; set; }

        // https://www.dynatrace.com/support/help/how-to-use-dynatrace/metrics/metric-ingestion/metric-ingestion-protocol/#metric-type
        public abstract MetricType MetricType { get; set; }

        public abstract int Value { get; set; }

        public abstract Dictionary<string, string> Dimensions { get; }

        /// <summary>
        /// For ConnectionCount with value 42 this gives "ConnectionCount: 42"; type and dimensions
        /// are left out.
        /// </summary>
        public override string ToString()
        {
            return $"{Name}: {Value}";
        }
    }

    public sealed class DynatraceMetric : IntegerMetric
    {
        public const string ConnectionCount = "ConnectionCount";
        public const string HeartbeatInterval = "HeartbeatInterval";
        public const string ConnectionCountPerDevice = "ConnectionCountPerDevice";

        public override string Name { get; set; }

        public override MetricType MetricType { get; set; }

        public override int Value { get; set; }

        public override Dictionary<string, string> Dimensions { get; }

        public const string HostId = "hostid";

        /// <summary>
        /// MetricType is not set, so it holds the enum's default until assigned.
        /// </summary>
        public DynatraceMetric()
        {
            Name = string.Empty;
            Value = 0;
            Dimensions = new Dictionary<string, string>
            {
                { HostId, System.Environment.MachineName },

                { DeploymentEnvironment, Configuration.CloudOptionsConfiguration.DeploymentEnvironment.ToString() },
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the default dimensions exist before
        /// the merge.
        /// </summary>
        public DynatraceMetric(string name, int value, Dictionary<string, string> dimensions) : this()
        {
            Name = name;
            Value = value;

            if (dimensions == null || !dimensions.Any())
            {
                return;
            }

            foreach (var dim in dimensions)
            {
                // Existing keys win: passing hostid "x" and queue "q" keeps the machine name for
                // hostid and adds queue.
                if (!Dimensions.ContainsKey(dim.Key))
                {
                    Dimensions.Add(dim.Key, dim.Value);
                }
            }
        }

        // wraps the integer constructor
        public DynatraceMetric(string name, long value, Dictionary<string, string> dimensions) : this(name, (int)value, dimensions)
        {
        }

        public const string QueueName = "queue";
        /* These Dimension Keys are here because they are unilateral to all Topic Types and Hosts */
        public const string Device = "device"; // repo ID or Serial number

        /// <summary>
        /// Also the key used by the parameterless constructor, so changing it renames that
        /// dimension on every metric.
        /// </summary>
        public const string DeploymentEnvironment = "environment";
    }
}
