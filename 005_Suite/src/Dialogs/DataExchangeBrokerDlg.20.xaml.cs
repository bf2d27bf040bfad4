/*
 * Unlinks the selected Consume rows in the Data Exchange Broker dialog and jumps to a tag in the
 * main window's editor. The unlink handler sorts the selected rows into three groups: remote tags,
 * which get unlink plan items; rows with a pending ManualConsume plan, which are marked for
 * cancellation; and all other rows, which are counted as skipped. After the user confirms, it
 * cancels matching pending mapping plans, queues the unlink plans, and refreshes the rows, link
 * status, details pane and summary. TryHighlightTag turns a tag name into a file path and an
 * editor reference, then asks the main window to highlight it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Kernel.DataExchange;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private void OnUnlinkSelectedClick(object sender, RoutedEventArgs e)
        {
            // Gathers the two cancellation inputs: pending plan items taken from the rows, and
            // local mapping keys taken from the unlink plans.
            RemovalFilters removal = new RemovalFilters();
            List<ActivityRow> selectedRows = this.GetSelectedConsumeTags();
            if (selectedRows.Count == 0)
            {
                CustomMessageBox.Show(
                    this,
                    GetLocalizedText("DataExchangeBroker_NamespaceSelectConsumeRowsPrompt", "Select one or more Consume rows."),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            List<DataExchangeBulkPlanItem> plans = new List<DataExchangeBulkPlanItem>();
            IList<ITag> tags = this.GetAllTags();
            int skippedRows = 0;
            Dictionary<string, ITag> tagsByName = BuildTagDictionary(tags);
            Dictionary<string, ITag> consumeRowsByLocalTag = BuildTagMapByName(tags);
            // Case-insensitive, so rows resolving to "Pump1" and "pump1" produce a single plan.
            HashSet<string> selectedLocalTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            removal.RemoveItems = new List<DataExchangeBulkPlanItem>();
            foreach (ActivityRow selectedRow in selectedRows)
            {
                ITag tag = ResolveTag(selectedRow.LocalTagName, tagsByName, consumeRowsByLocalTag);
                // If no tag resolves, the trimmed row name is used instead, so pending rows with
                // no existing tag can still be cancelled.
                string localTagKey = tag != null
                    ? GetLocalTagKey(tag)
                    : (selectedRow.LocalTagName ?? "").Trim();
                if (string.IsNullOrWhiteSpace(localTagKey))
                {
                    continue;
                }

                // A repeated key is dropped silently and does not count toward skippedRows.
                if (!selectedLocalTags.Add(localTagKey))
                {
                    continue;
                }

                // A remote tag always gets an unlink plan, even if its row also has a pending
                // plan.
                if (tag != null && tag.IsRemoteTag)
                {
                    plans.Add(CreateUnlinkPlanItem(tag));
                    continue;
                }

                DataExchangeBulkPlanItem pendingPlan = selectedRow.PlanItem();
                // If the row has no pending plan, pendingPlan is null, the comparison is false,
                // and the row is counted as skipped.
                if (string.Equals(pendingPlan?.Action, "ManualConsume", StringComparison.OrdinalIgnoreCase))
                {
                    removal.RemoveItems.Add(selectedRow.PlanItem());
                    continue;
                }

                skippedRows++;
            }

            if (plans.Count == 0 && removal.RemoveItems.Count == 0)
            {
                CustomMessageBox.Show(
                    this,
                    GetLocalizedText("DataExchangeBroker_NamespaceUnlinkSelectedConsumeNoCandidates", "No selected Consume rows can be unlinked."),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // The prompt appears only when remote unlinks are queued. Cancelling pending-only rows
            // happens without asking.
            if (plans.Count > 0)
            {
                string prompt = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText(
                        "DataExchangeBroker_NamespaceUnlinkSelectedConsumeConfirmMultipleFormat",
                        "Unlink Data Exchange from {0} selected Consume tag(s)?\r\n\r\nThe local tags will remain in the project. This will add pending unlink changes to Review & Apply; review and apply them to remove the remote connection, namespace, source, and write settings."),
                    plans.Count);
                if (CustomMessageBox.Show(this, prompt, "Data Exchange Broker", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Pending ManualConsume mapping plans for tags that are about to be unlinked are
            // cancelled first, so a tag is not both mapped and unlinked. The number cancelled here
            // is not reported.
            removal.RemoveNames = plans
                .Select(ResolveLocalMappingKey)
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            if (removal.RemoveNames.Count > 0)
            {
                CancelPendingManualConsumeMappingPlans(removal.ShouldRemove);
            }

            int canceledMappingPlans = 0;
            if (removal.RemoveItems.Count > 0)
            {
                // Only the number from this cancellation appears in the summary message.
                canceledMappingPlans = CancelPendingManualConsumeMappingPlans(removal.ContainsRemovalItem);
            }

            if (plans.Count > 0)
            {
                AddPlanItems(plans, ExchangeAction.Consume, "ConsumeUnlinkSelected", false);
            }
            else
            {
                // When no unlink plan is queued, the rows are rebuilt directly from the current
                // tag list.
                RebuildRows(tags.ToList());
            }

            List<string> updates = new List<string>();
            if (plans.Count > 0)
            {
                // The count shown is the total from CountBulkPlanItems, not plans.Count, so it can
                // include items queued earlier.
                updates.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."),
                    CountBulkPlanItems()));
            }

            if (canceledMappingPlans > 0)
            {
                updates.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceConsumeCanceledPendingMappingFormat", "Canceled {0} pending consume mapping change(s)."),
                    canceledMappingPlans));
            }

            if (skippedRows > 0)
            {
                updates.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceUnlinkSelectedConsumeSkippedRowsFormat", "{0} selected row(s) could not be prepared for unlink."),
                    skippedRows));
            }

            // Messages are joined with spaces and stored as Success, even when some rows were
            // skipped.
            StoreSummaryForMode(MessageSeverity.Success, string.Join(" ", updates));
            RefreshLinkStatuses(tags.ToList());
            // The details pane shows the first linkable selection, or the fallback browse node if
            // there is none.
            UpdateNodeDetails(GetFirstLinkableSelection() ?? GetFallbackBrowseNode());
            UpdateSelectionSummary();
        }

        private bool TryHighlightTag(string tagName)
        {
            // Each failed lookup below returns false, and nothing is highlighted.
            string name = NormalizeTagName(tagName);
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            ITag tag = TagManager.GetITag(name);
            if (tag == null)
            {
                return false;
            }

            string filePath = ResolveTagFilePath(tag);
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return false;
            }

            Main main = FindMainWindow();
            if (main == null)
            {
                return false;
            }

            // A ".dt" extension marks the file as a data-type file, which is passed into a newly
            // built reference.
            bool isDataType = string.Equals(Path.GetExtension(filePath), ".dt", StringComparison.OrdinalIgnoreCase);
            TagEditorReference reference = tag.GetEditorReference() as TagEditorReference;
            // If the tag does not supply a TagEditorReference, one is built from the parent
            // manager's name and the tag's atomic name, falling back to the normalized name.
            if (reference == null)
            {
                TagManager parent = tag.GetParent();
                reference = new TagEditorReference(parent?.Name ?? "", tag.AtomicName ?? name, isDataType);
            }

            main.HighlightObject(filePath, reference);
            return true;
        }

        private static TagManager GetRootTagManager(ITag tag)
        {
            TagManager manager = tag?.GetParent();
            // Climbs until it reaches a manager with no parent. For a tag under A, which is under
            // Root, this returns Root. It returns null when the tag or its parent is null.
            while (manager != null && manager.GetParent() != null)
            {
                manager = manager.GetParent();
            }

            return manager;
        }
    }
}
