/*
 * Pastes tab-separated text into the tags grid, one row at a time. PasteTabSeparatedValues walks
 * the values left to right and hands each to SetCellValue for the next column. SetCellValue may
 * first insert a row, then writes one field of the row's TagWrapper while its view's
 * IsPastingCells is true. It parses the numeric and boolean columns, using TryParseDimension for
 * column 2. TryGetSelectedCell reduces the grid's selection to a single top-left row and column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TagsEditor.Controls.TagsList;
using WPFHelpers;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for TagsObject.xaml
    /// </summary>
    public partial class TagsObject : UserControl
    {


        /// <summary>
        /// Text is split on tabs only, so a newline stays inside a value. Starting at cell 5 with
        /// "4\tTrue\tX" writes Size3=4 and Dynamic=true, and "X" is skipped.
        /// </summary>
        private void PasteTabSeparatedValues(int line, int cell, string text)
        {
            // Empty text still yields one empty value. "a\t\tb" yields an empty middle value,
            // which clears Name or Type and leaves numeric fields as they were.
            foreach (string s1 in text.Split('\t').ToList())
            {
                // Values beyond the last column (index 6) are dropped.
                if (cell >= 7)
                {
                    continue;
                }

                // A negative cell matches no case in SetCellValue, so nothing is written, but the
                // count still advances.
                SetCellValue(line, cell, s1);
                cell++;
            }
        }

        private void SetCellValue(int line, int column, string text)
        {
            
            // For a row one past the end, insertTagHandler is invoked first. The write goes ahead only
            // if Items.Count is then greater than line.
            if (Items.Count == line)
            {
                insertTagHandler?.Invoke();
            }
            if (Items.Count <= line || line < 0)
            {
                return;
            }

            // The row item must be a DataWrapper of TagWrapper, because the as-cast result is used
            // without a null check.
            WPFHelpers.DataVirtualization.DataWrapper<TagsList.TagWrapper> dw = Items[line] as WPFHelpers.DataVirtualization.DataWrapper<TagsList.TagWrapper>;
            
            // The flag is true only around the field write and is reset at the end of the method.
            dw.Data.View.IsPastingCells = true;
            switch (column)
            {
                case 0:
                    // Only the Name column also updates a cell that is already in edit mode. The
                    // other columns are written to the data object alone.
                    DataGridCell cell = DataGridHelper.GetCell(dgTags, line, column);
                    if (cell != null && cell.IsEditing)
                    {
                        ContentPresenter presenter = cell.Content as ContentPresenter;
                        if (presenter != null)
                        {
                            // The template and layout are forced so the editor's text box exists
                            // before the visual-tree search.
                            presenter.ApplyTemplate();
                            presenter.UpdateLayout();
                            WPFHelpers.Controls.PhiTextBox child = DataGridHelper.GetVisualChild<WPFHelpers.Controls.PhiTextBox>(presenter);
                            if (child != null)
                            {
                                // A selection inside the cell being edited is replaced, not the
                                // whole text. For example, "Motor1" with "tor" selected and "del"
                                // pasted gives "Model1".
                                if (child.TextBox != null && child.TextBox.SelectionLength > 0)
                                {
                                    string textToStart = child.TextBox.Text.Substring(0, child.TextBox.SelectionStart);
                                    int selectionEnd = child.TextBox.SelectionStart + child.TextBox.SelectionLength;
                                    string textToEnd = child.TextBox.Text.Substring(selectionEnd);
                                    text = textToStart + text + textToEnd;
                                }
                                // The editor's text is set to the pasted or merged value, and the
                                // caret is moved to its end.
                                child.Text = text;
                                if (child.TextBox != null)
                                {
                                    child.TextBox.CaretIndex = child.Text.Length;
                                }
                            }
                        }
                    }
                    // Name receives the merged text when a selection was replaced, otherwise the
                    // raw pasted value.
                    dw.Data.Name = text;
                    break;
                case 1:
                    dw.Data.Type = text;
                    break;
                case 2:
                    // Values that fail to parse leave the field unchanged and raise no error.
                    int val;
                    if (TryParseDimension(text, out val))
                    {
                        dw.Data.Dimension = val;
                    }
                    break;
                case 3:
                    int newWidth1;
                    // int.TryParse follows the current culture. "12" parses, while "1.5" or "abc"
                    // leave Size1 unchanged.
                    if (int.TryParse(text, out newWidth1))
                    {
                        dw.Data.Size1 = newWidth1;
                    }
                    break;
                case 4:
                    int newWidth2;
                    if (int.TryParse(text, out newWidth2))
                    {
                        dw.Data.Size2 = newWidth2;
                    }
                    break;
                case 5:
                    int newWidth3;
                    if (int.TryParse(text, out newWidth3))
                    {
                        dw.Data.Size3 = newWidth3;
                    }
                    break;
                case 6:
                    bool value;
                    // bool.TryParse accepts "true" or "False" in any case, but "1" or "yes" leave
                    // Dynamic unchanged.
                    if (bool.TryParse(text, out value))
                    {
                        dw.Data.Dynamic = value;
                    }
                    break;
            }

            dw.Data.View.IsPastingCells = false;
        }



        /// <summary>
        /// Minimum row and minimum column are taken independently, so they may come from different
        /// cells. Cells (2,5) and (4,1) give (2,1).
        /// </summary>
        private bool TryGetSelectedCell(out int line, out int cell)
        {
            line = 0;
            cell = 0;
            if (dgTags.SelectedCells.Count == 0)
            {
                return false;
            }

            int minRow = Int32.MaxValue;
            int minColumn = Int32.MaxValue;
            // Selected items that are not found in the grid get index -1 and do not lower the
            // minimum.
            foreach (DataGridCellInfo dataGridCellInfo in dgTags.SelectedCells)
            {
                if (dataGridCellInfo.Column == null)
                {
                    continue;
                }

                int row = dgTags.Items.IndexOf(dataGridCellInfo.Item);
                int columnIndex = dgTags.Columns.IndexOf(dataGridCellInfo.Column);
                if (row >= 0 && row < minRow)
                {
                    minRow = row;
                }
                if (columnIndex >= 0 && columnIndex < minColumn)
                {
                    minColumn = columnIndex;
                }
            }

            // The method returns false unless at least one selected cell supplied a valid row and
            // a valid column.
            if (minRow == Int32.MaxValue || minColumn == Int32.MaxValue)
            {
                return false;
            }
            line = minRow;
            cell = minColumn;
            return true;
        }


        /// <summary>
        /// Checks are tried in order: a number 0–3, then a localized name whose index is the
        /// dimension, then a leading digit 0–3 not followed by another digit ("2D" gives 2, "12"
        /// fails). Null is treated as empty.
        /// </summary>
        internal static bool TryParseDimension(string Text, out int number)
        {
            if (Text == null)
            {
                Text = string.Empty;
            }
            string text = Text.Trim();

            int temp;
            // "-1" and "4" fail this range check and go on to the later checks, where "4" also
            // fails.
            if (int.TryParse(text, out temp) && temp >= 0 && temp <= 3)
            {
                number = temp;
                return true;
            }

            // The array order fixes the mapping, so the name at index i gives dimension i.
            string[] tagsTypes = new string[]
            {
                ConfigSuite.Internationalization.StringTable.TagComboBoxDim0,
                ConfigSuite.Internationalization.StringTable.TagComboBoxDim1,
                ConfigSuite.Internationalization.StringTable.TagComboBoxDim2,
                ConfigSuite.Internationalization.StringTable.TagComboBoxDim3
            };
            for (int i = 0; i < tagsTypes.Length; i++)
            {
                // The comparison uses the current culture and ignores case.
                if (string.Equals(text, tagsTypes[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    number = i;
                    return true;
                }

            }

            // A digit followed by any non-digit matches. "3.5" gives 3 and "2D" gives 2, while
            // "12" fails because the second digit breaks the match.
            Match match = Regex.Match(text, @"^\s*([0-3])(\D|$)");
            if (match.Success)
            {
                number = int.Parse(match.Groups[1].Value);
                return true;
            }

            number = 0;
            return false;
        }
    


    }
}
