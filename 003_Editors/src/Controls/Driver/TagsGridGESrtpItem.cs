/*
 * Holds one editable grid row for a tag whose settings come from a driver communication URI
 * string. The constructor parses that string with DriverGESrtpURI into TagName, DataFormatIndex,
 * SimulationTypeIndex and Item. Each setter raises PropertyChanging before a change, unless
 * InUndoRedo is set, and raises PropertyChanged after it. The Tag setter also remembers the value
 * held before the first edit in OldTag. hasChangeConfig and Equals compare the same three parsed
 * fields, so Tag and Item take no part in either comparison.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;

namespace Editors.Controls.Driver
{
    public class TagsGridGESrtpItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
    {
        protected string _tag;
        protected string _tagName;
        protected int _dataFormatIndex;
        protected int _simulationTypeIndex;
        protected string _item;
        /// <summary>
        /// Holds the Tag value seen before the first edit made outside undo/redo. OldTag reads and
        /// writes it without raising any notification.
        /// </summary>
        private String _tempTag = null;

        /// <summary>
        /// While true, setters skip PropertyChanging and skip the OldTag capture. They still assign
        /// the value and still raise PropertyChanged.
        /// </summary>
        protected bool _inUndoRedo = false;
        #region INotifyPropertyChanging Members

        private PropertyChangingEventHandler _propertyChangingEvent;

        #endregion

        public TagsGridGESrtpItem() { }

        /// <summary>
        /// The second argument becomes Tag, not TagName. TagName is read from the parsed URI, so
        /// the two can differ.
        /// </summary>
        public TagsGridGESrtpItem(string commURI, string tagName)
        {
            _tag = tagName;
            IDriverGESrtpURI uri = new DriverGESrtpURI(commURI);

            _tagName = uri.TagName;
            _dataFormatIndex = uri.DataFormatIndex;
            _simulationTypeIndex = uri.SimulationTypeIndex;
            _item = uri.Item;
        }

        #region ITagsGridItem Members

        public string Tag
        {
            get
            {
                if (_tag != null)
                    return _tag;
                else
                    return "";
            }
            set
            {
                // Drops one leading "@", so "@Pump1" is stored as "Pump1". A null value throws
                // here because StartsWith is called on it.
                if (value.StartsWith("@"))
                    value = value.Substring(1);
                if (_tag != value)
                {
                    if (!_inUndoRedo)
                    {
                        SetChanging("Tag");
                        // Only the earliest value is kept. Edits "A" to "B" to "C" leave OldTag as
                        // "A". If the field was null, _tempTag stays null and the next edit
                        // captures again.
                        if (string.IsNullOrEmpty(_tempTag))
                            _tempTag = _tag;
                    }
                    _tag = value;

                    // Raised even during undo/redo, so bound views refresh when values are
                    // replayed.
                    SetChanged("Tag");
                }
            }
        }

        public string TagName
        {
            get
            {
                if (_tagName != null)
                    return _tagName;
                else
                    return "";
            }
            set
            {
                // Compares the raw field, not the getter. Setting "" on a null field counts as a
                // change and raises both events.
                if (_tagName != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("TagName");
                    _tagName = value;
                    SetChanged("TagName");
                }
            }
        }

        public int DataFormatIndex
        {
            get { return _dataFormatIndex; }
            set
            {
                if (_dataFormatIndex != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("DataFormatIndex");
                    _dataFormatIndex = value;
                    SetChanged("DataFormatIndex");
                }
            }
        }

        public int SimulationTypeIndex
        {
            get { return _simulationTypeIndex; }
            set
            {
                if (_simulationTypeIndex != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("SimulationTypeIndex");
                    _simulationTypeIndex = value;
                    SetChanged("SimulationTypeIndex");
                }
            }
        }

        public string Item
        {
            // Unlike Tag and TagName, a null field is returned as null, not "".
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Item");
                    _item = value;
                    SetChanged("Item");
                }
            }
        }

        public string OldTag
        {
            get { return _tempTag; }
            set { _tempTag = value; }
        }

        /// <summary>
        /// Callers set this around replaying values so the replay is not recorded as a fresh
        /// change.
        /// </summary>
        public bool InUndoRedo
        {
            get { return _inUndoRedo; }
            set { _inUndoRedo = value; }
        }
        #endregion


        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Adds the handler without a lock. It combines with the current delegate and swaps
                // it in only if the field is still unchanged, else it retries with the newer
                // value.
                PropertyChangingEventHandler handler = _propertyChangingEvent;
                PropertyChangingEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)
                        Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChangingEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                // Same compare-and-swap retry loop as add, using Delegate.Remove instead of
                // Combine.
                PropertyChangingEventHandler handler = _propertyChangingEvent;
                PropertyChangingEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)
                        Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChangingEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        protected void SetChanging(string prop)
        {
            // Invokes every subscribed handler with the property name, or does nothing when there
            // are none.
            if (_propertyChangingEvent != null)
                _propertyChangingEvent(this, new PropertyChangingEventArgs(prop));
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, registration is skipped and no
            // handler is attached.
            if (LogicalCompiler.ValidatingApplication)
                return;
            // Removes earlier subscriptions of the same method first, so repeated registration
            // leaves one delegate for that method.
            if (_propertyChangingEvent != null)
                UnregisterOnPropertyChanging(handler);

            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChangingEvent != null)
            {
                Delegate[] dels = _propertyChangingEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++)
                {
                    Delegate del = dels[i];

                    // Matches on Method only, ignoring the delegate's target. The same method
                    // bound to another object is removed too.
                    if (del.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)del;

                }
            }
        }
        #endregion


        #region INotifyPropertyChanged Members
        /// <summary>
        /// Backing delegate for PropertyChanged, replaced atomically by the accessors below.
        /// </summary>
        private PropertyChangedEventHandler _changedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Same lock-free combine-and-swap loop as the PropertyChanging accessor.
                PropertyChangedEventHandler handler = _changedEvent;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)
                       Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _changedEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler = _changedEvent;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)
                        Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _changedEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Invokes every PropertyChanged subscriber with the property name, or does nothing when
        /// there are none.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (_changedEvent != null)
                _changedEvent(this, new PropertyChangedEventArgs(prop));
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            // Same as the PropertyChanging variant: earlier delegates with the same method are
            // dropped before the handler is added.
            if (_changedEvent != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_changedEvent != null)
            {
                Delegate[] dels = _changedEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++)
                {
                    Delegate del = dels[i];

                    // As above, the match uses Method alone, so one handler method is removed
                    // whatever its target.
                    if (del.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The copy starts with no subscribers, so its setters raise nothing. Null Tag and TagName
        /// become "" through the getters. InUndoRedo is not copied.
        /// </summary>
        public object Clone()
        {
            TagsGridGESrtpItem newItem = new TagsGridGESrtpItem();

            newItem.Tag = this.Tag;
            newItem.TagName = this.TagName;
            newItem.DataFormatIndex = this.DataFormatIndex;
            newItem.SimulationTypeIndex = this.SimulationTypeIndex;
            newItem.Item = this.Item;
            // Assigned last because the Tag setter above stores the copy's prior null tag into
            // _tempTag. This line replaces that with the source's OldTag.
            newItem.OldTag = this.OldTag;

            return newItem;
        }
        #endregion

        #region ITagsGridItem Members

        /// <summary>
        /// Parses the tag's Comm string and returns true at the first difference in TagName,
        /// DataFormatIndex or SimulationTypeIndex. Item and Tag are not compared.
        /// </summary>
        public bool hasChangeConfig(ITag tag)
        {
            int type;
            IDriverGESrtpURI srtpUri = new DriverGESrtpURI(tag.Comm.ValueString);

            if (!srtpUri.TagName.Equals(this.TagName)) return true;
            type = srtpUri.DataFormatIndex;
            if (!type.Equals(this.DataFormatIndex)) return true;
            type = srtpUri.SimulationTypeIndex;
            if (!type.Equals(this.SimulationTypeIndex)) return true;

            return false;

        }

        #endregion
        /// <summary>
        /// Equal when both are this type and TagName and both indexes match. Tag, Item and OldTag
        /// are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            int type;
            TagsGridGESrtpItem item = obj as TagsGridGESrtpItem;
            if (item == null) return false;

            if (!TagName.Equals(item.TagName)) return false;

            type = DataFormatIndex;
            if (!type.Equals(item.DataFormatIndex)) return false;

            type = SimulationTypeIndex;
            return type.Equals(item.SimulationTypeIndex);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IDisposable Members

        /// <summary>
        /// Runs the cleanup once, then tells the garbage collector not to finalize this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool disposed = false;

        /// <summary>
        /// Only a call with disposing true clears the fields and sets the flag, so calls with false
        /// can repeat. After clearing, Tag and TagName read as "". Subscribers stay attached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Don't dispose more than once
            if (disposed)
                return;

            if (disposing)
            {
                _tag = null;
                _tagName = null;

                disposed = true;
            }
        }
        #endregion
    }
}
