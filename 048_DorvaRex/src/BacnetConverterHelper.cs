/*
 * Maps textual BACnet object type names, written in Title_Case with underscores, to the
 * System.IO.BACnet BacnetObjectTypes enum, and defines a few string constants. ConvertBacnetObject
 * is a stateless static lookup with no shared state, so it can be called in any order and from any
 * thread.
 */
using System.IO.BACnet;
using System.Collections.Concurrent;

namespace DorvaRex
{
    /// <summary>
    /// Helper class. It helps you to convert values or types between different Platforms like a BA Framework or your driver.
    /// </summary>
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Each constant's value is the same text as its name, so the name itself is the string
        /// that gets stored or compared.
        /// </summary>
        public const string System_Parameters = "System_Parameters";
        public const string Write_Priority = "Write_Priority";

        /// <summary>
        /// Bacnet allows to synchronize the time of a device in a specific interval.
        /// </summary>
        public const string Time_Synchronize = "Time_Synchronize";

        /// <summary>
        /// Converts a string into a BacnetObjectType. You need this converter if you want to find your target device object.
        /// </summary>
        /// <param name="type">type of the bacnet object</param>
        /// <returns>Bacnet Object Type</returns>
        public static BacnetObjectTypes ConvertBacnetObject(string type)
        {
            // Matching is exact and case-sensitive, so "analog_input" or "Analog_Input " with a
            // trailing space matches no case. A null type also matches no case rather than
            // throwing, and falls through to the default below.
            switch (type)
            {
                case "Analog_Input": return BacnetObjectTypes.OBJECT_ANALOG_INPUT;
                case "Analog_Output": return BacnetObjectTypes.OBJECT_ANALOG_OUTPUT;
                case "Analog_Value": return BacnetObjectTypes.OBJECT_ANALOG_VALUE;
                case "Averaging": return BacnetObjectTypes.OBJECT_AVERAGING;
                case "Binary_Input": return BacnetObjectTypes.OBJECT_BINARY_INPUT;
                case "Binary_Output": return BacnetObjectTypes.OBJECT_BINARY_OUTPUT;
                case "Accumulator": return BacnetObjectTypes.OBJECT_ACCUMULATOR;
                case "Binary_Value": return BacnetObjectTypes.OBJECT_BINARY_VALUE;
                case "Calendar": return BacnetObjectTypes.OBJECT_CALENDAR;
                case "Command": return BacnetObjectTypes.OBJECT_COMMAND;
                case "Device": return BacnetObjectTypes.OBJECT_DEVICE;
                case "Event_Enrollment": return BacnetObjectTypes.OBJECT_EVENT_ENROLLMENT;
                case "File": return BacnetObjectTypes.OBJECT_FILE;
                case "Group": return BacnetObjectTypes.OBJECT_GROUP;
                case "Life_Safety_Point": return BacnetObjectTypes.OBJECT_LIFE_SAFETY_POINT;
                case "Life_Safety_Zone": return BacnetObjectTypes.OBJECT_LIFE_SAFETY_ZONE;
                case "Loop": return BacnetObjectTypes.OBJECT_LOOP;
                case "Multi_State_Input": return BacnetObjectTypes.OBJECT_MULTI_STATE_INPUT;
                case "Multi_State_Output": return BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT;
                case "Notification_Class": return BacnetObjectTypes.OBJECT_NOTIFICATION_CLASS;
                case "Program": return BacnetObjectTypes.OBJECT_PROGRAM;
                case "Pulse_Converter": return BacnetObjectTypes.OBJECT_PULSE_CONVERTER;
                case "Schedule": return BacnetObjectTypes.OBJECT_SCHEDULE;
                // The input spelling differs from the enum member here: "Trend_Log" has an
                // underscore, but OBJECT_TRENDLOG does not.
                case "Trend_Log": return BacnetObjectTypes.OBJECT_TRENDLOG;
                case "Multi_State_Value": return BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE;
            }

            // Any unmatched input, including null, empty or an unlisted type such as
            // "Trend_Log_Multiple", returns OBJECT_ANALOG_INPUT. Because of this, a caller cannot
            // tell an unknown name apart from a real "Analog_Input" by looking at the result.
            return BacnetObjectTypes.OBJECT_ANALOG_INPUT;
        }
    }
}
