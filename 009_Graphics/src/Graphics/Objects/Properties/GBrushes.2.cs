/*
 * Gathers every GPropBrush-typed property of an object into one name-keyed dictionary so the
 * brushes can be shown and edited as a group, and re-raises their change notifications under the
 * dictionary key. The reflecting constructor fills Brushes; SetNotificationChanges must then be
 * called to hook BrushChanged, BrushChanging and ExpressionBrushChanged onto each brush, and
 * Dispose unhooks and disposes them. Clone(object) and CompareTo merge and compare two instances
 * key by key, while SetValue copies brush values across by key. ScreenTagDic is either a stored
 * dictionary or, when a provider delegate is registered, whatever that provider returns on each
 * read.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.PGUpdater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace Graphics.Objects.Properties
{
    public class GBrushes : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Returns null when tooltips are turned off in the project settings, otherwise the
        /// localized brushes text.
        /// </summary>
        [Browsable(false)]
        public string TooltipBrushes
        {
            get
            {
                if (!ProjectSettingsHandler.ShowTooltip) { return null; }
                return StringTable.PropertyGrid_Brushes;
            }
        }

        public event ScreenTags getScreenTag;
        /// <summary>
        /// When a provider is registered, every read calls it and overwrites ScreenTagDic_ with the
        /// result, so a value assigned through the setter only survives until the next read. With
        /// several providers attached, the delegate call returns the last one's result.
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                if (getScreenTag != null)
                {
                    ScreenTagDic_ = getScreenTag();
                }
                return ScreenTagDic_;
            }
            set
            {
                ScreenTagDic_ = value;
            }
        }

        /// <summary>
        /// Removing any handler with the same method before adding keeps one entry per target
        /// method, so repeated registration does not make the provider run several times per read.
        /// </summary>
        public void RegisterScreenTag(ScreenTags e)
        {
            if (getScreenTag == null)
            {
                getScreenTag += e;
            }
            else
            {
                UnregisterScreenTag(e);
                getScreenTag += e;
            }
        }

        /// <summary>
        /// Matching is on Method alone, so handlers bound to different instances of the same method
        /// are all removed. GetInvocationList returns an array, so removing inside the loop does
        /// not disturb the iteration.
        /// </summary>
        public void UnregisterScreenTag(ScreenTags e)
        {
            if (getScreenTag == null)
            {
                return;
            }
            foreach (ScreenTags d in getScreenTag.GetInvocationList())
            {
                if (d.Method == e.Method)
                {
                    getScreenTag -= d;
                }
            }
        }

        /// <summary>
        /// Only the method name is compared, so any registered handler whose method has the same
        /// name, even on another type, makes this return true.
        /// </summary>
        public bool IsScreenTagEventRegistered(ScreenTags handler)
        {
            bool result = false;
            if (getScreenTag == null)
            {
                return result;
            }
            foreach (ScreenTags t in getScreenTag.GetInvocationList())
            {
                if (t.Method.Name == handler.Method.Name)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The setter replaces the field-initialized dictionary, so ScreenTagDic_ always starts as
        /// a fresh instance here.
        /// </summary>
        public GBrushes()
        {
            ScreenTagDic = new DictionaryOfScreenTags();
            IsEnabled = true;
            Brushes = new Dictionary<string, GPropBrush>();
            IsCommonPropertyEqual = true;
        }
        public GBrushes(object oObject) : this()
        {
            // Only properties declared as GPropBrush are collected; the rest are skipped by the
            // check below.
            foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(oObject.GetType()))
            {
                if (property.PropertyType != typeof(GPropBrush))
                {
                    continue;
                }

                string name = null;
                string tooltip = null;
                foreach (System.Attribute att in property.Attributes)
                {
                    if (att is AttributeDisplayName)
                    {
                        // The attribute is read through DisplayNameAttribute, so
                        // AttributeDisplayName must derive from it or this cast throws.
                        name = ((System.ComponentModel.DisplayNameAttribute)att).DisplayName;
                    }
                    else if (att is AttributeTooltip at)
                    {
                        tooltip = at.Tooltip;
                    }

                    // Stops scanning attributes as soon as both values are found.
                    if (name != null && tooltip != null)
                    {
                        break;
                    }
                }

                // Properties without the custom attributes fall back to the CLR property name and
                // a generic tooltip.
                if (name == null)
                {
                    name = property.Name;
                }
                if (tooltip == null)
                {
                    tooltip = "Property to define the color of the object.";
                }

                // Null values and brushes flagged HideBrush are left out of the dictionary.
                if (property.GetValue(oObject) is not GPropBrush expr || expr.HideBrush)
                {
                    continue;
                }

                // The expression's container is the document's view element for document
                // properties and the object itself for graphic objects; any other source leaves
                // the container as it was.
                if (oObject is GraphicsDocProperty)
                {
                    expr.Expression.Container = ((GraphicsDocProperty)oObject).GDocument.ViewElement;
                }
                else if (oObject is IGraphicObject)
                {
                    expr.Expression.Container = (IPropertyContainer)oObject;
                }

                expr.TooltipPG = tooltip;
                // Dictionary.Add throws ArgumentException if two properties resolve to the same
                // display name.
                Brushes.Add(name, expr);
            }
            // A GSymbol whose ColorMode has index 0 selected starts disabled, which makes Opacity
            // 0.6; every other object starts enabled.
            if (oObject is GSymbol && ((GSymbol)oObject).ColorMode.SelectedIndex == 0)
            {
                IsEnabled = false;
            }
            else
            {
                IsEnabled = true;
            }
        }

        public delegate DictionaryOfScreenTags ScreenTags();

        /// <summary>
        /// Records the flag passed to SetNotificationChanges.
        /// </summary>
        private bool subscribed_;
        private DictionaryOfScreenTags ScreenTagDic_ = new DictionaryOfScreenTags();
        private bool isEnabled_ = true;
        private Dictionary<string, GPropBrush> brushes_ = new Dictionary<string, GPropBrush>();
        private PropertyChangedEventHandler propertyChanged_;
        private PropertyChangingEventHandler propertyChanging_;
        private bool isCommonPropertyEqual_ = true;
        private bool inUndoRedo_;

        public bool IsEnabled
        {
            get
            {
                return isEnabled_;
            }
            set
            {
                // Opacity is derived from isEnabled_, so a change raises notifications for both
                // properties.
                if (isEnabled_ != value)
                {
                    isEnabled_ = value;
                    SetChanged("IsEnabled");
                    SetChanged("Opacity");
                }
            }
        }

        public double Opacity
        {
            get
            {
                // Full opacity when enabled, 0.6 when disabled.
                return isEnabled_ ? 1 : 0.6;
            }
        }

        public Dictionary<string, GPropBrush> Brushes { get => brushes_; set => brushes_ = value; }
        /// <summary>
        /// Lock-free accessors: the combined delegate is written only if the field still holds the
        /// value that was read, otherwise the loop retries with the newer value, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler, propertyChangedEventHandler2 = propertyChanged_;
                do
                {
                    propertyChangedEventHandler = propertyChangedEventHandler2;
                    var value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler, value);
                    propertyChangedEventHandler2 = System.Threading.Interlocked.CompareExchange(ref propertyChanged_, value2, propertyChangedEventHandler);
                } while (propertyChangedEventHandler2 != propertyChangedEventHandler);
            }

            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler, propertyChangedEventHandler2 = this.propertyChanged_;
                do
                {
                    propertyChangedEventHandler = propertyChangedEventHandler2;
                    var value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler, value);
                    propertyChangedEventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged_, value2, propertyChangedEventHandler);
                } while (propertyChangedEventHandler2 != propertyChangedEventHandler);
            }
        }

        protected void SetChanged(string name)
        {
            // Only PropertyChanged is raised here; nothing in this method raises PropertyChanging.
            propertyChanged_?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Removing handlers with the same method first means a repeated registration leaves a
        /// single subscription instead of firing the handler twice.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged_ != null)
            {
                UnregisterOnPropertyChanged(handler);
            }

            PropertyChanged += handler;
        }

        /// <summary>
        /// Like UnregisterScreenTag, matches by Method only and removes every matching entry
        /// through the thread-safe remove accessor.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged_ == null)
            {
                return;
            }

            Delegate[] invocationList = propertyChanged_.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate action = invocationList[i];
                if (action.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)action;
                }
            }
        }

        /// <summary>
        /// Same compare-and-exchange pattern as PropertyChanged.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler propertyChangingEventHandler, propertyChangingEventHandler2 = propertyChanging_;
                do
                {
                    propertyChangingEventHandler = propertyChangingEventHandler2;
                    var value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler, value);
                    propertyChangingEventHandler2 = System.Threading.Interlocked.CompareExchange(ref propertyChanging_, value2, propertyChangingEventHandler);
                } while (propertyChangingEventHandler2 != propertyChangingEventHandler);
            }

            remove
            {
                PropertyChangingEventHandler propertyChangingEventHandler, propertyChangingEventHandler2 = this.propertyChanging_;
                do
                {
                    propertyChangingEventHandler = propertyChangingEventHandler2;
                    var value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler, value);
                    propertyChangingEventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging_, value2, propertyChangingEventHandler);
                } while (propertyChangingEventHandler2 != propertyChangingEventHandler);
            }
        }

        protected void SetChanging(string name)
        {
            if (propertyChanging_ == null)
            {
                return;
            }

            propertyChanging_(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Deduplicates by method in the same way as RegisterOnPropertyChanged.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging_ != null)
            {
                UnregisterOnPropertyChanging(handler);
            }

            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging_ == null)
            {
                return;
            }

            Delegate[] invocationList = propertyChanging_.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate action = invocationList[i];
                if (action.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)action;
                }
            }
        }

        /// <summary>
        /// Each brush is deep-copied through GPropBrush.Clone. The copy starts from the default
        /// constructor, so it is enabled and has a fresh screen-tag dictionary whatever this
        /// instance holds, and it has no notification handlers until SetNotificationChanges is
        /// called on it.
        /// </summary>
        public object Clone()
        {
            GBrushes cloneObject = new GBrushes();
            foreach (KeyValuePair<string, GPropBrush> val in Brushes)
            {
                cloneObject.Brushes.Add(val.Key, val.Value.Clone() as GPropBrush);
            }

            return cloneObject;
        }

        /// <summary>
        /// Builds the common value of two instances: keys missing from obj are dropped, equal
        /// brushes are cloned and differing ones become a Silver brush. Example: this {Fill: red,
        /// Line: blue} and obj {Fill: red, Line: green, Text: x} give {Fill: red clone, Line:
        /// Silver}. obj must be a GBrushes or the cast throws.
        /// </summary>
        public object Clone(object obj)
        {
            object result = new GBrushes();
            foreach (KeyValuePair<string, GPropBrush> val in Brushes)
            {
                if (!((GBrushes)obj).Brushes.ContainsKey(val.Key))
                {
                    continue;
                }

                if (((GBrushes)obj).Brushes[val.Key].CompareTo(val.Value) == 0)
                {
                    ((GBrushes)result).Brushes.Add(val.Key, val.Value.Clone() as GPropBrush);
                    continue;
                }

                ((GBrushes)result).Brushes.Add(val.Key, new GPropBrush
                {
                    SelectedBrush = System.Windows.Media.Brushes.Silver
                });
            }
            return result;
        }

        /// <summary>
        /// The key is found from the brush's position in Values, which relies on Values and the
        /// key-value pairs enumerating in the same order. The lookup is linear in the number of
        /// brushes.
        /// </summary>
        private void BrushChanging(object a, System.ComponentModel.PropertyChangingEventArgs b)
        {
            GPropBrush o = a as GPropBrush;
            if (Brushes.ContainsValue(o))
            {
                KeyValuePair<string, GPropBrush> expr = Brushes.ElementAt(Brushes.Values.ToList().IndexOf(o));
                SetChanging(expr.Key);
            }
        }

        private void BrushChanged(object a, PropertyChangedEventArgs b)
        {
            // Brushes that are not in the dictionary are ignored, so handlers left on removed
            // brushes raise nothing.
            GPropBrush o = a as GPropBrush;
            if (Brushes.ContainsValue(o))
            {
                SetChanged(Brushes.ElementAt(Brushes.Values.ToList().IndexOf(o)).Key);
            }
        }

        /// <summary>
        /// The sender is an expression. Only the first brush whose Expression equals it is
        /// reported, and the key is resolved by position as in BrushChanging.
        /// </summary>
        private void ExpressionBrushChanged(object a, PropertyChangedEventArgs b)
        {
            foreach (GPropBrush value in Brushes.Values)
            {
                if (value.Expression.Equals(a))
                {
                    KeyValuePair<string, GPropBrush> expr = Brushes.ElementAt(Brushes.Values.ToList().IndexOf(value));
                    SetChanged(expr.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// The Register methods on GPropBrush are called for each brush on every call, and each
        /// brush always receives SetNotificationChanges(true).
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            subscribed_ = subscribed;
            foreach (KeyValuePair<string, GPropBrush> brush in Brushes)
            {
                brush.Value.RegisterOnPropertyChanged(BrushChanged);
                brush.Value.Expression.RegisterOnPropertyChanged(ExpressionBrushChanged);
                brush.Value.SetNotificationChanges(true);
                if (!subscribed_)
                {
                    brush.Value.RegisterOnPropertyChanging(BrushChanging);
                }
            }
        }

        /// <summary>
        /// Returns 0 or 1 and never a negative value, so it only tests equality. Keys are compared
        /// in enumeration order, so identical keys inserted in a different order count as
        /// different.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (((GBrushes)obj).Brushes.Count != Brushes.Count)
            {
                return 1;
            }

            if (!Enumerable.SequenceEqual(((GBrushes)obj).Brushes.Keys, Brushes.Keys))
            {
                return 1;
            }

            foreach (KeyValuePair<string, GPropBrush> item in ((GBrushes)obj).Brushes)
            {
                if (item.Value.CompareTo(Brushes[item.Key]) != 0)
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// A null result from the as cast, including any newValue that is not a GBrushes, makes
        /// this a no-op.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GBrushes newBrushesList = newValue as GBrushes;
            if (newBrushesList == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(propertyName))
            {
                // With a property name, only that brush is updated, and newValue must also contain
                // that key or the indexer throws KeyNotFoundException.
                if (Brushes.ContainsKey(propertyName))
                {
                    Brushes[propertyName].SetValue(((GBrushes)newValue).Brushes[propertyName], propertyName);
                }
                return;
            }

            // Without a name, every key present in both instances is copied; keys found on only
            // one side are left alone.
            foreach (KeyValuePair<string, GPropBrush> brush in newBrushesList.Brushes)
            {
                if (Brushes.ContainsKey(brush.Key))
                {
                    Brushes[brush.Key].SetValue(((GBrushes)newValue).Brushes[brush.Key], brush.Key);
                }
            }
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return isCommonPropertyEqual_;
            }
            set
            {
                // Notifies only on an actual change.
                if (isCommonPropertyEqual_ != value)
                {
                    isCommonPropertyEqual_ = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        [Browsable(false)]
        public bool InUndoRedo
        {
            get
            {
                return inUndoRedo_;
            }
            // An unchanged value returns early, so the flag is pushed down to the brushes only
            // when it flips.
            set
            {
                if (inUndoRedo_ == value)
                {
                    return;
                }

                inUndoRedo_ = value;
                foreach (KeyValuePair<string, GPropBrush> brush in Brushes)
                {
                    brush.Value.InUndoRedo = inUndoRedo_;
                }
            }
        }

        /// <summary>
        /// Has no effect here; derived classes may override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Always false, and Validate below always returns true, so this property never reports
        /// errors.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        public bool Validate(string text, ref List<Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Raises a change for "TooltipName" so bound views re-read the tooltip.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Each brush's handlers are removed before that brush is disposed, so no further
        /// notifications reach this instance. Both fields are set to null afterwards, which makes a
        /// second Dispose call do nothing, but the instance must not be used once it has been
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (ScreenTagDic_ != null)
            {
                ScreenTagDic_.Dispose();
                ScreenTagDic_ = null;
            }
            if (Brushes != null)
            {
                foreach (KeyValuePair<string, GPropBrush> brush in Brushes)
                {
                    brush.Value.UnregisterOnPropertyChanged(BrushChanged);
                    if (brush.Value.Expression != null)
                    {
                        brush.Value.Expression.UnregisterOnPropertyChanged(ExpressionBrushChanged);
                    }
                    brush.Value.UnregisterOnPropertyChanging(BrushChanging);
                    brush.Value.Dispose();
                }
                Brushes.Clear();
                Brushes = null;
            }
        }
    }
}
