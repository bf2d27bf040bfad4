/*
 * Adds tag filtering, column sorting and markup wiring to the database view. The grid's default
 * collection view is fetched on first use and cached in filteredItems. The filter handler and the
 * sort handler share that cache, so whichever runs first fetches it. Typing in the filter box
 * installs or removes Filter as the view's predicate. Sorting replaces the grid's built-in sort
 * with a TagsListItemComparer, while InitializeComponent loads the markup once and Connect stores
 * each element and attaches its handlers.
 */
using Editors;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using Microsoft.Data.ConnectionUI;
using Editors.Controls;
using Newtonsoft.Json;
using System.Linq;

namespace DatabaseEditor {
    /// <summary>
    /// Interaktionslogik für DBView.xaml
    /// </summary>
    public partial class DBView : ScrollViewer, ICommunicationView, INotifyPropertyChanged, IComponentConnector {
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e) {
            // The view is fetched lazily; if ItemsSource is still null the result is null and the
            // next keystroke tries again.
            if (filteredItems == null)
                filteredItems = (ListCollectionView)CollectionViewSource.GetDefaultView(TGrid.ItemsSource);

            if (filteredItems != null) {
                // An empty box removes the predicate entirely instead of keeping one that passes
                // everything, so the view stops filtering.
                if (string.IsNullOrEmpty(tbFilter.Text))
                    filteredItems.Filter = null;
                else
                    filteredItems.Filter = Filter;
            }
        }

        public bool Filter(object oItem) {
            TagsListItem item = oItem as TagsListItem;
            // Rows of any other type are never hidden.
            if (item == null)
                return true;
            string filter = tbFilter.Text;

            if (String.IsNullOrEmpty(filter))
                return true;
            // Rows without a tag stay visible under any filter.
            if (String.IsNullOrEmpty(item.Tag))
                return true;
            // Case-insensitive substring match, e.g. filter "mot" keeps the tag "Motor1".
            return item.Tag.ToLower().Contains(filter.ToLower());
        }

        private void OnColumnSorting(object sender, DataGridSortingEventArgs e) {
            // Marking the event handled stops the grid's own sort, so only the CustomSort set
            // below orders the rows.
            e.Handled = true;

            if (filteredItems == null)
                filteredItems = (ListCollectionView)CollectionViewSource.GetDefaultView(TGrid.ItemsSource);
            if (filteredItems == null)
                return;

            var currentDirection = e.Column.SortDirection;

            // The first comparer argument is true only for the Tag column. The second is true
            // whenever the column is not currently ascending, including when it is unsorted. E.g.
            // on a first click the direction is null, so true is passed, and the column is then
            // shown as Ascending.
            bool Number = e.Column.SortMemberPath == "Tag";
            filteredItems.CustomSort = new TagsListItemComparer(Number, currentDirection != ListSortDirection.Ascending);


            // Toggle sorting direction
            e.Column.SortDirection = currentDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        }

        /// <summary>
        /// The isEditing flag turns repeated calls into no-ops, so the markup is loaded and
        /// connected only once.
        /// </summary>
        public void InitializeComponent() {
            if (isEditing)
                return;
            isEditing = true;

            Uri resourceLocator = new Uri("/DatabaseEditor;V4.1.5.0;component/dbview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// Called while the markup loads, once for each numbered element. Each id must match the
        /// markup's numbering, and each case casts the target to the expected control type, then
        /// stores it, attaches handlers, or both.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
                case 1:
                    this.tbStatus = (TextBlock)target;
                    return;
                case 2:
                    this.tpStatus = (TagPicker)target;
                    return;
                case 3:
                    this.BControl = (BoolControl)target;
                    return;
                case 4:
                    this.tbStatusRead = (TextBlock)target;
                    return;
                case 5:
                    this.tpStatusRead = (TagPicker)target;
                    return;
                case 6:
                    this.tbStatusWrite = (TextBlock)target;
                    return;
                case 7:
                    this.tpStatusWrite = (TagPicker)target;
                    return;
                case 8:
                    this.cbConnectionItem = (ComboBox)target;
                    this.cbConnectionItem.SelectionChanged += ConnectionItemChanged;
                    return;
                case 9:
                    this.dbRPath = (WPFHelpers.Controls.PhiTextBox)target;
                    return;
                // This button is not stored in a field; only its Click handler is attached.
                case 10:
                    ((Button)target).Click += OnBrowseDbFileClick;
                    return;
                case 11:
                    this.m_oRelative = (CheckBox)target;
                    // Checking and unchecking both go to the same handler.
                    this.m_oRelative.Checked += OnNoOpClick;
                    this.m_oRelative.Unchecked += OnNoOpClick;
                    return;
                case 12:
                    this.m_oTextBoxConnString = (WPFHelpers.Controls.PhiTextBox)target;
                    return;
                case 13:
                    ((Button)target).Click += ConfigureConnection;
                    return;
                case 14:
                    this.m_oTextBoxTimeout = (WPFHelpers.Controls.PhiTextBox)target;
                    return;
                case 15:
                    this.m_oTextBoxRetryInterval = (WPFHelpers.Controls.PhiTextBox)target;
                    return;
                case 16:
                    this.m_oComboboxActions = (ComboBox)target;
                    return;
                case 17:
                    this.cbNameQuery = (ComboBox)target;
                    return;
                case 18:
                    ((Button)target).Click += OnAddQueryClick;
                    return;
                case 19:
                    this.RenameButton = (Button)target;
                    this.RenameButton.Click += OnRenameQueryClick;
                    return;
                case 20:
                    this.DeleteButton = (Button)target;
                    this.DeleteButton.Click += OnDeleteQueryClick;
                    return;
                case 21:
                    this.lstQueries = (ListBox)target;
                    return;
                case 22:
                    ((FrameworkElement)target).SizeChanged += OnGridSizeChanged;
                    return;
                case 23:
                    this.tbFilter = (TextBox)target;
                    this.tbFilter.TextChanged += OnFilterTextChanged;
                    return;
                case 24:
                    // This grid's ItemsSource supplies the collection view used by the filter and
                    // sort handlers.
                    this.TGrid = (TagsGrid)target;
                    this.TGrid.BrowseItem += OnBrowseItemRequested;
                    this.TGrid.OnChange += OnTagsGridChanged;
                    return;
            }
            // Reached only for an id that has no case above.
            isEditing = true;
        }
    }
}
