/*
 * Translates property names given as strings into BacnetPropertyIds values, using three private
 * static lookups that each accept a different set of names. Each lookup casts its argument to
 * string and switches on it, so a name must match exactly, including case and underscores. Names
 * that appear in more than one lookup, such as Description or Present_Value, map to the same enum
 * value in each. A name that a lookup does not list, including null, falls back to
 * PROP_OBJECT_IDENTIFIER. That fallback looks the same as a real Object_Identifier match, so
 * callers cannot tell the two apart.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Converts a string representation of a Bacnet property identifier to its corresponding BacnetPropertyIds enum value.
        /// </summary>
        /// <param name="i">A string representation of the Bacnet property identifier.</param>
        /// <returns>The corresponding BacnetPropertyIds enum value, or PROP_OBJECT_IDENTIFIER if the input is not recognized.</returns>
        private static BacnetPropertyIds ResolveObjectPropertyId(object i)
        {
            // The cast throws InvalidCastException when i is a non-string object such as a boxed
            // enum or int. A null reference casts to a null string, which matches no case and so
            // reaches default.
            switch ((string)i)
            {
                // Date_List is listed only in this lookup, so passing it to the other two lookups
                // returns the fallback value.
                case "Date_List":
                    return BacnetPropertyIds.PROP_DATE_LIST;

                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;

                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;

                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;

                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;

                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;

                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;

                // Unlisted names are not rejected; they become PROP_OBJECT_IDENTIFIER, so a
                // misspelled name silently targets the identifier property.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Maps binary output property names and is the largest of the three lookups. It follows
        /// the same cast, exact-match and fallback rules as the other two.
        /// </summary>
        private static BacnetPropertyIds ConvertToBacnetPropertyIdentifierBinaryOutput(object i)
        {
            switch ((string)i)
            {
                // Active_Text and the other names listed only here return the fallback value from
                // the other two lookups.
                case "Active_Text":
                    return BacnetPropertyIds.PROP_ACTIVE_TEXT;

                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;

                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;

                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;

                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;

                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;

                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;

                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;

                case "Relinquish_Default":
                    return BacnetPropertyIds.PROP_RELINQUISH_DEFAULT;

                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;

                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;

                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;

                // Although the default label sits among the cases, C# takes it only after every
                // case label fails to match. The names below it, from Acked_Transitions to
                // Time_Of_State_Count_Reset, still match normally, and moving default to the end
                // would not change any result.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;

                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;

                case "Alarm_Value":
                    return BacnetPropertyIds.PROP_ALARM_VALUE;

                case "Change_Of_State_Count":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_COUNT;

                case "Change_Of_State_Time":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_TIME;

                case "Elapsed_Active_Time":
                    return BacnetPropertyIds.PROP_ELAPSED_ACTIVE_TIME;

                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;

                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;

                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;

                case "Inactive_Text":
                    return BacnetPropertyIds.PROP_INACTIVE_TEXT;

                case "Minimum_On_Time":
                    return BacnetPropertyIds.PROP_MINIMUM_ON_TIME;

                case "Minimum_Off_Time":
                    return BacnetPropertyIds.PROP_MINIMUM_OFF_TIME;

                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;

                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;

                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;

                case "Time_Of_Active_Time_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_ACTIVE_TIME_RESET;

                case "Time_Of_State_Count_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_STATE_COUNT_RESET;
            }
        }

        /// <summary>
        /// Converts a Bacnet property identifier to a corresponding BacnetPropertyIds enum value.
        /// </summary>
        /// <param name="i">The Bacnet property identifier to convert.</param>
        /// <returns>The corresponding BacnetPropertyIds enum value, or PROP_OBJECT_IDENTIFIER if the input is not recognized.</returns>
        private static BacnetPropertyIds ResolveCommandPropertyId(object i)
        {
            // Matching is ordinal and case-sensitive. For example, "Present_Value" returns
            // PROP_PRESENT_VALUE, while "present_value" matches nothing and returns
            // PROP_OBJECT_IDENTIFIER.
            switch ((string)i)
            {
                // Action, Action_Text, All_Writes_Successful and In_Process are recognized only by
                // this lookup.
                case "Action":
                    return BacnetPropertyIds.PROP_ACTION;

                case "Action_Text":
                    return BacnetPropertyIds.PROP_ACTION_TEXT;

                case "All_Writes_Successful":
                    return BacnetPropertyIds.PROP_ALL_WRITES_SUCCESSFUL;

                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;

                case "In_Process":
                    return BacnetPropertyIds.PROP_IN_PROCESS;

                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;

                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;

                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;

                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;

                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;

                // As in the other lookups, unlisted names and null both end here rather than
                // raising an error.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
