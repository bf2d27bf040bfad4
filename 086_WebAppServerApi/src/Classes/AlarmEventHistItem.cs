using System;
using System.Globalization;
using ConfigSuite.ProjectSettings;

namespace WebAppServerApi.Classes
{
    /// <summary>
    /// One row of the web viewer's alarm and event history (TagController, WebApiServer.SetEventAlarm),
    /// written from those callers: an alarm carries StartTime, an event EventTime, both already quoted
    /// and formatted with ProjectSettingsHandler.DateTimeFormatWithSeparator.
    /// </summary>
    public class AlarmEventHistItem
    {
        public string Message { get; set; }
        public int Priority { get; set; }
        public string StartTime { get; set; }
        public string ReturnTime { get; set; }
        public string AckTime { get; set; }
        public string EventTime { get; set; }
        public int AlarmState { get; set; }
        public int LastAlarmState { get; set; }
        public string TagName { get; set; }
        public string Group { get; set; }
        public string Type { get; set; }
        public string ObjectType { get; set; }
        public string TagValue { get; set; }
        public string Commentary { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The time the rows are sorted by, as Kernel's AlarmHistItem.OrderTime: the latest of the
        /// alarm's start, return and acknowledge times; an event's time.
        /// </summary>
        public DateTime OrderTime
        {
            get
            {
                DateTime ret = ParseTime(string.IsNullOrEmpty(StartTime) ? EventTime : StartTime);
                DateTime dateTime = ParseTime(ReturnTime);
                if (dateTime > ret)
                {
                    ret = dateTime;
                }
                dateTime = ParseTime(AckTime);
                if (dateTime > ret)
                {
                    ret = dateTime;
                }
                return ret;
            }
        }

        private static DateTime ParseTime(string time)
        {
            if (string.IsNullOrEmpty(time))
                return DateTime.MinValue;
            DateTime.TryParseExact(time.Trim('"'), ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result);
            return result;
        }
    }
}
