/*
 * Converts a raw value for a named property of a BACnet program object into a typed .NET value by
 * switching on the property name. Text properties become strings, enumerated and numeric ones
 * become integers, Out_Of_Service becomes a boolean, and Status_Flags becomes a parsed bit string.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// A null value or a property name with no case returns null.
        /// </summary>
        private static object ConvertPropertyValue5(object propertyId, object value)
        {
            object obj = null;
            if (value == null) return obj;

            try
            {
                // A propertyId that is not a string throws InvalidCastException here, and the
                // catch below rethrows it and any conversion error unchanged.
                switch ((string)propertyId)
                {
                    case "Object_Identifier":
                        {
                            obj = value.ToString();
                            break;
                        }
                    case "Object_Name":
                    case "Description":
                    case "Profile_Name":
                    case "Instance_Of":
                    case "Program_Location":
                    case "Description_Of_Halt":
                        {
                            obj = value.ToString();
                            break;
                        }
                    case "Object_Type":
                        {
                            // Convert.ToUInt32 accepts a string such as "8" and gives 8u, but a
                            // negative number throws OverflowException.
                            obj = System.Convert.ToUInt32(value);
                            break;
                        }
                    case "Out_Of_Service":
                        {
                            obj = System.Convert.ToBoolean(value);
                            break;
                        }
                    case "Program_Change":
                    case "Program_State":
                    case "Reason_For_Halt":
                        {
                            // These three are converted to signed Int32, unlike Object_Type and
                            // Reliability.
                            obj = System.Convert.ToInt32(value);
                            break;
                        }
                    case "Reliability":
                        {
                            obj = System.Convert.ToUInt32(value);
                            break;
                        }
                    case "Status_Flags":
                        // The value is turned into text and parsed, so the outcome depends on
                        // BacnetBitString.Parse accepting that text form.
                        obj = BacnetBitString.Parse(value.ToString());
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return obj;
        }
    }
}
