/*
 * Turns a raw value for a property named by a string into a typed value: text, unsigned integer,
 * bit string, boolean, signed integer or float. The property name picks the conversion, and names
 * it doesn't know give null.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// The cast of i to string throws if i is any other type, and a null o returns null before
        /// the name is checked.
        /// </summary>
        private static object ConvertPropertyValue11(object i, object o)
        {
            if (o == null)
                return null;
            switch ((string)i)
            {
                case "Object_Identifier":
                case "Device_Type":
                case "Object_Name":
                case "Description":
                case "Active_Text":
                case "Inactive_Text":
                case "Change_Of_State_Count":
                case "Change_Of_State_Time":
                case "Profile_Name":
                case "Event_Time_Stamps":
                case "Event_Message_Texts":
                case "Event_Message_Texts_Config":
                    return o.ToString();
                case "Object_Type":
                case "Notification_Class":
                case "Event_State":
                case "Notify_Type":
                case "Reliability":
                case "Alarm_Value":
                case "Time_Delay_Normal":
                case "Time_Delay":
                case "Elapsed_Active_Time":
                case "Time_Of_State_Count_Reset":
                case "Time_Of_Active_Time_Reset":
                    // Convert.ToUInt32 throws on negative or non-numeric input, so "-1" gives an
                    // OverflowException instead of a value.
                    return Convert.ToUInt32(o);
                case "Acked_Transitions":
                case "Event_Enable":
                case "Status_Flags":
                    // The value is parsed from its text form, so o must render as text that
                    // BacnetBitString.Parse accepts.
                    return BacnetBitString.Parse(o.ToString());
                case "Event_Detection_Enable":
                case "Out_Of_Service":
                    return(Convert.ToBoolean(o));
                case "Polarity":
                    return Convert.ToInt32(o);
                case "Present_Value":
                    // Present_Value becomes a float, so "1" converts to 1f.
                    return Convert.ToSingle(o);
            }
            // Names with no matching case reach here and return null.
            return null;
        }
    }
}
