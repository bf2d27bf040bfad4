/*
 * Turns a property value into a typed object chosen by its property-name string. Each recognised
 * name maps to an unsigned integer, a bit string, a boolean, a float, a DateTime or plain text. A
 * null value or an unlisted name gives null, and conversion errors reach the caller unchanged.
 */
namespace DorvaRex;

using System;
using System.IO.BACnet;

/// <summary>
/// Class <see cref="BacnetConverterHelper"/> Converting value from string.
/// </summary>
public partial class BacnetConverterHelper
{
    /// <summary>
    ///  Creates a instance of the class <see cref="BacnetConverterHelper"/>.
    /// </summary>
    public BacnetConverterHelper()
    {
    }

    /// <summary>
    /// Parse value.
    /// </summary>
    /// <param name="i">Property identifier.</param>
    /// <param name="o">Property value.</param>
    /// <returns>Property object value.</returns>
    private static object? ConvertPropertyValue14(object i, object? o)
    {
        // Stays null when o is null or no case matches, and that null is what the method returns.
        object? val = null;

        if (o != null)
        {
            try
            {
                // The cast needs i to be a string; any other type throws InvalidCastException,
                // which the catch rethrows.
                switch ((string)i)
                {
                    case "Object_Type":
                    case "Log_Interval":
                    case "Buffer_Size":
                    case "Cov_Resubscription_Interval":
                    case "Notification_Class":
                    case "Record_Count":
                    case "Notification_Threshold":
                    case "Records_Since_Notification":
                    case "Last_Notify_Record":
                    case "Notify_Type":
                    case "Total_Record_Count":
                    case "Event_State":
                    case "Reliability":
                    case "Logging_Type":
                    case "Interval_Offset":
                        // Takes numbers or numeric strings, e.g. "600" gives 600u; negative or too
                        // large values throw OverflowException.
                        val = Convert.ToUInt32(o);
                        break;

                    // BacnetBitString
                    case "Event_Enable":
                    case "Acked_Transitions":
                    case "Status_Flags":
                        // Parses the value's string form, so o may be any object whose ToString
                        // yields bit-string text.
                        val = BacnetBitString.Parse(o.ToString());
                        break;

                    case "Trigger":
                    case "Stop_When_Full":
                    case "Align_Intervals":
                    case "Enable":
                    case "Event_Detection_Enable":
                        // Strings must read "True" or "False" (any case); numbers give true unless
                        // zero.
                        val = Convert.ToBoolean(o);
                        break;

                    case "Client_Cov_Increment":
                        // A string is parsed with the current culture, so its decimal separator
                        // matters.
                        val = Convert.ToSingle(o);
                        break;

                    // datetime
                    case "Stop_Time":
                    case "Start_Time":
                        // Parsed with the current culture; text that is not a date throws
                        // FormatException.
                        val = DateTime.Parse(o.ToString());
                        break;

                    case "Profile_Name":
                    case "Object_Identifier":
                    case "Object_Name":
                    case "Description":
                    case "Event_Time_Stamps":
                    case "Event_Message_Texts":
                    case "Event_Message_Texts_Config":
                    case "Log_Device_Object_Property":
                        val = o.ToString();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
                // Bare throw keeps the original stack trace.
                throw;
            }
        }

        return val;
    }
}
