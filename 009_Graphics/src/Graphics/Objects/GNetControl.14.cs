/*
 * Sets a static list of supported base types and releases the control's resources once. Dispose
 * returns early if already disposed. With disposing true, it disposes the background worker,
 * detaches the change handlers from the content and then disposes it, and drains the event
 * configurations, disposing each one. It then stops and disposes the poll timer and clears the
 * reflection and control references before calling the base Dispose.
 */
using System;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GNetControl
    {
        #region Constructor

        /// <summary>
        /// The static constructor runs once, before the type is first used, and makes the supported
        /// list a single entry: FrameworkElement.
        /// </summary>
        static GNetControl()
        {
            NetControlSupportedSuperTypes = new Type[] {
                typeof(FrameworkElement)
            };
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            // Managed members are released only when disposing is true; with false, control goes
            // straight to the base Dispose.
            if (disposing)
            {
                if (backgroundWorker != null)
                {
                    backgroundWorker.Dispose();
                    backgroundWorker = null;
                }

                if (content != null)
                {
                    // Handlers are detached before Dispose so content holds no callbacks into
                    // this control.
                    content.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    content.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    content.Dispose();
                    content = null;
                }

                if (eventConfigurations != null)
                {
                    // Each entry leaves eventConfigurations before its value is disposed, so the map never
                    // holds a disposed value.
                    while (eventConfigurations.Count > 0)
                    {
                        // The loop always takes the first element and removes its key, so the
                        // count drops by one each pass and the loop ends.
                        var kv = eventConfigurations.ElementAt(0);
                        var config = kv.Value;
                        eventConfigurations.Remove(kv.Key);
                        config.Dispose();
                    }

                    eventConfigurations.Clear();
                    eventConfigurations = null;
                }

                if (pollTimer != null)
                {
                    // The timer is stopped before it is disposed, so no further ticks start.
                    pollTimer.Stop();
                    pollTimer.Dispose();
                    pollTimer = null;
                }

                controlAssemblyName = null;
                controlTypeName = null;
                m_assembly = null;
                m_tControl = null;
                controlEventInfo = null;
                controlInstance = null;
                controlName = null;
                classSourceCode = null;
                controlBaseType = null;
                eventInspector = null;
                changedInspector = null;
                universalEventHandler = null;
            }
            base.Dispose(disposing);
            // The flag is set only after the base Dispose returns, so if that call throws, the
            // flag stays false.
            disposed = true;
        }
        #endregion
    }
}
