using System.IO.BACnet;

namespace DorvaRex
{
	public partial class BacnetConverterHelper
	{
		/// <summary>
		/// Maps a configuration property name to its BACnet property identifier for device, log and
		/// event objects. The result is never an error value, because any unmatched name yields the
		/// object identifier property.
		/// </summary>
		private static BacnetPropertyIds ParsePropertyId3(object i)
		{
			// A null argument casts to a null string and reaches the default case. A non-string
			// argument throws InvalidCastException. Matching is exact and case-sensitive, so
			// "object_name" or a name with surrounding spaces is not matched.
			switch ((string)i)
			{
			// This case gives the same result as the default case. Removing it would not change
			// the output.
			case "Object_Identifier":
				return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
			case "Object_Name":
				return BacnetPropertyIds.PROP_OBJECT_NAME;
			case "Object_Type":
				return BacnetPropertyIds.PROP_OBJECT_TYPE;
			case "Enable":
				return BacnetPropertyIds.PROP_ENABLE;
			case "Start_Time":
				return BacnetPropertyIds.PROP_START_TIME;
			case "Log_Device_Object_Property":
				return BacnetPropertyIds.PROP_LOG_DEVICE_OBJECT_PROPERTY;
			case "Stop_Time":
				return BacnetPropertyIds.PROP_STOP_TIME;
			case "Stop_When_Full":
				return BacnetPropertyIds.PROP_STOP_WHEN_FULL;
			case "Record_Count":
				return BacnetPropertyIds.PROP_RECORD_COUNT;
			case "Total_Record_Count":
				return BacnetPropertyIds.PROP_TOTAL_RECORD_COUNT;
			case "Log_Interval":
				return BacnetPropertyIds.PROP_LOG_INTERVAL;
			case "Trigger":
				return BacnetPropertyIds.PROP_TRIGGER;
			case "Description":
				return BacnetPropertyIds.PROP_DESCRIPTION;
			case "Event_State":
				return BacnetPropertyIds.PROP_EVENT_STATE;
			case "Event_Time_Stamps":
				return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
			case "Notify_Type":
				return BacnetPropertyIds.PROP_NOTIFY_TYPE;
			case "Event_Enable":
				return BacnetPropertyIds.PROP_EVENT_ENABLE;
			case "Acked_Transitions":
				return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
			case "Notification_Class":
				return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
			case "Event_Message_Texts":
				return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
			case "Align_Intervals":
				return BacnetPropertyIds.PROP_ALIGN_INTERVALS;
			case "Buffer_Size":
				return BacnetPropertyIds.PROP_BUFFER_SIZE;
			case "Profile_Name":
				return BacnetPropertyIds.PROP_PROFILE_NAME;
			case "Records_Since_Notification":
				return BacnetPropertyIds.PROP_RECORDS_SINCE_NOTIFICATION;
			case "Last_Notify_Record":
				return BacnetPropertyIds.PROP_LAST_NOTIFY_RECORD;
			case "Logging_Type":
				return BacnetPropertyIds.PROP_LOGGING_TYPE;
			case "Interval_Offset":
				return BacnetPropertyIds.PROP_INTERVAL_OFFSET;
			case "Status_Flags":
				return BacnetPropertyIds.PROP_STATUS_FLAGS;
			case "Notification_Threshold":
				return BacnetPropertyIds.PROP_NOTIFICATION_THRESHOLD;
			case "Cov_Resubscription_Interval":
				return BacnetPropertyIds.PROP_COV_RESUBSCRIPTION_INTERVAL;
			case "Client_Cov_Increment":
				return BacnetPropertyIds.PROP_CLIENT_COV_INCREMENT;
			case "Event_Detection_Enable":
				return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
			case "Event_Message_Texts_Config":
				return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
			case "Reliability":
				return BacnetPropertyIds.PROP_RELIABILITY;
			// Unknown, misspelled and null names all end here. Because of this, callers cannot
			// tell a bad name from a real request for the object identifier.
			default:
				return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
			}
		}
	}
}
