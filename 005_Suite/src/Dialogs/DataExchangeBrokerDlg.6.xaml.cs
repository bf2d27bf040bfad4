/*
 * Code-behind helpers for a WPF dialog: normalizing connection names, picking the first non-blank
 * string, a deferred refresh of the connections grid, caption and count updates for the browse,
 * review and existing-consume sections, and filtering of the review grid by operation group.
 * ScheduleGridRefresh and RefreshConnectionsView share the isDirty flag, so any number of refresh
 * requests queue a single dispatcher callback. InitializeFilterGroup fills the group combo and
 * applies the filter once; after the dialog has loaded, OnFilterGroupSelectionChanged re-applies
 * it. ScopeFilter holds the chosen group key and is read by ApplyNamespaceFilter.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.Classes;
using Kernel;
using Kernel.DataExchange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;



namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        /// <summary>
        /// Returns "Default" for a null connection or a null or whitespace name, otherwise the
        /// trimmed name, e.g. "  Line1 " becomes "Line1".
        /// </summary>
        private static string GetConnectionName(DataExchangeConnection connection)
        {
            string raw = connection == null ? null : connection.Name;
            string normalized = string.IsNullOrWhiteSpace(raw)
                ? "Default"
                : raw.Trim();
            return normalized;
        }

        /// <summary>
        /// Returns the first value that is neither null nor whitespace, untrimmed; for (null, " ",
        /// "A") the result is "A". A null array or no such value gives "".
        /// </summary>
        private static string FirstNonNull(params string[] values)
        {
            if (values == null)
                return "";

            string resolved = values.FirstOrDefault(delegate (string value)
            {
                return !string.IsNullOrWhiteSpace(value);
            });

            return resolved == null ? "" : resolved;
        }

        private void ScheduleGridRefresh()
        {
            if (null == dgConnections)
            {
                return;
            }

            // A set flag means a refresh is already queued, so repeated calls coalesce into one.
            if (isDirty)
            {
                return;
            }

            isDirty = true;
            // ContextIdle runs the refresh after higher-priority dispatcher work such as input and
            // data binding has been processed.
            Dispatcher.BeginInvoke(new Action(RefreshConnectionsView), DispatcherPriority.ContextIdle);
        }

        private void RefreshConnectionsView()
        {
            // Cleared before any check so that the reschedule below can queue a new callback.
            isDirty = false;

            if (null == dgConnections)
            {
                return;
            }

            IEditableCollectionView editableItems = CollectionViewSource.GetDefaultView(dgConnections.ItemsSource) as IEditableCollectionView;
            // WPF does not allow Items.Refresh while an AddNew or EditItem transaction is open, so
            // the refresh is postponed until the user's edit ends.
            if (null != editableItems && (editableItems.IsAddingNew || editableItems.IsEditingItem))
            {
                ScheduleGridRefresh();
                return;
            }

            dgConnections.Items.Refresh();
        }

        private void UpdateSectionHeaders()
        {


            string browseHeaderFormat = StringTable.DataExchangeBroker_NamespaceBrowseHeaderFormat;
            // Falls back to the no-connection text when the combo is missing, its selection is not
            // a DataExchangeConnection, or the name is null.
            string activeConnectionName = cbNamespaceConnection == null ? StringTable.DataExchangeBroker_NamespaceNoConnection : ((cbNamespaceConnection.SelectedItem as DataExchangeConnection)?.Name ?? StringTable.DataExchangeBroker_NamespaceNoConnection);
            int matchCount = BrowseRows.Count(delegate (BrowseNode candidate)
            {
                return candidate.MatchesExisting;
            });
            int totalCandidateCount = BrowseRows.Count();

            if (txtNamespaceBrowseHeader != null)
                txtNamespaceBrowseHeader.Text = string.Format(CultureInfo.InvariantCulture, browseHeaderFormat, activeConnectionName, totalCandidateCount, matchCount);

            // Used as a label rather than a format string: it is followed by the row count in
            // parentheses, e.g. "Remote Browse Results (12)".
            string resultsFormat = GetLocalizedText("DataExchangeBroker_NamespaceRemoteBrowseResults", "Remote Browse Results");
            if (tabConsumeBrowseView != null)
                tabConsumeBrowseView.Header = string.Format("{0} ({1})", resultsFormat, BrowseRows.Count());

            if (txtRemoteBrowseResultsTitle != null)
                txtRemoteBrowseResultsTitle.Text = string.Format("{0} ({1})", resultsFormat, BrowseRows.Count());

            // These counts feed both the review header and the pending summary; the header format
            // gets only the total, publish and consume counts.
            int publishCount = BulkPlanItems.Count(IsPublishOperation);
            int consumeCount = BulkPlanItems.Count(IsConsumeOperation);
            int advancedCount = BulkPlanItems.Count(IsAdvancedOperation);

            if (tabNamespaceReviewSection != null)
            {
                tabNamespaceReviewSection.Header = string.Format("{0} ({1})", GetLocalizedText("DataExchangeBroker_NamespaceReviewApply", "Review & Apply"), BulkPlanItems.Count);
            }

            if (txtNamespaceReviewHeader != null)
            {
                txtNamespaceReviewHeader.Text = string.Format(CultureInfo.InvariantCulture,
                    StringTable.DataExchangeBroker_NamespaceReviewHeaderFormat,
                    BulkPlanItems.Count,
                    publishCount,
                    consumeCount);
            }

            if (txtReviewPendingSummary != null)
            {
                txtReviewPendingSummary.Text = string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceReviewPendingSummaryFormat", "Total pending: {0} | Publish: {1} | Consume: {2} | Advanced: {3}"),
                    BulkPlanItems.Count,
                    publishCount,
                    consumeCount,
                    advancedCount);
            }

            if (tabNamespaceReviewSection != null)
            {
                // The review tab is emphasized while plan items are pending; otherwise it uses
                // PrimaryBrush, then SecondaryBrush, then the system control text brush.
                tabNamespaceReviewSection.FontWeight = BulkPlanItems.Count > 0
                    ? FontWeights.SemiBold
                    : FontWeights.Normal;
                tabNamespaceReviewSection.Foreground = BulkPlanItems.Count > 0
                    ? ActiveSectionBrush
                    : (PrimaryBrush ?? SecondaryBrush ?? SystemColors.ControlTextBrush);
            }

            UpdateApplyButtonStyle();
            UpdateConsumeButtonStyle();

            string existingConsumeFormat = GetLocalizedText("DataExchangeBroker_NamespaceExistingConsumeTags", "Existing Consume Tags");
            if (tabConsumeExistingView != null)
                tabConsumeExistingView.Header = string.Format("{0} ({1})", existingConsumeFormat, ActivityRows.Count);
            if (txtExistingConsumeTagsTitle != null)
                txtExistingConsumeTagsTitle.Text = string.Format("{0} ({1})", existingConsumeFormat, ActivityRows.Count);
        }

        private void InitializeFilterGroup()
        {
            if (null == cbReviewFilterGroup)
            {
                return;
            }

            // The Key values are compared, ignoring case, with ResolveReviewFilterGroup results in
            // ApplyNamespaceFilter, so they must use the same spelling.
            cbReviewFilterGroup.ItemsSource = new List<FilterOption2>()
            {
                new FilterOption2() { Key = "All", Label = GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterAll", "All") },
                new FilterOption2() { Key = "Publish", Label = GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterPublish", "Publish") },
                new FilterOption2() { Key = "Consume", Label = GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterConsume", "Consume") },
                new FilterOption2() { Key = "Advanced", Label = GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterAdvanced", "Advanced") }
            };

            cbReviewFilterGroup.DisplayMemberPath = "Label";
            cbReviewFilterGroup.SelectedValuePath = "Key";

            string normalizedFilterGroupKey = ScopeFilter ?? "All";
            cbReviewFilterGroup.SelectedValue = normalizedFilterGroupKey;
            // A ScopeFilter key that is not in the list leaves no selection; index 0, "All", is
            // then used.
            if (cbReviewFilterGroup.SelectedItem == null)
                cbReviewFilterGroup.SelectedIndex = 0;

            // Read back from the combo so ScopeFilter always holds a key the list contains.
            ScopeFilter = (cbReviewFilterGroup.SelectedValue as string) ?? "All";
            ApplyNamespaceFilter();
        }

        private void OnFilterGroupSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before load, such as from InitializeFilterGroup setting
            // SelectedValue, are ignored; initialization applies the filter itself.
            if (!IsLoaded)
                return;

            ScopeFilter = (cbReviewFilterGroup?.SelectedValue as string) ?? "All";
            ApplyNamespaceFilter();
            UpdateSelectionSummary();
        }

        private void ApplyNamespaceFilter()
        {
            if (null == dgNamespace)
            {
                return;
            }

            ICollectionView reviewView = CollectionViewSource.GetDefaultView(dgNamespace.ItemsSource);
            if (null == reviewView)
            {
                return;
            }

            // Trimmed, and "All" in any letter case removes the filter entirely.
            string filterGroupValue = (ScopeFilter ?? "All").Trim();
            if (string.Equals(filterGroupValue, "All", StringComparison.OrdinalIgnoreCase))
            {
                reviewView.Filter = null;
            }
            else
            {
                // The delegate captures filterGroupValue as it is now, so a later change to
                // ScopeFilter takes effect only after this method runs again.
                reviewView.Filter = delegate (object entry)
                {
                    DataExchangeBulkPlanItem item = entry as DataExchangeBulkPlanItem;
                    if (null == item)
                    {
                        // Rows that are not DataExchangeBulkPlanItem instances are hidden whenever
                        // a group filter is active.
                        return false;
                    }

                    return string.Equals(
                        ResolveReviewFilterGroup(item),
                        filterGroupValue,
                        StringComparison.OrdinalIgnoreCase);
                };
            }

            // Re-evaluates the filter against every item so the grid reflects the new group at
            // once.
            reviewView.Refresh();
        }
    }
}
