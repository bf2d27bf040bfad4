/*
 * Removes the alarms selected in the list after the user confirms. An empty selection only shows a
 * notice, and answering No changes nothing. Each removal is recorded in the undo history, and the
 * removals are grouped so they undo together. The document is then marked dirty.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AlarmsEditor.Controls;
using ConfigSuite;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.MockHelper;
using WPFHelpers.DataVirtualization;

namespace AlarmsEditor
{
    #region AlarmView class
    /// <summary>
    /// Interaction logic for AlarmView.xaml
    /// </summary>
    public partial class AlarmView : ScrollViewer, Editors.IView, Editors.ISelectable, IDisposable
    {
        #region RemoveSelectedAlarms method
        private void RemoveSelectedAlarms()
        {
            var oVisualItemsControl = (AlarmsListBox.ItemsSource as VirtualizingCollection<AlarmItemWrapper>);

            if (AlarmsListBox.SelectedItems.Count <= 0)
            {
                // The notice is owned by the list's window when there is one, and is shown without
                // an owner otherwise.
                if(Window.GetWindow(this.AlarmsListBox) != null)
                    Mock.notification.Show(Window.GetWindow(this.AlarmsListBox), StringTable.Alarm_SelectOne, StringTable.Notification, MessageBoxButton.OK);
                else
                    Mock.notification.Show(StringTable.Alarm_SelectOne);

                return;
            }
            if (Mock.notification.Show(Window.GetWindow(this.AlarmsListBox), StringTable.RemoveAlarm_Confirm_Text, StringTable.RemoveAlarm_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            var oIList = AlarmsListBox.SelectedItems;
            if (oVisualItemsControl != null)
            {
                // The Begin/End pair groups every removal in this pass into a single undo step.
                undoHistory.BeginCompoundDo();
                // The loop walks the selection from its last entry to its first.
                for (int nLCV = oIList.Count-1; nLCV >= 0 ; nLCV--)
                {                
                    var IAlarmWrapper = oIList[nLCV] as DataWrapper<AlarmItemWrapper>;
                    // The position is looked up again on each pass because every earlier RemoveAt
                    // shifts later items down by one.
                    IAlarmWrapper.Index = oVisualItemsControl.IndexOf(IAlarmWrapper);

                    // If the position is not below Count, the last item is removed instead: with
                    // Count 5 and index 5, RemoveAt(4) runs.
                    if(oVisualItemsControl.Count > IAlarmWrapper.Index)
                        oVisualItemsControl.RemoveAt(IAlarmWrapper.Index);
                    else
                        oVisualItemsControl.RemoveAt(oVisualItemsControl.Count - 1);

                    // The memento keeps both the index and the wrapper, so undoing can put the
                    // item back at that position.
                    undoHistory.Do(new RemoveItemMemento(IAlarmWrapper.Index, IAlarmWrapper));
                }
                undoHistory.EndCompoundDo();
            }
            document.IsDirty = true;
        }
        #endregion
    }
    #endregion
}
