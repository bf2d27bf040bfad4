/*
 * Turns a property name, written as text such as "Present_Value", into the matching
 * BacnetPropertyIds value from the System.IO.BACnet library. The names covered include state text,
 * feedback value, priority array and relinquish default, which suit a multi-state output object.
 * It is a private static member of the partial BacnetConverterHelper class, so only code inside
 * that class can call it.
 */
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// The argument is cast straight to string, so a boxed non-string value throws
        /// InvalidCastException. A null reference casts to a null string, matches no case and falls
        /// to the default.
        /// </summary>
        private static BacnetPropertyIds ParsePropertyId7(object i)
        {
            switch ((string)i)
            {
                // Matching is exact and ordinal, so case and underscores must match: "state_text"
                // or "State Text" match nothing and fall to the default.
                case "State_Text":
                    return BacnetPropertyIds.PROP_STATE_TEXT;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Feedback_Value":
                    return BacnetPropertyIds.PROP_FEEDBACK_VALUE;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
                case "Number_Of_States":
                    return BacnetPropertyIds.PROP_NUMBER_OF_STATES;
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                // The switch compares whole strings, so "Time_Delay_Normal" gets its own entry and
                // never matches the shorter "Time_Delay" above.
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Relinquish_Default":
                    return BacnetPropertyIds.PROP_RELINQUISH_DEFAULT;
                case "Event_Message_Texts":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
                case "Event_Detection_Enable":
                    return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
                case "Current_Command_Priority":
                    return BacnetPropertyIds.PROP_CURRENT_COMMAND_PRIORITY;
                case "Event_Message_Texts_Config":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
                // Any unlisted name gives PROP_OBJECT_IDENTIFIER, the same value
                // "Object_Identifier" returns. A caller therefore cannot tell an unknown name from
                // that property by the result alone.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
