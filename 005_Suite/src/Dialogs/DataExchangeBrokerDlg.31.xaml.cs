/*
 * Event handlers for a broker dialog that turn the selected remote browse node into pending
 * changes for the Review & Apply list. The single-tag link handler checks the remote node, the
 * local tag and the connection, asks a planner for a link item, sets its action, names, access
 * mode and mapping keys, queues it, then refreshes the link views. The three structure handlers
 * share one gate: ValidateStructureAction and then ValidateConnection. Each then builds a
 * structure plan, shows it in a preview dialog, and queues it only when that dialog returns true.
 * A failed check returns early, so nothing is queued.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Checks run in order: remote node, then local tag, then connection. The first two show an
        /// information message on failure; a failed ValidateConnection returns here without showing
        /// a message.
        /// </summary>
        private void BtnLinkAdd_Click(object sender, RoutedEventArgs e)
        {
            BrowseNode remoteNode = GetSelectedRemoteTag();
            if (remoteNode == null)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationSelectRemoteTagToLink", "Select a remote tag node to link."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // If tpLinkLocalTag is null, a null name goes to ResolveTagByName, and any null result
            // leads to the "local tag required" message.
            Kernel.Tag.ITag localTag = ResolveTagByName(tpLinkLocalTag?.TPNameTag);
            if (localTag == null)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationLocalTagRequired", "Select an existing local tag."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!ValidateConnection(out ServiceCommonTypes.DataExchange.BrokerConnectionInfo connection))
            {
                return;
            }

            // The planner reports problems through ErrorMessage rather than by throwing. The item
            // is built from the remote metadata, the connection name and the resolved local tag.
            Kernel.DataExchange.DataExchangeBulkPlanItem item =
                Kernel.DataExchange.DataExchangeNamespaceBulkPlanner.BuildRemoteLinkPlan(remoteNode.GetMetadata(), connection.Name, localTag);
            // A non-blank ErrorMessage is shown as an error and the item is dropped, so every item
            // past this point has a blank message.
            if (!string.IsNullOrWhiteSpace(item.ErrorMessage))
            {
                CustomMessageBox.Show(this, item.ErrorMessage, "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // These fields are set by the dialog after the planner returns, so they replace
            // whatever the planner put there.
            item.Action = "LinkExisting";
            item.LocalTagName = GetLocalTagName(localTag);
            item.TargetDocumentName = GetTargetDocumentName(localTag);
            // IsChecked is a nullable bool: only true counts, so an unchecked box, an
            // indeterminate box or a null control all give ReadOnly.
            bool writable = ckLinkWriteEnabled?.IsChecked == true;
            item.IsWritable = writable;
            // The access mode is stored as the enum's name, so the item holds "ReadWrite" or
            // "ReadOnly".
            item.AccessMode = (writable
                ? ServiceCommonTypes.DataExchange.PublishAccess.ReadWrite
                : ServiceCommonTypes.DataExchange.PublishAccess.ReadOnly).ToString();
            item.IsSelectedForApply = true;
            item.CanApply = string.IsNullOrWhiteSpace(item.ErrorMessage);
            // Mapping keys and normalization run only after every field above is set, so they see
            // the final names and access mode.
            ApplyMappingKeys(item);
            NormalizePlanItem(item);

            // A single-item array is queued under the Consume action with the "ConsumeLink" label.
            AddPlanItems(new[] { item }, ExchangeAction.Consume, "ConsumeLink", false);

            // The count covers the whole bulk plan, not just this item. With two changes already
            // queued, the summary reads "3 consume change(s) added".
            int count = CountBulkPlanItems();
            StoreSummaryForMode(MessageSeverity.Success, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."), count));
            // Link statuses are recomputed over the full flattened local tag list, so other tags
            // linked to the same remote item also show the change.
            RefreshLinkStatuses(GetFlattenedLocalTags().ToList());
            RefreshLinkDocumentText();
            UpdateNodeDetails(remoteNode);
            UpdateSelectionSummary();
        }
        /// <summary>
        /// The operation label is chosen from dataTypeMode before any validation and is passed to
        /// AddStructurePlanToReview at the end.
        /// </summary>
        private void OnCreateStructureClick(object sender, RoutedEventArgs e)
        {
            string operation = dataTypeMode == CreateMode.ExistingDataType
                ? "StructureCreateExistingDataType"
                : "StructureCreateNewDataType";
            BrowseNode structureNode = GetFirstLinkableSelection();
            if (!ValidateStructureAction(structureNode))
            {
                return;
            }

            if (!ValidateConnection(out ServiceCommonTypes.DataExchange.BrokerConnectionInfo connection))
            {
                return;
            }

            // The cast with "as string" gives null for a non-string selection, so the first
            // namespace is used then. A blank result stops the handler.
            string documentName = cbStructureCreateDocument?.SelectedItem as string ?? GetFirstNamespace();
            if (string.IsNullOrWhiteSpace(documentName))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationStructureDocumentRequired", "Select a tag document for the new structured tag."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            Kernel.DataExchange.DataExchangeStructurePlan plan;
            // The existing-type branch needs a DataType picked in the combo. The new-type branch
            // passes the textbox texts as they are, using empty strings for null controls, so any
            // checks on them are up to the planner.
            if (dataTypeMode == CreateMode.ExistingDataType)
            {
                string dataTypeName = cbStructureCreateExistingDataType?.SelectedItem as string ?? "";
                if (string.IsNullOrWhiteSpace(dataTypeName))
                {
                    CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationStructureExistingDataTypeRequired", "Select an existing DataType."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                plan = Kernel.DataExchange.DataExchangeStructureMappingPlanner.BuildStructureCreationWithExistingDataTypePlan(
                    structureNode.GetMetadata(),
                    connection.Name,
                    documentName,
                    txtStructureCreateLocalTag?.Text ?? "",
                    dataTypeName,
                    GetRemoteTimeoutMs());
            }
            else
            {
                plan = Kernel.DataExchange.DataExchangeStructureMappingPlanner.BuildStructureCreationPlan(
                    structureNode.GetMetadata(),
                    connection.Name,
                    documentName,
                    txtStructureCreateLocalTag?.Text ?? "",
                    txtStructureCreateDataType?.Text ?? "",
                    GetRemoteTimeoutMs());
            }

            // Cancelling the preview returns false, and the plan is discarded without being
            // queued.
            if (!ShowBrokerDialog(plan, GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewCreate", "Preview Create Structure"), GetLocalizedText("DataExchangeBroker_NamespaceStructureAddToReview", "Add to Review & Apply")))
            {
                return;
            }

            AddStructurePlanToReview(plan, connection.Name, operation);
        }
        /// <summary>
        /// Unlike create, this handler checks the root tag choice before the connection, so a
        /// missing root is reported even when the connection would also fail.
        /// </summary>
        private void OnPreviewExistingStructureClick(object sender, RoutedEventArgs e)
        {
            BrowseNode structureNode = GetFirstLinkableSelection();
            if (!ValidateStructureAction(structureNode))
            {
                return;
            }

            string rootTagName = cbStructureExistingRoot?.SelectedItem as string ?? "";
            if (string.IsNullOrWhiteSpace(rootTagName))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationStructureRootRequired", "Select an existing structured local tag."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!ValidateConnection(out ServiceCommonTypes.DataExchange.BrokerConnectionInfo connection))
            {
                return;
            }

            Kernel.DataExchange.DataExchangeStructurePlan plan =
                Kernel.DataExchange.DataExchangeStructureMappingPlanner.BuildExistingStructureLinkPlan(
                    structureNode.GetMetadata(),
                    connection.Name,
                    rootTagName,
                    GetRemoteTimeoutMs());
            if (!ShowBrokerDialog(plan, GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewExisting", "Preview Link Structure"), GetLocalizedText("DataExchangeBroker_NamespaceStructureAddToReview", "Add to Review & Apply")))
            {
                return;
            }

            AddStructurePlanToReview(plan, connection.Name, "StructureExisting");
        }
        private void BtnStructureUnlink_Click(object sender, RoutedEventArgs e)
        {
            BrowseNode structureNode = GetFirstLinkableSelection();
            if (!ValidateStructureAction(structureNode))
            {
                return;
            }

            if (!ValidateConnection(out ServiceCommonTypes.DataExchange.BrokerConnectionInfo connection))
            {
                return;
            }

            // The flattened local tags are passed so the planner can find the local tags linked
            // under this remote structure. The final argument is passed as an empty string.
            Kernel.DataExchange.DataExchangeStructurePlan plan =
                Kernel.DataExchange.DataExchangeStructureMappingPlanner.BuildStructureUnlinkPlan(
                    structureNode.GetMetadata(),
                    connection.Name,
                    GetFlattenedLocalTags(),
                    "");
            if (!ShowBrokerDialog(plan, GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewUnlink", "Preview Unlink Structure"), GetLocalizedText("DataExchangeBroker_NamespaceStructureAddToReview", "Add to Review & Apply")))
            {
                return;
            }

            AddStructurePlanToReview(plan, connection.Name, "StructureUnlink");
        }
        /// <summary>
        /// A null selection and a non-linkable node show the same message. The handler returns a
        /// bool so callers can stop with a plain return.
        /// </summary>
        private bool ValidateStructureAction(BrowseNode structureNode)
        {
            if (structureNode == null)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationSelectRemoteStructure", "Select a remote folder that contains at least one descendant tag."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            if (!Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(structureNode.GetMetadata()))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationSelectRemoteStructure", "Select a remote folder that contains at least one descendant tag."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            return true;
        }
    }
}
