/*
 * Drives the per-column header menus of the tags grid. Sort and filter-box buttons act on the
 * column named by the clicked element's text. Header icons are refreshed to show the grid's
 * current sort and which columns have stored cell values. Localized column captions are mapped to
 * data property names and prefixed with "Data." to build and match sort descriptions on tagsView.
 * Button handlers read or write values through the filter text box and then close the submenu that
 * hosted them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using WPFHelpers.Controls;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using UserControl = System.Windows.Controls.UserControl;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl
    {
        /// <summary>
        /// Maps a localized column caption to the property name used in sort paths. For example,
        /// the ColumnX caption becomes "Size1", so the sort path is "Data.Size1". Null, empty or
        /// unmatched captions come back unchanged.
        /// </summary>
        private string GetColumnPropertyName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            if (name == StringTable.TagsObject_Name) name = "Name";
            else if (name == StringTable.TagsObject_Type) name = "Type";
            else if (name == StringTable.TagsObject_Array) name = "Dimension";
            else if (name == StringTable.TagsObject_ColumnX) name = "Size1";
            else if (name == StringTable.TagsObject_RowY) name = "Size2";
            else if (name == StringTable.TagsObject_PlainZ) name = "Size3";
            else if (name == StringTable.TagsObject_Dynamic) name = "Dynamic";
            return name;
        }

        private void UpdateSortIndicators()
        {
            bool Filter = false;
            // Only the first sort description is compared below, so a secondary sort never shows
            // an indicator.
            if (tagsView != null)
                Filter = tagsView.SortDescriptions.Count > 0;

            foreach (MenuItem item in menuItems)
            {
                bool ascending = false;
                bool descending = false;
                bool filtered = false;

                if (item.Tag != null)
                {
                    // Each menu item's Tag holds the column caption, the same text used as the
                    // cellValues key.
                    string HeaderText = item.Tag.ToString();
                    if (Filter)
                    {
                        var sort = tagsView.SortDescriptions[0];
                        if (sort.PropertyName == "Data." + GetColumnPropertyName(HeaderText))
                        {
                            ascending = sort.Direction == ListSortDirection.Ascending;
                            descending = sort.Direction == ListSortDirection.Descending;
                        }
                    }

                    // A column counts as filtered when cellValues has an entry for its caption,
                    // whatever the stored value is.
                    if (cellValues != null && cellValues.ContainsKey(HeaderText))
                        filtered = true;
                }

                var Header = item.Header as Image;
                // Items whose header isn't an Image are skipped after their state is computed.
                if (Header == null) continue;

                // Six icons cover filtered or not, crossed with ascending, descending or unsorted.
                if (filtered)
                {
                    if (ascending)
                    {
                        // The Contains check avoids replacing the bitmap when the right icon is
                        // already shown.
                        if (!Header.Source.ToString().Contains("/filter_sort_asc.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/filter_sort_asc.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (descending)
                    {
                        if (!Header.Source.ToString().Contains("/filter_sort_desc.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/filter_sort_desc.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        if (!Header.Source.ToString().Contains("/filter.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/filter.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    if (ascending)
                    {
                        if (!Header.Source.ToString().Contains("/sort_asc.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/sort_asc.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (descending)
                    {
                        if (!Header.Source.ToString().Contains("/sort_desc.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/sort_desc.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        if (!Header.Source.ToString().Contains("/drop_down.png"))
                            Header.Source = new BitmapImage(new Uri("../Icons/drop_down.png", UriKind.RelativeOrAbsolute));
                    }
                }
            }
        }

        private void OnSortAscendingClick(object sender, RoutedEventArgs e)
        {
            // Senders that aren't menu items are ignored.
            var menuItem = sender as MenuItem;
            if (menuItem != null)
                UpdateSortIndicator(menuItem, ListSortDirection.Ascending);
        }

        private void ResetSorting(object sender, RoutedEventArgs e)
        {
            string filter = "";
            var usc = sender as FrameworkElement;
            if (usc == null) return;
            // The column comes from the sender's text, and nothing changes without it.
            filter = GetElementText(usc);
            if (string.IsNullOrEmpty(filter)) return;

            // Pending edits are cancelled or committed first, because a collection view rejects
            // sort changes during an add or edit transaction.
            dgTags.CancelEdit();
            dgTags.UnselectAll();
            dgTags.UnselectAllCells();

            if (tagsView.IsAddingNew)
                tagsView.CommitNew();

            if (tagsView.IsEditingItem)
                tagsView.CommitEdit();

            // Clearing first makes this column's sort the only and first description, which is the
            // one UpdateSortIndicators reads.
            tagsView.SortDescriptions.Clear();
            tagsView.SortDescriptions.Add(new SortDescription("Data." + GetColumnPropertyName(filter), ListSortDirection.Descending));
            UpdateSortIndicators();

            // Scrolls back to the first row after the reorder, and is skipped when the grid is
            // empty.
            if (dgTags.Items.Count > 0)
                dgTags.ScrollIntoView(dgTags.Items[0]);
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;
            string column = GetElementText(button);
            PhiTextBox textBox = FindFilterBox(button);
            if (textBox == null) return;
            // Hands the filter box's text to UpdateCellValue under the column caption, then closes
            // the hosting submenu.
            UpdateCellValue(column, textBox.Valor);
            CloseParentMenu(button);
        }

        private void OnLoadTranslationClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;
            string column = GetElementText(button);
            PhiTextBox textBox = FindFilterBox(button);
            if (textBox == null) return;

            string value;
            // Fills the box with the stored value for this column, or clears it when no value is
            // stored or cellValues is null.
            if (cellValues != null && cellValues.TryGetValue(column, out value))
                textBox.Valor = value;
            else
                textBox.Valor = "";
            CloseParentMenu(button);
        }

        /// <summary>
        /// Walks up through templated parents from the element to a ContentPresenter, then to its
        /// MenuItem, then to that item's parent MenuItem, and closes that parent's submenu. Any
        /// missing link ends the walk without error.
        /// </summary>
        private void CloseParentMenu(FrameworkElement element)
        {
            if (element == null) return;
            var presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null) return;
            var menuItem = presenter.TemplatedParent as MenuItem;
            if (menuItem == null) return;
            var parentMenu = menuItem.Parent as MenuItem;
            if (parentMenu == null) return;
            parentMenu.IsSubmenuOpen = false;
        }
    }
}
