using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
using DynamicExpresso;
using Editors;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Graphics.Objects
{
    [KnownType(typeof(SolidColorBrush))]
#if false // repeat of GAlarm.cs
    [DataContract(Name="GAlarm", Namespace = "Graphics.Objects")]
    [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GAlarm")]
#endif
    [KnownType(typeof(MatrixTransform))]
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {
        public GAlarm()
        {
            orderCombo = new GPropCombo();
            autoScrollProp = new GPropBool { Value = true };
            foregroundBrush = new GPropBrush();
            showGridLinesProp = new GPropBool();
            font = new GFont();
            esignConfig = new GEsignConfig();
            lastUpdated = DateTime.MinValue;
            itemTable = new Hashtable();
            lastVerticalOffset = -1;
            filterCombo = new GPropCombo();
            alarmDatesEdit = new GPropEditDateTime();
            configEdit = new GAlarmPropEdit();
            alarmTagsEdit = new GAlarmTagEdit();
            eventsFilterEdit = new GAlarmEventFilter();
            alarmConfiguration = new GAlarmPropertiesConfiguration();
            lineStyleBrush = new GPropBrush();
            alternatedLineStyleBrush = new GPropBrush();
            selectedLineStyleBrush = new GPropBrush();
            backgroundBrush = new GPropBrush();
            headerBackgroundBrush = new GPropBrush();
            headerForegroundBrush = new GPropBrush();
            selectedGridIndexExpr = new GExpr();
            activeUnackBrush = new GPropBrush();
            activeAckBrush = new GPropBrush();
            returnedUnackBrush = new GPropBrush();

            Size._Height = 200;
            Size._Width = 200;

            ConfigureEditors();
        }

        private void ConfigureEditors()
        {
            orderCombo.Options.Add(AlarmOrder.Date.ToString());
            orderCombo.Options.Add(AlarmOrder.Priority.ToString());
            // Index 0 is Date, so alarms are ordered by date by default; the option order must
            // match this index.
            orderCombo.SelectedIndex = 0;
            returnedUnackBrush.SelectedBrush = Brushes.Blue;
            returnedUnackBrush.ShowDynamic = Visibility.Collapsed;
            returnedUnackBrush.ShowImage = Visibility.Collapsed;
            returnedUnackBrush.OpacityVisibility = Visibility.Visible;
            lineStyleBrush.OpacityVisibility = Visibility.Visible;
            lineStyleBrush.SelectedBrush = Brushes.White;
            lineStyleBrush.ShowDynamic = Visibility.Collapsed;
            lineStyleBrush.ShowImage = Visibility.Collapsed;
            headerBackgroundBrush.ShowImage = Visibility.Collapsed;
            headerBackgroundBrush.SelectedBrush = Brushes.GhostWhite;
            headerBackgroundBrush.OpacityVisibility = Visibility.Visible;
            headerBackgroundBrush.ShowDynamic = Visibility.Collapsed;
            selectedLineStyleBrush.OpacityVisibility = Visibility.Visible;
            selectedLineStyleBrush.SelectedBrush = SystemColors.HighlightBrush;
            selectedLineStyleBrush.ShowDynamic = Visibility.Collapsed;
            selectedLineStyleBrush.ShowImage = Visibility.Collapsed;
            alternatedLineStyleBrush.ShowDynamic = Visibility.Collapsed;
            alternatedLineStyleBrush.ShowImage = Visibility.Collapsed;
            alternatedLineStyleBrush.SelectedBrush = Brushes.Beige;
            alternatedLineStyleBrush.OpacityVisibility = Visibility.Visible;
            backgroundBrush.ShowImage = Visibility.Collapsed;
            backgroundBrush.SelectedBrush = Brushes.White;
            backgroundBrush.OpacityVisibility = Visibility.Visible;
            backgroundBrush.ShowDynamic = Visibility.Collapsed;
            headerForegroundBrush.ShowImage = Visibility.Collapsed;
            headerForegroundBrush.SelectedBrush = Brushes.Black;
            headerForegroundBrush.OpacityVisibility = Visibility.Visible;
            headerForegroundBrush.ShowDynamic = Visibility.Collapsed;
            selectedGridIndexExpr.PropertyName = "Selected Grid Index";
            activeUnackBrush.SelectedBrush = Brushes.Red;
            activeUnackBrush.OpacityVisibility = Visibility.Visible;
            activeUnackBrush.ShowDynamic = Visibility.Collapsed;
            activeUnackBrush.ShowImage = Visibility.Collapsed;
            activeAckBrush.SelectedBrush = Brushes.Green;
            activeAckBrush.OpacityVisibility = Visibility.Visible;
            activeAckBrush.ShowDynamic = Visibility.Collapsed;
            activeAckBrush.ShowImage = Visibility.Collapsed;
            foregroundBrush.ShowImage = Visibility.Collapsed;
            foregroundBrush.HideBrush = true;
            foregroundBrush.SelectedBrush = Brushes.Black;
            foregroundBrush.OpacityVisibility = Visibility.Visible;
            foregroundBrush.ShowDynamic = Visibility.Collapsed;
            // E-signature starts off; Ack only asks for a signature once this is enabled.
            esignConfig.HasEsign = false;
            alarmConfiguration.setDefaults();
        }
#if false // repeat of GAlarm.2.3.cs (RefreshAlarm, which its callers now name)
        void DispatchAlarmUpdate(VMAlarm a)
        {
            // Updates are dropped silently until the grid's events, an alarm and a dispatcher all
            // exist.
            if (alarmEvents == null || a == null || dispatcher == null) return;

            // Invoke blocks the calling thread until the UI thread has run the handlers, and the
            // alarm's LockAccess stays held while they run.
            dispatcher.Invoke(() =>
            {
                lock (a.LockAccess)
                {
                    if (AlarmSelected != null)
                        AlarmSelected(a);
                }

            });
        }
#endif

        private void OnSelectionChanged(object a, RoutedEventArgs b)
        {
            try
            {
                // With no selection the cast yields null, .Row throws, and the catch logs a
                // warning.
                var f = ((DataRowView)alarmGrid.SelectedItem).Row;
                // Refreshes only for rows registered in itemTable; an unknown row is logged as an
                // error.
                if (itemTable[f] != null)
                    alarmGrid.Items.Refresh();
                else
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Alarms, "Hash table key not found for the selected Row");
            }
            catch (Exception e1)
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Alarms, e1.Message, e1);
            }
        }
        private void OnGridClickOutsideRow(object a, MouseButtonEventArgs b)
        {
            // Clicks on headers or on empty grid space land outside any row and clear the
            // selection.
            if (!(ItemsControl.ContainerFromElement((DataGrid)a, b.OriginalSource as DependencyObject) is DataGridRow)) { DeselectLines(); }
        }


        private void OnRowMouseUp(object a, MouseButtonEventArgs b)
        {
            var h = ItemsControl.ContainerFromElement((DataGrid)a, b.OriginalSource as DependencyObject) as DataGridRow;

            if (h != null)
            {
                // Releasing the mouse over the row that is already selected acknowledges it. A
                // null commentary lets the e-signature or commentary prompt run.
                if (h.Item.Equals(alarmGrid.SelectedItem))
                    Ack(null);
            }
        }
        public void Ack(string commentary)
        {
            bool ed;
            VMAlarm alarm;

            // Acknowledging only happens when AlarmType is at index 0; any other index makes Ack
            // do nothing.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                ed = true;
            else
                ed = false;

            alarm = alarmGrid.SelectedItem as VMAlarm;
            // With nothing selected, or a selection that is not a VMAlarm, nothing happens.
            if (!((alarm != null) && (ed))) return;

            // An e-signature is required only for an alarm not already in ON_ACK, and only when
            // auditing is on and this object has e-signature enabled. Cancelling the signature
            // window returns without acknowledging.
            if ((alarm.AlarmStateEnum != EnumAlarmState.ActiveAck) && ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                // Set before the window opens so the signature records which tag and alarm type it
                // covers, e.g. "Tank1 - HI".
                esignConfig.ValueParam = $"{alarm.TagName} - {alarm.AlarmType.ToString()}";

                if (!Graphics.Helpers.EsignHelper.ShowEsignWindow(this, commentary)) return;

                // The signature's commentary replaces any passed in, but only when commentaries
                // are enabled.
                if (AlarmConfiguration.EnableCommentary.Value)
                    commentary = Graphics.Helpers.EsignHelper.EsignCommentary;
            }
            else if ((commentary == null) && (AlarmConfiguration.EnableCommentary.Value))
            {
                // No prompt for an alarm already in ON_ACK or NORM; it is acknowledged without a
                // commentary. Cancelling the dialog aborts the acknowledgement.
                if ((alarm.AlarmStateEnum != EnumAlarmState.ActiveAck) && (alarm.AlarmStateEnum != EnumAlarmState.None))
                {
                    CommentaryAckDlg d = new CommentaryAckDlg();
                    if (!(bool)d.ShowDialog()) return;

                    // An alarm whose Ack flag is already set keeps a null commentary even after
                    // the dialog.
                    if (!alarm.Ack.ValueBool)
                        commentary = d.Commentary;
                }
            }

            // A null or empty commentary is never sent. The commentary reaches the service before
            // doAck runs.
            if (!string.IsNullOrEmpty(commentary))
                alarmServiceClient.SetCommentary(alarm.TagName, alarm.Type, commentary);

            alarm.doAck(commentary);
        }
    }
}
