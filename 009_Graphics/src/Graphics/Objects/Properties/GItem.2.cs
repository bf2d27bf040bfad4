/*
 * Holds one entry of a grid's choice list: a header expression, display text, two visibility
 * flags, an id and a position, stored through data-contract serialization. Setters raise
 * PropertyChanging before and PropertyChanged after a value changes, and every event is stored
 * with a lock-free compare-and-swap loop. The Register methods first remove any handler with the
 * same method and then add the new one. After deserialization, FixBrokenItemId repairs the loaded
 * state: it moves the legacy string header into the GExpr, replaces an empty id and copies the
 * header expression into Text. Screen tags are not stored; they are pulled through a supplier
 * delegate each time ScreenTagDic is read.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Logic;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Item for Grid (language item in choice list)
    /// </summary>
    [DataContract(Name = "GItem")]
    public class GItem : INotifyPropertyChanged, INotifyPropertyChanging, IIndexableItem, ICloneable, IComparable
    {
        /// <summary>
        /// Legacy plain-string header, serialized under the name "Header". FixBrokenItemId moves it
        /// into _mHeader.Expression and then nulls it.
        /// </summary>
        [DataMember(Name = "Header")] private string _mHeaderOld;
        /// <summary>
        /// Field initializers are not run when DataContractSerializer creates the object, which is
        /// why FixBrokenItemId replaces a null header and an empty id.
        /// </summary>
        [DataMember(Name = "HeaderNew")] private GExpr _mHeader = new GExpr();
        [DataMember(Name = "ShowTextBox")] private Visibility _mShowTextBox = Visibility.Collapsed;
        /// <summary>
        /// ItemID has no setter, so this id is only generated here or replaced in FixBrokenItemId
        /// when it is Guid.Empty.
        /// </summary>
        [DataMember(Name = "ItemID")] private Guid _mItemId = System.Guid.NewGuid();
        [DataMember(Name = "Text")] private string _mText;
        [DataMember(Name = "LastValidItem")] private string _mLastValidItem;
        [DataMember(Name = "ShowImage")] private Visibility _mShowImage = Visibility.Collapsed;

        public string LastValidItem
        {
            get => _mLastValidItem;
            set => _mLastValidItem = value;
        }

        public Guid ItemID
        {
            get => _mItemId;
        }

        /// <summary>
        /// Supplier for the screen-tag dictionary. It is not a DataMember, so it is not part of the
        /// serialized state.
        /// </summary>
        private GItem.ScreenTags _tags;

        public event ScreenTags getScreenTag
        {
            add
            {
                // Compare-and-swap loop: read the current delegate, build the combined one, and
                // store it only if the field still holds what was read. Otherwise retry, so
                // concurrent subscriptions are not lost.
                ScreenTags read, compare, update;
                do
                {
                    read = _tags;
                    compare = (ScreenTags)Delegate.Combine(read, value);
                    // CompareExchange returns the value it found. If that differs from read,
                    // another thread changed _tags in between and the loop runs again.
                    update = Interlocked.CompareExchange(ref _tags, compare, read);
                } while ((object)update != read);
            }
            remove
            {
                ScreenTags read, compare, update;
                do
                {
                    read = _tags;
                    compare = (ScreenTags)Delegate.Remove(read, value);
                    update = Interlocked.CompareExchange(ref _tags, compare, read);
                } while ((object)update != read);
            }
        }

        private Dictionary<string, string> _dicTags;

        public Dictionary<string, string> ScreenTagDic
        {
            // Invokes the supplier on each read and caches the result. With no supplier, the last
            // cached dictionary is returned, which is null if none was ever fetched. With several
            // suppliers, the multicast call returns only the last one's result.
            get
            {
                if(_tags != null)
                    _dicTags = _tags();
                return _dicTags;
            }
        }

        /// <summary>
        /// Removing first means that registering the same method again replaces the old
        /// subscription instead of adding a second one.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (_tags != null)
            {
                UnregisterGetScreenTag(handler);
            }

            getScreenTag += handler;
        }

        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if(_tags != null)
            {
                Delegate[] handlers = _tags.GetInvocationList();
                for(int index = 0; index < handlers.Length; index++)
                {
                    var d = handlers[index];
                    // Matches on Method only, ignoring the target. For example, handlers for
                    // method M on objects A and B are both removed when M on C is passed.
                    if(d.Method == handler.Method)
                    {
                        getScreenTag -= (ScreenTags)d;
                    }
                }
            }
        }
        /// <summary>
        /// Configures the new header. FixBrokenItemId sets the same flags after deserialization,
        /// but sets HasLanguage only outside runtime.
        /// </summary>
        public GItem()
        {
            Header.AddressesITag = false;
            Header.HasLanguage = true;
            Header.DisabledLanguageAlwaysExpression = true;
        }

        public GExpr Header
        {
            set
            {
                // An equal value raises no events. Otherwise Changing is raised before the store
                // and Changed after it.
                if (_mHeader == value)
                    return;

                SetChanging("Header");
                _mHeader = value;
                SetChanged("Header");
            }

            get => _mHeader;
        }

        public string HeaderOld
        {
            set
            {
                if (_mHeaderOld == value)
                    return;

                // Raises events under the name "Header", so listeners see a legacy-header change
                // as a Header change.
                SetChanging("Header");
                _mHeaderOld = value;
                SetChanged("Header");
            }

            get => _mHeaderOld;
        }

        public Visibility ShowTextBox
        {
            get => _mShowTextBox;
            // Always raises PropertyChanged, even when the value is unchanged, and never raises
            // PropertyChanging.
            set
            {
                _mShowTextBox = value;
                SetChanged("ShowTextBox");
            }
        }

        public string Text
        {
            set
            {
                if (_mText == value)
                    return;

                SetChanging("Text");
                _mText = value;
                SetChanged("Text");
            }

            get => _mText;
        }

        public Visibility ShowImage
        {
            get => _mShowImage;
            // Like ShowTextBox, this setter raises only PropertyChanged, and does so
            // unconditionally.
            set
            {
                _mShowImage = value;
                SetChanged("ShowImage");
            }
        }

        /// <summary>
        /// Compares the header through GExpr.CompareTo, then Text, Index and both visibilities.
        /// ItemID and LastValidItem are ignored, so items with different ids can be equal. A null
        /// argument throws on item.Header.
        /// </summary>
        public bool IsEquals(GItem item)
        {
            if (Header.CompareTo(item.Header) != 0)
                return false;

            if (Text != item.Text)
                return false;

            if (Index != item.Index)
                return false;

            if (ShowImage != item.ShowImage)
                return false;

            if (ShowTextBox != item.ShowTextBox)
                return false;

            return true;
        }

        [field: NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Событие, сигнализирующее об изменении объекта
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler onPropertyChangedEventHandler,
                    oldOnPropertyChangedEventHandler = _propertyChanged,
                    toChange = null;
                do
                {
                    // Same compare-and-swap pattern as getScreenTag. The value returned by
                    // CompareExchange becomes the next attempt's snapshot instead of re-reading
                    // the field.
                    onPropertyChangedEventHandler = oldOnPropertyChangedEventHandler;
                    toChange = (PropertyChangedEventHandler)Delegate.Combine(onPropertyChangedEventHandler, value);
                    oldOnPropertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, toChange,
                        onPropertyChangedEventHandler);
                } while (!ReferenceEquals(oldOnPropertyChangedEventHandler, onPropertyChangedEventHandler));

            }
            remove
            {
                PropertyChangedEventHandler onPropertyChangedEventHandler,
                    oldOnPropertyChangedEventHandler = _propertyChanged,
                    toRemove = null;
                do
                {
                    onPropertyChangedEventHandler = oldOnPropertyChangedEventHandler;
                    toRemove = (PropertyChangedEventHandler)Delegate.Remove(onPropertyChangedEventHandler, value);
                    oldOnPropertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, toRemove,
                        onPropertyChangedEventHandler);
                } while (!ReferenceEquals(oldOnPropertyChangedEventHandler, onPropertyChangedEventHandler));
            }

        }

        /// <summary>
        /// Вызывает событие изменения объекта
        /// </summary>
        /// <param name="name"></param>
        protected void SetChanged(string name)
        {
            // Does nothing when there are no subscribers.
            if (_propertyChanged == null)
                return;
            _propertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Подключает обработчик к событию изменения объекта 
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
                return;

            // Removes any handler with the same method first, so a repeated registration does not
            // fire twice.
            if (_propertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }

            PropertyChanged += handler;
        }

        /// <summary>
        /// Отключает обработчик от события изменения объекта
        /// </summary>
        /// <param name="handler"></param>

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChanged == null) return;
            // The invocation list is a snapshot, so removing entries inside the loop does not
            // disturb the iteration.
            Delegate[] invocationList = _propertyChanged.GetInvocationList();
            for (int index = 0; index < invocationList.Length; ++index)
            {
                Delegate @delegate = invocationList[index];
                // Matches on Method only, so handlers of the same method bound to other objects
                // are removed too.
                if (@delegate.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }

        #region NotifyPropertyChanging
        [field: NonSerialized] private PropertyChangingEventHandler _propertyChanging;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler onPropertyChangingEventHandler,
                    oldOnPropertyChangingEventHandler = _propertyChanging,
                    toChange = null;
                do
                {
                    onPropertyChangingEventHandler = oldOnPropertyChangingEventHandler;
                    toChange = (PropertyChangingEventHandler)Delegate.Combine(onPropertyChangingEventHandler, value);
                    oldOnPropertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, toChange,
                        onPropertyChangingEventHandler);
                } while (!ReferenceEquals(oldOnPropertyChangingEventHandler, onPropertyChangingEventHandler));

            }
            remove
            {
                PropertyChangingEventHandler onPropertyChangingEventHandler,
                    oldOnPropertyChangingEventHandler = _propertyChanging,
                    toRemove = null;
                do
                {
                    onPropertyChangingEventHandler = oldOnPropertyChangingEventHandler;
                    toRemove = (PropertyChangingEventHandler)Delegate.Remove(onPropertyChangingEventHandler, value);
                    oldOnPropertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, toRemove,
                        onPropertyChangingEventHandler);
                } while (!ReferenceEquals(oldOnPropertyChangingEventHandler, onPropertyChangingEventHandler));
            }

        }


        protected void SetChanging(string name)
        {
            // Does nothing when there are no subscribers.
            if (_propertyChanging == null)
                return;
            _propertyChanging.Invoke(this, new PropertyChangingEventArgs(name));
        }


        /// <summary>
        /// Подключает обработчик к событию изменения объекта 
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same validation-mode guard and replace-on-register behaviour as
            // RegisterOnPropertyChanged.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (_propertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }

            PropertyChanging += handler;
        }

        /// <summary>
        /// Отключает обработчик от события изменения объекта
        /// </summary>
        /// <param name="handler"></param>

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging == null)
                return;

            Delegate[] invocationList = _propertyChanging.GetInvocationList();

            for (int index = 0; index < invocationList.Length; ++index)
            {
                Delegate @delegate = invocationList[index];
                // Matches on Method only, as in UnregisterOnPropertyChanged.
                if (@delegate.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }
        }
        #endregion
        /// <summary>
        /// -1 marks an item with no position yet. The field is not a DataMember, so it is not
        /// carried through data-contract serialization.
        /// </summary>
        private int _index = -1;
        public int Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        /// Clone group item
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // CreateInstance(GetType()) makes a subclass clone as its own type and runs the
            // constructor, so the clone gets a new ItemID. ShowImage, screen-tag suppliers and
            // event handlers are not copied.
            object instance = System.Activator.CreateInstance(GetType());
            (instance as GItem).Header = Header.Clone() as GExpr;
            (instance as GItem).Text = Text;
            (instance as GItem).Index = Index;
            (instance as GItem).ShowTextBox = ShowTextBox;
            (instance as GItem).LastValidItem = LastValidItem;

            // The Header is a GExpr clone, while the strings and value fields are assigned
            // directly.
            return instance;
        }

        /// <summary>
        /// Returns only 0 or 1, never a negative value, so it reports equality but gives no usable
        /// sort order. A null or non-GItem argument gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            GItem item = obj as GItem;

            if (item == null)
                return 1;

            if (item.IsEquals(this))
                return 0;
            return 1;
        }

        #region FixBrokenItemID

        /// <summary>
        /// Runs after deserialization to bring loaded data to the current shape.
        /// </summary>
        [OnDeserialized()]
        private void FixBrokenItemId(StreamingContext context)
        {
            if (_mItemId == System.Guid.Empty)
            {
                _mItemId = System.Guid.NewGuid();
            }

            if (_mHeader == null)
            {
                _mHeader = new GExpr();
            }

            _mHeader.DisabledLanguageAlwaysExpression = true;

            // For example, old data with Header "Yes" gets Expression "Yes", and HeaderOld is
            // cleared so the migration does not repeat.
            if (_mHeaderOld != null)
            {
                _mHeader.Expression = _mHeaderOld;
                _mHeaderOld = null;
            }

            _mHeader.AddressesITag = false;

            // Language support is switched on only outside runtime, for the header and for its
            // LogicalExpr when one exists.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                _mHeader.HasLanguage = true;

                if (_mHeader.LogicalExpr != null)
                {
                    _mHeader.LogicalExpr.HasLanguage = true;
                }
            }

            // After loading, Text always equals the header expression, including null when the
            // expression is null.
            if (_mText == null || _mText != _mHeader.Expression)
            {
                _mText = _mHeader.Expression;
            }

            // Normalizes a missing LastValidItem to an empty string.
            if (_mLastValidItem == null)
            {
                _mLastValidItem = "";
            }

            // Goes through the property setter, so a visible image is reset to Collapsed and
            // PropertyChanged is raised if a subscriber exists.
            if (ShowImage == Visibility.Visible)
            {
                ShowImage = Visibility.Collapsed;
            }
        }

        #endregion
        #region IDisposable

        /// <summary>
        /// Releases the header through Dispose(true). SuppressFinalize prevents a finalizer from
        /// running afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated calls do nothing.
            if (_disposed)
                return;

            if (disposing)
            {
                // After this, Header is null, so members that use it, such as IsEquals and Clone,
                // would throw.
                _mHeader = null;
            }
            _disposed = true;
        }

        bool _disposed = false;
        #endregion

        /// <summary>
        /// Signature of the supplier whose dictionary ScreenTagDic returns.
        /// </summary>
        public delegate Dictionary<string, string> ScreenTags();
    }
}
