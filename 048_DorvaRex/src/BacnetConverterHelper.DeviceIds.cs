/*
 * Turns a property name written as underscore-separated text, such as "Model_Name", into the
 * matching BACnet property identifier from the System.IO.BACnet library, as one part of a partial
 * helper class. The single static method takes an object that must hold a string and compares it
 * against a fixed set of names with an exact, case-sensitive match. Each recognised name returns
 * its identifier, and anything unrecognised falls back to the object identifier property rather
 * than failing.
 */
using System.IO.BACnet;

namespace DorvaRex {
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Callers pass the name boxed as object, for example a value read from configuration or a
        /// table cell. The result is always a valid enum member, because the default branch catches
        /// every name not listed. For example, "Vendor_Name" returns PROP_VENDOR_NAME, while
        /// "vendor_name" or "VendorName" returns PROP_OBJECT_IDENTIFIER.
        /// </summary>
        static BacnetPropertyIds ParsePropertyId4(object i)
        {
            // The cast throws InvalidCastException if the object is not a string, such as an int
            // or an enum value. A null reference casts to a null string without error, matches no
            // case and so reaches the default branch.
            switch ((string)i)
            {
                // Matching is ordinal and case-sensitive, so the capitalisation and underscores
                // must be exactly as written here. Leading or trailing spaces also prevent a
                // match, since the input is not trimmed.
                case "Location":
                    return BacnetPropertyIds.PROP_LOCATION;
                case "Local_Date":
                    return BacnetPropertyIds.PROP_LOCAL_DATE;
                case "Local_Time":
                    return BacnetPropertyIds.PROP_LOCAL_TIME;
                case "Utc_Offset":
                    return BacnetPropertyIds.PROP_UTC_OFFSET;
                case "Model_Name":
                    return BacnetPropertyIds.PROP_MODEL_NAME;
                case "Object_List":
                    return BacnetPropertyIds.PROP_OBJECT_LIST;
                case "Object_Name":
                    return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Object_Type":
                    return BacnetPropertyIds.PROP_OBJECT_TYPE;
                case "Vendor_Name":
                    return BacnetPropertyIds.PROP_VENDOR_NAME;
                case "Description":
                    return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Apdu_Timeout":
                    return BacnetPropertyIds.PROP_APDU_TIMEOUT;
                case "Profile_Name":
                    return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "System_Status":
                    return BacnetPropertyIds.PROP_SYSTEM_STATUS;
                case "Align_Intervals":
                    return BacnetPropertyIds.PROP_ALIGN_INTERVALS;
                case "Interval_Offset":
                    return BacnetPropertyIds.PROP_INTERVAL_OFFSET;
                case "Protocol_Version":
                    return BacnetPropertyIds.PROP_PROTOCOL_VERSION;
                case "Database_Revision":
                    return BacnetPropertyIds.PROP_DATABASE_REVISION;
                case "Firmware_Revision":
                    return BacnetPropertyIds.PROP_FIRMWARE_REVISION;
                case "Last_Restore_Time":
                    return BacnetPropertyIds.PROP_LAST_RESTORE_TIME;
                // This case and the default branch return the same value, so a caller cannot tell
                // from the result alone whether the name was "Object_Identifier" or unrecognised.
                case "Object_Identifier":
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Protocol_Revision":
                    return BacnetPropertyIds.PROP_PROTOCOL_REVISION;
                case "Vendor_Identifier":
                    return BacnetPropertyIds.PROP_VENDOR_IDENTIFIER;
                case "Configuration_Files":
                    return BacnetPropertyIds.PROP_CONFIGURATION_FILES;
                case "Last_Restart_Reason":
                    return BacnetPropertyIds.PROP_LAST_RESTART_REASON;
                case "Apdu_Segment_Timeout":
                    return BacnetPropertyIds.PROP_APDU_SEGMENT_TIMEOUT;
                case "Max_Segments_Accepted":
                    return BacnetPropertyIds.PROP_MAX_SEGMENTS_ACCEPTED;
                case "Number_Of_APDU_Retries":
                    return BacnetPropertyIds.PROP_NUMBER_OF_APDU_RETRIES;
                case "Time_Of_Device_Restart":
                    return BacnetPropertyIds.PROP_TIME_OF_DEVICE_RESTART;
                case "Device_Address_Binding":
                    return BacnetPropertyIds.PROP_DEVICE_ADDRESS_BINDING;
                case "Backup_Failure_Timeout":
                    return BacnetPropertyIds.PROP_BACKUP_FAILURE_TIMEOUT;
                case "Segmentation_Supported":
                    return BacnetPropertyIds.PROP_SEGMENTATION_SUPPORTED;
                case "Structured_Object_List":
                    return BacnetPropertyIds.PROP_STRUCTURED_OBJECT_LIST;
                case "Daylight_Savings_Status":
                    return BacnetPropertyIds.PROP_DAYLIGHT_SAVINGS_STATUS;
                case "Active_Cov_Subscriptions":
                    return BacnetPropertyIds.PROP_ACTIVE_COV_SUBSCRIPTIONS;
                case "Max_APDU_Length_Accepted":
                    return BacnetPropertyIds.PROP_MAX_APDU_LENGTH_ACCEPTED;
                case "Protocol_Services_Supported":
                    return BacnetPropertyIds.PROP_PROTOCOL_SERVICES_SUPPORTED;
                case "Application_Software_Version":
                    return BacnetPropertyIds.PROP_APPLICATION_SOFTWARE_VERSION;
                case "Time_Synchronization_Interval":
                    return BacnetPropertyIds.PROP_TIME_SYNCHRONIZATION_INTERVAL;
                case "Restart_Notification_Supported":
                case "Restart_Notification_Recipients":
                    return BacnetPropertyIds.PROP_RESTART_NOTIFICATION_RECIPIENTS;
                case "Protocol_Object_Types_Supported":
                    return BacnetPropertyIds.PROP_PROTOCOL_OBJECT_TYPES_SUPPORTED;
                case "Time_Synchronization_Recipients":
                    return BacnetPropertyIds.PROP_TIME_SYNCHRONIZATION_RECIPIENTS;
                case "Utc_Time_Synchronization_Recipients":
                    return BacnetPropertyIds.PROP_UTC_TIME_SYNCHRONIZATION_RECIPIENTS;
                // Unknown, misspelled, empty or null names all land here, so a typo in input data
                // yields the object identifier property silently instead of raising an error.
                default:
                    return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
