/*
 * Converts a property value to the type picked by its property name, given as a string: single,
 * boolean, parsed bit string, unsigned or signed integer, or plain text. Names not listed, and
 * null values, give null.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Convert a property value
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="value">Value of the property</param>
        /// <returns>Converted value</returns>
        private static Object ConvertPropertyValue7(Object propertyName, Object value)
        {
            try
            {
                // A null value returns null before the name is read, so the name's type is not
                // checked in that case.
                if (null == value)
                    return null;

                // A name that is not a string throws InvalidCastException here; a null name casts
                // to null and falls to default.
                switch ((string)propertyName)
                {
                    case "Tracking_Value":
                    case "Present_Value": return Convert.ToSingle(value);
                    case "Out_Of_Service": return Convert.ToBoolean(value);
                    case "Status_Flags":
                    case "Event_Enable":
                    // The bit string is parsed from the value's text form.
                    case "Acked_Transitions": return BacnetBitString.Parse(value.ToString());
                    case "Operation_Expected":
                    case "Notify_Type":
                    case "Notification_Class":
                    case "Time_Delay_Normal":
                    case "Mode":
                    case "Silenced":
                    case "Reliability":
                    case "Event_State":
                    case "Object_Type":
                    case "Alarm_Values":
                    case "Fault_Values":
                    // Non-numeric text throws FormatException; negative numbers such as -1 throw
                    // OverflowException.
                    case "Maintenance_Required": return Convert.ToUInt32(value);
                    case "Time_Delay": return Convert.ToInt32(value);
                    case "Member_Of":
                    case "Zone_Members":
                    case "Device_Type":
                    case "Profile_Name":
                    case "Description":
                    case "Object_Name":
                    case "Object_Identifier":
                    case "Accepted_Modes":
                    case "Event_Time_Stamps":
                    case "Event_Message_Texts_Config":
                    case "Event_Message_Texts":
                    // These values are passed on only as their ToString text.
                    case "Life_Safety_Alarm_Values": return value.ToString();
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                // Exceptions from the conversions propagate unchanged.
                throw;
            }
            return null;
        }
    }
}
