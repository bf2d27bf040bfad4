/*
 * Handles the connection grid's editing events, the MQTT security editor and the validation panel
 * of the data exchange broker dialog. Selecting a row refreshes the security button. Starting an
 * edit marks the connection list dirty and enables Save. When a cell or row edit ends, the button
 * refresh is queued on the dispatcher so it sees the committed value. Validation combines each
 * connection's settings, its credential protection status and protocol-specific certificate
 * checks, plus a configuration-level publish target check. The resulting issues become
 * ValidationRow entries in AclRows, and a coloured summary text is set beside them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using App.MqttSecurity;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg : Window
{
    /// <summary>
    /// Needs a DataExchangeConnection selected in the grid and opens MqttSecurityWindow only for
    /// MQTT protocols. The window's values are copied back only when it closes with OK, so
    /// cancelling leaves the connection untouched.
    /// </summary>
    private void OnEditSecurityClick(object sender, RoutedEventArgs e)
    {
        if (dgConnections.SelectedItem is not DataExchangeConnection selected)
        {
            CustomMessageBox.Show(this,
                GetLocalizedText("DataExchangeBroker_SelectConnectionForSecurity", "Select an MQTT/Sparkplug connection before editing security settings."),
                "Data Exchange Broker",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        // Non-MQTT selections return silently, with no message like the one shown when nothing is
        // selected.
        if (!IsMqttProtocol(selected.Protocol))
        {
            return;
        }

        var dlg = new MqttSecurityWindow(selected)
        {
            Owner = this
        };
        // ShowDialog returns a nullable bool; both false and null count as cancel.
        if (dlg.ShowDialog() != true)
        {
            return;
        }

        // Every security field, including the plain and protected passwords and their versions, is
        // written straight onto the selected grid item, so the change shows in the grid before it
        // is saved.
        selected.UseTls = dlg.UseTls;
        selected.MqttTlsServerValidationMode = dlg.GetServerValidationMode();
        selected.MqttTlsCustomCaPath = dlg.GetCaCertificatePath();
        selected.MqttAuthenticationMode = dlg.GetAuthenticationMode();
        selected.UserName = dlg.UserName;
        selected.Password = dlg.GetPassword();
        selected.ProtectedPassword = dlg.GetProtectedPassword();
        selected.ProtectedPasswordVersion = dlg.GetProtectedPasswordVersion();
        selected.MqttClientCertificateMode = dlg.GetClientCertificateMode();
        selected.MqttClientCertificatePath = dlg.GetClientCertificatePath();
        selected.MqttClientCertificateProtectedPassword = dlg.GetClientCertificateProtectedPassword();
        selected.MqttClientCertificateProtectedPasswordVersion = dlg.GetClientCertificateProtectedPasswordVersion();
        // The grid, headers and buttons are refreshed only after all fields are assigned, so they
        // reflect the complete new security state.
        ScheduleGridRefresh();
        UpdateHeaders();
        UpdateButtonStates2();
    }

    private void OnConnectionSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateConnectionSecurityButton();
    }

    private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
        // The null-conditional access covers missing event data or rows whose item is not a
        // connection; those rows fall through and are treated as ordinary edits.
        var row = e?.Row?.Item as DataExchangeConnection;
        // For gRPC rows, columns whose binding path is a reserved key cannot be edited. The edit
        // is cancelled before the dirty flag is set, so a refused edit does not enable Save.
        if (row != null && IsGrpcProtocol(row.Protocol) && IsSecretColumn(e.Column))
        {
            e.Cancel = true;
            return;
        }

        // Any edit that is allowed to start marks the list dirty, even if the value is then left
        // unchanged.
        connectionsDirty = true;
        if (btnSaveConnections != null)
        {
            btnSaveConnections.IsEnabled = true;
        }

        if (txtConnectionDraftHint != null)
        {
            txtConnectionDraftHint.Text = GetLocalizedText(
                "DataExchangeBroker_ConfigConnectionsDirtyHint",
                "You have unsaved connection changes. Namespace and Status still use the last saved connection list until you click Save.");
        }
    }

    private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        // ContextIdle priority defers the button update until the grid has committed the edited
        // value to the bound item.
        Dispatcher.BeginInvoke(new Action(UpdateButtonStates2), System.Windows.Threading.DispatcherPriority.ContextIdle);
    }

    private void OnRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
    {
        Dispatcher.BeginInvoke(new Action(UpdateButtonStates2), System.Windows.Threading.DispatcherPriority.ContextIdle);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Guards against the handler running before the window is actually loaded.
        if (!IsLoaded)
        {
            return;
        }

        Dispatcher.BeginInvoke(new Action(UpdateButtonStates2), System.Windows.Threading.DispatcherPriority.ContextIdle);
    }

    private void OnRefreshRequested(object sender, RoutedEventArgs e)
    {
        // The refresh request is handled by saving the connection list.
        SaveConnections();
    }

    /// <summary>
    /// A column counts as secret only when its bound property path appears in ReservedKeys. A null
    /// column or one with no readable path is never secret.
    /// </summary>
    private static bool IsSecretColumn(DataGridColumn column)
    {
        if (column == null)
        {
            return false;
        }

        if (!TryGetColumnPath(column, out var path))
        {
            return false;
        }

        return ReservedKeys.Contains(path);
    }

    /// <summary>
    /// Reads the path from a bound column's Binding or a combo box column's SelectedItemBinding.
    /// Other column types, bindings that are not a plain Binding, and blank paths return false with
    /// path set to "".
    /// </summary>
    private static bool TryGetColumnPath(DataGridColumn column, out string path)
    {
        path = "";
        if (column is DataGridBoundColumn boundColumn && boundColumn.Binding is Binding binding)
        {
            path = binding.Path?.Path ?? "";
            return !string.IsNullOrWhiteSpace(path);
        }

        if (column is DataGridComboBoxColumn comboColumn && comboColumn.SelectedItemBinding is Binding selectedBinding)
        {
            path = selectedBinding.Path?.Path ?? "";
            return !string.IsNullOrWhiteSpace(path);
        }

        return false;
    }

    /// <summary>
    /// Checks one connection against the "Production" security profile. Broker info, credential
    /// flags and certificate issues are gathered first and then passed to
    /// DataExchangeConnectionValidator.
    /// </summary>
    private IReadOnlyList<DataExchangeValidationIssue> ValidateConnection(DataExchangeConnection connection, bool includeGrpcCertificates)
    {
        var info = BuildBrokerConnectionInfo(connection, true, false);
        var hasCredential = connection?.HasAnyPassword ?? false;
        var hasProtectedPasswordError = false;
        // A protected password error is flagged only when a protected password is stored but
        // cannot be unprotected. An empty protected password is not an error here.
        if (!string.IsNullOrWhiteSpace(connection?.ProtectedPassword) &&
            !DataExchangeCredentialProtector.TryUnprotect(connection.ProtectedPassword, out _, out _))
        {
            hasProtectedPasswordError = true;
        }

        IReadOnlyList<DataExchangeValidationIssue> certificateIssues;
        // gRPC certificate checks run only when the caller asks for them, while MQTT security
        // checks run whenever the protocol is MQTT. Other protocols contribute no certificate
        // issues.
        if (includeGrpcCertificates && IsGrpcProtocol(connection?.Protocol))
        {
            certificateIssues = DataExchangeCertificateDiagnostics.ValidateGrpcCertificates(null);
        }
        else if (IsMqttProtocol(connection?.Protocol))
        {
            certificateIssues = MqttDataExchangeSecurityHelper.Validate(info, true);
        }
        else
        {
            certificateIssues = Array.Empty<DataExchangeValidationIssue>();
        }

        return DataExchangeConnectionValidator.Validate(info, new DataExchangeConnectionValidationContext
        {
            SecurityProfile = "Production",
            HasCredential = hasCredential,
            PasswordIsProtected = connection?.HasProtectedPassword ?? false,
            HasProtectedPasswordError = hasProtectedPasswordError,
            CertificateIssues = certificateIssues
        });
    }

    private IReadOnlyList<DataExchangeValidationIssue> ValidateConfiguration(IReadOnlyList<ITag> publishTags = null)
    {
        // Publish tags are collected only when the caller did not pass them, so callers that
        // already hold the list avoid collecting it again.
        publishTags ??= CollectPublishTags().ToList();
        var brokerEnabled = ckBrokerEnabled?.IsChecked == true;
        // A warning is returned only when publish tags exist and there is neither an enabled local
        // broker nor a publish target connection. In every other case the result is empty.
        if (HasAnyTag(publishTags) && !HasLocalBrokerOrPublishTarget(brokerEnabled, Connections))
        {
            return new[]
            {
                DataExchangeConnectionValidator.BuildIssue(
                    DataExchangeValidationSeverity.Warning,
                    "DXCFG_PUBLISH_TARGET_REQUIRED",
                    GetLocalizedText("DataExchangeBroker_ConfigPublishTarget", "Publish Target"),
                    GetLocalizedText("DataExchangeBroker_PublishTargetValidationWarning", "Publish tags are configured, but the local gRPC broker is disabled and no enabled connection is marked as Publish Target."))
            };
        }

        return Array.Empty<DataExchangeValidationIssue>();
    }

    private IEnumerable<ValidationRow> BuildValidationRows(DataExchangeConnection connection, IReadOnlyList<DataExchangeValidationIssue> issues)
    {
        // Non-empty issues map one to one onto rows. A null or empty list yields a single DXCFG_OK
        // row named after the connection.
        if (issues != null && issues.Count > 0)
        {
            return issues.Select(ValidationRow.FromIssue);
        }

        return new[]
        {
            ValidationRow.CreateDefault(
                "DXCFG_OK",
                GetConnectionDisplayName(connection),
                GetLocalizedText("DataExchangeBroker_ValidationConnectionOk", "Connection settings match the selected security profile."))
        };
    }

    private static IEnumerable<ValidationRow> ToValidationRows(IEnumerable<DataExchangeValidationIssue> issues)
    {
        // Issues whose operation code is handled only by a host prompt are left out. Issues
        // without an operation code are kept.
        return (issues ?? Enumerable.Empty<DataExchangeValidationIssue>())
            .Where(issue => string.IsNullOrWhiteSpace(issue.OperationCode) ||
                            !DataExchangeValidationOperations.UsesHostPromptOnly(issue.OperationCode))
            .Select(ValidationRow.FromIssue);
    }

    private void ShowValidationIssues(IEnumerable<DataExchangeValidationIssue> issues)
    {
        ReplaceValidationRows(ToValidationRows(issues));
    }

    private void ReplaceValidationRows(IEnumerable<ValidationRow> rows)
    {
        // The same AclRows instance is cleared and refilled rather than replaced.
        AclRows.Clear();
        foreach (var row in rows ?? Enumerable.Empty<ValidationRow>())
        {
            AclRows.Add(row);
        }
    }

    private void ResetValidationSummary()
    {
        // Clears the rows and restores the grey placeholder text.
        ReplaceValidationRows(Array.Empty<ValidationRow>());

        if (txtValidationSummary == null)
        {
            return;
        }

        txtValidationSummary.Text = GetLocalizedText(
            "DataExchangeBroker_ValidationPanelPlaceholder",
            "Settings checks and live connection tests appear here.");
        txtValidationSummary.Foreground = Brushes.DimGray;
    }

    private void ReportValidationSummary(int issueCount, int total)
    {
        // In both format strings, {0} is the number of connections validated and {1} is the issue
        // count.
        FormatValidationSummary(
            issueCount,
            total,
            GetLocalizedText("DataExchangeBroker_ValidationSummarySuccessFormat", "Validated {0} connection(s). No issues found."),
            GetLocalizedText("DataExchangeBroker_ValidationSummaryIssuesFormat", "Validated {0} connection(s). Found {1} issue(s)."));
    }

    private void FormatValidationSummary(int issueCount, int total, string successFormat, string issuesFormat)
    {
        if (txtValidationSummary == null)
        {
            return;
        }

        // For example, issueCount 2 and total 3 give "Validated 3 connection(s). Found 2
        // issue(s)." in Firebrick, while issueCount 0 gives the success text in SeaGreen.
        SetValidationMessage(
            issueCount > 0
                ? string.Format(CultureInfo.InvariantCulture, issuesFormat, total, issueCount)
                : string.Format(CultureInfo.InvariantCulture, successFormat, total),
            issueCount > 0 ? Brushes.Firebrick : Brushes.SeaGreen);
    }

    private void SetValidationMessage(string message, Brush foreground)
    {
        if (txtValidationSummary == null)
        {
            return;
        }

        txtValidationSummary.Text = message ?? "";
        // A null brush falls back to DimGray, the same colour as the placeholder.
        txtValidationSummary.Foreground = foreground ?? Brushes.DimGray;
    }

    private static string GetConnectionDisplayName(DataExchangeConnection connection)
    {
        var name = connection?.Name;
        // A null or blank name shows as "Default", and any other name is trimmed, so "  Line A "
        // becomes "Line A".
        return string.IsNullOrWhiteSpace(name) ? "Default" : name.Trim();
    }
}
