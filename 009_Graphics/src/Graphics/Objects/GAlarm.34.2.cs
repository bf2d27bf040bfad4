using Microsoft.Win32;
using ScottPlot;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.EditAttributesHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Misc;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Attributes;
using Kernel.Authentication;
using Kernel.Graph;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;
using WPFHelpers.Controls.Graph;
using WPFToolkit.Extended.Controls;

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
            OnUpdateMessagesInList();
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
            RunAlarmThread();
        }

        /// <summary>
        /// Async Wrapper für RunEventThread
        /// </summary>
        private async Task ProcessAlarmsAsync()
        {
            RunEventThread();
        }
        #endregion
    }
}
