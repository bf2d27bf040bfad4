/*
 * Turns a raw value into the typed form a schedule object's property expects, choosing the
 * conversion by comparing the property name's string form against fixed names. A null value gives
 * null, and an unlisted or null name also gives null. Conversion errors pass up to the caller.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    /// <summary>
    /// This class contains help functions for converting bacnet strings to objects and objects to strings.
    /// </summary>
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Converts a bacnet string to an object.
        /// </summary>
        /// <param name="arg">type name</param>
        /// <param name="arg2">value</param>
        /// <returns>object</returns>
        private static object? ConvertPropertyValue6(object? arg,
          object? arg2)
        {
            if (arg2 == null)
            {
                return null;
            }

            if (arg != null)
            {
                try
                {
                    // Properties with structured or textual contents stay as the value's string
                    // form and are not parsed further.
                    if (Convert.ToString(arg) == "Profile_Name" ||
                        Convert.ToString(arg) == "Object_Name" ||
                        Convert.ToString(arg) == "Object_Identifier" ||
                        Convert.ToString(arg) == "Exception_Schedule" ||
                        Convert.ToString(arg) == "Description" ||
                        Convert.ToString(arg) == "Weekly_Schedule" ||
                        Convert.ToString(arg) == "Schedule_Default" ||
                        Convert.ToString(arg) == "Effective_Period" ||
                        Convert.ToString(arg) == "List_Of_Object_Property_References")
                    {
                        return arg2.ToString();
                    }

                    if (Convert.ToString(arg) == "Status_Flags")
                    {
                        // The value's text is handed to the library's bit string parser.
                        return BacnetBitString.Parse(arg2.ToString());
                    }

                    if (Convert.ToString(arg) == "Object_Type" ||
                        Convert.ToString(arg) == "Reliability" ||
                        Convert.ToString(arg) == "Priority_For_Writing")
                    {
                        // Enumerated and priority fields become unsigned integers, so a negative
                        // or too large value makes Convert throw.
                        return Convert.ToUInt32(arg2);
                    }

                    if (Convert.ToString(arg) == "Present_Value")
                    {
                        // A text value such as "21.5" becomes 21.5f, read with the current
                        // culture's number format.
                        return Convert.ToSingle(arg2);
                    }

                    if (Convert.ToString(arg) == "Out_Of_Service")
                    {
                        return Convert.ToBoolean(arg2);
                    }

                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Only reached when the name is null or matches none of the listed properties.
            return default;
        }
    }
}
