/*
 * Shows a modal details window for one consume mapping snapshot and turns a structure plan into
 * Review & Apply items for the broker dialog. ShowMappingDetails finds the snapshot's remote root
 * among the browse rows, collects consume mappings under it, keeps those under the snapshot's
 * local root, sorts them and shows them in a read-only grid. ApplyResult first removes bulk plan
 * items matching the result's local keys or review groups, then adds the result's rows under one
 * composite plan key. It then refreshes link statuses, node details and the selection summary.
 */
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Dialog displaying agnostic Data Exchange broker details.
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// The window is built in code and blocks until closed. If no browse row matches the remote
        /// root, the grid is empty, but the summary still shows the snapshot's own counts.
        /// </summary>
        private void ShowMappingDetails(DataExchangeConsumeMappingSnapshot snapshot)
        {
            var mappingFilter = new ConsumeMappingFilter { Snapshot = snapshot };
            // Only the first matching browse row is used as the remote root.
            BrowseNode? remoteRoot = BrowseRows.FirstOrDefault(node => mappingFilter.MatchesRemoteRoot(node));

            // A null connection name is passed on as an empty string. Rows are ordered by remote
            // path with case-insensitive ordinal comparison.
            var rows = remoteRoot == null
                ? new List<ConsumeMappingRow2>()
                : CollectConsumeSnapshots(remoteRoot, snapshot.ConnectionName ?? "", GetLocalTags().ToList())
                    .Where(mapping => mappingFilter.MatchesLocalRoot(mapping))
                    .OrderBy(mapping => DelegateCache.Instance.GetRemotePath(mapping), StringComparer.OrdinalIgnoreCase)
                    .Select(mapping => DelegateCache.Instance.CreateMappingRow(mapping))
                    .ToList();

            // The remote root is normalized but the local root is shown as stored. For example, 3
            // mapped of 5 leaves shows as "<remote> -> <local> | 3/5 leaf tag(s)".
            var summary = new TextBlock
            {
                Text = string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceMappingStructureDetailsSummaryFormat", "{0} -> {1} | {2}/{3} leaf tag(s)"),
                    NamespacePathValidator.NormalizePath(snapshot.RemoteRootPath),
                    snapshot.LocalRootPath,
                    snapshot.MappedLeafCount,
                    snapshot.LeafCount),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 8)
            };

            // Columns are defined explicitly, so each binding path below must match a property
            // name on the row objects.
            var grid = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                ItemsSource = rows,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                Margin = new Thickness(0, 0, 0, 10)
            };

            // The four 2* columns share the width left after the fixed 110, 110 and 140 pixel
            // columns equally.
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridRemoteNamespace", "Remote Namespace"), Binding = new System.Windows.Data.Binding("RemotePath"), Width = new DataGridLength(2.0, DataGridLengthUnitType.Star) });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridLocalTag", "Local Tag"), Binding = new System.Windows.Data.Binding("LocalPath"), Width = new DataGridLength(2.0, DataGridLengthUnitType.Star) });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridType", "Type"), Binding = new System.Windows.Data.Binding("DataType"), Width = 110.0 });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridWriteEnabled", "Write Enabled"), Binding = new System.Windows.Data.Binding("WriteEnabled"), Width = 110.0 });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridRemoteSource", "Remote Source"), Binding = new System.Windows.Data.Binding("RemoteSourceAddress"), Width = new DataGridLength(2.0, DataGridLengthUnitType.Star) });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridStatus", "Status"), Binding = new System.Windows.Data.Binding("Status"), Width = 140.0 });
            grid.Columns.Add(new DataGridTextColumn { Header = GetLocalizedText("DataExchangeBroker_GridMessage", "Message"), Binding = new System.Windows.Data.Binding("Message"), Width = new DataGridLength(2.0, DataGridLengthUnitType.Star) });

            var closeButton = new Button
            {
                Content = GetLocalizedText("DataExchangeBroker_Close", "Close"),
                MinWidth = 90,
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            // Setting Owner together with CenterOwner places the window over this dialog.
            var detailsWindow = new Window
            {
                Owner = this,
                Title = GetLocalizedText("DataExchangeBroker_NamespaceMappingDetails", "Mapping Details"),
                Width = 920,
                Height = 480,
                MinWidth = 720,
                MinHeight = 320,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResize
            };

            // There are three rows: the summary and the button size to their content, and the grid
            // takes all remaining height.
            var panel = new Grid { Margin = new Thickness(12) };
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            panel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(summary, 0);
            Grid.SetRow(grid, 1);
            Grid.SetRow(closeButton, 2);

            panel.Children.Add(summary);
            panel.Children.Add(grid);
            panel.Children.Add(closeButton);
            detailsWindow.Content = panel;

            // The handler must be attached before ShowDialog, because that call does not return
            // until the window closes.
            closeButton.Click += (_, _) => detailsWindow.Close();
            detailsWindow.ShowDialog();
        }

        /// <summary>
        /// Maps a flag to the localized On or Off text.
        /// </summary>
        private static string GetStateText(bool value)
        {
            return value ? StringTable.DataExchangeBroker_StateOn : StringTable.DataExchangeBroker_StateOff;
        }

        /// <summary>
        /// Returns without touching existing plan items when the result is null or has no apply
        /// rows.
        /// </summary>
        private void ApplyResult(DataExchangeStructurePlan? result, string sourceName, string? fallbackRootNamespace)
        {
            var reviewFilter = new ReviewGroupFilter();

            if (result?.ApplyRows == null || result.ApplyRows.Count == 0)
                return;

            // Blank keys are dropped, and duplicates that differ only in case collapse into one
            // entry.
            reviewFilter.AllowedKeys = result.ApplyRows
                .Select(row => ResolveLocalMappingKey(row))
                .Where(key => DelegateCache.Instance.IsNonBlankName(key))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            reviewFilter.ReviewGroupKeys = result.ApplyRows
                .Select(row => DelegateCache.Instance.GetReviewGroupKeyOrNull(row))
                .Where(key => DelegateCache.Instance.IsNonBlankName2(key))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Removing items before adding keeps the items the filter includes from lingering next
            // to the rows added below.
            RemoveBulkPlanItems(item => reviewFilter.IsIncluded(item));

            // A null root namespace falls back to "Structure", and null names become empty
            // strings. For example, source " Src " and mapping path "Local" give
            // "Structure:Src:<normalized root>:Local".
            string planKey = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                fallbackRootNamespace ?? "Structure",
                (sourceName ?? "").Trim(),
                NamespacePathValidator.NormalizePath(result.StructureRootPath),
                (result.MappingLocalPath ?? "").Trim());

            // Every apply row is queued as a Consume action under the same plan key.
            AddPlanItems(result.ApplyRows, ExchangeAction.Consume, planKey, false);

            // The reported number comes from CountBulkPlanItems after the add, not from
            // ApplyRows.Count.
            int addedChanges = CountBulkPlanItems();
            StoreSummaryForMode(MessageSeverity.Info, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."), addedChanges));

            // Link statuses are recomputed against the current local tags so the browse rows
            // reflect the new plan.
            RefreshLinkStatuses(GetLocalTags().ToList());

            // Falls back to the first browse row when nothing linkable is selected.
            BrowseNode? selected = GetFirstLinkableSelection() ?? GetFirstBrowseRow();
            UpdateNodeDetails(selected);
            UpdateSelectionSummary();
        }

        private void OnApplySelectedClick(object sender, RoutedEventArgs e)
        {
            // Selects the items that DelegateCache reports as applicable.
            ApplySelectionFilter(item => DelegateCache.Instance.IsApplicable(item));
        }

        private void OnSelectNoneClick(object sender, RoutedEventArgs e)
        {
            // The predicate matches no item, so this clears the selection through the same path as
            // the other selection buttons.
            ApplySelectionFilter(item => DelegateCache.Instance.NeverMatches(item));
        }
    }
}
