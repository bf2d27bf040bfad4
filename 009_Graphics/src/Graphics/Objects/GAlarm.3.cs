/*
 * Acknowledges the alarms shown in the grid and changes the start and end dates of the alarm
 * query. A date can be set from a DateTime, from a string that parses as a date, from the "now"
 * text or from a tag name. Each date path first releases any tag that the date was bound to
 * (selector index 1), then stores the new selector and value, and finally calls
 * galarmConfigSetProperty. That method empties the result list and, depending on the alarm type
 * index, restarts blinking or periodic receiving.
 */
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Windows;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using System.Windows.Controls;
using WPFHelpers.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ConfigSuite;
using System.CodeDom;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Clients;
using Graphics.Objects.Properties;
using ConfigSuite.Security;
using Graphics.Helpers;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Ack all the alarms shown in the result table.
        /// </summary>
        public void AckAll(string commentary)
        {
            // If ItemsSource is not an IList<IOrderedAlarmEvent>, items is null.
            var items = alarmGrid.ItemsSource as IList<IOrderedAlarmEvent>;

            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled)
            {
                // An e-signature is only requested when auditing is enabled and HasEsign holds;
                // otherwise the alarms are acknowledged straight away with the caller's
                // commentary.
                if (HasEsign())
                {
                    // ValueParam is rebuilt from empty so that the signature window lists exactly
                    // the alarms being acknowledged. Each VMAlarm appends "TagName - AlarmType;",
                    // so tags "Tank1" and "Tank2" give "Tank1 - X;Tank2 - Y;".
                    esignConfig.ValueParam = "";
                    foreach (var item in items)
                    {
                        var alarm = item as VMAlarm;
                        if (alarm != null)
                        {
                            esignConfig.ValueParam = esignConfig.ValueParam + alarm.TagName + " - " + alarm.AlarmType.ToString() + ";";
                        }
                    }

                    // If the signature window returns false, nothing is acknowledged.
                    if (!EsignHelper.ShowEsignWindow(this, ""))
                        return;

                    // The commentary typed in the signature window is used only when the caller
                    // passed null; a caller-supplied commentary, even an empty one, is kept.
                    if (commentary == null)
                    {
                        commentary = EsignHelper.EsignCommentary;
                    }
                }
            }

            foreach (var item in items)
            {
                var alarm = item as VMAlarm;
                if (alarm != null)
                {
                    // The commentary is sent to the alarm service only when it is non-empty, but
                    // doAck still receives it either way.
                    if (!string.IsNullOrEmpty(commentary))
                    {
                        alarmServiceClient.SetCommentary(alarm.TagName, alarm.Type, commentary);
                    }
                    alarm.doAck(commentary);
                }
            }
        }

        #region m_galarmConfig set property
        void galarmConfigSetProperty()
        {
            // On the first call the collection is created; on later calls the old results are
            // disposed and removed.
            if (alarmEvents != null)
            {
                ClearAlarmList();
            }
            else
            {
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();
            }

            // Type index 3 matches both conditions, so it restarts blinking and periodic
            // receiving; index 0 does neither.
            if (alarmConfiguration.AlarmType.SelectedIndex == 1 || alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                RestartBlink(true);
            }

            if (alarmConfiguration.AlarmType.SelectedIndex == 2 || alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                // The date filter is reset before receiving restarts.
                alarmDateFilter = null;
                StartPeriodicReceive(true);
            }
        }
        #endregion

        /// <summary>
        /// Disposes and removes all the alarms of the result list.
        /// </summary>
        private void ClearAlarmList()
        {
            if (alarmEvents == null)
                return;

            // The lock is taken on the collection itself, so any code locking on alarmEvents waits
            // until disposal and clearing have finished.
            lock (alarmEvents)
            {
                for (int i = 0; i < alarmEvents.Count; i++)
                {
                    // Only items that implement IDisposable are disposed; all items are removed
                    // afterwards.
                    var disposable = alarmEvents[i] as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                alarmEvents.Clear();
            }
        }

        /// <summary>
        /// Mirrors ApplyEndDateSetting for the start date: it accepts the "now" text or an existing
        /// tag name, and logs a warning and returns false for anything else.
        /// </summary>
        bool ApplyStartDateSetting(string date)
        {
            if (date.Equals(StringTable.AlamDatesNow))
            {
                // Index 1 means the start date is bound to a tag, so that tag is passed with false
                // before the binding changes.
                if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                    SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                alarmConfiguration.AlarmDates.IndexCBStart = 2;
                // SetAbsolutStartDate returns straight away when IsAbsolut is false, leaving index
                // 2 as the only change.
                SetAbsolutStartDate(DateTime.Now);
                return true;
            }
            if (FindTag(date) != null)
            {
                if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                {
                    SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                }
                alarmConfiguration.AlarmDates.IndexCBStart = 1;
                alarmConfiguration.AlarmDates.TagNameStartDate = date;
                // The new tag name is passed with true after it is stored; the fourth argument
                // selects the start date (true) or end date (false).
                SubscribeTagAndUpdate(engine, true, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                galarmConfigSetProperty();
                return true;
            }

            RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.Graphics, StringTable.AlarmDateError);
            return false;
        }

        /// <summary>
        /// Validates if the param is correct for the alarm search.  If correct returns true, in the other case it returns false.
        /// <para>Possible valid params:</para>
        /// <para>The "now" text (it will set the current date)</para>
        /// <para>Any existing tag, which will be subscribed to provide the date</para>
        /// </summary>
        bool ApplyEndDateSetting(string date)
        {
            if (date.Equals(StringTable.AlamDatesNow))
            {
                // Index 1 means the end date is bound to a tag, so that tag is passed with false
                // before the binding changes.
                if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                    SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                alarmConfiguration.AlarmDates.IndexCBEnd = 2;
                SetAbsolutEndDate(DateTime.Now);
                return true;
            }
            if (FindTag(date) != null)
            {
                if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                {
                    SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                }
                alarmConfiguration.AlarmDates.IndexCBEnd = 1;
                alarmConfiguration.AlarmDates.TagNameEndDate = date;
                SubscribeTagAndUpdate(engine, true, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                galarmConfigSetProperty();
                return true;
            }

            RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.Graphics, StringTable.AlarmDateError);
            return false;
        }

        public void SetAbsolutStartDate(DateTime date)
        {
            // Relative date settings ignore absolute dates entirely, including the tag release
            // below.
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
            {
                SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
            }
            // Index 0 marks a fixed date; the list is then rebuilt.
            alarmConfiguration.AlarmDates.IndexCBStart = 0;
            alarmConfiguration.AlarmDates.StartDate = date;
            galarmConfigSetProperty();
        }

        public void SetAbsolutStartDate(string date)
        {
            DateTime dateTime;
            // DateTime.TryParse uses the current culture. Text that does not parse is tried as
            // "now" or as a tag name, and the success result of that attempt is discarded.
            if (DateTime.TryParse(date, out dateTime))
            {
                SetAbsolutStartDate(dateTime);
            }
            else
            {
                ApplyStartDateSetting(date);
            }
        }

        public void SetAbsolutEndDate(DateTime date)
        {
            // Relative date settings ignore absolute dates entirely, including the tag release
            // below.
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
            {
                SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
            }
            // Index 0 marks a fixed end date; the list is then rebuilt.
            alarmConfiguration.AlarmDates.IndexCBEnd = 0;
            alarmConfiguration.AlarmDates.EndDate = date;
            galarmConfigSetProperty();
        }

        public void SetAbsolutEndDate(string date)
        {
            DateTime dateTime;
            // DateTime.TryParse uses the current culture. Text that does not parse is tried as
            // "now" or as a tag name, and failure only produces a log warning.
            if (DateTime.TryParse(date, out dateTime))
            {
                SetAbsolutEndDate(dateTime);
            }
            else
            {
                ApplyEndDateSetting(date);
            }
        }

    }
}
