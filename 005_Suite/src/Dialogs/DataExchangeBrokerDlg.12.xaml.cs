/*
 * Backs the broker dialog's status grid and its settings saving. Status rows and write-event
 * snapshots are turned into pipe-joined keys, and events get a severity from their state text.
 * Selecting a grid row refreshes the status display and hint, and opens the last-error expander
 * once for each run of error rows. The ISA-95 text fields, numeric settings and write ACL rules
 * are read from the controls and passed to ProjectSettingsHandler. OK may first prompt about
 * unsaved connections, then saves the broker settings and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using DataExchangeWriteAclRule = ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private static string BuildRowKey(ConnectionStatusRow row)
        {
            // Joins target, role and connection name with '|', so a row with target A, role R and
            // connection C gives "A|R|C".
            return $"{row.Target}|{row.Role}|{row.ConnectionName}";
        }

        private static string BuildEventKey(
            ConnectionStatusRow? row,
            DataExchangeWriteEventSnapshot? snapshot)
        {
            // Uses the first of QueuedUtc, SentUtc and CompletedUtc that is set. If the snapshot
            // is null or none of them is set, it falls back to DateTime.MinValue, so the key still
            // gets a timestamp part.
            DateTime timestamp = snapshot?.QueuedUtc
                ?? snapshot?.SentUtc
                ?? snapshot?.CompletedUtc
                ?? DateTime.MinValue;

            // Null parts become empty strings. The ticks are formatted with the invariant culture
            // so the key text does not change with the user's locale.
            return string.Join('|',
                row?.Target ?? "",
                snapshot?.RequestId ?? "",
                snapshot?.State ?? "",
                snapshot?.TagName ?? "",
                timestamp.ToUniversalTime().Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        private static string ClassifySeverity(DataExchangeWriteEventSnapshot? snapshot)
        {
            string state = snapshot?.State ?? "";

            // These are case-insensitive substring tests, so states such as "Rejected", "FAILED"
            // or "WriteTimeout" all count as errors.
            if (state.IndexOf("reject", StringComparison.OrdinalIgnoreCase) >= 0
                || state.IndexOf("fail", StringComparison.OrdinalIgnoreCase) >= 0
                || state.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0
                || state.IndexOf("denied", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "Error";
            }

            // Any other state becomes Info, including an empty state or a null snapshot.
            return "Info";
        }

        private void UpdateRuntimeIndicator()
        {
            bool running = false;

            // If reading IsRunning throws, it is treated as not running and the indicator is
            // hidden.
            try
            {
                running = Suite.Main.IsRunning;
            }
            catch
            {
                running = false;
            }

            if (ellStatusRuntimeRunning != null) {
                ellStatusRuntimeRunning.Visibility = running ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void SelectEntry(string target, string role)
        {
            // With no rows the selection is cleared, so there is nothing to fall back to.
            if (ActivityRecords.Count == 0)
            {
                dgStatus.SelectedItem = null;
                return;
            }

            ConnectionStatusRow? row = null;

            // Tries three choices in order. First an ordinal match on both target and role, but
            // only when a target is given. Then the first row with a non-blank LastError. Then the
            // first row.
            if (!string.IsNullOrWhiteSpace(target))
            {
                row = ActivityRecords.FirstOrDefault(r =>
                    string.Equals(r.Target, target, StringComparison.Ordinal)
                    && string.Equals(r.Role, role, StringComparison.Ordinal));
            }

            if (row == null)
            {
                row = ActivityRecords.FirstOrDefault(r => !string.IsNullOrWhiteSpace(r?.LastError));
            }

            if (row == null)
            {
                row = ActivityRecords.FirstOrDefault();
            }

            dgStatus.SelectedItem = row;
        }

        private void OnStatusSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The display and hint are refreshed first. The expander logic below only reads the
            // new selection.
            RefreshStatusDisplay();
            UpdateFriendlyHint();

            ConnectionStatusRow? row = dgStatus.SelectedItem as ConnectionStatusRow;
            bool hasError = !string.IsNullOrWhiteSpace(row?.LastError);

            if (hasError)
            {
                // The expander is opened only while the flag is false, and the flag is then set.
                // Selecting a row without an error clears the flag, so the next error row opens
                // the expander again.
                if (!isPollingEnabled && expStatusLastError != null)
                {
                    expStatusLastError.IsExpanded = true;
                    isPollingEnabled = true;
                }
            }
            else
            {
                isPollingEnabled = false;
            }

            UpdateStatusRow();
        }

        private void OnSaveIsaClick(object sender, RoutedEventArgs e)
        {
            SaveIsaSettings();
        }

        private void SaveIsaSettings()
        {
            // Skips saving while settings are being loaded, so filling the text boxes does not
            // write them back.
            if (isLoadingSettings)
            {
                return;
            }

            // Text boxes that are null are saved as empty strings. The changed flag is set only
            // when the handler reports success.
            bool ok = ProjectSettingsHandler.SaveDataExchangeIsa95TemplateSettings(
                txtIsaEnterprise?.Text ?? "",
                txtIsaSite?.Text ?? "",
                txtIsaArea?.Text ?? "",
                txtIsaLine?.Text ?? "",
                txtIsaCell?.Text ?? "",
                txtIsaAsset?.Text ?? "");

            if (!ok)
            {
                return;
            }

            SavedBrokerSettingsChanged = true;
        }

        private void OnNamespaceConnectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The manual-consume combo copies the namespace connection only if it has no selection
            // of its own. Link statuses and node details are refreshed only for the namespace
            // combo, but section headers are updated for every sender.
            if (sender == cbNamespaceConnection)
            {
                if (cbManualConsumeConnection != null && cbManualConsumeConnection.SelectedItem == null) {
                    cbManualConsumeConnection.SelectedItem = cbNamespaceConnection.SelectedItem; }
            }

            if (sender == cbNamespaceConnection)
            {
                RefreshLinkStatuses(GetNamespaceTags().ToList());
                UpdateNodeDetails(GetSelectedNode());
            }

            UpdateSectionHeaders();
        }

        private void OnConnectionSelectionRefresh(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised before the window has loaded are ignored.
            if (!IsLoaded) {
                return; }

            UpdateSectionHeaders();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Numeric settings are read before any prompt. If the user cancels, or saving the
            // connections fails, the dialog stays open and nothing is saved. Any other answer goes
            // on without saving the connections.
            ReadNumericSettings(out int value1, out int value2, out int value3, out int value4, out int value5, out int value6);

            if (connectionsDirty)
            {
                DialogAction action = PromptForUnsavedChanges();

                if (action == DialogAction.Cancel)
                {
                    return;
                }

                if (action == DialogAction.Save && !SaveConnections())
                {
                    return;
                }
            }

            SaveBrokerSettings(value1, value2, value3, value4, value5, value6);
            Close();
        }

        private void LoadIsaFields()
        {
            // Reads the numeric settings and applies them back through ApplyBrokerSettings.
            ReadNumericSettings(out int value1, out int value2, out int value3, out int value4, out int value5, out int value6);
            ApplyBrokerSettings(value1, value2, value3, value4, value5, value6);
        }

        private List<DataExchangeWriteAclRule> GetWriteAclRules()
        {
            // Commits any edit still pending so it is part of the result. Rules with a blank
            // SourceRole are dropped. Each kept rule is copied into a new object with normalized
            // roles and wildcards, so the entries in writeAclRules are left as they were.
            CommitWriteAclEdit();

            return writeAclRules
                .Where(rule => !string.IsNullOrWhiteSpace(rule.SourceRole))
                .Select(rule => new DataExchangeWriteAclRule
                {
                    SourceRole = ProjectSettingsHandler.NormalizeDataExchangeWriteRuleIdentity(rule.SourceRole),
                    TargetRole = ProjectSettingsHandler.NormalizeDataExchangeWriteRuleIdentity(rule.TargetRole),
                    IsaEnterpriseWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaEnterpriseWildcard),
                    IsaSiteWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaSiteWildcard),
                    IsaAreaWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaAreaWildcard),
                    IsaLineWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaLineWildcard),
                    IsaCellWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaCellWildcard),
                    IsaAssetWildcard = ProjectSettingsHandler.NormalizeDataExchangeIsa95Wildcard(rule.IsaAssetWildcard),
                    Description = rule.Description ?? "",
                    LastSeenUtcUnix = rule.LastSeenUtcUnix
                })
                .ToList();
        }
    }
}
