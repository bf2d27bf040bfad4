/*
 * Handles key presses on the tag grid: typing starts a cell edit, edits in progress raise a change
 * event, and Delete, Ctrl+C, Ctrl+X, Ctrl+V and Ctrl+A act on the selection. Paste text is sorted
 * into four shapes by whether it holds tabs, CRLF line breaks, or both, then handed line by line
 * to AddNewItem or PasteRow. After each line, the pastedEmptyRow and skipPastedRow flags decide
 * whether the target row moves down. Any exception thrown during handling is caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using WPFHelpers.Dialogs;
using System.Linq;
using ConfigSuite.Internationalization;
using WPFHelpers;
using System.Windows.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid
    {
        #region private

        private void dataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                TagsGrid dataGrid = (TagsGrid)sender;

                // The as-cast yields null for a non-TagsListItem, so IndexOf returns -1 and edit
                // handling is skipped.
                if (oTagsList.IndexOf(CurrentItem as TagsListItem) > -1) // Cell being edited is in the tag grid
                {
                    if (isEditingCell)
                    {
                        // Only unmodified or Shift keys count as edits; the return keeps shortcuts
                        // from running mid-edit.
                        if (Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            RaiseEvent(new TGChangedRoutedEventArgs(OnChangeEvent));
                        }
                        return;
                    }

                    // Accepts letters, digits, numpad keys up to Divide, and OEM punctuation,
                    // unless the modifier is exactly Ctrl or Alt.
                    if (((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) || (e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash))
                        && Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Alt)      // Actual data entry
                    {
                        // The key's name is passed to BeginEditCell as the starting text of the
                        // cell located at the current item's row and column.
                        DataGridCell cell = WPFHelpers.DataGridHelper.GetCell(this, oTagsList.IndexOf(CurrentItem as TagsListItem), CurrentColumn.DisplayIndex);

                        if (cell != null)
                        {
                            BeginEditCell(cell, e.Key.ToString());
                        }
                        return;
                    }
                }

                /* Clipboard Shortcuts */

                if (e.Key == Key.Delete)
                {
                    DeleteSelectedCells(dataGrid);
                }
                else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control && Clipboard.ContainsText())
                {
                    // The paste target is the row of the first selected cell and the column of the
                    // current cell.
                    int rowIndex = Items.IndexOf(dataGrid.SelectedCells[0].Item);
                    int colIndex = dataGrid.Columns.IndexOf(dataGrid.CurrentCell.Column);

                    string clipboardContent = Clipboard.GetData(DataFormats.UnicodeText).ToString();

                    // Removes one trailing CRLF, so a single copied cell such as "abc\r\n" becomes
                    // "abc" and takes the single-cell branch.
                    if (clipboardContent.EndsWith("\r\n"))
                        clipboardContent = clipboardContent.Remove(clipboardContent.LastIndexOf("\r\n"), "\r\n".Length);

                    if (!clipboardContent.Contains('\t') && !clipboardContent.Contains("\r\n"))
                    {
                        AddNewItem(dataGrid, rowIndex, colIndex, clipboardContent);
                    }
                    else if (!clipboardContent.Contains("\r\n"))            // Wide paste
                    {
                        // For "a\tb\tc" there are three fields, so a notice is shown; the row is
                        // still pasted afterwards.
                        if (clipboardContent.Split('\t').ToList().Count > 2)
                        {
                            // The cell-edit-ending handler is detached while the modal box is open
                            // and reattached once it closes.
                            CellEditEnding -= TagsGrid_CellEditEnding;

                            CustomMessageBox.Show(StringTable.TagsGrid_ClipboardMoreThanTwoColumns, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);

                            CellEditEnding += TagsGrid_CellEditEnding;
                        }

                        PasteRow(dataGrid, rowIndex, clipboardContent);
                    }
                    else if (!clipboardContent.Contains('\t'))              // Tall paste
                    {
                        // Splitting on '\r' and '\n' separately leaves empty entries between each
                        // pair; these are removed next.
                        List<string> cbLines = Clipboard.GetText().Split(new[] { '\r', '\n' }).ToList();

                        cbLines.RemoveAll(n => string.IsNullOrEmpty(n));

                        foreach (string r in cbLines)
                        {
                            AddNewItem(dataGrid, rowIndex, colIndex, r);

                            // After an empty row is pasted, the flag is cleared and the next line
                            // goes to the same row.
                            if (pastedEmptyRow)
                            {
                                pastedEmptyRow = false;
                                continue;
                            }
                            rowIndex++;
                        }
                    }
                    else                                                    // Tall-wide paste
                    {
                        List<string> cbLines = clipboardContent.Split(new[] { '\r', '\n' }).ToList();

                        cbLines.RemoveAll(n => string.IsNullOrEmpty(n));

                        // Only the first line's field count triggers the notice.
                        if (cbLines[0].Split('\t').ToList().Count > 2)
                        {
                            CellEditEnding -= TagsGrid_CellEditEnding;

                            CustomMessageBox.Show(StringTable.TagsGrid_ClipboardMoreThanTwoColumns, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);

                            CellEditEnding += TagsGrid_CellEditEnding;
                        }

                        foreach (string r in cbLines)
                        {
                            PasteRow(dataGrid, rowIndex, r);

                            // When either flag is set, the row index stays put; only
                            // pastedEmptyRow is cleared here.
                            if (pastedEmptyRow || skipPastedRow)
                            {
                                pastedEmptyRow = false;
                                continue;
                            }
                            rowIndex++;
                        }
                    }
                }
                else if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    CopySelectedCellsToClipboard(dataGrid);
                    e.Handled = true;
                }
                else if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    CutCells(dataGrid);
                    e.Handled = true;
                }
                else if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // Ctrl+A acts only when cachedItems already holds entries.
                    if (cachedItems.Count > 0)
                    {
                        CachItemsToList();
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Copies the selection to the clipboard before deleting it, so the clipboard receives the
        /// cell values before they are removed.
        /// </summary>
        private void CutCells(DataGrid dataGrid)
        {
            CopySelectedCellsToClipboard(dataGrid);
            DeleteSelectedCells(dataGrid);
        }
        #endregion
#pragma warning restore 1591
    }
}
