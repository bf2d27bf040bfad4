using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Maps a configured object property name to its protocol identifier. Matching is exact and
        /// case-sensitive, so "present_value" is not recognised and takes the fallback below.
        /// </summary>
        private static BacnetPropertyIds ParseObjectPropertyId(object id)
        {
            // A null id casts to a null string and matches no case, so it takes the fallback. A
            // non-string id such as a boxed number throws InvalidCastException here instead.
            switch ((string)id)
            {
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Present_Value":
                    return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Status_Flags":
                    return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Event_State":
                    return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Reliability":
                    return BacnetPropertyIds.PROP_RELIABILITY;
                case "Out_Of_Service":
                    return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Units":
                    return BacnetPropertyIds.PROP_UNITS;
                case "Priority_Array":
                    return BacnetPropertyIds.PROP_PRIORITY_ARRAY;
                case "Relinquish_Default":
                    return BacnetPropertyIds.PROP_RELINQUISH_DEFAULT;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Device_Type":
                    return BacnetPropertyIds.PROP_DEVICE_TYPE;
                case "Cov_Increment":
                    return BacnetPropertyIds.PROP_COV_INCREMENT;
                // event reporting props
                case "Time_Delay":
                    return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Notification_Class":
                    return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Event_Enable":
                    return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Acked_Transitions":
                    return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Notify_Type":
                    return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Event_Time_Stamps":
                    return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                // alarms props
                case "Deadband":
                    return BacnetPropertyIds.PROP_DEADBAND;
                case "High_Limit":
                    return BacnetPropertyIds.PROP_HIGH_LIMIT;
                case "Low_Limit":
                    return BacnetPropertyIds.PROP_LOW_LIMIT;
                case "Limit_Enable":
                    return BacnetPropertyIds.PROP_LIMIT_ENABLE;

            }
            // Unknown, misspelled or null names all land here. The caller gets the object
            // identifier property rather than an error, so a typo in configuration reads the
            // identifier instead of failing.
            return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
        }

        /// <summary>
        /// Maps a statistics (averaging) property name to its protocol identifier. It also accepts
        /// a few common object properties that statistics objects carry. This table is separate
        /// from ParseObjectPropertyId, so a name listed only there, such as "Present_Value", falls
        /// back here.
        /// </summary>
        private static BacnetPropertyIds ParseStatisticsPropertyId(object id)
        {
            // Same cast rules as the object table: null falls back, and a non-string id throws.
            switch ((string)id)
            {
                case "Average_Value":
                    return BacnetPropertyIds.PROP_AVERAGE_VALUE;

                case "Attempted_Samples":
                    return BacnetPropertyIds.PROP_ATTEMPTED_SAMPLES;
                case "Valid_Samples":
                    return BacnetPropertyIds.PROP_VALID_SAMPLES;
                case "Window_Interval":
                    return BacnetPropertyIds.PROP_WINDOW_INTERVAL;
                // The configured name is singular while the identifier is plural. Configuration
                // must use this exact spelling to match.
                case "Window_Sample":
                    return BacnetPropertyIds.PROP_WINDOW_SAMPLES;
                case "Minimum_Value":
                    return BacnetPropertyIds.PROP_MINIMUM_VALUE;
                case "Minimum_Value_Timestamp":
                    return BacnetPropertyIds.PROP_MINIMUM_VALUE_TIMESTAMP;
                case "Maximum_Value":
                    return BacnetPropertyIds.PROP_MAXIMUM_VALUE;
                case "Maximum_Value_Timestamp":
                    return BacnetPropertyIds.PROP_MAXIMUM_VALUE_TIMESTAMP;
                case "Variance_Value":
                    return BacnetPropertyIds.PROP_VARIANCE_VALUE;

                case "Object_Property_Reference":
                    return BacnetPropertyIds.PROP_OBJECT_PROPERTY_REFERENCE;

                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;


                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
            }
            // Unmatched names fall back to the object identifier, as in ParseObjectPropertyId.
            return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
        }
    }

}
