/*
 * Handles the UI events of the multi-tag viewer configuration control: focusing a requested tag or
 * column, dropping a tree item into the items list, adding and moving columns, and inline editing
 * and styling of bound text fields. UpdateTreeItemHighlight stores the TreeViewItem from the
 * routed event in hoveredTreeItem, and ItemsList_Drop reads that field, so a drop does nothing
 * until that handler has run. Inline editing toggles IsEditing on the bound GItemComboBoxItem: a
 * double-click turns it on, and Enter, Escape or losing focus turn it off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Editors.Controls.Validation;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class MTVConfig : UserControl, INotifyPropertyChanged, IPGUserControl
    {
        /// <summary>
        /// A null or empty aux selects the grid tab and returns the tag viewer; any other aux
        /// selects the columns tab, selects the column whose ItemID equals id, and returns null, so
        /// callers must handle a null element.
        /// </summary>
        public System.Windows.FrameworkElement FocusTag(Guid id, string aux)
        {
            if(string.IsNullOrEmpty(aux))
            {
                this.tbiGrid.Focus();
                return this.mtvTag;
            }

            this.tbiColumns.Focus();
            foreach (MultiTagViewerItem item in this.cbColumnItems.Items)
            {
                if (item.ItemID == id)
                {
                    this.cbColumnItems.SelectedItem = item;
                    // Stops at the first match; if no column matches, the current selection stays
                    // as it was.
                    break;
                }
            }
            return null;
        }

        private void ItemsList_Drop(object sender, RoutedEventArgs e)
        {
            if (this.hoveredTreeItem == null)
                return;
            // Only leaf nodes with no child items are dropped; branch nodes are ignored.
            if (this.hoveredTreeItem.Items.Count != 0) return;

            MultiTagViewerItem mtvItem = new MultiTagViewerItem(this.hoveredTreeItem);
            // The new item takes the configuration's current data source type before CanDrop
            // checks whether it fits.
            mtvItem.DataSourceType = MTVConfiguration.DataSourceType;

            //Test if this item can be added
            if (this.MTVConfiguration.CanDrop(mtvItem) == false)
            {
                //The actual Data Type is different from the already existing,
                //you need to remove all the Tags
                Logger.Log(LogLevel.MessageSeverity.ERROR, StringTable.MTV_Error_DiferrentDimension);
                return;
            }

            // The cast expects the ItemsSource to be this collection type; adding to it updates
            // the bound list, and the new item is then focused and selected.
            PHIObservableCollectionWpf<MultiTagViewerItem> list = this.ItemsList.ItemsSource as PHIObservableCollectionWpf<MultiTagViewerItem>;

            list.Add(mtvItem);

            this.ItemsList.Focus();
            this.ItemsList.SelectedItem = mtvItem;
        }

        private void OnApplyClicked(object sender, RoutedEventArgs e)
        {
            AddNewColumn();
        }

        private void OnDestinationFirstClicked(object sender, RoutedEventArgs e)
        {
            MoveItem(EnumDestinationItem.Up);
        }

        private void OnDestinationSecondClicked(object sender, RoutedEventArgs e)
        {
            MoveItem(EnumDestinationItem.Down);
        }

        private void UpdateTreeItemHighlight(object sender, RoutedEventArgs e)
        {
            var treeViewItem = e.OriginalSource as TreeViewItem;
            if (treeViewItem == null)
                return;

            // Clearing the local Background and Foreground values on the previously stored item
            // lets it fall back to its styled colours; the same item hovered again is left
            // unchanged.
            if (this.hoveredTreeItem != null && this.hoveredTreeItem != treeViewItem)
            {
                this.hoveredTreeItem.ClearValue(Control.BackgroundProperty);
                this.hoveredTreeItem.ClearValue(Control.ForegroundProperty);
            }
            this.hoveredTreeItem = treeViewItem;
        }

        private void doubleTBSSkipAny_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2)
                return;
            if (!(sender is System.Windows.Controls.TextBlock))
                return;

            // The TextBlock's DataContext is a dictionary entry, and IsEditing is set on its value
            // before the TextBox under the TextBlock's parent is looked up.
            var textBlock = (System.Windows.Controls.TextBlock)e.OriginalSource;
            var item = (KeyValuePair<int, GItemComboBoxItem>)textBlock.DataContext;
            item.Value.IsEditing = true;

            System.Windows.Controls.TextBox targetTextBox = WPFHelper.FindVisualChild<System.Windows.Controls.TextBox>(textBlock.Parent as System.Windows.Media.Visual);
            if (targetTextBox == null)
                return;

            targetTextBox.Focus();
            // The TextBox found among the parent's visual children gets focus with the caret
            // placed at the start.
            targetTextBox.CaretIndex = 0;

            // Marking the event handled stops the double-click from reaching further handlers.
            e.Handled = true;
        }

        private void doubleTBSSkipAny_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Escape)
                return;

            if (sender is System.Windows.Controls.TextBox)
            {
                // Pushes the typed text to the bound source explicitly before editing ends, for
                // both Enter and Escape.
                var bindingExpression = System.Windows.Data.BindingOperations.GetBindingExpression((System.Windows.DependencyObject)((System.Windows.Controls.TextBox)sender), System.Windows.Controls.TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                var data2 = ((System.Windows.Controls.TextBox)sender).DataContext as KeyValuePair<int, GItemComboBoxItem>?;
                data2.Value.Value.IsEditing = false;
            }
        }

        private void tbTemplateSkipAny_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                var data = ((System.Windows.Controls.TextBox)sender).DataContext as KeyValuePair<int, GItemComboBoxItem>?;
                // Losing focus also ends editing, but without the explicit source update done on
                // Enter or Escape.
                data.Value.Value.IsEditing = false;
            }
        }

        private void OnPhiTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var control = sender as PhiTextBox;
            if (control == null)
                return;
            var data = control.DataContext as GItemLogic;
            if (data == null)
                return;
            ApplyValidationStyle(data, control);
        }

        private void ApplyValidationStyle(GItemLogic data, PhiTextBox control)
        {
            if (data == null || control == null)
                return;

            // An item with errors gets a red border 1.5 wide and clears the static
            // ValidateScriptTag flag, which is not set back here; a valid item gets a transparent
            // zero-width border and its Code as tooltip.
            if(data.HasError)
            {
                control.BorderBrush = System.Windows.Media.Brushes.Red;
                control.BorderThickness = new Thickness(1.5);

                TagsValidationRules.ValidateScriptTag = false;
            }
            else
            {
                control.BorderBrush = System.Windows.Media.Brushes.Transparent;
                control.BorderThickness = new Thickness(0);
                control.ToolTip = data.Code;
            }
        }
    }
}
