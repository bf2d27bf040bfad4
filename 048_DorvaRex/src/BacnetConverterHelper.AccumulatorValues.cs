/*
 * Converts a raw value into the .NET type the System.IO.BACnet library needs for a property. The
 * property name picks the target type: unsigned or signed integer, text, bit string, boolean or
 * float. Any name not listed is converted to float, and a null value gives null.
 */
using System;
using System.IO.BACnet;
namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// The name is cast to string, so passing any other type throws InvalidCastException; a
        /// null name reaches the default branch.
        /// </summary>
        private static object ToSvRefPropertyValue(object objRefPropName, object objPropertyValue)
        {
            object objOut = null;

            try
            {
                // A null value returns null before the name is checked, so an unknown name with a
                // null value does not throw.
                if (objPropertyValue != null)
                {
                    switch ((string)objRefPropName)
                    {
                        case ("Object_Type"):
                        case ("Units"):
                        case ("High_Limit"):
                        case ("Event_State"):
                        case ("Reliability"):
                        case ("Notification_Class"):
                        case ("Notify_Type"):
                        case ("Time_Delay"):
                        case ("Prescale"):
                        case ("Pulse_Rate"):
                        case ("Max_Pres_Value"):
                        case ("Present_Value"):
                        case ("Value_Set"):
                        case ("Limit_Monitoring_Interval"):
                            {
                                // Convert.ToUInt32 rounds fractions to the nearest even number
                                // (2.5 gives 2, 3.5 gives 4) and throws OverflowException for
                                // negative input such as -1.
                                objOut = Convert.ToUInt32(objPropertyValue);
                                break;
                            }
                        case ("Description"):
                        case ("Device_Type"):
                        case ("Object_Identifier"):
                        case ("Object_Name"):
                        case ("Profile_Name"):
                        case ("Event_Time_Stamps"):
                        case ("Value_Change_Time"):
                            {
                                objOut = objPropertyValue.ToString();
                                break;
                            }
                        case ("Status_Flags"):
                        case ("Acked_Transitions"):
                        case ("Event_Enable"):
                        case ("Limit_Enable"):
                            {
                                // Bit-string properties are rebuilt by parsing the value's text
                                // form, so the input can be any type whose ToString output parses.
                                objOut = BacnetBitString.Parse(objPropertyValue.ToString());
                                break;
                            }
                        case ("Out_Of_Service"):
                            {
                                // Convert.ToBoolean accepts "True" or "false" text, and any
                                // nonzero number gives true.
                                objOut = Convert.ToBoolean(objPropertyValue);
                                break;
                            }
                        case ("Value_Before_Change"):
                            {
                                objOut = Convert.ToInt32(objPropertyValue);
                                break;
                            }
                        case ("Scale"):
                        case ("Count_Value"):
                        default:
                            {
                                // Scale, Count_Value and every unlisted name end up here; "12.5"
                                // gives 12.5f, and non-numeric text throws FormatException.
                                objOut = Convert.ToSingle(objPropertyValue);
                                break;
                            }

                    }
                }
                else
                {
                    objOut = null;
                }

                return objOut;
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so conversion errors reach
                // the caller unchanged.
                throw;
            }
        }
    }
}
