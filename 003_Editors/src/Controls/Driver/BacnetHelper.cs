/*
 * Maps a numeric object-type index to the set of property identifiers that belong to that object
 * type. The index is cast to eDriverBacnetTypes, and a switch picks the matching per-type property
 * enum. That enum's members are read with Enum.GetValues and wrapped by LINQ Cast into a typed
 * sequence. The result is returned as object, so the element type of the sequence depends on the
 * index passed in. Unrecognized indexes fall back to the Analog_Input property set.
 */
using Kernel.Helpers;
using System.Linq;

namespace Editors.Controls.Driver
{
    /// <summary>
    /// Stateless holder for a single static lookup; it has no instance members or shared state.
    /// </summary>
    public class BacnetHelper
    {
        /// <summary>
        /// Returns an IEnumerable&lt;T&gt; of the selected property enum, typed as object. Because
        /// it also implements the non-generic IEnumerable, a caller can enumerate it without
        /// knowing T. Cast is lazy, so the array from GetValues is only walked when the caller
        /// iterates. Each call builds a new sequence and nothing is cached.
        /// </summary>
        public static object getObjectProperties(int index)
        {
            // Casting an int to the enum never throws. An index with no named member, such as -1,
            // matches no case and reaches default. Matching depends on the numeric values of the
            // eDriverBacnetTypes members, so renumbering that enum changes which property set each
            // index yields.
            switch ((eDriverBacnetTypes)index)
            {
                case eDriverBacnetTypes.Accumulator:
                    // GetValues here is the static Enum.GetValues, reached through the enum's own
                    // type name. It returns the members sorted by their underlying numeric values,
                    // so the sequence order follows the property enum's numbering.
                    return eDriverBacnetAccumulatorProperties.GetValues(typeof(eDriverBacnetAccumulatorProperties)).Cast<eDriverBacnetAccumulatorProperties>();
                case eDriverBacnetTypes.Analog_Input:
                    return eDriverBacnetAnalogInputProperties.GetValues(typeof(eDriverBacnetAnalogInputProperties)).Cast<eDriverBacnetAnalogInputProperties>();
                case eDriverBacnetTypes.Analog_Output:
                    return eDriverBacnetAnalogOutputProperties.GetValues(typeof(eDriverBacnetAnalogOutputProperties)).Cast<eDriverBacnetAnalogOutputProperties>();
                case eDriverBacnetTypes.Analog_Value:
                    return eDriverBacnetAnalogValueProperties.GetValues(typeof(eDriverBacnetAnalogValueProperties)).Cast<eDriverBacnetAnalogValueProperties>();
                case eDriverBacnetTypes.Averaging:
                    return eDriverBacnetAveragingProperties.GetValues(typeof(eDriverBacnetAveragingProperties)).Cast<eDriverBacnetAveragingProperties>();
                case eDriverBacnetTypes.Binary_Input:
                    return eDriverBacnetBinaryInputProperties.GetValues(typeof(eDriverBacnetBinaryInputProperties)).Cast<eDriverBacnetBinaryInputProperties>();
                case eDriverBacnetTypes.Binary_Output:
                    return eDriverBacnetBinaryOutputProperties.GetValues(typeof(eDriverBacnetBinaryOutputProperties)).Cast<eDriverBacnetBinaryOutputProperties>();
                case eDriverBacnetTypes.Binary_Value:
                    return eDriverBacnetBinaryValueProperties.GetValues(typeof(eDriverBacnetBinaryValueProperties)).Cast<eDriverBacnetBinaryValueProperties>();
                case eDriverBacnetTypes.Calendar:
                    return eDriverBacnetCalendarProperties.GetValues(typeof(eDriverBacnetCalendarProperties)).Cast<eDriverBacnetCalendarProperties>();
                case eDriverBacnetTypes.Command:
                    return eDriverBacnetCommandProperties.GetValues(typeof(eDriverBacnetCommandProperties)).Cast<eDriverBacnetCommandProperties>();
                case eDriverBacnetTypes.Device:
                    return eDriverBacnetDeviceProperties.GetValues(typeof(eDriverBacnetDeviceProperties)).Cast<eDriverBacnetDeviceProperties>();
                case eDriverBacnetTypes.Event_Enrollment:
                    return eDriverBacnetEventEnrollmentProperties.GetValues(typeof(eDriverBacnetEventEnrollmentProperties)).Cast<eDriverBacnetEventEnrollmentProperties>();
                case eDriverBacnetTypes.File:
                    return eDriverBacnetFileProperties.GetValues(typeof(eDriverBacnetFileProperties)).Cast<eDriverBacnetFileProperties>();
                case eDriverBacnetTypes.Group:
                    return eDriverBacnetGroupProperties.GetValues(typeof(eDriverBacnetGroupProperties)).Cast<eDriverBacnetGroupProperties>();
                case eDriverBacnetTypes.Life_Safety_Point:
                    return eDriverBacnetLifeSafetyPointProperties.GetValues(typeof(eDriverBacnetLifeSafetyPointProperties)).Cast<eDriverBacnetLifeSafetyPointProperties>();
                case eDriverBacnetTypes.Life_Safety_Zone:
                    return eDriverBacnetLifeSafetyZoneProperties.GetValues(typeof(eDriverBacnetLifeSafetyZoneProperties)).Cast<eDriverBacnetLifeSafetyZoneProperties>();
                case eDriverBacnetTypes.Loop:
                    return eDriverBacnetLoopProperties.GetValues(typeof(eDriverBacnetLoopProperties)).Cast<eDriverBacnetLoopProperties>();
                case eDriverBacnetTypes.Multi_State_Input:
                    return eDriverBacnetMultiStateInputProperties.GetValues(typeof(eDriverBacnetMultiStateInputProperties)).Cast<eDriverBacnetMultiStateInputProperties>();
                case eDriverBacnetTypes.Multi_State_Output:
                    return eDriverBacnetMultiStateOutputProperties.GetValues(typeof(eDriverBacnetMultiStateOutputProperties)).Cast<eDriverBacnetMultiStateOutputProperties>();
                case eDriverBacnetTypes.Multi_State_Value:
                    return eDriverBacnetMultiStateValueProperties.GetValues(typeof(eDriverBacnetMultiStateValueProperties)).Cast<eDriverBacnetMultiStateValueProperties>();
                case eDriverBacnetTypes.Notification_Class:
                    return eDriverBacnetNotificationClassProperties.GetValues(typeof(eDriverBacnetNotificationClassProperties)).Cast<eDriverBacnetNotificationClassProperties>();
                case eDriverBacnetTypes.Program:
                    return eDriverBacnetProgramProperties.GetValues(typeof(eDriverBacnetProgramProperties)).Cast<eDriverBacnetProgramProperties>();
                case eDriverBacnetTypes.Pulse_Converter:
                    return eDriverBacnetPulseConverterProperties.GetValues(typeof(eDriverBacnetPulseConverterProperties)).Cast<eDriverBacnetPulseConverterProperties>();
                case eDriverBacnetTypes.Schedule:
                    return eDriverBacnetScheduleProperties.GetValues(typeof(eDriverBacnetScheduleProperties)).Cast<eDriverBacnetScheduleProperties>();
                case eDriverBacnetTypes.Trend_Log:
                    return eDriverBacnetTrendLogProperties.GetValues(typeof(eDriverBacnetTrendLogProperties)).Cast<eDriverBacnetTrendLogProperties>();
                // Any index not matched above, including values that are not defined in
                // eDriverBacnetTypes, gets the Analog_Input properties rather than an error. This
                // is the same result that the explicit Analog_Input case returns.
                default:
                    return eDriverBacnetAnalogInputProperties.GetValues(typeof(eDriverBacnetAnalogInputProperties)).Cast<eDriverBacnetAnalogInputProperties>();
            }
        }
    }
}
