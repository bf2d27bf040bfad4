/*
 * Deletes Publish from the selected Publish rows in the Data Exchange Broker dialog. Each distinct
 * selected row is resolved to a local tag. Local, publish-enabled tags become unpublish plan
 * items. Names that only have pending changes are marked for cancellation. Any other rows are
 * counted as skipped. After confirmation, existing plan items for every resolved name are removed,
 * the new items are queued, and a joined summary is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Kernel.DataExchange;
using Kernel.Tag;
using WPFHelpers.Dialogs;
namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void OnDeleteSelectedPublishClick(object sender, RoutedEventArgs e)
        {
            var filter = new DataExchangeBrokerDlg.PlanItemFilter();
            var list = GetDistinctSelectedPublishTags();
            // An empty selection only shows an information message and returns without touching
            // the plan.
            if (list.Count == 0)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_NamespaceSelectPublishRowsPrompt", "Select one or more Publish rows."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var tags = GetLocalTags();
            var tagsByKey = BuildTagDictionary(tags);
            var tagsByName = BuildTagMapByName(tags);
            // Both sets ignore case, so "Pump1" and "PUMP1" count as one tag.
            filter.PrimaryTagNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            filter.SecondaryTagNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list2 = new List<DataExchangeBulkPlanItem>();
            var value = 0;
            using (var enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var row = enumerator.Current;
                    var holder = new RowNameHolder();
                    var tag = FindTag(row.TagName, tagsByKey, tagsByName);
                    // Without a local tag, the row text is trimmed and used; a null name becomes
                    // empty and is skipped below.
                    holder.ExpectedTagName = tag != null ? GetTagName(tag) : (row.TagName ?? "").Trim();
                    if (string.IsNullOrWhiteSpace(holder.ExpectedTagName))
                    {
                        continue;
                    }
                    // A repeated name fails Add and is skipped, so it is neither queued twice nor
                    // counted in value.
                    if (!filter.PrimaryTagNames.Add(holder.ExpectedTagName))
                    {
                        continue;
                    }
                    // Computed before the publish check, but only used when the tag cannot be
                    // unpublished directly.
                    var hasPending = IsPublishLocalItem(row.GetPlanItem()) || BulkPlanItems.Any(new Func<DataExchangeBulkPlanItem, bool>(holder.MatchesExpectedTag));
                    // A tag that is remote or not publishing falls through to the pending or
                    // skipped path, even when it exists locally.
                    if (tag != null && !tag.IsRemoteTag && tag.PublishEnabled)
                    {
                        list2.Add(BuildUnpublishItem(tag, holder.ExpectedTagName));
                        continue;
                    }
                    if (hasPending)
                    {
                        filter.SecondaryTagNames.Add(holder.ExpectedTagName);
                    }
                    else
                    {
                        // Counts names that have neither a publishable local tag nor a pending
                        // change; these are reported as rows that could not be deleted.
                        value++;
                    }
                }
            }
            // With no delete items but some pending names, no confirmation is asked and the
            // cancellation proceeds directly.
            if (list2.Count == 0)
            {
                if (filter.SecondaryTagNames.Count == 0)
                {
                    CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublishNoCandidates", "No selected Publish rows can be deleted or canceled."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
            else if (CustomMessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublishConfirmFormat", "Delete Publish from {0} selected tag(s)? The local tags will remain in the project. This will add pending delete changes to Review & Apply; you still need to review and apply them."), list2.Count), "Data Exchange Broker", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // ToList takes a snapshot before RemovePlanItems changes BulkPlanItems, so the cancel
            // count below reads stable data.
            filter.PlanItems = BulkPlanItems.Where(new Func<DataExchangeBulkPlanItem, bool>(filter.IsPrimaryTagListed)).ToList();
            var canceled = filter.PlanItems.Count(new Func<DataExchangeBulkPlanItem, bool>(filter.IsSecondaryTagListed));
            // Clears the existing plan items for all resolved names, including those about to be
            // replaced, before the new delete items are added.
            RemovePlanItems(new Func<DataExchangeBulkPlanItem, bool>(filter.ContainsPlanItem));
            if (list2.Count > 0)
            {
                AddPlanItems(list2, ExchangeAction.Publish, "PublishDelete", false);
            }
            else
            {
                // When only cancellations happened, the tag rows are rebuilt here from the current
                // local tags.
                RebuildTagRows(GetLocalTags().ToList());
            }
            var messages = new List<string>();
            if (list2.Count > 0)
            {
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublishSummaryFormat", "{0} publish delete change(s) added to Review & Apply. Review and apply before the project is changed."), list2.Count));
            }
            if (canceled > 0)
            {
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceCancelPendingPublishSummaryFormat", "Canceled {0} pending publish change(s)."), canceled));
            }
            if (value > 0)
            {
                messages.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublishSkippedRowsFormat", "{0} selected row(s) could not be deleted."), value));
            }
            // For example, 2 delete items, 1 cancellation and 0 skipped give two sentences joined
            // by a space.
            StoreSummaryForMode(MessageSeverity.Info, string.Join(" ", messages));
            UpdateSelectionSummary();
        }
    }
}
