using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// What the alarms engine (025) hears from the tags: a kind of alarm of a tag switched on or off at run
    /// time (SwitchAlarm), so that it subscribes the new alarm and updates its alarm configuration.
    /// </summary>
    public partial class TagManager
    {
        public delegate void UpdateTagsAlarmHandler(ITag tag, AlarmFields alarmField, bool enable);

        public delegate void UpdateTagsAlarmEnabledHandler(string alarmName, int alarmField, bool isActivated);

        private static UpdateTagsAlarmHandler updateTagsAlarm;

        private static UpdateTagsAlarmEnabledHandler updateTagsAlarmEnabled;

        public static void RegisterUpdateTagsAlarmEvent(UpdateTagsAlarmHandler handler)
        {
            updateTagsAlarm -= handler;
            updateTagsAlarm += handler;
        }

        public static void UnregisterUpdateTagsAlarmEvent(UpdateTagsAlarmHandler handler)
        {
            updateTagsAlarm -= handler;
        }

        public static void RegisterUpdateTagsAlarmEnabled(UpdateTagsAlarmEnabledHandler handler)
        {
            updateTagsAlarmEnabled -= handler;
            updateTagsAlarmEnabled += handler;
        }

        public static void UnregisterUpdateTagsAlarmEnabled(UpdateTagsAlarmEnabledHandler handler)
        {
            updateTagsAlarmEnabled -= handler;
        }

        private static void OnAlarmSwitched(ITag tag, string tagName, AlarmFields field, bool on)
        {
            updateTagsAlarmEnabled?.Invoke(tagName, (int)field, on);
            updateTagsAlarm?.Invoke(tag, field, on);
        }
    }
}
