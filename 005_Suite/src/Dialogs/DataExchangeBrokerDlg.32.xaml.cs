/*
 * Drives the selection and bulk-plan actions of the namespace review grid, plus building the
 * broker connection info for the selected connection. The select buttons run a predicate over
 * every entry of BulkPlanItems and overwrite its IsSelectedForApply flag. The discard buttons
 * remove matching pending items through DiscardPlanItems and report the count as a warning
 * summary. The timeout preview adds Advanced plan items for remote tags that have no pending
 * Consume change. Applying writes each timeout to its tag, saves the tag, drops the applied rows
 * and marks TagManager changed. Connection info is mapped from a DataExchangeConnection, resolving
 * protected passwords and optionally filling blank host and port with defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs;

/// <summary>
/// Dialog to manage global data-exchange broker connection settings and Consume/Publish bulk actions.
/// </summary>
public partial class DataExchangeBrokerDlg : Window, IDisposable
{
    /// <summary>
    /// Marks only the items that pass the cached IsApplyWithoutError predicate.
    /// ApplySelectionFilter overwrites every flag, so items that fail the test are cleared even if
    /// they were selected before.
    /// </summary>
    private void OnSelectAllClick(object a, RoutedEventArgs c)
    {
        ApplySelectionFilter(DelegateCache.Instance.IsApplyWithoutError);
    }

    private void OnSelectConsumeClick(object a, RoutedEventArgs c)
    {
        ApplySelectionFilter(IsApplicableConsume);
    }

    private void OnSelectPublishClick(object a, RoutedEventArgs c)
    {
        ApplySelectionFilter(IsPublishCandidate);
    }

    private void OnSelectTimeoutClick(object a, RoutedEventArgs c)
    {
        ApplySelectionFilter(IsApplicableAdvanced);
    }

    private void OnDiscardSelectedClick(object a, RoutedEventArgs c)
    {
        // DiscardPlanItems returns how many items it removed, and that count feeds the summary
        // text; a count of 0 still produces a warning summary.
        int num = DiscardPlanItems(DelegateCache.Instance.IsSelected);
        StoreSummaryForMode(MessageSeverity.Warning, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDiscardSelectedSummaryFormat", "Discarded {0} selected pending change(s)."), num));
    }

    private void OnDiscardPublishClick(object a, RoutedEventArgs c)
    {
        int num = DiscardPlanItems(IsPublishItem);
        // The localized group label fills the {1} slot of the shared group format, so each discard
        // button reuses one message template.
        StoreSummaryForMode(MessageSeverity.Warning, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDiscardGroupSummaryFormat", "Discarded {0} pending {1} change(s)."), num, GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterPublish", "Publish")));
    }

    private void OnDiscardConsumeClick(object a, RoutedEventArgs c)
    {
        int num = DiscardPlanItems(IsConsumeItem);
        StoreSummaryForMode(MessageSeverity.Warning, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDiscardGroupSummaryFormat", "Discarded {0} pending {1} change(s)."), num, GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterConsume", "Consume")));
    }

    private void OnDiscardAdvancedClick(object a, RoutedEventArgs c)
    {
        int num = DiscardPlanItems(IsAdvancedItem);
        StoreSummaryForMode(MessageSeverity.Warning, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDiscardGroupSummaryFormat", "Discarded {0} pending {1} change(s)."), num, GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterAdvanced", "Advanced")));
    }

    /// <summary>
    /// Reads the pending BulkPlanItems before adding new rows. Remote tags that already have a
    /// pending Consume change are therefore kept out of the preview rather than duplicated as
    /// Advanced rows.
    /// </summary>
    private void BuildTimeoutPreview(object a, RoutedEventArgs c)
    {
        BulkPlanBuilder builder = new BulkPlanBuilder();
        builder.RecommendedTimeoutMs = GetAdaptiveMaxPollIntervalMs();
        // The exclusion set holds trimmed local tag names compared with OrdinalIgnoreCase, so "
        // Pump1 " and "PUMP1" collapse to one entry. Its Count is the skipped number reported in
        // the summary.
        builder.ExcludedTags = BulkPlanItems
            .Where(DelegateCache.Instance.HasConsumeLocalTag)
            .Select(DelegateCache.Instance.GetTrimmedLocalTagName)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Case-insensitive ordering by tag name keeps the preview rows in a stable alphabetical
        // order. Each item is built with the recommended timeout assigned to the builder just
        // above.
        IReadOnlyList<DataExchangeBulkPlanItem> items = CollectTags()
            .Where(DelegateCache.Instance.IsRemoteTagItem)
            .Where(builder.IsNotExcluded)
            .OrderBy(GetTagName, StringComparer.OrdinalIgnoreCase)
            .Select(builder.BuildPlanItem)
            .ToList();
        AddPlanItems(items, ExchangeAction.Advanced, "AdvancedTimeoutPreview", true);
        string message = $"Remote timeout preview: recommendation {builder.RecommendedTimeoutMs} ms. Select rows and click Apply Timeout.";
        // The default English preview message is used only when nothing was excluded; otherwise
        // the localized text that also reports the skipped count replaces it.
        if (builder.ExcludedTags.Count > 0)
        {
            message = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceRecommendedTimeoutSkippedByConsumeSettingsFormat", "Remote timeout preview: recommendation {0} ms. Skipped {1} tag(s) because they already have pending Consume settings changes."), builder.RecommendedTimeoutMs, builder.ExcludedTags.Count);
        }
        StoreSummaryForMode(MessageSeverity.Success, message);
        UpdateSelectionSummary();
    }

    private void ApplyRemoteTimeoutToSelection()
    {
        ApplyTimeoutContext context = new ApplyTimeoutContext();
        // Only rows flagged by IsApplyRemoteTimeoutSelected are applied. An empty selection shows
        // an information box and returns before any tag is touched.
        context.Items = BulkPlanItems.Where(DelegateCache.Instance.IsApplyRemoteTimeoutSelected).ToList();
        if (context.Items.Count == 0)
        {
            CustomMessageBox.Show(this, "Preview and select at least one remote timeout row before applying.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        foreach (DataExchangeBulkPlanItem item in context.Items)
        {
            // Rows whose tag cannot be found or is no longer remote are not written. They are
            // still in context.Items, so the discard below removes them and the summary count
            // includes them.
            ITag tag = TagManager.GetITag(item.LocalTagName);
            if (tag != null && tag.IsRemoteTag)
            {
                // A row timeout of 0 or less falls back to the adaptive maximum poll interval,
                // which is recomputed for each such row. For example, 0 becomes
                // GetAdaptiveMaxPollIntervalMs(), while 2500 is kept as 2500.
                tag.RemoteTimeoutMs = item.RemoteTimeoutMs > 0 ? item.RemoteTimeoutMs : GetAdaptiveMaxPollIntervalMs();
                SaveTagAndParents(tag);
            }
        }
        // Removes every applied row from the plan after all writes, then flags TagManager as
        // changed and refreshes the pickers so they show the saved values.
        DiscardPlanItems(context.ContainsItem);
        TagManager.SetChanged();
        RefreshPickers();
        StoreSummaryForMode(MessageSeverity.Success, $"Applied remote timeout to {context.Items.Count} selected tag(s).");
    }

    /// <summary>
    /// A null predicate clears the selection of every item. Null entries in BulkPlanItems are
    /// skipped.
    /// </summary>
    private void ApplySelectionFilter(Func<DataExchangeBulkPlanItem, bool> predicate)
    {
        foreach (DataExchangeBulkPlanItem item in BulkPlanItems)
        {
            DataExchangeBulkPlanItem val = item;
            if (val != null)
            {
                val.IsSelectedForApply = predicate != null && predicate(val);
            }
        }
        ((ItemsControl)dgNamespace).Items.Refresh();
        UpdateSelectionSummary();
    }

    private Isa95NamespaceTemplate BuildIsaTemplate()
    {
        // The six text box values are copied as typed, with no trimming or empty checks.
        return new Isa95NamespaceTemplate
        {
            Enterprise = txtIsaEnterprise.Text,
            Site = txtIsaSite.Text,
            Area = txtIsaArea.Text,
            Line = txtIsaLine.Text,
            Cell = txtIsaCell.Text,
            Asset = txtIsaAsset.Text
        };
    }

    private BrokerConnectionInfo GetSelectedBrokerConnectionInfo()
    {
        // Falls back to the first active connection when the combo box holds no
        // DataExchangeConnection. If there are no active connections either, the null is passed on
        // and the result is null.
        DataExchangeConnection dataExchangeConnection = (cbNamespaceConnection.SelectedItem as DataExchangeConnection) ?? ActiveConnections.FirstOrDefault();
        return BuildBrokerConnectionInfo(dataExchangeConnection, true, true);
    }

    /// <summary>
    /// When includeProtectedCredentials is false, both passwords become empty strings. When
    /// fallbackDefaults is false, a blank host gives "" and a non-positive port is passed through
    /// unchanged.
    /// </summary>
    private static BrokerConnectionInfo BuildBrokerConnectionInfo(DataExchangeConnection connection, bool includeProtectedCredentials, bool fallbackDefaults)
    {
        if (connection == null)
        {
            return null;
        }
        string protectionMessage = null;
        string password = includeProtectedCredentials ? DataExchangeCredentialProtector.ResolvePassword(connection.ProtectedPassword, connection.Password, ref protectionMessage) : "";
        // The certificate password has no plain-text fallback, so an empty string is passed in
        // place of a stored clear value.
        string mqttClientCertificatePassword = includeProtectedCredentials ? DataExchangeCredentialProtector.ResolvePassword(connection.MqttClientCertificateProtectedPassword, "", ref protectionMessage) : "";
        // Both error flags are computed whether or not credentials are included. Each is true only
        // when a protected value is present and TryUnprotect fails; a blank protected value gives
        // false.
        bool passwordProtectionError = !string.IsNullOrWhiteSpace(connection.ProtectedPassword) && !DataExchangeCredentialProtector.TryUnprotect(connection.ProtectedPassword, out _, out _);
        bool certificatePasswordProtectionError = !string.IsNullOrWhiteSpace(connection.MqttClientCertificateProtectedPassword) && !DataExchangeCredentialProtector.TryUnprotect(connection.MqttClientCertificateProtectedPassword, out _, out _);
        // Worked defaults: a blank name becomes "Default". With fallbackDefaults, a blank host
        // becomes "localhost", and port 0 becomes ProjectSettingsHandler.Port, or
        // SmartViewPorts.GrpcServerPort when that setting is null. UseTls is forced true for gRPC
        // protocols regardless of the stored flag.
        return new BrokerConnectionInfo
        {
            Name = (string.IsNullOrWhiteSpace(connection.Name) ? "Default" : connection.Name.Trim()),
            Host = ((fallbackDefaults && string.IsNullOrWhiteSpace(connection.Host)) ? "localhost" : (connection.Host ?? "").Trim()),
            Port = ((fallbackDefaults && connection.Port <= 0) ? (ProjectSettingsHandler.Port ?? SmartViewPorts.GrpcServerPort) : connection.Port),
            UseTls = (IsGrpcProtocol(connection.Protocol) || connection.UseTls),
            Enabled = connection.Enabled,
            Protocol = NormalizeProtocol(connection.Protocol),
            ClientId = connection.ClientId,
            GroupId = connection.GroupId,
            NodeId = connection.NodeId,
            DeviceId = connection.DeviceId,
            UserName = connection.UserName,
            Password = password,
            QoS = connection.QoS,
            DataQoS = connection.DataQoS,
            CommandQoS = connection.CommandQoS,
            AckQoS = connection.AckQoS,
            KeepAliveSeconds = connection.KeepAliveSeconds,
            CleanStart = connection.CleanStart,
            PasswordProtectedAtRest = connection.HasProtectedPassword,
            PasswordProtectionError = passwordProtectionError,
            MqttTlsServerValidationMode = DataExchangeMqttTlsServerValidationModes.Normalize(connection.MqttTlsServerValidationMode),
            MqttTlsCustomCaPath = (connection.MqttTlsCustomCaPath ?? ""),
            MqttAuthenticationMode = ResolveAuthenticationMode(connection),
            MqttClientCertificateMode = ResolveClientCertificateMode(connection),
            MqttClientCertificatePath = (connection.MqttClientCertificatePath ?? ""),
            MqttClientCertificatePassword = mqttClientCertificatePassword,
            MqttClientCertificatePasswordProtectedAtRest = connection.HasProtectedMqttClientCertificatePassword,
            MqttClientCertificatePasswordProtectionError = certificatePasswordProtectionError
        };
    }
}
