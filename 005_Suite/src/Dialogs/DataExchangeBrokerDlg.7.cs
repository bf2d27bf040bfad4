/*
 * Handles the bulk edit of Consume settings for the selected grid rows. It validates the
 * selection, asks for one set of settings, and resolves each row to a distinct remote tag. It then
 * builds plan items only for tags whose current settings differ from the chosen ones. Before
 * adding the new items under the Consume action, it removes matching pending items from
 * BulkPlanItems, using predicate sets kept in an EditSession. It ends by storing a success summary
 * that combines the added, removed and canceled counts.
 */
using Kernel.Tag;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;
namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {

        private void EditSelectedConsumeClick(object sender, RoutedEventArgs e)
        {
            // The session carries the name sets and item snapshots that its predicate methods read
            // when filtering and removing entries from BulkPlanItems.
            EditSession session = new EditSession();
            List<ActivityRow> selectedRows = GetSelectedConsumeTags();
            if (selectedRows.Count == 0)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_NamespaceSelectConsumeRowsPrompt", "Select one or more Consume rows."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // If any selected row matches IsTagCandidateValid, the whole edit is refused, not just
            // that row.
            if (selectedRows.Any(DelegateCache.Instance.IsTagCandidateValid))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumePendingUnlinkBlocked", "One or more selected Consume rows are pending unlink. Apply or discard the unlink before editing settings."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            ActivityRow selection = ResolveConsumeSelection(selectedRows);
            if (selection == null)
            {
                return;
            }

            // One dialog supplies a single set of values for every selected row; cancelling it
            // leaves the plan untouched.
            if (!TryEditConsumeSettings(selectedRows.Count, selection, out bool enabled, out int interval, out RemoteQualityBehavior qualityBehavior, out string options))
            {
                return;
            }

            IList<ITag> allTags = GetAllTags();
            Dictionary<string, ITag> tagsByKey = BuildTagDictionary(allTags);
            Dictionary<string, ITag> tagsByName = BuildTagMapByName(allTags);
            List<(ActivityRow Row, ITag Tag, string Name, string Key)> mappings = new List<(ActivityRow Row, ITag Tag, string Name, string Key)>();
            HashSet<string> seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Rows are filtered in this order: a blank name is dropped, then a repeated name
            // (case-insensitive), then a missing or non-remote tag. Because the duplicate check
            // comes before the remote check, two rows naming "Pump1" and "PUMP1" yield at most one
            // mapping, judged by the first row.
            foreach (ActivityRow row in selectedRows)
            {
                ITag tag = ResolveTag(row.LocalTagName, tagsByKey, tagsByName);
                // When no tag resolves, the trimmed row text still counts as the name, so it takes
                // part in the duplicate check even though the row is later skipped.
                string name = tag != null ? GetTagName(tag) : (row.LocalTagName ?? "").Trim();
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                if (!seenNames.Add(name))
                {
                    continue;
                }

                if (tag == null || !tag.IsRemoteTag)
                {
                    continue;
                }

                mappings.Add((row, tag, name, BuildMappingKey(tag)));
            }

            if (mappings.Count == 0)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeNoCandidates", "No selected Consume rows can be edited."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            session.ConsumeTagNames = mappings.Select(DelegateCache.Instance.GetResolvedText).Where(DelegateCache.Instance.IsNotEmptyText).ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Snapshot of existing plan items selected by the session's consume-setting predicate,
            // taken before this edit adds anything.
            session.PlanItems = BulkPlanItems.Where(session.IsConsumeSettingTag).ToList();

            List<DataExchangeBulkPlanItem> planItems = new List<DataExchangeBulkPlanItem>();
            foreach ((ActivityRow Row, ITag Tag, string Name, string Key) mapping in mappings)
            {
                // Tags that already hold the chosen values get no plan item, so an edit that
                // changes nothing adds nothing.
                if (!IsTagUnchanged(mapping.Tag, enabled, interval, qualityBehavior, options))
                {
                    planItems.Add(CreatePlanItem(mapping.Tag, enabled, interval, qualityBehavior, options));
                }
            }

            session.SkipNames = planItems.Select(ResolveLocalMappingKey).Where(DelegateCache.Instance.HasNonBlankText).ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Counted from the snapshot list, so the number reported as canceled does not depend
            // on the removal that follows.
            int canceledCount = session.PlanItems.Count(session.IsNotSkipped);
            if (session.PlanItems.Count > 0)
            {
                RemovePlanItems(session.ContainsPlanItem);
            }

            session.TimeoutTagNames = planItems.Select(DelegateCache.Instance.GetPlanTagName).Where(DelegateCache.Instance.HasMeaningfulText).ToHashSet(StringComparer.OrdinalIgnoreCase);
            session.ItemList = BulkPlanItems.Where(session.IsApplyTimeoutTag).ToList();
            if (session.ItemList.Count > 0)
            {
                RemovePlanItems(session.ContainsItem);
            }

            if (planItems.Count > 0)
            {
                AddPlanItems(planItems, ExchangeAction.Consume, "ConsumeSettings", false);
            }
            else
            {
                // With nothing to add, the rows are rebuilt from a fresh GetAllTags call, after
                // any removals above.
                RebuildRows(GetAllTags().ToList());
            }

            List<string> messages = new List<string>();
            if (planItems.Count > 0)
            {
                // This reports CountBulkPlanItems() after the add, so it reflects the plan's total
                // rather than only the items created here.
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."), CountBulkPlanItems()));
            }

            if (session.ItemList.Count > 0)
            {
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeTimeoutConflictSummaryFormat", "Removed {0} pending timeout recommendation change(s) because the selected Consume settings now control timeout."), session.ItemList.Count));
            }

            if (canceledCount > 0)
            {
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeCanceledPendingFormat", "Canceled {0} pending Consume settings change(s)."), canceledCount));
            }

            // The fallback message appears only when nothing was added, removed or canceled.
            if (messages.Count == 0)
            {
                messages.Add(GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeNoChanges", "The selected Consume rows already use these settings."));
            }

            StoreSummaryForMode(MessageSeverity.Success, string.Join(" ", messages));
            UpdateSelectionSummary();
        }
    }
}
