using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Kernel.Alarm;

namespace Kernel.Helpers
{
    public static partial class ProtobufConverter
    {
        /// <summary>
        /// The event items of one event file batch sent by the partner server (MasterListenerClientHelper.DownLoadEventFiles).
        /// </summary>
        public static List<EventEngItem> ConvertToDicDataChangeEvent(IEnumerable<string> items)
        {
            return ConvertToListEventItems(items.ToList());
        }

        /// <summary>
        /// A date as a protobuf timestamp; a local or unspecified date is taken as local time.
        /// </summary>
        public static Timestamp ConvertToTimeStamp(this DateTime date)
        {
            return Timestamp.FromDateTime(date.ToUniversalTime());
        }
    }
}
