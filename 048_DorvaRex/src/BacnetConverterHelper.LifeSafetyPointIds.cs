/*
 * Turns a property name, passed as an object, into a BACnet property identifier with one
 * exact-match string switch. Any name it does not know falls back to the object identifier
 * property, so the lookup always yields some id.
 */
using System.IO.BACnet;

namespace DorvaRex
{
  public partial class BacnetConverterHelper
  {
    /// <summary>
    /// Matching is exact and case-sensitive, so "mode" or "Present Value" with a space matches no
    /// case. Input that is not a string becomes null through the as cast, and a null switch value
    /// matches no case either.
    /// </summary>
    static BacnetPropertyIds ParsePropertyId5(object i)
    {
      switch (i as string)
      {
        case "Mode":
          return BacnetPropertyIds.PROP_MODE;
        case "Units":
          return BacnetPropertyIds.PROP_UNITS;
        case "Setting":
          return BacnetPropertyIds.PROP_SETTING;
        case "Description":
          return BacnetPropertyIds.PROP_DESCRIPTION;
        case "Direct_Reading":
          return BacnetPropertyIds.PROP_DIRECT_READING;
        case "Accepted_Modes":
          return BacnetPropertyIds.PROP_ACCEPTED_MODES;
        case "Event_Time_Stamps":
          return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
        case "Object_Name":
          return BacnetPropertyIds.PROP_OBJECT_NAME;
        case "Object_Type":
          return BacnetPropertyIds.PROP_OBJECT_TYPE;
        case "Device_Type":
          return BacnetPropertyIds.PROP_DEVICE_TYPE;
        case "Object_Identifier":
          return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
        case "Profile_Name":
          return BacnetPropertyIds.PROP_PROFILE_NAME;
        case "Member_Of":
          return BacnetPropertyIds.PROP_MEMBER_OF;
        // Both spellings resolve to the same out-of-service id, so either form in the input reads
        // the same property.
        case "Out_Of_Services":
        case "Out_Of_Service":
          return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
        case "Present_Value":
          return BacnetPropertyIds.PROP_PRESENT_VALUE;
        case "Status_Flags":
          return BacnetPropertyIds.PROP_STATUS_FLAGS;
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
        case "Event_State":
          return BacnetPropertyIds.PROP_EVENT_STATE;
        case "Reliability":
          return BacnetPropertyIds.PROP_RELIABILITY;
        case "Life_Safety_Alarm_Values":
          return BacnetPropertyIds.PROP_LIFE_SAFETY_ALARM_VALUES;
        case "Operation_Expected":
          return BacnetPropertyIds.PROP_OPERATION_EXPECTED;
        case "Tracking_Value":
          return BacnetPropertyIds.PROP_TRACKING_VALUE;
        case "Silenced":
          return BacnetPropertyIds.PROP_SILENCED;
        case "Maintenance_Required":
          return BacnetPropertyIds.PROP_MAINTENANCE_REQUIRED;
      }
      // Reached for null, non-string or unrecognised names. Object_Identifier also maps to this
      // id, so from the result alone a caller cannot tell a failed lookup from a real request for
      // that property.
      return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
    }
  }
}
