/*
 * Edits a list of filter items, each a header text plus a type chosen from enum names, and keeps
 * that list consistent with the selected alarm type. Setting FilterAlarmType refills the type
 * combo box from one of two enums; for the ActiveStateChange type, items whose type is no longer
 * offered are dropped. Dropping them means assigning a new collection to FilterItems, which
 * re-enters the FilterItems change callback; that callback is also what binds the collection to
 * the list box. Each item's ShowTextBlock value switches between a read-only text block and an
 * edit text box, and the event handlers flip it on double-click, Edit, Enter, selection changes
 * and type changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Converters;
using System.Windows.Input;
using Graphics.Objects.Properties;
using Graphics.Objects;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmEventFilterConfig.xaml
    /// </summary>
    public partial class AlarmEventFilterConfig : UserControl
    {
        /// <summary>
        /// Starts empty, so the first FilterAlarmType change sees no previous types and skips the
        /// cleanup of existing items.
        /// </summary>
        private List<string> _filterTypes = new List<string>();

        public List<string> FilterTypes
        {
            get => _filterTypes;
            // Null is replaced with an empty list, so callers reading FilterTypes never see null
            // through this property.
            set => _filterTypes = value ?? new List<string>();
        }

        public AlarmEventFilterConfig()
        {
            InitializeComponent();
        }

        // ----------------------------------------------------
        #region Dependency properties
        // ----------------------------------------------------


        public AlarmTypes? FilterAlarmType
        {
            get => (AlarmTypes?)GetValue(FilterAlarmTypeProperty);
            set => SetValue(FilterAlarmTypeProperty, value);
        }
        public PHIObservableCollectionWpf<GAlarmEventFilterItem> FilterItems
        {
            get => (PHIObservableCollectionWpf<GAlarmEventFilterItem>)GetValue(FilterItemsProperty);
            set => SetValue(FilterItemsProperty, value);
        }

        /// <summary>
        /// The callback runs on each value change and rebuilds the type list and the list box
        /// binding.
        /// </summary>
        public static readonly DependencyProperty FilterAlarmTypeProperty = DependencyProperty.Register("FilterAlarmType", typeof(AlarmTypes?), typeof(AlarmEventFilterConfig), new PropertyMetadata(OnChangedFilterAlarmType));
        /// <summary>
        /// Replacing the collection, including from RemoveUnmatchedFilterItems, calls
        /// OnChangedFilterItems.
        /// </summary>
        public static readonly DependencyProperty FilterItemsProperty = DependencyProperty.Register("FilterItems", typeof(PHIObservableCollectionWpf<GAlarmEventFilterItem>), typeof(AlarmEventFilterConfig), new PropertyMetadata(OnChangedFilterItems));


        private void FilterTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PhiTextBox textBox = sender as PhiTextBox;

            if (textBox == null)
                return;

            // Focuses the edit box as soon as it becomes visible, so the user can type right after
            // double-click or Edit.
            if (textBox.Visibility == Visibility.Visible)
            {
                textBox.Focus();
            }
        }

        private static void OnChangedFilterAlarmType(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmEventFilterConfig alarmEventFilterConfig = d as AlarmEventFilterConfig;
            // The old list is captured before the replacement below, so the checks further down
            // can tell whether any types were offered before.
            List<string> oldFilterTypes = alarmEventFilterConfig.FilterTypes;

            // A null alarm type falls into the AlarmFilter branch.
            if (alarmEventFilterConfig.FilterAlarmType == AlarmTypes.ActiveStateChange)
                alarmEventFilterConfig.FilterTypes = Enum.GetNames(typeof(Kernel.Helpers.EventFilter)).ToList();
            else
                alarmEventFilterConfig.FilterTypes = Enum.GetNames(typeof(Kernel.Helpers.AlarmFilter)).ToList();


            // The combo box gets the new list instance, not a binding, so later changes to
            // FilterTypes only reach it through this assignment.
            alarmEventFilterConfig.ComboBoxType.ItemsSource = alarmEventFilterConfig.FilterTypes;

            PHIObservableCollectionWpf<GAlarmEventFilterItem> filterItems = alarmEventFilterConfig.FilterItems;

            if (filterItems == null || filterItems.Count <= 0)
                return;

            // An empty old list means this is the first type assignment, so existing items are
            // kept untouched.
            if (oldFilterTypes == null || oldFilterTypes.Count <= 0)
                return;

            // True means FilterItems was replaced, and OnChangedFilterItems has already rebound
            // the list box.
            if (alarmEventFilterConfig.RemoveUnmatchedFilterItems())
                return;

            // Clearing and reassigning the same collection forces the list box to rebuild its item
            // containers, so item templates pick up the new type list.
            alarmEventFilterConfig.ListBoxItems.ItemsSource = null;
            alarmEventFilterConfig.ListBoxItems.ItemsSource = filterItems;
        }


        private static void OnChangedFilterItems(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmEventFilterConfig alarmEventFilterConfig = d as AlarmEventFilterConfig;

            // When the list box is still unbound, unmatched items are pruned first. If pruning
            // replaced FilterItems, this callback re-enters with the list box still unbound,
            // prunes nothing further, binds the new collection, and the outer call returns.
            if (alarmEventFilterConfig.ListBoxItems.ItemsSource == null)
            {
                if (alarmEventFilterConfig.RemoveUnmatchedFilterItems())
                    return;
            }

            alarmEventFilterConfig.ListBoxItems.ItemsSource = alarmEventFilterConfig.FilterItems;
        }
        /// <summary>
        /// Returns true only when it replaced FilterItems with a shorter copy. Example: items typed
        /// A, B, C with FilterTypes {A, C} produce a new two-item collection, and 2 &lt; 3 gives
        /// true.
        /// </summary>
        private bool RemoveUnmatchedFilterItems()
        {
            List<string> filterTypes = this.FilterTypes;
            PHIObservableCollectionWpf<GAlarmEventFilterItem> oldFilterItems = this.FilterItems;

            // Only the ActiveStateChange type prunes; for other alarm types, items with unknown
            // types are kept.
            if (this.FilterAlarmType != AlarmTypes.ActiveStateChange)
                return false;

            if (oldFilterItems == null || oldFilterItems.Count <= 0)
                return false;

            if (filterTypes == null || filterTypes.Count <= 0)
                return false;

            PHIObservableCollectionWpf<GAlarmEventFilterItem> newFilterItems = new PHIObservableCollectionWpf<GAlarmEventFilterItem>(oldFilterItems.Where(filterItem => filterTypes.Contains(filterItem.Type)).ToList());

            // The collection is only reassigned when something was removed, which avoids an
            // endless loop through OnChangedFilterItems.
            if (newFilterItems.Count < oldFilterItems.Count)
            {
                this.FilterItems = newFilterItems;
                return true;
            }

            return false;
        }

        #endregion

        // ----------------------------------------------------
        #region Event handlers

        // ----------------------------------------------------

        private void TextBoxHeader_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.AddFilterItem();
                // Marking Enter handled keeps it from being processed further after the item is
                // added.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Enter leaves edit mode by showing the text block again for the item that owns this text
        /// box.
        /// </summary>
        private void FilterTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ListBoxItem visualParent = WPFHelper.GetVisualParent<ListBoxItem>(sender as System.Windows.Media.Visual);

                if (visualParent == null)
                    return;

                GAlarmEventFilterItem gAlarmHistoryFilterItem = visualParent.Content as GAlarmEventFilterItem;

                if (gAlarmHistoryFilterItem == null)
                    return;

                gAlarmHistoryFilterItem.ShowTextBlock = Visibility.Visible;
            }
        }
        /// <summary>
        /// A double-click on an item switches it to edit mode.
        /// </summary>
        private void ItemGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ListBoxItem visualParent = WPFHelper.GetVisualParent<ListBoxItem>(sender as System.Windows.Media.Visual);

                if (visualParent == null)
                    return;

                GAlarmEventFilterItem gAlarmFilterItem = visualParent.Content as GAlarmEventFilterItem;

                if (gAlarmFilterItem == null)
                    return;

                gAlarmFilterItem.ShowTextBlock = Visibility.Collapsed;

                // give focus to children
                TextBox textBox = WPFHelper.FindVisualChild<TextBox>(visualParent);

                // An unloaded text box is skipped here; FilterTextBox_IsVisibleChanged focuses it
                // once it is shown.
                if (textBox == null || textBox.IsLoaded == false)
                    return;

                textBox.Focus();
            }
        }
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            AddFilterItem();
        }
        /// <summary>
        /// The clicked button's item is selected first, so SelectedIndex gives its position in the
        /// bound collection for RemoveAt.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem visualParent = WPFHelper.GetVisualParent<ListBoxItem>(sender as System.Windows.Media.Visual);

            if (visualParent == null)
                return;

            PHIObservableCollectionWpf<GAlarmEventFilterItem> list = ListBoxItems.ItemsSource as PHIObservableCollectionWpf<GAlarmEventFilterItem>;

            if (list == null)
                return;

            ListBoxItems.SelectedItem = visualParent.Content;
            // SelectedIndex stays -1 if the item is not in the list, and nothing is removed then.
            if (ListBoxItems.SelectedIndex >= 0)
            {
                list.RemoveAt(ListBoxItems.SelectedIndex);
            }
        }
        /// <summary>
        /// Same as a double-click, but the text box is focused even if it is not loaded yet.
        /// </summary>
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {         
            ListBoxItem visualParent = WPFHelper.GetVisualParent<ListBoxItem>(sender as System.Windows.Media.Visual);

            if (visualParent == null)
                return;

            GAlarmEventFilterItem gAlarmHistoryFilterItem = visualParent.Content as GAlarmEventFilterItem;

            if (gAlarmHistoryFilterItem == null)
                return;

            gAlarmHistoryFilterItem.ShowTextBlock = Visibility.Collapsed;

            // give focus to children
            TextBox textBox = WPFHelper.FindVisualChild<TextBox>(visualParent);

            if (textBox == null)
                return;

            textBox.Focus();
        }
        private void ComboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            if (comboBox == null)
                return;

            // Whenever the selection is lost, for example after ItemsSource is replaced, the first
            // type is selected again so a type is always offered.
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.SelectedIndex = 0;
            }
        }   
        /// <summary>
        /// When selection moves away, the previously selected item leaves edit mode; only the first
        /// removed item is handled.
        /// </summary>
        private void ListBoxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                GAlarmEventFilterItem removedGAlarmFilterItem = e.RemovedItems[0] as GAlarmEventFilterItem;
                if (removedGAlarmFilterItem == null)
                    return;

                removedGAlarmFilterItem.ShowTextBlock = Visibility.Visible;
            }
        }
        /// <summary>
        /// Choosing a new type for an item ends its edit mode, using the combo box's DataContext as
        /// the item.
        /// </summary>
        private void ItemComboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            if (comboBox == null)
                return;

            GAlarmEventFilterItem gAlarmEventFilterItem = comboBox.DataContext as GAlarmEventFilterItem;

            if (gAlarmEventFilterItem == null)
               return;

            gAlarmEventFilterItem.ShowTextBlock = Visibility.Visible;
        }
        /// <summary>
        /// Both a header and a type are required; otherwise the call does nothing.
        /// </summary>
        private void AddFilterItem()
        {
            if (string.IsNullOrEmpty(TextBoxHeader.Text))
                return;

            if (string.IsNullOrEmpty(this.ComboBoxType.Text))
                return;

            GAlarmEventFilterItem gAlarmEventFilterItem = new GAlarmEventFilterItem();
            gAlarmEventFilterItem.Header = TextBoxHeader.Text;
            gAlarmEventFilterItem.Type = this.ComboBoxType.Text;

            // The item goes into FilterItems, which the list box shows once OnChangedFilterItems
            // has bound it.
            FilterItems.Add(gAlarmEventFilterItem);
            // The header box is cleared so the next item can be typed; the chosen type is kept.
            TextBoxHeader.Text = "";

        }

        #endregion
    }
}
