/*
 * Part of the broker dialog: it checks previewed Consume edit items against the live tag before
 * they are applied, builds their pending-change text and creates unlink items from existing
 * consume tags. It also finds the local tag behind a plan item and applies search filters to the
 * publish and existing-consume grids. Finally, it rebuilds the namespace browse rows and selects a
 * starting row. The grid filters read the shared search fields publishSearchText and
 * existingSearchText, and the browse tree fills the shared BrowseRows collection from which it
 * picks the selection.
 */
using Kernel;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;

using System.Collections.Generic;

using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Data;
using System.Windows.Documents;



namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure, returning false with a
        /// message that names the item's LocalTagName. Each settings check compares the tag's live
        /// value with the Current* snapshot stored on the item. On success the resolved tag is
        /// handed back and validationError is empty.
        /// </summary>
        private bool TryValidatePlanItem(DataExchangeBulkPlanItem item, out ITag tag, out string validationError)
        {
            // A null item returns no tag and the "no selected Consume rows" message.
            if (item == null)
            {
                tag = null;
                validationError = GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeNoCandidates", "No selected Consume rows can be edited.");
                return false;
            }

            tag = ResolveLocalTag(item, null);
            // A tag that cannot be resolved fails with the not-found format.
            if (tag == null)
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationLocalTagNotFoundFormat", "DataExchangeBroker_ValidationLocalTagNotFoundFormat"),
                    item.LocalTagName);
                return false;
            }

            // A tag that exists but is not a remote tag fails with the same not-found message as a
            // missing one.
            if (!tag.IsRemoteTag)
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationLocalTagNotFoundFormat", "DataExchangeBroker_ValidationLocalTagNotFoundFormat"),
                    item.LocalTagName);
                return false;
            }

            // The mapping key built from the tag must equal the one resolved for the item,
            // ignoring case. Any other difference fails with the mapping-changed message, which
            // asks for a new preview.
            string mappingKey = BuildMappingKey(tag);
            string currentMappingKey = ResolveLocalMappingKey(item);
            if (!string.Equals(mappingKey, currentMappingKey, StringComparison.OrdinalIgnoreCase))
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationConsumeSettingsMappingChangedFormat", "Consume mapping for '{0}' changed after the preview. Preview the edit again before applying."),
                    item.LocalTagName);
                return false;
            }

            // Write-enabled, timeout and quality behavior are each compared exactly with the
            // snapshot, and any difference uses the settings-changed message.
            if (tag.RemoteWriteEnabled != item.CurrentRemoteWriteEnabled)
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationConsumeSettingsTagChangedFormat", "Consume settings for '{0}' changed after the preview. Preview the edit again before applying."),
                    item.LocalTagName);
                return false;
            }

            if (tag.RemoteTimeoutMs != item.CurrentRemoteTimeoutMs)
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationConsumeSettingsTagChangedFormat", "Consume settings for '{0}' changed after the preview. Preview the edit again before applying."),
                    item.LocalTagName);
                return false;
            }

            if (tag.RemoteQualityBehavior != item.CurrentRemoteQualityBehavior)
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationConsumeSettingsTagChangedFormat", "Consume settings for '{0}' changed after the preview. Preview the edit again before applying."),
                    item.LocalTagName);
                return false;
            }

            // Null and empty fallback values count as equal, so null against "" passes. The
            // comparison is otherwise ordinal and case-sensitive, so "On" against "on" fails.
            string currentFallbackValue = tag.RemoteFallbackValue ?? "";
            string previewFallbackValue = item.CurrentRemoteFallbackValue ?? "";
            if (!string.Equals(currentFallbackValue, previewFallbackValue, StringComparison.Ordinal))
            {
                validationError = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ValidationConsumeSettingsTagChangedFormat", "Consume settings for '{0}' changed after the preview. Preview the edit again before applying."),
                    item.LocalTagName);
                return false;
            }

            validationError = "";
            return true;
        }

        /// <summary>
        /// Compares each Current* snapshot field with the requested value on the same item and
        /// lists only the fields that differ after a fixed pending message. A null item gives an
        /// empty string.
        /// </summary>
        private static string BuildChangeSummary(DataExchangeBulkPlanItem item)
        {
            if (item == null)
            {
                return "";
            }

            string pendingMessage = GetLocalizedText(
                "DataExchangeBroker_NamespaceConsumePendingSettingsMessage",
                "Pending consume settings update: review and apply to save.");
            List<string> changes = new List<string>();
            // Each entry reads "label old -> new". For example, a timeout going from 1000 to 2500
            // gives "Timeout (ms) 1000 -> 2500" with the default label. Invariant culture keeps
            // the numbers free of local group separators.
            if (item.CurrentRemoteWriteEnabled != item.IsWritable)
            {
                changes.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1} -> {2}",
                    GetLocalizedText("DataExchangeBroker_GridWriteEnabled", "Write Enabled"),
                    GetStateText(item.CurrentRemoteWriteEnabled),
                    GetStateText(item.IsWritable)));
            }

            if (item.CurrentRemoteTimeoutMs != item.RemoteTimeoutMs)
            {
                changes.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1} -> {2}",
                    GetLocalizedText("DataExchangeBroker_GridTimeoutMs", "Timeout (ms)"),
                    item.CurrentRemoteTimeoutMs.ToString(CultureInfo.InvariantCulture),
                    item.RemoteTimeoutMs.ToString(CultureInfo.InvariantCulture)));
            }

            if (item.CurrentRemoteQualityBehavior != item.RemoteQualityBehavior)
            {
                changes.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1} -> {2}",
                    GetLocalizedText("DataExchangeBroker_GridQualityBehavior", "Quality Behavior"),
                    item.CurrentRemoteQualityBehavior,
                    item.RemoteQualityBehavior));
            }

            // Both fallback values are quoted so that empty ones still show as "", and null is
            // treated the same as empty.
            string currentFallback = item.CurrentRemoteFallbackValue ?? "";
            string previewFallback = item.RemoteFallbackValue ?? "";
            if (!string.Equals(currentFallback, previewFallback, StringComparison.Ordinal))
            {
                changes.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} \"{1}\" -> \"{2}\"",
                    GetLocalizedText("DataExchangeBroker_NamespaceManualFallbackValue", "Fallback"),
                    item.CurrentRemoteFallbackValue ?? "",
                    item.RemoteFallbackValue ?? ""));
            }

            // With no differences only the message is returned. Otherwise the entries follow it,
            // joined by "; ", e.g. "Pending consume settings update: review and apply to save.
            // Timeout (ms) 1000 -> 2500".
            if (changes.Count == 0)
            {
                return pendingMessage;
            }

            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1}",
                pendingMessage,
                string.Join("; ", changes));
        }

        /// <summary>
        /// Builds an UnlinkConsume item that is already selected and applicable. Connection name
        /// and source address become empty when the tag or the property is null.
        /// </summary>
        private static DataExchangeBulkPlanItem CreateUnlinkPlanItem(ITag tag)
        {
            string localTagName = LocalLeafName(tag);
            string namespacePath = NamespacePathValidator.NormalizePath(tag?.RemoteNamespacePath);
            // The same normalized remote path goes into all three path fields, so the item changes
            // no path, only the link. IsWritable is set to false.
            DataExchangeBulkPlanItem item = new DataExchangeBulkPlanItem
            {
                Action = "UnlinkConsume",
                LocalTagName = localTagName,
                ConnectionName = tag?.RemoteConnectionName ?? "",
                TargetDocumentName = GetTargetDocumentName(tag),
                SourceAddress = tag?.RemoteSourceAddress ?? "",
                ExistingNamespacePath = namespacePath,
                RemoteNamespacePath = namespacePath,
                NamespacePath = namespacePath,
                IsWritable = false,
                IsSelectedForApply = true,
                CanApply = true
            };
            // Mapping keys are filled in last, once the item's other fields are set.
            ApplyMappingKeys(item);
            return item;
        }

        /// <summary>
        /// Tries three lookups in order and returns the first hit: the structure planner's leaf
        /// resolution, a direct TagManager lookup by name, then a scan of local remote tags by
        /// connection and namespace path. It returns null for a null item or when all three fail.
        /// </summary>
        private ITag ResolveTargetTag(DataExchangeBulkPlanItem item)
        {
            if (item == null)
            {
                return null;
            }

            ITag tag = DataExchangeStructureMappingPlanner.ResolveLocalLeafTag(item.LocalTagName);
            if (tag != null)
            {
                return tag;
            }

            tag = TagManager.GetITag(item.LocalTagName);
            if (tag != null)
            {
                return tag;
            }

            // The scan needs both a non-blank trimmed connection name and a non-blank normalized
            // path. If either is missing it returns null instead of matching loosely.
            string expectedConnectionName = (item.ConnectionName ?? "").Trim();
            string expectedNamespacePath = NamespacePathValidator.NormalizePath(item.RemoteNamespacePath);
            if (string.IsNullOrWhiteSpace(expectedConnectionName))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(expectedNamespacePath))
            {
                return null;
            }

            // Both sides are trimmed or normalized and compared ignoring case. If several tags
            // share the pair, the first in GetLocalTags order wins.
            tag = GetLocalTags().FirstOrDefault(candidate =>
                candidate != null
                && candidate.IsRemoteTag
                && string.Equals((candidate.RemoteConnectionName ?? "").Trim(), expectedConnectionName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(NamespacePathValidator.NormalizePath(candidate.RemoteNamespacePath), expectedNamespacePath, StringComparison.OrdinalIgnoreCase));
            if (tag == null)
            {
                return null;
            }

            // The item's LocalTagName is rewritten to the found tag's leaf name, so later name
            // lookups for this item reach the tag directly.
            item.LocalTagName = LocalLeafName(tag);
            return tag;
        }

        /// <summary>
        /// Does nothing until the grid and its default view exist. A blank or whitespace-only
        /// search clears the filter so that every row shows.
        /// </summary>
        private void FilterPublishTags()
        {
            if (dgPublishLocalTags == null)
            {
                return;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(dgPublishLocalTags.ItemsSource);
            if (view == null)
            {
                return;
            }

            string query = (publishSearchText ?? "").Trim();
            if (string.IsNullOrWhiteSpace(query))
            {
                view.Filter = null;
                return;
            }

            // The trimmed query is captured by the closure, so a later change to publishSearchText
            // takes effect only when this method runs again. Rows that are not plan items are
            // hidden. A row matches if any listed field, or its write state text from
            // GetStateText, contains the query ignoring case.
            view.Filter = item =>
            {
                if (!(item is DataExchangeBulkPlanItem candidate))
                {
                    return false;
                }

                return ContainsIgnoreCase(candidate.LocalTagName, query)
                    || ContainsIgnoreCase(candidate.TargetDocumentName, query)
                    || ContainsIgnoreCase(candidate.RemoteTagName, query)
                    || ContainsIgnoreCase(candidate.NamespacePath, query)
                    || ContainsIgnoreCase(candidate.DataType, query)
                    || ContainsIgnoreCase(GetStateText(candidate.IsWritable), query);
            };
        }

        /// <summary>
        /// Follows the same steps as the publish filter, but uses existingSearchText and also
        /// matches connection, source address, and both current and requested quality behavior.
        /// </summary>
        private void FilterExistingConsumeTags()
        {
            if (dgExistingConsumeTags == null)
            {
                return;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(dgExistingConsumeTags.ItemsSource);
            if (view == null)
            {
                return;
            }

            string query = (existingSearchText ?? "").Trim();
            if (string.IsNullOrWhiteSpace(query))
            {
                view.Filter = null;
                return;
            }

            view.Filter = item =>
            {
                if (!(item is DataExchangeBulkPlanItem candidate))
                {
                    return false;
                }

                return ContainsIgnoreCase(candidate.LocalTagName, query)
                    || ContainsIgnoreCase(candidate.TargetDocumentName, query)
                    || ContainsIgnoreCase(candidate.RemoteTagName, query)
                    || ContainsIgnoreCase(candidate.NamespacePath, query)
                    || ContainsIgnoreCase(candidate.ConnectionName, query)
                    || ContainsIgnoreCase(candidate.SourceAddress, query)
                    || ContainsIgnoreCase(candidate.DataType, query)
                    || ContainsIgnoreCase(candidate.CurrentRemoteQualityBehavior, query)
                    || ContainsIgnoreCase(candidate.RemoteQualityBehavior, query);
            };
        }

        /// <summary>
        /// Enumerating the view yields only rows that pass its filter, in view order. When no view
        /// is returned, a new list built from AclRuleRows comes back instead.
        /// </summary>
        private List<BrokerRow> GetVisiblePublishRows()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(dgPublishLocalTags?.ItemsSource);
            if (view != null)
            {
                return view.Cast<BrokerRow>().ToList();
            }

            return AclRuleRows.ToList();
        }

        /// <summary>
        /// Clears and refills BrowseRows, refreshes the link statuses against the current local
        /// tags, redraws the grid, then selects a row and shows its details.
        /// </summary>
        private void PopulateNamespaceTree(IEnumerable<NamespaceNodeMetadata> nodes)
        {
            BrowseRows.Clear();
            string query = (txtBrowseResultsSearch?.Text ?? "").Trim();
            var rows = FilterNamespaceNodes(nodes, query);
            foreach (var row in rows)
            {
                BrowseRows.Add(row);
            }

            // Statuses are refreshed after the rows are added and before Items.Refresh, so the
            // redrawn grid shows them.
            RefreshLinkStatuses(GetLocalTags().ToList());
            dgNamespaceBrowse.Items.Refresh();

            // The first row whose raw node class is "Variable" (ignoring case) is preferred,
            // otherwise the first row. With no rows, null is selected and passed to
            // UpdateNodeDetails.
            BrowseNode firstMatch = BrowseRows.FirstOrDefault(row => row.RawNode != null && string.Equals(row.RawNode.NodeClass, "Variable", StringComparison.OrdinalIgnoreCase))
                ?? BrowseRows.FirstOrDefault();
            dgNamespaceBrowse.SelectedItem = firstMatch;
            UpdateNodeDetails(firstMatch);

            UpdateSectionHeaders();
        }

        /// <summary>
        /// A blank query lists every node from depth 0. Otherwise WalkNodes walks from depth 0 with
        /// the query.
        /// </summary>
        private static IEnumerable<BrowseNode> FilterNamespaceNodes(IEnumerable<NamespaceNodeMetadata> nodes, string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return EnumerateNodes(nodes, 0);
            }

            return WalkNodes(nodes, 0, query);
        }

        /// <summary>
        /// A null row never matches, a blank query matches every row, and otherwise any of path,
        /// description, data type or link status must contain the query.
        /// </summary>
        private static bool MatchesNamespaceNode(BrowseNode row, string query)
        {
            if (row == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(query))
            {
                return true;
            }

            return ContainsIgnoreCase(row.FullPath, query)
                || ContainsIgnoreCase(row.Description, query)
                || ContainsIgnoreCase(row.DataType, query)
                || ContainsIgnoreCase(row.LinkStatus, query);
        }

        /// <summary>
        /// Ordinal substring test that ignores case; a blank or whitespace-only value never
        /// matches. For example, "Tank1.Level" matches "level". The callers shown pass trimmed,
        /// non-blank queries.
        /// </summary>
        private static bool ContainsIgnoreCase(string value, string query)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return (value ?? "").IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
