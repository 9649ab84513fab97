/*
 * Newtonsoft.Json models for a metric ingest response. ValidationResponse carries line counts, an
 * optional error with per-line failures and optional warnings that list changed metric keys by
 * line. Each field binds through its JsonProperty name, so renaming a C# field leaves the JSON
 * mapping unchanged.
 */
using Newtonsoft.Json;

namespace Garbenia.EAC.Utilities.Diagnostics.Dynatrace
{
    // https://www.dynatrace.com/support/help/dynatrace-api/environment-api/metric-v2/#ingest-metrics-parameters
    // These Models are responses from POST /api/v2/metrics/ingest, which test sending datapoints to the API in response to Testing/Validating our MetricReporter

    public class WarningLine
    {
        [JsonProperty("line")]
        public int Line;

        [JsonProperty("warning")]
        public string Warning;
    }

    public class InvalidLine
    {
        [JsonProperty("error")]
        public string Error;

        [JsonProperty("line")]
        public int Line;
    }

    public class MetricIngestError
    {
        [JsonProperty("code")]
        public int Code;

        [JsonProperty("invalidLines")]
        public InvalidLine[] InvalidLines;

        [JsonProperty("message")]
        public string Message;
    }

    public class Warnings
    {
        [JsonProperty("changedMetricKeys")]
        public WarningLine[] ChangedMetricKeys;

        [JsonProperty("message")]
        public string Message;
    }

    public class ValidationResponse
    {
        /// <summary>
        /// Stays null when the body has no error object.
        /// </summary>
        [JsonProperty("error")]
        public MetricIngestError Error;

        /// <summary>
        /// A missing count deserializes as 0, the same as an explicit zero.
        /// </summary>
        [JsonProperty("linesInvalid")]
        public int LinesInvalid;

        [JsonProperty("linesOk")]
        public int LinesOk;

        [JsonProperty("warnings")]
        public Warnings Warnings;
    }
}
