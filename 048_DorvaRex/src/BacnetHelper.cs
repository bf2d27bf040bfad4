/*
 * Turns driver items, which carry an object, a property and a list of raw values, into BACnet
 * values for a write, and turns BACnet values read from a device back into plain lists for
 * display. A write takes two steps. GetTypedValue chooses a conversion by property id and returns
 * a typed object, and GetBacnetValues then tags that object or passes it through to form the
 * BacnetValue array. Weekly schedules, exception schedules and calendar dates travel as XML text,
 * so each has a builder that writes the XML and a parser that reads it back. All members are
 * static and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.IO.BACnet.Storage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DorvaRex
{
    /// <summary>
    /// Paired builders and parsers must agree on element names and on date order. Exception
    /// schedule dates are day-month-year, while calendar entry dates are year-month-day.
    /// </summary>
    public class BacnetHelper
    {
        /// <summary>
        /// Retorna o tipo do valor corretamente para a propriedade em especifico.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public static object GetTypedValue(DriverItem item, BacnetPropertyIds propertyType)
        {
            // The empty string, not null, is the result for a null item and for cases that find
            // nothing to convert, such as a present value with no entries. GetBacnetValues later
            // wraps that string as a single value.
            object typedValue = "";

            // Only the item is checked for null; the cases below expect item.Values to be present.
            if (item == null)
                return typedValue;

            switch (propertyType)
            {
                // Bit-string properties go through ConverterInvert, which turns the boolean list
                // into a text of ones and zeros. The second argument is the least number of values
                // that must be present: 2 here, 3 for the event and acknowledge flags and 4 for
                // status flags.
                case BacnetPropertyIds.PROP_LIMIT_ENABLE:
                    typedValue = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, ConverterInvert(item, 2));
                    break;
                case BacnetPropertyIds.PROP_EVENT_ENABLE:
                case BacnetPropertyIds.PROP_ACKED_TRANSITIONS:
                case BacnetPropertyIds.PROP_ACK_REQUIRED:
                    typedValue = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, ConverterInvert(item, 3));
                    break;
                case BacnetPropertyIds.PROP_STATUS_FLAGS:
                    typedValue = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, ConverterInvert(item, 4));
                    break;
                // These list-valued properties convert every entry separately and return a
                // BacnetValue array, which GetBacnetValues passes through unchanged.
                case BacnetPropertyIds.PROP_OBJECT_PROPERTY_REFERENCE:
                case BacnetPropertyIds.PROP_ALARM_VALUES:
                case BacnetPropertyIds.PROP_FAULT_VALUES:
                case BacnetPropertyIds.PROP_LIFE_SAFETY_ALARM_VALUES:
                case BacnetPropertyIds.PROP_PRIORITY:
                case BacnetPropertyIds.PROP_ACCEPTED_MODES:
                case BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS:
                case BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG:
                case BacnetPropertyIds.PROP_RECIPIENT_LIST:
                case BacnetPropertyIds.PROP_DEVICE_ADDRESS_BINDING:
                case BacnetPropertyIds.PROP_PRESCALE:
                    typedValue = ConverterListValues(item);
                    break;
                case BacnetPropertyIds.PROP_START_TIME:
                case BacnetPropertyIds.PROP_STOP_TIME:
                case BacnetPropertyIds.PROP_COUNT_CHANGE_TIME:
                    #region PROP_START_TIME | PROP_STOP_TIME | PROP_COUNT_CHANGE_TIME
                    // Each entry is converted and then tagged as a time, so three raw values yield
                    // three time-tagged values in the same order.
                    List<BacnetValue> timeValues = new List<BacnetValue>();
                    foreach (var o in item.Values)
                    {
                        var converted = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, o);
                        timeValues.Add(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_TIME, converted));
                    }
                    typedValue = timeValues.ToArray();
                    break;
                #endregion
                case BacnetPropertyIds.PROP_PRESENT_VALUE:
                    #region PROP_PRESENT_VALUE
                    // Only the first entry matters. The text "null" in any case becomes an array
                    // holding one NULL-tagged value, which GetBacnetValues passes through; any
                    // other text is converted by type. With no entries, or a null first entry, the
                    // result stays the empty string.
                    if (item.Values.Count > 0)
                    {
                        var presentValue = item.Values[0];
                        if (presentValue != null)
                        {
                            if (presentValue.ToString().ToUpper() == "NULL")
                                typedValue = new BacnetValue[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL, null) };
                            else
                                typedValue = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, item.Values[0]);
                        }
                    }
                    break;
                #endregion
                case BacnetPropertyIds.PROP_WEEKLY_SCHEDULE:
                    #region PROP_WEEKLY_SCHEDULE
                    // There are seven slots, filled in list order, so the list may hold at most
                    // seven entries. Slots past item.Values.Count stay null, and a null entry
                    // becomes an empty daily schedule instead of being parsed.
                    BACnet.Base.BacnetDailySchedule[] weeklyValues = new BACnet.Base.BacnetDailySchedule[7];
                    for (var x = 0; x < item.Values.Count; x++)
                    {
                        // Each entry is the XML that ConvertBacnetJson writes for one day, and
                        // JsonConvert parses it back.
                        BACnet.Base.BacnetDailySchedule schedule = item.Values[x] == null ? new() : JsonConvert(item.Values[x].ToString());
                        weeklyValues[x] = schedule;
                    }

                    typedValue = weeklyValues;
                    break;
                #endregion
                case BacnetPropertyIds.PROP_DATE_LIST:
                    #region PROP_DATE_LIST
                    // The first entry holds calendar XML and is parsed by ConvertBacnetDate. A
                    // null first entry leaves the empty string. With no entries,
                    // ConverterListValues returns an empty array.
                    if (item.Values.Count > 0)
                    {
                        if (item.Values[0] != null)
                            typedValue = ConvertBacnetDate(item.Values[0].ToString());
                    }
                    else
                        typedValue = ConverterListValues(item);
                    break;
                #endregion
                case BacnetPropertyIds.PROP_PRIORITY_ARRAY:
                    #region PROP_PRIORITY_ARRAY
                    List<BacnetValue> priorityValues = new List<BacnetValue>();
                    foreach (var o in item.Values)
                    {
                        // Each slot's text is tested in this order. An integer keeps its number,
                        // "null" in any case releases the slot, "true" becomes 1, and any other
                        // text, "false" included, becomes 0. For the texts 5, NULL, true and off,
                        // the array is 5, null, 1, 0.
                        string text = o.ToString();
                        object priorityValue;

                        if (int.TryParse(text, out int number))
                            priorityValue = number;
                        else if (text != null && text.ToUpper() == "NULL")
                            priorityValue = null;
                        else if (text.ToString().ToUpper() == "TRUE")
                            priorityValue = 1;
                        else
                            priorityValue = 0;

                        // A released slot is tagged NULL and every other slot is tagged
                        // enumerated, so an integer priority value is also sent with the
                        // enumerated tag.
                        BacnetApplicationTags tag = priorityValue != null
                            ? BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED
                            : BacnetApplicationTags.BACNET_APPLICATION_TAG_NULL;

                        priorityValues.Add(new BacnetValue(tag, priorityValue));
                    }
                    typedValue = priorityValues.ToArray();
                    break;
                #endregion
                case BacnetPropertyIds.PROP_EFFECTIVE_PERIOD:
                    #region PROP_EFFECTIVE_PERIOD
                    // Entries that already hold a DateTime are kept and text entries are parsed.
                    // Entries that fail both are dropped, so the array may be shorter than the
                    // input list.
                    List<BacnetValue> dateValues = new List<BacnetValue>();
                    for (var x = 0; x < item.Values.Count; x++)
                    {
                        DateTime? date = null;
                        object current = item.Values[x];

                        if (current is DateTime currentDate)
                            date = currentDate;
                        else if (DateTime.TryParse(item.Values[x].ToString(), out DateTime parsedDate))
                            date = parsedDate;

                        if (date.HasValue)
                            dateValues.Add(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_DATE, date.Value));
                    }
                    typedValue = dateValues.ToArray();
                    break;
                #endregion
                case BacnetPropertyIds.PROP_EXCEPTION_SCHEDULE:
                    // The exception schedule needs at least one entry, whose text is the XML from
                    // ConvertBacnetExceptionSchedule; any further entries are ignored.
                    typedValue = XmlConvert(item.Values[0].ToString());
                    break;
                default:
                    // Any other property converts only the first entry. With no entries, the
                    // result stays the empty string.
                    if (item.Values.Count > 0)
                        typedValue = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, item.Values[0]);
                    break;
            }

            return typedValue;
        }

        /// <summary>
        /// Converte a classe do driver para o BacnetValue list of.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        static object ConverterListValues(object i)
        {
            // The argument must be a DriverItem or the cast throws; both calls in GetTypedValue
            // pass one.
            var item = (DriverItem)i;

            List<BacnetValue> Lvalues = new();
            foreach (var value in item.Values)
            {
                var converted = BacnetConverterHelper.ConvertValueToCorrectType(item.Object, item.Property, value);
                // The single-argument constructor is used here with no explicit tag, unlike the
                // time and priority cases, which set their tags.
                Lvalues.Add(new BacnetValue(converted));
            }
            return Lvalues.ToArray();
        }

        /// <summary>
        /// Builds a bit string as text. Each value goes through Convert.ToBoolean, then the words
        /// become digits, so the values true, false, true give "101". The parameter c is only a
        /// minimum count: all values are joined, not just the first c.
        /// </summary>
        static object ConverterInvert(object i, int c)
        {
            string s = "";
            var item = (DriverItem)i;
            if(item != null)
            {
                if (item.Values != null)
                {
                    // Fewer than c values throws, while a null item or a null list returns the
                    // empty string.
                    if (c > item.Values.Count)
                        throw new Exception("valor menor");

                    foreach (var u in item.Values)
                    {
                        s = s + Convert.ToBoolean(u).ToString();
                    }

                    s = s.Replace("False", "0").Replace("True", "1");
                }
            }
            return s;
        }

        /// <summary>
        /// Retorna o valor no tipo mais correto para a propriedade.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="objectType"></param>
        /// <param name="typedValue"></param>
        /// <returns></returns>
        public static BacnetValue[] GetBacnetValues(BacnetPropertyIds propertyType, BacnetObjectTypes objectType, object typedValue)
        {
            // Stays null when a list property's typed value is not a BacnetValue array, because
            // the as cast yields null instead of throwing.
            BacnetValue[] _values = null;

            switch (propertyType)
            {
                // Each enumerated property gets one value with an explicit enumerated tag, so the
                // tag does not depend on the runtime type of the typed value.
                case BacnetPropertyIds.PROP_ALARM_VALUE:
                case BacnetPropertyIds.PROP_EVENT_STATE:
                case BacnetPropertyIds.PROP_NOTIFY_TYPE:
                case BacnetPropertyIds.PROP_OBJECT_TYPE:
                case BacnetPropertyIds.PROP_POLARITY:
                case BacnetPropertyIds.PROP_RELIABILITY:
                case BacnetPropertyIds.PROP_UNITS:
                case BacnetPropertyIds.PROP_MODE:
                    _values = new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, typedValue) };
                    break;
                // GetTypedValue already built these lists as BacnetValue arrays, so they pass
                // through unchanged.
                case BacnetPropertyIds.PROP_ALARM_VALUES:
                case BacnetPropertyIds.PROP_DEVICE_ADDRESS_BINDING:
                case BacnetPropertyIds.PROP_FAULT_VALUES:
                case BacnetPropertyIds.PROP_PRIORITY:
                case BacnetPropertyIds.PROP_PRIORITY_ARRAY:
                case BacnetPropertyIds.PROP_RECIPIENT_LIST:
                case BacnetPropertyIds.PROP_START_TIME:
                case BacnetPropertyIds.PROP_STOP_TIME:
                case BacnetPropertyIds.PROP_LIFE_SAFETY_ALARM_VALUES:
                case BacnetPropertyIds.PROP_ACCEPTED_MODES:
                case BacnetPropertyIds.PROP_COUNT_CHANGE_TIME:
                case BacnetPropertyIds.PROP_PRESCALE:
                case BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS:
                case BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG:
                    _values = (typedValue as BacnetValue[]);
                    break;
                case BacnetPropertyIds.PROP_WEEKLY_SCHEDULE:
                    // The whole seven-day array becomes one value with the weekly schedule tag,
                    // not one value per day.
                    _values = new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_WEEKLY_SCHEDULE, typedValue) };
                    break;
                default:
                    BacnetValue[] arrayValues = null;
                    // These four properties may already arrive as arrays, such as the one-element
                    // NULL present value or the exception schedule list. Such an array is used as
                    // it is.
                    if (propertyType == BacnetPropertyIds.PROP_PRESENT_VALUE ||
                        propertyType == BacnetPropertyIds.PROP_OBJECT_PROPERTY_REFERENCE ||
                        propertyType == BacnetPropertyIds.PROP_EFFECTIVE_PERIOD ||
                        propertyType == BacnetPropertyIds.PROP_EXCEPTION_SCHEDULE)
                        arrayValues = typedValue as BacnetValue[];

                    // Binary value and binary output send their relinquish default as enumerated.
                    // Binary input joins them only for the present value.
                    bool isBinaryCommandable = objectType == BacnetObjectTypes.OBJECT_BINARY_VALUE || objectType == BacnetObjectTypes.OBJECT_BINARY_OUTPUT;
                    bool isBinary = isBinaryCommandable || objectType == BacnetObjectTypes.OBJECT_BINARY_INPUT;

                    // The checks run in order: an existing array comes first, then the two binary
                    // cases. Anything else, including the empty string from GetTypedValue, becomes
                    // one value through the one-argument constructor.
                    if (arrayValues != null)
                        _values = arrayValues;
                    else if (isBinaryCommandable && propertyType == BacnetPropertyIds.PROP_RELINQUISH_DEFAULT)
                        _values = new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, typedValue) };
                    else if (isBinary && propertyType == BacnetPropertyIds.PROP_PRESENT_VALUE)
                        _values = new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, typedValue) };
                    else
                        _values = new[] { new BacnetValue(typedValue) };
                    break;
            }

            return _values;
        }

        /// <summary>
        /// Retorna os valores formatados para serem utilizados na smartview.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static List<object> GetSmartViewValues(BacnetPropertyIds propertyType, BacnetValue value)
        {
            // Flattens one read value into a list of plain objects. The branch is chosen first by
            // the runtime type of value.Value, and by property id only after every type check
            // fails.
            List<object> values = new List<object>();
            if (value.Value is BacnetBitString)
            {
                // A recipient list keeps its bit string as one text item. Other bit strings give
                // one item per bit, so a bit string of length 4 yields four items.
                if (propertyType.Equals(BacnetPropertyIds.PROP_RECIPIENT_LIST))
                    values.Add(((BacnetBitString)value.Value).ToString());
                else
                    for (byte x = 0; x < ((BacnetBitString)value.Value).Length; x++)
                    {
                        values.Add(((BacnetBitString)value.Value).GetBit(x));
                    }
            }
            else if (value.Value is BacnetDeviceObjectPropertyReference)
            {
                // Four items are added in fixed order: device, object, property, array index.
                values.Add(((BacnetDeviceObjectPropertyReference)value.Value).DeviceId);
                values.Add(((BacnetDeviceObjectPropertyReference)value.Value).ObjectId);
                values.Add(((BacnetDeviceObjectPropertyReference)value.Value).PropertyId);
                values.Add(((BacnetDeviceObjectPropertyReference)value.Value).ArrayIndex);
            }
            else if (value.Value is byte[])
            {
                if (propertyType.Equals(BacnetPropertyIds.PROP_DEVICE_ADDRESS_BINDING))
                {
                    // BitConverter writes the bytes as hex pairs joined by dashes. Removing the
                    // dashes gives one compact text, so the bytes 0x0A and 0xFF become "0AFF".
                    var hexandstring = BitConverter.ToString((byte[])value.Value);

                    values.Add(hexandstring.Replace("-", ""));
                }
                else
                {
                    // Any other byte array gives one item per byte.
                    foreach (byte v in ((byte[])value.Value))
                        values.Add(v);
                }
            }
            else if (value.Value is DateTime[])
            {
                foreach (DateTime i in ((DateTime[])value.Value))
                    values.Add(i);
            }
            else if (value.Value is BACnet.Base.BacnetDailySchedule[])
            {
                #region Daily Schedule
                // Each day becomes one XML text, produced by ConvertBacnetJson.
                var daysSchedule = value.Value as BACnet.Base.BacnetDailySchedule[];

                foreach (var t in daysSchedule)
                {
                    values.Add(ConvertBacnetJson(t));
                }
                #endregion
            }
            else if (value.Value is BACnetCalendarEntry bacnetCalendarEntry)
            {
                #region object entry
                values.Add(ConvertBacnetCalendarEntry(bacnetCalendarEntry));
                #endregion
            }
            else if (propertyType == BacnetPropertyIds.PROP_PRIORITY_ARRAY)
            {
                #region PROP_PRIORITY_ARRAY
                // A null value is shown as the text "Null". This branch and the final one behave
                // the same way.
                if (value.Value is null)
                    values.Add("Null");
                else
                    values.Add(value.Value);
                #endregion
            }
            else
            {
                #region else
                if (value.Value is null)
                    values.Add("Null");
                else
                    values.Add(value.Value);
                #endregion
            }
            return values;
        }

        /// <summary>
        /// Serializes an exception schedule to XML text. The list is read in groups: a period
        /// entry, then an entry with the time values and usually the priority, and optionally a
        /// separate priority entry when the time-value entry carried none. A null or empty list
        /// gives a Value element that holds only an empty sequence element.
        /// </summary>
        public static string ConvertBacnetExceptionSchedule(List<BacnetValue> values)//monta a xml
        {
            string final =
                "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                "<Value xmlns=\"http://quamelin.com/drivers/BACnet\">";

            if (values == null || values.Count == 0)
            {
                final = final + "<SequenceOfBACnetSpecialEvent/>";
            }
            else
            {
            // The loop index moves past one whole group per pass, because the body also advances
            // it for the time-value and priority entries.
            for (int i = 0; i < values.Count; i++)
            {
                final = final + "<BACnetSpecialEvent>";

                // The period entry holds calendar entries. A raw byte array is a single date, and
                // a nested array is a list of dates.
                BacnetValue[] calendarEntry = values[i].Value as BacnetValue[];
                if (calendarEntry != null)
                {
                    for (int j = 0; j < calendarEntry.Length; j++)
                    {
                        BacnetValue bacnetValue = calendarEntry[j];
                        final = final + "<Period><CalendarEntry>";

                        byte[] array = bacnetValue.Value as byte[];
                        if (array != null)
                        {
                            if (array.Length > 3)
                            {
                                // Raw dates store the year as an offset from 1900 and need more
                                // than three bytes. They are written day-month-year, so a year
                                // byte of 100 gives 2000 in the third field. A shorter array still
                                // leaves an empty CalendarEntry element.
                                int year = array[0] + 1900;
                                int month = array[1];
                                int day = array[2];

                                final = final + "<Date>" + day + "-" + month + "-" + year + "</Date>";
                            }
                        }
                        else
                        {
                            BacnetValue[] dates = bacnetValue.Value as BacnetValue[];
                            if (dates != null)
                            {
                                foreach (var item in dates)
                                {

                                    var objResult = item.Value;

                                    if (objResult is DateTime)
                                    {
                                        DateTime result = (DateTime)objResult;
                                        // Decoded dates use the same day-month-year order, without
                                        // leading zeros, which is the order XmlConvert splits on.
                                        final = final + "<Date>" + result.Day + "-" + result.Month + "-" + result.Year + "</Date>";
                                    }
                                    else
                                    {
                                        // Any other value is written as its ToString text.
                                        final = final + "<Date>" + item.Value.ToString() + "</Date>";
                                    }
                                }
                            }
                        }
                        final = final + "</CalendarEntry></Period>";
                    }
                }

                // Steps to the entry after the period, which holds the time values and the event
                // priority.
                i++;
                if (values.Count > i)
                {
                    BacnetValue bc = values[i];
                    // noListTime marks an empty time list already written as self-closing.
                    // haveCycleTime marks that the priority has been written. haveEventTime marks
                    // an open BACnetTimeValue that still waits for its value.
                    bool noListTime = false;
                    bool haveCycleTime = false;
                    bool haveEventTime = false;

                    BacnetValue[] bacnetValues = bc.Value as BacnetValue[];

                    if (bacnetValues != null)
                    {
                        for (int y = 0; y < bacnetValues.Length; y++)
                        {
                            var values0 = bacnetValues[y].Value;

                            // The first element decides the shape of the list. An empty array
                            // inside a two-element entry means there are no time values, so a
                            // self-closing list is written and the next element is read as the
                            // priority. Otherwise the list is opened.
                            if (y is 0)
                            {
                                BacnetValue[] value0 = values0 as BacnetValue[];

                                if (value0 != null && value0.Length == 0 && bacnetValues.Length == 2)
                                {
                                    final = final + "<ListOfTimeValues/>";
                                    noListTime = true;
                                    continue;
                                }
                                final = final + "<ListOfTimeValues>";
                            }

                            // A DateTime that arrives while no time value is open starts a new
                            // BACnetTimeValue with only its time of day; the next element supplies
                            // the value.
                            if (values0 is DateTime)
                            {
                                DateTime currentDate = (DateTime)values0;

                                if (!haveEventTime)
                                {
                                    final = final + "<BACnetTimeValue>";
                                    final = final + "<Time>" + currentDate.TimeOfDay + "</Time>";
                                    haveEventTime = true;
                                    continue;
                                }
                            }

                            // A non-DateTime element that arrives while no time value is open
                            // closes the list and is taken as the event priority. It is written as
                            // its text, or left empty when null.
                            if (!haveEventTime)
                            {
                                if (!noListTime)
                                    final = final + "</ListOfTimeValues>";

                                final = final + "<EventPriority>";

                                if (values0 != null)
                                    final = final + values0;

                                final = final + "</EventPriority>";
                                haveCycleTime = true;
                            }
                            else
                            {
                                // The element after a time is that time's value, written inside an
                                // element named for its kind.
                                final = final + "<Value>";

                                if (values0 is BacnetObjectId)
                                {
                                    BacnetObjectId currentDate = (BacnetObjectId)values0;
                                    final = final + "<ObjectIdentifier><Type>" + currentDate.Type + "</Type><Instance>" + currentDate.instance + "</Instance></ObjectIdentifier>";
                                }
                                else
                                {
                                    BacnetValue[] value = values0 as BacnetValue[];
                                    if (value != null)
                                    {
                                        // An empty nested array is written as false, and a
                                        // non-empty one leaves the Value element empty.
                                        if (value.Length == 0)
                                        {
                                            final = final + "<Boolean>False</Boolean>";
                                        }
                                    }
                                    else
                                    {
                                        byte[] valueArray = values0 as byte[];
                                        if (valueArray != null)
                                        {
                                            // A single byte equal to 47 is written as true. Any
                                            // other byte array becomes Octets, with the decimal
                                            // bytes joined without separators, so the bytes 1 and
                                            // 23 give "123".
                                            if (valueArray.Length == 1 && valueArray[0] == 47)
                                            {
                                                final = final + "<Boolean>True</Boolean>";
                                            }
                                            else
                                            {
                                                final = final + "<Octets>";
                                                foreach (byte temp in valueArray)
                                                {
                                                    final = final + temp;
                                                }
                                                final = final + "</Octets>";
                                            }
                                        }
                                        else if (values0 is bool)
                                        {
                                            bool currentDate = (bool)values0;
                                            final = final + "<Boolean>" + currentDate + "</Boolean>";
                                        }
                                        else if (values0 is DateTime)
                                        {
                                            DateTime currentDate = (DateTime)values0;
                                            // Dates are written through DateTime.Date, whose text
                                            // follows the current culture and includes a time
                                            // part.
                                            final = final + "<Date>" + currentDate.Date + "</Date>";
                                        }
                                        else if (values0 is Double)
                                        {
                                            Double currentDate = (Double)values0;
                                            final = final + "<Double>" + currentDate + "</Double>";
                                        }
                                        else if (values0 is int)
                                        {
                                            // Signed and unsigned integers share the Integer
                                            // element.
                                            int currentDate = (int)values0;
                                            final = final + "<Integer>" + currentDate + "</Integer>";
                                        }
                                        else if (values0 is uint)
                                        {
                                            uint currentDate = (uint)values0;
                                            final = final + "<Integer>" + currentDate + "</Integer>";
                                        }
                                        else
                                        {
                                            // Strings and bit strings are the last kinds handled,
                                            // and a value of any other type leaves the Value
                                            // element empty.
                                            string str = values0 as string;
                                            if (str != null)
                                            {
                                                final = final + "<String>" + str + "</String>";
                                            }
                                            else if (values0 is BacnetBitString)
                                            {
                                                BacnetBitString currentDate = (BacnetBitString)values0;

                                                final = final + "<Bits>" + currentDate + "</Bits>";
                                            }
                                        }
                                    }
                                }

                                final = final + "</Value>";

                                final = final + "</BACnetTimeValue>";
                                // Resets the flag so the next DateTime starts a new time value.
                                haveEventTime = false;
                            }
                        }
                    }

                    // When the time-value entry carried no priority, the next list entry is taken
                    // as the group's priority. The time list is closed whenever that entry exists,
                    // but the priority is written only when the entry is a uint.
                    if (!haveCycleTime)
                    {
                        i++;
                        if (values.Count > i)
                        {
                            if (!noListTime)
                                final = final + "</ListOfTimeValues>";

                            var objResult = values[i].Value;

                            if (objResult is uint)
                            {
                                uint result = (uint)objResult;

                                final = final + "<EventPriority>" + result + "</EventPriority>";
                                haveCycleTime = true;
                            }
                        }
                    }

                    final = final + "</BACnetSpecialEvent>";
                }
            }
            }

            final = final + "</Value>";

            return final;
        }

        /// <summary>
        /// Converte a XML em BacnetValues
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        static System.IO.BACnet.BacnetValue[] XmlConvert(object i)//tranforma a XML para BacnetValue[]
        {
            // Parses exception-schedule XML into a flat array: one decoded value for each date
            // found under any Period element, followed by one value holding the time-value list
            // and the priority. Elements are matched by local name, so the namespace is ignored.
            // Null or empty text gives an empty array.
            List<BacnetValue> values = new List<BacnetValue>();
            if (!(string.IsNullOrEmpty(((string)i))))
            {
                // Malformed text makes XDocument.Parse throw, and the exception reaches the
                // caller.
                XDocument? xml = XDocument.Parse(((string)i));

                if (xml != null)
                {
                    //pega a parte <Period><CalendarEntry></CalendarEntry></Period> primeiro
                    List<XElement>? descendants = (from elem in xml.Root.Descendants() where elem.Name != null && elem.Name.LocalName == "Period" select elem)?.ToList();

                    if (descendants != null)
                    {
                        foreach (XElement descendant in descendants)
                        {
                            foreach (XNode period in descendant.Nodes().ToList())
                            {
                                XElement node = period as XElement;

                                if (node == null || node.Name.LocalName != "CalendarEntry")
                                    continue;

                                foreach (XElement date in node.Elements().ToList())
                                {
                                    // Dates are day-month-year, matching
                                    // ConvertBacnetExceptionSchedule. Any text without exactly
                                    // three dash-separated parts is skipped.
                                    string[] parts = date.Value.Split("-");

                                    if (parts.Length != 3)
                                        continue;

                                    // The year must lie from 1900 to 2155 so that its offset fits
                                    // a byte; 2100 becomes 200, while 1899 or 2156 fails the parse
                                    // and the date is skipped. Day and month must each fit a byte.
                                    if (byte.TryParse(parts[0], out byte day) &&
                                        byte.TryParse(parts[1], out byte month) &&
                                        int.TryParse(parts[2], out int year) &&
                                        byte.TryParse((year - 1900).ToString(), out byte bacnetYear))
                                    {
                                        // The byte order is year offset, month, day, then a fixed
                                        // fourth byte. This is the more-than-three-byte raw date
                                        // that ConvertBacnetExceptionSchedule reads back.
                                        BacnetValue rawDate = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_ENCODED, new byte[] { bacnetYear, month, day, 4 });

                                        values.Add(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_DECODED, new BacnetValue[] { rawDate }));
                                    }
                                }
                            }
                        }
                    }

                    //lista de horarios
                    List<XElement>? timeValues = xml.Root.Descendants().Where(SearchTimeValue()).ToList();

                    BacnetValue listOfTimeValues = default;
                    // Only the absent case is built. With no BACnetTimeValue elements, the list is
                    // an empty decoded array; when any are present, it stays default.
                    if (timeValues != null && timeValues.Count == 0)
                        listOfTimeValues = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_DECODED, new BacnetValue[0]);

                    //prioridade do evento
                    List<XElement>? priorities = (from elem in xml.Root.Descendants() where elem.Name != null && elem.Name.LocalName == "EventPriority" select elem)?.ToList();

                    BacnetValue eventPriority = default;
                    if (priorities != null)
                    {
                        // Every text node of every EventPriority element overwrites the one
                        // before, so the last one wins. The text is stored as a string under the
                        // unsigned integer tag, and with no priority the value stays default.
                        foreach (XElement priority in priorities)
                        {
                            foreach (XNode node in priority.Nodes().ToList())
                            {
                                XText text = node as XText;
                                if (text != null)
                                    eventPriority = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT, text.Value);
                            }
                        }
                    }

                    // The time list and priority are appended once, after all the dates, even when
                    // the XML holds several special events.
                    values.Add(new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_DECODED, new BacnetValue[] { listOfTimeValues, eventPriority }));
                }
            }
            return values.ToArray();
        }
        /// <summary>
        /// Recupera os valores do Type que tem como base o driver.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private static string ConvertBacnetJson(BACnet.Base.BacnetDailySchedule i)//cria um XML que representa BACnet.Base.BacnetDailySchedule
        {
            // Builds XML for one day. Each time value becomes a Time element and a Value element,
            // whose child is named after the value's application tag with the common prefix
            // removed, so the real tag gives REAL. JsonConvert reads this layout back.
            string values = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                "<Value xmlns=\"http://quamelin.com/drivers/BACnet\">";

            values += "<DaySchedule>";
            foreach (var d in i.DaySchedule)
            {
                values += "<BACnetTimeValue>";

                values = values + "<Time>" + d.Time + "</Time>";

                var tag = d.Value.Tag;

                values += "<Value>";
                
                var type = tag.ToString();

                // Removing the prefix gives short names, and ConvertToApplicationTag restores them
                // by adding the prefix back.
                if (type.StartsWith("BACNET_APPLICATION_TAG_"))
                    type = type.Replace("BACNET_APPLICATION_TAG_", "");

                // The value is written as the ToString text of the stored object.
                values = values + "<" + type + ">" + d.Value.Value + "</" + type + ">";

                values += "</Value>";

                values += "</BACnetTimeValue>";
            }
            values += "</DaySchedule>";

            values += "</Value>";

            return values;
        }

        static BACnet.Base.BacnetDailySchedule JsonConvert(object i)// converte o xml de PROP_WEEKLY_SCHEDULE que representa BACnet.Base.BacnetDailySchedule para um fromato reverso 
        {
            // Parses one day's XML back into a daily schedule. Null or empty text gives a schedule
            // with an empty time-value list.
            BACnet.Base.BacnetDailySchedule schedule = new();
            schedule.DaySchedule = new();
            if (!(string.IsNullOrEmpty(((string)i))))
            {
                XDocument? xml = XDocument.Parse((string)i);
                List<XElement>? xdoc = null;

                if (xml != null)
                    xdoc = (from elem in xml.Root.Descendants() where elem.Name != null && elem.Name.LocalName == "BACnetTimeValue" select elem)?.ToList();

                if (xdoc != null)
                {
                    foreach (XElement v in xdoc)
                    {
                        // The children of each BACnetTimeValue are read in pairs, a time element
                        // then a value element. For a full pair, c advances once inside and once
                        // at the end. It advances only once for a node that is not an element or
                        // for a last node without a partner.
                        List<XNode> time = v.Nodes().ToList();

                        var c = 0;//limit of for
                        while (c < time.Count)
                        {
                            if (time.Count > c + 1)
                            {
                                XElement timeElement = time[c] as XElement;

                                if (timeElement != null)
                                {
                                    // Time text that cannot be parsed leaves result at
                                    // DateTime.MinValue, and that time is still stored.
                                    DateTime.TryParse(timeElement.Value, out DateTime result);
                                    var genericTime = new System.IO.BACnet.BacnetGenericTime(result, System.IO.BACnet.BacnetTimestampTags.TIME_STAMP_TIME, 0);

                                    // Moves to the node after the time, which is expected to be
                                    // the Value element.
                                    c++;
                                    XElement x = time[c] as XElement;

                                    if (x != null)
                                    {
                                        // The name of the Value element's first child picks the
                                        // tag, and the Value element's whole text is deserialized
                                        // with that tag.
                                        var value = x.FirstNode as XElement;//for read "Value"

                                        if (value != null && value.Name != null && !string.IsNullOrEmpty(value.Name.LocalName))
                                        {
                                            // Names that match no tag fall back to the character
                                            // string tag.
                                            var tag = ConvertToApplicationTag(value.Name.LocalName);

                                            var val = System.IO.BACnet.Storage.Property.DeserializeValue(x.Value, tag);

                                            BACnet.Base.BacnetTimeValue timeValue = new BACnet.Base.BacnetTimeValue(genericTime, val);
                                            schedule.DaySchedule.Add(timeValue);
                                        }
                                    }
                                }
                            }
                            c++;
                        }
                    }
                }
            }

            return schedule;
        }

        /// <summary>
        /// Adds the common prefix back, so "REAL" becomes BACNET_APPLICATION_TAG_REAL. Any name
        /// that does not parse gives the character string tag.
        /// </summary>
        static System.IO.BACnet.BacnetApplicationTags ConvertToApplicationTag(object i)//converte uma string para um BacnetApplicationTags
        {
            if (System.Enum.TryParse("BACNET_APPLICATION_TAG_" + (string)i, out System.IO.BACnet.BacnetApplicationTags value))
                return value;

            return System.IO.BACnet.BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING;
        }
        /// <summary>
        /// Writes calendar dates as year-month-day, with 1900 added back to the year offset.
        /// Entries that are not BacnetDate are left out, so a calendar with no dates gives an empty
        /// sequence element.
        /// </summary>
        static string ConvertBacnetCalendarEntry(BACnetCalendarEntry i)
        {
            string values = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                "<Value xmlns=\"http://quamelin.com/drivers/BACnet\">";

            values += "<SequenceOfBACnetCalendarEntry>";

            foreach (var entry in i.Entries)
            {
                if (entry is BacnetDate b)
                {
                    values += "<BACnetCalendarEntry>";

                    values = values +
                        "<Date>" +
                        (b.year + 1900) +
                        "-" +
                        b.month +
                        "-" +
                        b.day +
                        "</Date>";

                    values += "</BACnetCalendarEntry>";
                }
            }

            values += "</SequenceOfBACnetCalendarEntry>";

            values += "</Value>";
            return values;
        }

        /// <summary>
        /// Reads calendar XML back. Each child element of each BACnetCalendarEntry is split on
        /// dashes into year, month and day, and non-digits are removed from each part. Parts beyond
        /// the third are ignored, and entries that fail to parse are skipped.
        /// </summary>
        static BACnetCalendarEntry ConvertBacnetDate(object i)
        {
            BACnetCalendarEntry entry = new();
            entry.Entries = new List<object>();
            if (!(string.IsNullOrEmpty(((string)i))))
            {
                XDocument? xml = XDocument.Parse((string)i);

                if (xml != null)
                {
                    List<XElement>? descendants = (from elem in xml.Root.Descendants() where elem.Name != null && elem.Name.LocalName == "BACnetCalendarEntry" select elem)?.ToList();

                    if (descendants != null)
                    {
                        foreach (XElement descendant in descendants)
                        {
                            List<XNode> time = descendant.Nodes().ToList();

                            for (int a = 0; a < time.Count; a++)
                            {
                                XElement v = time[a] as XElement;

                                if (v == null)
                                    continue;

                                var values = v.Value.Split("-");

                                if (values.Length > 2)
                                {
                                    var year = KeepDigits(values[0]);
                                    var month = KeepDigits(values[1]);
                                    var day = KeepDigits(values[2]);

                                    if (int.TryParse(year, out int y) &&
                                        byte.TryParse(month, out byte mon) &&
                                        byte.TryParse(day, out byte d))
                                    {
                                        // The year is stored as an offset from 1900, matching
                                        // ConvertBacnetCalendarEntry; the fourth argument is a
                                        // fixed value.
                                        var date = new System.IO.BACnet.BacnetDate((byte)(y - 1900), mon, d, 255);

                                        entry.Entries.Add(date);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return entry;
        }

        /// <summary>
        /// Null or empty text gives the empty string. Otherwise every non-digit character is
        /// removed, so "a1b2" gives "12".
        /// </summary>
        static string KeepDigits(object i)//mantem somente os digitos do texto
        {
            if (string.IsNullOrEmpty(((string)i)))
                return "";

            return System.Text.RegularExpressions.Regex.Replace(((string)i), "[^0-9]", "");
        }

        /// <summary>
        /// Matches BACnetTimeValue elements by local name alone, ignoring the namespace.
        /// </summary>
        static Func<XElement, bool> SearchTimeValue()
        {
            return elem => elem.Name != null && elem.Name.LocalName == "BACnetTimeValue";
        }
    }
}
