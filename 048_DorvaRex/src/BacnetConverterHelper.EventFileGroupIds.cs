/*
 * Turns property names written as strings, such as "Event_State", into BacnetPropertyIds values
 * for three groups of BACnet objects: event objects, file objects and a general set. The three
 * methods share no state, and each one is a self-contained switch. A name listed in more than one
 * group, like "Description", maps to the same id in each group. A name that a group does not list
 * gives PROP_OBJECT_IDENTIFIER instead of an error.
 */
using System.IO.BACnet;
namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Maps an event-object property name to its id. For example, "Time_Delay_Normal" gives
        /// PROP_TIME_DELAY_NORMAL, while "Present_Value", which this group does not list, falls
        /// through to PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds ParseEventPropertyId(object i)
        {
            // The cast throws InvalidCastException when i holds an object that is not a string. A
            // null i casts to a null string, which matches no case and reaches the default. String
            // matching is exact and case-sensitive, so "event_state" also goes to the default.
            switch ((string)i)
            {
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Type":
                    return BacnetPropertyIds.PROP_EVENT_TYPE;
                case "Fault_Type":
                    return BacnetPropertyIds.PROP_FAULT_TYPE;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Event_Parameters":
                    return BacnetPropertyIds.PROP_EVENT_PARAMETERS;
                case "Fault_Parameters":
                    return BacnetPropertyIds.PROP_FAULT_PARAMETERS;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Event_Message_Texts":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
                case "Event_Detection_Enable":
                    return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
                case "Object_Property_Reference":
                    return BacnetPropertyIds.PROP_OBJECT_PROPERTY_REFERENCE;
                case "Event_Message_Texts_Config":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
                // Listing Object_Identifier beside default makes the fallback explicit. Unknown,
                // misspelled or null names all become PROP_OBJECT_IDENTIFIER, so the result alone
                // does not show whether the name was "Object_Identifier" or an unmatched one.
                case "Object_Identifier":
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
        /// <summary>
        /// Uses the same pattern for file objects: "File_Size" gives PROP_FILE_SIZE and
        /// "Record_Count" gives PROP_RECORD_COUNT. The cast and the fallback behave as in the event
        /// mapping.
        /// </summary>
        private static BacnetPropertyIds ParseFilePropertyId(object i)
        {
            switch ((string)i)
            {
                case "Archive":
                    return BacnetPropertyIds.PROP_ARCHIVE;
                case "Read_Only":
                    return BacnetPropertyIds.PROP_READ_ONLY;
                case "File_Size":
                    return BacnetPropertyIds.PROP_FILE_SIZE;
                case "File_Type":
                    return BacnetPropertyIds.PROP_FILE_TYPE;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Record_Count":
                    return BacnetPropertyIds.PROP_RECORD_COUNT;
                case "Modification_Date":
                    return BacnetPropertyIds.PROP_MODIFICATION_DATE;
                case "File_Access_Method":
                    return BacnetPropertyIds.PROP_FILE_ACCESS_METHOD;
                case "Object_Identifier":
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
        /// <summary>
        /// Covers a general set of names. It is the only one of the three mappings that recognises
        /// "Present_Value" and "List_Of_Group_Members".
        /// </summary>
        private static BacnetPropertyIds ParseGeneralPropertyId(object i)
        {
            switch ((string)i)
            {
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "List_Of_Group_Members":
                    return BacnetPropertyIds.PROP_LIST_OF_GROUP_MEMBERS;
                // A name that is valid only in the file group, such as "File_Size", is not listed
                // here and returns PROP_OBJECT_IDENTIFIER.
                case "Object_Identifier":
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
