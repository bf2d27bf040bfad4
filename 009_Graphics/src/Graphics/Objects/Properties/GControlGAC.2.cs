/*
 * Stores which methods, properties and events of a .NET control type are selected, as three lists
 * of configuration items. Config lets the user edit these lists in a browser dialog and swaps them
 * in between SetChanging and SetChanged notifications. Clone, HasError, Validate, CompareTo and
 * Dispose each walk the three lists in the same order: methods, properties, events. Only the three
 * lists are data members, so the control type, assembly path and flags are not serialized. After
 * Dispose the lists are null, and HasError, Validate and Clone need them non-null.
 */
using Editors;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Helpers;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GControlGAC", Namespace = "Graphics.Objects.Properties")]
    public class GControlGAC : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        [DataMember(Name = "ControlMethods")]
        private List<MethodsConfiguration> controlMethods;
        [DataMember(Name = "ControlProperties")]
        private List<PropertiesConfiguration> controlProperties;
        [DataMember(Name = "ControlEvents")]
        private List<EventsConfiguration> controlEvents;

        private string assemblyPath;
        private bool isBrowseable;
        private Type controlType;
        private bool isCommonPropertyEqual;
        private bool isDisposed;

        public List<MethodsConfiguration> ControlMethods { get => controlMethods; set => controlMethods = value; }
        public List<PropertiesConfiguration> ControlProperties { get => controlProperties; set => controlProperties = value; }
        public List<EventsConfiguration> ControlEvents { get => controlEvents; set => controlEvents = value; }
        /// <summary>
        /// Assigning a type also recreates any list that is null, such as after Dispose, so the
        /// list-walking members can enumerate again. A null assignment is ignored, so the current
        /// type and lists stay as they are.
        /// </summary>
        public Type ControlType
        {
            get => controlType; set
            {
                if (value == null) return;
                controlType = value;
                if (ControlMethods == null)
                    ControlMethods = new List<MethodsConfiguration>();
                if (ControlProperties == null)
                    ControlProperties = new List<PropertiesConfiguration>();
                if (ControlEvents == null)
                    ControlEvents = new List<EventsConfiguration>();
            }
        }

        /// <summary>
        /// Requires ControlType to be set; with a null type this property throws instead of
        /// returning false.
        /// </summary>
        public bool IsWPF => ControlType.IsSubclassOf(typeof(FrameworkElement));
        public string AssemblyPath { get => assemblyPath; set => assemblyPath = value; }
        public bool IsBrowseable { get => isBrowseable; set => isBrowseable = value; }

        public GControlGAC()
        {
            controlMethods = new List<MethodsConfiguration>();
            controlProperties = new List<PropertiesConfiguration>();
            controlEvents = new List<EventsConfiguration>();
            isCommonPropertyEqual = true;
        }

        public override void Config(object sender, RoutedEventArgs e)
        {
            // The dialog is built from the current type and this instance.
            NetControlBrowser ncb = new NetControlBrowser(ControlType, this);
            ncb.Owner = Application.Current.MainWindow;
            ncb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? res = ncb.ShowDialog();
            // The lists are replaced only when the user confirms with OK and the dialog reports a
            // change, so a confirmed dialog with no edits raises no notifications. The three lists
            // are replaced as whole lists, not merged item by item.
            if ((res.HasValue && res.Value) && ncb.HasChanged)
            {
                SetChanging("NetControl");
                ControlMethods = ncb.GetSelectedMethods();
                ControlProperties = ncb.GetSelectedProperties();
                ControlEvents = ncb.GetSelectedEvents();
                SetChanged("NetControl");
            }
        }

        public object Clone()
        {
            // The constructor leaves IsBrowseable false and IsCommonPropertyEqual true; neither
            // value is copied from this instance.
            GControlGAC res = new GControlGAC();
            res.ControlType = ControlType;
            res.AssemblyPath = AssemblyPath;
            // Each item is cloned, so editing the copy's configurations leaves this instance
            // untouched.
            res.ControlMethods = new List<MethodsConfiguration>();
            foreach (var item in ControlMethods)
                res.ControlMethods.Add(item.Clone() as MethodsConfiguration);

            res.ControlProperties = new List<PropertiesConfiguration>();
            foreach (var item in ControlProperties)
                res.ControlProperties.Add(item.Clone() as PropertiesConfiguration);

            res.ControlEvents = new List<EventsConfiguration>();
            foreach (var item in ControlEvents)
                res.ControlEvents.Add(item.Clone() as EventsConfiguration);

            return res;
        }

        /// <summary>
        /// Returns true at the first item with an error. Methods are checked first, then
        /// properties, then events.
        /// </summary>
        public bool HasError
        {
            get
            {
                foreach (var item in ControlMethods)
                    if (item.HasError) return true;

                foreach (var item in controlProperties)
                    if (item.HasError) return true;

                foreach (var item in ControlEvents)
                    if (item.HasError) return true;

                return false;
            }
        }

        /// <summary>
        /// Returns only 0 or 1, so this tells equal from different but gives no ordering. Lists are
        /// compared position by position. For example, two method lists of two items each that
        /// differ only in their second item give 1. If one side's list is null and the other's is
        /// not, that list is skipped and treated as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            GControlGAC gc = (obj as GControlGAC);
            if (gc == null)
                return 1;

            if (ControlMethods != null && gc.ControlMethods != null && ControlMethods.Count == gc.ControlMethods.Count)
            {
                for (int i = 0; i < ControlMethods.Count; i++)
                    if (ControlMethods[i].CompareTo(gc.ControlMethods[i]) != 0) return 1;
            }
            else if (ControlMethods != null && gc.ControlMethods != null) return 1;

            if (ControlProperties != null && gc.ControlProperties != null && ControlProperties.Count == gc.ControlProperties.Count)
            {
                for (int i = 0; i < ControlProperties.Count; i++)
                    if (ControlProperties[i].CompareTo(gc.ControlProperties[i]) != 0) return 1;
            }
            else if (ControlProperties != null && gc.ControlProperties != null) return 1;

            if (ControlEvents != null && gc.ControlEvents != null && ControlEvents.Count == gc.ControlEvents.Count)
            {
                for (int i = 0; i < ControlEvents.Count; i++)
                    if (ControlEvents[i].CompareTo(gc.ControlEvents[i]) != 0) return 1;
            }
            else if (ControlEvents != null && gc.ControlEvents != null) return 1;

            return 0;
        }

        /// <summary>
        /// The text and filePath arguments are not passed on; validation uses only the lists.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return Validate(ref errors, propertyName, objectName, fileName);
        }

        public virtual bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // With &= every item is validated even after a failure, so errors from all items are
            // collected. The result is true only if each item passes.
            bool bResult = true;

            foreach (var item in ControlMethods)
                bResult &= item.Validate("", ref errors, propertyName, objectName, fileName, filePath);

            foreach (var item in ControlProperties)
                bResult &= item.Validate("", ref errors, propertyName, objectName, fileName);

            foreach (var item in ControlEvents)
                bResult &= item.Validate("", ref errors, propertyName, objectName, fileName);

            return bResult;
        }

        /// <summary>
        /// Nothing is applied here; the value is never stored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            // NB: this property cannot change 
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get => isCommonPropertyEqual;
            set
            {
                // A change notification is raised only when the value actually differs, so setting
                // the same value again is silent.
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Calling Dispose again returns here, so items are not disposed twice.
            if (isDisposed)
                return;

            if (disposing)
            {
                if (ControlMethods != null)
                {
                    for (int i = 0; i < ControlMethods.Count; i++)
                    {
                        // Each item is disposed and its slot nulled before the list is cleared and
                        // dropped. Once the list is dropped, the ControlType setter can recreate
                        // it.
                        ControlMethods[i].Dispose();
                        ControlMethods[i] = null;
                    }

                    ControlMethods.Clear();
                    ControlMethods = null;
                }

                if (controlProperties != null)
                {
                    for (int i = 0; i < controlProperties.Count; i++)
                    {
                        controlProperties[i].Dispose();
                        controlProperties[i] = null;
                    }

                    controlProperties.Clear();
                    controlProperties = null;
                }

                if (ControlEvents != null)
                {
                    for (int i = 0; i < ControlEvents.Count; i++)
                    {
                        ControlEvents[i].Dispose();
                        ControlEvents[i] = null;
                    }

                    ControlEvents.Clear();
                    ControlEvents = null;
                }
            }

            // The base is disposed before the flag is set, so the flag is set only once base
            // cleanup has returned.
            base.Dispose(disposing);
            isDisposed = true;
        }
    }
}
