/*
 * Keeps per-column wildcard filters for the tag grid and applies them, and sorts the grid by a
 * clicked column. UpdateCellValue commits any cell being edited, stores or removes the pattern
 * typed for a column header in cellValues, then refreshes View and the sort indicators. FilterTag
 * reads cellValues and keeps a row only if every stored pattern matches the matching property of
 * the wrapped tag, using WildcardMatch. OnAddButtonClick commits pending edits, then replaces the
 * view's sort with one ascending sort on the clicked header's property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl
    {
        private void UpdateCellValue(string key, string value)
        {
            // The open cell edit is ended and committed first, so the refresh below does not run
            // while the grid is in an edit transaction, which WPF views reject.
            if (this.dgTags != null && this.dgTags.CurrentItem != null && this.dgTags.CurrentColumn != null)
            {
                DataGridCell dataGridCell = DataGridHelper.GetCell(dgTags, dgTags.Items.IndexOf(this.dgTags.CurrentItem), this.dgTags.CurrentColumn.DisplayIndex);
                if (dataGridCell != null && dataGridCell.IsEditing)
                {
                    dataGridCell.IsEditing = false;
                    this.dgTags.CommitEdit();
                }
            }
            if (this.cellValues == null)
            {
                this.cellValues = new Dictionary<string, string>();
            }
            // Null or empty values never stay in the dictionary: an existing key is removed, a new
            // one is not added. For example, typing "ab" under Name adds Name="ab", and clearing
            // it later removes Name, so FilterTag stops testing that column.
            if (this.cellValues.ContainsKey(key))
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.cellValues.Remove(key);
                }
                else
                {
                    this.cellValues[key] = value;
                }
            }
            else if (!string.IsNullOrEmpty(value))
            {
                this.cellValues.Add(key, value);
            }
            this.View.Refresh();
            this.dgTags.Focus();
            this.UpdateSortIndicators();
        }

        /// <summary>
        /// Returns true when there are no filters or the element is not a
        /// DataWrapper&lt;TagWrapper&gt;. Otherwise the filters are ANDed: once one fails, the loop
        /// skips the rest. Keys that match no known column header leave the result unchanged.
        /// </summary>
        private bool FilterTag(object element)
        {
            bool flag = true;
            if (this.cellValues != null)
            {
                DataWrapper<TagWrapper> dataWrapper = element as DataWrapper<TagWrapper>;
                if (dataWrapper != null)
                {
                    using (Dictionary<string, string>.Enumerator enumerator = this.cellValues.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<string, string> current = enumerator.Current;
                            // Pattern and row text are both upper-cased, so matching ignores case.
                            string text2 = current.Value.ToUpper();
                            if (!flag)
                            {
                                continue;
                            }
                            if (current.Key == StringTable.TagsObject_Name)
                            {
                                flag = this.WildcardMatch(text2, dataWrapper.Data.Name.ToUpper());
                            }
                            else if (current.Key == StringTable.TagsObject_Type)
                            {
                                flag = this.WildcardMatch(text2, dataWrapper.Data.Type.ToUpper());
                            }
                            else if (current.Key == StringTable.TagsObject_Array)
                            {
                                string text = "";
                                // Dimensions 0 to 3 are compared against their upper-cased
                                // localized combo-box labels, so the filter matches what the user
                                // sees. Any other dimension is compared as its number, for example
                                // 5 becomes "5".
                                switch (dataWrapper.Data.Dimension)
                                {
                                    case 0:
                                        text = StringTable.TagComboBoxDim0.ToUpper();
                                        break;
                                    case 1:
                                        text = StringTable.TagComboBoxDim1.ToUpper();
                                        break;
                                    case 2:
                                        text = StringTable.TagComboBoxDim2.ToUpper();
                                        break;
                                    case 3:
                                        text = StringTable.TagComboBoxDim3.ToUpper();
                                        break;
                                    default:
                                        int dimension = dataWrapper.Data.Dimension;
                                        text = dimension.ToString();
                                        break;
                                }
                                flag = this.WildcardMatch(text2, text);
                            }
                            else if (current.Key == StringTable.TagsObject_ColumnX)
                            {
                                // Sizes are matched as decimal text. A pattern "1" without
                                // wildcards becomes a contains match, so it keeps sizes 1, 10 and
                                // 21.
                                int size = dataWrapper.Data.Size1;
                                flag = this.WildcardMatch(text2, size.ToString());
                            }
                            else if (current.Key == StringTable.TagsObject_RowY)
                            {
                                int size = dataWrapper.Data.Size2;
                                flag = this.WildcardMatch(text2, size.ToString());
                            }
                            else if (current.Key == StringTable.TagsObject_PlainZ)
                            {
                                int size = dataWrapper.Data.Size3;
                                flag = this.WildcardMatch(text2, size.ToString());
                            }
                            else if (current.Key == StringTable.TagsObject_Dynamic)
                            {
                                // Dynamic is compared through its upper-cased string form.
                                flag = this.WildcardMatch(text2, dataWrapper.Data.Dynamic.ToString().ToUpper());
                            }
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Converts a glob pattern to an anchored regex: '*' matches any run of characters, '?'
        /// matches exactly one, and every other character is escaped, so '.' or '(' match
        /// literally. Returns false if either argument is null.
        /// </summary>
        private bool WildcardMatch(string pat, string str)
        {
            if (pat == null || str == null)
            {
                return false;
            }
            // A pattern with no wildcards is treated as a substring search. For example, "AB"
            // becomes "*AB*", then "^.*AB.*$". A pattern that has wildcards stays anchored at both
            // ends: "A?C" becomes "^A.C$", which matches "ABC" but not "XABC".
            if (!pat.Contains("*") && !pat.Contains("?"))
            {
                pat = "*" + pat + "*";
            }
            string text = "^";
            for (int i = 0; i < pat.Length; i++)
            {
                char c = pat[i];
                if (c == '*')
                {
                    text += ".*";
                }
                else if (c == '?')
                {
                    text += ".";
                }
                else
                {
                    text += Regex.Escape(c.ToString());
                }
            }
            return new Regex(text + "$").IsMatch(str);
        }

        /// <summary>
        /// Empties the filter box that FindFilterBox pairs with the clicked button. Nothing happens
        /// if the sender is not a Button or no box is found.
        /// </summary>
        private void ClearValueButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }
            PhiTextBox phiTextBox = this.FindFilterBox(button);
            if (phiTextBox != null)
            {
                phiTextBox.Valor = "";
            }
        }

        /// <summary>
        /// Sorts the grid ascending by the column whose header text GetElementText reads from the
        /// sender, and returns early when that text is empty.
        /// </summary>
        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fElement = sender as FrameworkElement;
            if (fElement == null)
            {
                return;
            }
            string header = this.GetElementText(fElement);
            if (string.IsNullOrEmpty(header))
            {
                return;
            }
            // Any pending add or edit is cancelled or committed first, because a WPF collection
            // view throws if SortDescriptions change during an AddNew or EditItem transaction.
            this.dgTags.CancelEdit();
            this.dgTags.UnselectAll();
            this.dgTags.UnselectAllCells();
            if (this.tagsView.IsAddingNew)
            {
                this.tagsView.CommitNew();
            }
            if (this.tagsView.IsEditingItem)
            {
                this.tagsView.CommitEdit();
            }
            // Clearing before adding leaves exactly one sort key. The path is prefixed with
            // "Data." because rows are wrappers whose tag is held in Data.
            this.tagsView.SortDescriptions.Clear();
            this.tagsView.SortDescriptions.Add(new SortDescription("Data." + this.GetColumnPropertyName(header), ListSortDirection.Ascending));
            this.UpdateSortIndicators();
            // Scrolls back to the first row after re-sorting, and skips this when the grid is
            // empty.
            if (this.dgTags.Items.Count > 0)
            {
                this.dgTags.ScrollIntoView(this.dgTags.Items[0]);
            }
        }
    }
}
