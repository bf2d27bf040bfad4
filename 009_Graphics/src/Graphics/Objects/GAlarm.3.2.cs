using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using DynamicExpresso;
using Graphics.Helpers;
using Graphics.Objects.ViewModel;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace Graphics.Objects
{  
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Alarm actions
        public void AcknowledgeSelected(string commentary)
        {
            // Only the first alarm view type (index 0) allows acknowledging a single selected
            // alarm; any other view leaves this method without effect.
            bool isCommonAlarm = alarmConfiguration.AlarmType.SelectedIndex == 0 ? true : false;

            VMAlarm alarm = alarmGrid.SelectedItem as VMAlarm;

            if (alarm == null || !isCommonAlarm)
                return;

            if (alarm.AlarmStateEnum != EnumAlarmState.ActiveAck && ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                Graphics.Objects.Properties.GEsignConfig ge = _Esign;
                ge.ValueParam = alarm.TagName + " - " + alarm.AlarmType.ToString();

                // A refused or cancelled signature aborts the acknowledgement before any
                // commentary is stored or the alarm is acked.
                if (!EsignHelper.ShowEsignWindow(this, commentary))
                    return;

                // With commentary enabled, the text entered in the signature window replaces the
                // caller's commentary, even a non-null one.
                if (AlarmConfiguration.EnableCommentary.Value)
                    commentary = EsignHelper.EsignCommentary;
            }
            else if (commentary == null && AlarmConfiguration.EnableCommentary.Value
                && alarm.AlarmStateEnum != EnumAlarmState.ActiveAck && alarm.AlarmStateEnum != EnumAlarmState.None)
            {
                CommentaryAckDlg dlg = new CommentaryAckDlg();
                if (dlg.ShowDialog() != true)
                    return;
                else
                {
                    // The dialog text is kept only for an alarm not yet acknowledged; for one
                    // already acked, commentary stays null and nothing is stored.
                    if (alarm.Ack.ValueBool == false)
                        commentary = dlg.Commentary;
                }
            }

            // Commentary is sent before doAck so it is recorded even when the ack itself changes
            // the alarm's state.
            if (!string.IsNullOrEmpty(commentary))
                alarmServiceClient.SetCommentary(alarm.TagName, alarm.Type, commentary);

            alarm.doAck(commentary);
        }

#if false // repeat of GAlarm.3.cs
        public void AckAll(string commentary)
        {
            IList<IOrderedAlarmEvent> alarms = alarmGrid.ItemsSource as IList<IOrderedAlarmEvent>;

            if (ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                // ValueParam is rebuilt from empty so that each entry reads "tag - type;" for
                // exactly the listed alarms, e.g. "T1 - High;T2 - Low;".
                _Esign.ValueParam = "";

                foreach (object item in alarms)
                {
                    VMAlarm alarm = item as VMAlarm;
                    if (alarm != null)
                    { 
                        _Esign.ValueParam = _Esign.ValueParam + alarm.TagName + " - " + alarm.AlarmType.ToString() + ";";
                    }
                }

                if (!EsignHelper.ShowEsignWindow(this, ""))
                    return;

                // A commentary given by the caller wins over the one typed in the signature
                // window.
                if (commentary == null)
                    commentary = EsignHelper.EsignCommentary;
            }

            // Items that are not VMAlarm are skipped without being acknowledged.
            foreach (object item in alarms)
            {
                VMAlarm alarm = item as VMAlarm;
                if (alarm != null)
                {
                    if (!string.IsNullOrEmpty(commentary))
                        alarmServiceClient.SetCommentary(alarm.TagName, alarm.Type, commentary);

                    alarm.doAck(commentary);
                }
            }
        }
#endif


        #endregion

        #region Alarm list
        /// <summary>
        /// The existing collection is reused and emptied instead of replaced, so bindings to
        /// alarmEvents keep working.
        /// </summary>
        private void RefreshAlarmList()
        {
            if (alarmEvents == null)
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();
            else
                DisposeAndClearAlarms();

            int alarmType = alarmConfiguration.AlarmType.SelectedIndex;

            // Index 3 appears in both tests, so it restarts polling and refresh together.
            if (alarmType == 1 || alarmType == 3)
                RestartPolling(true);

            if (alarmType == 2 || alarmType == 3)
            {
                // PendingDate is cleared before the refresh restarts, so no earlier pending date
                // carries into the new list.
                PendingDate = null;
                RestartRefresh(true);
            }
        }

        private void DisposeAndClearAlarms()
        {
            if (alarmEvents == null)
                return;

            lock (alarmEvents)
            {
                // Each event is disposed before Clear, as Clear only drops the references.
                for (int i = 0; i < alarmEvents.Count; i++)
                {
                    IDisposable disposable = alarmEvents[i] as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }

                alarmEvents.Clear();
            }
        }

        #endregion

        #region Dates
        bool FillTagNameCB(string strTag)
        {
            if (strTag.Equals(StringTable.AlamDatesNow))
            {
                if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                    SubscribeAlarmTags(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                alarmConfiguration.AlarmDates.IndexCBStart = 2;
                SetAbsolutStartDate(DateTime.Now);
                return true;
            }

            if (FindTag(strTag) == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.GRAPHICS, StringTable.AlarmDateError);
                return false;
            }

            // The old start-date tag is unsubscribed while its name is still stored, before it is
            // overwritten below.
            if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                SubscribeAlarmTags(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);

            // Index 1 selects a tag as start date; index 2, set above, selects now.
            alarmConfiguration.AlarmDates.IndexCBStart = 1;
            alarmConfiguration.AlarmDates.TagNameStartDate = strTag;

            SubscribeAlarmTags(engine, true, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);

            RefreshAlarmList();
            return true;
        }

        #endregion
    }
}
