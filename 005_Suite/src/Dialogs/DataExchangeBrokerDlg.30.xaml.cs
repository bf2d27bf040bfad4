/*
 * Handles the broker window's manual consume popup, its link panel and the per-row buttons of the
 * consume mapping list. ShowManualConsumePopup fills the popup from the selected namespace leaf
 * and locks the namespace text box until HideManualConsumePopup unlocks it. A row unlink branches
 * on the mapping state. An applied mapping queues an unlink into the Review & Apply plan: a leaf
 * goes through ApplyConsumeMapping and a structure goes through ApplyStructureUnlink. Any other
 * mapping has its plan rows removed. Where the code refreshes afterwards, it updates link
 * statuses, node details and the selection summary in that order.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml.
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Fills the manual consume popup from the selected namespace node and shows it. Only a
        /// leaf node is accepted; for no selection or a non-leaf node, an information box is shown
        /// and no field changes.
        /// </summary>
        private void ShowManualConsumePopup(
            object sender,
            RoutedEventArgs e)
        {
            BrowseNode selectedNode =
                GetSelectedNamespaceNode();

            if (selectedNode == null ||
                selectedNode.GetNodeType() != NamespaceNodeType.Leaf)
            {
                CustomMessageBox.Show(
                    this,
                    GetLocalizedText("DataExchangeBroker_ValidationSelectRemoteTagToLink", "Select a remote tag node to link."),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // The popup's connection follows the namespace browser's connection. If that combo is
            // missing or has no selection, the popup keeps its current connection.
            if (cbManualConsumeConnection != null)
            {
                cbManualConsumeConnection.SelectedItem =
                    cbNamespaceConnection?.SelectedItem ??
                    cbManualConsumeConnection.SelectedItem;
            }

            // The path is normalized once and reused for both the namespace text and the derived
            // local tag name, so the two stay consistent.
            string normalizedNamespace =
                NamespacePathValidator.NormalizePath(selectedNode.FullPath);

            if (txtManualConsumeNamespace != null)
            {
                txtManualConsumeNamespace.Text = normalizedNamespace;
            }

            if (txtManualConsumeSourceAddress != null)
            {
                // A null source address becomes an empty string, and surrounding whitespace is
                // trimmed.
                txtManualConsumeSourceAddress.Text =
                    (selectedNode.GetSourceAddress() ?? "").Trim();
            }

            if (ckManualConsumeWriteEnabled != null)
            {
                ckManualConsumeWriteEnabled.IsChecked = selectedNode.IsWritable;
            }

            // A blank derived name clears the tag picker. Otherwise the name gets an "@" prefix,
            // so a derived name N is shown as "@N".
            if (tpManualConsumeLocalTag != null)
            {
                string localTagName =
                    DataExchangeNamespaceBulkPlanner.BuildLocalTagNameFromNamespace(normalizedNamespace);

                tpManualConsumeLocalTag.TPNameTag =
                    string.IsNullOrWhiteSpace(localTagName)
                        ? ""
                        : "@" + localTagName;
            }

            // The namespace stays read-only while the popup is open; HideManualConsumePopup is the
            // call that unlocks it again.
            SetNamespaceReadOnly(true);

            if (brdManualConsumePopup != null)
            {
                brdManualConsumePopup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Undoes ShowManualConsumePopup: unlocks the namespace text box, then collapses the popup.
        /// </summary>
        private void HideManualConsumePopup(object sender, RoutedEventArgs e)
        {
            SetNamespaceReadOnly(false);

            if (brdManualConsumePopup != null)
            {
                brdManualConsumePopup.Visibility = Visibility.Collapsed;
            }
        }

        private void SetNamespaceReadOnly(bool isLocked)
        {
            if (txtManualConsumeNamespace != null)
            {
                txtManualConsumeNamespace.IsReadOnly = isLocked;
            }
        }

        /// <summary>
        /// A cleared selection, or an item that is not a BrowseNode, passes null to
        /// UpdateNodeDetails.
        /// </summary>
        private void OnNamespaceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedNode = dgNamespaceBrowse.SelectedItem as BrowseNode;
            UpdateNodeDetails(selectedNode);
        }

        /// <summary>
        /// Resets the link panel: clears the local tag, sets write-enabled from the selected node's
        /// writable flag (false when nothing is selected), then rebuilds the link document text.
        /// </summary>
        private void RefreshLinkPanel(object sender, RoutedEventArgs e)
        {
            if (tpLinkLocalTag != null)
            {
                tpLinkLocalTag.TPNameTag = "";
            }

            if (ckLinkWriteEnabled != null)
            {
                BrowseNode selectedNode =
                    GetSelectedNamespaceNode();

                ckLinkWriteEnabled.IsChecked =
                    selectedNode != null && selectedNode.IsWritable;
            }

            RefreshLinkDocumentText();
        }

        private void OnLinkRefreshClick(object sender, RoutedEventArgs e)
        {
            RefreshLinkDocumentText();
        }

        private void OnOpenCurrentMappedTagClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the mapped tag name. A missing or non-string Tag becomes
            // empty, and the method then returns without doing anything.
            string mappedTagName =
                ((btnOpenCurrentMappedTag?.Tag as string) ?? "").Trim();

            if (string.IsNullOrWhiteSpace(mappedTagName))
            {
                return;
            }

            // The error is shown only when the tag cannot be highlighted.
            if (!TryHighlightTag(mappedTagName))
            {
                ShowOpenTagError(mappedTagName);
            }
        }

        /// <summary>
        /// Each row button carries its ConsumeMappingRow in Tag. Clicks from any other sender, or
        /// without a row, are ignored.
        /// </summary>
        private void OnRowActionClick(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is ConsumeMappingRow selectedRow)
            {
                HandleRowAction(selectedRow.Snapshot());
            }
        }

        private void OnRowUnlinkClick(object sender, RoutedEventArgs e)
        {
            ConsumeMappingRow selectedRow =
                (sender as Button)?.Tag as ConsumeMappingRow;

            if (selectedRow == null)
            {
                return;
            }

            DataExchangeConsumeMappingSnapshot selectedMapping =
                selectedRow.Snapshot();

            if (selectedMapping == null)
            {
                return;
            }

            // An applied mapping is not removed directly. Instead an unlink change is queued, by
            // structure or by leaf. The return skips the cancel summary and refreshes below.
            if (selectedMapping.State == DataExchangeConsumeMappingState.Applied)
            {
                if (selectedMapping.Kind == DataExchangeConsumeMappingKind.Structure)
                {
                    ApplyStructureUnlink(selectedMapping);
                }
                else
                {
                    ApplyConsumeMapping(selectedMapping);
                }

                return;
            }

            // Every state other than Applied is handled as pending. The plan rows behind the
            // snapshot are removed, and their count is reported; the count can be zero.
            int count = RemoveItemsForSnapshot(selectedMapping);

            StoreSummaryForMode(
                MessageSeverity.Success,
                string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespacePendingMappingCancelledFormat", "Cancelled {0} pending mapping row(s)."),
                    count));

            RefreshLinkStatuses(GetConsumeScopeTags().ToList());
            // Details prefer the first linkable selection and fall back to the selected namespace
            // node.
            UpdateNodeDetails(GetFirstLinkableSelection() ?? GetSelectedNamespaceNode());
            UpdateSelectionSummary();
        }

        /// <summary>
        /// Queues an unlink for an applied leaf mapping. The local tag is resolved through the
        /// structure planner's leaf lookup first, then by a direct TagManager lookup on the same
        /// path.
        /// </summary>
        private void ApplyConsumeMapping(DataExchangeConsumeMappingSnapshot consumeMapping)
        {
            if (consumeMapping == null)
            {
                return;
            }

            ITag localTag =
                DataExchangeStructureMappingPlanner.ResolveLocalLeafTag(consumeMapping.LocalPath);

            if (localTag == null)
            {
                localTag = TagManager.GetITag(consumeMapping.LocalPath);
            }

            // The tag must exist and be a remote tag. Otherwise a warning is shown, the summary is
            // refreshed, and nothing is queued.
            if (localTag == null ||
                !localTag.IsRemoteTag)
            {
                CustomMessageBox.Show(
                    this,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText("DataExchangeBroker_LocalTagNotFoundFormat", "Local tag '{0}' was not found."),
                        consumeMapping.LocalPath ?? ""),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                UpdateSelectionSummary();
                return;
            }

            DataExchangeBulkPlanItem unlinkItem =
                CreateUnlinkPlanItem(localTag);

            // Plan items that RemoveConflictingPlanItems matches against this unlink item are
            // dropped before the unlink is added.
            RemoveConflictingPlanItems(unlinkItem);

            AddPlanItems(
                new DataExchangeBulkPlanItem[] { unlinkItem },
                ExchangeAction.Consume,
                "ConsumeUnlink",
                false);

            // The number reported is the total from CountBulkPlanItems, not just the one item
            // added here.
            StoreSummaryForMode(
                MessageSeverity.Success,
                string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."),
                    CountBulkPlanItems()));

            RefreshLinkStatuses(GetConsumeScopeTags().ToList());
            UpdateNodeDetails(GetSelectedNamespaceNode());
            UpdateSelectionSummary();
        }

        /// <summary>
        /// Queues the unlink for a structure mapping. It finds the browse row at the mapping's
        /// remote root, builds an unlink plan from that row's metadata, the connection, the consume
        /// scope tags and the local root, and then adds the plan as "StructureUnlink".
        /// </summary>
        private void ApplyStructureUnlink(DataExchangeConsumeMappingSnapshot consumeMapping)
        {
            // The filter is created before the null check; a null mapping returns without using
            // it.
            NamespacePathFilter rootFilter =
                new NamespacePathFilter();

            if (consumeMapping == null)
            {
                return;
            }

            // The root path is normalized with the same validator that ShowManualConsumePopup uses
            // for namespace paths.
            rootFilter.NormalizedRootPath =
                NamespacePathValidator.NormalizePath(consumeMapping.RemoteRootPath);

            BrowseNode rootNode =
                BrowseRows.FirstOrDefault(rootFilter.Matches);

            // If no row in BrowseRows matches the root, only an information box is shown and no
            // plan is built.
            if (rootNode == null)
            {
                CustomMessageBox.Show(
                    this,
                    GetLocalizedText("DataExchangeBroker_ValidationSelectRemoteStructure", "Select a remote folder that contains at least one descendant tag."),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // A null connection name or local root path is passed as an empty string.
            DataExchangeStructurePlan unlinkPlan =
                DataExchangeStructureMappingPlanner.BuildStructureUnlinkPlan(
                    rootNode.GetMetadata(),
                    consumeMapping.ConnectionName ?? "",
                    GetConsumeScopeTags(),
                    consumeMapping.LocalRootPath ?? "");

            AddStructurePlanItems(
                unlinkPlan,
                consumeMapping.ConnectionName ?? "",
                "StructureUnlink");
        }
    }
}
