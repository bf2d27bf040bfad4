using System;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
    /// <summary>
    /// Dates shown and stored by tags and alarms are in the project's time zone
    /// (ProjectSettingsHandler.LocalTimeZone), whatever the zone of the machine.
    /// </summary>
    public static class TimeZoneHelper
    {
        /// <summary>
        /// The date, taken as a time of this machine, in the project's time zone; unchanged when no
        /// project zone is set, and for DateTime.MinValue and MaxValue (no date).
        /// </summary>
        public static DateTime GetDateFromTimeZone(DateTime date)
        {
            TimeZoneInfo zone = ProjectSettingsHandler.LocalTimeZone;
            if (zone == null || date == DateTime.MinValue || date == DateTime.MaxValue)
                return date;
            return TimeZoneInfo.ConvertTime(date, zone);
        }
    }
}
