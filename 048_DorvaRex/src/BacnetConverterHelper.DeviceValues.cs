/*
 * Converts a raw value to the .NET type that fits the named property: text for identifiers, lists,
 * names and dates; signed integer, boolean or unsigned integer for numeric and flag settings.
 * Names not listed yield null.
 */
using System;


namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Formats the value.
        /// </summary>
        /// <param name="pc">The property identifier.</param>
        /// <param name="v">The value to convert.</param>
        /// <returns>The converted value.</returns>
        private static object ConvertPropertyValue8(object pc, object v)
        {
            // A null value returns null before the property name is examined, so no conversion
            // runs.
            if (v == null) return null;

            try
            {
                // pc must be a string or null; any other type throws InvalidCastException here. A
                // null name matches no case and falls through to the final null.
                switch ((string)pc)
                {
                    case "Object_List":
                    case "Object_Identifier":
                    case "Protocol_Object_Types_Supported":
                    case "Device_Address_Binding":
                    case "Structured_Object_List":
                    case "Active_Cov_Subscriptions":
                    case "Protocol_Services_Supported":
                    case "Local_Time":
                    case "Local_Date":
                    case "Time_Of_Device_Restart":
                    case "Last_Restore_Time":
                    case "Restart_Notification_Supported":
                    case "Vendor_Name":
                    case "Utc_Time_Synchronization_Recipients":
                    case "Object_Name":
                    case "Location":
                    case "Description":
                    case "Time_Synchronization_Recipients":
                    case "Configuration_Files":
                    case "Profile_Name":
                    case "Model_Name":
                    case "Firmware_Revision":
                    case "Application_Software_Version":
                        // Values of any runtime type are rendered as their string form, so list
                        // and date values arrive as text rather than structured data.
                        return (object)Convert.ToString(v);

                    case "Utc_Offset":
                    case "System_Status":
                        // A signed conversion keeps negative readings, so an offset of -60 stays
                        // -60.
                        return (object)Convert.ToInt32(v);

                    case "Align_Intervals":
                    case "Daylight_Savings_Status":
                        // Convert.ToBoolean accepts "True"/"false" strings or numbers, where any
                        // nonzero number such as 1 gives true.
                        return (object)Convert.ToBoolean(v);

                    case "Interval_Offset":
                    case "Apdu_Timeout":
                    case "Number_Of_APDU_Retries":
                    case "Apdu_Segment_Timeout":
                    case "Backup_Failure_Timeout":
                    case "Segmentation_Supported":
                    case "Object_Type":
                    case "Max_Segments_Accepted":
                    case "Max_APDU_Length_Accepted":
                    case "Protocol_Version":
                    case "Protocol_Revision":
                    case "Database_Revision":
                    case "Last_Restart_Reason":
                    case "Vendor_Identifier":
                    case "Time_Synchronization_Interval":
                        // An unsigned conversion throws OverflowException for negative input such
                        // as -1.
                        return(object)Convert.ToUInt32(v);
                }
            }
            catch (Exception)
            {
                // A bare throw passes format, cast and overflow errors up to the caller with their
                // stack trace intact.
                throw;
            }

            // Reached only for property names outside every case above.
            return null;
        }

    }
}
