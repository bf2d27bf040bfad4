/*
 * Converts a raw property value to the type its BACnet property name calls for: text via ToString,
 * numbers and booleans via System.Convert, or flags via BacnetBitString.Parse. A null value, a
 * null key and an unlisted name all give null.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        private static object ConvertPropertyValue4(object key, object value)
        {
            // A null value returns before the key is looked at, so a known key still gives null
            // here.
            if (value == null)
                return null;
            try
            {
                if (key != null)
                {
                    // The cast throws InvalidCastException when key is not a string, and the
                    // rethrow below passes it to the caller.
                    switch ((string)key)
                    {
                        case "Object_Name":
                        case "Description":
                        case "Profile_Name":
                        case "Event_Message_Texts_Config":
                        case "Event_Message_Texts":
                        case "Object_Identifier":
                        case "Input_Reference":
                        case "Count_Change_Time":
                        case "Event_Time_Stamps":
                        case "Limit_Enable":
                        case "Update_Time":
                            // Identifiers, timestamps and texts are returned as their ToString
                            // text, not parsed into structured types.
                            return value.ToString();

                        case "High_Limit":
                        case "Low_Limit":
                        case "Deadband":
                        case "Present_Value":
                        case "Cov_Increment":
                        case "Adjust_Value":
                        case "Scale_Factor":
                            // A string such as "2.5" is parsed with the current culture, so the
                            // decimal separator depends on the thread's locale.
                            return System.Convert.ToSingle(value);

                        case "Count_Before_Change":
                        case "Count":
                        case "Time_Delay":
                            return System.Convert.ToInt32(value);

                        case "Object_Type":
                        case "Event_State":
                        case "Notification_Class":
                        case "Reliability":
                        case "Notify_Type":
                        case "Units":
                        case "Time_Delay_Normal":
                            // Negative input such as -1 throws OverflowException because the
                            // target type is unsigned.
                            return System.Convert.ToUInt32(value);

                        case "Out_Of_Service":
                        case "Event_Detection_Enable":
                            return System.Convert.ToBoolean(value);

                        case "Event_Enable":
                        case "Acked_Transitions":
                        case "Status_Flags":
                            return BacnetBitString.Parse(value.ToString());
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
            // Reached for a null key or any name not listed in the switch.
            return null;
        }
    }
}
