/*
 * A grid row model for one Siemens driver tag. It holds the tag name plus the address, data type
 * index, simulation type index and item that DriverSiemensURI parses from a comm URI string. Every
 * setter raises PropertyChanging before the write and PropertyChanged after it. While InUndoRedo
 * is true the changing notice is skipped, but the changed notice still fires. Handlers are
 * attached through lock-free CompareExchange loops, and the Register methods first drop any
 * handler with the same method. hasChangeConfig and Equals compare only address, data type and
 * simulation type.
 */
#region using

using System;
using System.ComponentModel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;

#endregion using

namespace Editors.Controls.Driver
{
    public class TagsGridSiemensItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Backing fields may be null. The Tag and Address getters turn null into "", but the
        /// setters compare against the raw field.
        /// </summary>
        protected string _tag, _address;
        protected int _dataTypeIndex;
        protected int _simulationTypeIndex;
        protected string _item;

        protected bool _inUndoRedo;
        private bool disposed;

        private PropertyChangingEventHandler propertyChanging;
        private PropertyChangedEventHandler propertyChanged;

        #endregion Fields

        #region Constructor

        public TagsGridSiemensItem()
        {
        }

        /// <summary>
        /// Parses commURI once and writes the fields directly, so no events fire. The tag name is
        /// stored unchanged, so a leading "@" is kept here, unlike in the Tag setter.
        /// </summary>
        public TagsGridSiemensItem(string commURI, string tagName)
        {
            IDriverSiemensURI uri = new DriverSiemensURI(commURI);
            _tag = tagName;
            _address = uri.Address;
            _dataTypeIndex = uri.DataTypeIndex;
            _simulationTypeIndex = uri.SimulationTypeIndex;
            _item = uri.Item;
        }

        #endregion Constructor

        #region Properties

        public String Tag
        {
            get { return _tag ?? ""; }
            set
            {
                // Only one leading "@" is removed before the compare. For example, with the tag
                // stored as "Pump1", setting "@Pump1" becomes "Pump1" and returns early without
                // raising events.
                if (value.StartsWith("@"))
                    value = value.Substring(1);


                if (_tag == value)
                    return;

                if (!_inUndoRedo)
                {
                    SetChanging("Tag");
                    // Only the first rename outside undo/redo fills OldTag. For example, renaming
                    // A to B and then to C leaves OldTag as "A".
                    if (string.IsNullOrEmpty(OldTag))
                        OldTag = _tag;
                }

                _tag = value;
                SetChanged("Tag");
            }
        }

        public String Address
        {
            get { return _address ?? ""; }

            set
            {
                // When the field is null, setting "" still counts as a change, even though the
                // getter already returned "".
                if (_address == value)
                    return;

                if (!_inUndoRedo)
                    SetChanging("Address");

                _address = value;
                SetChanged("Address");
            }
        }

        public int DataTypeIndex
        {
            get { return _dataTypeIndex; }
            set
            {
                if (_dataTypeIndex == value)
                    return;

                if (!_inUndoRedo)
                    SetChanging("DataTypeIndex");

                _dataTypeIndex = value;
                SetChanged("DataTypeIndex");
            }
        }

        public int SimulationTypeIndex
        {
            get { return _simulationTypeIndex; }
            set
            {
                if (_simulationTypeIndex == value)
                    return;
                if (!_inUndoRedo)
                    SetChanging("SimulationTypeIndex");

                _simulationTypeIndex = value;
                SetChanged("SimulationTypeIndex");
            }
        }

        public String Item
        {
            // Unlike Tag and Address, this getter can return null.
            get { return _item; }

            set
            {
                if (_item == value)
                    return;

                if (!_inUndoRedo)
                    SetChanging("Item");

                _item = value;
                SetChanged("Item");
            }
        }

        public string OldTag { get; set; }

        /// <summary>
        /// While true, the setters raise PropertyChanged but not PropertyChanging, and the Tag
        /// setter leaves OldTag untouched.
        /// </summary>
        public bool InUndoRedo { get { return _inUndoRedo; } set { _inUndoRedo = value; } }

        #endregion Properties

        #region INotifyPropertyChanging

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler b;
                var d = propertyChanging;
                // Takes a snapshot of the current delegate and builds the combined list from it.
                // The result is stored only if the field still holds that snapshot; otherwise the
                // loop retries with the value another thread wrote.
                do
                {
                    b = d;
                    d = System.Threading.Interlocked.CompareExchange(ref propertyChanging, (PropertyChangingEventHandler)Delegate.Combine(b, value), d);
                }
                while (d != b);
            }
            remove
            {
                PropertyChangingEventHandler b;
                var d = propertyChanging;
                // Uses the same retry loop as add. Removing a handler that is not present leaves
                // the list unchanged and ends the loop on the first pass.
                do
                {
                    b = d;
                    var ev2 = (PropertyChangingEventHandler)Delegate.Remove(b, value);
                    d = System.Threading.Interlocked.CompareExchange(ref propertyChanging, ev2, b);
                }
                while (d != b);
            }
        }

        protected void SetChanging(string prop)
        {
            propertyChanging?.Invoke(this, new PropertyChangingEventArgs(prop));
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While the application is being validated, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (propertyChanging != null)
            {
                //Hack for remove Duplicates event suscriptor
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
            return;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging == null)
                return;

            //Hack for remove Duplicates event suscriptor
            var invocationlist = propertyChanging.GetInvocationList();
            for (int i = 0; i < invocationlist.Length; i++)
            {
                var del = invocationlist[i];
                // The match is on Method only, not Target. Handlers that run the same method on
                // different objects are all removed, not just the one passed in.
                if (del.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
        }

        #endregion INotifyPropertyChanging

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler b, ev2;
                var d = propertyChanged;
                do
                {
                    b = d;
                    ev2 = (PropertyChangedEventHandler)System.Delegate.Combine(b, value);
                    d = System.Threading.Interlocked.CompareExchange(ref propertyChanged, ev2, b);
                }
                while (d != b);
            }
            remove
            {
                PropertyChangedEventHandler b, ev2;
                var d = propertyChanged;
                do
                {
                    b = d;
                    ev2 = (PropertyChangedEventHandler)System.Delegate.Remove(b, value);
                    d = System.Threading.Interlocked.CompareExchange(ref propertyChanged, ev2, b);
                }
                while (d != b);
            }
        }

        protected void SetChanged(string prop)
        {
            // When nothing is subscribed, no event args are allocated.
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (propertyChanged != null)
            {
                //Hack for remove Duplicates event suscriptor
                UnregisterOnPropertyChanged(handler);
            }
            // Runs through the same retry loop as PropertyChanging.
            PropertyChanged += handler;
            return;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null)
                return;

            //Hack for remove Duplicates event suscriptor
            Delegate[] invocationlist = propertyChanged.GetInvocationList();
            for (int i = 0; i < invocationlist.Length; i++)
            {
                Delegate del = invocationlist[i];
                // As with PropertyChanging, every delegate whose method matches is removed,
                // whatever object it is bound to.
                if (del.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }

        #endregion INotifyPropertyChanged

        #region ICloneable

        public object Clone()
        {
            // Values go through the public setters on a new object that has no subscribers, so no
            // events reach anyone. Tag is stripped of "@" again, and Address copies "" when the
            // field is null. SimulationTypeIndex and InUndoRedo are not set.
            var clone = new TagsGridSiemensItem()
            {
                Tag = Tag,
                Address = Address,
                DataTypeIndex = DataTypeIndex,
                Item = Item,
                OldTag = OldTag
            };
            return clone;
        }

        #endregion ICloneable

        #region Public Methods

        /// <summary>
        /// Parses the tag's current comm string and returns true at the first of address, data type
        /// index or simulation type index that differs from this row. Item and tag name are not
        /// compared. The address compare is ordinal and case-sensitive.
        /// </summary>
        public bool hasChangeConfig(ITag tag)
        {
            var uri = new DriverSiemensURI(tag.Comm.ValueString);
            if (!uri.Address.Equals(Address))
                return true;

            var typeIndex = uri.DataTypeIndex;
            if (!typeIndex.Equals(DataTypeIndex))
                return true;

            typeIndex = uri.SimulationTypeIndex;
            if (!typeIndex.Equals(SimulationTypeIndex))
                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            var item = obj as TagsGridSiemensItem;
            if (item == null) return false;

            // Tag and Item do not take part, so rows with different names but the same address and
            // types are equal. The getters return "" for null, so a null address equals an empty
            // one.
            if (!Address.Equals(item.Address)) return false;

            var typeIndex = DataTypeIndex;
            if (!typeIndex.Equals(item.DataTypeIndex)) return false;

            typeIndex = SimulationTypeIndex;
            return typeIndex.Equals(item.SimulationTypeIndex);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Public Methods

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only a call with disposing true marks the object disposed. A call with false changes
            // nothing and can be repeated.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Clearing the fields makes the Tag and Address getters return "" afterwards.
                    // Subscribed handlers stay attached.
                    this._tag = null;
                    this._address = null;
                    this.disposed = true;
                }
            }
        }

        #endregion Dispose
    }
}
