/*
 * Holds the cache settings of a graphic object as four child property objects: an enable flag, an
 * on-demand/pre-cached combo, an instance count and a pre-cached list, which a property grid shows
 * in the order and with the texts given by their attributes. After SetNotificationChanges(true),
 * the children's change events reach the two handlers below. The changed handler keeps the enabled
 * states consistent and re-raises each change under this object's own property name. SetValue
 * copies one or all children from another GPropCache, Clone builds a new instance from the
 * children's clones, and Dispose detaches the handlers and releases the children.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Kernel.Messages;
using Kernel.Helpers;
using System.Text.Json.Serialization;
using System.Windows;
using Editors;
using Editors.PropertyObjects;
using System.Configuration;
using Newtonsoft.Json;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GPropCache", Namespace = "Graphics.Objects.Properties")]
    public class GPropCache : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Set only by the int constructor, where it decides which child editors are visible; the
        /// parameterless constructor, and so Clone, leave it at 0.
        /// </summary>
        [DataMember(Name = "CacheType")]
        private int cachetype;

        [DataMember(Name = "IsEnable")]
        private GPropBool isEnable;

        /// <summary>
        /// Index 0 is the on-demand option and index 1 the pre-cached option; the changed handler
        /// enables Instances and PreCachedList only while index 1 is selected and caching is on.
        /// </summary>
        [DataMember(Name = "Options")]
        private GPropCombo options;

        [DataMember(Name = "Instances")]
        private PropEditInt instances;

        [DataMember(Name = "PreCachedList")]
        private GPropCachePreCachedList preCachedList;

        /// <summary>
        /// Starts true in both constructors; it is only read and written through
        /// IsCommonPropertyEqual.
        /// </summary>
        private bool isCommonPropertyEqual;

        /// <summary>
        /// Guards Dispose so the children are released and base.Dispose runs only once.
        /// </summary>
        private bool fisDisposed;

        public GPropCache()
        {
            // Everything starts disabled: caching off, combo locked, one instance, list inactive,
            // which matches what the changed handler derives when IsEnable.Value is false.
            isEnable = new GPropBool()
            {
                Value = false
            };

            options = new GPropCombo()
            {
                Options = new List<String>() { StringTable.CacheWindows_OnDemand, StringTable.CacheWindows_PreCached },
                PropComboEnabled = false
            };

            instances = new PropEditInt()
            {
                Value = 1,
                IsEnable = false
            };

            preCachedList = new GPropCachePreCachedList()
            {
                IsEnabled = false
            };

            isCommonPropertyEqual = true;
        }

        /// <summary>
        /// Constructor for Properties
        /// </summary>
        /// <param name="type"></param>
        public GPropCache(int type)
        {
            // Builds the same disabled defaults as the parameterless constructor, then adjusts
            // visibility from the type. Type 0 returns with the defaults, type 1 collapses
            // Instances and shows PreCachedList, and any other value only collapses Instances.
            isEnable = new GPropBool()
            {
                Value = false
            };

            options = new GPropCombo()
            {
                Options = new List<String>() { StringTable.CacheWindows_OnDemand, StringTable.CacheWindows_PreCached },
                PropComboEnabled = false
            };

            instances = new PropEditInt()
            {
                Value = 1,
                IsEnable = false
            };

            preCachedList = new GPropCachePreCachedList()
            {
                IsEnabled = false
            };

            isCommonPropertyEqual = true;

            this.cachetype = type;

            if (cachetype == 0)
            {
                return;
            }

            instances.Visibility = Visibility.Collapsed;

            if (cachetype == 1)
            {
                preCachedList.Visibility = Visibility.Visible;
            }
        }

        #region Properties

        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_Cache_IsEnabled")]
        [AttributeTooltip("PropertyGrid_Info_Cache_IsEnabled")]
        [Order(1)]
        public GPropBool IsEnable
        {
            get
            {
                return isEnable;
            }

            set
            {
                // Setters compare references, so assigning the object already held raises nothing.
                // Replacing a child does not move event subscriptions; SetNotificationChanges acts
                // on whatever objects the fields hold when it runs.
                if (isEnable != value)
                {
                    isEnable = value;
                    SetChanged("IsEnable");
                }
            }
        }

        [Order(2)]
        [AttributeTooltip("PropertyGrid_Info_Cache_Options")]
        [AttributeDisplayName("DisplayName_Options")]
        [AttributeDescription("Description_Cache_Options")]
        public GPropCombo Options
        {
            get
            {
                return options;
            }

            set
            {
                if (options != value)
                {
                    options = value;
                    SetChanged("Options");
                }
            }
        }

        [AttributeDisplayName("DisplayName_Instances")]
        [AttributeDescription("Description_Cache_Instances")]
        [Order(3)]
        [AttributeTooltip("PropertyGrid_Info_Cache_Instances")]
        public PropEditInt Instances
        {
            get
            {
                return instances;
            }

            set
            {
                if (instances != value)
                {
                    instances = value;
                    SetChanged("Instances");
                }
            }
        }

        [AttributeTooltip("PropertyGrid_Info_Cache_PreCachedGraphics")]
        [Order(4)]
        [AttributeDisplayName("DisplayName_PreCachedList")]
        [AttributeDescription("Description_Cache_PreCachedList")]
        public GPropCachePreCachedList PreCachedList
        {
            get
            {
                return preCachedList;
            }

            set
            {
                if (preCachedList != value)
                {
                    preCachedList = value;
                    SetChanged("PreCachedList");
                }
            }
        }
        #endregion Properties

        #region  Implementing Icompareable interface
        	
        /// <summary>
        /// Returns 0 only when obj is a GPropCache and all four children compare 0, checked in
        /// order IsEnable, Options, Instances, PreCachedList. Every other case, including null or
        /// another type, returns 1, never a negative value, so the result is an equality test
        /// rather than an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GPropCache p;

            if ((p = obj as GPropCache) != null)
            {
                if (p.IsEnable.CompareTo(this.IsEnable) == 0)
                {
                    if (p.Options.CompareTo(this.Options) == 0)
                    {
                        if (p.Instances.CompareTo(this.Instances) == 0)
                        {
                            if (p.PreCachedList.CompareTo(this.PreCachedList) == 0)
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
            return 1;
        }

        #endregion Implementing Icompareable interface

        #region  Implementing ICloneable interface
        
        public object Clone()
        {
            // Starts from the parameterless constructor, then replaces each default child through
            // the setters. Each as-cast yields null if a child's Clone returns some other type.
            GPropCache prop = new GPropCache()
            {
                IsEnable = this.IsEnable.Clone() as GPropBool,
                Options = this.Options.Clone() as GPropCombo,
                Instances = this.Instances.Clone() as PropEditInt,
                PreCachedList = this.PreCachedList.Clone() as GPropCachePreCachedList
            };
            return prop;
        }

        #endregion Implementing ICloneable interface

        #region  Implementing ICommonProperty Methods
        /// <summary>
        /// Copies values from another GPropCache into the existing child objects rather than
        /// swapping references, so handlers registered on them stay attached. A newValue that is
        /// not a GPropCache is ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropCache source;

            if ((source = newValue as GPropCache) == null)
            {
                return;
            }

            switch (propertyName)
            {
                // A null or empty name copies all four children and raises all four change
                // notifications. The same name is passed on to each child's SetValue.
                case null:
                case "":
                    this.IsEnable.SetValue(source.IsEnable, propertyName);
                    this.Options.SetValue(source.Options, propertyName);
                    this.Instances.SetValue(source.Instances, propertyName);
                    this.PreCachedList.SetValue(source.PreCachedList, propertyName);
                    SetChanged("IsEnable");
                    SetChanged("Options");
                    SetChanged("Instances");
                    SetChanged("PreCachedList");
                    break;

                // Each named case copies one child and raises only its notification; names other
                // than these four do nothing.
                case "IsEnable":
                    this.IsEnable.SetValue(source.IsEnable, propertyName);
                    SetChanged("IsEnable");
                    break;

                case "Instances":
                    this.Instances.SetValue(source.Instances, propertyName);
                    SetChanged("Instances");
                    break;

                case "PreCachedList":
                    this.PreCachedList.SetValue(source.PreCachedList, propertyName);
                    SetChanged("PreCachedList");
                    break;

                case "Options":
                    Options.SetValue(source.Options, propertyName);
                    SetChanged("Options");
                    break;
            }

        }



        /// <summary>
        /// Hidden from the property grid; the setter raises a notification only when the value
        /// actually changes.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return isCommonPropertyEqual;
            }

            set
            {
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Has no validation events of its own to copy to the target.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion ICommonProperty methods

        #region Implementing IValidate

        /// <summary>
        /// No error state is kept, and Validate below accepts any input with no error added to the
        /// list.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        #endregion Implementing IValidate

        #region Setting and Unsetting Notifications
        /// <summary>
        /// Both handlers go onto every child, and the pre-cached list is then told to subscribe to
        /// its own children so their changes can bubble up. The false branch undoes the same
        /// registrations in the same order.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            if (subscribed)
            {
                this.isEnable.RegisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.options.RegisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.instances.RegisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.preCachedList.RegisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));

                this.isEnable.RegisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.options.RegisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.instances.RegisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.preCachedList.RegisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));

                this.preCachedList.SetNotificationChanges(true);
            }
            else
            {
                this.isEnable.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.options.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.instances.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));
                this.preCachedList.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(pcbHandler_OnPropertyChanging));

                this.isEnable.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.options.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.instances.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));
                this.preCachedList.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(pcbHandler_OnPropertyChanged));

                this.preCachedList.SetNotificationChanges(false);
            }
        }

        /// <summary>
        /// Maps the sending child to this object's property name before the change happens; a
        /// sender that is not one of the four current children is ignored.
        /// </summary>
        void pcbHandler_OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == this.isEnable)
            {
                SetChanging("IsEnable");
            }
            else if (sender == this.options)
            {
                SetChanging("Options");
            }

            else if (sender == this.instances)
            {
                SetChanging("Instances");
            }

            else if (sender == this.preCachedList)
            {
                SetChanging("PreCachedList");
            }

        }

        /// <summary>
        /// Reacts only to the property names Value, SelectedIndex and PreCachedSelecteds; other
        /// names from the children pass silently.
        /// </summary>
        void pcbHandler_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                case "SelectedIndex":
                case "PreCachedSelecteds":
                    // Recomputes the dependent enabled states from the current values. For
                    // example, with IsEnable.Value true and SelectedIndex 0 the combo is usable
                    // but Instances and the list are disabled; selecting index 1 enables both;
                    // turning caching off locks the combo and disables both whatever the index.
                    if (sender == this.isEnable)
                    {
                        Options.PropComboEnabled = IsEnable.Value;
                        Instances.IsEnable = (IsEnable.Value && Options.SelectedIndex == 1);
                        // The list always follows Instances, so it must be assigned after
                        // Instances.IsEnable has been recomputed.
                        preCachedList.IsEnabled = Instances.IsEnable;
                        SetChanged("IsEnable");
                    }
                    else if (sender == this.options)
                    {
                        Instances.IsEnable = (IsEnable.Value && Options.SelectedIndex == 1);
                        preCachedList.IsEnabled = Instances.IsEnable;
                        SetChanged("Options");
                    }
                    else if (sender == this.instances)
                    {
                        SetChanged("Instances");
                    }
                    else if (sender == this.preCachedList)
                    {
                        // A list change is raised under the name PreCachedSelecteds, not
                        // PreCachedList.
                        SetChanged("PreCachedSelecteds");
                    }

                    break;
            }
        }
        #endregion Setting and Unsetting Notifications

        #region ToString

        /// <summary>
        /// Shows the selected option's text while caching is on and the localized disabled text
        /// otherwise. It reads the fields directly, so it needs the children to exist.
        /// </summary>
        public override string ToString()
        {
            if (isEnable.Value)
            {
                return options.SelectedValue;
            }
            else
            {
                return StringTable.Disabled;
            }
        }

        #endregion ToString

        #region IDisponible Members

        protected override void Dispose(bool disposing)
        {
            // A second call finds the flag set and does nothing.
            if (!fisDisposed)
            {
                // Children are managed objects, so they are detached and disposed only on an
                // explicit Dispose, not from a finalizer path.
                if (disposing)
                {
                    if (isEnable != null)
                    {
                        // Handlers are removed before each child is disposed so a disposed child
                        // cannot call back into this object. The field is then nulled, which is
                        // why each block checks for null first.
                        isEnable.UnregisterOnPropertyChanged(pcbHandler_OnPropertyChanged);
                        isEnable.UnregisterOnPropertyChanging(pcbHandler_OnPropertyChanging);
                        isEnable.Dispose();
                        isEnable = null;
                    }

                    if (options != null)
                    {
                        options.UnregisterOnPropertyChanged(pcbHandler_OnPropertyChanged);
                        options.UnregisterOnPropertyChanging(pcbHandler_OnPropertyChanging);
                        options.Dispose();
                        options = null;
                    }

                    if (instances != null)
                    {
                        instances.UnregisterOnPropertyChanged(pcbHandler_OnPropertyChanged);
                        instances.UnregisterOnPropertyChanging(pcbHandler_OnPropertyChanging);
                        instances.Dispose();
                        instances = null;
                    }

                    if (preCachedList != null)
                    {
                        preCachedList.UnregisterOnPropertyChanged(pcbHandler_OnPropertyChanged);
                        preCachedList.UnregisterOnPropertyChanging(pcbHandler_OnPropertyChanging);
                        // The list also drops its own child subscriptions before disposal,
                        // mirroring SetNotificationChanges(true).
                        preCachedList.SetNotificationChanges(false);
                        preCachedList.Dispose();
                        preCachedList = null;
                    }
                }

                // The base class is disposed even when disposing is false, and the flag is set
                // only afterwards.
                base.Dispose(disposing);
                fisDisposed = true;
            }
        }
        #endregion IDisposable Members
    }
}
