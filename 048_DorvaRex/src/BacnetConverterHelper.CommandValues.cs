/*
 * Maps a value to a CLR type picked by a BACnet-style property name: text properties become
 * strings, two become UInt32 and two become Boolean.
 */
using System;

namespace DorvaRex;

public partial class BacnetConverterHelper
{
    /// <summary>
    /// The property must be a string or null, since any other type fails the cast with
    /// InvalidCastException.
    /// </summary>
    private static object? ConvertPropertyValue13(object? property, object? value)
    {
        object? returnvalue = null;
        try
        {
            // Null values and unlisted property names both return null.
            if (value != null)
            {
                switch ((string?)property)
                {
                    case "Object_Identifier":
                    case "Object_Name":
                    case "Description":
                    case "Profile_Name":
                    case "Action":
                    case "Action_Text":
                    {
                        returnvalue = value.ToString();
                        break;
                    }
                    case "Object_Type":
                    case "Present_Value":
                    {
                        // A negative or non-numeric value, such as -1, throws instead of wrapping.
                        returnvalue = Convert.ToUInt32(value);
                        break;
                    }
                    case "All_Writes_Successful":
                    case "In_Process":
                    {
                        returnvalue = Convert.ToBoolean(value);
                        break;
                    }
                }
            }
        }
#pragma warning disable S108
        catch (Exception)
        {
            // Conversion errors reach the caller unchanged.
            throw;
        }
#pragma warning restore S108
        return returnvalue;
    }
}
