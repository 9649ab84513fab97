/*
 * Checks which dimensions a DynatraceMetric carries, and that ValidationResponse reads an ingest
 * reply's counts, errors and warnings from JSON.
 */
using System;
using System.Collections.Generic;
using Garbenia.EAC.Utilities.Diagnostics.Dynatrace;
using Garbenia.EAC.Utilities.Diagnostics.Metrics;
using Newtonsoft.Json;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class MetricsTests
    {
        [Fact]
        public void DynatraceMetric_keeps_host_and_environment_and_adds_the_callers_dimensions()
        {
            // The caller passes its own HostId, yet the metric reports the machine name, so the
            // host dimension overrides the caller's value. Other caller dimensions such as
            // QueueName are kept, and a DeploymentEnvironment dimension is added.
            var metric = new DynatraceMetric(DynatraceMetric.ConnectionCount, 7L,
                new Dictionary<string, string> { { DynatraceMetric.HostId, "other" }, { DynatraceMetric.QueueName, "q1" } });

            Assert.Equal("ConnectionCount: 7", metric.ToString());
            Assert.Equal(Environment.MachineName, metric.Dimensions[DynatraceMetric.HostId]);
            Assert.Equal("q1", metric.Dimensions[DynatraceMetric.QueueName]);
            Assert.True(metric.Dimensions.ContainsKey(DynatraceMetric.DeploymentEnvironment));
            Assert.Equal(MetricType.Counter, metric.MetricType);
        }

        [Fact]
        public void ValidationResponse_reads_an_ingest_reply_with_errors_and_warnings()
        {
            // The reply uses camelCase keys, and the assertions show they map onto the PascalCase
            // properties, including the nested lists of invalid lines and changed keys.
            const string reply = "{\"error\":{\"code\":400,\"invalidLines\":[{\"error\":\"bad\",\"line\":2}],\"message\":\"1 invalid\"}," +
                "\"linesInvalid\":1,\"linesOk\":3,\"warnings\":{\"changedMetricKeys\":[{\"line\":1,\"warning\":\"renamed\"}],\"message\":\"1 changed\"}}";

            var response = JsonConvert.DeserializeObject<ValidationResponse>(reply);

            Assert.Equal(3, response.LinesOk);
            Assert.Equal(1, response.LinesInvalid);
            Assert.Equal(2, response.Error.InvalidLines[0].Line);
            Assert.Equal("renamed", response.Warnings.ChangedMetricKeys[0].Warning);
        }
    }
}
