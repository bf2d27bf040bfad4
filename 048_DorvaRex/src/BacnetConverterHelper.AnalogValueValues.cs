/*
 * Converts a loosely typed value into the concrete type expected for a named property, using the
 * property name passed as a string. Numeric properties go through Convert, bit-string properties
 * through BacnetBitString.Parse on the value's text, and text-like properties become their
 * ToString form. Names with no case yield null.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public  partial class BacnetConverterHelper
    {
        /// <summary>
        /// objID must be a string or null; any other type fails the cast, and the
        /// InvalidCastException reaches the caller.
        /// </summary>
        private static object ConvertPropertyValue17(object objID, object value)
        {
            // Stays null when either argument is null or the name matches no case, so in those
            // cases callers get null instead of an exception.
            object y = null;

            if (objID != null && value != null)
            {
                try
                {
                    switch ((string)objID)
                    {
                        case "Present_Value":
                            // Convert.ToSingle reads strings with the current culture, so "1,5"
                            // and "1.5" can parse differently by locale, and unparsable text
                            // throws FormatException.
                            y = Convert.ToSingle(value);
                            break;
                        case "Out_Of_Service":
                            y = Convert.ToBoolean(value);
                            break;
                        case "Units":
                            // Convert.ToUInt32 rejects negative or too-large numbers with
                            // OverflowException, so -1 fails instead of wrapping around, while a
                            // float such as 2.6 is rounded to 3.
                            y = Convert.ToUInt32(value);
                            break;
                        case "Event_State":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Reliability":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Event_Enable":
                            // The bit string is parsed from the value's text, so the value must
                            // print in a form that BacnetBitString.Parse accepts.
                            y = BacnetBitString.Parse(value.ToString());
                            break;
                        case "Acked_Transitions":
                            y = BacnetBitString.Parse(value.ToString());
                            break;
                        case "Status_Flags":
                            y = BacnetBitString.Parse(value.ToString());
                            break;
                        case "Notification_Class":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Limit_Enable":
                            y = BacnetBitString.Parse(value.ToString());
                            break;
                        case "High_Limit":
                            y = Convert.ToSingle(value);
                            break;
                        case "Low_Limit":
                            y = Convert.ToSingle(value);
                            break;
                        case "Time_Delay":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Deadband":
                            y = Convert.ToSingle(value);
                            break;
                        case "Relinquish_Default":
                            y = Convert.ToSingle(value);
                            break;
                        case "Cov_Increment":
                            y = Convert.ToSingle(value);
                            break;
                        case "Notify_Type":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Device_Type":
                            y = value.ToString();
                            break;
                        case "Object_Type":
                            y = Convert.ToUInt32(value);
                            break;
                        case "Object_Name":
                            y = value.ToString();
                            break;
                        case "Object_Identifier":
                            y = value.ToString();
                            break;
                        case "Description":
                            y = value.ToString();
                            break;
                        case "Profile_Name":
                            y = value.ToString();
                            break;
                        case "Priority_Array":
                            // Composite properties such as this one and Event_Time_Stamps are kept
                            // as their ToString text and are not parsed.
                            y = value.ToString();
                            break;
                        case "Event_Time_Stamps":
                            y = value.ToString();
                            break;
                    }
                }
                catch (Exception)
                {
                    // Rethrowing keeps the original exception and stack trace, so conversion
                    // errors reach the caller unchanged.
                    throw;
                }
            }

            return y;
        }

    }
}
