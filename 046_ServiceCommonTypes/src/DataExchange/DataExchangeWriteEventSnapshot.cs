using System;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// One remote write as the broker reports it: where it went, its state and when it was queued, sent and completed.
    /// </summary>
    public class DataExchangeWriteEventSnapshot
    {
        public string RequestId { get; set; } = "";

        public string ConnectionName { get; set; } = "";

        public string TagName { get; set; } = "";

        public string NamespacePath { get; set; } = "";

        public string State { get; set; } = "";

        public string Message { get; set; } = "";

        public DateTime? QueuedUtc { get; set; }

        public DateTime? SentUtc { get; set; }

        public DateTime? CompletedUtc { get; set; }

        public double LatencyMs { get; set; }
    }
}
