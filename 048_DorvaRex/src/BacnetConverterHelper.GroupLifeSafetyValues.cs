/*
 * Converts a loosely typed value into the CLR type used for a named BACnet property, with the
 * property name passed as a string. Two static helpers do the work independently: one handles a
 * small set of group-level names, and the other covers a wider set that includes enumerations,
 * flags, bit strings and readings. Neither helper shares state with the other. Each helper returns
 * null for a null value or an unrecognised name and passes conversion errors to the caller
 * unchanged.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Maps text-like names to value.ToString() and Object_Type to UInt32. The property
        /// argument must be a string, or the cast throws InvalidCastException, which is rethrown.
        /// </summary>
        private static object StringToObject(System.Object property, System.Object value)
        {
            // Checked before the property is inspected, so a null value gives null even when the
            // property is null.
            if (value == null)
                return null;
            try
            {
                if (property != null)
                {
                    if (((string)property) == "Profile_Name")
                    {
                        return value.ToString();
                    }
                    else if (((string)property) == "Description")
                    {
                        return value.ToString();
                    }
                    else if (((string)property) == "Object_Type")
                    {
                        // For example, "19" becomes 19u. Negative or non-numeric text throws
                        // OverflowException or FormatException.
                        return Convert.ToUInt32(value);
                    }
                    else if (((string)property) == "List_Of_Group_Members")
                    {
                        return value.ToString();
                    }
                    else if (((string)property) == "Object_Name")
                    {
                        return value.ToString();
                    }
                    else if (((string)property) == "Object_Identifier")
                    {
                        return value.ToString();
                    }
                    else if (((string)property) == "Present_Value")
                    {
                        return value.ToString();
                    }
                }
            }
            catch(Exception)
            {
                // Rethrows with the original stack trace, so callers see the exact conversion
                // failure.
                throw;
            }
            // Reached when the property is null or matches none of the names above.
            return null;
        }

        /// <summary>
        /// Maps a larger set of property names to target types: string, UInt32, Boolean,
        /// BacnetBitString or Single.
        /// </summary>
        private static object StringToObject_BimModel(object property, object value)
        {
            if (value != null)
            {
                object ob = null;
                try
                {
                    // Returns before the switch so that a null name never reaches the string cast.
                    if (property == null)
                        return null;

                    // String switch matching is exact and case-sensitive, so "present_value" falls
                    // to default and yields null.
                    switch ((string)property)
                    {
                        case "Description":
                        case "Member_Of":
                        case "Object_Identifier":
                        case "Object_Name":
                        case "Device_Type":
                        case "Profile_Name":
                        case "Life_Safety_Alarm_Values":
                            {
                                ob = value.ToString();
                                break;
                            }
                        case "Mode":
                        case "Accepted_Modes":
                        case "Object_Type":
                        case "Alarm_Values":
                        case "Units":
                        case "Setting":
                        case "Time_Delay":
                        case "Notification_Class":
                        case "Event_State":
                        case "Maintenance_Required":
                            {
                                // For example, "3" becomes 3u and true becomes 1u. Values outside
                                // the UInt32 range throw OverflowException.
                                ob = Convert.ToUInt32(value);
                                break;
                            }
                        case "Silenced":
                        case "Operation_Expected":
                            {
                                ob = Convert.ToUInt32(value);
                                break;
                            }
                        case "Event_Time_Stamps":
                            {
                                ob = value.ToString();
                                break;
                            }
                        case "Notify_Type":
                            {
                                ob = Convert.ToUInt32(value);
                                break;
                            }
                        case "Out_Of_Services":
                            {
                                // Accepts "True" or "false" text in any letter case, and any
                                // nonzero number gives true. Other text throws FormatException.
                                ob = Convert.ToBoolean(value);
                                break;
                            }
                        case "Fault_Values":
                            {
                                ob = value.ToString();
                                break;
                            }
                        case "Event_Enable":
                        case "Acked_Transitions":
                            {
                                // Builds the bit string from the value's text form. The library's
                                // parser decides which characters are accepted.
                                ob = BacnetBitString.Parse(value.ToString());
                                break;
                            }
                        case "Status_Flags":
                            {
                                ob = BacnetBitString.Parse(value.ToString());
                                break;
                            }
                        case "Direct_Reading":
                        case "Present_Value":
                        case "Tracking_Value":
                            {
                                // String input is parsed with the current thread culture, so
                                // "21.5" may fail or misread where a comma is the decimal
                                // separator.
                                ob = Convert.ToSingle(value);
                                break;
                            }
                        case "Reliability":
                            {
                                ob = Convert.ToUInt32(value);
                                break;
                            }
                        default:
                            {
                                // Unlisted names leave ob null, so the caller receives null rather
                                // than an error.
                                break;
                            }
                    }
                    return ob;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // A null value returns null without looking at the property name.
            return null;
        }
    }
}
