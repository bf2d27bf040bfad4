using System;
using System.IO.BACnet;
using DorvaRex;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Maps a property name to the .NET type expected for it and converts val to that type;
        /// returns null when val is null, the name is null or the name is not listed.
        /// </summary>
        private static object ConvertPropertyValue9(object PropertyName, object val )
        {
            if (val == null )
                return null;
            try
            {
                if (PropertyName != null)
                {
                // The cast throws InvalidCastException if PropertyName is not a string, and the
                // catch below rethrows it.
                switch ((string)PropertyName)
                    {
                        case "Event_State": //Device Object
                        case "Object_Type": //Device Object
                        case "Reliability": //Analog Value Object
                        case "Notify_Type": //Analog Value Object
                        case "Fault_Values": //Analog Value Object
                            // Convert.ToUInt32 throws OverflowException for negative input such as
                            // -1, and FormatException for non-numeric text.
                            return Convert.ToUInt32(val);
                            break;
                        case "Present_Value": //Analog Value Object
                            return Convert.ToSingle(val);
                            break;
                        case "Object_Name": //Device Object
                        case "Event_Message_Texts_Config":
                        case "Event_Message_Texts":
                        case "Description": //Device Object
                        case "Profile_Name": //Device Object
                        case "Device_Type": //Analog Value Object
                        case "State_Text": //Analog Value Object
                        case "Event_Time_Stamps": //Analog Value Object
                        case "Object_Identifier":
                            return val.ToString();
                            break;
                        case "Out_Of_Service": //Analog Value Object
                        case "Event_Detection_Enable": //Analog Value Object
                            return Convert.ToBoolean(val);
                            break;
                        case "Status_Flags": //Analog Value Object
                        case "Event_Enable": //Analog Value Object
                        case "Acked_Transitions": //Analog Value Object
                            // Bit strings are parsed from the text form of val, so any input type
                            // works as long as its ToString output parses.
                            return BacnetBitString.Parse(val.ToString());
                            break; 
                        case "Time_Delay": //Analog Value Object
                            // Time_Delay is signed here, unlike Time_Delay_Normal below, so a
                            // negative input passes through.
                            return Convert.ToInt32(val);
                            break;
                        case "Time_Delay_Normal": //Analog Value Object
                        case "Notification_Class": //Analog Value Object
                        case "Alarm_Values": //Analog Value Object
                        case "Number_Of_States": //Multi State Object
                            return Convert.ToUInt32(val);
                            break;
                    
                    }
                }
            }
            catch (Exception e ) {
                throw;
            }
            // Reached for any property name not in the switch.
            return null;
        }
    }
}
