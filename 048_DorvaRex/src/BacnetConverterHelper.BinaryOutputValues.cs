/*
 * Turns a raw value into a typed .NET value chosen by a property-name string: text, unsigned or
 * signed integer, boolean, float, or a BACnet bit string. A null name or value, or a name not in
 * the switch, gives null, and conversion errors pass to the caller.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        private static object ConvertPropertyValue2(object Object_Type, object valueObj)
        {
            try
            {
                if (Object_Type != null && valueObj != null)
                {
                    // Casting the name to string throws InvalidCastException if it is not a
                    // string, and the catch below rethrows it.
                    switch ((string)Object_Type)
                    {
                        case "Description":
                        case "Object_Name":
                        case "Device_Type":
                        case "Active_Text":
                        case "Inactive_Text":
                        case "Event_Message_Texts":
                        case "Event_Message_Texts_Config":
                        case "Profile_Name":
                        case "Object_Identifier":
                            return valueObj.ToString();
                        case "Object_Type":
                        case "Notify_Type":
                        case "Event_State":
                        case "Reliability":
                        case "Time_Delay_Normal":
                        case "Notification_Class":
                        case "Elapsed_Active_Time":
                        case "Change_Of_State_Count":
                            // Convert.ToUInt32 throws OverflowException for negative or too-large
                            // input, so a value of -1 fails here rather than wrapping.
                            return System.Convert.ToUInt32(valueObj);
                        case "Polarity":
                        case "Time_Delay":
                        case "Feedback_Value":
                        case "Minimum_On_Time":
                        case "Minimum_Off_Time":
                            return System.Convert.ToInt32(valueObj);
                        case "Out_Of_Service":
                        case "Event_Detection_Enable":
                            // A string converts only from "True" or "False" in any letter case,
                            // and any nonzero number gives true.
                            return System.Convert.ToBoolean(valueObj);
                        case "Present_Value":
                        case "Relinquish_Default":
                            return System.Convert.ToSingle(valueObj);
                        case "Time_Of_State_Count_Reset":
                        case "Time_Of_Active_Time_Reset":
                        case "Change_Of_State_Time":
                        case "Event_Time_Stamps":
                        case "Priority_Array":
                            // These properties are returned as their text form and are not parsed.
                            return valueObj.ToString();
                        case "Status_Flags":
                        case "Acked_Transitions":
                        case "Event_Enable":
                            // The bit string is parsed from the value's text form, so that text
                            // must be in the form Parse accepts.
                            return System.IO.BACnet.BacnetBitString.Parse(valueObj.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace.
                throw;
            }
            // Reached for unknown property names and for null input.
            return null;
        }
    }
}
