/*
 * Turns a raw value into the type a named BACnet property needs: text, a signed or unsigned
 * integer, a float, a bool or a bit string.
 */
using System;
using System.IO.BACnet;
namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
		/// <summary>
		/// Returns null when either argument is null or the name is unlisted; the cast throws if
		/// the name is not a string.
		/// </summary>
		private static object ConvertPropertyValue(object i,object o)
		{
			if (o == null)
			{
				return null;
			}
			if (i == null)
			{
				return null;
			}
			switch ((string)i)
			{
				case "State_Text":
				case "Description":
				case "Device_Type":
				case "Object_Name":
				case "Profile_Name":
				case "Priority_Array":
				case "Object_Identifier":
				case "Event_Time_Stamps":
				case "Event_Message_Texts":
				case "Current_Command_Priority":
				case "Event_Message_Texts_Config":
					return o.ToString();
				case "Time_Delay":
				case "Feedback_Value":
					return Convert.ToInt32(o);
				case "Reliability":
				case "Notify_Type":
				case "Event_State":
				case "Object_Type":
				case "Number_Of_States":
				case "Time_Delay_Normal":
				case "Notification_Class":
					// Convert throws on unparsable text or out-of-range input, such as -1 here.
					return Convert.ToUInt32(o);
				case "Present_Value":
				case "Relinquish_Default":
					// For example, integer 3 becomes 3.0f.
					return Convert.ToSingle(o);
				case "Out_Of_Service":
					return Convert.ToBoolean(o);
				case "Event_Enable":
				case "Status_Flags":
				case "Acked_Transitions":
					// Bit strings are parsed from the value's text form.
					return BacnetBitString.Parse(o.ToString());
				default:
					return null;
			}
		}
	}
}
