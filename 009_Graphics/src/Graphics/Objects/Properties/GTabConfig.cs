/*
 * Holds the ordered list of GTabItem column entries that is edited as one property, along with UI
 * selection state. It turns changes inside that list into PropertyChanging and PropertyChanged
 * notifications named ColumnsFields. SetNotificationChanges is the switch: with true it hooks
 * every item and the collection so that item edits and collection changes are forwarded, and with
 * false it unhooks them; the constructor starts in the off state. Replacing the list through the
 * ColumnsFields setter turns forwarding off on the old list, swaps it in, and restores the earlier
 * state on the new one. SetColumnsFields and SetValue instead hand the new list to SetCollection
 * on the existing collection object. Equality, CompareTo, HasError and Validate all walk the list
 * in order, and Dispose unhooks and disposes each item before dropping the list.
 */
namespace Graphics.Objects.Properties
{
    /// <summary>
    /// GTabConfig class
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "GTabConfig", Namespace = "Graphics.Objects.Properties")]
    public partial class GTabConfig : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, System.ICloneable, System.IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, IDragDropProperty, System.IDisposable, Kernel.Helpers.ITooltip
    {
        #region Atributos Privados

        /// <summary>
        /// Only this field carries a DataMember, so under the DataContract serializer the column
        /// list is the only state in the serialized form; selection, owner and flags are not
        /// written.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ColumnsFields")]
        private WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem> columnsFields;
        /// <summary>
        /// Gate for forwarding: set only by SetNotificationChanges and read by the collection
        /// handlers, so child changes reach this object's listeners only while it is true.
        /// </summary>
        private bool subscribedEvents;
        /// <summary>
        /// When true, the ColumnsFields setter skips its PropertyChanging notification while still
        /// raising PropertyChanged.
        /// </summary>
        private bool inUndoRedo;
        private string owner;
        private GTabItem selectedItem;
        /// <summary>
        /// Starts at 0, so GroupBoxVisibility reports Visible until something sets -1.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Backing delegates for the two events; written only through the compare-and-swap
        /// accessors below and read by SetChanged and SetChanging.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        private System.ComponentModel.PropertyChangingEventHandler propertyChanging;
        /// <summary>
        /// Starts true in the constructor and raises a notification only when the value actually
        /// flips.
        /// </summary>
        private bool isCommonPropertyEqual;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the tooltip tab config.
        /// </summary>
        /// <value>
        /// The tooltip tab config.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        public string TooltipTabConfig
        {
            get
            {
                // Returns null rather than an empty string when tooltips are turned off in project
                // settings, so a bound tooltip gets no content.
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                {
                    return null;
                }

                return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_TabConfig;
            }
        }

        /// <summary>
        /// Gets or sets the in undo redo.
        /// </summary>
        /// <value>
        /// The in undo redo.
        /// </value>
        public bool InUndoRedo { get => inUndoRedo; set => inUndoRedo = value; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GTabConfig"/> class.
        /// </summary>
        public GTabConfig()
        {
            // The collection is created before SetNotificationChanges runs, because that method
            // iterates it and attaches handlers to it.
            columnsFields = new WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem>();
            // Non-null from the start, so the SelectedItem getter's fallback to the first column
            // only applies after the selection is set to null.
            selectedItem = new GTabItem();
            isCommonPropertyEqual = true;
            // Starts with forwarding off: the empty list has no items to unhook, the
            // collection-changed handler is detached, and only the gated property-changing
            // forwarder is attached.
            SetNotificationChanges(false);
        }

        #region IGraphicProperty Members

        /// <summary>
        /// Sets the notification changes.
        /// </summary>
        /// <param name="subscribed">
        /// if set to <c>true</c> [subscribed].
        /// </param>
        public void SetNotificationChanges(System.Boolean subscribed)
        {
            // The flag is stored first; OnColumnsFieldsPropertyChanging and
            // OnColumnsFieldsCollectionChanged read it later to decide whether to forward.
            subscribedEvents = subscribed;
            foreach (GTabItem item in columnsFields)
            {
                // Each item gets the handlers attached or detached and then receives the same
                // flag, so nested objects follow this object's state.
                if (subscribedEvents)
                {
                    item.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged));
                    item.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnItemPropertyChanging));
                }
                else
                {
                    item.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged));
                    item.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnItemPropertyChanging));
                }

                item.SetNotificationChanges(subscribedEvents);
            }

            if (subscribedEvents)
            {
                columnsFields.RegisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnColumnsFieldsCollectionChanged));
            }
            else
            {
                columnsFields.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnColumnsFieldsCollectionChanged));
            }

            // Attached in both modes; the handler itself checks subscribedEvents, so with the flag
            // false it does nothing.
            columnsFields.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnColumnsFieldsPropertyChanging));
        }

        /// <summary>
        /// Any change inside one item is reported as a change of the whole ColumnsFields property,
        /// so listeners see the list as one value.
        /// </summary>
        private void OnItemPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            SetChanging("ColumnsFields");
        }
        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetChanged("ColumnsFields");
        }
        /// <summary>
        /// Reached from the collection's own PropertyChanging; unlike the item handlers it forwards
        /// only while the flag is set.
        /// </summary>
        private void OnColumnsFieldsPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (subscribedEvents)
            {
                SetChanging("ColumnsFields");
            }
        }


        private void OnColumnsFieldsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add needs extra work here, because new items must be hooked so their later
            // edits are forwarded; other actions fall through to the final notification.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (GTabItem item in e.NewItems)
                    {
                        // Items added while forwarding is off are left unhooked; a later
                        // SetNotificationChanges(true) walks the list and hooks them then.
                        if (subscribedEvents)
                        {
                            item.SetNotificationChanges(subscribedEvents);
                            item.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged));
                            item.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnItemPropertyChanging));
                        }
                    }

                    // An addition can take the list from empty to non-empty, which changes
                    // AllowColumnConfig. Example: the first item added moves the count from 0 to 1
                    // and AllowColumnConfig from false to true.
                    SetChanged("AllowColumnConfig");
                    break;
            }

            // Raised for every collection action, including removals, moves and resets, whether or
            // not forwarding is on.
            SetChanged("ColumnsFields");
        }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public System.String Owner { set => owner = value; get => owner; }

        /// <summary>
        /// Determines whether [is columns fields equal] [the specified o fiels].
        /// </summary>
        /// <param name="oFiels">The o fiels.</param>
        /// <returns>
        /// 	<c>true</c> if [is columns fields equal] [the specified o fiels]; otherwise, <c>false</c>.
        /// </returns>
        public System.Boolean IsColumnsFieldsEqual(WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem> oFiels)
        {
            // Order-sensitive comparison: counts first, then element by element with
            // GTabItem.CompareTo, stopping at the first mismatch. Example: current [A, B] against
            // [A, B] gives true, against [A] gives false on count alone, and against [B, A] gives
            // false unless A and B compare as 0. A null argument throws NullReferenceException at
            // the Count read.
            if (oFiels.Count != ColumnsFields.Count)
            {
                return false;
            }

            for (System.Int32 i = 0; i < oFiels.Count; i++)
            {
                if (oFiels[i].CompareTo(ColumnsFields[i]) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the columns fields.
        /// </summary>
        /// <value>The columns fields.</value>
        public WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem> ColumnsFields
        {
            get
            {
                return columnsFields;
            }
            set
            {
                // Assigning a list that is equal element by element does nothing: no events are
                // raised and the existing collection object is kept.
                if (!IsColumnsFieldsEqual(value))
                {
                    // While InUndoRedo is true the PropertyChanging notification is skipped;
                    // PropertyChanged below is still raised.
                    if (!InUndoRedo)
                    {
                        SetChanging("ColumnsFields");
                    }

                    // SetNotificationChanges(false) overwrites subscribedEvents, so the current
                    // state is saved first and reapplied to the new collection.
                    bool subscribed = subscribedEvents;
                    SetNotificationChanges(false);
                    // The gated forwarder is attached in both modes, so it must be removed
                    // explicitly or the old collection would keep calling into this object.
                    columnsFields.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnColumnsFieldsPropertyChanging));
                    columnsFields = value;
                    // The saved state is reattached here. Example: if forwarding was on, every
                    // item in the new list is hooked and the new collection's events are
                    // forwarded.
                    SetNotificationChanges(subscribed);

                    SetChanged("ColumnsFields");
                }
            }
        }

        /// <summary>
        /// Sets the columns fields.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void SetColumnsFields(WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem> collection)
        {
            // Unlike the setter, this updates the list in place through SetCollection, so the same
            // collection object and the handlers on it remain. PropertyChanging is raised even
            // during undo or redo.
            if (!IsColumnsFieldsEqual(collection))
            {
                SetChanging("ColumnsFields");

                ColumnsFields.SetCollection(collection);
                SetChanged("ColumnsFields");
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public GTabItem SelectedItem
        {
            get
            {
                // Falls back to the first column only when no item is stored. Example: a stored
                // null with 3 columns returns ColumnsFields[0], and a stored null with 0 columns
                // returns null. A stored item is returned even if it is not in the list.
                return (this.selectedItem != null || ColumnsFields.Count <= 0) ? this.selectedItem : ColumnsFields[0];
            }
            set
            {
                // Equal values are ignored only when a current item exists; with a stored null
                // every assignment, even null, raises SelectedItem.
                if (this.selectedItem != null && this.selectedItem.Equals(value))
                {
                    return;
                }

                this.selectedItem = value;
                this.SetChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected.
        /// </summary>
        /// <value>The index of the selected.</value>
        public System.Int32 SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // Only a real change raises notifications, so assigning the same index again is
                // silent.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SetChanged("SelectedIndex");
                    // GroupBoxVisibility is computed from SelectedIndex and has no setter, so it
                    // is announced here for bindings to read it again.
                    SetChanged("GroupBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Gets the group box visibility.
        /// </summary>
        /// <value>The group box visibility.</value>
        public System.Windows.Visibility GroupBoxVisibility
        {
            get
            {
                // -1 hides the group box; every other value, including 0 and out-of-range indexes,
                // shows it. Hidden keeps its layout space, unlike Collapsed.
                if (SelectedIndex == -1)
                {
                    return System.Windows.Visibility.Hidden;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [allow column config].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow column config]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowColumnConfig
        {
            get
            {
                // True once the list has at least one item; OnColumnsFieldsCollectionChanged
                // announces this property on additions.
                return ColumnsFields.Count != 0;
            }
        }

        #endregion

        #region Responsible for register the property changed / changing
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached;
        /// otherwise it does nothing.
        /// </summary>
        protected void SetChanged(System.String name)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: the combined delegate is built from a snapshot and published
            // with CompareExchange. If another thread changed the field in between, the returned
            // value differs from the snapshot and the loop retries with it.
            add
            {
                System.ComponentModel.PropertyChangedEventHandler current, previous, combined;
                current = propertyChanged;
                do
                {
                    previous = current;
                    combined = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                } while ((object)current != previous);
            }

            // Same retry loop for removal; Delegate.Remove leaves the list unchanged when the
            // handler is not in it.
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler current, previous, removed;
                current = propertyChanged;
                do
                {
                    previous = current;
                    removed = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, removed, previous);
                } while ((object)current != previous);
            }
        }
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is attached at all, so this
            // object raises nothing to that caller.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (propertyChanged != null)
            {
                System.Delegate[] invocationList = propertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Entries are matched by method only, not by target, so any handler bound to
                    // the same method is removed before the new one is added. Example: calling
                    // this twice with OnItemPropertyChanged leaves exactly one such entry.
                    if (invocationList[i].Method == handler.Method)
                    {
                        PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)invocationList[i];
                    }
                }
            }

            // Adding after the sweep keeps at most one entry per method.
            PropertyChanged += handler;
        }
        /// <summary>
        /// Has no validation guard; every entry whose method matches is removed, so a freshly built
        /// delegate is enough to detach an earlier one.
        /// </summary>
        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                System.Delegate[] invocationList = propertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        this.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)invocationList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of SetChanged for the before-notification; does nothing when no handler is
        /// attached.
        /// </summary>
        protected void SetChanging(System.String name)
        {
            if (this.propertyChanging == null)
            {
                return;
            }

            this.propertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(name));
        }


        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging
        {
            // Same compare-and-swap loop as PropertyChanged, applied to the changing delegate.
            add
            {
                System.ComponentModel.PropertyChangingEventHandler current, previous, combined;
                current = this.propertyChanging;
                do
                {
                    previous = current;
                    combined = (System.ComponentModel.PropertyChangingEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, combined, previous);
                } while ((object)current != previous);
            }

            remove
            {
                System.ComponentModel.PropertyChangingEventHandler current, previous, removed;
                current = this.propertyChanging;
                do
                {
                    previous = current;
                    removed = (System.ComponentModel.PropertyChangingEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, removed, previous);
                } while ((object)current != previous);
            }
        }
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            // Mirrors RegisterOnPropertyChanged: nothing is attached during application
            // validation, and an earlier entry with the same method is replaced.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (this.propertyChanging != null)
            {
                System.Delegate[] invocationList = this.propertyChanging.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)invocationList[i];
                    }
                }
            }

            PropertyChanging += handler;
        }
        /// <summary>
        /// Removes every entry bound to the same method as the given handler.
        /// </summary>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (this.propertyChanging != null)
            {
                System.Delegate[] invocationList = this.propertyChanging.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        this.PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)invocationList[i];
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Common Editor Interface

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>An object copied from this instance.</returns>
        public System.Object Clone()
        {
            // The new instance starts with forwarding off and has no listeners, so its setter call
            // below raises nothing to outside code.
            GTabConfig oGridColumnConfig = new GTabConfig();
            // Only the column list is copied, through the setter; selection, index, owner and
            // flags keep their constructor values. If the source list is empty, the clone's own
            // empty list compares equal and is kept.
            oGridColumnConfig.ColumnsFields = (WPFHelpers.Collections.PHIObservableCollectionWpf<GTabItem>) ColumnsFields.Clone();
            return oGridColumnConfig;
        }

        /// <summary>
        /// Compatables to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public System.Int32 CompareTo(
            System.Object obj)
        {
            // Acts as an equality check rather than an ordering. It returns 0 only for another
            // GTabConfig whose list matches element by element, and 1 for a different list, null
            // or another type, never a negative value.
            GTabConfig gridColumnConfig = obj as GTabConfig;

            if (gridColumnConfig == null)
            {
                return 1;
            }
            else if (gridColumnConfig.IsColumnsFieldsEqual(ColumnsFields))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="propertyName">Name of the property.</param>
        public void SetValue(object newValue, string propertyName)
        {
            // propertyName is not used; any value that is not a GTabConfig is ignored, and a
            // GTabConfig's list is applied through SetColumnsFields.
            GTabConfig gridColumnConfig = newValue as GTabConfig;
            if (gridColumnConfig != null)
            {
                SetColumnsFields(gridColumnConfig.ColumnsFields);
            }
        }


        #endregion

        #region ICommonProperty Members

        /// <summary>
        /// Gets or sets a value indicating whether this instance is common property equal.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is common property equal; otherwise, <c>false</c>.
        /// </value>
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

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones the validation events.
        /// </summary>
        /// <param name="oTargetObject">The o target object.</param>
        public virtual void CloneValidationEvents(System.Object oTargetObject)
        {
        }

        #endregion

        #region IValidatedObject Members

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get
            {
                // Stops at the first item that reports an error; an empty list has no error.
                foreach (GTabItem tabItemField in columnsFields)
                {
                    if (tabItemField.HasError)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Check if the object is valid.
        /// </summary>
        /// <param name="text">Value of the current property.</param>
        /// <param name="errors">List of error messages.</param>
        /// <param name="propertyName">Name of the property that will be validate.</param>
        /// <param name="objectName">Name of the object that has this property.</param>
        /// <param name="filePath">Path of the file.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the object is valid; <c>false</c> otherwise.
        /// </returns>
        public bool Validate(System.String text, ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors, System.String propertyName = "", System.String objectName = "", System.String fileName = "", System.String filePath = "")
        {
            bool returnValue = true;

            foreach (GTabItem tabItemField in columnsFields)
            {
                // &= does not short-circuit, so every item is validated and can add its messages
                // even after an earlier one fails. text is not forwarded; each item receives an
                // empty string. An empty list returns true.
                returnValue &= tabItemField.Validate("", ref errors, propertyName, objectName, fileName);
            }

            return returnValue;
        }

        #endregion

        #region ITooltip Members
        /// <summary>
        /// Updates the tooltip.
        /// </summary>
        public void UpdateTooltip()
        {
            // Only raises a notification under the name TooltipName; nothing here computes a
            // value.
            SetChanged("TooltipName");
        }
        #endregion

        #region IDragDropProperty Members

        /// <summary>
        /// Private attribute _isMoving
        /// </summary>
        private bool isMoving;

        /// <summary>
        /// property IsMoving
        /// </summary>
        public bool IsMoving
        {
            get => isMoving;
            set => isMoving = value;
        }

        /// <summary>
        /// Occurs when the item starts moving.
        /// </summary>
        public event ItemMovingHandler ItemMoving
        {
            // Same compare-and-swap subscription loop as the property events, applied to the
            // moving delegate.
            add
            {
                ItemMovingHandler current, previous, combined;
                current = itemMoving;
                do
                {
                    previous = current;
                    combined = (ItemMovingHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref itemMoving, combined, previous);
                } while ((object)current != previous);
            }

            remove
            {
                ItemMovingHandler current, previous, removed;
                current = itemMoving;
                do
                {
                    previous = current;
                    removed = (ItemMovingHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref itemMoving, removed, previous);
                } while ((object)current != previous);
            }
        }
        /// <summary>
        /// Backing delegate for ItemMoving; null until a handler is added.
        /// </summary>
        private ItemMovingHandler itemMoving;


        /// <summary>
        /// Stops listening to the collection and raises the ItemMoving event.
        /// </summary>
        public void OnItemMoving()
        {
            // Forwarding of collection property-changing is detached before the move starts, so
            // changes made during the move are not reported. OnItemMoved reattaches it, so the two
            // calls belong together.
            ColumnsFields.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnColumnsFieldsPropertyChanging));
            if (itemMoving != null)
            {
                itemMoving(this);
            }
        }

        /// <summary>
        /// Occurs when the item has been moved.
        /// </summary>
        public event ItemMovingHandler ItemMoved
        {
            add
            {
                ItemMovingHandler current, previous, combined;
                current = itemMoved;
                do
                {
                    previous = current;
                    combined = (ItemMovingHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref itemMoved, combined, previous);
                } while ((object)current != previous);
            }

            remove
            {
                ItemMovingHandler current, previous, removed;
                current = itemMoved;
                do
                {
                    previous = current;
                    removed = (ItemMovingHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref itemMoved, removed, previous);
                } while ((object)current != previous);
            }
        }

        /// <summary>
        /// Private attribute itemMoved
        /// </summary>
        private ItemMovingHandler itemMoved;

        /// <summary>
        /// Listens to the collection again and raises the ItemMoved event.
        /// </summary>
        public void OnItemMoved()
        {
            // Reattaches the forwarder removed by OnItemMoving before announcing the end of the
            // move; it remains gated by subscribedEvents.
            ColumnsFields.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnColumnsFieldsPropertyChanging));
            if (itemMoved != null)
            {
                itemMoved(this);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Private attribute inGarbageCollect
        /// </summary>
        private bool inGarbageCollect;

        /// <summary>
        /// Public property InGarbageCollect
        /// </summary>
        public bool InGarbageCollect
        {
            // Read-only outside the class; true only while Dispose(true) is tearing down the list.
            get => inGarbageCollect;
        }

        /// <summary>
        /// Performs dispose actions.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, since the managed cleanup
            // has already been done.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Private attribute disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">If true, disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls a no-op; with disposing false, only the flag
            // is set.
            if (!disposed)
            {
                if (disposing)
                {
                    // Set for the duration of the teardown, so code that checks InGarbageCollect
                    // can tell the list is being emptied.
                    inGarbageCollect = true;
                    if (columnsFields != null)
                    {
                        columnsFields.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnColumnsFieldsCollectionChanged));
                        columnsFields.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnColumnsFieldsPropertyChanging));
                        // Each item has this object's handlers detached, is disposed, and has its
                        // slot set to null before the list is cleared and dropped.
                        for (int i = 0; i < columnsFields.Count; i++)
                        {
                            columnsFields[i].UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged));
                            columnsFields[i].UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(OnItemPropertyChanging));
                            columnsFields[i].Dispose();
                            columnsFields[i] = null;
                        }

                        columnsFields.Clear();
                        // After disposal, ColumnsFields returns null, so members that walk the
                        // list must not be used on a disposed instance.
                        columnsFields = null;
                    }
                    // Owner and selection references are released; the selected item is not
                    // disposed here.
                    owner = null;
                    selectedItem = null;
                    inGarbageCollect = false;
                }
                disposed = true;
            }
        }

        #endregion
    }
}
