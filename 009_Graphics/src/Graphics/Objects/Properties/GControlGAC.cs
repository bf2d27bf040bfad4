/*
 * Holds the setup of a .NET control picked for a graphic object: three lists of selected method,
 * property and event configurations, plus the control's Type and assembly path. Config fills the
 * lists from a NetControlBrowser dialog and swaps all three at once, with change notifications
 * around the swap. The other members walk the three lists in the same order (methods, then
 * properties, then events): Clone copies the entries, HasError and Validate combine per-entry
 * results, CompareTo matches entries by position, and Dispose releases them. Only the three lists
 * are data members, so ControlType, AssemblyPath and IsBrowseable are not serialized.
 */
using Editors;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GControlGAC", Namespace = "Graphics.Objects.Properties")]
    public class GControlGAC : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Properties

        /// <summary>
        /// The data-member fields; the public properties below read and write them directly, with
        /// no notification and no null check.
        /// </summary>
        [DataMember(Name = "ControlMethods")] private List<MethodsConfiguration> controlMethods;

        [DataMember(Name = "ControlProperties")] private List<PropertiesConfiguration> controlProperties;

        [DataMember(Name = "ControlEvents")] private List<EventsConfiguration> controlEvents;

        public List<MethodsConfiguration> ControlMethods
        {
            get { return controlMethods; }
            set { controlMethods = value; }
        }

        public List<PropertiesConfiguration> ControlProperties
        {
            get { return controlProperties; }
            set { controlProperties = value; }
        }

        public List<EventsConfiguration> ControlEvents
        {
            get { return controlEvents; }
            set { controlEvents = value; }
        }

        /// <summary>
        /// Not a data member, so it is not serialized and starts as null until ControlType is set.
        /// </summary>
        private Type type;

        /// <summary>
        /// Code that reads ControlType should handle null, since the setter ignores null and the
        /// field starts empty.
        /// </summary>
        public Type ControlType
        {
            get { return type; }
            set
            {
                // Assigning null is ignored, so the stored type can never be cleared through this
                // property.
                if(value == null) return;
                // Any list that is null, for example after Dispose, is replaced with an empty one
                // before the type is stored, so a newly typed object can be iterated.
                if(ControlMethods == null)
                    ControlMethods = new List<MethodsConfiguration>();

                if(ControlProperties == null)
                    ControlProperties = new List<PropertiesConfiguration>();

                if(ControlEvents == null)
                    ControlEvents = new List<EventsConfiguration>();
                type = value;
            }
        }

        public bool IsWPF
        {
            // ControlType must be set before this is read, because the call is made on it
            // directly.
            get { return ControlType.IsSubclassOf(typeof(FrameworkElement)); }
        }

        private string assemblyPath;

        public string AssemblyPath
        {
            get { return assemblyPath; }
            set { assemblyPath = value; }
        }

        private bool isBrowseable;

        public bool IsBrowseable
        {
            get { return isBrowseable; }
            set
            {
                // Assignment only; unlike IsCommonPropertyEqual, no change notification is raised.
                if(isBrowseable == value)
                    return;
                isBrowseable = value;
            }
        }

        private bool isDisposed;

        #endregion

        #region Constructors

        public GControlGAC()
        {
            ControlMethods = new List<MethodsConfiguration>();
            ControlProperties = new List<PropertiesConfiguration>();
            ControlEvents = new List<EventsConfiguration>();
            // Set through the field, not the property, so constructing an object raises no
            // IsCommonPropertyEqual notification.
            isCommonPropertyEqual = true;
        }

        #endregion

        #region Methods

        public override void Config(object sender, RoutedEventArgs e)
        {
            // The browser gets the current type and this object, so it can open with the current
            // selection.
            NetControlBrowser netControlBrowser = new NetControlBrowser(type, this);
            netControlBrowser.Owner = Application.Current.MainWindow;
            netControlBrowser.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? dialogResult = netControlBrowser.ShowDialog();
            // Lists are replaced only when the dialog is accepted and the browser reports a
            // change; cancelling or confirming with no change leaves them as they are.
            if(dialogResult.Value && netControlBrowser.HasChanged)
            {
                // SetChanging and SetChanged share the key "NetControl" and wrap all three
                // assignments, so listeners see one change, not three.
                SetChanging("NetControl");
                ControlMethods = netControlBrowser.GetSelectedMethods();
                ControlProperties = netControlBrowser.GetSelectedProperties();
                ControlEvents = netControlBrowser.GetSelectedEvents();
                SetChanged("NetControl");
            }
        }

        /// <summary>
        /// Each entry is cloned, so editing the copy leaves this object's lists untouched.
        /// ControlType and AssemblyPath are copied; IsBrowseable is not and keeps its default.
        /// </summary>
        public object Clone()
        {
            // The new object's constructor sets IsCommonPropertyEqual to true, so the clone does
            // not inherit this object's value.
            GControlGAC gControlGAC = new GControlGAC();
            gControlGAC.ControlType = ControlType;
            gControlGAC.AssemblyPath = AssemblyPath;
            // The source lists must be non-null here, for example not after Dispose, because they
            // are iterated without checks.
            gControlGAC.ControlMethods = new List<MethodsConfiguration>();
            foreach(MethodsConfiguration methodsConfiguration in ControlMethods)
                gControlGAC.ControlMethods.Add(methodsConfiguration.Clone() as MethodsConfiguration);

            gControlGAC.ControlProperties = new List<PropertiesConfiguration>();
            foreach(PropertiesConfiguration propertiesConfiguration in ControlProperties)
                gControlGAC.ControlProperties.Add(propertiesConfiguration.Clone() as PropertiesConfiguration);

            gControlGAC.ControlEvents = new List<EventsConfiguration>();
            foreach(EventsConfiguration eventsConfiguration in ControlEvents)
                gControlGAC.ControlEvents.Add(eventsConfiguration.Clone() as EventsConfiguration);
            return gControlGAC;
        }

        public bool HasError
        {
            get
            {
                // Returns true at the first entry with an error, so later lists are not checked;
                // an object with all lists empty has no error.
                foreach(MethodsConfiguration methodsConfiguration in ControlMethods)
                    if(methodsConfiguration.HasError)
                        return true;
                foreach(PropertiesConfiguration propertiesConfiguration in ControlProperties)
                    if(propertiesConfiguration.HasError)
                        return true;
                foreach(EventsConfiguration methodEventAssociation in ControlEvents)
                    if(methodEventAssociation.HasError)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// The result is only 0 or 1, so it tells equal from different but gives no ordering.
        /// Entries are matched by position, so the same items in another order count as different.
        /// A list pair is compared only when both are non-null. For example, two methods against
        /// three gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument fails the pattern test, so it also yields 1.
            if(!(obj is GControlGAC gControlGAC))
                return 1;
            // When only one side's list is null, that pair is skipped and counts as equal; for
            // example, null methods against three methods still reaches the property check.
            if(ControlMethods != null && gControlGAC.ControlMethods != null &&
               ControlMethods.Count == gControlGAC.ControlMethods.Count)
            {
                for(int index = 0; index < ControlMethods.Count; ++index)
                    if(ControlMethods[index].CompareTo(gControlGAC.ControlMethods[index]) != 0)
                        return 1;
            }
            else if(ControlMethods != null && gControlGAC.ControlMethods != null)
                return 1;
            if(ControlProperties != null && gControlGAC.ControlProperties != null &&
               ControlProperties.Count == gControlGAC.ControlProperties.Count)
            {
                for(int index = 0; index < ControlProperties.Count; ++index)
                    if(ControlProperties[index].CompareTo(gControlGAC.ControlProperties[index]) != 0)
                        return 1;
            }
            else if(ControlProperties != null && gControlGAC.ControlProperties != null)
                return 1;
            if(ControlEvents != null && gControlGAC.ControlEvents != null &&
               ControlEvents.Count == gControlGAC.ControlEvents.Count)
            {
                for(int index = 0; index < ControlEvents.Count; ++index)
                    if(ControlEvents[index].CompareTo(gControlGAC.ControlEvents[index]) != 0)
                        return 1;
            }
            else if(ControlEvents != null && gControlGAC.ControlEvents != null)
                return 1;
            return 0;
        }

        public bool Validate(string text, ref List<MessageData> errors,
            string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The text and filePath arguments are not forwarded; an empty file path is passed to
            // the other overload.
            return this.Validate(ref errors, propertyName, objectName, fileName, "");
        }

        public virtual bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "",
            string fileName = "", string filePath = "")
        {
            // The result starts true and only turns false when some entry fails.
            bool valid = true;
            // Uses &= instead of an early return, so every entry still runs and adds its messages
            // to errors after an earlier failure.
            foreach (MethodsConfiguration methodsConfiguration in ControlMethods)
                valid &= methodsConfiguration.Validate("", ref errors, propertyName, objectName, fileName, filePath);
            // Method entries get filePath, but property and event entries are called without it.
            foreach (PropertiesConfiguration propertiesConfiguration in ControlProperties)
                valid &= propertiesConfiguration.Validate("", ref errors, propertyName, objectName, fileName); 
            foreach (EventsConfiguration methodEventAssociation in ControlEvents)
                valid &= methodEventAssociation.Validate("", ref errors, propertyName, objectName, fileName);
            return valid;
        }

        public void SetValue(object newValue, string propertyName)
        {
        }

        /// <summary>
        /// Proprietè booleana sincronizzata che indica se due oggetti 
        /// mostrano la proprietà con valore comune.
        /// </summary>
        private bool isCommonPropertyEqual = true;

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                // Setting the same value does nothing, so listeners are told only of real changes.
                if(isCommonPropertyEqual == value)
                    return;
                else
                {
                    // SetChanging comes before the field write and SetChanged after it, so
                    // listeners can see the old value and then the new one.
                    base.SetChanging("IsCommonPropertyEqual");
                    isCommonPropertyEqual = value;
                    base.SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        /// <summary>
        /// After disposal the three lists are null, so HasError, Validate and Clone must not be
        /// called, since they iterate the lists without checks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The flag makes a second call do nothing, so entries are never disposed twice.
            if(isDisposed)
                return;
            if(disposing)
            {
                // Each entry is disposed and its slot set to null before the list is cleared and
                // dropped, so this object keeps no reference to a disposed entry.
                if(ControlMethods != null)
                {
                    for(int index = 0; index < ControlMethods.Count; ++index)
                    {
                        ControlMethods[index].Dispose();
                        ControlMethods[index] = null;
                    }
                    ControlMethods.Clear();
                    ControlMethods = null;
                }
                if(ControlProperties != null)
                {
                    for(int index = 0; index < ControlProperties.Count; ++index)
                    {
                        ControlProperties[index].Dispose();
                        ControlProperties[index] = null;
                    }
                    ControlProperties.Clear();
                    ControlProperties = null;
                }
                if(ControlEvents != null)
                {
                    for(int index = 0; index < ControlEvents.Count; ++index)
                    {
                        ControlEvents[index].Dispose();
                        ControlEvents[index] = null;
                    }
                    ControlEvents.Clear();
                    ControlEvents = null;
                }
            }
            // The base class is disposed even when disposing is false; only the managed lists
            // depend on the flag.
            base.Dispose(disposing);
            // Set after base.Dispose, so it marks a completed disposal.
            isDisposed = true;
        }
    }
}
