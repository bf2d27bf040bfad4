/*
 * Drives the layout of the broker dialog's namespace and status areas and the state of its
 * connection editing controls. The selected namespace tab decides which single expander row is
 * shown, and the grid rows are sized to match. Header texts show connection and write ACL counts.
 * The edited Connections list is compared index by index with Connections2 to set per-row dirty
 * flags, clear stale statuses and enable Save and Cancel.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.Classes;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// UpdateStatusRow runs UpdateSectionLayout again itself, so the layout pass happens twice
        /// here.
        /// </summary>
        private void OnRefreshRequested2(object sender, RoutedEventArgs e)
        {
            UpdateSectionLayout();
            UpdateStatusRow();
        }

        /// <summary>
        /// Checks the tabs in the order Consume, Review, Advanced and falls back to Publish,
        /// including when no tab control exists or nothing matches.
        /// </summary>
        private MessageSeverity GetActiveSection()
        {
            if (tabNamespaceSections == null)
                return MessageSeverity.Publish;
            if (IsTabSelected(tabNamespaceConsumeSection))
                return MessageSeverity.Consume;
            if (IsTabSelected(tabNamespaceReviewSection))
                return MessageSeverity.Review;
            return IsTabSelected(tabNamespaceAdvancedSection)
                ? MessageSeverity.Advanced
                : MessageSeverity.Publish;
        }

        /// <summary>
        /// Compares by reference against the selected item and returns false when either the tab
        /// control or the tab is null.
        /// </summary>
        private bool IsTabSelected(TabItem tab)
        {
            return tabNamespaceSections != null && tab != null && ReferenceEquals(tabNamespaceSections.SelectedItem, tab);
        }

        private void OnSectionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the window has loaded are ignored, so layout and
            // summary work starts only after load.
            if (!IsLoaded)
                return;

            UpdateSectionLayout();
            UpdateStatusRow();
            RefreshSummary();
        }

        private void UpdateSectionLayout()
        {
            // The Advanced tab is never left selected: it is redirected to Review, or to Publish
            // when Review is null. Changing SelectedItem can raise SelectionChanged again, which
            // re-enters this layout code.
            if (IsTabSelected(tabNamespaceAdvancedSection))
            {
                var fallbackTab = tabNamespaceReviewSection ?? tabNamespacePublishSection;
                tabNamespaceSections.SelectedItem = fallbackTab;
            }

            // After the redirect, exactly one of the Publish, Browse and Review rows is shown. The
            // Advanced row and both splitters stay collapsed.
            var section = GetActiveSection();
            var showPublish = section == MessageSeverity.Publish;
            var showBrowse = section == MessageSeverity.Consume;
            var showReview = section == MessageSeverity.Review;

            SetExpanderRow(expNamespacePublish, rowNamespacePublish, showPublish, new GridLength(1d, GridUnitType.Star), 145d);
            SetExpanderRow(expNamespaceBrowse, rowNamespaceBrowse, showBrowse, new GridLength(1d, GridUnitType.Star), 145d);
            SetExpanderRow(expNamespaceReview, rowNamespaceReview, showReview, new GridLength(1d, GridUnitType.Star), 145d);
            SetExpanderRow(expNamespaceAdvanced, rowNamespaceAdvanced, false, new GridLength(1d, GridUnitType.Star), 120d);
            SetSplitterState(rowNamespacePublishSplitter, splitNamespacePublishBrowse, false);
            SetSplitterState(rowNamespaceBrowseSplitter, splitNamespaceBrowseReview, false);
        }

        /// <summary>
        /// A visible, expanded row gets the given height and minimum, for example 1* with a minimum
        /// of 145. A visible but collapsed expander gets Auto with no minimum, and a hidden row
        /// gets height 0. A non-Expander element counts as expanded. A null element still lets the
        /// row be sized.
        /// </summary>
        private static void SetExpanderRow(FrameworkElement element, RowDefinition row, bool visible, GridLength expandedHeight, double expandedMinHeight)
        {
            var expander = element as Expander;
            var isExpanded = expander == null || expander.IsExpanded;
            if (element != null)
                element.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            if (row == null)
                return;

            row.Height = visible
                ? (isExpanded ? expandedHeight : GridLength.Auto)
                : new GridLength(0);
            row.MinHeight = visible
                ? (isExpanded ? expandedMinHeight : 0d)
                : 0d;
        }

        /// <summary>
        /// Finds btnBrowser in the sender's name scope and restyles it. FindResource throws if the
        /// style key cannot be resolved.
        /// </summary>
        private void OnBrowseButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element))
                return;

            if (element.FindName("btnBrowser") is Button browseButton)
                browseButton.Style = (Style)FindResource("DataExchangeTagPickerBrowseButtonStyle");
        }

        private void UpdateStatusRow()
        {
            UpdateSectionLayout();
            // A null expander counts as collapsed, giving an Auto-height row. When expanded, the
            // row takes 2* with a minimum of 145.
            SetStatusRowHeight(rowStatusConnection, expStatusConnection?.IsExpanded ?? false, new GridLength(2d, GridUnitType.Star), 145d);
        }

        private static void SetStatusRowHeight(RowDefinition row, bool isExpanded, GridLength expandedHeight, double expandedMinHeight)
        {
            if (row == null)
                return;

            row.Height = isExpanded ? expandedHeight : GridLength.Auto;
            row.MinHeight = isExpanded ? expandedMinHeight : 0d;
        }

        /// <summary>
        /// When enabled, the row is a 5-pixel band and the splitter is shown. When disabled, both
        /// collapse to nothing.
        /// </summary>
        private static void SetSplitterState(RowDefinition row, GridSplitter splitter, bool enabled)
        {
            if (row != null)
                row.Height = enabled ? new GridLength(5d) : new GridLength(0d);

            if (splitter == null)
                return;

            splitter.Visibility = enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            splitter.IsEnabled = enabled;
        }

        /// <summary>
        /// Formats with invariant culture. For example, 5 connections, 3 enabled and 2 of those
        /// read-enabled fill slots 0, 1 and 2 with 5, 3 and 2.
        /// </summary>
        private void UpdateHeaders()
        {
            if (txtConfigConnectionsHeader != null)
                txtConfigConnectionsHeader.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    StringTable.DataExchangeBroker_ConfigConnectionsHeaderFormat,
                    Connections.Count,
                    Connections.Count(static x => x.Enabled),
                    Connections.Count(static x => x.Enabled && x.ReadEnabled));

            if (txtConfigAclHeader != null)
                txtConfigAclHeader.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    StringTable.DataExchangeBroker_ConfigAclHeaderFormat,
                    writeAclRules.Count,
                    writeAclRules.Count(static x => x.Enabled));
        }

        private void UpdateButtonStates2()
        {
            // Must run first, because Save, Cancel and the hint depend on the flag. The check also
            // removes statuses of changed rows before they are refreshed.
            connectionsDirty = HasUnsavedConnectionChanges();
            RefreshConnectionStatuses();
            UpdateConnectionDetails(null);
            ScheduleGridRefresh();

            if (btnSaveConnections != null)
                btnSaveConnections.IsEnabled = connectionsDirty;
            if (btnCancelConnectionChanges != null)
                btnCancelConnectionChanges.IsEnabled = connectionsDirty;

            if (btnTestConnection != null)
            {
                btnTestConnection.IsEnabled = !isBusy;
            }

            if (btnTestAllConnections != null)
            {
                btnTestAllConnections.IsEnabled = !isBusy;
            }

            UpdateConnectionSecurityButton();

            if (txtConnectionDraftHint == null)
                return;

            // Looks up the hint by key, with the English text as fallback.
            txtConnectionDraftHint.Text = connectionsDirty
                ? GetLocalizedText("DataExchangeBroker_ConfigConnectionsDirtyHint", "You have unsaved connection changes. Namespace and Status still use the last saved connection list until you click Save.")
                : GetLocalizedText("DataExchangeBroker_ConfigConnectionsSavedOnlyHint", "Namespace and Status use only the last saved connection list.");
        }

        /// <summary>
        /// Compares by position. With 4 edited and 3 saved entries, the counts differ, so the
        /// result is true; indices 0 to 2 are compared and index 3 is marked dirty. Moving a
        /// connection marks every shifted row dirty.
        /// </summary>
        private bool HasUnsavedConnectionChanges()
        {
            var hasChanges = false;

            if (Connections.Count != Connections2.Count)
                hasChanges = true;

            var commonCount = Math.Min(Connections.Count, Connections2.Count);

            for (var j = 0; j < Connections.Count; j++)
            {
                var isUnchanged = j < commonCount && AreConnectionsEqual(Connections[j], Connections2[j]);
                Connections[j].IsDirty = !isUnchanged;
                if (!isUnchanged)
                    RemoveConnectionStatus(Connections[j]);
                hasChanges |= !isUnchanged;
            }

            return hasChanges;
        }

        /// <summary>
        /// Identifies the namespace tab sections; Publish is the fallback for any unmatched
        /// selection.
        /// </summary>
        private enum MessageSeverity
        {
            Publish,
            Consume,
            Review,
            Advanced
        }
    }
}
