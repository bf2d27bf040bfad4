/*
 * Provides a WPF control for editing a list of alarm event filter entries, each pairing a header
 * with a type name. The FilterAlarmType dependency property decides which enum's names, priority
 * or event level, fill the type combobox. When that property changes after the first time,
 * UpdateFilterItems drops entries whose type is not among the new names. Replacing FilterItems
 * runs FilterItemsChanged, which rebinds the list box. Row handlers switch each entry's
 * ShowTextBlock between Visible and Hidden, and add or delete entries in the bound collection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Graphics.Objects;
using Graphics.Objects.Properties;
using WPFHelpers;
using System;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmEventFilterConfig.xaml
    /// </summary>
    public partial class AlarmEventFilterConfig : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Both properties have change callbacks: a new alarm type rebuilds the type names and may
        /// prune entries, and a new item collection rebinds the list box.
        /// </summary>
        public static readonly DependencyProperty FilterAlarmTypeProperty = DependencyProperty.Register("FilterAlarmType", typeof(AlarmTypes?), typeof(AlarmEventFilterConfig), new PropertyMetadata(FilterAlarmTypeChanged));
        public static readonly DependencyProperty FilterItemsProperty = DependencyProperty.Register("FilterItems", typeof(PHIObservableCollectionWpf<GAlarmEventFilterItem>), typeof(AlarmEventFilterConfig), new PropertyMetadata(FilterItemsChanged));

        List<string> filterTypes;

        public List<string> FilterTypes
        {
            get { return filterTypes; }
            // A null assignment becomes an empty list, so later code can read Count without first
            // checking for null.
            set { filterTypes = value ?? new List<string>(); }
        }



        public AlarmTypes? FilterAlarmType
        {
            get { return (AlarmTypes?)GetValue(FilterAlarmTypeProperty); }
            set { SetValue(FilterAlarmTypeProperty, value); }
        }

        public PHIObservableCollectionWpf<GAlarmEventFilterItem> FilterItems
        {
            get { return (PHIObservableCollectionWpf<GAlarmEventFilterItem>)GetValue(FilterItemsProperty); }
            set { SetValue(FilterItemsProperty, value); }
        }

        public AlarmEventFilterConfig()
        {
            // Starting with an empty list means the first FilterAlarmType change finds no previous
            // names and leaves existing entries unpruned.
            filterTypes = new List<string>();
            InitializeComponent();
        }

        //set focus
        private void OnTextBoxVisibilityChanged(Object d, DependencyPropertyChangedEventArgs e)
        {
            // Only a PhiTextBox sender is handled, and it takes focus only when it has just become
            // visible.
            PhiTextBox tb = d as PhiTextBox;
            if (tb != null)
            {
                if (tb.Visibility == Visibility.Visible)
                {
                    tb.Focus();
                }
            }
        }

        private static void FilterAlarmTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmEventFilterConfig aeDefaultClass = d as AlarmEventFilterConfig;

            // The previous names are captured before they are replaced, and are used only to tell
            // the first assignment apart from later ones.
            List<string> lastFilterTypes = aeDefaultClass.FilterTypes;

            // Any value other than AlarmPriority, including null, yields the AlarmEventLevel
            // names.
            aeDefaultClass.FilterTypes = aeDefaultClass.FilterAlarmType == AlarmTypes.AlarmPriority?
                                         Enum.GetNames(typeof(AlarmPriority)).ToList() : 
                                         Enum.GetNames(typeof(AlarmEventLevel)).ToList();

            //set to combobox
            aeDefaultClass.ComboBoxType.ItemsSource = aeDefaultClass.FilterTypes;


            //to update empty filter types
            PHIObservableCollectionWpf<GAlarmEventFilterItem> filterItems = aeDefaultClass.FilterItems;
            if (filterItems != null && filterItems.Count > 0 && lastFilterTypes != null && lastFilterTypes.Count > 0)
            {
                // If entries were removed, UpdateFilterItems assigned a new FilterItems and
                // FilterItemsChanged rebinds the list. Otherwise the same collection is rebound
                // through null so the rows show again against the new type names.
                if (!aeDefaultClass.UpdateFilterItems())
                {
                    //to update ui
                    aeDefaultClass.ListBoxItems.ItemsSource = null;
                    aeDefaultClass.ListBoxItems.ItemsSource = filterItems;
                }
            }
        }

        private static void FilterItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmEventFilterConfig aeDefaultClass = d as AlarmEventFilterConfig;

            // A null ItemsSource marks the first binding, the only case that prunes. If pruning
            // replaces FilterItems, this callback runs again with ItemsSource still null. That
            // second pass removes nothing, returns false and binds the filtered collection.
            if (aeDefaultClass.ListBoxItems.ItemsSource == null)
            {
                if (!aeDefaultClass.UpdateFilterItems())
                {
                    aeDefaultClass.ListBoxItems.ItemsSource = aeDefaultClass.FilterItems;
                }
            }
            else
            {
                // Once bound, later collections are shown as given, without pruning.
                aeDefaultClass.ListBoxItems.ItemsSource = aeDefaultClass.FilterItems;
            }
        }

        private void OnTextBoxKeyDown(object d, KeyEventArgs e)
        {
            // Enter adds the entry, and marking the event handled stops the key from routing
            // further.
            if (e.Key == Key.Enter)
            {
                AddNewAlarmItem();
                e.Handled = true;
            }
        }

        private void ListItemTextBlock_KeyDown(object d, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var listBoxItem = (d as Visual).GetVisualParent<ListBoxItem>();
                if (listBoxItem != null)
                {
                    var alarmAssTypeClassItem = listBoxItem.Content as GAlarmEventFilterItem;
                    if (alarmAssTypeClassItem != null)
                    {
                        // Enter in a row sets its text block back to Visible.
                        alarmAssTypeClassItem.ShowTextBlock = Visibility.Visible;
                    }
                }
            }
        }

        private void ListItemGrid_MouseDown(object d, MouseButtonEventArgs e)
        {
            // Only a double click acts here; a single click leaves the row unchanged.
            if (e.ClickCount == 2)
            {
                var listBoxItem = (d as Visual).GetVisualParent<ListBoxItem>();
                if (listBoxItem != null)
                {
                    var alarmAssTypeClassItem = listBoxItem.Content as GAlarmEventFilterItem;
                    if (alarmAssTypeClassItem != null)
                    {
                        alarmAssTypeClassItem.ShowTextBlock = Visibility.Hidden;

                        //use keyboard directionals keys for navigation on textbox
                        var textBox = listBoxItem.FindVisualChild<TextBox>();
                        // Focus is attempted only on a loaded TextBox, so the arrow keys act
                        // inside it.
                        if (textBox != null && textBox.IsLoaded)
                        {
                            textBox.Focus();
                        }
                    }
                }
            }
        }

        private void AddButton_Click(object d, RoutedEventArgs e)
        {
            AddNewAlarmItem();
        }

        private void DeleteButton_Click(object d, RoutedEventArgs e)
        {
            var listBoxItem = (d as Visual).GetVisualParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                var obsCollection = ListBoxItems.ItemsSource as PHIObservableCollectionWpf<GAlarmEventFilterItem>;
                if (obsCollection != null)
                {
                    // Selecting the row's content makes SelectedIndex give its position in the
                    // bound collection. If the content is not found, the index is -1 and nothing
                    // is removed.
                    ListBoxItems.SelectedItem = listBoxItem.Content;
                    if (ListBoxItems.SelectedIndex >= 0)
                    {
                        obsCollection.RemoveAt(ListBoxItems.SelectedIndex);
                    }
                }
            }
        }

        private void ListBoxItemTxtEdit_Click(object d, RoutedEventArgs e)
        {
            var listBoxItem = (d as Visual).GetVisualParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                var filterItem = listBoxItem.Content as GAlarmEventFilterItem;
                if (filterItem != null)
                {
                    // Unlike the double-click path, this path focuses the TextBox without checking
                    // IsLoaded.
                    filterItem.ShowTextBlock = Visibility.Hidden;

                    //use keyboard directionals keys for navigation on textbox
                    var textBox = listBoxItem.FindVisualChild<TextBox>();
                    if (textBox != null)
                    {
                        textBox.Focus();
                    }
                }
            }

        }

        private void ComboBox_SelectionChanged(object d, SelectionChangedEventArgs e)
        {
            var comboBox = d as ComboBox;
            if (comboBox != null)
            {
                // After the items source is replaced the selection falls to -1, and resetting it
                // to 0 keeps the first type name selected.
                if (comboBox.SelectedIndex == -1)
                {
                    comboBox.SelectedIndex = 0;
                }
            }
        }

        private void ListBoxItems_SelectionChanged(object d, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                // Only the first deselected entry is reset, and that is enough for the list box's
                // single selection.
                var filterItem = e.RemovedItems[0] as GAlarmEventFilterItem;
                if (filterItem != null)
                {
                    filterItem.ShowTextBlock = Visibility.Visible;
                }
            }
        }

        private void OnComboBoxSelectionChanged(object d, SelectionChangedEventArgs e)
        {
            var comboBox = d as ComboBox;
            if (comboBox != null)
            {
                var alarmItem0 = comboBox.DataContext as GAlarmEventFilterItem;
                if (alarmItem0 != null)
                {
                    // Picking a type in a row's combobox sets that row's text block back to
                    // Visible.
                    alarmItem0.ShowTextBlock = Visibility.Visible;
                }
            }
        }

        private void AddNewAlarmItem()
        {
            GAlarmEventFilterItem newAlarmItem = new GAlarmEventFilterItem();

            // An entry is added only when both header and type are non-empty. Only the header box
            // is cleared, so the next entry reuses the same type.
            if (!string.IsNullOrEmpty(TextBoxHeader.Text) && !string.IsNullOrEmpty(ComboBoxType.Text))
            {
                newAlarmItem.Header = TextBoxHeader.Text;
                newAlarmItem.Type = ComboBoxType.Text;

                FilterItems.Add(newAlarmItem);
                TextBoxHeader.Text = "";
            }

        }

        private bool UpdateFilterItems()
        {
            List<string> filterTypes = FilterTypes;
            PHIObservableCollectionWpf<GAlarmEventFilterItem> filterItems = FilterItems;

            // Entries are kept only when their Type is one of the current type names (priority or
            // level names, whichever the alarm type offers).
            if (filterItems != null && filterItems.Count > 0 && filterTypes != null && filterTypes.Count > 0)
            {
                // For example, with entries typed A, B and X, where only A and B are current
                // names, the filtered copy has 2 entries, fewer than 3.
                PHIObservableCollectionWpf<GAlarmEventFilterItem> filterCollection = new PHIObservableCollectionWpf<GAlarmEventFilterItem>(filterItems.Where((filterItem) => filterTypes.Contains(filterItem.Type)).ToList());
                if (filterCollection != null && filterCollection.Count < filterItems.Count)
                {
                    // Assigning FilterItems raises FilterItemsChanged, which binds the new
                    // collection. The true result tells callers not to rebind it themselves.
                    FilterItems = filterCollection;
                    return true;
                }
            }
            return false;
        }
    }
}
