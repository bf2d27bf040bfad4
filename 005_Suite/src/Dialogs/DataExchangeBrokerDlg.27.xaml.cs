/*
 * Handles the broker dialog's search boxes, apply checkboxes and grid shortcuts, and resolves the
 * publish settings for a tag. Each search handler stores the box text and reapplies its filter.
 * The mark and clear actions and the Spacebar toggle change IsSelectedForApply on publish rows and
 * then refresh the selection summary. Publish settings come from the row's plan item first, then
 * from the existing tag, then from fixed defaults.
 */
using Editors;
using Graphics;
using Kernel;
using Kernel.DataExchange;
using Kernel.Tag;
using Ookii.Dialogs.Wpf;
using ServiceCommonTypes;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using Visibility = System.Windows.Visibility;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.MessageBox;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg: Window, IDisposable
    {
        #region Search filtering

        // ── event handlers ────────────────────────────────────────────────

        private void OnPublishSearchChanged(object sender, TextChangedEventArgs e)
        {
            // A null text box or null text is stored as an empty string, so the filter always gets
            // a string.
            publishSearchText = txtPublishTagsSearch?.Text ?? "";
            FilterPublishTags();
        }

        private void OnExistingSearchChanged(object sender, TextChangedEventArgs e)
        {
            existingSearchText = txtExistingConsumeSearch?.Text ?? "";
            FilterExistingConsumeTags();
        }
        #endregion


        private void MarkAllForApply(object sender, RoutedEventArgs e)
        {
            // Only rows left visible by the current filter are marked, so hidden rows keep their
            // state.
            foreach (var entry in GetVisiblePublishRows())
                entry.IsSelectedForApply = true;
            UpdateSelectionSummary();
        }

        private void ClearApplySelection(object sender, RoutedEventArgs e)
        {
            foreach (var entry in GetVisiblePublishRows())
                entry.IsSelectedForApply = false;
            UpdateSelectionSummary();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateConsumeButtons();
        }

        private void OnExistingGridKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A
            if (e.Key != Key.A || !Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) return;

            // Marking the key as handled stops the grid's own Ctrl+A handling from also running.
            dgExistingConsumeTags?.SelectAll();
            e.Handled = true;
        }

        private void OnPublishGridKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A
            if (e.Key == Key.A && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                dgPublishLocalTags?.SelectAll();
                e.Handled = true;
                return;
            }

            // Spacebar: toggle checkboxes for all highlighted rows.
            // Logic: if ANY selected row is currently unchecked → check all;
            //        if ALL selected rows are checked → uncheck all.
            if (e.Key != Key.Space) return;

            var selectedRows2 = dgPublishLocalTags?.SelectedItems?.OfType<BrokerRow>().ToList()
                                ?? new List<BrokerRow>();
            if (selectedRows2.Count == 0) return;

            // For example, with two highlighted rows of which one is unchecked, both become
            // checked; if both are checked, both become unchecked.
            bool anyUnchecked = selectedRows2.Any(r => !r.IsSelectedForApply);

            foreach (var row in selectedRows2)
                row.IsSelectedForApply = anyUnchecked;

            UpdateSelectionSummary();
            e.Handled = true;
        }

        /// <summary>
        /// Keeps one row per tag name, ignoring case; the first selected row wins and rows with no
        /// name are dropped. A missing grid or selection gives an empty list.
        /// </summary>
        private List<BrokerRow> GetDistinctSelectedPublishTags()
            => dgPublishLocalTags?.SelectedItems
                   ?.OfType<BrokerRow>()
                   .Where(r => !string.IsNullOrEmpty(r.TagName))
                   .GroupBy(r => r.TagName, StringComparer.OrdinalIgnoreCase)
                   .Select(g => g.First())
                   .ToList() ?? [];

        private static void ResolvePublishSettings(
            BrokerRow? row,
            ITag? existingTag,
            out bool publishOnChange,
            out int  intervalMs,
            out PublishAccess     access)
        {
            // A tag interval of zero or less counts as unset here.
            int tagInterval = existingTag?.PublishIntervalMs ?? 0;
            int? rowInterval = row?.GetPlanItem()?.PublishIntervalMs;
            // The plan item's interval wins even when it is zero; otherwise a positive tag
            // interval is used, else 1000 ms.
            intervalMs = rowInterval
                       ?? (tagInterval > 0 ? tagInterval
                       : 1000);
            // For example, a plan interval of 0 or 50 becomes 100.
            if (intervalMs < 100)
                intervalMs = 100;

            // Defaults to publishing on change when neither the plan item nor the tag sets it.
            publishOnChange = row?.GetPlanItem()?.PublishOnChange
                              ?? existingTag?.PublishOnChange
                              ?? true;

            // Uses the plan item's access mode only if it parses; otherwise the tag's access, else
            // Read.
            access = TryParseAccess(row?.GetPlanItem()?.AccessMode, out var parsedAccess)
                     ? parsedAccess : (existingTag?.PublishAccess ?? PublishAccess.Read);
        }
    }
}
