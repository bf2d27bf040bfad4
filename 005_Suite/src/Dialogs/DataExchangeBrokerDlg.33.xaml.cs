/*
 * Keeps the broker dialog's lists in step with the tag catalogue: it fills the structure-root
 * combo box from the global tag map, reads and restores selections in the consume grid, sets the
 * consume buttons, and rebuilds the publish rows by merging current tags with bulk plan items.
 * Name matching is case-insensitive throughout, and where duplicates collide the last entry wins.
 * Row selection flags survive a rebuild because they are captured by tag name before the row
 * collection is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// With no root passed, the combo's current selection is kept as the target, read before
        /// SearchTags is cleared because the combo box shows that collection.
        /// </summary>
        private void PopulateRootNames(string selectedRoot = "")
        {
            string rootToSelect = string.IsNullOrWhiteSpace(selectedRoot)
                ? (cbStructureExistingRoot?.SelectedItem as string ?? "")
                : selectedRoot;

            SearchTags.Clear();

            if (Kernel.Tag.TagManager.TagsMap != null)
            {
                // Roots come from GetTopLevelStructureRootName on each candidate's atomic name.
                // Blank results are dropped, and case variants collapse to the first one seen, so
                // "Motor" and "MOTOR" give one entry.
                IEnumerable<string> availableRoots = Kernel.Tag.TagManager.TagsMap.Values
                    .Where(IsStructureRootCandidate)
                    .OfType<Kernel.Tag.ITypeString>()
                    .Select(tag => GetTopLevelStructureRootName(tag.AtomicName))
                    .Where(root => !string.IsNullOrWhiteSpace(root))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(root => root, StringComparer.OrdinalIgnoreCase);

                foreach (string root in availableRoots)
                    SearchTags.Add(root);
            }

            // SearchTags is still refilled when the combo box does not exist.
            if (cbStructureExistingRoot == null)
                return;

            cbStructureExistingRoot.ItemsSource = SearchTags;
            // If the target root is no longer among the roots, the selection becomes null.
            cbStructureExistingRoot.SelectedItem = SearchTags.FirstOrDefault(root =>
                string.Equals(root, rootToSelect, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Accepts a TagManager with a non-blank name, or an AbstractVector with a non-blank name
        /// whose StringType TagFactory.IsUDT accepts. Every other object is rejected.
        /// </summary>
        private static bool IsStructureRootCandidate(object tag)
        {
            if (tag is Kernel.Tag.TagManager structureTag)
                return !string.IsNullOrWhiteSpace(structureTag.AtomicName);

            if (!(tag is Kernel.Tag.AbstractVector vectorTag) || string.IsNullOrWhiteSpace(vectorTag.AtomicName))
                return false;

            return Kernel.Tag.TagFactory.IsUDT(vectorTag.StringType);
        }

        /// <summary>
        /// Rows with blank local names are dropped, and for names that differ only in case the last
        /// selected row is kept. Returns an empty list when the grid or its selection is null.
        /// </summary>
        private List<ActivityRow> GetSelectedConsumeTags()
        {
            return dgExistingConsumeTags?.SelectedItems?
                       .OfType<ActivityRow>()
                       .Where(item => item != null && !string.IsNullOrWhiteSpace(item.LocalTagName))
                       .GroupBy(item => item.LocalTagName, StringComparer.OrdinalIgnoreCase)
                       .Select(group => group.Last())
                       .ToList()
                   ?? new List<ActivityRow>();
        }

        private ActivityRow FindExistingConsumeItemByLocalPath(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
                return null;

            // The trimmed path is compared ignoring case, and the last matching row wins.
            return ActivityRows.LastOrDefault(item =>
                item != null &&
                string.Equals(item.LocalTagName, localPath.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private void ScheduleRootRefresh(string localPath)
        {
            string targetPath = (localPath ?? "").Trim();
            if (string.IsNullOrWhiteSpace(targetPath) || dgExistingConsumeTags == null)
                return;

            // ContextIdle defers the lookup until higher-priority dispatcher work has run, so it
            // searches ActivityRows as it stands then rather than at scheduling time.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var itemToSelect = FindExistingConsumeItemByLocalPath(targetPath);
                if (itemToSelect != null && dgExistingConsumeTags != null)
                {
                    dgExistingConsumeTags.SelectedItem = itemToSelect;
                    dgExistingConsumeTags.ScrollIntoView(itemToSelect);
                }
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Prefers the grid's current item when that same instance is among the candidates.
        /// Otherwise it returns the first non-null candidate, or null.
        /// </summary>
        private ActivityRow ResolveConsumeSelection(IReadOnlyList<ActivityRow> candidates)
        {
            var currentItem = dgExistingConsumeTags?.SelectedItem as ActivityRow;
            if (currentItem != null &&
                candidates != null &&
                candidates.Any(item => ReferenceEquals(item, currentItem)))
            {
                return currentItem;
            }

            if (candidates == null)
                return null;

            return candidates.FirstOrDefault(item => item != null);
        }

        private void UpdateConsumeButtons()
        {
            var selectedItems = GetSelectedConsumeTags();

            if (btnUnlinkSelectedConsume != null)
                btnUnlinkSelectedConsume.IsEnabled = selectedItems.Count > 0;

            // Unlinking needs any selected row, but editing needs every selected row to be an
            // existing tag that is not discarded.
            if (btnEditSelectedConsume != null)
                btnEditSelectedConsume.IsEnabled = selectedItems.Count > 0 &&
                                                   selectedItems.All(item => (item?.IsExistingTag ?? false) && !(item?.IsDiscarded ?? false));
        }

        private void RebuildTagRows(IReadOnlyList<Kernel.Tag.ITag> tags)
        {
            // A null list is treated as empty, so the rebuild leaves only plan-only rows.
            if (tags == null)
                tags = Array.Empty<Kernel.Tag.ITag>();

            Dictionary<string, bool> previousSelection = AclRuleRows
                .Where(row => row != null && !string.IsNullOrWhiteSpace(row.TagName))
                .GroupBy(row => row.TagName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.Last().IsSelectedForApply, StringComparer.OrdinalIgnoreCase);

            Dictionary<string, Kernel.Tag.ITag> tagsByPath = BuildTagDictionary(tags);
            Dictionary<string, Kernel.Tag.ITag> tagsByName = BuildTagMapByName(tags);

            // Plan items are keyed by local tag name, with null mapped to "" and the last item
            // kept per key.
            Dictionary<string, Kernel.DataExchange.DataExchangeBulkPlanItem> planByLocalTag = BulkPlanItems
                .Where(item => item != null)
                .GroupBy(item => item.LocalTagName ?? "", StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.Last(), StringComparer.OrdinalIgnoreCase);

            AclRuleRows.Clear();
            var addedTagPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (Kernel.Tag.ITag tag in tags
                         .Where(tag => tag is Kernel.Tag.ITypeString)
                         .OrderBy(GetBulkPlanTagPath, StringComparer.OrdinalIgnoreCase))
            {
                string tagPath = GetBulkPlanTagPath(tag);
                // The lookup tries the full plan path first, then the atomic name, so a plan keyed
                // "Pump1" still matches a tag whose path differs but whose atomic name is "Pump1".
                Kernel.DataExchange.DataExchangeBulkPlanItem planItem =
                    planByLocalTag.TryGetValue(tagPath, out var planByPath) ? planByPath
                    : planByLocalTag.TryGetValue(((Kernel.Tag.ITypeString)tag).AtomicName, out var planByName) ? planByName
                    : null;

                BrokerRow row = BuildTagDetails(tag, planItem);
                // An earlier choice by tag name beats the plan's default. With neither, the value
                // from BuildTagDetails stays.
                if (previousSelection.TryGetValue(row.TagName, out bool wasSelected))
                    row.IsSelectedForApply = wasSelected;
                else if (planItem != null)
                    row.IsSelectedForApply = planItem.IsSelectedForApply;

                AclRuleRows.Add(row);
                addedTagPaths.Add(tagPath);
                // The plan's own local name is recorded too, so the second pass does not add that
                // plan item again.
                if (planItem?.LocalTagName != null)
                    addedTagPaths.Add(planItem.LocalTagName);
            }

            // Adds a row for each plan item that no tag row claimed. Blank keys, including the ""
            // bucket, are skipped.
            foreach (Kernel.DataExchange.DataExchangeBulkPlanItem planItem in planByLocalTag.Values
                         .Where(item => !string.IsNullOrWhiteSpace(item.LocalTagName))
                         .OrderBy(item => item.LocalTagName, StringComparer.OrdinalIgnoreCase))
            {
                if (addedTagPaths.Add(planItem.LocalTagName))
                {
                    BrokerRow row = BuildTagDetails(FindTag(planItem.LocalTagName, tagsByPath, tagsByName), planItem);
                    if (previousSelection.TryGetValue(row.TagName, out bool wasSelected))
                        row.IsSelectedForApply = wasSelected;
                    else
                        row.IsSelectedForApply = planItem.IsSelectedForApply;

                    AclRuleRows.Add(row);
                }
            }

            // The filter and dependent views are refreshed only once the row set is complete.
            FilterPublishTags();
            RefreshTagDependentViews(tags);
        }
    }
}
