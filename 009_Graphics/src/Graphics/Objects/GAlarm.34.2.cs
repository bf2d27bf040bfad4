using Microsoft.Win32;
using ScottPlot;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        private void OnPollTimerTick(object s, EventArgs a)
        {
            // Stop before updating so the timer fires only once per start; the list is refreshed
            // again only after the timer is restarted.
            pollTimer.Stop();
            // Pending messages are refreshed on the timer's dispatcher thread, so list changes
            // stay on the UI thread.
            RefreshKeepingScroll();
        }

#if false // repeat of GAlarm.35.cs
        private void OnDebounceTimerTick(object s, EventArgs a)
        {
            blinkTimer.Stop();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Alarm, "_debounceTimerEvents");

            // Pending events are processed only after the log entry is written.
            ProcessDebouncedEvents();
        }
#endif

        #region private methods

        /// <summary>
        /// The reload is delegated to the alarm thread and not run inline.
        /// </summary>
        private void ReloadAlarms()
        {
            RunAlarmLoop();
        }

        /// <summary>
        /// Async Wrapper für RunEventThread
        /// </summary>
        private async Task ProcessAlarmsAsync()
        {
            RunEventLoop();
        }
        #endregion
    }
}
