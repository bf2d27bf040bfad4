using System;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using Kernel;
using static Kernel.Helpers.RuntimeLogger;
using static ConfigSuite.Internationalization.StringTable;
using Kernel.Engine;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {

        /// <summary>
        /// Define the system to alarm with absolut date time
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(DateTime startDate, DateTime endDate)
        {
            // Absolute setters act only while the element is in absolute mode; in relative mode
            // the call is ignored and nothing refreshes.
            if (!alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            // The old start tag is passed with false while its name is still stored and before the
            // mode leaves Tag. Moving this below the assignment would skip the call.
            if (alarmConfiguration.AlarmDates.IndexCBStart == AbsolutEnum.Tag)
                SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);

            alarmConfiguration.AlarmDates.IndexCBStart = AbsolutEnum.Absolut;
            alarmConfiguration.AlarmDates.StartDate = startDate;

            if (alarmConfiguration.AlarmDates.IndexCBEnd == AbsolutEnum.Tag)
                SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);

            alarmConfiguration.AlarmDates.IndexCBEnd = AbsolutEnum.Absolut;
            alarmConfiguration.AlarmDates.EndDate = endDate;

            galarmConfigSetProperty();
        }
        /// <summary>
        /// Define the system to alarm with absolut date time
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(string startDate, string endDate)
        {

            // Both strings are classified before anything is applied, so an unusable end string
            // leaves the start untouched as well.
            DateTime startdate = new();
            int periodtype = -1;
            DateTime enddate = new();

                // Each string is tried first as a date in the current culture, then as the "now"
                // keyword, then as a tag name. A string that parses as a date is never looked up
                // as a tag.
                if (DateTime.TryParse(startDate, out startdate))
            {
                periodtype = 0;
            }
            else
            {
                // The comparison is ordinal and case-sensitive. A null argument fails TryParse and
                // then throws here.
                if (startDate.Equals(AlamDatesNow))
                {
                    periodtype = 2;
                }
                else
                {
                    if (FindTag(startDate) is not null)
                    {
                        periodtype = 1;
                    }
                    else
                    {
                        Log(MessageSeverity.Error, RuntimeSource.Project, AlarmDateError);
                        return;
                    }
                }
            }

            int donbeEndDate = -1;

            if (DateTime.TryParse(endDate, out enddate))
            {
                donbeEndDate = 0;
            }
            else
            {
                if (endDate.Equals(AlamDatesNow))
                {
                    donbeEndDate = 2;

                }
                else
                {
                    if (FindTag(endDate) is not null)
                    {
                        donbeEndDate = 1;
                    }
                    else
                    {
                        Log(MessageSeverity.Error, RuntimeSource.Project, AlarmDateError);
                        return;
                    }

                }
            }

            switch (periodtype)
            {
                case 0:
                    SetAbsolutStartDate(startdate);
                    break;
                case 1:
                    // The old start tag must get the false call before TagNameStartDate is
                    // overwritten. Otherwise the new name would receive it.
                    if (alarmConfiguration.AlarmDates.IndexCBStart == AbsolutEnum.Tag)
                        SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                    alarmConfiguration.AlarmDates.IndexCBStart = AbsolutEnum.Tag;
                    alarmConfiguration.AlarmDates.TagNameStartDate = startDate;
                    SubscribeTagAndUpdate(engine, true, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                    // The tag branches refresh here themselves, so a call that sets both ends can
                    // refresh more than once.
                    galarmConfigSetProperty();
                    break;
                case 2:
                    // Now mode keeps the keyword in the tag-name field and pins the date to the
                    // current time.
                    if (alarmConfiguration.AlarmDates.IndexCBStart == AbsolutEnum.Tag)
                        SubscribeTagAndUpdate(engine, false, true, 1, alarmConfiguration.AlarmDates.TagNameStartDate);
                    alarmConfiguration.AlarmDates.IndexCBStart = AbsolutEnum.Now;
                    alarmConfiguration.AlarmDates.TagNameStartDate = startDate;
                    SetAbsolutStartDate(DateTime.Now);
                    break;
            }

            switch (donbeEndDate)
            {
                case 0:
                    SetAbsolutEndDate(enddate);
                    break;
                case 1:
                    if (alarmConfiguration.AlarmDates.IndexCBEnd == AbsolutEnum.Tag)
                        SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                    alarmConfiguration.AlarmDates.IndexCBEnd = AbsolutEnum.Tag;
                    alarmConfiguration.AlarmDates.TagNameEndDate = endDate;
                    SubscribeTagAndUpdate(engine, true, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                    galarmConfigSetProperty();
                    break;
                case 2:
                    if (alarmConfiguration.AlarmDates.IndexCBEnd == AbsolutEnum.Tag)
                        SubscribeTagAndUpdate(engine, false, false, 1, alarmConfiguration.AlarmDates.TagNameEndDate);
                    alarmConfiguration.AlarmDates.IndexCBEnd = AbsolutEnum.Now;
                    alarmConfiguration.AlarmDates.TagNameEndDate = endDate;
                    SetAbsolutEndDate(DateTime.Now);
                    break;
            }
            
          }
        /// <summary>
        /// Define the system to alarm with absolut date time
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(DateTime startDate, string endDate)
        {
            // A parseable end takes the full absolute path. Otherwise the start is applied only
            // when ApplyEndDateSetting returns true; on false nothing changes.
            if(DateTime.TryParse(endDate, out DateTime date))
            {
                SetAbsolutStartEndDate(startDate, date);
            }
            else if(ApplyEndDateSetting(endDate))
            {
                SetAbsolutStartDate(startDate);
                return;
            }
        }
        /// <summary>
        /// Define the system to alarm with absolut date time
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void SetAbsolutStartEndDate(string startDate, DateTime endDate)
        {
            // A parseable start takes the full absolute path. Otherwise the end is applied only
            // when ApplyStartDateSetting returns true.
            if (DateTime.TryParse(startDate, out var date))
            {
                SetAbsolutStartEndDate(date, endDate);
            
            }
            else if (ApplyStartDateSetting(startDate))
            {
                SetAbsolutEndDate(endDate);
                return;
            }
        }


#if false // repeat of GAlarm.5.2.cs
        /// <summary>
        /// Define the system to alarm with relative time
        /// </summary>
        /// <param name="date"></param>
        public void SetRelativeDate(DateTime date)
        {
            // Relative setters act only while not in absolute mode, the mirror of the absolute
            // setters.
            if (alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            // The relative reference date is kept in StartDate with the start marked Absolut.
            alarmConfiguration.AlarmDates.IndexCBStart = AbsolutEnum.Absolut;
            alarmConfiguration.AlarmDates.StartDate = date;
            galarmConfigSetProperty();
            
        }
        /// <summary>
        /// Define the system to alarm with relative time
        /// </summary>
        /// <param name="date"></param>
        public void SetRelativeDate(string date)
        {
            if (DateTime.TryParse(date, out DateTime datex))
            {
                SetRelativeDate(datex);                
            }
            else
            {
                // The result of ApplyStartDateSetting is not checked here.
                ApplyStartDateSetting(date);
            }
        }
        /// <summary>
        /// Define the system to alarm with relative time
        /// </summary>
        /// <param name="period"></param>
        public void SetRelativePeriod(TimeSpan period)
        {
            switch (alarmConfiguration.AlarmDates.IsAbsolut)
            {
                case false:
                    alarmConfiguration.AlarmDates.DateRelative = period;
                    galarmConfigSetProperty();
                    break;
            }

        }
        /// <summary>
        /// Define the system to alarm with relative time
        /// </summary>
        /// <param name="period"></param>
        public void SetRelativePeriod(string period)
        {
               

            // TimeSpan text is not seconds. "01:30:00" is 90 minutes and a bare "2" is two days.
            if (TimeSpan.TryParse(period, out TimeSpan datex))
            {
                SetRelativePeriod(datex);
            }
            else
            {
                Log(MessageSeverity.Error, RuntimeSource.Project, AlarmDateError);

            }
        }
        /// <summary>
        /// Define the system to alarm with relative time
        /// </summary>
        /// <param name="period"></param>
        public void SetRelativePeriod(double period)
        {
            // The number is seconds, so 3600 gives one hour. NaN, infinity or values beyond the
            // TimeSpan range throw instead of logging.
            var dt = TimeSpan.FromSeconds(period);

            SetRelativePeriod(dt);
        }


        /// <summary>
        /// Definise alarme relative
        /// </summary>
        /// <param name="period"></param>
        /// <param name="isBackward"></param>
        /// <param name="isForward"></param>
        public void SetRelativePeriod(TimeSpan period, bool isBackward, bool isForward)
        {
            if (alarmConfiguration.AlarmDates.IsAbsolut)
                return;

            alarmConfiguration.AlarmDates.DateRelative = period;

            // Backward is always applied. Forward is honoured only when ForwardEnabled is set.
            alarmConfiguration.AlarmDates.IsBackward = isBackward;

            if (alarmConfiguration.AlarmDates.ForwardEnabled)
            {
                alarmConfiguration.AlarmDates.IsForward = isForward;

            }
            else
            {
                // This is forced false even when false was requested, so an earlier true is
                // cleared. The warning is logged only if forward was asked for.
                alarmConfiguration.AlarmDates.IsForward = false;

                if (isForward)
                    Log(MessageSeverity.Warning, RuntimeSource.Project, string.Format(ConfigSuite.Internationalization.StringTable.Alarm_IsForwardDisabled, Name.Text));
            }

            galarmConfigSetProperty();

        }
        /// <summary>
        ///  Definise alarme relative
        /// </summary>
        /// <param name="period"></param>
        /// <param name="isBackward"></param>
        /// <param name="isForward"></param>
        public void SetRelativePeriod(string period, bool isBackward, bool isForward)
        {
            // An unparsable period logs and returns with period and directions unchanged.
            if (!TimeSpan.TryParse(period, out var datex))
            {

                Log(MessageSeverity.Error, RuntimeSource.Project, AlarmDateError);

                return;
            }

            SetRelativePeriod(datex, isBackward, isForward);
            
            
        }
        /// <summary>
        /// Definise alarme relative
        /// </summary>
        /// <param name="period"></param>
        /// <param name="isBackward"></param>
        /// <param name="isForward"></param>
        public void SetRelativePeriod(double period, bool isBackward, bool isForward)
        {
            var dt = TimeSpan.FromSeconds(period);
                SetRelativePeriod(dt, isBackward, isForward);
           
        }
#endif
      
    }
}
