/*
 * Converts a loosely typed value into the CLR type chosen by a property-name string, for the
 * subset of names listed in the chain; names outside it yield null. Numeric names become float,
 * int or uint through Convert, flag-like names become BacnetBitString via its Parse, and
 * references, texts and identifiers stay as strings.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Both parameters are typed object, but i is cast to string in every comparison, so a
        /// non-string name throws InvalidCastException rather than returning null. Conversion
        /// failures from Convert (FormatException, OverflowException) are not caught and reach the
        /// caller.
        /// </summary>
        private static object ConvertPropertyValue3(object i, object o)
        {
                // Stays null when no name matches, which is how unknown names end up returning
                // null.
                var t = default(object);
                // The value is checked before the name, so a null value returns null even when the
                // name is also null or unrecognised.
                if (o == null){ return null; };
                if (i == null) { return null; }

                // Comparisons are ordinal and case-sensitive, so "present_value" matches nothing.
                // Convert.ToInt32 on a double rounds half to even (2.5 gives 2, 3.5 gives 4),
                // Convert.ToUInt32 throws on negatives such as -1, and string inputs to ToSingle
                // are parsed with the current culture.
                if ((string)i == "Proportional_Constant") { t = Convert.ToSingle(o); }
                else if ((string)i == "Proportional_Constant_Units") { t = Convert.ToInt32(o); }
                else if ((string)i == "Integral_Constant") { t = Convert.ToSingle(o); }
                else if ((string)i == "Integral_Constant_Units") { t = Convert.ToInt32(o); }
                else if ((string)i == "Derivate_Constant") { t = Convert.ToSingle(o); }
                else if ((string)i == "Derivate_Constant_Units") { t = Convert.ToInt32(o); }
                else if ((string)i == "Error_Limit") { t = Convert.ToSingle(o); }
                else if ((string)i == "Setpoint") { t = Convert.ToSingle(o); }
                else if ((string)i == "Setpoint_Reference") { t = o.ToString(); }
                else if ((string)i == "Controlled_Variable_Value") { t = Convert.ToSingle(o); }
                else if ((string)i == "Controlled_Variable_Units") { t = Convert.ToInt32(o); }
                else if ((string)i == "Controlled_Variable_Reference") { t = o.ToString(); }
                else if ((string)i == "Manipulated_Variable_Reference") { t = o.ToString(); }
                else if ((string)i == "Bias") { t = Convert.ToSingle(o); }
                else if ((string)i == "Maximum_Output") { t = Convert.ToSingle(o); }
                else if ((string)i == "Minimum_Output") { t = Convert.ToSingle(o); }
                else if ((string)i == "Priority_For_Writing") { t = Convert.ToInt32(o); }
                else if ((string)i == "Output_Units") { t = Convert.ToInt32(o); }
                else if ((string)i == "Present_Value") { t = Convert.ToSingle(o); }
                else if ((string)i == "Reliability") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Out_Of_Service") { t = Convert.ToBoolean(o); }
                else if ((string)i == "Deadband") { t = Convert.ToSingle(o); }
                else if ((string)i == "Notification_Class") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Time_Delay") { t = Convert.ToInt32(o); }
                else if ((string)i == "Time_Delay_Normal") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Event_Enable") { t = BacnetBitString.Parse(o.ToString()); }
                else if ((string)i == "Acked_Transitions") { t = BacnetBitString.Parse(o.ToString()); }
                else if ((string)i == "Notify_Type") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Event_Time_Stamps") { t = o.ToString(); }
                else if ((string)i == "Event_Message_Texts") { t = o.ToString(); }
                else if ((string)i == "Event_Message_Texts_Config") { t = o.ToString(); }
                else if ((string)i == "Event_Detection_Enable") { t = Convert.ToBoolean(o); }
                else if ((string)i == "Event_State") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Status_Flags") { t = BacnetBitString.Parse(o.ToString()); }
                else if ((string)i == "Cov_Increment") { t = Convert.ToSingle(o); }
                else if ((string)i == "Action") { t = Convert.ToInt32(o); }
                else if ((string)i == "Update_Interval") { t = Convert.ToInt32(o); }
                else if ((string)i == "Object_Name") { t = o.ToString(); }
                else if ((string)i == "Object_Type") { t = Convert.ToUInt32(o); }
                else if ((string)i == "Object_Identifier") { t = o.ToString(); }
                else if ((string)i == "Description") { t = o.ToString(); }
                else if ((string)i == "Profile_Name") { t = o.ToString(); }

                // The result is boxed, so callers must cast to the type chosen for that name, for
                // example float for Setpoint or uint for Event_State.
                return t;
        }
    }
}
