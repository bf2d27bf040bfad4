// Stand-in for the schedule types of the BACnet library (namespace BACnet.Base: BacnetDailySchedule
// and BacnetTimeValue) and for System.IO.BACnet.Storage.Property.DeserializeValue, which reads a
// value from its text as an application tag names it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.BACnet;

namespace BACnet.Base
{
    /// <summary>
    /// One time of day and the value that takes effect then.
    /// </summary>
    public class BacnetTimeValue
    {
        public BacnetTimeValue(BacnetGenericTime time, BacnetValue value)
        {
            Time = time;
            Value = value;
        }

        public BacnetGenericTime Time { get; set; }

        public BacnetValue Value { get; set; }
    }

    /// <summary>
    /// The time-value pairs of one day of a weekly schedule.
    /// </summary>
    public class BacnetDailySchedule
    {
        public List<BacnetTimeValue> DaySchedule { get; set; } = new List<BacnetTimeValue>();
    }
}

namespace System.IO.BACnet.Storage
{
    public static class Property
    {
        /// <summary>
        /// The value written as text, read as the tag's type (numbers in invariant culture, octet
        /// strings in hexadecimal, bit strings as '0'/'1', object ids as TYPE:instance).
        /// </summary>
        public static BacnetValue DeserializeValue(string value, BacnetApplicationTags type)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (type)
            {
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL:
                    return new BacnetValue(type, null);
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN:
                    return new BacnetValue(type, bool.Parse(value));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT:
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED:
                    return new BacnetValue(type, uint.Parse(value, ci));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_SIGNED_INT:
                    return new BacnetValue(type, int.Parse(value, ci));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL:
                    return new BacnetValue(type, float.Parse(value, ci));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_DOUBLE:
                    return new BacnetValue(type, double.Parse(value, ci));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_OCTET_STRING:
                    return new BacnetValue(type, Convert.FromHexString(value.Replace("-", "").Replace(" ", "")));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_BIT_STRING:
                    return new BacnetValue(type, BacnetBitString.Parse(value));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_DATE:
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_TIME:
                    return new BacnetValue(type, DateTime.Parse(value, ci));
                case BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID:
                    return new BacnetValue(type, BacnetObjectId.Parse(value));
                default:
                    return new BacnetValue(type, value);
            }
        }
    }
}
