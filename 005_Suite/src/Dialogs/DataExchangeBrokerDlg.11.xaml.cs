/*
 * Turns periodic connection-status snapshots into a capped list of activity entries for the broker
 * dialog. The first batch only records a baseline per connection key: byte counters in
 * ChannelItems, a status|error string in ResolvedNames, and write-event keys in SelectedKeys.
 * Later batches compare each row against that baseline. They log counter growth, write events not
 * seen before, and changes into failed or degraded states. Each entry passes the current filter
 * controls before it is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using ServiceCommonTypes;
using ServiceCommonTypes.DataExchange;
using WPFHelpers;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// The first call after isConnectionDirty is cleared only seeds the baseline and logs
        /// nothing, so existing counters and write events are not reported as new activity. Every
        /// later call sends each row through ProcessConnection. A null sequence is treated as an
        /// empty batch.
        /// </summary>
        private void ApplyConnections(IEnumerable<ConnectionStatusRow> activities)
        {
            var items = activities?.ToList() ?? Enumerable.Empty<ConnectionStatusRow>().ToList();
            if (!isConnectionDirty)
            {
                RebuildStates(items);
                isConnectionDirty = true;
                RefreshActivityEmptyState();
                return;
            }

            foreach (ConnectionStatusRow row in items)
            {
                ProcessConnection(row);
            }

            RefreshActivityEmptyState();
        }

        /// <summary>
        /// Records the current counters, status string and write-event keys without adding
        /// activity. Because the keys go into SelectedKeys here, LogWriteEvents later skips events
        /// that already existed at seeding time.
        /// </summary>
        private void RebuildStates(IEnumerable<ConnectionStatusRow> activities)
        {
            foreach (ConnectionStatusRow activity in activities ?? Enumerable.Empty<ConnectionStatusRow>())
            {
                string endpointKey = BuildRowKey(activity);
                ChannelItems[endpointKey] = new ByteRange(activity.GetBytesSent(), activity.GetBytesReceived());
                ResolvedNames[endpointKey] = activity.Status + "|" + activity.LastError;
                foreach (DataExchangeWriteEventSnapshot writeEvent in activity.GetWriteSnapshots() ?? System.Array.Empty<DataExchangeWriteEventSnapshot>())
                {
                    SelectedKeys.Add(BuildEventKey(activity, writeEvent));
                }
            }
        }

        /// <summary>
        /// A key seen for the first time only stores its counters, so counter entries start from
        /// the next batch. The entries this method does add are connection-level totals, not
        /// per-tag records.
        /// </summary>
        private void ProcessConnection(ConnectionStatusRow row)
        {
            string endpointKey = BuildRowKey(row);

            ByteRange current = new ByteRange(row.GetBytesSent(), row.GetBytesReceived());
            bool hasPrevious = ChannelItems.TryGetValue(endpointKey, out ByteRange prev);
            ChannelItems[endpointKey] = current;
            if (hasPrevious)
            {
                // Deltas are clamped at zero, so a counter that drops (for example 15 to 3) yields
                // 0 and no entry. A rise of the end from 10 to 15 gives consumed = 5.
                long consumed = Math.Max(0, current.GetEnd() - prev.GetEnd());
                long published = Math.Max(0, current.GetStart() - prev.GetStart());

                if (consumed > 0)
                    AddActivity(new ActivityEntry
                    {
                        Timestamp = DateTime.UtcNow,
                        Level = "Info",
                        Type = "Consume",
                        Target = row.Target,
                        ConnectionName = row.ConnectionName,
                        Protocol = row.Protocol,
                        Direction = GetLocalizedText("DataExchangeBroker_StatusDirectionInbound", "Inbound"),
                        Message = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_StatusActivityConsumeMarkerFormat", "Consumed {0} snapshot value(s) on this connection. Connection-level marker only; tag/value details are not exposed by the current status snapshot."), consumed)
                    });
                if (published > 0)
                    AddActivity(new ActivityEntry
                    {
                        Timestamp = DateTime.UtcNow,
                        Level = "Info",
                        Type = "Publish",
                        Target = row.Target,
                        ConnectionName = row.ConnectionName,
                        Protocol = row.Protocol,
                        Direction = GetLocalizedText("DataExchangeBroker_StatusDirectionOutbound", "Outbound"),
                        Message = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_StatusActivityPublishMarkerFormat", "Published {0} value(s) on this connection. Connection-level marker only; tag/value details are not exposed by the current status snapshot."), published)
                    });
            }

            LogWriteEvents(row);
            LogStatusChange(row, endpointKey);
        }

        /// <summary>
        /// Events are taken oldest first. SelectedKeys.Add returns false for a key already
        /// recorded, so each event is logged at most once across batches.
        /// </summary>
        private void LogWriteEvents(ConnectionStatusRow row)
        {
            IReadOnlyList<DataExchangeWriteEventSnapshot> writeEvents = row.GetWriteSnapshots() ?? Array.Empty<DataExchangeWriteEventSnapshot>();
            foreach (DataExchangeWriteEventSnapshot writeEvent in writeEvents.OrderBy(GetLatestEventTime))
            {
                string writeEventKey = BuildEventKey(row, writeEvent);
                if (!SelectedKeys.Add(writeEventKey))
                    continue;

                AddActivity(ActivityEntry.FromWriteEvent(row, writeEvent, ClassifySeverity(writeEvent)));
            }
        }

        /// <summary>
        /// Logs only when the combined status|error string differs from the stored one. A key with
        /// no stored state reads as null, and null never equals the concatenated string. A change
        /// back to a healthy status updates the stored state silently.
        /// </summary>
        private void LogStatusChange(ConnectionStatusRow row, string endpointKey)
        {
            string stateKey = row.Status + "|" + row.LastError;
            ResolvedNames.TryGetValue(endpointKey, out string prevState);
            if (!string.Equals(prevState, stateKey, StringComparison.Ordinal))
            {
                ResolvedNames[endpointKey] = stateKey;
                if (!string.IsNullOrWhiteSpace(row.LastError)
                    || string.Equals(row.Status, "Failed", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(row.Status, "Degraded", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(row.Status, "Disconnected", StringComparison.OrdinalIgnoreCase))
                {
                    // Degraded gives Warning even when LastError is set. Failed, Disconnected, or
                    // any status with a non-blank error gives Error.
                    string level = string.Equals(row.Status, "Degraded", StringComparison.OrdinalIgnoreCase) ? "Warning" : "Error";
                    AddActivity(new ActivityEntry
                    {
                        Timestamp = DateTime.UtcNow,
                        Level = level,
                        Type = level,
                        Target = row.Target,
                        ConnectionName = row.ConnectionName,
                        Protocol = row.Protocol,
                        Direction = row.Direction,
                        Message = string.IsNullOrWhiteSpace(row.LastError) ? row.Status : row.LastError
                    });
                }
            }
        }

        /// <summary>
        /// When isActivityLive is set, the entry is not stored and only the empty-state display is
        /// refreshed.
        /// </summary>
        private void AddActivity(ActivityEntry activity)
        {
            if (activity == null) return;
            if (isActivityLive) { RefreshActivityEmptyState(); return; }
            // Filtering happens at insertion, so an entry rejected here is never stored and won't
            // appear later if the filters change.
            if (!PassesFilters(activity)) return;
            // The list holds at most 300 entries, and the oldest are removed from the front first.
            activityEntries.Add(activity);
            while (activityEntries.Count > 300) activityEntries.RemoveAt(0);
            RefreshActivityEmptyState();
        }

        /// <summary>
        /// The same helper reads all three combo boxes. The value "__All__" disables that
        /// criterion. The trimmed search text matches case-insensitively as a substring of any
        /// listed field, and a blank query matches everything.
        /// </summary>
        private bool PassesFilters(ActivityEntry activity)
        {
            string selectedConnection = GetSelectedConnectionName(cbActivityConnectionFilter);
            string selectedType = GetSelectedConnectionName(cbActivityTypeFilter);
            string selectedLevel = GetSelectedConnectionName(cbActivityLevelFilter);
            string query = txtActivitySearch?.Text?.Trim();

            return (string.Equals(selectedConnection, "__All__", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(activity.ConnectionName, selectedConnection, StringComparison.OrdinalIgnoreCase))
                && (string.Equals(selectedType, "__All__", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(activity.Type, selectedType, StringComparison.OrdinalIgnoreCase))
                && (string.Equals(selectedLevel, "__All__", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(activity.Level, selectedLevel, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrWhiteSpace(query)
                    || ContainsFilter(activity.Target, query)
                    || ContainsFilter(activity.ConnectionName, query)
                    || ContainsFilter(activity.Protocol, query)
                    || ContainsFilter(activity.Direction, query)
                    || ContainsFilter(activity.NamespacePath, query)
                    || ContainsFilter(activity.Message, query)
                    || ContainsFilter(activity.TagName, query)
                    || ContainsFilter(activity.GetDetail(), query));
        }

        private static bool ContainsFilter(string value, string query)
        {
            // A null or blank field never matches, even for a query that would otherwise fit.
            return !string.IsNullOrWhiteSpace(value) && value.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Prefers ConnectionName. Otherwise it takes the part of Target after the last '/':
        /// "plant/line1" gives "line1". A Target ending in '/' or with no '/' is returned whole,
        /// and a null row gives an empty string.
        /// </summary>
        private static string GetEndpointName(ConnectionStatusRow snapshot)
        {
            string connectionName = snapshot?.ConnectionName;
            if (!string.IsNullOrWhiteSpace(connectionName))
            {
                return connectionName;
            }

            string target = snapshot?.Target ?? string.Empty;
            int marker = target.LastIndexOf('/');
            return marker >= 0 && marker < target.Length - 1 ? target.Substring(marker + 1) : target;
        }

        /// <summary>
        /// LocalBroker, Broker and Endpoint all map to Local, RemoteBroker to Inbound, and Publish
        /// or Remote to Outbound. Matching ignores case and surrounding spaces. Any other role, or
        /// a null row, gives an empty label.
        /// </summary>
        private static string GetDirectionLabel(ConnectionStatusRow snapshot)
        {
            string role = (snapshot?.Role ?? string.Empty).Trim();
            if (string.Equals(role, "LocalBroker", StringComparison.OrdinalIgnoreCase))
                return GetLocalizedText("DataExchangeBroker_StatusDirectionLocal", "Local");
            if (string.Equals(role, "Broker", StringComparison.OrdinalIgnoreCase))
                return GetLocalizedText("DataExchangeBroker_StatusDirectionLocal", "Local");
            if (string.Equals(role, "Endpoint", StringComparison.OrdinalIgnoreCase))
                return GetLocalizedText("DataExchangeBroker_StatusDirectionLocal", "Local");
            if (string.Equals(role, "RemoteBroker", StringComparison.OrdinalIgnoreCase))
                return GetLocalizedText("DataExchangeBroker_StatusDirectionInbound", "Inbound");
            if (string.Equals(role, "Publish", StringComparison.OrdinalIgnoreCase) || string.Equals(role, "Remote", StringComparison.OrdinalIgnoreCase))
                return GetLocalizedText("DataExchangeBroker_StatusDirectionOutbound", "Outbound");
            return string.Empty;
        }

    }
}
