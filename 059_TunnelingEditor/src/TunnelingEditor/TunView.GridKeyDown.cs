/*
 * Handles key presses on the item grid as part of the partial TunView class. Typing keys on a cell
 * that already exists go straight to the grid, and F3 cancels an edit in progress. Delete removes
 * selected rows or edits the focused text box, and Ctrl+X, Ctrl+C and Ctrl+V cut, copy and paste
 * through the clipboard. A paste changes rows through helper methods inside one compound undo
 * step. Any exception thrown while handling a key is caught and dropped, so the key press simply
 * ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Memento;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;
using WPFHelpers;

namespace TunnelingEditor
{
    public partial class TunView : ScrollViewer, INotifyPropertyChanged
    {
        private void dgTunItem_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The ranges follow the Key enum order: D0 to Z covers the digits and letters,
                // NumPad0 to Divide covers the keypad digits and operators, and OemSemicolon to
                // OemBackslash covers punctuation.
                bool isTypingKey = (e.Key >= Key.D0 && e.Key <= Key.Z)
                    || (e.Key >= Key.NumPad0 && e.Key <= Key.Divide)
                    || (e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash);

                // A plain typing key on an item that belongs to the document returns early without
                // setting Handled, so the grid starts or continues editing that cell itself.
                if (((TunDocument)Document).InternalItems.IndexOf(SelectedItem as TunItem) > -1
                    && Keyboard.Modifiers != ModifierKeys.Control
                    && Keyboard.Modifiers != ModifierKeys.Shift
                    && e.Key != Key.Delete
                    && isTypingKey)
                {
                    if (MockHelper.Mock.GetCell(dgTunItem, ((TunDocument)Document).InternalItems.IndexOf(SelectedItem as TunItem), dgTunItem.CurrentColumn.DisplayIndex) != null)
                    {
                        return;
                    }
                }

                DataGrid dataGrid = (DataGrid)sender;
                // The row is looked up from the item being edited, not from the selection; the
                // Delete and Ctrl+X branches test this row's selection state.
                DataGridRow row = (DataGridRow)MockHelper.Mock.ContainerFromItem(dgTunItem, EditingItem);
                row.GetIndex();

                if (e.Key == Key.F3)
                {
                    DataGridCell dataGridCell = MockHelper.Mock.GetCell(dgTunItem, ((TunDocument)Document).InternalItems.IndexOf(SelectedItem as TunItem), dgTunItem.CurrentColumn.DisplayIndex);
                    // Only a cell that exists and is in edit mode is touched. Its edit flag is
                    // cleared first, and then the grid's pending edit is cancelled.
                    if (dataGridCell != null && dataGridCell.IsEditing)
                    {
                        dataGridCell.IsEditing = false;
                        dgTunItem.CancelEdit();
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    if (row.IsSelected)
                    {
                        // The selected items are copied into a separate list first, because
                        // removing rows changes dataGrid.SelectedItems while it would otherwise be
                        // enumerated.
                        List<TunItem> selectedItems = new List<TunItem>();
                        foreach (TunItem item in dataGrid.SelectedItems)
                        {
                            selectedItems.Add(item);
                        }
                        foreach (TunItem item in selectedItems)
                        {
                            RemoveSelectedItems(dataGrid);
                        }
                    }
                    else if (Keyboard.FocusedElement is TextBox)
                    {
                        int selectionStart = ((TextBox)Keyboard.FocusedElement).SelectionStart;
                        int selectionLength = ((TextBox)Keyboard.FocusedElement).SelectionLength;
                        ((TextBox)Keyboard.FocusedElement).Text = ((TextBox)Keyboard.FocusedElement).Text.Remove(selectionStart, selectionLength == 0 ? 1 : selectionLength);
                        ((TextBox)Keyboard.FocusedElement).SelectionStart = selectionStart;
                    }
                    // The key is marked handled in both branches, so the grid's own Delete
                    // behaviour never runs.
                    e.Handled = true;
                }
                else if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (row.IsSelected)
                    {
                        // When a single selected item has selectedColumn 1 or 3, the method
                        // returns without handling the key, and Ctrl+X falls through to the
                        // default handler.
                        if (dataGrid.SelectedItems.Count == 1
                            && ((dataGrid.SelectedItem as TunItem).selectedColumn == 1 || (dataGrid.SelectedItem as TunItem).selectedColumn == 3))
                        {
                            return;
                        }
                        CutSelectedRows(dataGrid);
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // Every change made by the paste branches below becomes one undo step. The
                    // finally block closes the step even if a paste throws.
                    undoHistory.BeginCompoundDo();
                    try
                    {
                    if (Clipboard.ContainsText())
                    {
                        // The target row comes from the first selected cell, and the target column
                        // comes from the current cell.
                        int rowIndex = dataGrid.Items.IndexOf(dataGrid.SelectedCells[0].Item);
                        int columnIndex = dataGrid.Columns.IndexOf(dataGrid.CurrentCell.Column);
                        string clipboardText = Clipboard.GetData(DataFormats.UnicodeText).ToString();
                        // One trailing CRLF is removed, so a single copied row such as "a\tb\r\n"
                        // becomes "a\tb" and takes the tab-only branch instead of the multi-line
                        // one.
                        if (clipboardText.EndsWith("\r\n"))
                        {
                            clipboardText = clipboardText.Remove(clipboardText.LastIndexOf("\r\n"), "\r\n".Length);
                        }

                        if (clipboardText.Contains("\r\n") && clipboardText.Contains('\t'))
                        {
                            // Splitting on both '\r' and '\n' leaves an empty entry between them.
                            // For example, "a\tb\r\nc\td" gives ["a\tb", "", "c\td"], and the
                            // RemoveAll call keeps two lines.
                            List<string> lines = clipboardText.Split(new char[] { '\r', '\n' }).ToList();
                            lines.RemoveAll(line => string.IsNullOrEmpty(line));
                            for (int i = 0; i < lines.Count; i++)
                            {
                                // The notice appears once for each line with more than three
                                // tab-separated fields, but the paste still goes ahead.
                                if (lines[i].Split('\t', StringSplitOptions.None).ToList().Count > 3)
                                {
                                    MockHelper.Mock.notification.Show(StringTable.TunView_ClipboardMoreThanThreeColumns, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            }
                            foreach (string line in lines)
                            {
                                activeItem = tunDocument.Items[rowIndex];
                                // The target row moves down only when PasteRow reports success, so
                                // the next line goes to the same row after a failed paste.
                                if (PasteRow(dataGrid, rowIndex, line))
                                {
                                    rowIndex++;
                                }
                            }
                        }
                        else if (clipboardText.Contains("\r\n"))
                        {
                            // Multi-line text without tabs pastes each value into the same column
                            // of consecutive rows, starting at the target row.
                            List<string> values = Clipboard.GetText().Split(new char[] { '\r', '\n' }).ToList();
                            values.RemoveAll(value => string.IsNullOrEmpty(value));
                            foreach (string value in values)
                            {
                                activeItem = tunDocument.Items[rowIndex];
                                PasteCellValue(dataGrid, rowIndex, columnIndex, value);
                                rowIndex++;
                            }
                        }
                        else if (clipboardText.Contains('\t'))
                        {
                            // A single line with tabs fills one row starting at the target row,
                            // after the same column-count notice.
                            if (clipboardText.Split('\t', StringSplitOptions.None).ToList().Count > 3)
                            {
                                MockHelper.Mock.notification.Show(StringTable.TunView_ClipboardMoreThanThreeColumns, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            activeItem = tunDocument.Items[rowIndex];
                            PasteRow(dataGrid, rowIndex, clipboardText);
                        }
                        else
                        {
                            // A single value with no line breaks or tabs goes into the target
                            // cell.
                            activeItem = tunDocument.Items[rowIndex];
                            PasteClipboardText(dataGrid, rowIndex, columnIndex);
                        }
                    }
                    }
                    finally
                    {
                        undoHistory.EndCompoundDo();
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // Copying works whether or not a row is selected, and the key is always marked
                    // handled.
                    CopySelectedRows(dataGrid);
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
