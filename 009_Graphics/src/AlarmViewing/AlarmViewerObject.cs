using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlarmViewing
{
    /// <summary>
    /// Affichage des alarmes.
    /// </summary>
    internal class AlarmViewerObject : ScriptAbstracGObject, IGAlarmViewer
    {
        //các hàm giao diện script phải bắt đầu bằng ký tự hoa.
        /// <summary>
        /// Get set the line selected.
        /// </summary>
        public int SelectedLine
        {
            // Reads the DataGrid directly whether or not the control is subscribed. WPF gives -1
            // when no row is selected. The cast throws InvalidCastException if Component is not a
            // DataGrid.
            get { return ((System.Windows.Controls.DataGrid)((Graphics.Objects.GAlarm)Instance).Component).SelectedIndex; }
            // Example: setting 3 before subscription stores "3" in OnOpenValue; after subscription
            // the grid's SelectedIndex becomes 3 at once.
            set
            {
                // Until the alarm control is subscribed, the index is kept as text in
                // SelectedGridIndex.OnOpenValue and the grid is left untouched, so a script can
                // set the selection before the list is live.
                if (!((Graphics.Objects.GAlarm)Instance).IsSubscribed)
                {
                    ((Graphics.Objects.GAlarm)Instance).SelectedGridIndex.OnOpenValue = value.ToString();
                    // Returning here keeps the grid from being written while unsubscribed. Until
                    // the stored value is applied, the getter still reads the grid's own index and
                    // may not return what was just set.
                    return;
                }
                ((System.Windows.Controls.DataGrid)((Graphics.Objects.GAlarm)Instance).Component).SelectedIndex = value;
            }
        }

        //Constructor
        public AlarmViewerObject(Graphics.Objects.GAlarm ins) : base(ins)
        {
            // Instance is kept as object and cast back to GAlarm in every member. Because the
            // constructor takes a GAlarm and the setter is private, the hard casts below hold as
            // long as nothing else in this class reassigns it.
            Instance = ins;
        }


        // Biến này để lưu đối tượng alarm
        private object Instance { get; set; }

        #region IGraphTree

        /// <summary>
        /// Ack the selected alarm.
        /// </summary>
        public void Ack()
        {
            // Passes an empty commentary, not null, to the one-argument overload.
            Ack("");
        }

        /// <summary>
        /// Ack the selected alarm with a commentary.
        /// </summary>
        /// <param name="commentary">The commentary.</param>
        public void Ack(string commentary)
        {
            ((Graphics.Objects.GAlarm)Instance).Ack(commentary);
        }

        /// <summary>
        /// Ack all alarms.
        /// </summary>
        public void AckAll()
        {
            // Passes null as the commentary, unlike Ack(), which passes an empty string.
            // GAlarm.AckAll must accept null.
            AckAll(null);
        }

        /// <summary>
        /// Ack all alarms with a commentary.
        /// </summary>
        /// <param name="a">The commentary.</param>
        public void AckAll(string a)
        {
            ((Graphics.Objects.GAlarm)Instance).AckAll(a);
        }

        /// <summary>
        /// Deselect lines.
        /// </summary>
        public void DeselectLines()
        {
            ((Graphics.Objects.GAlarm)Instance).DeselectLines();
        }

        /// <summary>
        /// Filter alarms.
        /// </summary>
        /// <param name="targetedProperty">The targeted property.</param>
        /// <param name="filter">The filter.</param>
        public void Filter(string targetedProperty, object filter)
        {
            // The property name is lower-cased with the current culture before it becomes the only
            // key, so "Severity" and "SEVERITY" end up as the same key. A null targetedProperty
            // throws NullReferenceException here. The filter value is passed on unchanged and may
            // be null.
            Dictionary<string, object> t = new Dictionary<string, object>() { { targetedProperty.ToLower(), filter } };
            ((Graphics.Objects.GAlarm)Instance).Filter(t, true);

        }

        /// <summary>
        /// Filter alarms.
        /// </summary>
        /// <param name="filters">A dictionnary of properties and values.</param>
        public void Filter(Dictionary<string, object> filters)
        {
            ((Graphics.Objects.GAlarm)Instance).Filter(filters, true);
        }

        #endregion


        #region date

        /// <summary>
        /// Set the date with a DateTime.
        /// This function is CurrentAbsoluteDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date.</param>
        public void SetAbsolutStartDate(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartDate(d);
        }

        /// <summary>
        /// Set the date with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartDate(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartDate(d);
        }

        /// <summary>
        /// Set the date with a DateTime.
        /// This function is CurrentAbsoluteDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date.</param>
        public void SetAbsolutStartDateDateTime(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartDate(d);
        }

        /// <summary>
        /// Set the date with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartDateString(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartDate(d);
        }

        /// <summary>
        /// Set the date with DateTime.
        /// This function is CurrentAbsoluteEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutEndDate(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutEndDate(d);
        }

        /// <summary>
        /// Set the date with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutEndDate(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutEndDate(d);
        }

        /// <summary>
        /// Set the date with DateTime.
        /// This function is CurrentAbsoluteEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutEndDateDateTime(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutEndDate(d);
        }

        /// <summary>
        /// Set the date with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutEndDateString(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutEndDate(d);
        }

        /// <summary>
        /// Set the dates with DateTime.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutStartEndDate(DateTime d, DateTime end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartEndDate(string d, string end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with DateTime.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutStartEndDate(DateTime d, string end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartEndDate(string d, DateTime end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        #region mask suuport

        /// <summary>
        /// Set the dates with DateTime.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutStartEndDateDateTimeDateTime(DateTime d, DateTime end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartEndDateStringString(string d, string end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with DateTime.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as DateTime.</param>
        public void SetAbsolutStartEndDateDateTimeString(DateTime d, string end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        /// <summary>
        /// Set the dates with HourViewer/MinutViewer/SecondViewer/DayViewer/MonthViewer/YearViewer.
        /// This function is CurrentAbsoluteStartEndDateViewer alias.
        /// </summary>
        /// <param name="d">The absolute date as string.</param>
        public void SetAbsolutStartEndDateStringDateTime(string d, DateTime end)
        {
            ((Graphics.Objects.GAlarm)Instance).SetAbsolutStartEndDate(d, end);
        }

        #endregion


        /// <summary>
        /// Set the relative date with DateTime.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDate(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDate(d);
        }

        /// <summary>
        /// Set the relative date with DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDate(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDate(d);
        }

        /// <summary>
        /// Set the relative date with DateTime.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDateDateTime(DateTime d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDate(d);
        }

        /// <summary>
        /// Set the relative date with DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDateString(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDate(d);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as TimeSpan.</param>
        public void SetRelativePeriod(TimeSpan d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativePeriod(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as double.</param>
        public void SetRelativePeriod(double d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the parameters for a relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as TimeSpan.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriod(TimeSpan d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriod(string d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as double.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriod(double d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }


        /// <summary>
        /// Set the relative date with TimeSpan.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as TimeSpan.</param>
        public void SetRelativePeriodTimeSpan(TimeSpan d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the relative date with string with DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativePeriodString(string d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as double.</param>
        public void SetRelativePeriodDouble(double d)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d);
        }

        /// <summary>
        /// Set the parameters for a relative date with TimeSpan.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as TimeSpan.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriodTimeSpanBoolBool(TimeSpan d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the parameters for a relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriodStringBoolBool(string d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the parameters for a relative date.
        /// This function is CurrentRelativePeriodViewer alias.
        /// </summary>
        /// <param name="d">The relative date as double.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativePeriodDoubleBoolBool(double d, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativePeriod(d, updateProperty, doSearch);
        }


        /// <summary>
        /// Set the start date with DateTime and set the period with TimeSpan.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriod(DateTime d, TimeSpan period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriod(DateTime d, string period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with double.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriod(DateTime d, double period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with TimeSpan.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriod(string d, TimeSpan period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriod(string d, string period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with double.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriod(string d, double period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with TimeSpan with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(DateTime d, TimeSpan period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(DateTime d, string period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with double with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(DateTime d, double period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with TimeSpan with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(string d, TimeSpan period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(string d, string period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with double with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriod(string d, double period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        #region mask support
        /// <summary>
        /// Set the start date with DateTime and set the period with TimeSpan.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriodDateTimeTimeSpan(DateTime d, TimeSpan period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriodDateTimeString(DateTime d, string period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with double.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        public void SetRelativeDatePeriodDateTimeDouble(DateTime d, double period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with TimeSpan.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriodStringTimeSpan(string d, TimeSpan period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriodStringString(string d, string period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with double.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        public void SetRelativeDatePeriodStringDouble(string d, double period)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period);
        }


        /// <summary>
        /// Set the start date with DateTime and set the period with TimeSpan with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodDateTimeTimeSpanBoolBool(DateTime d, TimeSpan period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodDateTimeStringBoolBool(DateTime d, string period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with DateTime and set the period with double with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as DateTime.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodDateTimeDoubleBoolBool(DateTime d, double period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with TimeSpan with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodStringTimeSpanBoolBool(string d, TimeSpan period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodStringStringBoolBool(string d, string period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        /// <summary>
        /// Set the start date with string as DayViewer/WeekViewer/HourViewer/MinutViewer/SecondViewer and set the period with double with update option for property and the validity.
        /// This function is CurrentRelativeDateViewer alias.
        /// </summary>
        /// <param name="d">The relative date as string.</param>
        /// <param name="updateProperty">true if the property need to be updated, false otherwise.</param>
        /// <param name="doSearch">Set true if search happen.</param>
        public void SetRelativeDatePeriodStringDoubleBoolBool(string d, double period, bool updateProperty, bool doSearch)
        {
            ((Graphics.Objects.GAlarm)Instance).SetRelativeDatePeriod(d, period, updateProperty, doSearch);
        }

        #endregion

        #endregion


        #region tags

        /// <summary>
        /// Add a tag filter.
        /// </summary>
        /// <param name="newFilter">The new filter to add to current tag filter.</param>
        public void AddFilter(string newFilter)
        {
            ((Graphics.Objects.GAlarm)Instance).AddFilter(newFilter);
        }

        /// <summary>
        /// Remove the filter.
        /// </summary>
        /// <param name="filterToRemove">The filter to remove from current tag filter.</param>
        public void RemoveFilter(string filterToRemove)
        {
            ((Graphics.Objects.GAlarm)Instance).RemoveFilter(filterToRemove);
        }

        /// <summary>
        /// Clear filter.
        /// </summary>
        public void CleanFilter()
        {
            ((Graphics.Objects.GAlarm)Instance).CleanFilter();
        }

        #endregion

        #region events

        /// <summary>
        /// Clear the event list.
        /// </summary>
        public void ClearEvents()
        {
            ((Graphics.Objects.GAlarm)Instance).ClearEvents();
        }

        #endregion

        #region tags

        /// <summary>
        /// Add a tag.
        /// </summary>
        /// <param name="a">The tag to add.</param>
        public void AddTag(string a)
        {
            ((Graphics.Objects.GAlarm)Instance).AddTag(a, true);
        }

        /// <summary>
        /// Overload of AddTag(...)
        /// </summary>
        public void AddTag(string a, List<string> b)
        {
            // The list argument is not forwarded. Only the single tag is added, through
            // AddTag(string), which always passes true to GAlarm.AddTag.
            AddTag(a);
        }

        /// <summary>
        /// Add multiple tags.
        /// </summary>
        /// <param name="a">A list of tags.</param>
        public void AddTags(List<string> a)
        {
            ((Graphics.Objects.GAlarm)Instance).AddTags(a, true);
        }

        /// <summary>
        /// Add a group.
        /// </summary>
        public void AddGroup(string a)
        {
            ((Graphics.Objects.GAlarm)Instance).AddGroup(a);
        }

        #endregion

        #region remove

        /// <summary>
        /// Remove a tag.
        /// </summary>
        /// <param name="a">The tag to remove.</param>
        public void RemoveTag(string a)
        {
            ((Graphics.Objects.GAlarm)Instance).RemoveTag(a);
        }


        /// <summary>
        /// Remove a group
        /// </summary>
        public void RemoveGroup(string a)
        {
            ((Graphics.Objects.GAlarm)Instance).RemoveGroup(a);
        }

        /// <summary>
        /// Rechercher les tags selectionnés.
        /// </summary>
        public string GetTagNameSelected()
        {
            // The "as" cast yields null instead of throwing when Instance is not a GAlarm, so this
            // member returns null where the other members would throw InvalidCastException.
            var c = Instance as Graphics.Objects.GAlarm;
            // Scripts must handle a null result, both from this guard and from whatever
            // GetTagNameSelected returns.
            if (c == null) return null;
            // The string returned is whatever GetTagNameSelected yields; nothing here changes or
            // checks it.
            return c.GetTagNameSelected();
        }

        #endregion

        #region export

        /// <summary>
        /// Export in csv file
        /// </summary>
        public bool ExportToCsv(string file, bool openFolder = false)
        {
            // Same tolerant cast as GetTagNameSelected. A non-GAlarm instance gives false instead
            // of an exception.
            var c = Instance as Graphics.Objects.GAlarm;
            // False here cannot be told apart from a failed export reported by ExportToCsv itself.
            if (c == null) return false;
            // Only the file path is passed on; the result is the control's own success flag.
            return c.ExportToCsv(file);
        }

        #endregion

    }
}
