/*
 * Maps a property name string and a raw value to a typed value for BACnet use: text-like
 * properties become strings, numeric and enumerated ones UInt32, flag sets BacnetBitString, and
 * Out_Of_Service a bool. Two static helpers share this pattern. A null value or an unlisted name
 * yields null. The second helper covers fewer names and reads Present_Value as a bool instead of a
 * UInt32. Conversion exceptions reach the caller unchanged.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Names are exact, case-sensitive matches. For example, "Present_Value" with "7" gives 7u,
        /// while "present_value" falls to default and returns null. Convert.ToUInt32 throws
        /// FormatException for non-numeric text and OverflowException for negative numbers.
        /// </summary>
        private static Object ConvertToBacnetValue(string propName, object value)
        {
            try
            {
                if (value == null)
                    return null;
                // Holds the converted result and stays null when no case matches.
                var propID = null as Object;

                switch (propName)
                {

                    case "Object_Identifier":
                        propID = value.ToString();
                        break;
                    case "Object_Name":
                    case "Active_Text":
                    case "Inactive_Text":
                    case "Profile_Name":
                    case "Description":
                    case "Priority_Array":
                        propID = value.ToString();
                        break;
                    case "Object_Type":
                        propID = System.Convert.ToUInt32(value);
                        break;
                    case "Present_Value":
                        propID = System.Convert.ToUInt32(value);
                        break;
                    case "Event_State":
                    case "Minimum_Off_Time":
                    case "Minimum_On_Time":
                    case "Relinquish_Default":
                    case "Elapsed_Active_Time":
                    case "Change_Of_State_Count":
                    case "Notification_Class":
                    case "Notify_Type":
                    case "Alarm_Value":
                    case "Time_Delay":
                    case "Reliability":
                        propID = System.Convert.ToUInt32(value);
                        break;
                    case "Event_Time_Stamps":
                    case "Time_Of_State_Count_Reset":
                    case "Time_Of_Active_Time_Reset":
                    case "Change_Of_State_Time":
                        propID = value.ToString();
                        break;
                    case "Event_Enable":
                    case "Acked_Transitions":
                    case "Status_Flags":
                        // The value is parsed from its string form, so a non-string input must
                        // format as a bit-string text.
                        propID = BacnetBitString.Parse(value.ToString());
                        break;
                    case "Out_Of_Service":
                        // Convert.ToBoolean accepts the strings "True" or "False" in any casing,
                        // and maps any nonzero number to true.
                        propID = System.Convert.ToBoolean(value);
                        break;
                    default:
                        break;
                }
                return propID;
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace, so callers see the conversion
                // failure itself.
                throw;
            }

        }
           

        private static Object ConvertPropertyValueFallback(string propName, object value)
        {

            try
            {

                if (value == null)
                    return null;
                var propID = null as Object;

                switch (propName)
                {

                    case "Object_Type":
                        propID = System.Convert.ToUInt32(value);
                        break;
                    case "Object_Name":
                    case "Profile_Name":
                    case "Description":
                        propID = value.ToString();
                        break;
                    case "Date_List":
                        propID = value.ToString();
                        break;
                    case "Object_Identifier":
                        propID = value.ToString();

                        break;

                    // Unlike the first helper, this gives a bool. The number 1 becomes true, but
                    // the string "1" throws FormatException.
                    case "Present_Value":
                        propID = System.Convert.ToBoolean(value);
                        break;
                    default:
                        break;
                }

                return propID;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
