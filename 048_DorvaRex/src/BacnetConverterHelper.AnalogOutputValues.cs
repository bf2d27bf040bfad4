/*
 * Turns a raw property value into a typed value chosen by its property name: an unsigned integer,
 * a single-precision float, a boolean, a BacnetBitString, or the value's text. A null value, a
 * null name, or a name not listed gives null.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        private static object ConvertPropertyValue12(object name, object value)
        {
            // A null value returns null before the name is looked at.
            if (value == null)
            {
                return null;
            }

            if (name != null)
            {
                // The name must be a string, because any other type makes this cast throw.
                switch ((string)name)
                {
                    case "Units":
                    case "Time_Delay":
                    case "Reliability":
                    case "Notify_Type":
                    case "Event_State":
                    case "Object_Type":
                    case "Notification_Class":
                        // ToUInt32 throws when the number is out of range, so a value of -1 raises
                        // an OverflowException.
                        return System.Convert.ToUInt32(value);

                    case "Deadband":
                    case "Low_Limit":
                    case "High_Limit":
                    case "Resolution":
                    case "Cov_Increment":
                    case "Present_Value":
                    case "Max_Pres_Value":
                    case "Min_Pres_Value":
                    case "Relinquish_Default":
                        return System.Convert.ToSingle(value);

                    case "Out_Of_Service":
                        return System.Convert.ToBoolean(value);

                    case "Event_Enable":
                    case "Limit_Enable":
                    case "Status_Flags":
                    case "Acked_Transitions":
                        // The bit string is parsed from the value's text form.
                        return BacnetBitString.Parse(value.ToString());

                    case "Description":
                    case "Device_Type":
                    case "Object_Name":
                    case "Profile_Name":
                    case "Priority_Array":
                    case "Event_Time_Stamps":
                    case "Object_Identifier":
                        return value.ToString();
                }
            }

            // Names not listed in the switch end here.
            return null;
        }
    }
}
