/*
 * Maps textual property names onto System.IO.BACnet property identifiers, covering the properties
 * a BACnet Loop object carries, such as setpoint, controlled and manipulated variable references,
 * and the proportional, integral and derivative constants with their units. The lookup is one
 * stateless static method in a partial class, so it shares no fields and needs no call order. Any
 * unrecognised name falls back to the object identifier property instead of failing.
 */
using System;
using System.IO.BACnet;

namespace DorvaRex
{
    public partial class BacnetConverterHelper
    {
        /// <summary>
        /// Accepts object rather than string, so any value can be passed. Only a string whose text
        /// equals a case label yields that label's identifier; every other input, including null
        /// and non-string values, reaches the default.
        /// </summary>
        private static BacnetPropertyIds ResolvePropertyId(object s)
        {
            // Constant string patterns use exact, case-sensitive equality, so "present_value" or
            // "Present_Value " with a trailing space does not match the Present_Value case.
            switch (s)
            {
                case "Present_Value": return BacnetPropertyIds.PROP_PRESENT_VALUE;
                case "Description": return BacnetPropertyIds.PROP_DESCRIPTION;
                case "Event_State": return BacnetPropertyIds.PROP_EVENT_STATE;
                case "Reliability": return BacnetPropertyIds.PROP_RELIABILITY;
                case "Out_Of_Service": return BacnetPropertyIds.PROP_OUT_OF_SERVICE;
                case "Object_Identifier": return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
                case "Status_Flags": return BacnetPropertyIds.PROP_STATUS_FLAGS;
                case "Cov_Increment": return BacnetPropertyIds.PROP_COV_INCREMENT;
                case "Maximum_Output": return BacnetPropertyIds.PROP_MAXIMUM_OUTPUT;
                case "Minimum_Output": return BacnetPropertyIds.PROP_MINIMUM_OUTPUT;
                case "Notification_Class": return BacnetPropertyIds.PROP_NOTIFICATION_CLASS;
                case "Deadband": return BacnetPropertyIds.PROP_DEADBAND;
                case "Error_Limit": return BacnetPropertyIds.PROP_ERROR_LIMIT;
                case "Manipulated_Variable_Reference": return BacnetPropertyIds.PROP_MANIPULATED_VARIABLE_REFERENCE;
                case "Controlled_Variable_Reference": return BacnetPropertyIds.PROP_CONTROLLED_VARIABLE_REFERENCE;
                case "Controlled_Variable_Value": return BacnetPropertyIds.PROP_CONTROLLED_VARIABLE_VALUE;
                case "Controlled_Variable_Units": return BacnetPropertyIds.PROP_CONTROLLED_VARIABLE_UNITS;
                case "Setpoint": return BacnetPropertyIds.PROP_SETPOINT;
                case "Setpoint_Reference": return BacnetPropertyIds.PROP_SETPOINT_REFERENCE;
                case "Event_Message_Texts": return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS;
                case "Event_Message_Texts_Config": return BacnetPropertyIds.PROP_EVENT_MESSAGE_TEXTS_CONFIG;
                case "Action": return BacnetPropertyIds.PROP_ACTION;
                case "Acked_Transitions": return BacnetPropertyIds.PROP_ACKED_TRANSITIONS;
                case "Event_Detection_Enable": return BacnetPropertyIds.PROP_EVENT_DETECTION_ENABLE;
                case "Notify_Type": return BacnetPropertyIds.PROP_NOTIFY_TYPE;
                case "Priority_For_Writing": return BacnetPropertyIds.PROP_PRIORITY_FOR_WRITING;
                case "Profile_Name": return BacnetPropertyIds.PROP_PROFILE_NAME;
                case "Proportional_Constant": return BacnetPropertyIds.PROP_PROPORTIONAL_CONSTANT;
                case "Proportional_Constant_Units": return BacnetPropertyIds.PROP_PROPORTIONAL_CONSTANT_UNITS;
                case "Integral_Constant": return BacnetPropertyIds.PROP_INTEGRAL_CONSTANT;
                case "Integral_Constant_Units": return BacnetPropertyIds.PROP_INTEGRAL_CONSTANT_UNITS;
                // Both derivative keys are spelled "Derivate" while the identifiers they return
                // say DERIVATIVE, so "Derivative_Constant" does not match and falls through to the
                // default.
                case "Derivate_Constant": return BacnetPropertyIds.PROP_DERIVATIVE_CONSTANT;
                case "Derivate_Constant_Units": return BacnetPropertyIds.PROP_DERIVATIVE_CONSTANT_UNITS;
                case "Output_Units": return BacnetPropertyIds.PROP_OUTPUT_UNITS;
                case "Bias": return BacnetPropertyIds.PROP_BIAS;
                case "Time_Delay": return BacnetPropertyIds.PROP_TIME_DELAY;
                case "Time_Delay_Normal": return BacnetPropertyIds.PROP_TIME_DELAY_NORMAL;
                case "Object_Name": return BacnetPropertyIds.PROP_OBJECT_NAME;
                case "Event_Time_Stamps": return BacnetPropertyIds.PROP_EVENT_TIME_STAMPS;
                case "Update_Interval": return BacnetPropertyIds.PROP_UPDATE_INTERVAL;
                case "Event_Enable": return BacnetPropertyIds.PROP_EVENT_ENABLE;
                case "Object_Type": return BacnetPropertyIds.PROP_OBJECT_TYPE;

                // The fallback equals the result for "Object_Identifier", so the return value
                // cannot tell an unknown name from that one; passing 42 or "Setpoint " both return
                // PROP_OBJECT_IDENTIFIER.
                default: return BacnetPropertyIds.PROP_OBJECT_IDENTIFIER;
            }
        }
    }
}
