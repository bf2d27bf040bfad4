using System;
using System.Windows.Data;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Methods

#if false // repeat of GAlarm.5.2.cs
        public void SetRelativeDatePeriod(DateTime date, TimeSpan period)
        {
            // In absolute mode every relative overload returns here without logging, so scripts
            // cannot alter an absolute window.
            if (alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            alarmConfiguration.AlarmDates.IndexCBStart = 0;

            alarmConfiguration.AlarmDates.StartDate = date;

            alarmConfiguration.AlarmDates.DateRelative = period;

            SetAlarmExtraFilters();
        }

        public void SetRelativeDatePeriod(DateTime date, string period)
        {
            // TimeSpan.TryParse reads a bare number as days. "90" becomes 90 days, "00:01:30" is
            // 90 seconds, and "1.02:00:00" is 1 day 2 hours.
            if (!TimeSpan.TryParse(period, out TimeSpan parsedPeriod))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.dynamicRT, StringTable.AlarmDateError);
                return;
            }

            SetRelativeDatePeriod(date, parsedPeriod);
        }

        public void SetRelativeDatePeriod(DateTime date, double period)
        {
            // TimeSpan.FromSeconds throws for NaN or out-of-range values instead of logging. 90.5
            // becomes 00:01:30.5, and a negative value gives a negative span.
            TimeSpan parsedPeriod = TimeSpan.FromSeconds(period);

            SetRelativeDatePeriod(date, parsedPeriod);
        }

        public void SetRelativeDatePeriod(string date, TimeSpan period)
        {
            // Text that is not a date is handed to ApplyStartDateSetting. The period is applied
            // only when that call returns true.
            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (ApplyStartDateSetting(date))
                    SetRelativePeriod(period);

                return;
            }

            SetRelativeDatePeriod(parsedDate, period);
        }

        public void SetRelativeDatePeriod(string date, string period)
        {
            // The period is validated before the date, so a bad period logs and returns before any
            // start setting changes.
            if (!TimeSpan.TryParse(period, out TimeSpan parcedPeriod))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.dynamicRT, StringTable.AlarmDateError);
                return;
            }

            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (ApplyStartDateSetting(date))
                {
                    SetRelativePeriod(parcedPeriod);
                    return;
                }

                return;
            }

            SetRelativeDatePeriod(parsedDate, parcedPeriod);
        }

        public void SetRelativeDatePeriod(string date, double period)
        {
            // The period is converted before the date is handled, so a throwing conversion leaves
            // the start setting unchanged.
            var parsedPeriod = TimeSpan.FromSeconds(period);

            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (ApplyStartDateSetting(date))
                {
                    SetRelativePeriod(parsedPeriod);
                    return;
                }

                return;
            }

            SetRelativeDatePeriod(parsedDate, parsedPeriod);
        }

        public void SetRelativeDatePeriod(DateTime date, TimeSpan period, bool isBackward, bool isForward)
        {
            if (alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            alarmConfiguration.AlarmDates.IndexCBStart = 0;

            alarmConfiguration.AlarmDates.StartDate = date;

            alarmConfiguration.AlarmDates.DateRelative = period;

            alarmConfiguration.AlarmDates.IsBackward = isBackward;

            // When forward is disabled, the requested isForward is overridden with false and a
            // warning is logged. IsBackward is always taken as given.
            if (!alarmConfiguration.AlarmDates.ForwardEnabled)
            {
                alarmConfiguration.AlarmDates.IsForward = false;
                RuntimeLogger.Log(LogLevel.MessageSeverity.warning, RuntimeSource.dynamicRT, StringTable.Alarm_IsForwardDisabled);
            }
            else
                alarmConfiguration.AlarmDates.IsForward = isForward;

            SetAlarmExtraFilters();
        }

        public void SetRelativeDatePeriod(DateTime date, string period, bool isBackward, bool isForward)
        {
            TimeSpan parsedPeriod = default;

            if (!TimeSpan.TryParse(period, out parsedPeriod))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.dynamicRT, StringTable.AlarmDateError);
                return;
            }

            SetRelativeDatePeriod(date, parsedPeriod, isBackward, isForward);
        }

        public void SetRelativeDatePeriod(DateTime date, double period, bool isBackward, bool isForward)
        {
            var parsedPeriod = TimeSpan.FromSeconds(period);

            SetRelativeDatePeriod(date, parsedPeriod, isBackward, isForward);
        }

        public void SetRelativeDatePeriod(string date, TimeSpan period, bool isBackward, bool isForward)
        {
            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (ApplyStartDateSetting(date))
                    SetRelativePeriod(period, isBackward, isForward);

                return;
            }

            SetRelativeDatePeriod(parsedDate, period, isBackward, isForward);
        }
        public void SetRelativeDatePeriod(string date, string period, bool isBackward, bool isForward)
        {
            if (!TimeSpan.TryParse(period, out TimeSpan parsedPeriod))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.error, RuntimeSource.dynamicRT, StringTable.AlarmDateError);
                return;
            }

            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (!ApplyStartDateSetting(date))
                    return;

                SetRelativePeriod(parsedPeriod, isBackward, isForward);
                return;
            }

            SetRelativeDatePeriod(parsedDate, parsedPeriod, isBackward, isForward);
        }
#endif

        public void SetRelativeDatePeriod(string date, double period, bool isBackward, bool isForward)
        {
            var parsedPeriod = TimeSpan.FromSeconds(period);

            if (!DateTime.TryParse(date, out DateTime parsedDate))
            {
                if (ApplyStartDateSetting(date))
                    SetRelativePeriod(parsedPeriod, isBackward, isForward);

                return;
            }

            SetRelativeDatePeriod(parsedDate, parsedPeriod, isBackward, isForward);
        }

        /// <summary>
        ///   Programmatically deselects all the filtered alarms.
        /// </summary>
        public void DeselectLines() => alarmsDataGrid.SelectedIndex = -1;

        /// <summary>
        ///   Reapplies the column filters of the alarms collection.
        /// </summary>
        /// <param name="enable"> Resets the history offsets and reloads the alarms first. </param>
        private void RefreshFilters(bool enable)
        {
            // Each path resets the offset to 0 and clears the list before reloading. Only the
            // history path calls RefreshKeepingScroll between clearing and reloading.
            if (enable)
            {
                if (historyFilter != null)
                {
                    historyFilter.Offset = 0;
                    ClearAlarmList();
                    RefreshKeepingScroll();
                    ReloadAlarms();
                }
                else if (eventFilter != null)
                {
                    eventFilter.Offset = 0;
                    ClearAlarmList();
                    ReloadAlarms();
                }
            }

            if (activeFilters != null && activeFilters.Count != 0)
            {
                alarmView = (CollectionView)CollectionViewSource.GetDefaultView(alarmsDataGrid.ItemsSource);

                // With no ItemsSource the default view is null. No predicate is set, and the
                // return also skips clearing Items.Filter.
                if (alarmView != null)
                    alarmView.Filter = Contains;

                return;
            }

            // A null or empty activeFilters removes any filter, so every loaded alarm is shown.
            alarmsDataGrid.Items.Filter = null;
        }

        #endregion Methods
    }
}
