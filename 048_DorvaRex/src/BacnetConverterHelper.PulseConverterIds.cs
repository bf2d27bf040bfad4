/*
 * Turns a property name given as text into the matching BACnet property identifier from the
 * System.IO.BACnet enumeration, using one private static lookup on this partial class. Names are
 * compared exactly and case-sensitively, underscores included, so "present_value" or
 * "PresentValue" matches no case and gets the fallback result.
 */
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Takes the name as object and casts it to string before the switch. A non-string argument
        /// throws InvalidCastException at the cast. A null argument casts to null, matches no case
        /// and reaches the default branch. For example, "Scale_Factor" returns PROP_SCALE_FACTOR.
        /// </summary>
        private static BacnetPropertyIds ParsePropertyId6(object i)
        {
            switch ((string)i)
            {
                // The cases are in alphabetical order of name. Each one maps the mixed-case text
                // to the enum member with the same words in upper case and a PROP_ prefix.
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Adjust_Value":
                    return BacnetPropertyIds.PROP_ADJUST_VALUE;
                case "Count":
                    return BacnetPropertyIds.PROP_COUNT;
                case "Count_Before_Change":
                    return BacnetPropertyIds.PROP_COUNT_BEFORE_CHANGE;
                case "Count_Change_Time":
                    return BacnetPropertyIds.PROP_COUNT_CHANGE_TIME;
                case "Cov_Increment":
                    return BacnetPropertyIds.PROP_COV_INCREMENT;
                case "Deadband":
                    return BacnetPropertyIds.PROP_DEADBAND;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Event_Detection_Enable":
                    return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Event_Message_Texts":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
                case "Event_Message_Texts_Config":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "High_Limit":
                    return BacnetPropertyIds.PROP_HIGH_LIMIT;
                case "Input_Reference":
                    return BacnetPropertyIds.PROP_INPUT_REFERENCE;
                case "Limit_Enable":
                    return BacnetPropertyIds.PROP_LIMIT_ENABLE;
                case "Low_Limit":
                    return BacnetPropertyIds.PROP_LOW_LIMIT;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                // "Object_Identifier" is mapped here and is also the default result, so from the
                // return value alone a caller cannot tell this name apart from an unrecognised
                // one.
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Scale_Factor":
                    return BacnetPropertyIds.PROP_SCALE_FACTOR;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Units":
                    return BacnetPropertyIds.PROP_UNITS;
                case "Update_Time":
                    return BacnetPropertyIds.PROP_UPDATE_TIME;
                // Any name not listed above, null included, returns PROP_OBJECT_IDENTIFIER rather
                // than throwing. Callers that need to reject unknown names must check for that
                // themselves.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
