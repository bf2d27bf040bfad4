using System.Collections.Generic;
using Kernel.Alarm;

namespace Kernel.Helpers
{
    /// <summary>
    /// The alarm kinds by the names scripts give them and the columns of the alarm history CSV that
    /// 057 SVAlarms.ExportAlarmsToCsv writes, in the order of
    /// AlarmHistItem.ConvertToCsvLineFields(null).
    /// </summary>
    public static partial class Constants
    {
        public static readonly Dictionary<string, AlarmFields> AlarmFieldsMappings = new Dictionary<string, AlarmFields>
        {
            { "HiHi", AlarmFields.HiHi },
            { "Hi", AlarmFields.Hi },
            { "Lo", AlarmFields.Lo },
            { "LoLo", AlarmFields.LoLo },
            { "Deviation", AlarmFields.Deviation },
            { "Freeze", AlarmFields.Freeze },
            { "WatchDog", AlarmFields.WatchDog },
            { "True", AlarmFields.True },
            { "False", AlarmFields.False },
            { "Enumeration", AlarmFields.Enumeration },
        };

        public static readonly string[] CsvAlarmsHeaders = { "Tag", "Type", "State", "Priority", "Value", "Start Time", "Return Time", "Ack Time" };
    }
}
