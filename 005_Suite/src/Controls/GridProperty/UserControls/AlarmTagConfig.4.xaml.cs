/*
 * Manages a list of alarm items shown in the lsbItems ListBox. Each item has an inline tag picker
 * that opens and closes through its ShowTagPicker visibility, and the F2, Escape and Edit button
 * actions and selection changes drive it. Delete removes the selected item from the bound
 * collection. A separate general picker, oTagPickerGeral, adds new items by handing currentItem to
 * ApplyItemChanges. OnTagPickerPreviewKeyDown and OnTagValidate coordinate through the shared
 * fields isPickerOpen and groupFilter. Most handlers return early unless CanEditItems() allows
 * editing.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Editors.Controls;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class AlarmTagConfig : UserControl, IPGUserControl
    {
        /// <summary>
        /// Collapses the picker of the item that just lost selection, so an open picker doesn't
        /// stay on a row that is no longer selected. If the selection is cleared (SelectedIndex
        /// -1), nothing is collapsed.
        /// </summary>
        private void OnItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lstBox = sender as ListBox;
            if (lstBox != null && lstBox.SelectedIndex >= 0)
            {
                if (e.RemovedItems.Count > 0)
                {
                    // Only the first removed item is checked, which matches single selection.
                    var alarmItemOld = e.RemovedItems[0] as GAlarmItem;
                    if (alarmItemOld != null)
                    {
                        if (alarmItemOld.ShowTagPicker == Visibility.Visible)
                            alarmItemOld.ShowTagPicker = Visibility.Collapsed;
                    }
                }
            }
        }

        private void lsbItems_KeyUp(object sender, KeyEventArgs e)
        {
            // When editing is disallowed, Delete and F2 are swallowed, but Escape still falls
            // through so an open picker can be closed.
            if (!CanEditItems() && (e.Key == Key.Delete || e.Key == Key.F2))
            {
                e.Handled = true;
                return;
            }

            GAlarmItem? alarmItem;
            switch (e.Key)
            {
                case Key.Delete:
                    alarmItem = lsbItems.SelectedItem as GAlarmItem;
                    // Delete is ignored while the item's picker is visible, so the key doesn't
                    // remove the item being edited.
                    if (alarmItem == null || alarmItem.ShowTagPicker == Visibility.Visible)
                        return;

                    DeleteItem(lsbItems);
                    return;

                case Key.F2:
                    alarmItem = lsbItems.SelectedItem as GAlarmItem;
                    if (alarmItem != null)
                        alarmItem.ShowTagPicker = Visibility.Visible;
                    return;

                case Key.Escape:
                    alarmItem = lsbItems.SelectedItem as GAlarmItem;
                    if (alarmItem != null && alarmItem.ShowTagPicker == Visibility.Visible)
                        alarmItem.ShowTagPicker = Visibility.Collapsed;
                    return;

                default:
                    return;
            }
        }

        private void DeleteItem(ListBox lstBox)
        {
            if (!CanEditItems())
                return;

            var itemSelected = lstBox.SelectedItem as GAlarmItem;
            // Removal only works when ItemsSource is an ObservableCollection<GAlarmItem>. With any
            // other source, the list is left unchanged.
            if (lstBox.ItemsSource is not ObservableCollection<GAlarmItem> items)
                return;
            if (itemSelected == null)
                return;
            items.Remove(itemSelected);
        }

        private void OnItemsPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs only when a picker becomes visible. It loads the screen tag dictionary from the
        /// picker's DataContext and the selected item's current name, then focuses the picker and
        /// selects its text.
        /// </summary>
        private void oTagPickerGeral_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!CanEditItems())
                return;

            if (sender is TagPicker)
            {
                var tagPicker = (TagPicker)sender;

                if (!(lsbItems.SelectedItem is GAlarmItem))
                    return;

                if (!(bool)e.NewValue)
                    return;

                if (tagPicker.DataContext is ScreenTagDic)
                {
                    var dict = ((ScreenTagDic)tagPicker.DataContext).ScreenTagDic;

                    if (dict != null)
                        tagPicker.ScreenTagsDictionary = dict;
                }

                var itemSelected = ((GAlarmItem)lsbItems.SelectedItem);
                tagPicker.NameTag = itemSelected.TagName;

                // Forces layout and the template to be built, so focus and text selection can
                // reach the picker's inner parts.
                tagPicker.UpdateLayout();
                tagPicker.ApplyTemplate();
                tagPicker.GetFocus();
                tagPicker.SelectAllText();
            }
        }

        /// <summary>
        /// Reads the name typed into the selected row's picker, which is found by walking that row
        /// container's visual tree. Empty or unchanged names are skipped.
        /// </summary>
        private void CommitTagName()
        {
            if (!CanEditItems())
                return;

            var alarmItem = lsbItems.SelectedItem as GAlarmItem;
            if (alarmItem == null)
                return;

            var listBoxItem = MockHelper.Mock.ContainerFromIndex(lsbItems.ItemContainerGenerator, lsbItems.SelectedIndex, true) as ListBoxItem;
            listBoxItem!.UpdateLayout();
            listBoxItem.ApplyTemplate();
            var tagPicker = WPFHelper.FindVisualChild<TagPicker>(listBoxItem);
            if (tagPicker == null)
                return;

            if (string.IsNullOrEmpty(tagPicker.NameTag))
                return;

            if (tagPicker.NameTag == ((GAlarmItem)lsbItems.SelectedItem).TagName)
                return;

            var text2 = tagPicker.NameTag;
            // Duplicate check, for example with items "A" and "B", "A" selected and "B" typed: "B"
            // matches, so an error is logged, the name stays "A" and the picker stays open.
            foreach (GAlarmItem listItem in lsbItems.Items)
                if (listItem.TagName == text2)
                    if (((GAlarmItem)lsbItems.SelectedItem).TagName != text2)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                            string.Format(StringTable.Alarm_Edit_SameName, text2));
                        return;
                    }

            ((GAlarmItem)lsbItems.SelectedItem).TagName = tagPicker.NameTag;
            alarmItem.ShowTagPicker = Visibility.Collapsed;
        }

        /// <summary>
        /// Enter adds an item only when the typed text equals the groupFilter stored by
        /// OnTagValidate. Otherwise it sets isPickerOpen so the next OnTagValidate adds it. Any
        /// other key clears isPickerOpen.
        /// </summary>
        private void OnTagPickerPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!CanEditItems())
                return;

            switch (e.Key)
            {
                case Key.Return:
                    var visualChild = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                    if (visualChild == null)
                        return;

                    // "@" characters are stripped, so "@Pump1" becomes "Pump1".
                    var text = oTagPickerGeral.NameTag == null ? "" : oTagPickerGeral.NameTag.Replace("@", "");
                    if (string.IsNullOrEmpty(groupFilter) || text != groupFilter)
                    {
                        isPickerOpen = true;
                        return;
                    }

                    // The new item is handed to ApplyItemChanges through the currentItem field.
                    // Clearing groupFilter makes a repeated Enter with the same text set
                    // isPickerOpen instead of adding again.
                    currentItem = new GAlarmItem();
                    currentItem.TagName = text;
                    ApplyItemChanges(false);
                    groupFilter = "";
                    break;
                default:
                    isPickerOpen = false;
                    break;
            }
        }

        /// <summary>
        /// If isPickerOpen is not set, the text is only remembered as groupFilter for the Enter
        /// key. Otherwise non-empty text becomes a new item, and the flag is reset in either case.
        /// </summary>
        private void OnTagValidate()
        {
            if (!CanEditItems())
                return;

            var text = oTagPickerGeral.NameTag == null ? "" : oTagPickerGeral.NameTag.Replace("@", "");
            if (!isPickerOpen)
            {
                groupFilter = text;
                return;
            }

            // After adding, the picker's text box is emptied so the next entry starts blank.
            if (text.CompareTo("") != 0)
            {
                currentItem = new GAlarmItem();
                currentItem.TagName = text;
                ApplyItemChanges(false);
                ((TagAutoCompleteBox)WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral)).TextBox.Text = "";
            }

            isPickerOpen = false;
        }

        /// <summary>
        /// The button's Tag holds its item. Selecting it first makes the handlers that read
        /// SelectedItem act on it, and the selection change collapses the previous item's picker.
        /// </summary>
        private void EditItem(object sender, RoutedEventArgs e)
        {
            if (!CanEditItems())
                return;

            var alarmItem = ((Button)sender).Tag as GAlarmItem;
            if (alarmItem == null)
                return;
            var num = lsbItems.Items.IndexOf(alarmItem);
            if (num <= -1)
                return;
            lsbItems.SelectedIndex = num;
            var item = lsbItems.SelectedItem as GAlarmItem;
            if (item == null)
                return;

            item.ShowTagPicker = Visibility.Visible;
        }
    }
}
