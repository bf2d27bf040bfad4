using Kernel.Helpers;
using System.Linq;

namespace Editors.Controls.Driver
{
    /// <summary>
    /// Maps a building-automation object type to the list of property enum values the editor offers
    /// for that type.
    /// </summary>
    public class BacnetHelper
    {
        /// <summary>
        /// The index is cast straight to eDriverBacnetTypes without a range check, so any int is
        /// accepted. The result is typed object because each case yields a sequence of a different
        /// enum type, and callers must treat it as a non-generic sequence or know the type.
        /// </summary>
        public static object getObjectProperties(int index)
        {
            switch ((eDriverBacnetTypes)index)
            {
                case eDriverBacnetTypes.ACCUMULATOR:
                    // GetValues is reached through the derived enum name but is the static
                    // Enum.GetValues, so the typeof argument alone picks the list. Cast is lazy,
                    // so the values are enumerated each time the result is iterated, in the order
                    // GetValues returns them (sorted by underlying value).
                    return eDriverBacnetAccumulatorProperties.GetValues(typeof(eDriverBacnetAccumulatorProperties)).Cast<eDriverBacnetAccumulatorProperties>();
                case eDriverBacnetTypes.ANALOG_INPUT:
                    return eDriverBacnetAnalogInputProperties.GetValues(typeof(eDriverBacnetAnalogInputProperties)).Cast<eDriverBacnetAnalogInputProperties>();
                case eDriverBacnetTypes.ANALOG_OUTPUT:
                    return eDriverBacnetAnalogOutputProperties.GetValues(typeof(eDriverBacnetAnalogOutputProperties)).Cast<eDriverBacnetAnalogOutputProperties>();
                case eDriverBacnetTypes.ANALOG_VALUE:
                    return eDriverBacnetAnalogValueProperties.GetValues(typeof(eDriverBacnetAnalogValueProperties)).Cast<eDriverBacnetAnalogValueProperties>();
                case eDriverBacnetTypes.AVERAGING:
                    return eDriverBacnetAveragingProperties.GetValues(typeof(eDriverBacnetAveragingProperties)).Cast<eDriverBacnetAveragingProperties>();
                case eDriverBacnetTypes.BINARY_INPUT:
                    return eDriverBacnetBinaryInputProperties.GetValues(typeof(eDriverBacnetBinaryInputProperties)).Cast<eDriverBacnetBinaryInputProperties>();
                case eDriverBacnetTypes.BINARY_OUTPUT:
                    return eDriverBacnetBinaryOutputProperties.GetValues(typeof(eDriverBacnetBinaryOutputProperties)).Cast<eDriverBacnetBinaryOutputProperties>();
                case eDriverBacnetTypes.BINARY_VALUE:
                    return eDriverBacnetBinaryValueProperties.GetValues(typeof(eDriverBacnetBinaryValueProperties)).Cast<eDriverBacnetBinaryValueProperties>();
                case eDriverBacnetTypes.CALENDAR:
                    return eDriverBacnetCalendarProperties.GetValues(typeof(eDriverBacnetCalendarProperties)).Cast<eDriverBacnetCalendarProperties>();
                case eDriverBacnetTypes.COMMAND:
                    return eDriverBacnetCommandProperties.GetValues(typeof(eDriverBacnetCommandProperties)).Cast<eDriverBacnetCommandProperties>();
                case eDriverBacnetTypes.DEVICE:
                    return eDriverBacnetDeviceProperties.GetValues(typeof(eDriverBacnetDeviceProperties)).Cast<eDriverBacnetDeviceProperties>();
                case eDriverBacnetTypes.EVENT_ENROLLMENT:
                    return eDriverBacnetEventEnrollmentProperties.GetValues(typeof(eDriverBacnetEventEnrollmentProperties)).Cast<eDriverBacnetEventEnrollmentProperties>();
                case eDriverBacnetTypes.FILE:
                    return eDriverBacnetFileProperties.GetValues(typeof(eDriverBacnetFileProperties)).Cast<eDriverBacnetFileProperties>();
                case eDriverBacnetTypes.GROUP:
                    return eDriverBacnetGroupProperties.GetValues(typeof(eDriverBacnetGroupProperties)).Cast<eDriverBacnetGroupProperties>();
                case eDriverBacnetTypes.LIFE_SAFETY_POINT:
                    return eDriverBacnetLifeSafetyPointProperties.GetValues(typeof(eDriverBacnetLifeSafetyPointProperties)).Cast<eDriverBacnetLifeSafetyPointProperties>();
                case eDriverBacnetTypes.LIFE_SAFETY_ZONE:
                    return eDriverBacnetLifeSafetyZoneProperties.GetValues(typeof(eDriverBacnetLifeSafetyZoneProperties)).Cast<eDriverBacnetLifeSafetyZoneProperties>();
                case eDriverBacnetTypes.LOOP:
                    return eDriverBacnetLoopProperties.GetValues(typeof(eDriverBacnetLoopProperties)).Cast<eDriverBacnetLoopProperties>();
                case eDriverBacnetTypes.MULTI_STATE_INPUT:
                    return eDriverBacnetMultiStateInputProperties.GetValues(typeof(eDriverBacnetMultiStateInputProperties)).Cast<eDriverBacnetMultiStateInputProperties>();
                case eDriverBacnetTypes.MULTI_STATE_OUTPUT:
                    return eDriverBacnetMultiStateOutputProperties.GetValues(typeof(eDriverBacnetMultiStateOutputProperties)).Cast<eDriverBacnetMultiStateOutputProperties>();
                case eDriverBacnetTypes.MULTI_STATE_VALUE:
                    return eDriverBacnetMultiStateValueProperties.GetValues(typeof(eDriverBacnetMultiStateValueProperties)).Cast<eDriverBacnetMultiStateValueProperties>();
                case eDriverBacnetTypes.NOTIFICATION_CLASS:
                    return eDriverBacnetNotificationClassProperties.GetValues(typeof(eDriverBacnetNotificationClassProperties)).Cast<eDriverBacnetNotificationClassProperties>();
                case eDriverBacnetTypes.PROGRAM:
                    return eDriverBacnetProgramProperties.GetValues(typeof(eDriverBacnetProgramProperties)).Cast<eDriverBacnetProgramProperties>();
                case eDriverBacnetTypes.PULSE_CONVERTER:
                    return eDriverBacnetPulseConverterProperties.GetValues(typeof(eDriverBacnetPulseConverterProperties)).Cast<eDriverBacnetPulseConverterProperties>();
                case eDriverBacnetTypes.SCHEDULE:
                    return eDriverBacnetScheduleProperties.GetValues(typeof(eDriverBacnetScheduleProperties)).Cast<eDriverBacnetScheduleProperties>();
                case eDriverBacnetTypes.TREND_LOG:
                    return eDriverBacnetTrendLogProperties.GetValues(typeof(eDriverBacnetTrendLogProperties)).Cast<eDriverBacnetTrendLogProperties>();
                // An index matching none of the cases, including values outside the enum, gets the
                // analog-input property list. A caller therefore cannot tell an unknown type from
                // a real ANALOG_INPUT, and a type added to the enum without its own case here
                // silently shows analog-input properties.
                default:
                    return eDriverBacnetAnalogInputProperties.GetValues(typeof(eDriverBacnetAnalogInputProperties)).Cast<eDriverBacnetAnalogInputProperties>();
            }
        }
    }
}
