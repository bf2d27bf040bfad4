/*
 * Handles the net-control graphic object's runtime work: it sets width or height on the wrapped
 * component, runs a polling loop on a worker thread that hands each poll to
 * DispatcherObject.Invoke until the poller reports a change or the control is disposed, and routes
 * named events to their configured script units, subscribing a unit the first time it is needed.
 * It also hands out a cached preview element and copies the property, method and event
 * configuration when the object is cloned.
 */
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Kernel;
using Kernel.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls , ICloneable , Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Only "Width" and "Height" are handled, and only while Component is a NetControlWrapper;
        /// any other type string or component is ignored.
        /// </summary>
        void ApplyDimension(string type, double val)
        {
            if (type == "Width")
            {
                if (Component is NetControlWrapper)
                    (Component as NetControlWrapper).Width = val;

            }
            else
            if (type == "Height")
            {
                if (Component is NetControlWrapper)
                    (Component as NetControlWrapper).Height = val;
            }
        }

        void RunBackgroundLoop(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The poller is created and owned before the early returns, but with no Config or an
            // empty property list the loop never starts.
            var local = new ControlPropertyPoller();
            local.Owner = this;
            if (Config == null)
                return;
            if (Config.ControlProperties.Count == 0)
                return;
            local.Changed = false;
            // Each pass sleeps 100 ms and then runs InitializePolling through
            // DispatcherObject.Invoke; the loop stops once Changed is true at the next check, or
            // when disposed is set.
            while (!local.Changed)
            {
                if (disposed)
                    break;
                Thread.Sleep(100);
                DispatcherObject.Invoke(new Action(local.InitializePolling));
            }
        }



        public void GNetControl_GenericEvent(string eventName, object[] args)
        {
            EventsConfiguration ev;
            // Event names with no configuration are ignored.
            if (eventConfigurations.TryGetValue(eventName, out ev))
            {
                try
                {
                    if (ev != null)
                    {
                        if (ev.EventsScript != null)
                            if (ev.EventsScript.LogicalUnit != null)
                                if (ev.EventsScript.LogicalUnit.IsSubscribed)
                                {
                                    ev.EventsScript.LogicalUnit.Execute(new object[] { ev.EventsScript.LogicalUnit });

                                }
                                else
                                {
                                    // An unsubscribed unit is first subscribed with the engine,
                                    // this control and its logic ID, so both branches end by
                                    // running the unit with itself as the only argument.
                                    ev.EventsScript.LogicalUnit.Subscribe(_engine, this, GetLogicID(ev.EventsScript.LogicalUnit), true);
                                    ev.EventsScript.LogicalUnit.Execute(new object[] { ev.EventsScript.LogicalUnit });
                                }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in subscribing or running the script are logged as errors instead
                    // of reaching the event's caller.
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Foundation, ex);
                }
            }
            else
                return;
        }
        public override string getIndex() => "NETControl";

        public override System.Windows.Size getDefaultSize()
        {
            return new Size(100, 100);
        }

        public FrameworkElement GetPreviewObject()
        {
            {
                // The first call stores Component in controlInstance, and later calls return that
                // stored value even if Component changes; the result is null when it is not a
                // FrameworkElement.
                if (controlInstance == null)
                    controlInstance = Component;
                
            }
            return controlInstance as FrameworkElement;
        }
        public override object Clone()
        {
            var n = (GNetControl)base.Clone();
            n.ControlAssemblyName = ControlAssemblyName.Clone() as string;
            n.ControlTypeName = ControlTypeName.Clone() as string;
            n.IsBrowseable = IsBrowseable ? true : false;
            if (PathBrowse != null)
                n.PathBrowse = PathBrowse.Clone() as string;
            // Each configuration entry is cloned and added to the copy's lists, after anything
            // base.Clone already left there.
            foreach (var s in Config.ControlProperties)
                n.Config.ControlProperties.Add(s.Clone() as PropertiesConfiguration);
            foreach (var s in Config.ControlMethods)
                n.Config.ControlMethods.Add(s.Clone() as MethodsConfiguration);
            foreach (var s in Config.ControlEvents)
                n.Config.ControlEvents.Add(s.Clone() as EventsConfiguration);
            return n;
        }
    }
}
