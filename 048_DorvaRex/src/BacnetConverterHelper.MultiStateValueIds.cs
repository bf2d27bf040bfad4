/*
 * Translates property names given as strings into BACnet property identifiers from the
 * System.IO.BACnet library, through two independent lookup tables. Each method takes the name as
 * an object, casts it to string, and matches it exactly and case-sensitively against its own set
 * of names. The first set has twenty-two names and the second has nine. Any name missing from a
 * set yields the object-identifier property, the same result as "Object_Identifier".
 */
using System.IO.BACnet;


namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Maps the larger set of names, which includes value, priority, state-text and alarm or
        /// fault properties.
        /// </summary>
        private static BacnetPropertyIds MapBacnetPropertyName(object propertyName)
        {
            // A null argument casts to a null string and lands in the default branch. A non-string
            // object makes the cast throw InvalidCastException.
            switch ((string)propertyName)
            {
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Number_Of_States":
                    return BacnetPropertyIds.PROP_NUMBER_OF_STATES;
                case "State_Text":
                    return BacnetPropertyIds.PROP_STATE_TEXT;
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
                case "Relinquish_Default":
                    return BacnetPropertyIds.PROP_RELINQUISH_DEFAULT;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Alarm_Values":
                    return BacnetPropertyIds.PROP_ALARM_VALUES;
                case "Fault_Values":
                    return BacnetPropertyIds.PROP_FAULT_VALUES;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                // Unknown or differently-cased names, such as "present_value", return the
                // identifier property, so callers cannot tell them apart from a real
                // "Object_Identifier" request.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
        /// <summary>
        /// Maps a smaller, separate set of names. It adds Ack_Required, Priority and
        /// Recipient_List, which the first method lacks, and omits Present_Value and the other
        /// value and state properties.
        /// </summary>
        private static BacnetPropertyIds MapBacnetPropertyNameAlternate(object propertyName)
        {
            // The cast here behaves as in the first method: null goes to the default branch and a
            // non-string throws.
            switch ((string)propertyName)
            {
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Ack_Required":
                    return BacnetPropertyIds.PROP_ACK_REQUIRED;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Priority":
                    return BacnetPropertyIds.PROP_PRIORITY;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Recipient_List":
                    return BacnetPropertyIds.PROP_RECIPIENT_LIST;
                // A name that only the first method knows, for example "Present_Value", falls
                // through to the identifier property here.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
