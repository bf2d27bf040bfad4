namespace Kernel.Alarm
{
    /// <summary>
    /// Called when a setting of an alarm changes: the alarm, the setting's name and its new value.
    /// </summary>
    public delegate bool PropertyChangedAlarmHandler(AbstractAlarm sender, string propertyName, object newValue);
}
