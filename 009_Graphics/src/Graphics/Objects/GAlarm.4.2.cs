/*
 * Sets an alarm view's start and end bounds from one of three sources: a fixed date, the current
 * time (the now marker), or a tag whose value supplies the date. IndexCBStart and IndexCBEnd hold
 * the mode for each bound: 0 for a fixed date, 1 for a tag and 2 for the now marker. Each setter
 * unsubscribes the previous tag when leaving mode 1, before it stores the new source. String input
 * is tried with DateTime.TryParse first, then compared with the now marker, then looked up with
 * FindTag, and a warning is logged when none match. The setters end by calling RefreshAlarmList,
 * either directly or through SetAbsolutStartDate or SetAbsolutEndDate.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Formula;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ValueHelper;
using Kernel;
using Kernel.Controls;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using static ConfigSuite.ProjectSettings.LogLevel;

using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Points the end bound at the now marker or at a tag named by date. It returns false only
        /// when date is neither the marker nor a tag FindTag resolves, and in that case the
        /// configuration is left untouched, which the mixed overloads rely on to abort. Unlike the
        /// setters below, the tag branch does not check IsAbsolut.
        /// </summary>
        private bool ApplyEndTag(string date)
        {
            if (date.Equals(StringTable.AlamDatesNow))
            {
                // Drops the subscription of the tag currently feeding the end bound, so it stops
                // driving the range once the source changes.
                if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                    SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                // Setting 2 before the call means SetAbsolutEndDate does not see tag mode and does
                // not unsubscribe a second time. If IsAbsolut is false, that call returns at once,
                // so IndexCBEnd stays 2 and no date is stored.
                alarmConfiguration.AlarmDates.IndexCBEnd = 2;
                SetAbsolutEndDate(DateTime.Now);

                return true;
            }
            // Any other text must name an existing tag. An unknown name is only reported as a
            // warning in the runtime log.
            if (FindTag(date) == null)
            {
                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.script, StringTable.AlarmDateError);
                return false;
            }
            // The old end tag is unsubscribed here because its name is still stored; the next
            // lines overwrite it.
            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);

            alarmConfiguration.AlarmDates.IndexCBEnd = 1;
            alarmConfiguration.AlarmDates.TagNameEndDate = date;
            // The third argument selects the bound: false for end, while the start paths pass
            // true.
            SubscribeAlarmTags(mEngine, true, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
            RefreshAlarmList();

            return true;
        }
        #region public  methods
        #region SetAbsolutStartDate
        public void SetAbsolutStartDate(DateTime date)
        {
            // Fixed start dates are ignored entirely unless IsAbsolut is set, so nothing is
            // unsubscribed or refreshed in that case.
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            if (alarmConfiguration.AlarmDates.IndexCBStart == 1) {
                SubscribeAlarmTags(mEngine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
            }
            alarmConfiguration.AlarmDates.IndexCBStart = 0;
            alarmConfiguration.AlarmDates.StartDate = date;
            RefreshAlarmList();
        }

        /// <summary>
        /// Text that parses as a date becomes a fixed start. Any other text, including the now
        /// marker or a tag name, goes to ApplyStartTag, and its result is ignored here.
        /// </summary>
        public void SetAbsolutStartDate(string date)
        {
            DateTime result;
            if (DateTime.TryParse(date, out result))
            {
                SetAbsolutStartDate(result);
                return;
            }

            ApplyStartTag(date);
        }
        #endregion SetAbsolutStartDate
        #region SetAbsolutEndDate
        /// <summary>
        /// Mirrors SetAbsolutStartDate for the end bound, passing false to SubscribeAlarmTags to
        /// address the end tag.
        /// </summary>
        public void SetAbsolutEndDate(DateTime date)
        {
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
            {
                SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
            }
            alarmConfiguration.AlarmDates.IndexCBEnd = 0;
            alarmConfiguration.AlarmDates.EndDate = date;
            RefreshAlarmList();
        }
        /// <summary>
        /// ApplyEndTag's false result is dropped, so an unknown tag name only produces the logged
        /// warning.
        /// </summary>
        public void SetAbsolutEndDate(string date)
        {
            DateTime result;
            if (DateTime.TryParse(date, out result))
            {
                SetAbsolutEndDate(result);
                return;
            }

            ApplyEndTag(date);
        }
        #endregion SetAbsolutEndDate
        #region SetAbsolutStartEnd date
        /// <summary>
        /// Set the absolut StartDate and EndDate
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(DateTime startDate, DateTime endDate)
        {
            // Sets both fixed bounds with a single RefreshAlarmList, rather than the two refreshes
            // that calling both single setters would cause.
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            if(alarmConfiguration.AlarmDates.IndexCBStart == 1)
                SubscribeAlarmTags(mEngine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);

            alarmConfiguration.AlarmDates.IndexCBStart = 0;
            alarmConfiguration.AlarmDates.StartDate = startDate;

            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);

            alarmConfiguration.AlarmDates.IndexCBEnd = 0;
            alarmConfiguration.AlarmDates.EndDate = endDate;

            RefreshAlarmList();
        }


        /// <summary>
        /// Both strings are classified before anything changes, so an invalid end leaves the start
        /// as it was. For example, a parseable start gives indicateDateSD 0, a start equal to the
        /// now marker gives 2, and a start naming a known tag gives 1, while an unknown end gives
        /// -1, which logs and returns.
        /// </summary>
        public void SetAbsolutStartEndDate(string startDate, string endDate)
        {
            DateTime dtSD = new DateTime();
            DateTime dtED = new DateTime();
            int indicateDateSD = -1;
            int indicateDateED = -1;

            // Parsing is tried first, so text that parses as a date is treated as fixed even if a
            // tag of that name exists.
            if (DateTime.TryParse(startDate, out dtSD)) indicateDateSD = 0;
            else if (startDate.Equals(StringTable.AlamDatesNow)) indicateDateSD = 2;
            else if (FindTag(startDate) != null) indicateDateSD = 1;

            if (indicateDateSD == -1)
            {
                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.script, StringTable.AlarmDateError);
                return;
            }

            if (DateTime.TryParse(endDate, out dtED)) indicateDateED = 0;
            else if (endDate.Equals(StringTable.AlamDatesNow)) indicateDateED = 2;
            else if (FindTag(endDate) != null) indicateDateED = 1;

            if (indicateDateED == -1)
            {
                RuntimeLogger.Log(MessageSeverity.warning, RuntimeSource.script, StringTable.AlarmDateError);
                return;
            }

            if (indicateDateSD == 0)
            {
                SetAbsolutStartDate(dtSD);
            }
            else if (indicateDateSD == 2)
            {
                // For the now marker, the marker text is kept as TagNameStartDate, and
                // SetAbsolutStartDate then stores the current time as the start.
                if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                    SubscribeAlarmTags(mEngine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                alarmConfiguration.AlarmDates.IndexCBStart = 2;
                alarmConfiguration.AlarmDates.TagNameStartDate = startDate;
                SetAbsolutStartDate(DateTime.Now);
            }
            else
            {
                // For tag mode, the old start tag is unsubscribed, the new name is stored and
                // subscribed, and the list is refreshed without any IsAbsolut check.
                if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                    SubscribeAlarmTags(mEngine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                alarmConfiguration.AlarmDates.IndexCBStart = 1;
                alarmConfiguration.AlarmDates.TagNameStartDate = startDate;
                SubscribeAlarmTags(mEngine, true, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                RefreshAlarmList();
            }

            // The end bound follows the same three cases, so the list may be refreshed once per
            // bound.
            if (indicateDateED == 0)
            {
                SetAbsolutEndDate(dtED);
            }
            else if (indicateDateED == 2)
            {
                if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                    SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                alarmConfiguration.AlarmDates.IndexCBEnd = 2;
                alarmConfiguration.AlarmDates.TagNameEndDate = endDate;
                SetAbsolutEndDate(DateTime.Now);
            }
            else
            {
                if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                    SubscribeAlarmTags(mEngine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                alarmConfiguration.AlarmDates.IndexCBEnd = 1;
                alarmConfiguration.AlarmDates.TagNameEndDate = endDate;
                SubscribeAlarmTags(mEngine, true, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                RefreshAlarmList();
            }
        }

        /// <summary>
        /// Set the absolut StartDate and EndDate
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(DateTime startDate, string endDate)
        {
            DateTime dtED = new DateTime();

            // A parseable end date takes the both-fixed path with one refresh.
            if (DateTime.TryParse(endDate, out dtED))
            {
                SetAbsolutStartEndDate(startDate, dtED);
                return;
            }

            // The end is applied first, so an unresolved end name aborts before the start is
            // changed.
            if (!ApplyEndTag(endDate))
                return;

            SetAbsolutStartDate(startDate);
        }

        public void SetAbsolutStartEndDate(string startDate, DateTime endDate)
        {
            DateTime dtSD = new DateTime();

            // A parseable start date takes the both-fixed path. Otherwise ApplyStartTag must
            // succeed before the fixed end date is applied.
            if (DateTime.TryParse(startDate, out dtSD))
            {
                SetAbsolutStartEndDate(dtSD, endDate);
                return;
            }

            if (!ApplyStartTag(startDate))
                return;

            SetAbsolutEndDate(endDate);
        }
        #endregion SetAbsolutStartEnd date
        #endregion public methods
    }
}
