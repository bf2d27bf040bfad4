using System;
using Kernel.Alarm;

namespace Graphics.Objects.ViewModel
{
    public partial class VMAlarm
    {
        /// <summary>
        /// Kernel's IAlarm gives its values read-only; both kinds of alarm a row wraps set them:
        /// a live alarm of a tag (AbstractAlarm) and a stored one (AlarmHistItem).
        /// </summary>
        private void SetAlarm(Action<AbstractAlarm> live, Action<AlarmHistItem> stored)
        {
            if (m_alarm is AbstractAlarm alarm)
            {
                live(alarm);
            }
            else if (m_alarm is AlarmHistItem item)
            {
                stored(item);
            }
        }
    }
}
