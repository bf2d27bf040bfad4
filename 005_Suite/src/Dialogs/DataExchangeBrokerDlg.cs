/*
 * Fills in the display text of the broker dialog and derives its status summaries. Every label,
 * button and grid header string comes from GetLocalizedText, which looks the key up in StringTable
 * for the current UI culture and uses the built-in English fallback when the lookup gives a null
 * or blank result. RefreshStatusDisplay and UpdateFriendlyHint both read the shared
 * ActivityRecords collection and the row selected in dgStatus. RefreshStatusDisplay then ends by
 * refreshing the activity empty state. PopulateActivityFilters loads the three activity filter
 * combo boxes, and each of them starts with an "__All__" option.
 */
using ConfigSuite.Internationalization;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Linq;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Each text control is checked for null before it is assigned, so a missing element is
        /// skipped instead of throwing. The button and header helpers apply the same null guard.
        /// </summary>
        private void LocalizeWriteAclControls()
        {
            if (txtConfigAclTitle != null)
                txtConfigAclTitle.Text = GetLocalizedText("DataExchangeBroker_WriteAclTitle", "Remote Write Permissions");
            if (txtConfigAclHelp != null)
                txtConfigAclHelp.Text = GetLocalizedText("DataExchangeBroker_WriteAclHelp", "Controls which remote connections are allowed to write to published Read/Write tags. Remote Write Permissions are always enforced. New projects include an explicit Allow * rule that can be edited or removed. Deny rules have priority over allow rules.");
            if (txtConfigAclMqttHelp != null)
                txtConfigAclMqttHelp.Text = GetLocalizedText("DataExchangeBroker_WriteAclMqttHelp", "For MQTT/Sparkplug, Connection matches the configured broker connection that received the command, not the original MQTT publisher. Use broker ACLs/mTLS to restrict which MQTT clients can publish command topics.");
            SetLocalizedButton(btnAclAllowConnection, "DataExchangeBroker_WriteAclAllowConnection", "Allow Connection", "DataExchangeBroker_WriteAclAllowConnectionTooltip", "Creates an allow rule for the selected connection and all namespaces.");
            SetLocalizedButton(btnAclAllowNamespacePrefix, "DataExchangeBroker_WriteAclAllowNamespacePrefix", "Allow Namespace Prefix", "DataExchangeBroker_WriteAclAllowNamespacePrefixTooltip", "Creates an allow rule for the configured ISA-95 namespace prefix.");
            SetLocalizedButton(btnAclDenyAllWrites, "DataExchangeBroker_WriteAclDenyAllWrites", "Deny All Writes", "DataExchangeBroker_WriteAclDenyAllWritesTooltip", "Creates a deny rule for all connections and all namespaces. Deny rules have priority over allow rules.");
            SetLocalizedButton(btnAclAllowAllWritesForTest, "DataExchangeBroker_WriteAclAllowAllWritesForTest", "Allow All Writes for Test", "DataExchangeBroker_WriteAclAllowAllWritesForTestTooltip", "Creates a broad allow rule for all connections and all namespaces. Use only for smoke tests or lab validation, not for production.");
            SetLocalizedButton(btnAclTestPermission, "DataExchangeBroker_WriteAclTestPermission", "Test Permission", "DataExchangeBroker_WriteAclTestPermissionTooltip", "Simulates whether the selected connection and namespace would be allowed to write. It does not perform a real write.");
            SetLocalizedButton(btnAclAddRule, "DataExchangeBroker_WriteAclAddRule", "Add Rule", "DataExchangeBroker_WriteAclAddRuleTooltip", "Adds a blank remote write permission rule.");
            SetLocalizedButton(btnAclRemoveRule, "DataExchangeBroker_WriteAclRemoveRule", "Remove Rule", "DataExchangeBroker_WriteAclRemoveRuleTooltip", "Removes the selected remote write permission rule.");
            // Headers are assigned by column position, not by binding. If the dgWriteAcl columns
            // are reordered, these five indices (0 to 4) must be changed to match, or the headers
            // will land on the wrong columns.
            SetGridColumnHeader(dgWriteAcl, 0, "DataExchangeBroker_WriteAclGridEnabled", "Enabled");
            SetGridColumnHeader(dgWriteAcl, 1, "DataExchangeBroker_GridConnection", "Connection");
            SetGridColumnHeader(dgWriteAcl, 2, "DataExchangeBroker_WriteAclGridNamespacePattern", "Namespace pattern");
            SetGridColumnHeader(dgWriteAcl, 3, "DataExchangeBroker_WriteAclGridAllowWrite", "Allow write");
            SetGridColumnHeader(dgWriteAcl, 4, "DataExchangeBroker_WriteAclGridDescription", "Description");
        }

        /// <summary>
        /// Sets both the caption and the tooltip through the same fallback lookup. A null button is
        /// ignored.
        /// </summary>
        private static void SetLocalizedButton(System.Windows.Controls.Button button, string resourceKey, string fallback, string tooltipResourceKey, string tooltipFallback)
        {
            if (button == null)
                return;

            button.Content = GetLocalizedText(resourceKey, fallback);
            button.ToolTip = GetLocalizedText(tooltipResourceKey, tooltipFallback);
        }

        /// <summary>
        /// A missing key, a culture without the entry, or a whitespace-only translation all fall
        /// back to the English text. The dialog therefore never shows an empty caption.
        /// </summary>
        private static string GetLocalizedText(string key, string fallback)
        {
            var value = StringTable.ResourceManager.GetString(key, System.Globalization.CultureInfo.CurrentUICulture);
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// An out-of-range index, for example 5 on a five-column grid, does nothing at all, so a
        /// grid with fewer columns just keeps its XAML headers.
        /// </summary>
        private void SetGridColumnHeader(System.Windows.Controls.DataGrid grid, int index, string key, string fallback)
        {
            if (grid == null || grid.Columns == null || index < 0 || index >= grid.Columns.Count)
                return;

            grid.Columns[index].Header = GetLocalizedText(key, fallback);
        }

        private void RefreshStatusDisplay()
        {
            if (txtStatusConnectionHeader != null)
            {
                // "Started" counts rows that are either Connected or Degraded, so it is never
                // smaller than connectedCount. For example, with 5 rows of which 2 are Connected
                // and 1 is Degraded, the format gets 3, 5 and 2 in that order.
                var startedCount = ActivityRecords.Count(row =>
                    string.Equals(row.Status, "Connected", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(row.Status, "Degraded", StringComparison.OrdinalIgnoreCase));
                var connectedCount = ActivityRecords.Count(row => string.Equals(row.Status, "Connected", StringComparison.OrdinalIgnoreCase));
                // Invariant culture keeps the digit formatting the same no matter which UI culture
                // is set. Only the format string is localized.
                txtStatusConnectionHeader.Text = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    StringTable.DataExchangeBroker_StatusConnectionHeaderFormat,
                    startedCount,
                    ActivityRecords.Count,
                    connectedCount);
            }

            if (txtStatusLastErrorHeader != null)
            {
                // The last-error header follows the grid selection. With no selection, or a
                // selected row whose error is blank, it shows the localized no-error text;
                // otherwise it shows the error cut to 120 characters.
                var selectedRow = dgStatus?.SelectedItem as ConnectionStatusRow;
                txtStatusLastErrorHeader.Text = string.IsNullOrWhiteSpace(selectedRow?.LastError)
                    ? StringTable.DataExchangeBroker_StatusNoSelectedError
                    : TruncateMessage(selectedRow.LastError, 120);
            }

            RefreshActivityEmptyState();
        }

        private void UpdateFriendlyHint()
        {
            if (txtStatusFriendlyHint == null)
                return;

            var status = "";
            var lastError = "";
            var role = "";
            var target = "";
            var selectedRow = dgStatus?.SelectedItem as ConnectionStatusRow;
            if (selectedRow == null)
            {
                txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintIdle;
                return;
            }

            if (selectedRow != null)
            {
                status = selectedRow.Status ?? "";
                lastError = selectedRow.LastError ?? "";
                role = selectedRow.Role ?? "";
                target = selectedRow.Target ?? "";
            }

            // Checks run in a fixed order and the first match wins. Connected and Degraded status
            // override any leftover error text, and the TLS check comes before the timeout check,
            // so "TLS handshake timed out" gets the TLS hint.
            if (string.Equals(status, "Connected", StringComparison.OrdinalIgnoreCase))
            {
                txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintConnected;
                return;
            }

            if (string.Equals(status, "Degraded", StringComparison.OrdinalIgnoreCase))
            {
                txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintDegraded;
                return;
            }

            // Matching is a case-insensitive substring search, so "Certificate" and "mTLS" both
            // hit this branch.
            if (lastError.IndexOf("certificate", StringComparison.OrdinalIgnoreCase) >= 0 || lastError.IndexOf("tls", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintTls;
                return;
            }

            if (lastError.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0 || lastError.IndexOf("timed out", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintTimeout;
                return;
            }

            if (lastError.IndexOf("refused", StringComparison.OrdinalIgnoreCase) >= 0 || lastError.IndexOf("unreachable", StringComparison.OrdinalIgnoreCase) >= 0 || lastError.IndexOf("not connected", StringComparison.OrdinalIgnoreCase) >= 0 || lastError.IndexOf("disconnect", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // A refused or lost connection gets the local gRPC hint when either the role or
                // the target is "LocalBroker"; every other connection gets the general unavailable
                // hint.
                var localBroker = string.Equals(role, "LocalBroker", StringComparison.OrdinalIgnoreCase) || string.Equals(target, "LocalBroker", StringComparison.OrdinalIgnoreCase);
                txtStatusFriendlyHint.Text = localBroker ? StringTable.DataExchangeBroker_StatusFriendlyHintLocalGrpcUnavailable : StringTable.DataExchangeBroker_StatusFriendlyHintConnectionUnavailable;
                return;
            }

            // Disconnected or Failed rows whose error text matched none of the keyword groups
            // above show the generic failure hint, or the idle hint if there is no error text.
            if (string.Equals(status, "Disconnected", StringComparison.OrdinalIgnoreCase) || string.Equals(status, "Failed", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrWhiteSpace(lastError))
                    txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintGenericFailure;
                else
                    txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintIdle;
                return;
            }

            // Any other status whose error text matched none of the keyword groups ends here and
            // gets the connected hint.
            txtStatusFriendlyHint.Text = StringTable.DataExchangeBroker_StatusFriendlyHintConnected;
        }

        /// <summary>
        /// Null is treated as empty, Environment.NewLine sequences become spaces, and the result is
        /// trimmed before its length is measured. With maxLength 120, a 150-character message
        /// becomes its first 117 characters plus "...", which is exactly 120. Math.Max keeps the
        /// Substring length from going negative when maxLength is below 3.
        /// </summary>
        private static string TruncateMessage(string value, int maxLength)
        {
            var normalized = (value ?? "").Replace(Environment.NewLine, " ").Trim();
            return normalized.Length <= maxLength ? normalized : normalized.Substring(0, Math.Max(0, maxLength - 3)) + "...";
        }

        /// <summary>
        /// Returns true only when the text parses under invariant culture with any number style and
        /// the value is greater than zero. "12.5" gives true, while "0", "-2" and "abc" give false.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            double parsed;
            return double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parsed) && parsed > 0;
        }

        private void PopulateActivityFilters()
        {
            // The connection filter is given only its "All connections" entry here.
            BindFilterOptions(cbActivityConnectionFilter, new[] { new FilterOption("__All__", GetLocalizedText("DataExchangeBroker_StatusActivityAllConnections", "All connections")) });
            // The value side of each option (for example "Publish" or "Error") stays the same in
            // every language, while only the display text is localized. The Warning, Error and
            // Debug labels share their resource keys with the level filter below.
            BindFilterOptions(cbActivityTypeFilter, new[]
            {
                new FilterOption("__All__", GetLocalizedText("DataExchangeBroker_StatusActivityAllTypes", "All types")),
                new FilterOption("Publish", GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterPublish", "Publish")),
                new FilterOption("Consume", GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterConsume", "Consume")),
                new FilterOption("Write", GetLocalizedText("DataExchangeBroker_StatusActivityWrite", "Write")),
                new FilterOption("Error", GetLocalizedText("DataExchangeBroker_ConnectionStateError", "Error")),
                new FilterOption("Warning", GetLocalizedText("DataExchangeBroker_ConnectionStateWarning", "Warning")),
                new FilterOption("Debug", GetLocalizedText("DataExchangeBroker_StatusActivityDebug", "Debug"))
            });
            // The "Info" label is used as is, without a resource lookup.
            BindFilterOptions(cbActivityLevelFilter, new[]
            {
                new FilterOption("__All__", GetLocalizedText("DataExchangeBroker_StatusActivityAllLevels", "All levels")),
                new FilterOption("Info", "Info"),
                new FilterOption("Warning", GetLocalizedText("DataExchangeBroker_ConnectionStateWarning", "Warning")),
                new FilterOption("Error", GetLocalizedText("DataExchangeBroker_ConnectionStateError", "Error")),
                new FilterOption("Debug", GetLocalizedText("DataExchangeBroker_StatusActivityDebug", "Debug"))
            });
        }
    }
}
