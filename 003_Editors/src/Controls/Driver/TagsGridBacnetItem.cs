/*
 * Holds one BACnet tag row for an editor grid: the tag name plus the object type index, instance,
 * property index and item parsed from a driver URI, with the property list for the chosen object
 * type. Setters raise PropertyChanging before and PropertyChanged after a write; while the
 * undo/redo flag is set, only the changing notices are held back. Setting ObjectIndex reloads
 * PropertySource through BacnetHelper and resets PropertyIndex to 0, so any property index must be
 * written after the object index. Editors subscribe through the Register methods, which replace
 * earlier handlers built on the same method. hasChangeConfig and Equals compare the item against a
 * stored tag's URI or another item.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using System.Windows.Controls;


namespace Editors.Controls.Driver
{
    /// <summary>
    /// Driver Bacnet item
    /// </summary>
    public class TagsGridBacnetItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
    {
        protected string _tag;
        protected int _objectIndex;
        protected string _instance;
        protected int _propertyIndex;

        /// <summary>
        /// Whatever BacnetHelper.getObjectProperties returned for the current object index; Manage
        /// refreshes it.
        /// </summary>
        private object _PropertySource;
        /// <summary>
        /// The tag name before the first rename made outside undo/redo, kept for undoing a tag
        /// change until OldTag is set again.
        /// </summary>
        private string _oldTag;

        /// <summary>
        /// The auto-generated item used for browsing Object properties
        /// </summary>
        protected string _item;

        #region INotifyPropertyChanging Members

        private PropertyChangingEventHandler _propertyChangingDelegate;
        /// <summary>
        /// While true, setters skip PropertyChanging and Tag does not record _oldTag, but
        /// PropertyChanged is still raised.
        /// </summary>
        protected bool _inUndoRedo;
        #endregion

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler _propertyChangedDelegate;

        #endregion

        #region Dispose Pattern Members
        private bool disposed = false;
        #endregion

        /// <summary>
        /// Empty TagsGridItem builder.
        /// </summary>
        public TagsGridBacnetItem()
        {
        }

        /// <summary>
        /// TagsGridItem builder specifying set of initial data.
        /// </summary>
        /// <param name="commURI">URI for connection to the Driver.</param>
        /// <param name="tagName">Unique description of element in SCADA.</param>
        public TagsGridBacnetItem(string commURI, string tagName)
        {
            // The URI text is split into its BACnet parts by DriverBacnetURI, and each part is
            // copied into the fields directly, so no change events fire during construction.
            Kernel.Helpers.IDriverBacnetURI driverURI = new Kernel.Helpers.DriverBacnetURI(commURI);

            _tag = tagName;
            _objectIndex = driverURI.ObjectIndex;
            _instance = driverURI.Instance;
            _propertyIndex = driverURI.PropertyIndex;
            _item = driverURI.Item;

            // setup Object with corresponding properties
            this.Manage(false);
        }

        /// <summary>
        /// Gets or sets Application Tag.
        /// </summary>
        [Description("Name of the tag")]
        public string Tag
        {
            get { return _tag == null ? "" : _tag; }
            set 
            {
                // One leading "@" is dropped, so "@Pump1" is stored as "Pump1". The value must not
                // be null, since StartsWith is called on it.
                if (value.StartsWith("@")){
                    value = value.Substring(1);
                }

                if (_tag != value)
                {
                    if (!_inUndoRedo)
                    {
                        this.SetChanging("Tag");
                        // Only the first rename is recorded: after "A" becomes "B" and then "C",
                        // OldTag still holds "A" until something resets it.
                        if (string.IsNullOrEmpty(_oldTag))
                        {
                            _oldTag = _tag;
                        }
                    }
                    _tag = value;
                    this.SetChanged("Tag");
                   
                }
               
            }
        }

        /// <summary>
        /// Gets or sets BACnet Object index.
        /// </summary>
        [Description("BACnet object type")]
        public int ObjectIndex
        {
            get { return _objectIndex; }
            set
            {
                // No equality check here, so every write raises events and reloads the property
                // list. The flag is raised for the whole write so that the PropertyIndex reset
                // inside Manage sends no PropertyChanging of its own.
                if (!_inUndoRedo)
                {
                    _inUndoRedo = true;
                    this.SetChanging("ObjectIndex");
                }
                _objectIndex = value;
                this.SetChanged("ObjectIndex");
                // Manage(true) reloads PropertySource for the new object type and sets
                // PropertyIndex to 0 through its setter, which raises PropertyChanged for both.
                this.Manage(true);
                // The flag ends false after every write, including when the caller had set
                // InUndoRedo to true before writing.
                _inUndoRedo = false;
            }
           }

        /// <summary>
        /// Gets or sets BACnet Instance.
        /// </summary>
        [Description("BACnet instance of the selected object")]
        public string Instance
        {
            get 
            {
                return _instance == null ? "" : _instance ;
                
            }
            set
            {
                // Ordinal string comparison; writing the same text raises no events. The getter
                // returns "" for a null field.
                if (_instance != value)
                {
                    if (!_inUndoRedo)
                    {
                        this.SetChanging("Instance");
                    }
                    _instance = value;
                    this.SetChanged("Instance");
                }
            }
           }

        /// <summary>
        /// Gets or sets BACnet Property index.
        /// </summary>
        [Description("BACnet object property")]
        public int PropertyIndex
        {
            get { return _propertyIndex; }
            set
            {
                // Unlike the other setters, there is no equality check, so writing the current
                // value still raises PropertyChanged.
                if (!_inUndoRedo)
                {
                    this.SetChanging("PropertyIndex");
                }
                _propertyIndex = value;
                this.SetChanged("PropertyIndex");
            }
           }

        /// <summary>
        /// Gets or sets BACnet Properties..
        /// </summary>
        [Description("List of properties for selected object")]
        public object PropertySource
        {
            get { return _PropertySource; }
            set
            {
                // Reference comparison only. A new list with the same contents still raises
                // PropertyChanged; PropertyChanging is never raised for this property.
                if (_PropertySource != value)
                {
                    _PropertySource = value;
                    this.SetChanged("PropertySource");
                   
                }
            }
           }


        /// <summary>
        /// Gets or sets the item string used as the append to the URI 
        /// to generate URI_ITEM.
        /// </summary>
        public string Item
        {
            get { return _item; }
            set
            {
               
                // Item is not compared by Equals or hasChangeConfig, so changing it alone does not
                // make two items unequal.
                if (_item != value)
                {
                    if (!_inUndoRedo)
                    {
                        this.SetChanging("Item");
                    }
                    _item = value;
                    this.SetChanged("Item");

                }
            }
           }


        /// <summary>
        /// Gets or sets the OldTag for USE on undo for Change Tag
        /// </summary>
        public string OldTag
        {
            get { return _oldTag; }
            set
            {
                _oldTag = value;
            }
        }

        /// <summary>
        /// Gets or sets the item string used for suppressing notify on Undo / redo
        /// </summary>
        public bool InUndoRedo
        {
            get { return _inUndoRedo; }
            set
            {
                _inUndoRedo = value;
            }
        }

        // set properies for Object Index
        private void Manage(bool init)
        {
            // With init false, as from the constructor, the property index taken from the URI is
            // kept. With init true, it resets to 0 because the old index may not fit the new
            // object type.
            this.PropertySource = BacnetHelper.getObjectProperties(_objectIndex);
            if (init)
            {
                this.PropertyIndex = 0;
            }
        }

        /// <summary>
        /// Clone this object.
        /// 
        /// Returns a deep-copy of the original object
        /// </summary>
        public object Clone()
        {
            // The object initializer runs the setters in the order written. ObjectIndex resets
            // PropertyIndex to 0 and replaces PropertySource, so PropertyIndex and PropertySource
            // must stay after it for the copied values to win. PropertySource gets the same
            // reference as this item.
            return new TagsGridBacnetItem()
            {
                Tag = this.Tag,
                ObjectIndex = this.ObjectIndex,
                Instance = this.Instance,
                PropertyIndex = this.PropertyIndex,
                PropertySource = this.PropertySource,
                Item = this.Item,
                OldTag = this.OldTag
            };
        }

        #region Implementation of INotifyPropertyChanging

        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Lock-free add: the new combined delegate is stored only if the field still holds
                // the delegate it was built from. If another thread changed it in between,
                // CompareExchange returns the newer value and the loop retries with that.
                var oldHandler = _propertyChangingDelegate;
                PropertyChangingEventHandler comparand;
                do
                {
                    comparand = oldHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Combine(comparand, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChangingDelegate, newHandler, comparand);
                }
                while (oldHandler != comparand);
            }
            remove
            {
                PropertyChangingEventHandler comparand;
                // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler
                // that is not subscribed leaves the list unchanged.
                var oldHandler = _propertyChangingDelegate;
                do
                {
                    comparand = oldHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Remove(comparand, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChangingDelegate, newHandler, comparand);
                }
                while (oldHandler != comparand);
            }
        }

        protected void SetChanging(string prop)
        {
            // The field is read twice, so a handler removed by another thread between the test and
            // the call can still see a null field.
            if (_propertyChangingDelegate != null)
                _propertyChangingDelegate(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While the application is being validated, registration is skipped, so no editor
            // handlers are attached.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (_propertyChangingDelegate == null)
                {
                    this.PropertyChanging += handler;
                }
                else
                {
                    // Any handler sharing the new handler's method is removed first, so repeated
                    // registration leaves one subscription instead of several.
                    this.UnregisterOnPropertyChanging(handler);
                    this.PropertyChanging += handler;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChangingDelegate != null)
            {
                // GetInvocationList returns an array copy, so removing entries inside the loop
                // does not disturb the iteration.
                Delegate[] theDelegateList = _propertyChangingDelegate.GetInvocationList();
                for (int i = 0; i < theDelegateList.Length; i++)
                {
                    Delegate d = theDelegateList[i];
                    // Matching is by method only, not by target. A handler bound to the same
                    // method on a different object instance is also removed.
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)d;
                    } // if
                } // for
            } // if
        }


        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Same compare-and-swap loop as PropertyChanging, applied to the changed-event
                // delegate.
                var oldHandler = _propertyChangedDelegate;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = oldHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChangedDelegate, newHandler, comparand);
                }
                while (oldHandler != comparand);
            }
            remove
            {
                PropertyChangedEventHandler comparand;
                // Same retry loop as the PropertyChanging remove accessor.
                var oldHandler = _propertyChangedDelegate;
                do
                {
                    comparand = oldHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _propertyChangedDelegate, newHandler, comparand);
                }
                while (oldHandler != comparand);
            }
        }

        protected void SetChanged(string prop)
        {
            if (_propertyChangedDelegate != null)
                _propertyChangedDelegate(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Same scheme as RegisterOnPropertyChanging: nothing is attached during validation,
            // and an earlier handler with the same method is replaced.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (_propertyChangedDelegate == null)
                {
                    this.PropertyChanged += handler;
                }
                else
                {
                    this.UnregisterOnPropertyChanged(handler);
                    this.PropertyChanged += handler;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChangedDelegate != null)
            {
                // Iterates a copy of the invocation list and removes every entry whose method
                // equals the handler's method, whatever its target.
                Delegate[] theDelegateList = _propertyChangedDelegate.GetInvocationList();
                for (int i = 0; i < theDelegateList.Length; i++)
                {
                    Delegate d = theDelegateList[i];
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)d;
                    } // if
                } // for
            } // if
        }

       #endregion

        /// <summary>
        /// Checks whether the configuration of this tag has been changed or not
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool hasChangeConfig(Kernel.Tag.ITag tag)
        {
            // The stored tag's Comm string is parsed the same way as in the constructor. The first
            // part that differs returns true: object index, then instance, then property index.
            // Tag name and Item are not compared.
            var objUri = new Kernel.Helpers.DriverBacnetURI(tag.Comm.ValueString);
            var idxObject = objUri.ObjectIndex;
            if (!idxObject.Equals(this.ObjectIndex))
            {
                return true;
            }
            var objInstance = objUri.Instance;
            // This item's Instance is never null, since the getter returns "", but the parsed
            // instance is the receiver of Equals here.
            if (!objInstance.Equals(this.Instance))
            {
                return true;
            }
            var idxProp = objUri.PropertyIndex;
            if (!idxProp.Equals(this.PropertyIndex))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Item equality comparison
        /// </summary>
        /// <param name="obj">The item to compare to.</param>
        /// <returns>
        /// True if the values of the two items are equal,
        /// Otherwise false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Any other type, or null, gives false.
            var item = obj as TagsGridBacnetItem;

            if (item == null)
                return false;

          // Tag and Instance come through getters that map null to "", so a disposed item compares
          // as having empty tag and instance.
          if (!Tag.Equals(item.Tag))
               return false;

          if (!ObjectIndex.Equals(item.ObjectIndex))
                return false;

          if (!Instance.Equals(item.Instance))
               return false;

          if (!PropertyIndex.Equals(item.PropertyIndex))
                return false;

            return true;
        }

        /// <summary>
        /// Returns a hash of this item.
        /// </summary>
        /// <returns>
        /// A hash Int32 for this item.
        /// </returns>
        public override int GetHashCode()
        {
            // Uses the default object hash rather than the fields compared in Equals.
            return base.GetHashCode();
        }

        #region Implementation of Dispose Pattern
        /// <summary>
        /// Implementation of Dispose Pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Implementation of Dispose Pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    // Only the two string fields are cleared. Afterwards the Tag and Instance
                    // getters return "", while event handlers and PropertySource stay attached.
                    _tag = null;
                    _instance = null;
                }

                disposed = true;
            }
        }
        #endregion
    }
}
