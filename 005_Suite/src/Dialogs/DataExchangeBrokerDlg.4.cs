/*
 * Handles the connection grid of the data exchange broker dialog: adding and removing broker
 * connections, comparing two connections field by field, and running a static settings check on
 * the selected one. Adding and checking first commit any pending grid edit and stop if that fails.
 * Adding and removing change the Connections collection and the ConnectionLabels map together,
 * then call ScheduleGridRefresh, UpdateHeaders and UpdateButtonStates2 in that order. The settings
 * check merges the selected connection's issues with whole-configuration issues into one
 * validation list, writes a summary, and shows either the issues or a success note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings.Classes;
using ServiceCommonTypes.DataExchange;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Two nulls or the same instance count as equal, and one null as unequal. Null strings are
        /// treated as empty. Name and Host are trimmed and compared ignoring case, and the other
        /// strings are compared exactly. TLS is compared as its effective value, because a gRPC
        /// protocol counts as TLS whatever UseTls holds: a gRPC connection with UseTls false
        /// matches a gRPC one with UseTls true. Protocol, validation mode and certificate modes are
        /// compared after normalizing or resolving them, so different raw values can still match.
        /// </summary>
        private static bool AreConnectionsEqual(DataExchangeConnection left, DataExchangeConnection right)
        {
            return ReferenceEquals(left, right) ||
                   (left != null && right != null &&
                    string.Equals((left.Name ?? "").Trim(), (right.Name ?? "").Trim(), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(left.DeviceId ?? "", right.DeviceId ?? "", StringComparison.Ordinal) &&
                    string.Equals(left.NodeId ?? "", right.NodeId ?? "", StringComparison.Ordinal) &&
                    string.Equals(left.GroupId ?? "", right.GroupId ?? "", StringComparison.Ordinal) &&
                    string.Equals(left.UserName ?? "", right.UserName ?? "", StringComparison.Ordinal) &&
                    string.Equals((left.Host ?? "").Trim(), (right.Host ?? "").Trim(), StringComparison.OrdinalIgnoreCase) &&
                    left.Port == right.Port &&
                    left.Enabled == right.Enabled &&
                    left.PublishEnabled == right.PublishEnabled &&
                    (IsGrpcProtocol(left.Protocol) || left.UseTls) == (IsGrpcProtocol(right.Protocol) || right.UseTls) &&
                    string.Equals(NormalizeProtocol(left.Protocol), NormalizeProtocol(right.Protocol), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(left.ClientId ?? "", right.ClientId ?? "", StringComparison.Ordinal) &&
                    left.KeepAliveSeconds == right.KeepAliveSeconds &&
                    left.CleanStart == right.CleanStart &&
                    left.DataQoS == right.DataQoS &&
                    left.AckQoS == right.AckQoS &&
                    left.CommandQoS == right.CommandQoS &&
                    left.QoS == right.QoS &&
                    string.Equals(left.Password ?? "", right.Password ?? "", StringComparison.Ordinal) &&
                    string.Equals(left.ProtectedPassword ?? "", right.ProtectedPassword ?? "", StringComparison.Ordinal) &&
                    left.ProtectedPasswordVersion == right.ProtectedPasswordVersion &&
                    string.Equals(DataExchangeMqttTlsServerValidationModes.Normalize(left.MqttTlsServerValidationMode), DataExchangeMqttTlsServerValidationModes.Normalize(right.MqttTlsServerValidationMode), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(left.MqttTlsCustomCaPath ?? "", right.MqttTlsCustomCaPath ?? "", StringComparison.Ordinal) &&
                    string.Equals(ResolveServerCertificateMode(left), ResolveServerCertificateMode(right), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(ResolveClientCertificateMode(left), ResolveClientCertificateMode(right), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(left.MqttClientCertificatePath ?? "", right.MqttClientCertificatePath ?? "", StringComparison.Ordinal) &&
                    string.Equals(left.MqttClientCertificateProtectedPassword ?? "", right.MqttClientCertificateProtectedPassword ?? "", StringComparison.Ordinal) &&
                    left.MqttClientCertificateProtectedPasswordVersion == right.MqttClientCertificateProtectedPasswordVersion);
        }

        /// <summary>
        /// Commits the cell first so a value still in its editor reaches the item before the row is
        /// committed. Only the row commit's result is returned, and false tells callers to abort.
        /// </summary>
        private bool CommitConnectionsEdit()
        {
            dgConnections.CommitEdit(DataGridEditingUnit.Cell, true);
            return dgConnections.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>
        /// Uses the same cell-then-row order as CommitConnectionsEdit, applied to the write ACL
        /// grid.
        /// </summary>
        private bool CommitWriteAclEdit()
        {
            dgWriteAcl.CommitEdit(DataGridEditingUnit.Cell, true);
            return dgWriteAcl.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void OnAddConnectionClick(object sender, RoutedEventArgs e)
        {
            // Adding while a row edit cannot be committed would leave that row half-edited, so
            // nothing is added.
            if (!CommitConnectionsEdit())
                return;
            string name = GenerateRemoteName();
            // New connections get a generated name and the loopback host as a starting point.
            DataExchangeConnection connection = CreateDefaultConnection(name, "127.0.0.1");

            Connections.Add(connection);
            // Gives the new connection an empty label so the label map keeps one entry per item in
            // Connections.
            ConnectionLabels[connection] = "";
            // Selecting and scrolling puts the new row in view for editing.
            dgConnections.SelectedItem = connection;
            dgConnections.ScrollIntoView(connection);
            ScheduleGridRefresh();
            UpdateHeaders();
            UpdateButtonStates2();
        }

        private void OnRemoveConnectionClick(object sender, RoutedEventArgs e)
        {
            DataExchangeConnection selected = dgConnections.SelectedItem as DataExchangeConnection;
            if (selected == null)
                return;

            // The last remaining connection cannot be removed, so the dialog always keeps at least
            // one.
            if (Connections.Count == 1)
            {
                CustomMessageBox.Show(this, "At least one connection is required.", "Data Exchange Broker",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!ConfirmConnectionRemoval(selected))
                return;

            // The index is computed before removal and points at the row above the removed one.
            // Removing index 3 of 5 selects index 2. Removing index 0 gives 0, which is the former
            // second row.
            int index = Math.Max(0, dgConnections.SelectedIndex - 1);
            Connections.Remove(selected);
            ConnectionLabels.Remove(selected);
            // Min clamps the index to the shrunken list, and the count check above ensures that
            // list is not empty.
            dgConnections.SelectedItem = Connections[Math.Min(index, Connections.Count - 1)];
            ScheduleGridRefresh();
            UpdateHeaders();
            UpdateButtonStates2();
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            // Apply passes null for the first three arguments and true for the last.
            RestoreConnectionSelection(null, null, null, true);
        }

        private void OnCheckSettingsClick(object sender, RoutedEventArgs e)
        {
            if (!CommitConnectionsEdit())
                return;
            DataExchangeConnection selected = dgConnections.SelectedItem as DataExchangeConnection;
            if (selected == null)
            {
                CustomMessageBox.Show(this, "Select a connection to check.", "Data Exchange Broker",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Checks only the selected connection, while ValidateConfiguration(null) adds issues
            // from the whole configuration.
            IReadOnlyList<DataExchangeValidationIssue> settingsIssues = ValidateConnection(selected, true);
            IReadOnlyList<DataExchangeValidationIssue> configurationIssues = ValidateConfiguration(null);
            List<DataExchangeValidationIssue> allIssues = settingsIssues.ToList();
            allIssues.AddRange(configurationIssues);
            // Rows for the selected connection come first and configuration rows follow, in the
            // same order as allIssues.
            List<ValidationRow> items = BuildValidationRows(selected, settingsIssues).ToList();
            items.AddRange(ToValidationRows(configurationIssues));
            ReplaceValidationRows(items);
            // Only Error severity counts. Warnings alone still produce the success message, but
            // when errors exist the message lists every issue, warnings included.
            int errorCount = allIssues.Count(issue => issue.Severity == DataExchangeValidationSeverity.Error);
            // The 1 is the number of connections checked, shown in the {0} placeholder.
            FormatValidationSummary(errorCount, 1,
                GetLocalizedText("DataExchangeBroker_CheckSettingsSummarySuccessFormat",
                    "Checked settings for {0} connection(s). No issues found."),
                GetLocalizedText("DataExchangeBroker_CheckSettingsSummaryIssuesFormat",
                    "Checked settings for {0} connection(s). Found {1} issue(s)."));

            // A zero error count shows a note that this check is static. Otherwise each issue
            // message goes on its own line.
            string message = errorCount == 0
                ? "Connection settings match the selected security profile. This is a static check only. Use Test Connection for a live connectivity probe."
                : string.Join(Environment.NewLine, allIssues.Select(issue => issue.Message));
            CustomMessageBox.Show(this, message, "Data Exchange Broker",
                MessageBoxButton.OK, errorCount == 0 ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }
    }
}
