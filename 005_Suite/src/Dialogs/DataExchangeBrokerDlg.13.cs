/*
 * Builds the status text and button styling shown by the data exchange broker dialog, and prepares
 * connection records before they are used. The summary builders count flags on bulk plan items,
 * tags or browse nodes and place the counts into localized format strings using invariant culture.
 * UpdateButtonStates and HasPlanItemMatching read the dialog's BulkPlanItems collection.
 * NormalizeConnections edits each connection in place, and CreateDefaultConnection builds a new
 * gRPC-style connection. BuildEndpointKey turns a node's endpoint and source fields into one
 * pipe-separated string.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg : Window
{
    /// <summary>
    /// Restyles the apply and discard review buttons from the current selection: if at least one
    /// plan item is selected, both use the link and active-section brushes with semi-bold text,
    /// otherwise each returns to its own default brushes. Each button is skipped while its field is
    /// null.
    /// </summary>
    private void UpdateButtonStates()
    {
        bool hasSelectedItems = BulkPlanItems.Count(item => item.IsSelected) > 0;
        if (btnApplySelectedReview != null)
        {
            btnApplySelectedReview.Background = hasSelectedItems ? BrushLink : ApplyButtonBackground;
            btnApplySelectedReview.BorderBrush = hasSelectedItems ? ActiveSectionBrush : ApplyButtonBorderBrush;
            btnApplySelectedReview.Foreground = hasSelectedItems ? ActiveSectionBrush : ApplyButtonForeground;
            btnApplySelectedReview.FontWeight = hasSelectedItems ? FontWeights.SemiBold : FontWeights.Normal;
        }

        if (btnReviewDiscardSelected != null)
        {
            btnReviewDiscardSelected.Background = hasSelectedItems ? BrushLink : ReviewButtonBackground;
            btnReviewDiscardSelected.BorderBrush = hasSelectedItems ? ActiveSectionBrush : ReviewButtonBorderBrush;
            btnReviewDiscardSelected.Foreground = hasSelectedItems ? ActiveSectionBrush : ReviewButtonForeground;
            btnReviewDiscardSelected.FontWeight = hasSelectedItems ? FontWeights.SemiBold : FontWeights.Normal;
        }
    }

    /// <summary>
    /// A null list is treated as empty, so every count is zero. Blocked is whatever is not
    /// selected: 10 items with 3 selected gives 7 blocked. The binding, create and reuse counts are
    /// taken independently, so one item can add to several of them. The argument order must match
    /// the placeholder positions in the format string.
    /// </summary>
    private static string BuildBulkPlanSummary(IReadOnlyList<DataExchangeBulkPlanItem> items, string source)
    {
        if (items == null)
            items = Array.Empty<DataExchangeBulkPlanItem>();

        var selectedCount = items.Count(item => item.IsSelected);
        var blockedCount = items.Count - selectedCount;
        var bindingCount = items.Count(item => item.CanBindExisting);
        var createCount = items.Count(item => item.CanCreateNew);
        var reuseCount = items.Count(item => item.CanOpenExisting);
        // An item counts as applied only when its runtime status equals "Applied", ignoring case.
        var appliedCount = items.Count(item => string.Equals(item.RuntimeStatusValue, "Applied", StringComparison.OrdinalIgnoreCase));
        var runtimePendingCount = items.Count(item => item.IsRuntimePending);
        var runtimeFailedCount = items.Count(item => item.IsRuntimeFailed);
        return string.Format(
            CultureInfo.InvariantCulture,
            ConfigSuite.Internationalization.StringTable.DataExchangeBroker_NamespaceBulkSummaryFormat,
            source,
            items.Count,
            runtimePendingCount,
            runtimeFailedCount,
            selectedCount,
            blockedCount,
            bindingCount,
            createCount,
            reuseCount,
            appliedCount);
    }

    /// <summary>
    /// Selection and runtime counts come from the plan items, and publish counts come from the
    /// tags. A null tag, or one whose PublishEnabled is not true, counts as unpublished, so
    /// unpublished plus published always equals the number of tags.
    /// </summary>
    private static string BuildPublishSummary(IReadOnlyList<DataExchangeBulkPlanItem> items, IEnumerable<Kernel.Tag.ITag> tags, string source)
    {
        if (items == null)
            items = Array.Empty<DataExchangeBulkPlanItem>();

        var tagList = (tags ?? Array.Empty<Kernel.Tag.ITag>()).ToList();
        var selectedCount = items.Count(item => item.IsSelected);
        var unpublishedCount = tagList.Count(tag => tag?.PublishEnabled != true);
        var publishCount = tagList.Count(tag => tag?.PublishEnabled == true);
        var appliedCount = items.Count(item => string.Equals(item.RuntimeStatusValue, "Applied", StringComparison.OrdinalIgnoreCase));
        var runtimePendingCount = items.Count(item => item.IsRuntimePending);
        var runtimeFailedCount = items.Count(item => item.IsRuntimeFailed);

        return string.Format(
            CultureInfo.InvariantCulture,
            ConfigSuite.Internationalization.StringTable.DataExchangeBroker_NamespacePublishSummaryFormat,
            source,
            selectedCount,
            unpublishedCount,
            publishCount,
            appliedCount,
            runtimePendingCount,
            runtimeFailedCount);
    }

    /// <summary>
    /// True only when some item is both selected and has this planning status, compared without
    /// regard to case. Unselected matches are ignored.
    /// </summary>
    private bool HasPlanItemMatching(string status)
    {
        return BulkPlanItems.Any(item =>
            string.Equals(item.PlanningStatus, status, StringComparison.OrdinalIgnoreCase) && item.IsSelected);
    }

    /// <summary>
    /// A null status becomes an empty string, so it returns false instead of throwing.
    /// </summary>
    private static bool IsSkippedMessage(string? status)
    {
        var value = status ?? "";
        return value.StartsWith("Skipped", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Item counts come from the supplied nodes. Source information comes from the browse result's
    /// nodes when that result has them. Otherwise it is rebuilt from items that have a non-blank
    /// endpoint URL.
    /// </summary>
    private static string BuildBrowseSummary(IReadOnlyList<BrowseNode> items, string source, DataExchangeBrowseResult? browseResult = null)
    {
        if (items == null)
            items = Array.Empty<BrowseNode>();

        var selectedCount = items.Count(item => item.IsSelected);
        var blockedCount = items.Count - selectedCount;
        // Items with a blank endpoint URL are left out here, so they add nothing to the source
        // count or the compact source text.
        var sourceNodes = browseResult?.Nodes ?? items
            .Where(item => !string.IsNullOrWhiteSpace(item.EndpointUrl))
            .Select(item => new NamespaceNodeMetadata
            {
                OriginalNodeId = item.NodeId,
                FullPath = item.FullPath,
                ParentNodeId = item.ParentNodeId,
                SourceDeviceId = item.SourceDeviceId,
                SourceDeviceName = item.SourceDeviceName,
                SourceGroupId = item.SourceGroupId,
                SourceGroupName = item.SourceGroupName,
                SourceNodeId = item.SourceNodeId,
                EndpointUrl = item.EndpointUrl,
                EndpointKey = item.EndpointKey,
                EndpointChannel = item.EndpointChannel,
                EndpointDriverKey = item.EndpointDriverKey
            });
        // The compact text and the distinct source count are both derived from the same
        // sourceNodes sequence.
        var sourceSummary = DataExchangeBrowseSummaryHelper.BuildCompactSourceSummary(sourceNodes, 4);
        var sourceCount = DataExchangeBrowseSummaryHelper.BuildSourceSummaries(sourceNodes).Count;

        var text = string.Format(
            CultureInfo.InvariantCulture,
            ConfigSuite.Internationalization.StringTable.DataExchangeBroker_NamespaceBrowseSummaryFormat,
            source,
            items.Count,
            selectedCount,
            blockedCount,
            sourceCount,
            items.Count(item => !item.IsLeaf),
            sourceSummary);
        // Appends at most the first two diagnostics, separated by " | ", after the formatted text.
        if (browseResult?.Diagnostics != null && browseResult.Diagnostics.Count > 0)
        {
            text += " " + string.Join(" | ", browseResult.Diagnostics.Take(2));
        }

        return text;
    }

    /// <summary>
    /// Missing fields become empty segments, so each field stays in a fixed position. For example,
    /// key "k", a null group, node "n1", device "d1" and path "a/b" give "k||n1|d1|a/b". A null
    /// node gives an empty string.
    /// </summary>
    private static string BuildEndpointKey(NamespaceNodeMetadata node)
    {
        if (node == null)
            return "";
        var parts = new[]
        {
            node.EndpointKey ?? "",
            node.SourceGroupId ?? "",
            node.SourceNodeId ?? "",
            node.SourceDeviceId ?? "",
            node.FullPath ?? ""
        };
        return string.Join("|", parts);
    }

    /// <summary>
    /// A null list does nothing. Each connection is changed in place. A blank name becomes
    /// "Default", the host is trimmed, and IsDefault is cleared on every entry.
    /// </summary>
    private static void NormalizeConnections(IList<DataExchangeConnection> connections)
    {
        foreach (var connection in connections ?? Array.Empty<DataExchangeConnection>())
        {
            connection.Name = string.IsNullOrWhiteSpace(connection.Name) ? "Default" : connection.Name.Trim();
            connection.Host = (connection.Host ?? "").Trim();
            connection.IsDefault = false;
            // The protocol is normalized first, because both the TLS check and
            // ApplyConnectionDefaults test it. A gRPC protocol forces UseTls on, while any other
            // protocol keeps the existing setting.
            connection.Protocol = NormalizeProtocol(connection.Protocol);
            connection.UseTls = IsGrpcProtocol(connection.Protocol) || connection.UseTls;
            ApplyConnectionDefaults(connection);
            DataExchangeCredentialProtector.MigrateLegacyPassword(connection);
            // The defaults are applied while the protocol is in normalized form, and the stored
            // value is then converted to its legacy name.
            connection.Protocol = GetLegacyProtocolName(connection.Protocol);
        }
    }

    /// <summary>
    /// The name comes from runtimeProtocol. The port uses the project setting when it is present
    /// and otherwise the gRPC server port. IsDefault is false, which matches what
    /// NormalizeConnections sets, and publishing starts disabled.
    /// </summary>
    private DataExchangeConnection CreateDefaultConnection(string runtimeProtocol, string host)
    {
        var connection = new DataExchangeConnection
        {
            Name = runtimeProtocol,
            Host = host,
            Port = ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort,
            Enabled = true,
            UseTls = true,
            IsDefault = false,
            Protocol = GetLegacyProtocolName("GrpcSmartView"),
            GroupId = "SmartView",
            NodeId = BuildDefaultNodeId(),
            QoS = 1,
            DataQoS = 0,
            CommandQoS = 1,
            AckQoS = 1,
            KeepAliveSeconds = 30,
            PublishEnabled = false
        };
        return connection;
    }
}
