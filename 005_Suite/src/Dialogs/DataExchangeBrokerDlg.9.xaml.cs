/*
 * Sets the display text of the broker dialog's status and activity area from localization keys.
 * This covers tab headers, titles, detail labels, the refresh button, the activity buttons and
 * filter labels, and the column headers of the status and activity grids. Each text is looked up
 * with GetLocalizedText, which is given a resource key and an English text. Grid headers go
 * through SetGridColumnHeader by column position. Every control reference is null-checked first,
 * so a control that is null at call time is skipped while the rest are still set.
 */
using System;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Writes every text in one pass and keeps no state of its own, so it can be called again
        /// to refresh the texts. Apart from the lookups, the only field whose value changes the
        /// result is isActivityLive, which picks the pause button's label.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            // This tab header and the connection title set below on txtStatusConnectionTitle use
            // the same key, so both show the same text.
            if (txtStatusConnectionsTabHeader != null) txtStatusConnectionsTabHeader.Text = GetLocalizedText("DataExchangeBroker_StatusConnectionStatus", "Connection Status");
            if (txtStatusSummaryHeader != null) txtStatusSummaryHeader.Text = GetLocalizedText("DataExchangeBroker_StatusSummary", "Summary");
            if (txtStatusActivityTabHeader != null) txtStatusActivityTabHeader.Text = GetLocalizedText("DataExchangeBroker_StatusRecentActivity", "Recent Activity");
            if (txtStatusConnectionTitle != null) txtStatusConnectionTitle.Text = GetLocalizedText("DataExchangeBroker_StatusConnectionStatus", "Connection Status");
            if (txtStatusSelectedErrorTitle != null) txtStatusSelectedErrorTitle.Text = GetLocalizedText("DataExchangeBroker_StatusSelectedConnectionError", "Selected Connection Error");
            // The three run labels get ": " appended after the lookup, so a lookup returning
            // "Target" yields "Target: ". The colon is not part of the resource text.
            if (runStatusDetailTargetLabel != null) runStatusDetailTargetLabel.Text = GetLocalizedText("DataExchangeBroker_GridTarget", "Target") + ": ";
            if (runStatusDetailRoleLabel != null) runStatusDetailRoleLabel.Text = GetLocalizedText("DataExchangeBroker_GridRole", "Role") + ": ";
            if (runStatusDetailStatusLabel != null) runStatusDetailStatusLabel.Text = GetLocalizedText("DataExchangeBroker_GridStatus", "Status") + ": ";
            // Unlike the run labels above, no separator is appended to this label.
            if (txtStatusDetailLastErrorLabel != null) txtStatusDetailLastErrorLabel.Text = GetLocalizedText("DataExchangeBroker_StatusLastError", "Last Error");
            if (btnRefreshStatus != null) btnRefreshStatus.Content = GetLocalizedText("DataExchangeBroker_StatusRefreshAll", "Refresh All");
            if (txtStatusActivityHint != null) txtStatusActivityHint.Text = GetLocalizedText("DataExchangeBroker_StatusActivityHint", "Online activity shown here is captured while this dialog is open. Publish and Consume rows are connection-level markers derived from counters; they are not per-tag/value events.");
            // The label comes from isActivityLive as it is read at this moment: true gives the
            // Resume text and false gives the Pause text. Because it is computed only here, the
            // button keeps this label until this method runs again or other code sets Content.
            if (btnActivityPause != null) btnActivityPause.Content = isActivityLive ? GetLocalizedText("DataExchangeBroker_StatusActivityResume", "Resume") : GetLocalizedText("DataExchangeBroker_StatusActivityPause", "Pause");
            if (btnActivityClear != null) btnActivityClear.Content = GetLocalizedText("DataExchangeBroker_StatusActivityClear", "Clear");
            // The search label reuses a key from the GView context-menu set rather than a
            // DataExchangeBroker key, so its text follows that shared entry.
            if (lblActivitySearch != null) lblActivitySearch.Content = GetLocalizedText("GView_ContextMenuItem_Search", "Search");
            if (lblActivityConnection != null) lblActivityConnection.Content = GetLocalizedText("DataExchangeBroker_GridConnection", "Connection");
            if (lblActivityType != null) lblActivityType.Content = GetLocalizedText("DataExchangeBroker_StatusActivityType", "Type");
            if (lblActivityLevel != null) lblActivityLevel.Content = GetLocalizedText("DataExchangeBroker_StatusActivityLevel", "Level");
            if (btnActivityClearFilters != null) btnActivityClearFilters.Content = GetLocalizedText("DataExchangeBroker_StatusActivityClearFilters", "Clear Filters");
            // Headers are addressed by column index 0 to 36, so the order here must match the
            // column order of dgStatus. If a column is inserted or moved, every header from that
            // point on is written to the wrong column.
            if (dgStatus != null)
            {
                // Column 0 reuses the Target key that also feeds runStatusDetailTargetLabel, so
                // the grid header and the detail label read alike apart from the appended colon.
                SetGridColumnHeader(dgStatus, 0, "DataExchangeBroker_GridTarget", "Target");
                SetGridColumnHeader(dgStatus, 1, "DataExchangeBroker_GridRole", "Role");
                SetGridColumnHeader(dgStatus, 2, "DataExchangeBroker_GridStatus", "Status");
                SetGridColumnHeader(dgStatus, 3, "DataExchangeBroker_StatusDirection", "Direction");
                SetGridColumnHeader(dgStatus, 4, "DataExchangeBroker_GridProtocol", "Protocol");
                SetGridColumnHeader(dgStatus, 5, "DataExchangeBroker_StatusPublishPerSecond", "Publish/s");
                SetGridColumnHeader(dgStatus, 6, "DataExchangeBroker_StatusConsumePerSecond", "Consume/s");
                SetGridColumnHeader(dgStatus, 7, "DataExchangeBroker_StatusRemoteTags", "Remote Tags");
                SetGridColumnHeader(dgStatus, 8, "DataExchangeBroker_StatusLatencyMs", "Latency ms");
                SetGridColumnHeader(dgStatus, 9, "DataExchangeBroker_StatusPendingWrites", "Pending Writes");
                SetGridColumnHeader(dgStatus, 10, "DataExchangeBroker_StatusFailures", "Failures");
                // This header shares its key with txtStatusDetailLastErrorLabel, so the column and
                // the detail label change together.
                SetGridColumnHeader(dgStatus, 11, "DataExchangeBroker_StatusLastError", "Last Error");
                SetGridColumnHeader(dgStatus, 12, "DataExchangeBroker_StatusReconnects", "Reconnects");
                SetGridColumnHeader(dgStatus, 13, "DataExchangeBroker_StatusSkipped", "Skipped");
                SetGridColumnHeader(dgStatus, 14, "DataExchangeBroker_StatusBatchAverage", "Batch avg");
                SetGridColumnHeader(dgStatus, 15, "DataExchangeBroker_StatusPollMs", "Poll ms");
                SetGridColumnHeader(dgStatus, 16, "DataExchangeBroker_StatusCycleMs", "Cycle ms");
                SetGridColumnHeader(dgStatus, 17, "DataExchangeBroker_StatusScanMs", "Scan ms");
                SetGridColumnHeader(dgStatus, 18, "DataExchangeBroker_StatusRuntimeCpuPercent", "Runtime CPU %");
                SetGridColumnHeader(dgStatus, 19, "DataExchangeBroker_StatusMqttRxPerSecond", "MQTT rx/s");
                SetGridColumnHeader(dgStatus, 20, "DataExchangeBroker_StatusMqttIgnored", "MQTT ignored");
                SetGridColumnHeader(dgStatus, 21, "DataExchangeBroker_StatusMqttDataQueue", "MQTT data Q");
                SetGridColumnHeader(dgStatus, 22, "DataExchangeBroker_StatusMqttControlQueue", "MQTT ctrl Q");
                SetGridColumnHeader(dgStatus, 23, "DataExchangeBroker_StatusMqttDataMs", "MQTT data ms");
                SetGridColumnHeader(dgStatus, 24, "DataExchangeBroker_StatusMqttCommandMs", "MQTT cmd ms");
                SetGridColumnHeader(dgStatus, 25, "DataExchangeBroker_StatusMqttAckMs", "MQTT ack ms");
                SetGridColumnHeader(dgStatus, 26, "DataExchangeBroker_StatusQueued", "Queued");
                SetGridColumnHeader(dgStatus, 27, "DataExchangeBroker_StatusSent", "Sent");
                SetGridColumnHeader(dgStatus, 28, "DataExchangeBroker_StatusAccepted", "Accepted");
                SetGridColumnHeader(dgStatus, 29, "DataExchangeBroker_StatusApplied", "Applied");
                SetGridColumnHeader(dgStatus, 30, "DataExchangeBroker_StatusRejected", "Rejected");
                SetGridColumnHeader(dgStatus, 31, "DataExchangeBroker_StatusFailed", "Failed");
                SetGridColumnHeader(dgStatus, 32, "DataExchangeBroker_StatusTimedOut", "Timed out");
                SetGridColumnHeader(dgStatus, 33, "DataExchangeBroker_StatusAcl", "ACL");
                SetGridColumnHeader(dgStatus, 34, "DataExchangeBroker_StatusAudit", "Audit");
                SetGridColumnHeader(dgStatus, 35, "DataExchangeBroker_StatusOldestMs", "Oldest ms");
                SetGridColumnHeader(dgStatus, 36, "DataExchangeBroker_StatusDiagnostics", "Diagnostics");
            }
            // The activity grid is indexed 0 to 9 in the same positional way. Six of its keys
            // (Level, Type, Connection, Protocol, Direction, Latency ms) are also used by the
            // filter labels or by dgStatus, so editing one of those resource entries changes every
            // place that uses it.
            if (dgActivity != null)
            {
                SetGridColumnHeader(dgActivity, 0, "DataExchangeBroker_StatusActivityTime", "Time");
                SetGridColumnHeader(dgActivity, 1, "DataExchangeBroker_StatusActivityLevel", "Level");
                SetGridColumnHeader(dgActivity, 2, "DataExchangeBroker_StatusActivityType", "Type");
                SetGridColumnHeader(dgActivity, 3, "DataExchangeBroker_GridConnection", "Connection");
                SetGridColumnHeader(dgActivity, 4, "DataExchangeBroker_GridProtocol", "Protocol");
                SetGridColumnHeader(dgActivity, 5, "DataExchangeBroker_StatusDirection", "Direction");
                SetGridColumnHeader(dgActivity, 6, "DataExchangeBroker_GridTag", "Tag");
                SetGridColumnHeader(dgActivity, 7, "DataExchangeBroker_GridNamespace", "Namespace");
                SetGridColumnHeader(dgActivity, 8, "DataExchangeBroker_GridMessage", "Message");
                SetGridColumnHeader(dgActivity, 9, "DataExchangeBroker_StatusLatencyMs", "Latency ms");
            }
        }
    }
}
