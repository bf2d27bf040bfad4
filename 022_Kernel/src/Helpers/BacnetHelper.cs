/*
 * Maps an integer object-type index to the full list of property enum values defined for that
 * object type. The index is cast to eDriverBacnetTypes, and a switch picks the matching property
 * enum. The result is that enum's values, cast to their own enum type and returned as a plain
 * Object. Callers must cast the result back, either to the specific IEnumerable of that enum or to
 * a non-generic IEnumerable, before they can enumerate it.
 */
using System;
using System.Linq;

namespace Kernel.Helpers
{
    /// <summary>
    /// Holds no state, so the single static method can be called at any time and in any order.
    /// </summary>
    public class BacnetHelper
    {
        /// <summary>
        /// The declared return type hides which enum sequence comes back. A caller that casts to
        /// the wrong generic IEnumerable type gets null from "as", or an InvalidCastException from
        /// a direct cast. Enum.GetValues lists values sorted by underlying value. Names that share
        /// a value appear once per name.
        /// </summary>
        public static Object getObjectProperties(int index)
        {

            // Casting an int to an enum never throws, so negative or undefined indexes compile and
            // run. They fall through to the default branch. For example, an index of 999 that
            // matches no member yields the Accumulator property list.
            switch ((eDriverBacnetTypes)index)
            {
                // Cast is deferred: the array from Enum.GetValues is built now, but each element
                // is converted only as the returned sequence is enumerated.
                case eDriverBacnetTypes.Accumulator: return Enum.GetValues(typeof(eDriverBacnetAccumulatorProperties)).Cast<eDriverBacnetAccumulatorProperties>();
                case eDriverBacnetTypes.Analog_Input: return Enum.GetValues(typeof(eDriverBacnetAnalogInputProperties)).Cast<eDriverBacnetAnalogInputProperties>();
                case eDriverBacnetTypes.Analog_Output: return Enum.GetValues(typeof(eDriverBacnetAnalogOutputProperties)).Cast<eDriverBacnetAnalogOutputProperties>();
                case eDriverBacnetTypes.Analog_Value: return Enum.GetValues(typeof(eDriverBacnetAnalogValueProperties)).Cast<eDriverBacnetAnalogValueProperties>();
                case eDriverBacnetTypes.Averaging: return Enum.GetValues(typeof(eDriverBacnetAveragingProperties)).Cast<eDriverBacnetAveragingProperties>();
                case eDriverBacnetTypes.Binary_Input: return Enum.GetValues(typeof(eDriverBacnetBinaryInputProperties)).Cast<eDriverBacnetBinaryInputProperties>();
                case eDriverBacnetTypes.Binary_Output: return Enum.GetValues(typeof(eDriverBacnetBinaryOutputProperties)).Cast<eDriverBacnetBinaryOutputProperties>();
                case eDriverBacnetTypes.Binary_Value: return Enum.GetValues(typeof(eDriverBacnetBinaryValueProperties)).Cast<eDriverBacnetBinaryValueProperties>();
                case eDriverBacnetTypes.Calendar: return Enum.GetValues(typeof(eDriverBacnetCalendarProperties)).Cast<eDriverBacnetCalendarProperties>();
                case eDriverBacnetTypes.Command: return Enum.GetValues(typeof(eDriverBacnetCommandProperties)).Cast<eDriverBacnetCommandProperties>();
                case eDriverBacnetTypes.Device: return Enum.GetValues(typeof(eDriverBacnetDeviceProperties)).Cast<eDriverBacnetDeviceProperties>();
                case eDriverBacnetTypes.Event_Enrollment: return Enum.GetValues(typeof(eDriverBacnetEventEnrollmentProperties)).Cast<eDriverBacnetEventEnrollmentProperties>();
                case eDriverBacnetTypes.File: return Enum.GetValues(typeof(eDriverBacnetFileProperties)).Cast<eDriverBacnetFileProperties>();
                case eDriverBacnetTypes.Group: return Enum.GetValues(typeof(eDriverBacnetGroupProperties)).Cast<eDriverBacnetGroupProperties>();
                case eDriverBacnetTypes.Life_Safety_Point: return Enum.GetValues(typeof(eDriverBacnetLifeSafetyPointProperties)).Cast<eDriverBacnetLifeSafetyPointProperties>();
                case eDriverBacnetTypes.Life_Safety_Zone: return Enum.GetValues(typeof(eDriverBacnetLifeSafetyZoneProperties)).Cast<eDriverBacnetLifeSafetyZoneProperties>();
                case eDriverBacnetTypes.Loop: return Enum.GetValues(typeof(eDriverBacnetLoopProperties)).Cast<eDriverBacnetLoopProperties>();
                case eDriverBacnetTypes.Multi_State_Input: return Enum.GetValues(typeof(eDriverBacnetMultiStateInputProperties)).Cast<eDriverBacnetMultiStateInputProperties>();
                case eDriverBacnetTypes.Multi_State_Output: return Enum.GetValues(typeof(eDriverBacnetMultiStateOutputProperties)).Cast<eDriverBacnetMultiStateOutputProperties>();
                case eDriverBacnetTypes.Multi_State_Value: return Enum.GetValues(typeof(eDriverBacnetMultiStateValueProperties)).Cast<eDriverBacnetMultiStateValueProperties>();
                case eDriverBacnetTypes.Notification_Class: return Enum.GetValues(typeof(eDriverBacnetNotificationClassProperties)).Cast<eDriverBacnetNotificationClassProperties>();
                case eDriverBacnetTypes.Program: return Enum.GetValues(typeof(eDriverBacnetProgramProperties)).Cast<eDriverBacnetProgramProperties>();
                case eDriverBacnetTypes.Pulse_Converter: return Enum.GetValues(typeof(eDriverBacnetPulseConverterProperties)).Cast<eDriverBacnetPulseConverterProperties>();
                case eDriverBacnetTypes.Schedule: return Enum.GetValues(typeof(eDriverBacnetScheduleProperties)).Cast<eDriverBacnetScheduleProperties>();
                case eDriverBacnetTypes.Trend_Log: return Enum.GetValues(typeof(eDriverBacnetTrendLogProperties)).Cast<eDriverBacnetTrendLogProperties>();
                // Returns the same list as the Accumulator case. From the result alone, an unknown
                // index cannot be told apart from an Accumulator request.
                default: return Enum.GetValues(typeof(eDriverBacnetAccumulatorProperties)).Cast<eDriverBacnetAccumulatorProperties>();
            }
        }
    }
}
