/*
 * Timer tick handlers and entry methods that drive this alarm object's updates: the alarm tick
 * refreshes the display while keeping scroll position, while the other tick logs and runs the
 * event loop.
 */
using System;
using System.Threading.Tasks;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
{
    private void OnAlarmTimerTick(object s, EventArgs a)
    {
        // The timer is stopped before refreshing, so each start yields a single refresh.
        alarmTimer.Stop();
        RefreshKeepingScroll();
    }

    private void OnDebounceTimerTick(object s, EventArgs a)
    {
        cleanupTimer.Stop();
        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, RuntimeSource.Graphics, "_debounceTimerEvents");
        RunEventLoop();
    }

    private void RefreshAlarmState()
    {
        RunAlarmLoop();
    }

    private async Task StartAlarmsAsync()
    {
        RunEventLoop();
    }
}
