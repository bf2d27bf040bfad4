/*
 * Holds one connection's broker status (queue depths, message counts, publish latencies,
 * write-pipeline counters, recent write events and broker name) in plain fields and turns them
 * into invariant-culture display text. Values go in through paired Get/Set methods, or through
 * init-only properties for the diagnostic summary and last error. They are read back as string
 * properties or Format methods. Fields start at zero or null until set, which shows as blank text
 * for the guarded outputs and as "0" for the plain write counts.
 */
using ServiceCommonTypes.DataExchange;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private sealed partial class ConnectionStatusRow
        {
            /// <summary>
            /// Backing fields, one per Set method. Each setter overwrites its field without checks,
            /// so zero or negative values are kept as given and are handled only by the display
            /// properties.
            /// </summary>
            double loadFactor;
            long ignoredMessageCount;
            int dataQueueDepth;
            int controlQueueDepth;
            long commandCount;
            long publishCount;
            double averageWindow;
            double commandPublishLatencyMs;
            double ackPublishLatencyMs;
            int pendingWriteCount;
            long maxBytes;
            long minBytes;
            long sentWriteCount;
            long acceptedWriteCount;
            long appliedWriteCount;
            long failedWriteCount;
            long pendingBytes;
            long queuedBytes;
            long ackedBytes;
            double ratio;
            IReadOnlyList<DataExchangeWriteEventSnapshot> recentWrites;
            string brokerName;

            /// <summary>
            /// The window-seconds value is stored in loadFactor, so anything reading loadFactor
            /// sees what was passed here.
            /// </summary>
            public void SetWindowSeconds(double value) => loadFactor = value;

            public long GetIgnoredMessageCount() => ignoredMessageCount;
            public void SetIgnoredMessageCount(long value) => ignoredMessageCount = value;

            public int GetDataQueueDepth() => dataQueueDepth;
            public void SetDataQueueDepth(int value) => dataQueueDepth = value;

            public int GetControlQueueDepth() => controlQueueDepth;
            public void SetControlQueueDepth(int value) => controlQueueDepth = value;

            public long GetCommandCount() => commandCount;
            public void SetCommandCount(long value) => commandCount = value;

            public long GetPublishCount() => publishCount;
            public void SetPublishCount(long value) => publishCount = value;

            /// <summary>
            /// Data publish latency is kept in averageWindow; MqttDataPublishLatencyMs reads it
            /// back through this getter.
            /// </summary>
            public double GetDataPublishLatencyMs() => averageWindow;
            public void SetDataPublishLatencyMs(double value) => averageWindow = value;

            public double GetCommandPublishLatencyMs() => commandPublishLatencyMs;
            public void SetCommandPublishLatencyMs(double value) => commandPublishLatencyMs = value;

            public double GetAckPublishLatencyMs() => ackPublishLatencyMs;
            public void SetAckPublishLatencyMs(double value) => ackPublishLatencyMs = value;

            public int GetPendingWriteCount() => pendingWriteCount;
            public void SetPendingWriteCount(int value) => pendingWriteCount = value;

            /// <summary>
            /// Rejected write counts are kept in maxBytes, and RejectedWriteCount reads them
            /// through this getter.
            /// </summary>
            public long GetRejectedWriteCount() => maxBytes;
            public void SetRejectedWriteCount(long value) => maxBytes = value;

            /// <summary>
            /// Queued write counts are kept in minBytes and shown without a zero guard by
            /// QueuedWriteCount.
            /// </summary>
            public long GetQueuedWriteCount() => minBytes;
            public void SetQueuedWriteCount(long value) => minBytes = value;

            public long GetSentWriteCount() => sentWriteCount;
            public void SetSentWriteCount(long value) => sentWriteCount = value;

            public long GetAcceptedWriteCount() => acceptedWriteCount;
            public void SetAcceptedWriteCount(long value) => acceptedWriteCount = value;

            public long GetAppliedWriteCount() => appliedWriteCount;
            public void SetAppliedWriteCount(long value) => appliedWriteCount = value;

            public long GetFailedWriteCount() => failedWriteCount;
            public void SetFailedWriteCount(long value) => failedWriteCount = value;

            /// <summary>
            /// The retry count set here is stored in pendingBytes and read back through
            /// GetRetryCount2, whose name does not match the setter.
            /// </summary>
            public long GetRetryCount2() => pendingBytes;
            public void SetRetryCount(long value) => pendingBytes = value;

            /// <summary>
            /// Timeout count, batch count and write latency are stored in queuedBytes, ackedBytes
            /// and ratio respectively, each paired by its Get and Set method.
            /// </summary>
            public long GetTimeoutCount() => queuedBytes;
            public void SetTimeoutCount(long value) => queuedBytes = value;

            public long GetBatchCount() => ackedBytes;
            public void SetBatchCount(long value) => ackedBytes = value;

            public double GetWriteLatencyMs() => ratio;
            public void SetWriteLatencyMs(double value) => ratio = value;

            /// <summary>
            /// The setter keeps the list reference it is given, so later changes made through that
            /// same list are visible from GetWriteSnapshots; it stays null until set.
            /// </summary>
            public IReadOnlyList<DataExchangeWriteEventSnapshot> GetWriteSnapshots() => recentWrites;
            public void SetWriteSnapshots(IReadOnlyList<DataExchangeWriteEventSnapshot> value) => recentWrites = value;

            public string GetBrokerName() => brokerName;
            public void SetBrokerName(string value) => brokerName = value;

            /// <summary>
            /// These two can be assigned only in an object initializer, unlike the other values,
            /// which can be changed after construction through setters.
            /// </summary>
            public string DiagnosticSummary { get; init; }
            public string LastError { get; init; }

            /// <summary>
            /// F1 with the invariant culture always gives one decimal and a dot separator
            /// regardless of the user's locale, for example 12.34 becomes "12.3".
            /// </summary>
            public string PublishPerSecond => GetPublishPerSecond().ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            public string SnapshotPerSecond => GetMinLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            public string AverageLatencyMs => GetAvgLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            /// <summary>
            /// F0 rounds to a whole number, for example 7.6 becomes "8".
            /// </summary>
            public string AverageBatchSize => GetThroughputPerSec().ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
            /// <summary>
            /// No format string is given, so the value is written in the invariant culture's
            /// general form.
            /// </summary>
            public string EffectivePollInterval => ResolveRoleCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string LastCycleDuration => GetJitterMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            /// <summary>
            /// Returns an empty string when the value is zero or negative, so an unmeasured value
            /// shows blank instead of "0.0". The getter is called twice, once for the test and once
            /// for the text.
            /// </summary>
            public string LastPublishScanDuration => GetPeakLatencyMs() > 0 ? GetPeakLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";
            public string ProcessCpuPercent => GetP95LatencyMs() > 0 ? GetP95LatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";
            public string MqttMessagesPerSecond => GetMedianLatencyMs() > 0 ? GetMedianLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";

            /// <summary>
            /// Same guard as the latency columns, but rounded with F0: a load factor of 7.6 gives
            /// "8", and 0 gives "".
            /// </summary>
            public string FormatAverageBatchSize() => GetLoadFactor() > 0 ? GetLoadFactor().ToString("F0", System.Globalization.CultureInfo.InvariantCulture) : "";

            /// <summary>
            /// Counts and depths are shown only when positive, for example 0 gives "" and 15 gives
            /// "15".
            /// </summary>
            public string MqttIgnoredMessageCount => GetIgnoredMessageCount() > 0 ? GetIgnoredMessageCount().ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
            public string MqttDataQueueDepth => GetDataQueueDepth() > 0 ? GetDataQueueDepth().ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
            public string MqttControlQueueDepth => GetControlQueueDepth() > 0 ? GetControlQueueDepth().ToString(System.Globalization.CultureInfo.InvariantCulture) : "";

            /// <summary>
            /// Exposed as methods rather than properties, with the same positive-only rule: zero
            /// commands or publishes produce an empty string.
            /// </summary>
            public string FormatCommandCount() => GetCommandCount() > 0 ? GetCommandCount().ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
            public string FormatPublishCount() => GetPublishCount() > 0 ? GetPublishCount().ToString(System.Globalization.CultureInfo.InvariantCulture) : "";

            /// <summary>
            /// Publish latencies use F1 and are blank unless positive, for example 3 gives "3.0".
            /// </summary>
            public string MqttDataPublishLatencyMs => GetDataPublishLatencyMs() > 0 ? GetDataPublishLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";
            public string MqttCommandPublishLatencyMs => GetCommandPublishLatencyMs() > 0 ? GetCommandPublishLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";
            public string MqttAckPublishLatencyMs => GetAckPublishLatencyMs() > 0 ? GetAckPublishLatencyMs().ToString("F1", System.Globalization.CultureInfo.InvariantCulture) : "";
            /// <summary>
            /// Write counts have no guard, so zero shows as "0" and a negative value keeps its
            /// minus sign.
            /// </summary>
            public string PendingWriteCount => GetPendingWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string RejectedWriteCount => GetRejectedWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string QueuedWriteCount => GetQueuedWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string SentWriteCount => GetSentWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string AcceptedWriteCount => GetAcceptedWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string AppliedWriteCount => GetAppliedWriteCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
