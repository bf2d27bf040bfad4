using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using WPFHelpers;
using Kernel.Helpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using static WPFHelpers.Controls.DataGridFix;
using System.IO;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged
    {
        #region Events

        private void HandleGridKeyDown(object sender, KeyEventArgs e)
        {
            // If the key comes from inside a PhiTextBox whose autocomplete drop-down is open, the
            // grid leaves it alone so the drop-down can use it for navigation and selection.
            PhiTextBox? originalsource = WPFHelper.GetVisualParent<PhiTextBox>(e.OriginalSource as Visual);
            if (originalsource != null)
            {
                AutoCompleteBox? autobox = originalsource?.ACBox;
                bool necesita = (autobox?.IsDropDownOpen).GetValueOrDefault();

                if (necesita)
                {
                    return;
                }
            }

            // Only plain Ctrl+V matches here, because Ctrl+Shift+V and other combinations fail the
            // equality test.
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                TryPasteFromClipboard();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // When a single cell is being edited, Ctrl+C is left to the editor so it copies
                // the selected text instead of the grid cells.
                if (gridTags.SelectedCells.Count == 1 && gridTags.CurrentColumn != null)
                {
                    DataGridCell? current = DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
                    if (current?.IsEditing == true)
                    {
                        return;
                    }
                }
                CopySelection();
                e.Handled = true;
                return;
            }

            // With exactly one cell selected, a typed key in one of these columns opens its
            // editor. Columns are matched by a substring of SortMemberPath, so any path containing
            // one of these words counts.
            if (gridTags.SelectedCells is { Count: 1 })
            {
                string path = gridTags.CurrentColumn.SortMemberPath;
                bool editableColumn = path.Contains("Limit") || path.Contains("Message") || path.Contains("Priority")
                    || path.Contains("DeviationVariance") || path.Contains("DeviationTimeToLevelUp") || path.Contains("FreezeDeadband")
                    || path.Contains("FreezeTime") || path.Contains("WatchDogTime") || path.Contains("DaysToKeep");

                // These ranges depend on the order of the Key enum. D0 to Z covers digits and
                // letters, NumPad0 to Divide covers the numeric pad, and OemSemicolon to
                // OemBackslash covers punctuation.
                bool editKey = ((e.Key >= Key.D0) && (e.Key <= Key.Z)) || ((e.Key >= Key.NumPad0) && (e.Key <= Key.Divide))
                    || ((e.Key >= Key.OemSemicolon) && (e.Key <= Key.OemBackslash))
                    || (e.Key == Key.Enter) || (e.Key == Key.F3);

                if (editableColumn
                    && Keyboard.Modifiers != ModifierKeys.Control
                    && Keyboard.Modifiers != ModifierKeys.Shift
                    && e.Key != Key.Delete
                    && editKey)
                {
                    DataGridCell? cell = DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
                    if (cell == null)
                    {
                        return;
                    }

                    // Enter or F3 on a cell that is already editing ends the edit, and F3 also
                    // cancels the grid's edit.
                    if ((e.Key == Key.Enter || e.Key == Key.F3) && cell.IsEditing)
                    {
                        cell.IsEditing = false;
                        if (e.Key == Key.F3)
                        {
                            gridTags.CancelEdit();
                        }
                        return;
                    }

                    if (!cell.IsEditing)
                    {
                        FocusCellEditor(cell);
                    }
                    return;
                }
            }

            // Space toggles the option named by the column header in every selected cell. If the
            // current cell is editing, the space is typed into it instead.
            if (e.Key == Key.Space)
            {
                if (gridTags.CurrentItem != null && gridTags.CurrentColumn.DisplayIndex != -1)
                {
                    DataGridCell? cell = DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
                    if (cell?.IsEditing == true)
                    {
                        return;
                    }
                }

                foreach (DataGridCellInfo t in gridTags.SelectedCells)
                {
                    if (t.Column.Header != null)
                    {
                        TagAlarmItem? consumerData = t.Item as TagAlarmItem;
                        if (consumerData != null)
                        {
                            ToggleAlarmOption(consumerData, t.Column.Header.ToString());
                        }
                    }
                }
                return;
            }

            // isLoaded stays true only while Tab is held down, because the KeyUp handler clears
            // it.
            if (e.Key == Key.Tab)
            {
                isLoaded = true;
            }
        }

        private void ResetPasteFlagOnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                isLoaded = false;
            }
        }

        #region events right click copy paste
        private void TryPasteFromClipboard()
        {
            PasteClipboardIntoGrid(gridTags);
        }

        private void PasteClipboardIntoGrid(DataGrid grid)
        {
            try
            {
                if (Clipboard.ContainsText())
                {
                    IList<DataGridCellInfo> list = grid.SelectedCells;
                    if (list != null && list.Count > 0)
                    {
                        AlarmKey selection = GetSelectionBounds(grid, list, out int maxSelectedIndex);

                        // The paste goes ahead only when the count from GetSelectionBounds equals
                        // the number of selected cells. Otherwise nothing happens and no message
                        // is shown.
                        if (maxSelectedIndex == list.Count)
                        {
                            if (selection.HasCellCount(maxSelectedIndex))
                            {
                                // The undo/redo handler is called with true before the paste and
                                // false after it, so it can group the changes.
                                UndoRedoPasteHandler paste = undoRedoHandler;
                                paste?.Invoke(true);

                                string clipboardContent = Clipboard.GetData(DataFormats.UnicodeText).ToString();

                                char[] seps;
                                // Tab is always a separator, and only the first character of the
                                // export separator is added to it.
                                if (!string.IsNullOrEmpty(ProjectSettingsHandler.ExportSeparator))
                                {
                                    seps = ['\t', ProjectSettingsHandler.ExportSeparator[0]];
                                }
                                else
                                {
                                    seps = ['\t'];
                                }

                                // Rows are split on CRLF only.
                                const string rows = "\r\n";

                                (Dictionary<int, List<string>> selectedColumns, AlarmKey target) = ParseClipboardText(clipboardContent, seps, rows);

                                PasteGridData(selection, selectedColumns, target);
                                CommitAllEdits(grid);

                                paste = undoRedoHandler;
                                paste?.Invoke(false);
                            }
                            else
                            {
                                CustomMessageBox.Show(StringTable.AlarmGrid_PasteClipboardContent_InvalidMultipleSelection, StringTable.AlarmGrid_PasteClipboardContent_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                                Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.AlarmGrid_PasteClipboardContent_InvalidMultipleSelection, DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), null, DocumentFolder));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged rather than shown, and the remaining cells stay as they
                // were before the error.
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(string.Format(StringTable.AlarmGrid_PasteClipboardContent_Exception, ex.Message), DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), null, DocumentFolder));
            }
        }
        #endregion events right click copy paste
        #endregion Events
    }
}
