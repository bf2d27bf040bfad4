/*
 * Turns a loosely typed value into the typed form that a named BACnet property expects: one method
 * for a multi-state value object and one for an event-related object. The property name chooses
 * the conversion: plain string, unsigned 32-bit integer, bit string or boolean. A null value, a
 * null name or a name not in the switch gives null, and failed conversions reach the caller
 * unchanged.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    /// <summary>
    /// Class of helper for convert BACnet objects
    /// </summary>
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Method obtains a correct value for a property
        /// </summary>
        /// <param name="i">property name</param>
        /// <param name="o">value property as string</param>
        private static object ConvertPropertyValue10(object i, object o)
        {
            // A null value returns null before the name is examined, so no conversion runs on it.
            if (o == null)
                return null;

            // v stays null when the name is null or not listed, so unknown properties give null
            // rather than an error.
            object v = null;
            try
            {
                if (i != null)
                {
                    // The cast needs i to be a string; any other type throws InvalidCastException.
                    switch ((string)i)
                    {
                        case "State_Text":
                        case "Description":
                        case "Object_Name":
                        case "Profile_Name":
                        case "Priority_Array":
                        case "Event_Time_Stamps":
                        case "Object_Identifier":
                            // The value's own ToString text is used, so a number 5 becomes "5".
                            v = o.ToString();
                            break;
                        case "Time_Delay":
                        case "Event_State":
                        case "Notify_Type":
                        case "Object_Type":
                        case "Reliability":
                        case "Alarm_Values":
                        case "Fault_Values":
                        case "Present_Value":
                        case "Number_Of_States":
                        case "Notification_Class":
                        case "Relinquish_Default":
                            // A numeric string such as "3" gives 3u; negative or non-numeric text
                            // throws OverflowException or FormatException.
                            v = Convert.ToUInt32(o);
                            break;
                        case "Event_Enable":
                        case "Status_Flags":
                        case "Acked_Transitions":
                            // The value is parsed from its text form into the library's bit string
                            // type.
                            v = BacnetBitString.Parse(o.ToString());
                            break;
                        case "Out_Of_Service":
                            // Strings "True" or "false" convert; other text throws
                            // FormatException.
                            v = Convert.ToBoolean(o);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original exception and stack trace.
                throw;
            }

            return v;
        }

        /// <summary>
        /// Method obtains a correct value for a property
        /// </summary>
        /// <param name="i">property name</param>
        /// <param name="o">value property as string</param>
        private static object ConvertEventValue(object i, object o)
        {
            if (o == null)
                return null;

            object v = null;
            try
            {
                if (i != null)
                {
                    // As above, this cast throws InvalidCastException when the name is not a
                    // string.
                    switch ((string)i)
                    {
                        case "Priority":
                        case "Object_Type":
                        case "Notification_Class":
                            v = Convert.ToUInt32(o);
                            break;
                        case "Object_Name":
                        case "Description":
                        case "Profile_Name":
                        case "Recipient_List":
                        case "Object_Identifier":
                            v = o.ToString();
                            break;
                        case "Ack_Required":
                            // Ack_Required here is a bit string, as with Acked_Transitions above.
                            v = BacnetBitString.Parse(o.ToString());
                            break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Null when the name is null or not one of these eleven cases.
            return v;
        }
    }
}
