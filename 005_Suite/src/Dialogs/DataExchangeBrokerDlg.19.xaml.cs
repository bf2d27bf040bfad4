/*
 * Turns the Publish rows selected in the namespace grid into publish-rule entries in the bulk plan
 * that is reviewed and applied later. Selected rows are resolved to local tags. Tags that are
 * neither publish-enabled nor already planned are dropped, and duplicates are merged by publish
 * name. The user then picks one rule in a dialog. Existing local plan items for those names are
 * updated, entries for other server paths are removed, and new local items are added, followed by
 * a refresh and a summary.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg
{
    /// <summary>
    /// Both early-return messages and the dialog cancel leave BulkPlanItems unchanged. Changes
    /// start only after the dialog is accepted.
    /// </summary>
    private void ApplyPublishRules(object sender, RoutedEventArgs e)
    {
        var selectedRows = GetDistinctSelectedPublishTags();
        if (selectedRows.Count == 0)
        {
            CustomMessageBox.Show(
                this,
                GetLocalizedText("DataExchangeBroker_NamespaceSelectPublishRowsPrompt", "Select one or more Publish rows."),
                "Data Exchange Broker",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        var publishRuleTags = GetControllerTags();
        var tagLookup = BuildTagDictionary(publishRuleTags);
        var tagMapByName = BuildTagMapByName(publishRuleTags);
        var targetTags = new List<ITag>();
        var seenTagNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var selectedRow in selectedRows)
        {
            // Rows whose tag cannot be resolved, and remote tags, are skipped silently, so they
            // never reach targetTags.
            var sourceTag = FindTag(selectedRow.TagName, tagLookup, tagMapByName);
            if (sourceTag == null || sourceTag.IsRemoteTag)
            {
                continue;
            }

            var publishTagName = GetPublishTagName(sourceTag);
            // The match is on the publish name against plan items for any server path. A tag with
            // publishing disabled still qualifies if it is already in the plan.
            bool isPlanned = BulkPlanItems.Any(x => string.Equals(x.TagName, publishTagName, StringComparison.OrdinalIgnoreCase));
            if (!sourceTag.PublishEnabled && !isPlanned)
            {
                continue;
            }

            // Two rows with publish names differing only in case yield one target, whichever comes
            // first. Three selected rows mapping to two names give two targets.
            if (seenTagNames.Add(publishTagName))
            {
                targetTags.Add(sourceTag);
            }
        }

        if (targetTags.Count == 0)
        {
            CustomMessageBox.Show(
                this,
                GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleNoCandidates", "No selected Publish rows can receive a publish rule."),
                "Data Exchange Broker",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        bool defaultPublishOnChange = true;
        int defaultPublishIntervalMs = 1000;
        PublishAccess defaultAccessMode = PublishAccess.Read;
        // With several targets there is no single current setting, so the dialog opens with
        // on-change, 1000 ms and Read.
        if (selectedRows.Count == 1 && targetTags.Count == 1)
        {
            ResolvePublishSettings(selectedRows[0], targetTags[0], out defaultPublishOnChange, out defaultPublishIntervalMs, out defaultAccessMode);
        }

        if (!ShowPublishRuleDialog(targetTags.Count, defaultPublishOnChange, defaultPublishIntervalMs, defaultAccessMode,
                out var publishOnChange, out var publishIntervalMs, out var accessMode))
        {
            return;
        }

        // This is taken before RemovePlanItems below. Names already planned for localServerPath are
        // excluded from newPlanItems.
        var existingTagNames = BulkPlanItems
            .Where(p => string.Equals(p.ServerPath, localServerPath, StringComparison.OrdinalIgnoreCase) && seenTagNames.Contains(p.TagName))
            .Select(p => p.TagName)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Local items for the chosen names are edited in place. IsWritable is set true only for
        // ReadWrite.
        foreach (var planItem in BulkPlanItems.Where(p => string.Equals(p.ServerPath, localServerPath, StringComparison.OrdinalIgnoreCase) && seenTagNames.Contains(p.TagName)))
        {
            planItem.PublishOnChange = publishOnChange;
            planItem.PublishIntervalMs = publishIntervalMs;
            planItem.AccessMode = accessMode.ToString();
            planItem.IsWritable = accessMode == PublishAccess.ReadWrite;
        }

        // A name keeps a plan item only under localServerPath, and entries for the same name on
        // other servers are dropped.
        RemovePlanItems(p => !string.Equals(p.ServerPath, localServerPath, StringComparison.OrdinalIgnoreCase) && seenTagNames.Contains(p.TagName));

        // Only names without a local item get a new one. If one of two targets was already planned
        // locally, one item is added here.
        IReadOnlyList<DataExchangeBulkPlanItem> newPlanItems = targetTags
            .Select(tag => new { Tag = tag, Name = GetPublishTagName(tag) })
            .Where(pair => !existingTagNames.Contains(pair.Name))
            .Select(pair => new DataExchangeBulkPlanItem
            {
                TagName = pair.Name,
                ServerPath = localServerPath,
                PublishOnChange = publishOnChange,
                PublishIntervalMs = publishIntervalMs,
                AccessMode = accessMode.ToString(),
                IsWritable = accessMode == PublishAccess.ReadWrite
            })
            .ToList();

        if (newPlanItems.Count > 0)
        {
            AddPlanItems(newPlanItems, ExchangeAction.Publish, "PublishRule", false);
        }
        else
        {
            // When nothing was added, the grid, tag rows and status are refreshed here.
            dgNamespace?.Items.Refresh();
            RebuildTagRows(GetControllerTags().ToList());
            UpdateStatusRow();
        }

        // The count is all targets, updated and new. In the example above it reports 2, although
        // only one item was added.
        StoreSummaryForMode(
            MessageSeverity.Info,
            string.Format(
                CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleSummaryFormat", "{0} publish rule change(s) added to Review & Apply. Review and apply before the project is changed."),
                targetTags.Count));
        UpdateSelectionSummary();
    }
}
