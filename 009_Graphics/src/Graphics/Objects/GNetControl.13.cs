/*
 * Releases a network control's resources and, when the type is first used, names FrameworkElement
 * as its supported super type. Dispose runs once per instance. On an explicit call it stops and
 * disposes the owned workers and timers, detaches from and disposes the content, empties the event
 * configuration map, and clears the cached type and reflection references before handing over to
 * the base class.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        static GNetControl()
        {
            // The static constructor runs once per process, so this array is set before any
            // instance or static member is used.
            NetControlSupportedSuperTypes = new[] { typeof(FrameworkElement) };
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set only on the last line, so later calls stop here and release nothing
            // twice.
            if (this.disposed)
                return;

            // With disposing false, the owned objects are left alone and only the base class runs.
            if (disposing)
            {
                if (this.backgroundWorker != null)
                {
                    this.backgroundWorker.Dispose();
                    this.backgroundWorker = null;
                }
                if (this.content != null)
                {
                    this.content.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    this.content.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    this.content.Dispose();
                    this.content = null;
                }
                if (this.eventConfigurations != null)
                {
                    while (this.eventConfigurations.Count > 0)
                    {
                        // Each pass takes the first entry, removes it from the map and then
                        // disposes its value, so the loop ends once the map is empty.
                        KeyValuePair<string, Dialogs.Controls.EventsConfiguration> keyValuePair = this.eventConfigurations.ElementAt<KeyValuePair<string, Dialogs.Controls.EventsConfiguration>>(0);
                        Dialogs.Controls.EventsConfiguration eventsConfiguration = keyValuePair.Value;
                        this.eventConfigurations.Remove(keyValuePair.Key);
                        eventsConfiguration.Dispose();
                    }
                    this.eventConfigurations.Clear();
                    this.eventConfigurations = null;
                }
                if (this.pollTimer != null)
                {
                    this.pollTimer.Stop();
                    this.pollTimer.Dispose();
                    this.pollTimer = null;
                }
                this.controlAssemblyName = null;
                this.controlTypeName = null;
                this.m_assembly = null;
                this.m_tControl = null;
                this.controlEventInfo = null;
                this.controlInstance = null;
                this.controlName = null;
                this.classSourceCode = null;
                this.controlBaseType = null;
                this.eventInspector = null;
                this.changedInspector = null;
                this.universalEventHandler = null;
            }
            // The base runs in both modes, and only then is the instance marked as disposed.
            base.Dispose(disposing);
            this.disposed = true;
        }
    }
}
