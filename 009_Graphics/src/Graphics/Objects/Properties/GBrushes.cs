using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Kernel.Helpers;
using Kernel.Messages;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;

using Graphics;
using Graphics.Objects;


namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Class that contains the object brushes.
    /// </summary>
    public class GBrushes : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        bool _bSubscribed;
        ScreenTags _getScreenTag;
        DictionaryOfScreenTags _screenTagDic = new DictionaryOfScreenTags();

        /// <summary>
        /// Get Tooltip brushes Property.
        /// </summary>
        [Browsable(false)]
        public string TooltipBrushes
        {
            get
            {
                // Returning null while tooltips are switched off in project settings shows no
                // tooltip.
                if (ProjectSettingsHandler.ShowTooltip)
                    return StringTable.PropertyGrid_Brushes;
                else
                    return null;
            }
        }


        /// <summary>
        /// Registers a delegate to get the screen tags (see <see cref="ScreenTagDic"/>). Call <see cref="GBrushes.RegisterScreenTag"/> instead
        /// </summary>
        public event ScreenTags getScreenTag
        {
            add
            {
                ScreenTags initialValue;
                ScreenTags newValue;
                do
                {
                    // Delegates are immutable, so the new list is built aside. It is published
                    // only if the field still holds the list that was read; otherwise another
                    // thread changed it and the loop retries.
                    initialValue = _getScreenTag;
                    newValue = (ScreenTags)Delegate.Combine(initialValue, value);

                } while (initialValue != Interlocked.CompareExchange(ref _getScreenTag, newValue, initialValue));
            }
            remove
            {
                ScreenTags initialValue;
                ScreenTags newValue;
                do
                {
                    initialValue = _getScreenTag;
                    newValue = (ScreenTags)Delegate.Remove(initialValue, value);

                } while (initialValue != Interlocked.CompareExchange(ref _getScreenTag, newValue, initialValue));
            }
        }


        /// <summary>
        /// Gets or sets the screen tags dictionary. When a delegate is registered in <see cref="getScreenTag"/>,
        /// the dictionary is obtained from it.
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                // While a delegate is registered, every read replaces the cached dictionary with
                // its result, and any value given to the setter is lost. With several delegates,
                // the last one's result is used.
                if (_getScreenTag != null)
                    _screenTagDic = _getScreenTag();
                return _screenTagDic;
            }
            set
            {
                _screenTagDic = value;
            }
        }


        /// <summary>
        /// Registers a delegate for the event <see cref="GBrushes.getScreenTag"/>. 
        /// Unregisters event delegates before registering to avoid multiple invocations
        /// </summary>
        public void RegisterScreenTag(ScreenTags e)
        {
            // A delegate is removed when its Method matches, whatever its target. Registering the
            // same method from another instance therefore replaces the earlier one, leaving at
            // most one delegate per method.
            if (_getScreenTag != null)
            {
                UnregisterScreenTag(e);
                getScreenTag += e;
            }
            else
                getScreenTag += e;

        }


        /// <summary>
        /// Unregisters a delegate from the event <see cref="GBrushes.getScreenTag"/>. 
        /// </summary>
        public void UnregisterScreenTag(ScreenTags e)
        {
            if (_getScreenTag != null)
            {
                // GetInvocationList returns a separate array, so removing handlers inside this
                // loop does not disturb the iteration.
                foreach (ScreenTags d in _getScreenTag.GetInvocationList())
                {
                    if (d.Method == e.Method)
                        getScreenTag -= d;
                }
            }
        }


        /// <summary>
        /// Tests wether a delegate for the event <see cref="getScreenTag"/> is registered. 
        /// </summary>
        /// <param name="handler">Delegate to test</param>
        /// <returns>Returns true is the delegate is registered, false  otherwise</returns>
        public bool IsScreenTagEventRegistered(ScreenTags handler)
        {
            bool ret = false;

            if (_getScreenTag != null)
                foreach (ScreenTags d in _getScreenTag.GetInvocationList())
                {
                    // Only the method name is compared, so a different method with the same name
                    // on another type also counts as registered.
                    if (d.Method.Name == handler.Method.Name)
                    {
                        ret = true;
                        break;
                    }
                }

            return ret;
        }


        /// <summary>
        /// Method that represents the delegate.
        /// </summary>
        public delegate DictionaryOfScreenTags ScreenTags();


        bool _IsEnabled = true;  // Enabled by default.



        /// <summary>
        /// Constructor.
        /// </summary>
        public GBrushes() { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="oObject">Object in which changes are notified.</param>
        public GBrushes(object oObject)
        {
            // Only properties whose type is exactly GPropBrush are picked up; subclasses fail the
            // typeof equality test.
            foreach (PropertyDescriptor oPropertyDescriptor in TypeDescriptor.GetProperties(oObject.GetType()))
            {
                if (typeof(GPropBrush) == oPropertyDescriptor.PropertyType)
                {
                    string sBrushName = null, sBrushTooltip = null;

                    foreach (Attribute oAttribute in oPropertyDescriptor.Attributes)
                    {
                        if (oAttribute is AttributeHelper.AttributeDisplayName)
                        {
                            sBrushName = ((AttributeHelper.AttributeDisplayName)oAttribute).DisplayName;
                        }
                        else
                        {
                            AttributeHelper.AttributeTooltip oAttributeTooltip = oAttribute as AttributeHelper.AttributeTooltip;
                            if (oAttributeTooltip != null)
                                sBrushTooltip = oAttributeTooltip.Tooltip;
                        }

                        // Stops scanning attributes once both the name and the tooltip are found.
                        if (sBrushName != null && sBrushTooltip != null)
                            break;
                    }

                    // Without a display-name attribute the property name becomes the key.
                    if (sBrushName == null)
                        sBrushName = oPropertyDescriptor.Name;

                    GPropBrush oBrush = oPropertyDescriptor.GetValue(oObject) as GPropBrush;
                    // Null brushes and hidden brushes are left out of the collection entirely.
                    if (oBrush == null)
                        continue;
                    if (oBrush.HideBrush == true)
                        continue;

                    // A document property binds the expression to its view element; a graphic
                    // object binds the expression to itself.
                    if (oObject is GraphicsDocProperty)
                    {
                        oBrush.Expression.Container = ((GraphicsDocProperty)oObject).GDocument.ViewElement;
                    }
                    else if (oObject is IGraphicObject)
                    {
                        oBrush.Expression.Container = (IPropertyContainer)oObject;
                    }

                    if (sBrushTooltip == null)
                        sBrushTooltip = "Property to define the color of the object.";
                    //The TooltipPG property is the tooltip of the brush elements of the list.
                    oBrush.TooltipPG = sBrushTooltip;

                    // Add throws if two properties end up with the same key, for example equal
                    // display names.
                    Brushes.Add(sBrushName, oBrush);
                }
            }

            // A GSymbol whose ColorMode is at index 0 starts disabled; all other objects start
            // enabled.
            if (oObject is GSymbol && ((GSymbol)oObject).ColorMode.SelectedIndex == 0)
                _IsEnabled = false;
            else
                _IsEnabled = true;
        }


        /// <summary>
        /// Gets if this element is enabled. 
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                // Opacity is derived from the enabled flag, so both notifications are raised
                // together.
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;

                    SetChanged("IsEnabled");
                    SetChanged("Opacity");
                }
            }
        }


        /// <summary>
        /// Gets the opacity of the element.
        /// </summary>
        public double Opacity
        {
            // Disabled brushes are shown dimmed at 0.6 rather than hidden.
            get { return _IsEnabled ? 1 : 0.6; }
        }


        Dictionary<string, GPropBrush> _oBrushes = new Dictionary<string, GPropBrush>();


        /// <summary>
        /// Get brushes.
        /// </summary>
        public Dictionary<string, GPropBrush> Brushes
        {
            get { return _oBrushes; }
            set { _oBrushes = value; }
        }


        PropertyChangedEventHandler _OnPropertyChanged;
        PropertyChangingEventHandler _OnPropertyChanging;


        /// <summary>
        /// Event for property changed notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler initialValue;
                PropertyChangedEventHandler newValue;
                do
                {
                    // Same retry loop as for getScreenTag: the combined list is stored only if no
                    // other thread replaced the field meanwhile.
                    initialValue = _OnPropertyChanged;
                    newValue = (PropertyChangedEventHandler)System.Delegate.Combine(initialValue, value);
                }
                while (initialValue != System.Threading.Interlocked.CompareExchange(ref _OnPropertyChanged, newValue, initialValue));
            }
            remove
            {
                PropertyChangedEventHandler initialValue;
                PropertyChangedEventHandler newValue;
                do
                {
                    initialValue = _OnPropertyChanged;
                    newValue = (PropertyChangedEventHandler)System.Delegate.Remove(initialValue, value);
                }
                while (initialValue != System.Threading.Interlocked.CompareExchange(ref _OnPropertyChanged, newValue, initialValue));
            }
        }


        /// <summary>
        /// Method that set as changed the changed value of a property, and raises the corresponding event.
        /// </summary>
        /// <param name="name">Name of the property that has changed.</param>
        protected void SetChanged(String name)
        {
            // With no subscribers the change is not reported anywhere.
            if (_OnPropertyChanged != null)
                _OnPropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Registers a handler to to the PropertyChanged Event.
        /// </summary>
        /// <param name="handler">PropertyChanged Event Handler.</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            //It is possible that the caller is registered several times to the events.
            //To avoid it, unregister always before registering.

            if (_OnPropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
                PropertyChanged += handler;
        }


        /// <summary>
        /// Unregisters a handler from the PropertyChanged Event.
        /// </summary>
        /// <param name="handler">PropertyChanged Event Handler.</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_OnPropertyChanged != null)
                foreach (Delegate d in _OnPropertyChanged.GetInvocationList())
                {
                    // Matching by Method removes this handler method for every target, not only
                    // the given instance.
                    if (d.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)d;
                }
        }


        /// <summary>
        /// Event for property changing notification.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler initialValue;
                PropertyChangingEventHandler newValue;
                do
                {
                    initialValue = _OnPropertyChanging;
                    newValue = (PropertyChangingEventHandler)System.Delegate.Combine(initialValue, value);
                }
                while (initialValue != System.Threading.Interlocked.CompareExchange(ref _OnPropertyChanging, newValue, initialValue));
            }
            remove
            {
                PropertyChangingEventHandler initialValue;
                PropertyChangingEventHandler newValue;
                do
                {
                    initialValue = _OnPropertyChanging;
                    newValue = (PropertyChangingEventHandler)System.Delegate.Remove(initialValue, value);
                }
                while (initialValue != System.Threading.Interlocked.CompareExchange(ref _OnPropertyChanging, newValue, initialValue));
            }
        }


        /// <summary>
        /// Method that sets as changing the changed value of a property property, and raises the corresponding event.
        /// </summary>
        /// <param name="name">Name of the property that has changed.</param>
        protected void SetChanging(String name)
        {
            if (_OnPropertyChanging != null)
                _OnPropertyChanging(this, new PropertyChangingEventArgs(name));
        }


        /// <summary>
        /// Registers a handler to to the PropertyChanging Event.
        /// </summary>
        /// <param name="handler">PropertyChanging Event Handler.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            //It is possible that the caller is registered several times to the events.
            //To avoid it, unregister always before registering.

            if (_OnPropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
            else
                PropertyChanging += handler;
        }


        /// <summary>
        /// Unregisters a handler from the PropertyChanging Event.
        /// </summary>
        /// <param name="handler">PropertyChanging Event Handler</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_OnPropertyChanging != null)
                foreach (Delegate d in _OnPropertyChanging.GetInvocationList())
                {
                    // Same rule as for PropertyChanged: matches by method, whatever the target.
                    if (d.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)d;
                }
        }


        /// <summary>
        /// Method that clones a GBrushes.
        /// </summary>
        /// <returns>New GBrushes clone </returns>
        public object Clone()
        {
            // Each brush is cloned. Enabled state, subscriptions and screen tags are not copied,
            // so the copy starts enabled and without notifications.
            object oNewColors = new GBrushes();
            foreach (var p in Brushes)
            {
                ((GBrushes)oNewColors).Brushes.Add(p.Key, p.Value.Clone() as GPropBrush);
            }

            return oNewColors;
        }


        /// <summary>
        /// Method that clones a GBrushes.
        /// </summary>
        /// <param name="obj">Object that references the property.</param>
        /// <returns>New GBrushes clone </returns>
        public object Clone(object obj)
        {
            // Builds the merged view for several selected objects. Only keys present in both sets
            // are kept; equal brushes are cloned and differing ones become a Silver placeholder.
            // Example: this {Fill, Line} and obj {Fill} with a different Fill gives {Fill:
            // Silver}. obj must be a GBrushes or the cast throws.
            object oNewColors = new GBrushes();
            foreach (var p in Brushes)
            {
                if (((GBrushes)obj).Brushes.ContainsKey(p.Key) == true)
                {
                    if (((GBrushes)obj).Brushes[p.Key].CompareTo(p.Value) == 0)
                        ((GBrushes)oNewColors).Brushes.Add(p.Key, p.Value.Clone() as GPropBrush);
                    else
                        ((GBrushes)oNewColors).Brushes.Add(p.Key, new GPropBrush() { SelectedBrush = System.Windows.Media.Brushes.Silver });
                }
            }

            return oNewColors;
        }


        /// <summary>
        /// Method that represents the handler for the event OnPropertyChanging of GPropBrush.
        /// </summary>
        /// <param name="a">The GPropBrush that raised the event.</param>
        /// <param name="b">Class with the argments of the event.</param>
        private void GPropBrush_OnPropertyChanging(object a, PropertyChangingEventArgs b)
        {
            GPropBrush eBrushChanged = a as GPropBrush;

            if (Brushes.ContainsValue(eBrushChanged))
            {
                // Dictionary enumerates its pairs and its Values in the same order, so the index
                // found in the value list also locates the matching pair. If one brush instance is
                // stored under several keys, only the first key is reported.
                KeyValuePair<string, GPropBrush> oBrush = Brushes.ElementAt(Brushes.Values.ToList().IndexOf(eBrushChanged));
                SetChanging(oBrush.Key);
            }            
        }
        /// <summary>
        /// Method that represents the handler for the event OnPropertyChanged of GPropBrush.
        /// </summary>
        /// <param name="a">The GPropBrush that raised the event.</param>
        /// <param name="b">Class with the argments of the event.</param>
        private void GPropBrush_OnPropertyChanged(object a, PropertyChangedEventArgs b)
        {
            GPropBrush eBrushChanged = a as GPropBrush;

            if (Brushes.ContainsValue(eBrushChanged))
            {
                // Same index lookup as in the changing handler; it walks the collection twice, so
                // the cost grows with the number of brushes.
                KeyValuePair<string, GPropBrush> oBrush = Brushes.ElementAt(Brushes.Values.ToList().IndexOf(eBrushChanged));
                SetChanged(oBrush.Key);
            }
        }


        /// <summary>
        /// Method that represents the handler for the event OnPropertyChanged of GPropBrushExpression, child of a GPropBrush.
        /// </summary>
        /// <param name="a">The expression that raised the event.</param>
        /// <param name="b">Class with the argments of the event.</param>
        private void GPropBrushExpresion_OnPropertyChanged(object a, PropertyChangedEventArgs b)
        {
            foreach (GPropBrush eBrushChanged in Brushes.Values)
            {
                if (eBrushChanged.Expression.Equals(a))
                {
                    // The break stops at the first brush whose expression matches, so a shared
                    // expression notifies only the first key.
                    KeyValuePair<string, GPropBrush> oBrush = Brushes.ElementAt(Brushes.Values.ToList().IndexOf(eBrushChanged));
                    SetChanged(oBrush.Key);
                    break;
                }
            }
        }


        /// <summary>
        /// Method that subscribes the notification events of the brushes.
        /// </summary>
        /// <param name="subscribed">Subscription state to store.</param>
        public void SetNotificationChanges(bool subscribed)
        {
            // The stored flag decides whether PropertyChanging handlers are attached. Changed
            // handlers on the brush and its expression are attached in both cases.
            _bSubscribed = subscribed;

            foreach (KeyValuePair<string, GPropBrush> oBrush in Brushes)
            {
                //Register property changed to track brush changes.
                oBrush.Value.RegisterOnPropertyChanged(GPropBrush_OnPropertyChanged);
                //Register property changed to track changes in the expression.
                oBrush.Value.Expression.RegisterOnPropertyChanged(GPropBrushExpresion_OnPropertyChanged);
                oBrush.Value.SetNotificationChanges(true);
                if (!_bSubscribed)
                {
                    //Register property changing to track brush changes.
                    oBrush.Value.RegisterOnPropertyChanging(GPropBrush_OnPropertyChanging);
                }
            }
        }


        /// <summary>
        /// Method to compare two GBrushes.
        /// </summary>
        /// <param name="obj">GBrushes to compare.</param>
        /// <returns>Returns 1 if the GBrushests are different, returns 0 if the GBrushests are the same.</returns>
        public int CompareTo(object obj)
        {
            // Returns only 0 or 1, so this is an equality test rather than an ordering.
            GBrushes oGBrushes = obj as GBrushes;

            if (oGBrushes.Brushes.Count != Brushes.Count)
                return 1;
            // SequenceEqual depends on order, so the same keys added in a different order count as
            // different.
            if (oGBrushes.Brushes.Keys.SequenceEqual(Brushes.Keys) == false)
                return 1;
            foreach (var p in oGBrushes.Brushes)
            {
                if (p.Value.CompareTo(Brushes[p.Key]) != 0)
                    return 1;
            }

            return 0;
        }


        /// <summary>
        /// Changes the value of a brush in the internal collection, and therefor, in the associated expression.
        /// </summary>
        /// <param name="newValue">The new value</param>
        /// <param name="propertyName">Name of the brush to change</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Anything other than a GBrushes is ignored.
            GBrushes gb = newValue as GBrushes;
            if (gb != null)
            {
                // A null or empty name copies every brush whose key exists in both sets; keys only
                // in gb are skipped.
                if (string.IsNullOrEmpty(propertyName))
                    foreach (KeyValuePair<string, GPropBrush> oBrush in gb.Brushes)
                    {
                        if (!Brushes.ContainsKey(oBrush.Key))
                            continue;
                        Brushes[oBrush.Key].SetValue(gb.Brushes[oBrush.Key], oBrush.Key);
                    }
                else if (Brushes.ContainsKey(propertyName))
                    Brushes[propertyName].SetValue(gb.Brushes[propertyName], propertyName);
            }
        }


        bool _bIsCommonPropertyEqual = true;


        /// <summary>
        /// Sets the value that indicates if this element is equal to other common element.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return _bIsCommonPropertyEqual;
            }
            set
            {
                // Notifies only on a real change, so repeated sets with the same value raise
                // nothing.
                if (_bIsCommonPropertyEqual != value)
                {
                    _bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }


        bool _bInUndoRedo = false;


        /// <summary>
        /// Gets or sets if an Undo/Redo operation is in course.
        /// </summary>
        /// <remarks>
        /// When true, any changes to the Element should not cause any action in the Undo Buffer.
        /// </remarks>
        [Browsable(false)]
        public bool InUndoRedo
        {
            get { return _bInUndoRedo; }
            set
            {
                // Brushes are only updated when the flag actually changes.
                if (_bInUndoRedo == value)
                    return;

                _bInUndoRedo = value;

                foreach (KeyValuePair<string, GPropBrush> oBrush in Brushes)
                {
                    // Propagated so that each brush also keeps its changes out of the undo buffer
                    // during the operation.
                    oBrush.Value.InUndoRedo = _bInUndoRedo;
                }
            }
        }


        /// <summary>
        /// Method to clone events for validation (useful for copy and paste operation).
        /// </summary>
        /// <param name="oTargetObject">The object to which the events should be cloned.</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            /*NO CODE*/
        }


        /// <summary>
        /// Gets the value that indicates if the element has errors.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Validates the property by checking if the introduced data by user is ok.
        /// </summary>
        /// <param name="text">The text from the cell.</param>
        /// <param name="errors">The list of errors that the CustomSDataGrid uses to show a cell as in error state.</param>
        /// <param name="propertyName">The name of the property member.</param>
        /// <param name="objectName">The name of the object to which the cell refers.</param>
        /// <param name="fileName">The name of the file which is being validated.</param>
        /// <param name="filePath">The path of the file which is being validated.</param>
        /// <returns>Returns True if the validation is ok, False otherwise.</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }


        /// <summary>
        /// Launch event to update panel with new language information.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }


        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            // After Dispose, Brushes returns null, so the instance must not be used again.
            if (_screenTagDic != null)
            {
                _screenTagDic.Dispose();
                _screenTagDic = null;
            }

            if (_oBrushes != null)
            {
                // Handlers are detached before each brush is disposed, so a disposed brush can no
                // longer call back into this instance.
                foreach (KeyValuePair<string, GPropBrush> oBrush in _oBrushes)
                {
                    //Unregister property changed to track brush changes.
                    oBrush.Value.UnregisterOnPropertyChanged(GPropBrush_OnPropertyChanged);
                    //Unregister property changing to track brush changes.
                    oBrush.Value.UnregisterOnPropertyChanging(GPropBrush_OnPropertyChanging);
                    //Unregister property changed to track changes in the expression.
                    if (oBrush.Value.Expression != null)
                        oBrush.Value.Expression.UnregisterOnPropertyChanged(GPropBrushExpresion_OnPropertyChanged);

                    oBrush.Value.Dispose();
                }
                _oBrushes.Clear();
                _oBrushes = null;
            }
        }
    }
}
