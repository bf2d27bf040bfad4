/*
 * Filters the tags grid column by column. Pressing Enter in a filter box finds that column's
 * caption by walking up template and logical parents, and stores the typed pattern in tagValues
 * under that caption. SetTagValue then refreshes View. FilterTag tests a row against every stored
 * pattern, upper-casing text values before WildcardMatch. The caption string serves as the
 * dictionary key, so it must equal one of the StringTable captions compared in FilterTag for a
 * pattern to take effect.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TagsEditor.Controls.TagsList;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {
        private void TagTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            PhiTextBox ptb = sender as PhiTextBox;

            // Enter commits the box text as the filter for its column, while Escape only returns
            // focus to the grid. Both mark the key as handled so the grid does not process it too.
            if (e.Key == Key.Enter)
            {
                if (ptb != null && ptb.TextBox != null)
                {
                    string key = GetPresenterText(ptb);
                    SetTagValue(key, ((TagAutoCompleteBox)ptb).TextBox.Text);
                }
                e.Handled = true;
                dgTags.Focus();
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                dgTags.Focus();
            }
        }

        /// <summary>
        /// Treats the element's templated parent as a ContentPresenter and returns the caption of
        /// the column header or menu hosting it. Returns null as soon as any link in that chain is
        /// missing.
        /// </summary>
        private string GetPresenterText(FrameworkElement sender)
        {
            if (sender == null)
                return null;

            ContentPresenter contentPresenter = sender.TemplatedParent as ContentPresenter;
            if (contentPresenter == null)
                return null;

            return GetHeaderText(contentPresenter);
        }

        private string GetHeaderText(ContentPresenter contentPresenter)
        {
            if (contentPresenter == null)
                return null;

            // A column header gives its caption directly through Content. Otherwise the presenter
            // may belong to a MenuItem, whose caption lives outside the menu.
            DataGridColumnHeader columnHeader = contentPresenter.TemplatedParent as DataGridColumnHeader;
            if (columnHeader?.Content != null)
                return columnHeader.Content.ToString();

            MenuItem menuItem = contentPresenter.TemplatedParent as MenuItem;
            if (menuItem != null)
                return GetMenuText(menuItem);

            return null;
        }

        /// <summary>
        /// Climbs from the item, or from its parent item, to the Menu and then to a Grid, and
        /// returns the Grid's first child's text if that child is a TextBlock. Example: item, then
        /// parent item, then Menu, then a Grid whose Children[0] is a TextBlock "Name" yields
        /// "Name".
        /// </summary>
        private string GetMenuText(MenuItem menuItem)
        {
            if (menuItem == null)
                return null;

            Menu menu = null;
            Grid grid = null;
            MenuItem parentItem = menuItem.Parent as MenuItem;
            if (parentItem != null)
                menu = parentItem.Parent as Menu;
            else
                menu = menuItem.Parent as Menu;

            if (menu == null)
                return null;

            grid = menu.Parent as Grid;
            TextBlock tb = null;
            if (grid != null && grid.Children.Count > 0)
                tb = grid.Children[0] as TextBlock;

            return tb?.Text;
        }

        private PhiTextBox GetFilterTextBox(FrameworkElement sender)
        {
            if (sender == null)
                return null;

            ContentPresenter contentPresenter = sender.TemplatedParent as ContentPresenter;

            // Finds the element named ptbFilter inside the presenter's content template; yields
            // null if the template has no such element.
            return contentPresenter?.ContentTemplate.FindName("ptbFilter", contentPresenter) as PhiTextBox;
        }

        private void SetTagValue(string filterType, string filter)
        {
            // Commits any edit open on the current cell before the view is refreshed, because a
            // WPF collection view does not allow Refresh during an edit transaction.
            if (dgTags?.CurrentItem != null && dgTags.CurrentColumn != null)
            {
                DataGridCell dgCell = DataGridHelper.GetCell(dgTags, (dgTags.Items).IndexOf(dgTags.CurrentItem),
                    dgTags.CurrentColumn.DisplayIndex);
                if (dgCell != null && dgCell.IsEditing)
                {
                    dgCell.IsEditing = false;
                    dgTags.CommitEdit();
                }
            }

            if (tagValues == null)
                tagValues = new Dictionary<string, string>();

            // An empty pattern clears the column's filter, and any other pattern adds or replaces
            // it, so each caption holds at most one pattern.
            if (string.IsNullOrEmpty(filter))
            {
                tagValues.Remove(filterType);
            }
            else if (tagValues.ContainsKey(filterType))
            {
                tagValues[filterType] = filter;
            }
            else
            {
                tagValues.Add(filterType, filter);
            }

            // Re-evaluates every row against the updated patterns, then returns focus to the grid
            // and updates the sort icons.
            View.Refresh();

            dgTags.Focus();

            UpdateSortIcons();
        }

        private bool FilterTag(object item)
        {
            // Starts at true, so items that are not DataWrapper<TagWrapper>, and all rows when no
            // patterns exist, pass. Keys matching no known caption leave res unchanged.
            bool res = true;

            DataWrapper<TagWrapper> dataWrapper = item as DataWrapper<TagWrapper>;
            if (tagValues != null && dataWrapper != null)
                foreach (var tagFilter in tagValues)
                {
                    // Patterns, names, types and dimension labels are all upper-cased, so those
                    // comparisons ignore letter case.
                    string tagFilterValue = tagFilter.Value.ToUpper();
                    string tagWrapperValue;
                    if (tagFilter.Key == StringTable.TagsObject_Name)
                    {
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Name.ToUpper());
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_Type)
                    {
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Type.ToUpper());
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_Array)
                    {
                        tagWrapperValue = "";
                        if (res)
                        {
                            int dim = dataWrapper.Data.Dimension;
                            // Dimensions 0 to 3 map to the localized combo box labels, so the
                            // pattern is matched against the text the user sees. Any other value
                            // falls back to its number; for example, dimension 5 is compared
                            // against "5".
                            switch (dim)
                            {
                                case 0:
                                    tagWrapperValue = StringTable.TagComboBoxDim0.ToUpper();
                                    break;
                                case 1:
                                    tagWrapperValue = StringTable.TagComboBoxDim1.ToUpper();
                                    break;
                                case 3:
                                    tagWrapperValue = StringTable.TagComboBoxDim3.ToUpper();
                                    break;
                                case 2:
                                    tagWrapperValue = StringTable.TagComboBoxDim2.ToUpper();
                                    break;
                                default:
                                    tagWrapperValue = dim.ToString();
                                    break;
                            }
                        }

                        res = WildcardMatch(tagFilterValue, tagWrapperValue);
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_ColumnX)
                    {
                        // Sizes are compared as their decimal text; for example, Size1 = 12 is
                        // matched as "12".
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Size1.ToString());
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_RowY)
                    {
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Size2.ToString());
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_PlainZ)
                    {
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Size3.ToString());
                    }
                    else if (tagFilter.Key == StringTable.TagsObject_Dynamic)
                    {
                        res = WildcardMatch(tagFilterValue, dataWrapper.Data.Dynamic.ToString().ToUpper());
                    }

                    // Stops at the first pattern that fails, so a row passes only when it matches
                    // all stored patterns.
                    if (!res)
                        break;
                }

            return res;
        }
    }
}
