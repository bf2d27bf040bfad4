/*
 * Handles the alarm control's UI events. The edit-types dialog can replace enumerationNames, which
 * is followed by a view and selection refresh. Expand and collapse pass a flag to
 * ApplyGridViewSelection. Selection changes in the grid or a list box go to SetSelectedAlarm, and
 * list-box choices are also mirrored into the grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        private void OnPropertyChanged(string info)
        {
            // The event is raised only when a handler is subscribed, so a control with no
            // listeners raises nothing.
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(info));
        }
        private void OnEditTypesClick(object sender, RoutedEventArgs e)
        {
            FilterTypeDlg dialog = new FilterTypeDlg(enumerationNames);
            bool? result = dialog.ShowDialog();
            // A null or false dialog result means cancel, so the current enumerationNames stay
            // unchanged.
            if (!result.HasValue || !result.Value)
            {
                return;
            }
            enumerationNames = dialog.SelectedTypes;
            View.Refresh();
            RefreshSelection();
        }
        private void OnExpandClick(object sender, RoutedEventArgs e)
        {
            ApplyGridViewSelection(true);
        }
        private void OnCollapseClick(object sender, RoutedEventArgs e)
        {
            ApplyGridViewSelection(false);
        }
        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while isReady is true.
            if (isReady)
            {
                return;
            }
            // Selection events that bubble up from nested controls are skipped, so only gridTags'
            // own changes update the alarm.
            if (e.OriginalSource != gridTags)
            {
                return;
            }
            SetSelectedAlarm(SelectedItem);
        }
        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isReady)
            {
                return;
            }
            if (e.OriginalSource != sender)
            {
                return;
            }
            if (!(sender is ListBox listBox))
            {
                return;
            }
            // With no selection, or a selected entry that is not a TagAlarmItem, item is null, and
            // null is passed to both calls.
            TagAlarmItem item = listBox.SelectedItem as TagAlarmItem;
            SetSelectedAlarm(item);
            SyncGridSelection(item);
        }
    }
}
