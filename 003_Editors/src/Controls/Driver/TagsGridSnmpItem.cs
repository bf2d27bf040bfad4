/*
 * Holds one SNMP tag row for an editor grid: the tag name plus fields parsed from a communication
 * URI by DriverSnmpURI. Each setter ignores an unchanged value, raises PropertyChanging only when
 * not in undo/redo, and then raises PropertyChanged, so handlers attached through the Register
 * methods can record and replay edits. hasChangeConfig compares the stored fields with a tag's
 * current URI, Equals compares rows by value, Clone copies a row, and Dispose clears its strings.
 */
using System;
using System.ComponentModel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Helpers.Drivers;

namespace Editors.Controls.Driver
{
    public class TagsGridSnmpItem : IDriverItem, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable
    {
        protected string _tag;
        protected string _version;
        protected bool _trap;
        protected string _type;
        protected string _typeTrap;
        protected string _oid;
        protected string _item;
        /// <summary>
        /// Name the tag had before its first rename outside undo/redo; later renames do not
        /// overwrite it until OldTag is cleared.
        /// </summary>
        private string _oldTag;
        /// <summary>
        /// While true, setters skip PropertyChanging but still raise PropertyChanged, so replayed
        /// values update bindings without being recorded as new edits.
        /// </summary>
        protected bool _inUndoRedo;

        public TagsGridSnmpItem()
        {

        }
        /// <summary>
        /// Parses commURI once and copies each part into its field; the tag name is passed
        /// separately because it is not read from the URI.
        /// </summary>
        public TagsGridSnmpItem(string commURI, string tagName)
        {
            IDriverSnmpURI uri = new DriverSnmpURI(commURI);

            _tag = tagName;
            _version = uri.Version;
            _trap = uri.Trap;
            _type = uri.Type;
            _typeTrap = uri.TypeTrap;
            _oid = uri.Oid;
            _item = uri.Item;
            
        }
        public string Tag
        {
            get { return _tag != null ? _tag : ""; }
            set
            {
                // Drops one leading '@', so "@Pump1" is stored as "Pump1"; a null value throws
                // here before any comparison.
                if (value.StartsWith('@'.ToString()))
                    value = value.Substring(1);
                if (_tag != value)
                {
                    if (!_inUndoRedo)
                    {
                        SetChanging("Tag");
                        // Only the first recorded rename saves the old name: renaming A to B and
                        // then to C leaves OldTag as "A".
                        if (string.IsNullOrEmpty(_oldTag))
                            _oldTag = _tag;
                    }
                    _tag = value;
                    SetChanged("Tag");
                }
            }
        }
        public string Version
        {
            get { return _version != null ? _version : ""; }
            set
            {
                if (_version != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Version");
                    _version = value;
                    SetChanged("Version");
                }
            }
        }
        public bool Trap
        {
            get { return _trap; }
            set
            {
                if (_trap != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Trap");
                    _trap = value;
                    SetChanged("Trap");
                }
            }
        }
        public string Type
        {
            get { return _type != null ? _type : ""; }
            set
            {
                if (_type != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Type");
                    _type = value;
                    SetChanged("Type");
                }
            }
        }
        public string TypeTrap
        {
            get { return _typeTrap != null ? _typeTrap : ""; }
            set
            {
                if (_typeTrap != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("TypeTrap");
                    _typeTrap = value;
                    SetChanged("TypeTrap");
                }
            }
        }
        public string Oid
        {
            get { return _oid != null ? _oid : ""; }
            set
            {
                if (_oid != value)
                {
                    if (!_inUndoRedo)
                        SetChanging("Oid");
                    _oid = value;
                    SetChanged("Oid");
                }
            }
        }
        /// <summary>
        /// Unlike the other string getters, this one returns null when no item is set rather than
        /// "".
        /// </summary>
        public string Item
        {
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    // The changing and changed notifications both name "Item", so listeners keyed
                    // on the property name see one name for this setter.
                    if (!_inUndoRedo)
                        SetChanging("Item");
                    _item = value;
                    SetChanged("Item");
                }
            }
        }
       
        /// <summary>
        /// Setting this to null or "" lets the next rename outside undo/redo record a fresh old
        /// name.
        /// </summary>
        public string OldTag { get => _oldTag; set => _oldTag = value; }
        public bool InUndoRedo { get => _inUndoRedo; set { _inUndoRedo = value; } }

        #region Undo-Redo

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null) PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is true; otherwise it removes
        /// any existing handler with the same method first, so registering twice leaves a single
        /// subscription.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;
            // GetInvocationList returns a copy, so removing delegates inside the loop is allowed;
            // matching uses Method only, so every handler built from that method is removed,
            // whatever its target.
            foreach (var d in PropertyChanging.GetInvocationList())
                if (d.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)d;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Follows the same rules as RegisterOnPropertyChanging: it is skipped during validation,
        /// and any existing handler with the same method is replaced.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;
            foreach (var d in PropertyChanged.GetInvocationList())
                if (d.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)d;
        }

        #endregion

        /// <summary>
        /// OldTag is assigned after Tag because the Tag setter on the new object stores its
        /// previous null name in OldTag; the later assignment overwrites that with the source's
        /// value.
        /// </summary>
        public object Clone() 
        {
            // Setters run during the copy, but the new object has no subscribers yet, so nothing
            // is notified.
            return new TagsGridSnmpItem
            {
                Tag = Tag,
                Version = Version,
                Trap = Trap,
                Type = Type,
                TypeTrap = TypeTrap,
                Oid = Oid,
                Item = Item,
                OldTag = OldTag
            };
        }

        /// <summary>
        /// Returns true at the first of Version, Trap, Type, TypeTrap or Oid that differs from the
        /// tag's current URI; Tag and Item are not compared. For example, a URI whose version
        /// differs from Version returns true at once.
        /// </summary>
        public bool hasChangeConfig(ITag tag)
        {
            IDriverSnmpURI uri = new DriverSnmpURI(tag.Comm.ValueString);
            if (!uri.Version.Equals(Version))
                return true;
            // Trap is a bool, so Equals compares by value.
            var trap = uri.Trap;
            if (!trap.Equals(Trap))
                return true;
            if (!uri.Type.Equals(Type))
                return true;
            if (!uri.TypeTrap.Equals(TypeTrap))
                return true;
            if (!uri.Oid.Equals(Oid))
                return true;

            return false;
        }

        #region Equatable

        /// <summary>
        /// Each nested if must hold for the final Oid comparison to be reached; any mismatch or a
        /// non-TagsGridSnmpItem argument falls through to false. Item and OldTag are not part of
        /// equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            TagsGridSnmpItem sim = obj as TagsGridSnmpItem;
            {
                if (sim != null)
                {
                    if (Tag.Equals(sim.Tag))
                    if (Version.Equals(sim.Version))
                    if (Trap.Equals(sim.Trap))
                    if (Type.Equals(sim.Type))
                    if (TypeTrap.Equals(sim.TypeTrap))
                    return Oid.Equals(sim.Oid);
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;

        /// <summary>
        /// _disposed makes repeat calls do nothing. Clearing the fields makes the string getters
        /// return "" afterwards, while Trap, Item and OldTag keep their values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                _tag = null;
                _version = null;
                _type = null;
                _typeTrap = null;
                _oid = null;
            }
            _disposed = true;
        }

        #endregion
    }
}
