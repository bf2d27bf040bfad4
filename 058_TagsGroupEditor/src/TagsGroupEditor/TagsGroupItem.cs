/*
 * Holds one tag entry of a tag group as a bindable item with a name, an index and a pop flag, and
 * raises change notifications for it. Setting TagName strips a leading "@", asks
 * ValidateTagNameEvent subscribers whether the name is acceptable and shows a duplicate warning if
 * not, and raises RemoveItemEvent instead of storing an empty name. HasError re-checks the stored
 * name on each read, and TagDocument looks the tag up through TagManager and climbs its parents.
 * Each event has Register and Unregister helpers that drop entries with the same method and target
 * before adding, so repeated registration keeps a single entry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;

namespace TagsGroupEditor
{
    public partial class TagsGroupItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IReferencedObject, IDisposable
    {
        #region Fields
        /// <summary>
        /// Backing flag that HasError returns as stored only while TagName is empty; otherwise each
        /// read overwrites it.
        /// </summary>
        private bool _hasError = false;
        private string _name = "";
        /// <summary>
        /// Starts at -1 until Index is assigned; Clone and Equals carry and compare it.
        /// </summary>
        private int _idx = -1;
        private bool _canPop = true;
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event RemoveItemHandler RemoveItemEvent;
        private bool disposedValue = false;
        #endregion

        #region Constructors
        public TagsGroupItem() { }
        public TagsGroupItem(string name)
        {
            _name = name;
        }
        #endregion

        #region Properties
        /// <summary>
        /// This property indicates if the current tag has errors
        /// </summary>
        public bool HasError
        {
            get
            {
                // With no name there is nothing to validate, so the stored flag (from the setter
                // or Clone) is returned unchanged.
                if (string.IsNullOrEmpty(TagName))
                {
                    return this._hasError;
                }
                else
                {
                    // The stored name has no "@", so it is added back before validation, and the
                    // result is cached into _hasError on every read.
                    this._hasError = !Editors.Controls.Validation.TagsValidationRules.ValidateTag("@" + TagName, true);
                }
                return _hasError;
            }
            set
            {
                this._hasError = value;
            }
        }
        /// <summary>
        /// Nome do tag
        /// </summary>
        public string TagName
        {
            get
            {
                return this._name;
            }
            set
            {
                // Only one leading "@" is removed: "@Pump1" and "Pump1" both store "Pump1", so
                // assigning either when the name is already "Pump1" changes nothing.
                if (value.StartsWith("@"))
                {
                    value = value.Substring(1);
                }
                if (_name != value)
                {
                    // Validation runs before the empty check, so handlers may receive an empty
                    // string. With several subscribers, only the return value of the last one
                    // invoked decides.
                    if (ValidateTagNameEvent != null)
                    {
                        if (ValidateTagNameEvent(value) == false)
                        {
                            // On rejection the old name is kept and no change events fire, so a
                            // bound view still shows the old value once it refreshes.
                            CustomMessageBox.Show(string.Format(StringTable.TagsGroup_Error_TagDuplicate, value), StringTable.TagsGroup_Caption_TagDuplicate, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            return;
                        }  
                    }
                    // Clearing a name (for example assigning "@" to an item named "Pump1", which
                    // strips to "") is treated as a request to remove the item, and the old name
                    // stays in _name.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (RemoveItemEvent != null)
                            RemoveItemEvent(this);
                        return;
                    }
                    // Changing fires before the field is updated and Changed after it. TagDocument
                    // and HasError are also announced because both are computed from _name.
                    NotifyPropertyChanging("TagName");
                    _name = value;
                    NotifyPropertyChanged("TagName");
                    NotifyPropertyChanged("TagDocument");
                    NotifyPropertyChanged("HasError");
                }
            }
        }
        /// <summary>
        /// Caminho de localização do Tag, no documento de definição de tags
        /// </summary>
        public string TagDocument
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return "";
                }
                // A name that TagManager cannot resolve yields an empty path rather than an error.
                ITag tag = TagManager.GetITag(_name);
                if (tag == null)
                {
                    return "";
                }
                // Climbs to the topmost ancestor and returns its name: for a tag under B under R,
                // where R has no parent, the loop moves from B to R and returns R.Name. A tag with
                // no parent gives "".
                var parent = tag.GetParent();
                while (parent != null)
                {
                    if (parent.GetParent() == null)
                    {
                        return parent.Name;
                    }
                    parent = parent.GetParent();
                }
                return "";
            }
        }
        public int Index
        {
            get { return _idx; }
            set { _idx = value; }
        }
        public bool CanPop
        {
            get
            {
                return _canPop;
            }
            set
            {
                _canPop = value;
            }
        }
        #endregion

        #region Event Handlers
        #region PropertyChanged Event Handler
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Registering first removes any handler with the same method and target, so subscribing
        /// twice leaves a single entry.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                // The removal is skipped when there are no subscribers, since there is nothing to
                // match.
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
            {
                return;
            }
            // Iterates over a snapshot of the invocation list, so removing entries inside the loop
            // does not disturb it, and every matching entry is removed, not just the first.
            Delegate[] dels = this.PropertyChanged.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                var del = dels[i];
                // Matching is by method and target, so handlers from other instances of the same
                // class that use the same method are kept.
                if (del.Method == handler.Method && del.Target == handler.Target)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }
        #endregion

        #region PropertyChanging Event Handler
        private void NotifyPropertyChanging(string name)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging == null)
            {
                return;
            }
            Delegate[] dels = this.PropertyChanging.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                var del = dels[i];
                if (del.Method == handler.Method && del.Target == handler.Target)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
        }
        #endregion

        /// <summary>
        /// The reference is built from the stored name, which never carries the leading "@".
        /// </summary>
        public EditorReference GetEditorReference()
        {
            return new TagsGroupEditorReference(this.TagName);
        }

        #region RemoveItemEvent Event Handler
        public void RegisterRemoveItem(RemoveItemHandler handler)
        {
            if (RemoveItemEvent != null)
            {
                UnregisterRemoveItem(handler);
            }
            RemoveItemEvent += handler;
        }
        public void UnregisterRemoveItem(RemoveItemHandler handler)
        {
            if (this.RemoveItemEvent == null)
            {
                return;
            }
            Delegate[] dels = this.RemoveItemEvent.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                var del = dels[i];
                if (del.Method == handler.Method && del.Target == handler.Target)
                {
                    RemoveItemEvent -= (RemoveItemHandler)del;
                }
            }
        }
        #endregion

        #region ValidateTagNameEvent Event Handler
        public event ValidateTagNameHandler ValidateTagNameEvent;
        public void RegisterValidateTagName(ValidateTagNameHandler handler)
        {
            if (ValidateTagNameEvent != null)
            {
                UnregisterValidateTagName(handler);
            }
            ValidateTagNameEvent += handler;
        }
        public void UnregisterValidateTagName(ValidateTagNameHandler handler)
        {
            if (this.ValidateTagNameEvent == null)
            {
                return;
            }
            Delegate[] dels = this.ValidateTagNameEvent.GetInvocationList();
            for (int i = 0; i < dels.Length; i++)
            {
                var del = dels[i];
                if (del.Method == handler.Method && del.Target == handler.Target)
                {
                    ValidateTagNameEvent -= (ValidateTagNameHandler)del;
                }
            }
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// The copy gets the name, index, CanPop and the error flag as stored. Subscribers are not
        /// carried over, and _name is set directly so the setter's checks and events are skipped.
        /// </summary>
        public object Clone()
        {
            // Index goes through its property, which only stores the value, so the copy is
            // identical to assigning _idx.
            return new TagsGroupItem()
            {
                _name = _name, Index = Index, _canPop = _canPop, _hasError = _hasError
            };
        }
        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is TagsGroupItem)
            {
                var item = obj as TagsGroupItem;
                // The names are compared only when both are non-null; if either is null the result
                // rests on CanPop, HasError and Index alone.
                if (TagName != null && item.TagName != null && !TagName.Equals(item.TagName))
                {
                    return false;
                }
                // HasError is read through its getter, so comparing two named items re-validates
                // both names and updates their cached flags.
                return CanPop.Equals(item.CanPop) &&
                    HasError.Equals(item.HasError) &&
                    Index.Equals(item.Index);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #region IDisposable Members
        public void Dispose()
        {
            // Finalization is suppressed after the managed cleanup so the object is not queued for
            // a finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing after the first. The name is
            // cleared only when called with disposing true, and the flag is set in both cases.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    _name = null;
                }
                this.disposedValue = true;
            }
        }

        #endregion
    }
}
