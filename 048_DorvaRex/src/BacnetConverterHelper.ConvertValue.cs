/*
 * Routes a value for a named BACnet object type to a per-type conversion method, passing the
 * property name and raw value through unchanged and returning that method's result. Only the type
 * string decides which method runs. The chosen method interprets the property and value, not this
 * code. A type with no matching case yields null rather than an exception.
 */
namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Returns object so each converter can produce its own result type, and callers must cast
        /// or inspect what comes back.
        /// </summary>
        public static object ConvertValueToCorrectType(string type, string property, object value)
        {
            // A C# string switch matches exactly and is case-sensitive, so "analog_input" or
            // "Analog Input" falls to default, and a null type also reaches default.
            switch (type)
            {
                // No two labels share a method, so supporting a new object type means adding a
                // label and naming its converter here.
                case "Accumulator":
                    return ToSvRefPropertyValue(property, value);
                case "Analog_Input":
                    return ConvertPropertyValue16(property, value);
                case "Analog_Output":
                    return ConvertPropertyValue12(property, value);
                case "Analog_Value":
                    return ConvertPropertyValue17(property, value);
                case "Averaging":
                    return ConvertPropertyValue15(property, value);
                case "Binary_Input":
                    return ConvertPropertyValue11(property, value);
                case "Binary_Output":
                    return ConvertPropertyValue2(property, value);
                case "Binary_Value":
                    return ConvertToBacnetValue(property, value);
                case "Calendar":
                    return ConvertPropertyValueFallback(property, value);
                case "Command":
                    return ConvertPropertyValue13(property, value);
                case "Device":
                    return ConvertPropertyValue8(property, value);
                case "Event_Enrollment":
                    return convertValueCOV(property, value);
                case "File":
                    return convertValue(property, value);
                case "Group":
                    return StringToObject(property, value);
                case "Life_Safety_Point":
                    return StringToObject_BimModel(property, value);
                case "Life_Safety_Zone":
                    return ConvertPropertyValue7(property, value);
                case "Loop":
                    return ConvertPropertyValue3(property, value);
                case "Multi_State_Input":
                    return ConvertPropertyValue9(property, value);
                case "Multi_State_Output":
                    return ConvertPropertyValue(property, value);
                case "Multi_State_Value":
                    return ConvertPropertyValue10(property, value);
                case "Notification_Class":
                    return ConvertEventValue(property, value);
                case "Program":
                    return ConvertPropertyValue5(property, value);
                case "Pulse_Converter":
                    return ConvertPropertyValue4(property, value);
                case "Schedule":
                    return ConvertPropertyValue6(property, value);
                case "Trend_Log":
                    return ConvertPropertyValue14(property, value);
                // A null from here looks the same to callers as a null returned by a converter, so
                // callers that must tell the two apart have to check the type themselves.
                default:
                    return null;
            }
        }
    }
}
