/*
 * Holds one connection's status at one moment as a plain data object with no logic. It carries
 * names and state strings, cumulative counters, per-second rates, timings in milliseconds, MQTT
 * queue figures and a list of recent write events. All strings start empty and RecentWrites starts
 * as an empty list, so an unfilled snapshot reads as zeros and blanks rather than nulls.
 */
using System.Collections.Generic;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// The state of one broker connection at one moment: link, role, cycle timings, write counters, MQTT queue figures and the latest writes.
    /// </summary>
    public class DataExchangeConnectionStatusSnapshot
    {
        public string ConnectionName { get; set; } = "";

        public string Role { get; set; } = "";

        public bool Connected { get; set; }

        public string Status { get; set; } = "";

        public string LastError { get; set; } = "";

        public string DegradedReason { get; set; } = "";

        public string DiagnosticSummary { get; set; } = "";

        public int RemoteTagCount { get; set; }

        /// <summary>
        /// The Total and Count properties are long counters and the PerSecond properties are
        /// doubles; nothing here keeps a rate consistent with its counter.
        /// </summary>
        public long TotalPublishValues { get; set; }

        public long TotalSnapshotValues { get; set; }

        public double PublishValuesPerSecond { get; set; }

        public double SnapshotValuesPerSecond { get; set; }

        public double AverageLatencyMs { get; set; }

        public double AverageBatchSize { get; set; }

        public long TotalFailures { get; set; }

        public long TotalSkippedCycles { get; set; }

        public long ReconnectCount { get; set; }

        public double LastCycleDurationMs { get; set; }

        public double LastPublishScanDurationMs { get; set; }

        /// <summary>
        /// The Effective intervals are whole milliseconds, unlike the double-valued durations
        /// above.
        /// </summary>
        public int EffectivePublishScanIntervalMs { get; set; }

        public int EffectiveSnapshotPollIntervalMs { get; set; }

        public int EffectiveWritePollIntervalMs { get; set; }

        public double ProcessCpuPercent { get; set; }

        public long AcceptedWriteCount { get; set; }

        public long AclRejectedWriteCount { get; set; }

        public long AppliedWriteCount { get; set; }

        public long AuditWriteCount { get; set; }

        public long FailedWriteCount { get; set; }

        public long QueuedWriteCount { get; set; }

        /// <summary>
        /// PendingWriteCount is an int gauge of writes still open, unlike the long running counters
        /// around it.
        /// </summary>
        public int PendingWriteCount { get; set; }

        public long RejectedWriteCount { get; set; }

        public long SentWriteCount { get; set; }

        public long TimedOutWriteCount { get; set; }

        public double OldestPendingWriteAgeMs { get; set; }

        public double MqttMessagesPerSecond { get; set; }

        public double MqttBytesPerSecond { get; set; }

        public int MqttDataQueueDepth { get; set; }

        public int MqttControlQueueDepth { get; set; }

        public long MqttCoalescedDataValueCount { get; set; }

        public long MqttDroppedDataValueCount { get; set; }

        public long MqttIgnoredMessageCount { get; set; }

        public double MqttDataPublishLatencyMs { get; set; }

        public double MqttCommandPublishLatencyMs { get; set; }

        public double MqttAckPublishLatencyMs { get; set; }

        /// <summary>
        /// The property is typed as read-only for readers, while its default is a List instance.
        /// </summary>
        public IReadOnlyList<DataExchangeWriteEventSnapshot> RecentWrites { get; set; } = new List<DataExchangeWriteEventSnapshot>();
    }
}
