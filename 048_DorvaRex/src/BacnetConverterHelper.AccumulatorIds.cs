/*
 * Translates a property name given as text, such as "Present_Value", into the matching BACnet
 * property identifier enum value from the System.IO.BACnet library. One private static method does
 * all the work with a switch over fixed strings; it keeps no state, and its result depends only on
 * the argument.
 */
namespace DorvaRex;
public partial class BacnetConverterHelper
{
    /// <summary>
    /// The parameter is an object rather than a string, so the argument must be a string or null;
    /// any other runtime type makes the cast throw InvalidCastException before any case is tested.
    /// </summary>
    private static System.IO.BACnet.BacnetPropertyIds ParsePropertyId2(object i)
    {
        // String switch cases compare by exact ordinal equality, so "present_value", or
        // "Present_Value " with a trailing space, matches no case and falls to the default; a null
        // string also reaches the default.
        switch ((string)i)
        {
            case "Acked_Transitions":
                return System.IO.BACnet.BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
            case "Description":
                return System.IO.BACnet.BacnetPropertyIds.PROP_DESCRIPTION;
            case "Device_Type":
                return System.IO.BACnet.BacnetPropertyIds.PROP_DEVICE_TYPE;
            case "Event_Enable":
                return System.IO.BACnet.BacnetPropertyIds.PROP_EVENT_ENABLE;
            case "Event_State":
                return System.IO.BACnet.BacnetPropertyIds.PROP_EVENT_STATE;
            case "Event_Time_Stamps":
                return System.IO.BACnet.BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
            case "High_Limit":
                return System.IO.BACnet.BacnetPropertyIds.PROP_HIGH_LIMIT;
            case "Limit_Enable":
                return System.IO.BACnet.BacnetPropertyIds.PROP_LIMIT_ENABLE;
            case "Limit_Monitoring_Interval":
                return System.IO.BACnet.BacnetPropertyIds.PROP_LIMIT_MONITORING_INTERVAL;
            case "Max_Pres_Value":
                return System.IO.BACnet.BacnetPropertyIds.PROP_MAX_PRES_VALUE;
            case "Notification_Class":
                return System.IO.BACnet.BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
            case "Notify_Type":
                return System.IO.BACnet.BacnetPropertyIds.PROP_NOTIFY_TYPE;
            // This case and the default give the same result, so the return value alone cannot
            // show whether the input was a recognised "Object_Identifier" or an unknown name.
            case "Object_Identifier":
                return System.IO.BACnet.BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            case "Object_Name":
                return System.IO.BACnet.BacnetPropertyIds.PROP_OBJECT_NAME;
            case "Object_Type":
                return System.IO.BACnet.BacnetPropertyIds.PROP_OBJECT_TYPE;
            case "Out_Of_Service":
                return System.IO.BACnet.BacnetPropertyIds.PROP_OUT_OF_SERVICE;
            case "Prescale":
                return System.IO.BACnet.BacnetPropertyIds.PROP_PRESCALE;
            case "Present_Value":
                return System.IO.BACnet.BacnetPropertyIds.PROP_PRESENT_VALUE;
            case "Profile_Name":
                return System.IO.BACnet.BacnetPropertyIds.PROP_PROFILE_NAME;
            case "Pulse_Rate":
                return System.IO.BACnet.BacnetPropertyIds.PROP_PULSE_RATE;
            case "Reliability":
                return System.IO.BACnet.BacnetPropertyIds.PROP_RELIABILITY;
            case "Scale":
                return System.IO.BACnet.BacnetPropertyIds.PROP_SCALE;
            case "Status_Flags":
                return System.IO.BACnet.BacnetPropertyIds.PROP_STATUS_FLAGS;
            case "Time_Delay":
                return System.IO.BACnet.BacnetPropertyIds.PROP_TIME_DELAY;
            case "Units":
                return System.IO.BACnet.BacnetPropertyIds.PROP_UNITS;
            case "Value_Before_Change":
                return System.IO.BACnet.BacnetPropertyIds.PROP_VALUE_BEFORE_CHANGE;
            case "Value_Change_Time":
                return System.IO.BACnet.BacnetPropertyIds.PROP_VALUE_CHANGE_TIME;
            case "Value_Set":
                return System.IO.BACnet.BacnetPropertyIds.PROP_VALUE_SET;
            // Unknown, misspelled or null names never throw here; for example "Pulse_Rate" returns
            // PROP_PULSE_RATE, while "PulseRate" returns PROP_OBJECT_IDENTIFIER.
            default:
                return System.IO.BACnet.BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
        }
    }
}
