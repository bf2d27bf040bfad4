/*
 * Keyboard handling for the alarms grid. The key-down handler sends Ctrl+V to paste and Ctrl+C to
 * copy, passes typed keys on certain value columns into the current cell's text box, and uses
 * Space to toggle alarms on every selected cell. Tab sets editSuppressed on key-down and the
 * key-up handler clears it, so the flag is true only while Tab is held.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The checks run in a fixed order, and each matched branch returns, so later checks do not
        /// see a key that an earlier branch has taken.
        /// </summary>
        private void HandleGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                PasteFromClipboard();
                e.Handled = true;

                return;
            }

            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // If exactly one cell is selected and it is in edit mode, the handler returns
                // without setting Handled, so the key reaches the editing control.
                if (gridTags.SelectedCells.Count == 1
                    && gridTags.CurrentColumn != null
                    && WPFHelpers.DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex)?.IsEditing == true)
                {
                    return;
                }

                CopySelectedCells();
                e.Handled = true;

                return;
            }

            if (gridTags.SelectedCells != null && gridTags.SelectedCells.Count == 1)
            {
                // Matching uses Contains on SortMemberPath, so any binding path that includes one
                // of these words as a substring qualifies.
                if (gridTags.CurrentColumn.SortMemberPath.Contains("Limit")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("Message")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("Priority")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("DeviationVariance")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("DeviationTimeToLevelUp")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("FreezeDeadband")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("FreezeTime")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("WatchDogTime")
                    || gridTags.CurrentColumn.SortMemberPath.Contains("DaysToKeep"))
                {
                    // Ctrl or Alt chords and Delete are excluded. Letters and digits, numpad keys
                    // up to Divide, the OEM punctuation range, Enter and F3 are accepted.
                    if (Keyboard.Modifiers != ModifierKeys.Control
                        && Keyboard.Modifiers != ModifierKeys.Alt
                        && e.Key != Key.Delete
                        && ((e.Key >= Key.D0 && e.Key <= Key.Z)
                            || (e.Key >= Key.NumPad0 && e.Key <= Key.Divide)
                            || (e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash)
                            || e.Key == Key.Enter
                            || e.Key == Key.F3))
                    {
                        if (gridTags.CurrentColumn == null)
                        {
                            return;
                        }

                        DataGridCell cell = WPFHelpers.DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
                        if (cell == null)
                        {
                            return;
                        }

                        // Enter or F3 on a cell already in edit mode takes it out of edit mode. F3
                        // also calls CancelEdit on the grid.
                        if ((e.Key == Key.Enter || e.Key == Key.F3) && cell.IsEditing)
                        {
                            cell.IsEditing = false;
                            if (e.Key == Key.F3)
                            {
                                gridTags.CancelEdit();
                            }

                            return;
                        }

                        // Any other accepted key goes to FocusCellTextBox. Handled stays false
                        // here, so the grid still receives the keystroke.
                        FocusCellTextBox(cell);

                        return;
                    }
                }
            }

            if (e.Key == Key.Space)
            {
                foreach (DataGridCellInfo selectedCell in gridTags.SelectedCells)
                {
                    // Cells in a column without a header, and rows that are not TagAlarmItem, are
                    // skipped. Otherwise the header text is passed to ToggleAlarmEnabled with the
                    // row item.
                    if (selectedCell.Column.Header != null)
                    {
                        TagAlarmItem selectedItem = selectedCell.Item as TagAlarmItem;
                        if (selectedItem != null)
                        {
                            ToggleAlarmEnabled(selectedItem, selectedCell.Column.Header.ToString());
                        }
                    }
                }

                return;
            }

            if (e.Key == Key.Tab)
            {
                // Handled is not set here, so Tab keeps its normal grid navigation.
                editSuppressed = true;
            }
        }

        private void HandleGridKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                editSuppressed = false;
            }
        }
    }
}
