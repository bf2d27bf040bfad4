/*
 * Handles a button click that turns remote namespace nodes into consume entries in the Review &
 * Apply plan. It takes nodes from the grouped selection, falls back to the filtered browse list,
 * and browses the remote source only when both are empty. It then builds an import plan against
 * the local tag names and stamps each row with the target document and timeout. The rows are added
 * under a key built from connection, scope and search text, and the link statuses, node details
 * and selection summary are refreshed.
 */
using Kernel;
using Kernel.Alarm;
using Kernel.DataExchange;
using Kernel.Exceptions;
using Kernel.History;
using Kernel.Tag;
using Ookii.Dialogs.Wpf;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Data;
using SuiteForms = System.Windows.Forms;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Suite.Properties;

namespace Suite.Dialogs
{
    /// <summary>
    /// Lógica interna para DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        private async void btnNamespaceConsumeChanges_Click(object sender, RoutedEventArgs e)
        {
            BrowseRequestBuilder request = new BrowseRequestBuilder();
            request.Owner = this;
            // ValidateConnection fills request.ConnectionInfo through the out parameter; when it
            // fails, the click does nothing further.
            if (!ValidateConnection(out request.ConnectionInfo))
                return;

            IReadOnlyList<NamespaceNodeMetadata> importableNodeMetadata = GetGroupedSelectedNodes();
            if (importableNodeMetadata == null || importableNodeMetadata.Count == 0)
                importableNodeMetadata = GetFilteredNodeMetadata();

            if (importableNodeMetadata == null || importableNodeMetadata.Count == 0)
            {
                StoreSummaryForMode(MessageSeverity.Info, "Browsing '" + request.ConnectionInfo.Name + "' before import preview...");
                // The browse runs on a worker thread, and the await resumes on the WPF dispatcher,
                // so the control updates below stay on the UI thread.
                DataExchangeBrowseResult result = await Task.Run<DataExchangeBrowseResult>(request.BrowseSource);
                if (!result.Success)
                {
                    if (expSelectedRemotePoint != null)
                        expSelectedRemotePoint.IsExpanded = false;
                    StoreSummaryForMode(MessageSeverity.Info, result.ErrorMessage);
                    return;
                }

                // A null node list becomes an empty array, so the tree and the filter below always
                // get a list.
                BrowseNodes = result.Nodes ?? Array.Empty<NamespaceNodeMetadata>();
                PopulateNamespaceTree(BrowseNodes);

                if (dgNamespaceBrowse != null)
                    dgNamespaceBrowse.SelectedItem = null;

                UpdateNodeDetails(null);
                if (expSelectedRemotePoint != null)
                    expSelectedRemotePoint.IsExpanded = false;

                // The filtered list is read again after the tree is rebuilt, and it can still be
                // empty if the browse returned no matching nodes.
                importableNodeMetadata = GetFilteredNodeMetadata();
            }

            IReadOnlyList<DataExchangeBulkPlanItem> previewRows = DataExchangeNamespaceBulkPlanner.BuildRemoteImportPlan(
                importableNodeMetadata,
                request.ConnectionInfo.Name,
                GetLocalTags().Select(DelegateCache.Instance.GetTagAtomicName));

            string targetDocumentName = GetFirstNamespace();
            foreach (DataExchangeBulkPlanItem item in previewRows)
            {
                item.TargetDocumentName = targetDocumentName;
                // GetRemoteTimeoutMs is read again for every row rather than once before the loop.
                item.RemoteTimeoutMs = GetRemoteTimeoutMs();
            }

            // Null parts become empty strings and the search text is trimmed, so connection
            // "PLC1", no scope and search " pump " give "PLC1||pump".
            string signature = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", request.ConnectionInfo.Name ?? string.Empty, GetBrowseScope() ?? string.Empty, (txtNamespaceSearch?.Text ?? string.Empty).Trim());

            AddPlanItems(
                previewRows,
                ExchangeAction.Consume,
                $"ConsumeImportPreview:{signature}",
                true);

            int addedCount = CountBulkPlanItems();
            StoreSummaryForMode(MessageSeverity.Info, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."), addedCount));

            // Link statuses are checked against a fresh list of local tags taken after the plan
            // items were added.
            RefreshLinkStatuses(GetLocalTags().ToList());
            UpdateNodeDetails(GetSelectedBrowseNode());
            UpdateSelectionSummary();
        }
    }

}
