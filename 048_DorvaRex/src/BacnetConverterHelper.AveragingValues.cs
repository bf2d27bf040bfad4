/*
 * Turns a raw property value into a typed value chosen by its property-name string s: text,
 * unsigned integer, float, signed integer, or a parsed BacnetDeviceObjectPropertyReference.
 * Unmatched names and null inputs give null, and conversion errors reach the caller.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        private static object ConvertPropertyValue15(object s, object o)
        {
            object value = null;

            try
            {
                // If either argument is null, the switch is skipped and null is returned.
                if (null != o && null != s)
                {
                    // A non-string s fails this cast with InvalidCastException.
                    switch ((string)s)
                    {
                        case "Object_Identifier":
                        case "Object_Name":
                        case "Profile_Name":
                        case "Maximum_Value_Timestamp":
                        case "Minimum_Value_Timestamp":
                            value = o.ToString();
                            break;

                        case "Object_Type":
                        case "Window_Interval":
                        case "Window_Sample":
                            // Out-of-range input throws, for example Convert.ToUInt32(-1) raises
                            // OverflowException.
                            value = Convert.ToUInt32(o);
                            break;

                        case "Maximum_Value":
                        case "Minimum_Value":
                        case "Average_Value":
                        case "Variance_Value":
                        case "Valid_Samples":
                            // Valid_Samples also becomes a float, so "12" yields 12f.
                            value = Convert.ToSingle(o);
                            break;

                        case "Attempted_Samples":
                            value = Convert.ToInt32(o);
                            break;

                        case "Object_Property_Reference":
                            // The value's ToString text is parsed, and a parse failure propagates.
                            value = BacnetDeviceObjectPropertyReference.Parse(o.ToString());
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }

            return value;
        }
    }
}
