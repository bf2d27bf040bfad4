/*
 * Builds the text rows that report data-exchange status, one row per broker, per connection or per
 * endpoint that failed. Three static factories start from a new row whose text fields are empty.
 * They then copy snapshot values in through setter methods. The string properties read those
 * values back and format them with the invariant culture, so numbers look the same in every
 * locale. Free text such as errors and summaries goes through TruncateText, which puts it on one
 * line and keeps it short.
 */
using ServiceCommonTypes.DataExchange;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private sealed partial class ConnectionStatusRow
        {
            /// <summary>
            /// Shows the value stored by SetFailedWriteCount, which FromConnectionStatus fills from
            /// the snapshot's TimedOutWriteCount.
            /// </summary>
            public string TimedOutWriteCount => GetFailedWriteCount().ToString(CultureInfo.InvariantCulture);

            public string FailedWriteCount => GetRetryCount2().ToString(CultureInfo.InvariantCulture);

            public string AclRejectedWriteCount => GetTimeoutCount().ToString(CultureInfo.InvariantCulture);

            /// <summary>
            /// FromConnectionStatus fills this through SetBatchCount with the snapshot's
            /// AuditWriteCount.
            /// </summary>
            public string AuditWriteCount => GetBatchCount().ToString(CultureInfo.InvariantCulture);

            /// <summary>
            /// A value of zero or less shows as an empty cell instead of "0". A positive value is
            /// shown with no decimal places.
            /// </summary>
            public string OldestPendingWriteAgeMs => GetWriteLatencyMs() > 0
                ? GetWriteLatencyMs().ToString("F0", CultureInfo.InvariantCulture)
                : "";

            /// <summary>
            /// FromConnectionStatus fills this through SetConnectedSinceTicks with the snapshot's
            /// TotalSkippedCycles.
            /// </summary>
            public string SkippedCycles => GetConnectedSinceTicks().ToString(CultureInfo.InvariantCulture);

            /// <summary>
            /// Reads the value stored by SetLastEventTicks. That is TotalFailures for connection
            /// rows and a fixed 1 for endpoint failure rows.
            /// </summary>
            public string Failures => GetLastEventTicks().ToString(CultureInfo.InvariantCulture);

            /// <summary>
            /// Builds a row for an endpoint that produced no snapshot, so only the name, role,
            /// status, failure count and error are set.
            /// </summary>
            public static ConnectionStatusRow CreateEndpointFailure(BrokerEntry target, string error)
            {
                var row = new ConnectionStatusRow
                {
                    Target = target.Name,
                    Role = "Endpoint",
                    Status = "Failed"
                };
                // Counts the failure as one, so the Failures column shows "1" for this row.
                row.SetLastEventTicks(1L);
                row.LastError = TruncateText(error);
                return row;
            }

            /// <summary>
            /// Fills only the broker-wide rates, totals, remote tag count and average latency.
            /// Every other field keeps the empty value the constructor gave it.
            /// </summary>
            public static ConnectionStatusRow FromBrokerStatus(
                BrokerEntry target,
                BrokerStatusSnapshot snapshot)
            {
                var row = new ConnectionStatusRow
                {
                    Target = target.Name,
                    Role = "Broker",
                    Status = snapshot.Connected ? "Connected" : "Disconnected"
                };
                row.SetLatencyMs(snapshot.PublishValuesPerSecond);
                row.SetBytesSent(snapshot.TotalPublishValues);
                row.SetMinLatencyMs(snapshot.SnapshotValuesPerSecond);
                row.SetBytesReceived(snapshot.TotalSnapshotValues);
                row.RemoteTagCount = snapshot.RemoteTagCount;
                row.SetAvgLatencyMs(snapshot.AverageLatencyMs);
                return row;
            }

            /// <summary>
            /// Builds a row for one connection reported by a target. The Target text joins the two
            /// names, for example "PlantA" and "Line1" give "PlantA/Line1". With a blank connection
            /// name it is just "PlantA".
            /// </summary>
            public static ConnectionStatusRow FromConnectionStatus(
                BrokerEntry target,
                DataExchangeConnectionStatusSnapshot snapshot)
            {
                var row = new ConnectionStatusRow
                {
                    Target = string.IsNullOrWhiteSpace(snapshot.ConnectionName)
                        ? target.Name
                        : target.Name + "/" + snapshot.ConnectionName,
                    Role = snapshot.Role,
                    ConnectionName = snapshot.ConnectionName ?? "",
                    Status = string.IsNullOrWhiteSpace(snapshot.Status)
                        ? (snapshot.Connected ? "Connected" : "Disconnected")
                        : snapshot.Status
                };
                row.SetLatencyMs(snapshot.PublishValuesPerSecond);
                row.SetBytesSent(snapshot.TotalPublishValues);
                row.SetMinLatencyMs(snapshot.SnapshotValuesPerSecond);
                row.SetBytesReceived(snapshot.TotalSnapshotValues);
                row.RemoteTagCount = snapshot.RemoteTagCount;
                row.SetAvgLatencyMs(snapshot.AverageLatencyMs);
                row.ReconnectCount = snapshot.ReconnectCount;
                row.SetConnectedSinceTicks(snapshot.TotalSkippedCycles);
                row.SetLastEventTicks(snapshot.TotalFailures);
                row.SetThroughputPerSec(snapshot.AverageBatchSize);
                row.SetErrorCount(snapshot.EffectiveSnapshotPollIntervalMs);
                row.SetRetryCount(snapshot.EffectiveWritePollIntervalMs);
                row.SetTimeoutCount(snapshot.EffectivePublishScanIntervalMs);
                row.SetJitterMs(snapshot.LastCycleDurationMs);
                row.SetPeakLatencyMs(snapshot.LastPublishScanDurationMs);
                row.SetP95LatencyMs(snapshot.ProcessCpuPercent);
                row.SetMedianLatencyMs(snapshot.MqttMessagesPerSecond);
                row.SetWindowSeconds(snapshot.MqttBytesPerSecond);
                row.SetIgnoredMessageCount(snapshot.MqttIgnoredMessageCount);
                row.SetDataQueueDepth(snapshot.MqttDataQueueDepth);
                row.SetControlQueueDepth(snapshot.MqttControlQueueDepth);
                row.SetCommandCount(snapshot.MqttCoalescedDataValueCount);
                row.SetPublishCount(snapshot.MqttDroppedDataValueCount);
                row.SetDataPublishLatencyMs(snapshot.MqttDataPublishLatencyMs);
                row.SetCommandPublishLatencyMs(snapshot.MqttCommandPublishLatencyMs);
                row.SetAckPublishLatencyMs(snapshot.MqttAckPublishLatencyMs);
                row.SetPendingWriteCount(snapshot.PendingWriteCount);
                row.SetRejectedWriteCount(snapshot.RejectedWriteCount);
                row.SetQueuedWriteCount(snapshot.QueuedWriteCount);
                row.SetSentWriteCount(snapshot.SentWriteCount);
                row.SetAcceptedWriteCount(snapshot.AcceptedWriteCount);
                row.SetAppliedWriteCount(snapshot.AppliedWriteCount);
                row.SetFailedWriteCount(snapshot.TimedOutWriteCount);
                row.SetRetryCount(snapshot.FailedWriteCount);
                row.SetTimeoutCount(snapshot.AclRejectedWriteCount);
                row.SetBatchCount(snapshot.AuditWriteCount);
                row.SetWriteLatencyMs(snapshot.OldestPendingWriteAgeMs);
                // A null RecentWrites list becomes an empty array, so the stored write list is
                // never null.
                row.SetWriteSnapshots(snapshot.RecentWrites ?? Array.Empty<DataExchangeWriteEventSnapshot>());
                row.SetBrokerName(snapshot.DegradedReason ?? "");
                row.DiagnosticSummary = TruncateText(snapshot.DiagnosticSummary);
                // When LastError is blank, the DegradedReason is shown as the error instead. If
                // both are blank, the result is "".
                row.LastError = TruncateText(string.IsNullOrWhiteSpace(snapshot.LastError) ? snapshot.DegradedReason : snapshot.LastError);
                return row;
            }

            /// <summary>
            /// Chooses a count based on Role, which is compared without regard to case. "Remote"
            /// uses the error count. "Publish" uses GetTimeoutCount2 when it is positive and the
            /// retry count otherwise. Any other role uses the error count when it is positive and
            /// the retry count otherwise.
            /// </summary>
            private int ResolveRoleCount()
            {
                if (string.Equals(Role, "Remote", StringComparison.OrdinalIgnoreCase)) return GetErrorCount();
                if (string.Equals(Role, "Publish", StringComparison.OrdinalIgnoreCase))
                    return GetTimeoutCount2() > 0 ? GetTimeoutCount2() : GetRetryCount();
                return GetErrorCount() > 0 ? GetErrorCount() : GetRetryCount();
            }

            /// <summary>
            /// Null or whitespace input gives "". Every line break becomes a space and the result
            /// is trimmed. Text longer than 180 characters is cut to 180 and "..." is added, so a
            /// 200-character message comes back as 183 characters.
            /// </summary>
            private static string TruncateText(string value)
            {
                if (string.IsNullOrWhiteSpace(value)) return "";
                // Environment.NewLine is replaced first, so a "\r\n" pair becomes one space rather
                // than two.
                var text = value.Replace(Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ").Trim();
                return text.Length <= 180 ? text : text.Substring(0, 180) + "...";
            }

            /// <summary>
            /// Starts every text field as an empty string and the write list as an empty array. A
            /// factory that sets only some fields still leaves no nulls in the rest.
            /// </summary>
            public ConnectionStatusRow()
            {
                target = "";
                role = "";
                connectionName = "";
                connectionNameValue = "";
                diagnosticSummary = "";
                directionValue = "";
                recentWrites = Array.Empty<DataExchangeWriteEventSnapshot>();
                brokerName = "";
                diagnosticSummary2 = "";
                defaultLabel = "";
            }
        }
    }
}
