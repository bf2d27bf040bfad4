/*
 * Filters and sorts the tag grid through its default ListCollectionView, and creates runtime tags
 * for integration items. The view is fetched once and cached in tagsView by whichever of the
 * text-change or sorting handlers runs first. The text handler installs Filter, which rereads
 * tbFilter on every call, and the sorting handler replaces the grid's own sort with a
 * TemplateItemComparer. ResolveTagComm saves a new tag sized by a count from the item's Comm map
 * and returns its ITagComm.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using Kernel;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using Editors;
using WPFHelpers;
using WPFHelpers.Controls;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        private ITagComm ResolveTagComm(TagIntegrationItem oItem, String sTagName)
        {
            // Stays 0 when the multi index is negative, past the end of tagNames, or its section
            // is missing or unparsable.
            int count = 0;
            int nMultiDevice = JsonHelper.GetMultiIndex(m_oDocument.FullName);
            if (nMultiDevice >= 0 && tagNames.Count > nMultiDevice)
            {
                String sSection = tagNames[nMultiDevice];
                if (oItem.Comm.ContainsKey(sSection))
                    int.TryParse(oItem.Comm[sSection], out count);
            }
            
            // For example "A[1].B" becomes "A_1__B".
            String sNewTagName = oItem.TagName.Replace('[', '_').Replace(']', '_').Replace('.', '_');

            string sError = "";
            if (TagManager.SaveNewTag(sNewTagName, oItem.TagType, sTagName, count > 1 ? 1 : 0, count, 0, 0, false, ref sError))
            {
                ITypeString oITypeString = TagManager.GetRuntimeTagFromTagName(sNewTagName);
                // For an array tag the first element is returned; if the cast fails or the size is
                // 0, the whole tag is cast instead.
                if (count > 1)
                {
                    Vector1Dim oVector = oITypeString as Vector1Dim;
                    if (oVector != null && oVector.Size1.ValueInt > 0)
                        return oVector[0] as ITagComm;
                }
                return oITypeString as ITagComm;
            }
            // A failed save returns null; sError is not passed on.
            return null;
        }

        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (tagsView == null)
                tagsView = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(gridTags.ItemsSource);

            if (tagsView != null)
            {
                // An empty box removes the predicate so every row shows again.
                if (!String.IsNullOrEmpty(tbFilter.Text))
                    tagsView.Filter = new Predicate<object>(Filter);
                else
                    tagsView.Filter = null;
            }
        }

        public bool Filter(object oItem)
        {
            TagsGridDriverItem oTagItem = oItem as TagsGridDriverItem;
            if (oTagItem != null)
            {
                if (!String.IsNullOrEmpty(oTagItem.Tag))
                {
                    String sFilter = tbFilter.Text;
                    // Case-insensitive substring match; rows that are not TagsGridDriverItem, or
                    // have an empty Tag, always pass.
                    return oTagItem.Tag.ToLower().Contains(sFilter.ToLower());
                }
                return true;
            }
            return true;
        }

        private void OnTagsGridSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's default sort, so only the custom
            // comparer orders rows.
            e.Handled = true;

            if (tagsView == null)
                tagsView = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(gridTags.ItemsSource);

            if (tagsView != null)
            {
                ListSortDirection? direction = e.Column.SortDirection;

                int nColumn;
                bool sortAscending;
                if (!int.TryParse(e.Column.SortMemberPath, out nColumn))
                    nColumn = -1;
                // Toggles: a column currently ascending becomes descending; an unsorted or
                // descending one becomes ascending.
                sortAscending = direction != ListSortDirection.Ascending;

                e.Column.SortDirection = sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                tagsView.CustomSort = new TemplateItemComparer(nColumn, sortAscending);
            }
        }

        private void OnFilterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only digits, numpad digits and the listed editing and navigation keys get through;
            // every other key is swallowed.
            if (!(e.Key == Key.Delete || e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.Left || e.Key == Key.Right
                || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Tab || e.Key == Key.Enter || e.Key == Key.Back
                || e.Key >= Key.D0 && e.Key <= Key.D9
                || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                e.Handled = true;
        }
    }
}
