/*
 * Event handlers for a property-grid user control that edits the entries of a combo box item and
 * the list of multi-tag viewer items. The combo handlers start at the sender, walk up to the
 * enclosing Grid and back down to its first ListBox, then reorder, delete or start editing entries
 * in the GItemComboBox bound as the Grid's DataContext. Reordering combo entries is wrapped in
 * begin/end property-change notifications. Moving viewer items sets MTVConfiguration.IsMoving
 * around the removal and calls OnItemMoving and then OnItemMoved. PropertyChanged subscriptions
 * are kept in a backing field updated with compare-exchange loops.
 */
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.InterfacesWpf;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for MTVConfig.xaml
    /// </summary>
    public partial class MTVConfig : UserControl, INotifyPropertyChanged, IPGUserControl
    {
        /// <summary>
        /// Swaps the selected combo entry with the one above it. Indices are read from the
        /// ListBox's ItemsSource and applied to ItemsForComboBox.
        /// </summary>
        private void MoveComboBoxItem(object sender, RoutedEventArgs e)
        {
            var grid = WPFHelper.GetVisualParent<Grid>(sender as Visual);
            var combobox = WPFHelper.FindVisualChild<ListBox>(grid);
            if (combobox.SelectedItem == null) return;
            var a = combobox.ItemsSource as ObservableCollection<KeyValuePair<int, GItemComboBoxItem>>;
            var currentIndex = a.IndexOf((KeyValuePair<int, GItemComboBoxItem>)combobox.SelectedItem);
            // Index 0 (already first) or -1 (not found) leaves the list unchanged.
            if (currentIndex <= 0) return;

            var item = (GItemComboBox)grid.DataContext;
            var selected = (KeyValuePair<int, GItemComboBoxItem>)combobox.SelectedItem;
            var tempItem = a[currentIndex - 1];
            Utils.Events.RaiseBeginPropertiesChanged(true);
            // Both entries are removed, then reinserted in swapped order. With the selection at 3:
            // the entries at 2 and 3 are removed, selected goes in at 2 and tempItem at 3.
            item.ItemsForComboBox.Remove(selected);
            item.ItemsForComboBox.Remove(tempItem);
            item.ItemsForComboBox.Insert(currentIndex - 1, selected);
            item.ItemsForComboBox.Insert(currentIndex, tempItem);
            Utils.Events.RaiseEndPropertiesChanged(true);
            // Reselects the entry at the upper position so the selection follows the moved entry.
            combobox.SelectedItem = a[currentIndex - 1];
        }

        /// <summary>
        /// F2 on a list item turns on editing for that entry. Delete removes the selected entry and
        /// selects the entry now at the same index, or the previous one if the last entry was
        /// removed.
        /// </summary>
        private void OnComboItemKeyDown(object sender, KeyEventArgs e)
        {
            var grid = WPFHelper.GetVisualParent<Grid>(sender as Visual);
            var combobox = WPFHelper.FindVisualChild<ListBox>(grid);

            if (e.OriginalSource is ListBoxItem)
            {
                if (e.Key == Key.F2)  // activate editing
                {
                    var a = (KeyValuePair<int, GItemComboBoxItem>)(((ListBoxItem)e.OriginalSource).DataContext);
                    a.Value.IsEditing = true;
                    // If the item has no TextBox, IsEditing stays set but nothing gets focus.
                    var textBox = WPFHelper.FindVisualChild<TextBox>(e.OriginalSource as Visual);
                    if (textBox == null) return;
                    textBox.Focus();
                    textBox.CaretIndex = 0;
                    return;
                }
            }

            if (e.Key == Key.Delete) // Delete item from combobox
            {
                if (combobox.SelectedItem == null) return;
                var item = (GItemComboBox)grid.DataContext;
                var items = combobox.ItemsSource as ObservableCollection<KeyValuePair<int, GItemComboBoxItem>>;
                var a = (KeyValuePair<int, GItemComboBoxItem>)combobox.SelectedItem;
                var currentIndex = items.IndexOf(a);
                item.ItemsForComboBox.Remove(a);
                combobox.Items.Refresh();
                // Example: with three entries, deleting index 2 leaves a count of 2, so 2 < 2
                // fails and items[1] is selected. Deleting the only entry leaves nothing selected.
                if (currentIndex < item.ItemsForComboBox.Count)
                    combobox.SelectedItem = items[currentIndex];
                else if (item.ItemsForComboBox.Count > 0)
                    combobox.SelectedItem = items[currentIndex - 1];
            }
        }

        /// <summary>
        /// On each resize, copies the ScreenTagDic of the GMultiTagViewer behind the property item
        /// into the TagPicker. The casts throw if the DataContext is not a CustomPropertyItem.
        /// </summary>
        private void OnTagPickerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            switch (sender)
            {
                case null: return;
            }
            var item = ((CustomPropertyItem)((PropertyItem)((FrameworkElement)sender).DataContext)).Value as GMultiTagViewer;
            if (item == null) return;
            var tagPicker = (Editors.Controls.TagPicker)sender;
            tagPicker.ScreenTagsDictionary = item.ScreenTagDic;
        }

        /// <summary>
        /// Each accessor reads the handler, builds the new delegate and stores it only if the field
        /// still holds the value read. Otherwise it retries with the newer value, so concurrent
        /// subscribers are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                var current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (propertyChangedHandler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                propertyChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Switches the parent TabControl to its second tab and notifies bindings of
        /// DynamicColorsVisibility.
        /// </summary>
        private void OnTabMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tabControl = WPFHelper.GetVisualParent<TabControl>(sender as Visual);
            if (tabControl == null)
                return;
            tabControl.SelectedIndex = 1;

            RaisePropertyChanged("DynamicColorsVisibility");
        }

        /// <summary>
        /// Moves the selected viewer item one position up or down. Example: with four items and
        /// index 3 selected, Down gives 4, which is not below the count, so nothing moves.
        /// </summary>
        private void MoveItem(EnumDestinationItem dest)
        {
            int selectItem;
            var selectedItem = ItemsList.SelectedValue as MultiTagViewerItem;
            var currentIndex = ItemsList.SelectedIndex;

            if (dest == EnumDestinationItem.Up)
                selectItem = currentIndex - 1;
            else
                selectItem = currentIndex + 1;

            if (selectItem > -1)
            {
                var observableItem = ItemsList.ItemsSource as PHIObservableCollectionWpf<MultiTagViewerItem>;
                if (selectedItem == null)
                    return;
                if (!(selectItem < observableItem.Count)) return;

                // IsMoving is true only during the removal and OnItemMoving, and is cleared before
                // the insert.
                MTVConfiguration.IsMoving = true;
                observableItem.Remove(selectedItem);
                MTVConfiguration.OnItemMoving();
                MTVConfiguration.IsMoving = false;
                observableItem.Insert(selectItem, selectedItem);
                MTVConfiguration.OnItemMoved();

                ItemsList.SelectedIndex = selectItem;
            }
        }
    }
}
