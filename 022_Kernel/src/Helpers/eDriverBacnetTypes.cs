namespace Kernel.Helpers
{
    /// <summary>
    /// BACnet object types of a driver address. DriverBacnetURI stores the name and reads back its
    /// position, BacnetHelper.getObjectProperties takes the position; the order is the one the driver
    /// editor's conversion of old position-coded addresses gives (002 DriverDocument.BuildObjectReferenceKey:
    /// 0 Accumulator ... 24 Trend_Log), the names the BACnet driver reads (048 BacnetConverterHelper).
    /// </summary>
    public enum eDriverBacnetTypes
    {
        Accumulator,
        Analog_Input,
        Analog_Output,
        Analog_Value,
        Averaging,
        Binary_Input,
        Binary_Output,
        Binary_Value,
        Calendar,
        Command,
        Device,
        Event_Enrollment,
        File,
        Group,
        Life_Safety_Point,
        Life_Safety_Zone,
        Loop,
        Multi_State_Input,
        Multi_State_Output,
        Multi_State_Value,
        Notification_Class,
        Program,
        Pulse_Converter,
        Schedule,
        Trend_Log
    }
}
