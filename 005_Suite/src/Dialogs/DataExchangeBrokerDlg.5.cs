/*
 * Runs the broker dialog's settings check, shows live-test states and results, and sets or clears
 * the password on the selected connection. CheckAllSettings commits pending grid edits, validates
 * every non-null connection and then the whole configuration, replaces the validation grid and
 * reports the error count in a message box. Test helpers mark candidate connections as testing,
 * lock both test buttons through the shared isBusy flag, and store each result in
 * ConnectionStatuses under the connection's name. The password handlers keep only the protected
 * form of the password and adjust the MQTT authentication mode to match whether credentials
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;
using DataExchangeConnection = ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
using DataExchangeConnectionTestResult = Kernel.DataExchange.DataExchangeConnectionTestResult;
using DataExchangeCredentialProtector = ConfigSuite.ProjectSettings.Classes.DataExchangeCredentialProtector;
using DataExchangeMqttAuthenticationModes = ServiceCommonTypes.DataExchange.DataExchangeMqttAuthenticationModes;
using DataExchangeValidationIssue = ServiceCommonTypes.DataExchange.DataExchangeValidationIssue;
using DataExchangeValidationSeverity = ServiceCommonTypes.DataExchange.DataExchangeValidationSeverity;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : System.Windows.Window, System.IDisposable
    {
        private void CheckAllSettings(object sender, System.Windows.RoutedEventArgs e)
        {
            // Validation only runs once pending grid edits commit; on a false result nothing is
            // validated and no grid rows or message change.
            if (!CommitConnectionsEdit())
            {
                return;
            }

            System.Collections.Generic.List<ServiceCommonTypes.DataExchange.DataExchangeValidationIssue> issues = new System.Collections.Generic.List<ServiceCommonTypes.DataExchange.DataExchangeValidationIssue>();
            System.Collections.Generic.List<DataExchangeBrokerDlg.ValidationRow> rows = new System.Collections.Generic.List<DataExchangeBrokerDlg.ValidationRow>();
            // Set once a live check has been requested, so at most one connection per run gets a
            // live check.
            bool flag = false;

            foreach (DataExchangeConnection connection in Connections.Where(item => item != null))
            {
                // Only the first gRPC connection is live-checked: with MQTT, gRPC A and gRPC B in
                // that order, only A gets liveCheck true.
                bool liveCheck = !flag && IsGrpcProtocol(connection.Protocol);
                System.Collections.Generic.IReadOnlyList<ServiceCommonTypes.DataExchange.DataExchangeValidationIssue> connectionIssues = ValidateConnection(connection, liveCheck);
                issues.AddRange(connectionIssues);
                rows.AddRange(BuildValidationRows(connection, connectionIssues));
                flag |= liveCheck;
            }

            // Configuration-wide issues are validated with a null argument and their rows go after
            // all per-connection rows.
            System.Collections.Generic.IReadOnlyList<ServiceCommonTypes.DataExchange.DataExchangeValidationIssue> configurationIssues = ValidateConfiguration(null);
            issues.AddRange(configurationIssues);
            rows.AddRange(ToValidationRows(configurationIssues));
            ReplaceValidationRows(rows);

            // Only Error severity is counted; warnings and info still appear in the grid but do
            // not change the count, the message text or the icon.
            int count = issues.Count(issue => issue != null && issue.Severity == DataExchangeValidationSeverity.Error);
            // The connection count covers only enabled connections with IsIn set, although every
            // non-null connection was validated above.
            FormatValidationSummary(count, Connections.Count(item => item != null && item.Enabled && item.IsIn), GetLocalizedText("DataExchangeBroker_CheckAllSettingsSummarySuccessFormat", "Checked settings for {0} connection(s). No issues found."), GetLocalizedText("DataExchangeBroker_CheckAllSettingsSummaryIssuesFormat", "Checked settings for {0} connection(s). Found {1} issue(s)."));
            // A zero count reports a static pass only and says so, because live reachability is
            // not part of this check.
            string message = count == 0
                ? "All Data Exchange connection rows passed the static settings check. This does not confirm live broker/runtime reachability."
                : $"Settings check found {count} issue(s). Review the grid on the right.";
            WPFHelpers.Dialogs.CustomMessageBox.Show(this, message, "Data Exchange Broker", MessageBoxButton.OK, count == 0 ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        private void SetConnectionsTestingState(System.Collections.Generic.IEnumerable<DataExchangeConnection> connections)
        {
            // A null argument gives no candidates, and only enabled connections with IsIn set are
            // marked as testing.
            System.Collections.Generic.IEnumerable<DataExchangeConnection> candidates = connections?.Where(item => item != null && item.Enabled && item.IsIn);
            foreach (DataExchangeConnection connection in candidates ?? System.Linq.Enumerable.Empty<DataExchangeConnection>())
            {
                connection.SetConnectionState("Testing", this.GetLocalizedText("DataExchangeBroker_ConnectionStateTesting", "Testing"), this.GetLocalizedText("DataExchangeBroker_ConnectionStateTestingMessage", "Testing live connectivity now..."));
            }

            // The grid refresh is scheduled rather than run inline, so several state changes can
            // share one redraw.
            ScheduleGridRefresh();
        }

        private void SetTestButtonsEnabled(bool busy)
        {
            // isBusy is set even when the buttons are null, so only the button updates are skipped
            // in that case.
            isBusy = busy;
            if (btnTestConnection != null)
            {
                btnTestConnection.IsEnabled = !busy;
            }

            if (btnTestAllConnections != null)
            {
                btnTestAllConnections.IsEnabled = !busy;
            }
        }

        private void ApplyTestResult(DataExchangeConnection connection, DataExchangeConnectionTestResult result)
        {
            if (connection == null || result == null)
            {
                return;
            }

            string name = GetConnectionName(connection);
            DataExchangeBrokerDlg.ConnectionTestStatus status = new DataExchangeBrokerDlg.ConnectionTestStatus();
            // A failed test yields Error status with the localized error label; a success yields
            // Success and its own label.
            status.SetStatus(result.Success ? "Success" : "Error");
            status.Label = result.Success
                ? this.GetLocalizedText("DataExchangeBroker_ConnectionStateSuccess", "Success")
                : this.GetLocalizedText("DataExchangeBroker_ConnectionStateError", "Error");
            // Null code or message from the result is stored as an empty string.
            status.Code = result.Code ?? "";
            status.Message = result.Message ?? "";
            // Results are keyed by connection name, so a later result for the same name replaces
            // the earlier one.
            ConnectionStatuses[name] = status;

            RefreshConnectionStatuses();
            ScheduleGridRefresh();
        }

        private System.Collections.Generic.IEnumerable<DataExchangeBrokerDlg.ValidationRow> CreateResultRows(DataExchangeConnection connection, DataExchangeConnectionTestResult result)
        {
            // A blank code falls back to DXTEST_OK whatever the outcome; a null result gives
            // DXTEST_OK, an empty message and Error severity, since Success is not true.
            string code = string.IsNullOrWhiteSpace(result?.Code) ? "DXTEST_OK" : result.Code;
            string message = result?.Message ?? "";
            string name = GetConnectionDisplayName(connection);
            return new[] { DataExchangeBrokerDlg.ValidationRow.Create(result?.Success == true ? DataExchangeValidationSeverity.Info.ToString() : DataExchangeValidationSeverity.Error.ToString(), code, name, message) };
        }

        private void OnSetPasswordClick(object sender, System.Windows.RoutedEventArgs e)
        {
            DataExchangeConnection connection = dgConnections.SelectedItem as DataExchangeConnection;
            if (connection == null)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(this, "Select a connection before setting a password.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!TryPromptPassword(out string password))
            {
                return;
            }

            // The password is kept only in protected form with version 1, and the plain field is
            // blanked.
            connection.ProtectedPassword = DataExchangeCredentialProtector.Protect(password);
            connection.ProtectedPasswordVersion = 1;
            connection.Password = "";
            if (IsMqttProtocol(connection.Protocol))
            {
                // Any mode that uses a client certificate becomes
                // UsernamePasswordAndClientCertificate; every other mode becomes UsernamePassword.
                connection.MqttAuthenticationMode = DataExchangeMqttAuthenticationModes.UsesClientCertificate(GetMqttAuthenticationMode(connection))
                    ? "UsernamePasswordAndClientCertificate"
                    : "UsernamePassword";
            }

            // Grid, headers and button states are refreshed so the edited connection shows its new
            // credential state.
            ScheduleGridRefresh();
            UpdateHeaders();
            UpdateButtonStates2();
        }

        private void OnClearPasswordClick(object sender, System.Windows.RoutedEventArgs e)
        {
            DataExchangeConnection connection = dgConnections.SelectedItem as DataExchangeConnection;
            if (connection == null)
            {
                return;
            }

            connection.Password = "";
            connection.ProtectedPassword = "";
            connection.ProtectedPasswordVersion = 0;
            // The mode changes only if it currently uses a username and password:
            // UsernamePasswordAndClientCertificate becomes ClientCertificate and UsernamePassword
            // becomes None, while a mode without a username and password stays as it is.
            if (IsMqttProtocol(connection.Protocol) && DataExchangeMqttAuthenticationModes.UsesUserNamePassword(GetMqttAuthenticationMode(connection)))
            {
                connection.MqttAuthenticationMode = DataExchangeMqttAuthenticationModes.UsesClientCertificate(GetMqttAuthenticationMode(connection))
                    ? "ClientCertificate"
                    : "None";
            }

            ScheduleGridRefresh();
            UpdateHeaders();
            UpdateButtonStates2();
        }
    }
}
