/*
 * Converts a raw value for a named analog-input property into the type used for that property.
 * Measurements become floats, enumerations and counts become unsigned integers, flag sets are
 * parsed into bit strings, and text fields become strings. The single method switches on the
 * property name; a null value or an unlisted name gives null, and conversion errors reach the
 * caller.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
	public partial class BacnetConverterHelper
	{
        /// <summary>
        /// t must be a string or null; any other type makes the cast throw InvalidCastException.
        /// </summary>
        private static object ConvertPropertyValue16(object t, object v)
        {
            object result = null;

            // A null value returns null before any conversion, whatever the property.
            if (v == null)
                return null;

            try
            {
                switch ((string)t)
                {
                    case "Present_Value":
                        // Numeric types and numeric strings both convert, for example "21.5"
                        // becomes 21.5f; text that is not a number throws FormatException.
                        result = Convert.ToSingle(v);
                        break;

                    case "Description":
                    case "Object_Name":
                    case "Priority_Array":
                    case "Device_Type":
                    case "Event_Time_Stamps":
                    case "Profile_Name":
                        result = v.ToString();
                        break;

                    case "Out_Of_Service":
                        result = Convert.ToBoolean(v);
                        break;

                    case "Limit_Enable":
                    case "Event_Enable":
                    case "Status_Flags":
                    case "Acked_Transitions":
                        // Parsing works on the value's text form, so its ToString must give
                        // bit-string text.
                        result = BacnetBitString.Parse(v.ToString());
                        break;

                    case "Max_Pres_Value":
                    case "Min_Pres_Value":
                    case "Resolution":
                    case "Deadband":
                    case "High_Limit":
                    case "Low_Limit":
                        result = Convert.ToSingle(v);
                        break;

                    case "Update_Interval":
                    case "Notification_Class":
                    case "Notify_Type":
                    case "Time_Delay":
                    case "Units":
                    case "Object_Type":
                        // A negative input such as -1 throws OverflowException rather than
                        // wrapping.
                        result = Convert.ToUInt32(v);
                        break;

                    case "Reliability":
                        result = Convert.ToUInt32(v);
                        break;

                    case "Object_Identifier":
                        result = v.ToString();
                        break;

                    case "Event_State":
                        result = Convert.ToUInt32(v);
                        break;

                    case "Cov_Increment":
                        result = Convert.ToSingle(v);
                        break;
                }
            }
            catch (Exception)
            {

                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
            // Names matching no case, including a null name, leave result null.
            return result;
        }
    }
}
