/*
 * Handles keys on the tags data grid: Ctrl+V pastes clipboard text, typing keys start editing the
 * current cell, and Enter or F3 end editing. Paste takes a starting row and column from the
 * selected cells. Multi-line text goes to pasteNewTagDelegate, tab-separated text fills
 * consecutive columns, and plain text fills one cell. Each paste calls undoRedoPasteDelegate with
 * true before the edits and false after. The isInitialized flag is set when Tab reaches the key
 * handler and cleared by ResetPasteKeyState.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Editors;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {
        public void DgTags_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While any menu item has its submenu open, every key passes through unhandled,
            // including Ctrl+V.
            if (!CanPasteTags) return;

            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                Paste();

                e.Handled = true;
                return;
            }

            if (dgTags.CurrentItem == null)
                return;

            // Edit keys are digits, letters, numpad keys, OEM punctuation, Enter and F3, when the
            // modifier state is not exactly Ctrl or exactly Alt; Delete never counts.
            bool isEditKey = Keyboard.Modifiers != ModifierKeys.Control
                             && Keyboard.Modifiers != ModifierKeys.Alt
                             && e.Key != Key.Delete
                             && ((e.Key >= Key.D0 && e.Key <= Key.Z)
                                 || (e.Key >= Key.NumPad0 && e.Key <= Key.Divide)
                                 || (e.Key >= Key.Oem1 && e.Key <= Key.OemBackslash)
                                 || e.Key == Key.Enter
                                 || e.Key == Key.F3);

            if (!isEditKey)
            {
                if (e.Key == Key.Tab)
                {
                    isInitialized = true;
                }
                return;
            }

            if (dgTags.CurrentColumn == null) return;

            var cell = WPFHelpers.DataGridHelper.GetCell(dgTags, dgTags.Items.IndexOf(dgTags.CurrentItem), dgTags.CurrentColumn.DisplayIndex);
            if (cell == null) return;

            // In a cell already editing, Enter or F3 leaves edit mode, and F3 also cancels the
            // grid edit; a cell hosting a ComboBox keeps the key for itself.
            if ((e.Key == Key.Enter || e.Key == Key.F3) && cell.IsEditing)
            {
                var presenter = cell.Content as System.Windows.Controls.ContentPresenter;
                if (presenter != null)
                {
                    var comboBox = WPFHelpers.DataGridHelper.GetVisualChild<System.Windows.Controls.ComboBox>(presenter);
                    if (comboBox != null) return;
                }

                cell.IsEditing = false;

                if (e.Key == Key.F3)
                {
                    dgTags.CancelEdit();
                }
                return;
            }

            // Any other edit key puts the current cell into edit mode so the typed character lands
            // in it.
            BeginCellEdit(cell);
        }

        private void ResetPasteKeyState(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Tab) return;
            isInitialized = false;
        }

        public bool CanPasteTags
        {
            get
            {
                // True when no menu items exist or none has an open submenu.
                return menuItems == null ||
                       menuItems.FirstOrDefault(t => t.IsSubmenuOpen) == null;
            }
        }

        public void Paste()
        {
            if (!System.Windows.Clipboard.ContainsText()) return;

            if (undoRedoPasteDelegate != null) undoRedoPasteDelegate(true);

            string colData = System.Windows.Clipboard.GetData(DataFormats.UnicodeText).ToString();

            // Only one trailing CRLF is removed, so "a\tb\r\n" becomes "a\tb" and takes the tab
            // branch instead of the multi-line branch.
            if (colData.EndsWith("\r\n"))
            {
                colData = colData.Remove(colData.LastIndexOf("\r\n"), "\r\n".Length);
            }

            var cnt = 0;

            var columnOffset = 0;

            // With no selected cells, pasting starts at row 0, column 0.
            if (dgTags.SelectedCells.Count > 0)
            {
                //가장 먼저 클릭한 Cell의 index 가져옴
                cnt = dgTags.Items.IndexOf(dgTags.SelectedCells.OrderBy(o => o.Column.DisplayIndex).First().Item);
                columnOffset = dgTags.Columns.IndexOf(dgTags.SelectedCells.First().Column);
            }

            if (colData.Contains("\r\n"))
            {
                // Splitting on both characters leaves an empty entry between each \r and \n, so
                // "a\r\nb" gives ["a","","b"]; RemoveAll also drops blank lines.
                var copyDatas = colData.Split(new char[] { '\r', '\n' }).ToList();

                copyDatas.RemoveAll(l => string.IsNullOrEmpty(l));
                if (pasteNewTagDelegate != null)
                {
                    pasteNewTagDelegate(copyDatas, cnt, columnOffset);
                }
            }

            else if (colData.Contains('\t'))
            {
                _PareseDataFromPreviousVersion(cnt, columnOffset, colData);
            }

            else
            {
                SetCellValue(cnt, columnOffset, colData);
            }

            if (undoRedoPasteDelegate != null) undoRedoPasteDelegate(false);
        }

        private void _PareseDataFromPreviousVersion(int rowIdx, int columnIdx, string singleRowData)
        {
            var splitData = singleRowData.Split('\t').ToList();

            foreach (var data in splitData)
            {
                // Writing stops at column index 7, so starting at column 5 with four fields fills
                // only columns 5 and 6.
                if (columnIdx >= 7) break;

                SetCellValue(rowIdx, columnIdx, data);
                
                ++columnIdx;
            }
        }
    }
}
