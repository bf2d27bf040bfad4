/*
 * Maps property names, as stored in configuration, to BACnet property identifiers, with one method
 * per object type and that type's own list of names. Each method casts its argument to string and
 * switches on it, so matching is exact and case-sensitive. Every name outside a method's list,
 * including null, returns PROP_OBJECT_IDENTIFIER, the same value that "Object_Identifier" itself
 * gives. The methods keep no state and need no order of calls; the tables differ only in which
 * names they list.
 */
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Property identifier of a property of the Analog_Input object by its configured name, for the
        /// properties whose values ConvertPropertyValue16 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// Also the lookup for object types that have no lookup of their own.
        /// </summary>
        private static BacnetPropertyIds ResolvePropertyId2(object i)
        {
            // The cast throws InvalidCastException for a non-string argument; a null string gets
            // past it and reaches the default branch.
            switch ((string)i)
            {
                // Names must match exactly as spelled here, with underscores and initial capitals;
                // "acked_transitions" or "Acked Transitions" falls to the default.
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                // Cov_Increment is listed only in this table and the Analog_Output table.
                case "Cov_Increment":
                    return BacnetPropertyIds.PROP_COV_INCREMENT;
                case "Deadband":
                    return BacnetPropertyIds.PROP_DEADBAND;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                // High_Limit, Low_Limit, Deadband and Limit_Enable appear here and in the
                // Analog_Output table, and in no other table of this class.
                case "High_Limit":
                    return BacnetPropertyIds.PROP_HIGH_LIMIT;
                case "Limit_Enable":
                    return BacnetPropertyIds.PROP_LIMIT_ENABLE;
                case "Low_Limit":
                    return BacnetPropertyIds.PROP_LOW_LIMIT;
                // Max_Pres_Value, Min_Pres_Value and Resolution are likewise shared by the two
                // analog tables only.
                case "Max_Pres_Value":
                    return BacnetPropertyIds.PROP_MAX_PRES_VALUE;
                case "Min_Pres_Value":
                    return BacnetPropertyIds.PROP_MIN_PRES_VALUE;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                // Listed although the default returns the same value, so a caller cannot tell this
                // name from an unknown one by the result.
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
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Resolution":
                    return BacnetPropertyIds.PROP_RESOLUTION;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Units":
                    return BacnetPropertyIds.PROP_UNITS;
                // Update_Interval is listed only in this table; the Analog_Output table has
                // Relinquish_Default in its place.
                case "Update_Interval":
                    return BacnetPropertyIds.PROP_UPDATE_INTERVAL;
                // Because this lookup also serves object types without their own, names that only
                // those types use land here. Example: "Relinquish_Default", which the
                // Analog_Output table maps, gives PROP_OBJECT_IDENTIFIER here, and so does an
                // empty string.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Analog_Output object by its configured name, for the
        /// properties whose values ConvertPropertyValue12 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds PropertyIdFromName(object i)
        {
            // Same cast and fallback as the Analog_Input lookup: a non-string argument throws, and
            // null or unlisted names give PROP_OBJECT_IDENTIFIER.
            switch ((string)i)
            {
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Cov_Increment":
                    return BacnetPropertyIds.PROP_COV_INCREMENT;
                case "Deadband":
                    return BacnetPropertyIds.PROP_DEADBAND;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "High_Limit":
                    return BacnetPropertyIds.PROP_HIGH_LIMIT;
                case "Limit_Enable":
                    return BacnetPropertyIds.PROP_LIMIT_ENABLE;
                case "Low_Limit":
                    return BacnetPropertyIds.PROP_LOW_LIMIT;
                case "Max_Pres_Value":
                    return BacnetPropertyIds.PROP_MAX_PRES_VALUE;
                case "Min_Pres_Value":
                    return BacnetPropertyIds.PROP_MIN_PRES_VALUE;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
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
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                // Relinquish_Default appears here and in the Binary_Value table only.
                case "Relinquish_Default":
                    return BacnetPropertyIds.PROP_RELINQUISH_DEFAULT;
                case "Resolution":
                    return BacnetPropertyIds.PROP_RESOLUTION;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Units":
                    return BacnetPropertyIds.PROP_UNITS;
                // Example: "Update_Interval", which the Analog_Input lookup maps, is absent here
                // and returns PROP_OBJECT_IDENTIFIER.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Binary_Input object by its configured name, for the
        /// properties whose values ConvertPropertyValue11 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds PropertyIdFromName2(object i)
        {
            // Same cast and fallback as the other lookups.
            switch ((string)i)
            {
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                // Active_Text, Inactive_Text, Alarm_Value, the Change_Of_State names and
                // Elapsed_Active_Time are shared with the Binary_Value table and appear in no
                // analog or multi-state table.
                case "Active_Text":
                    return BacnetPropertyIds.PROP_ACTIVE_TEXT;
                case "Alarm_Value":
                    return BacnetPropertyIds.PROP_ALARM_VALUE;
                case "Change_Of_State_Count":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_COUNT;
                case "Change_Of_State_Time":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_TIME;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
                case "Elapsed_Active_Time":
                    return BacnetPropertyIds.PROP_ELAPSED_ACTIVE_TIME;
                // Event_Detection_Enable appears here and in the Multi_State_Input table only.
                case "Event_Detection_Enable":
                    return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                // Event_Message_Texts and Event_Message_Texts_Config appear here and in the
                // Multi_State_Input and Life_Safety_Zone tables, but not in the Binary_Value
                // table.
                case "Event_Message_Texts":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
                case "Event_Message_Texts_Config":
                    return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Inactive_Text":
                    return BacnetPropertyIds.PROP_INACTIVE_TEXT;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                // Polarity is listed only in this table.
                case "Polarity":
                    return BacnetPropertyIds.PROP_POLARITY;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                // Time_Delay_Normal appears here and in the Multi_State_Input and Life_Safety_Zone
                // tables only.
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Time_Of_Active_Time_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_ACTIVE_TIME_RESET;
                case "Time_Of_State_Count_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_STATE_COUNT_RESET;
                // Example: "Priority_Array", which the Binary_Value table maps, returns
                // PROP_OBJECT_IDENTIFIER here.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Binary_Value object by its configured name, for the
        /// properties whose values ConvertToBacnetValue converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds ResolveBinaryValuePropertyId(object i)
        {
            // Same cast and fallback as the other lookups.
            switch ((string)i)
            {
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Active_Text":
                    return BacnetPropertyIds.PROP_ACTIVE_TEXT;
                case "Alarm_Value":
                    return BacnetPropertyIds.PROP_ALARM_VALUE;
                case "Change_Of_State_Count":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_COUNT;
                case "Change_Of_State_Time":
                    return BacnetPropertyIds.PROP_CHANGE_OF_STATE_TIME;
                // Device_Type is absent from this table, so it returns the default here, although
                // the Analog_Input, Analog_Output, Binary_Input, Multi_State_Input and
                // Life_Safety_Zone tables all map it.
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Elapsed_Active_Time":
                    return BacnetPropertyIds.PROP_ELAPSED_ACTIVE_TIME;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Inactive_Text":
                    return BacnetPropertyIds.PROP_INACTIVE_TEXT;
                // Minimum_Off_Time and Minimum_On_Time are listed only in this table.
                case "Minimum_Off_Time":
                    return BacnetPropertyIds.PROP_MINIMUM_OFF_TIME;
                case "Minimum_On_Time":
                    return BacnetPropertyIds.PROP_MINIMUM_ON_TIME;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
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
                // Priority_Array appears here and in both analog tables. Relinquish_Default below
                // appears only here and in the Analog_Output table.
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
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
                case "Time_Of_Active_Time_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_ACTIVE_TIME_RESET;
                case "Time_Of_State_Count_Reset":
                    return BacnetPropertyIds.PROP_TIME_OF_STATE_COUNT_RESET;
                // Example: "Polarity", which the Binary_Input table maps, returns
                // PROP_OBJECT_IDENTIFIER here.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Multi_State_Input object by its configured name, for the
        /// properties whose values ConvertPropertyValue9 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds GetPropertyId(object i)
        {
            // Same cast and fallback as the other lookups.
            switch ((string)i)
            {
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                // Alarm_Values and Fault_Values, both plural, are shared with the Life_Safety_Zone
                // table. The singular "Alarm_Value" used by the binary tables is not listed here
                // and falls to the default.
                case "Alarm_Values":
                    return BacnetPropertyIds.PROP_ALARM_VALUES;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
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
                case "Fault_Values":
                    return BacnetPropertyIds.PROP_FAULT_VALUES;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                // Number_Of_States and State_Text are listed only in this table.
                case "Number_Of_States":
                    return BacnetPropertyIds.PROP_NUMBER_OF_STATES;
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
                case "State_Text":
                    return BacnetPropertyIds.PROP_STATE_TEXT;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                // Example: "Active_Text", which both binary tables map, returns
                // PROP_OBJECT_IDENTIFIER here.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Life_Safety_Zone object by its configured name, for the
        /// properties whose values ConvertPropertyValue7 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds ParsePropertyId(object i)
        {
            // Same cast and fallback as the other lookups.
            switch ((string)i)
            {
                // Accepted_Modes, Life_Safety_Alarm_Values, Maintenance_Required, Member_Of, Mode,
                // Operation_Expected, Silenced, Tracking_Value and Zone_Members appear only in
                // this table.
                case "Accepted_Modes":
                    return BacnetPropertyIds.PROP_ACCEPTED_MODES;
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Alarm_Values":
                    return BacnetPropertyIds.PROP_ALARM_VALUES;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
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
                case "Fault_Values":
                    return BacnetPropertyIds.PROP_FAULT_VALUES;
                case "Life_Safety_Alarm_Values":
                    return BacnetPropertyIds.PROP_LIFE_SAFETY_ALARM_VALUES;
                case "Maintenance_Required":
                    return BacnetPropertyIds.PROP_MAINTENANCE_REQUIRED;
                case "Member_Of":
                    return BacnetPropertyIds.PROP_MEMBER_OF;
                case "Mode":
                    return BacnetPropertyIds.PROP_MODE;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Operation_Expected":
                    return BacnetPropertyIds.PROP_OPERATION_EXPECTED;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Silenced":
                    return BacnetPropertyIds.PROP_SILENCED;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Time_Delay_Normal":
                    return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Tracking_Value":
                    return BacnetPropertyIds.PROP_TRACKING_VALUE;
                case "Zone_Members":
                    return BacnetPropertyIds.PROP_ZONE_MEMBERS;
                // Example: "Event_Detection_Enable", which the Binary_Input and Multi_State_Input
                // tables map, is absent here and returns PROP_OBJECT_IDENTIFIER.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }

        /// <summary>
        /// Property identifier of a property of the Program object by its configured name, for the
        /// properties whose values ConvertPropertyValue5 converts; any other name gives PROP_OBJECT_IDENTIFIER.
        /// </summary>
        private static BacnetPropertyIds ToPropertyId2(object i)
        {
            // Same cast and fallback as the other lookups.
            switch ((string)i)
            {
                // This table lists no value, event or alarm names other than Status_Flags and
                // Reliability, so names such as Event_State or Notification_Class fall to the
                // default.
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Description_Of_Halt":
                    return BacnetPropertyIds.PROP_DESCRIPTION_OF_HALT;
                case "Instance_Of":
                    return BacnetPropertyIds.PROP_INSTANCE_OF;
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                // Program_Change, Program_Location, Program_State, Reason_For_Halt,
                // Description_Of_Halt and Instance_Of appear only in this table.
                case "Program_Change":
                    return BacnetPropertyIds.PROP_PROGRAM_CHANGE;
                case "Program_Location":
                    return BacnetPropertyIds.PROP_PROGRAM_LOCATION;
                case "Program_State":
                    return BacnetPropertyIds.PROP_PROGRAM_STATE;
                case "Reason_For_Halt":
                    return BacnetPropertyIds.PROP_REASON_FOR_HALT;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                // Example: "Present_Value", which every other table maps to PROP_PRESENT_VALUE,
                // returns PROP_OBJECT_IDENTIFIER here.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
