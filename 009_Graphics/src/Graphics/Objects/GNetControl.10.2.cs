/*
 * Binds a hosted .NET control to the engine. Subscribe picks the target object (the WPF instance,
 * or the Forms control inside a wrapper), applies constant properties directly and subscribes the
 * rest, and forces data grids read-only when no property covers that. It then subscribes the
 * configured methods. With activate true it attaches event inspectors and starts a background wait
 * for configuration; with false it detaches the events recorded in the event map that activation
 * fills, then clears that map.
 */
using System;
using Kernel.Log;
using Graphics.Dialogs;
using System.Linq;
using System.Windows.Controls;
using System.Reflection;
using System.Collections.Generic;
using Graphics.Dialogs.Controls;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using Kernel.Connectors.NetConnector;
using System.ComponentModel;
using Kernel.Debug;
using Kernel.Engine;
using Kernel.Utils;
using Kernel.Debug.TaggerLogger;
using Kernel.Commands;
using Graphics.Objects.Properties;
using Kernel.Constants;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using System.Web;
using ConfigGroupCollection = Graphics.Objects.Properties.ConfigGroupCollection;
using Microsoft.Web.WebView2.Wpf;

namespace Graphics.Objects {
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler {

        #region IEvent Members

        /// <summary>
        /// Subscribe events for controls.
        /// </summary>
        /// <param name="eng">The current engine</param> 
        public override void Subscribe(IEngine eng, bool activate) {
            object obj;

            // Check for component
            if (Component == null) {
                // Without a component there is nothing to bind, so even the base subscription is
                // skipped.
                return;
            }

            base.Subscribe(eng, activate);

            // WPF configurations always target controlInstance; otherwise a NetControlWrapper
            // component yields its inner Forms control.
            if (Config.IsWPF) {
                obj = controlInstance;
            }
            else if (_component is NetControlWrapper) {
                obj = ((NetControlWrapper)_component).FormsControl;
            }
            else {
                obj = controlInstance;
            }

            // The map is created lazily so the deactivate branch can iterate it even if activation
            // never ran.
            if (EventConfigurations == null) {
                EventConfigurations = new Dictionary<string, EventsConfiguration>();
            }

            // Loop ControlProperties
            for (int i = 0; i < Config.ControlProperties.Count; i++) {
                PropertiesConfiguration property = Config.ControlProperties[i];
                // Constant properties are written once onto the object; the others receive their
                // index i so later updates can be routed back to this control.
                if (property.IsConstant) {
                    ApplyPropertyValue(property, obj);
                }
                else {
                    property.Subscribe(eng, activate, i, this);
                }
            }

            // Force the read-only state of data grids when no property sets it
            if (base.IsSubscribed && obj is DataGrid) {
                PropertiesConfiguration property = Config.ControlProperties.Find(DelegateCache.Default.IsReadOnlyProperty);
                if (property == null) {
                    PropertyInfo pparent = obj.GetType().GetProperty("IsReadOnly");
                    if (pparent != null) {
                        property = new PropertiesConfiguration(obj.GetType(), pparent, false, "");
                        property.PropertyTag = "True";
                        ApplyPropertyValue(property, obj);
                    }
                }
            }

            for (int i = 0; i < Config.ControlMethods.Count; i++) {
                Config.ControlMethods[i].Subscribe(eng, activate, i, this);
            }

            //Events Subscribe
            if (activate) {
                EventDispatcher = new UniversalEventHandler(GNetControl_GenericEvent);
                if (Config.ControlProperties.Count > 0) {
                    // Any previous worker is disposed before a new one runs WaitForConfiguration
                    // asynchronously, and this happens only when there are properties to wait for.
                    if (LoadWorker != null) {
                        LoadWorker.Dispose();
                    }
                    LoadWorker = new BackgroundWorker();
                    LoadWorker.DoWork += WaitForConfiguration;
                    LoadWorker.RunWorkerAsync();
                }

                // Each configured event gets an inspector routing it to GNetControl_GenericEvent,
                // and ActiveInspector ends up holding the last one. Dictionary Add throws if an
                // event name is already present.
                for (int i = 0; i < Config.ControlEvents.Count(); i++) {
                    ActiveInspector = new EventInspector(controlInstance, EventDispatcher, Config.ControlEvents[i].EventInfo.Name);
                    EventConfigurations.Add(Config.ControlEvents[i].EventName, Config.ControlEvents[i]);
                }
            }
            else // Dettach all the events
            {
                EventDispatcher -= new UniversalEventHandler(GNetControl_GenericEvent);

                if (BaseInspector != null) {
                    BaseInspector.Dettach("");
                }

                // Each recorded event name is resolved on ControlType and detached through
                // ActiveInspector.
                foreach (var item in EventConfigurations) {
                    BoundEvent = ControlType.GetEvent(item.Key);
                    ActiveInspector.Dettach(BoundEvent.Name);
                }
                // Clearing the map lets a later activation re-add the same event names without
                // duplicate-key errors.
                EventConfigurations.Clear();
            }
        }

        #endregion

    }

}
