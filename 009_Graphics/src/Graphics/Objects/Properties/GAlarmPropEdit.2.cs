/*
 * Holds the editable settings of an alarm grid: data source, alarm type, initial column width and
 * an ordered collection of GAlarmPropItem columns. Every edit is reported through PropertyChanging
 * and PropertyChanged. Setting Type rebuilds the columns: it keeps only the paths valid for the
 * new type, in an order derived from their old positions, and wraps the rebuild in ItemMoving and
 * ItemMoved. Changes inside the collection or on any column are forwarded as ColumnsFields
 * notifications by handlers that SetNotificationChanges attaches and that column replacement and
 * Dispose detach. Clone, CompareTo and SetValue copy, compare and transfer these settings between
 * instances.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Kernel.Helpers;
using Kernel.Logic;
using System.Collections.Generic;
using Kernel.Messages;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using WPFHelpers.Collections;
namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only fields marked DataMember are serialized. DataContractSerializer creates instances
    /// without running the constructor, so the constructor's handler wiring is not done for
    /// deserialized objects.
    /// </summary>
    [DataContract(Name = "GAlarmPropEdit", Namespace = "Graphics.Objects.Properties")]
    public class GAlarmPropEdit : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDragDropProperty, IDisposable, ITooltip
    {
        /// <summary>
        /// A new editor starts with an empty data source, no columns, a width of 50 and CanErase
        /// on. _columnsFields must exist before SetNotificationChanges(false) hooks it; false means
        /// Changing events are forwarded as well as Changed ones.
        /// </summary>
        public GAlarmPropEdit()
            :
            base()
        {
            m_eAlarmType = new GPropCombo();
            m_dtAlarmDates = new GPropEditDateTime();

            _dataSource = "";
            _columnsFields = new PHIObservableCollectionWpf<GAlarmPropItem> ();
            _initialColumnsWidth = 50;
            m_bCanErase = true;
     
            m_bIsCommonPropertyEqual = true;

            SetNotificationChanges(false);
        }
        #region Object Model Visible

        #region Properties
        #region Common

#region ITooltip helpers

 

    /// <summary>
    /// Returns the localized text only when the project settings enable tooltips; otherwise it
    /// returns null, and WPF shows no tooltip. Browsable(false) keeps it out of the property grid.
    /// </summary>
    [Browsable(false)]
    public string TooltipAlarmGridConfig
    {
        get
        {
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
            {
                return StringTable.PropertyGrid_Config_GridConfig;
            }
            return null;
        }
    }



#endregion

        /// <summary>
        /// Only gates the Type notification. While false, changing Type still rebuilds the columns
        /// but raises no PropertyChanged for Type. Setting it raises nothing.
        /// </summary>
        public bool IsLoaded
        {
            get { return m_bIsLoaded;}
            set
            {
                m_bIsLoaded = value;
               
            }
        }
        /// <summary>
        /// When false, changing Type only stores the new value. The columns and each column's own
        /// Type are left untouched.
        /// </summary>
        public bool CanErase
        {
            get { return m_bCanErase; }
            set { m_bCanErase = value; }
        }
        /// <summary>
        /// While true, ColumnsFields, SetColumnsFields and InitialColumnsWidth skip their
        /// PropertyChanging notification; PropertyChanged is still raised.
        /// </summary>
        public bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set { m_bInUndoRedo = value; }
        }
        /// <summary>
        /// Serialized under the contract name AlarmType, not the field name. Renaming the field
        /// keeps stored data readable; changing Name does not.
        /// </summary>
        [DataMember(Name = "AlarmType")]
        private GPropCombo m_eAlarmType;

        [DataMember(Name = "AlarmDates")]
        private GPropEditDateTime m_dtAlarmDates;
        [DataMember(Name = "DataSource")]
        private string _dataSource;
        /// <summary>
        /// Raises PropertyChanged only when the text actually differs. Unlike ColumnsFields, no
        /// PropertyChanging is raised first.
        /// </summary>
        public string DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    SetChanged("DataSource");
                }
            }
        }
        /// <summary>
        /// Plain storage with no notification, and it is not serialized.
        /// </summary>
        public int SelectedTab
        {
            get { return m_iSelectedTab; }
            set { m_iSelectedTab = value; }
        }
        private int m_iSelectedTab;
        #endregion
        #region Executable

        #endregion
        #region Format
        #endregion
        #region Config

        /// <summary>
        /// The alarm type lives only in m_eType, which has no DataMember, so it is not part of the
        /// serialized contract.
        /// </summary>
        public AlarmTypes Type{            
            get
            {
                return m_eType;
            }
            set
            {
                // Assigning the current value does nothing: no rebuild and no notification.
                if (!m_eType.Equals(value))
                {
                    m_eType = value;
                    // The rebuild keeps only the columns whose Path belongs to the new type and
                    // drops the rest. Switching Online to Event keeps GROUP, PRIORITY, MESSAGE and
                    // EVENTTIME. Switching back to Online then keeps only GROUP, PRIORITY and
                    // MESSAGE; the dropped tag and time columns are not restored.
                    if (CanErase)
                    {
                        PHIObservableCollectionWpf<GAlarmPropItem> oFiels = new PHIObservableCollectionWpf<GAlarmPropItem>();
                        List<string> lFields = new List<string>();

                        // OnItemMoving detaches the collection-changing forwarder for the rebuild,
                        // and OnItemMoved reattaches it; both also notify drag-drop listeners.
                        OnItemMoving();

                        // lFields mirrors ColumnsFields position for position, so an index found
                        // in it is also the column's old index. Every old column is retagged with
                        // the new type here, whether or not it survives. With two columns of the
                        // same Path, IndexOf finds the first, so only that one is carried over.
                        foreach (GAlarmPropItem item in ColumnsFields)
                        {
                            item.Type = m_eType;
                            lFields.Add(item.Path);
                        }

                        // These templates are used only for their Path when looking up old
                        // columns. The columns that survive are the old GAlarmPropItem instances
                        // with their own settings.
                        GAlarmPropItem tagNameItem = new GAlarmPropItem("TAGNAME", m_eType);
                        GAlarmPropItem tagDescItem = new GAlarmPropItem("TAGDESCRIPTION", m_eType);
                        GAlarmPropItem tagValueItem = new GAlarmPropItem("TAGVALUE", m_eType);
                        GAlarmPropItem priorityItem = new GAlarmPropItem("PRIORITY", m_eType);
                        GAlarmPropItem messageItem = new GAlarmPropItem("MESSAGE", m_eType);
                        GAlarmPropItem startTimeItem = new GAlarmPropItem("STARTTIME", m_eType);
                        GAlarmPropItem returnTimeItem = new GAlarmPropItem("RETURNTIME", m_eType);
                        GAlarmPropItem ackTimeItem = new GAlarmPropItem("ACKTIME", m_eType);
                        GAlarmPropItem typeItem = new GAlarmPropItem("TYPE", m_eType);
                        GAlarmPropItem alarmGroupItem = new GAlarmPropItem("GROUP", m_eType);
                        GAlarmPropItem eventTimeItem = new GAlarmPropItem("EVENTTIME", m_eType);
                        GAlarmPropItem commentaryItem = new GAlarmPropItem("COMMENTARY", m_eType);

                        // GROUP, PRIORITY and MESSAGE are valid for every type. They are appended
                        // first, in this fixed order, whatever their old positions.
                        AddExistingField(oFiels, lFields, alarmGroupItem);
                        AddExistingField(oFiels, lFields, priorityItem);
                        AddExistingField(oFiels, lFields, messageItem);

                        // The branch is chosen by the enum member's name, so renaming an
                        // AlarmTypes member changes which columns survive. A type matching none of
                        // these names keeps only the three columns above.
                        string alarmType2 = m_eType.ToString();
                        if (alarmType2 == "History" || alarmType2 == "Online")
                        {
                            // Each further column returns to its old index, or goes to the end
                            // when that index is beyond the current count. Example for Online with
                            // old order TAGNAME, MESSAGE, PRIORITY, STARTTIME: the appends give
                            // PRIORITY, MESSAGE; TAGNAME (old index 0) is inserted at 0; STARTTIME
                            // (old index 3) goes at 3, which equals the count. The result is
                            // TAGNAME, PRIORITY, MESSAGE, STARTTIME.
                            InsertExistingField(oFiels, lFields, ackTimeItem);
                            InsertExistingField(oFiels, lFields, tagNameItem);
                            InsertExistingField(oFiels, lFields, tagDescItem);
                            InsertExistingField(oFiels, lFields, tagValueItem);
                            InsertExistingField(oFiels, lFields, startTimeItem);
                            InsertExistingField(oFiels, lFields, returnTimeItem);
                            InsertExistingField(oFiels, lFields, typeItem);
                            InsertExistingField(oFiels, lFields, commentaryItem);
                        }
                        else if (alarmType2 == "Event")
                        {
                            // Event adds only EVENTTIME to the three shared columns.
                            InsertExistingField(oFiels, lFields, eventTimeItem);
                        }
                        else if (alarmType2 == "EventAndHistory")
                        {
                            // EventAndHistory keeps the widest set: the tag, time,
                            // acknowledgement, type and commentary columns plus EVENTTIME. Later
                            // inserts can shift earlier ones, so this call order affects the final
                            // order.
                            InsertExistingField(oFiels, lFields, tagNameItem);
                            InsertExistingField(oFiels, lFields, tagDescItem);
                            InsertExistingField(oFiels, lFields, tagValueItem);
                            InsertExistingField(oFiels, lFields, startTimeItem);
                            InsertExistingField(oFiels, lFields, returnTimeItem);
                            InsertExistingField(oFiels, lFields, eventTimeItem);
                            InsertExistingField(oFiels, lFields, ackTimeItem);
                            InsertExistingField(oFiels, lFields, typeItem);
                            InsertExistingField(oFiels, lFields, commentaryItem);
                        }

                        // Attaches the collection-changed forwarder before SetColumnsFields
                        // replaces the contents.
                        ColumnsFields.RegisterOnCollectionChanged(_columnsFields_CollectionChanged);
                        SetColumnsFields(oFiels);
                        OnItemMoved();
                    }

                    // Type raises only PropertyChanged, never PropertyChanging, and only once the
                    // editor is flagged as loaded.
                    if (IsLoaded)
                        SetChanged("Type");
                }
            }
        }

        /// <summary>
        /// Appends the old column whose Path equals the template's, taken from ColumnsFields at the
        /// index that path has in lFields. Does nothing when the path is absent.
        /// </summary>
        private void AddExistingField(PHIObservableCollectionWpf<GAlarmPropItem> oFiels, List<string> lFields, GAlarmPropItem field)
        {
            if (lFields.Contains(field.Path))
            {
                int index = lFields.IndexOf(field.Path);
                oFiels.Add(ColumnsFields[index]);
            }
        }

        /// <summary>
        /// Uses the same lookup as AddExistingField but puts the old column back at its old index.
        /// The index is clamped to the current count so Insert never gets a position past the end.
        /// </summary>
        private void InsertExistingField(PHIObservableCollectionWpf<GAlarmPropItem> oFiels, List<string> lFields, GAlarmPropItem field)
        {
            if (lFields.Contains(field.Path))
            {
                int index = lFields.IndexOf(field.Path);
                oFiels.Insert(index > oFiels.Count ? oFiels.Count : index, ColumnsFields[index]);
            }
        }

        /// <summary>
        /// Built anew on every read, in the order left, right, center, from the localized strings.
        /// The Contains checks drop any entry whose text equals an earlier one, so two alignments
        /// translated alike yield fewer than three items.
        /// </summary>
        public List<string> Alignment
        {
            get
            {
                List<string> alignmentList = new List<string>();
                string left = StringTable.AlignLeft;
                if (!alignmentList.Contains(left))
                {
                    alignmentList.Add(left);
                }
                string right = StringTable.AlignRight;
                if (!alignmentList.Contains(right))
                {
                    alignmentList.Add(right);
                }
                string center = StringTable.AlignCenter;
                if (!alignmentList.Contains(center))
                {
                    alignmentList.Add(center);
                }
                return alignmentList;
            }
        }
  
        /// <summary>
        /// A new value is stored when nothing is selected yet or when CompareTo reports a
        /// difference. Assigning an item that compares equal keeps the old instance.
        /// GroupBoxVisibility derives from the selection, hence the second notification.
        /// </summary>
        public GAlarmPropItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
               
                if (m_SelectedItem == null || m_SelectedItem.CompareTo(value) != 0)
                {
                    m_SelectedItem = value;
                    SetChanged("SelectedItem");
                    SetChanged("GroupBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Notifies only on an actual change. SetColumnsFields writes back the index it read before
        /// replacing the columns.
        /// </summary>
        public int SelectedIndex

        {
            get
            {

                return m_iSelectedIndex;
            }
            set
            {

                if (m_iSelectedIndex != value)
                {
                    m_iSelectedIndex = value;
                    SetChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// True only when at least one column exists.
        /// </summary>
        public bool AllowColumnConfig
        {
            get
            {
                if (ColumnsFields.Count == 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed when nothing is selected, so the group box keeps its layout
        /// space.
        /// </summary>
        public Visibility GroupBoxVisibility
        {
            get
            {
                if (SelectedItem == null)
                    return Visibility.Hidden;

                return Visibility.Visible;

            }
        }
        /// <summary>
        /// The ordered column list, serialized under ColumnsFields. Its order is the display order
        /// that IsColumnsFieldsEqual compares.
        /// </summary>
        [DataMember(Name = "ColumnsFields")]
        private PHIObservableCollectionWpf<GAlarmPropItem> _columnsFields;
        private GAlarmPropItem m_SelectedItem;
        private int m_iSelectedIndex;

        /// <summary>
        /// Swaps the collection object itself, unlike SetColumnsFields, which refills the existing
        /// one. value must be non-null because its Count is read first. A collection equal item by
        /// item to the current one is ignored.
        /// </summary>
        public PHIObservableCollectionWpf<GAlarmPropItem> ColumnsFields
        {
            get { return _columnsFields; }
            set
            {
                if (!IsColumnsFieldsEqual(value))
                {
                    if (!InUndoRedo)
                        SetChanging("ColumnsFields");
                    // The old collection and its items are unhooked before the swap so they stop
                    // forwarding into this editor. SetNotificationChanges then hooks the new ones
                    // in the same subscribed mode.
                    if (_columnsFields != null)
                    {
                        _columnsFields.UnregisterOnCollectionChanged(_columnsFields_CollectionChanged);
                        _columnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);
                        foreach (GAlarmPropItem item in _columnsFields)
                        {
                            item.UnregisterOnPropertyChanging(oFiels_PropertyChanging);
                            item.UnregisterOnPropertyChanged(oFiels_PropertyChanged);
                        }
                    }
                    _columnsFields = value;
                    SetNotificationChanges(_bIsSubscribed);
                    SetChanged("ColumnsFields");

                    // Makes the next actual InitialColumnsWidth change silent, folding it into
                    // this replacement's notifications.
                    m_bAlreadySet = true;
                }
            }
        }
        /// <summary>
        /// The contract name InitialColumnWidth differs from the property name InitialColumnsWidth;
        /// stored data depends on this exact name.
        /// </summary>
        [DataMember(Name = "InitialColumnWidth")]
        private int _initialColumnsWidth;
        /// <summary>
        /// Normally raises Changing (unless in undo/redo) and then Changed. Right after a
        /// ColumnsFields assignment, m_bAlreadySet is true: the first real width change raises
        /// neither and clears the flag. Example: assign ColumnsFields, then change 50 to 80, and
        /// only the ColumnsFields pair is raised. Assigning the same width leaves the flag set.
        /// </summary>
        public int InitialColumnsWidth
        {
            get { return _initialColumnsWidth; }
            set
            {
                if (_initialColumnsWidth != value)
                {
                    if (!InUndoRedo && !m_bAlreadySet)
                        SetChanging("InitialColumnsWidth");
                    _initialColumnsWidth = value;

                    if (m_bAlreadySet)
                        m_bAlreadySet = false;
                    else
                        SetChanged("InitialColumnsWidth");
                }
            }
        }

        /// <summary>
        /// An edit on any single column is reported as a change of ColumnsFields as a whole, so
        /// listeners need to watch only this editor.
        /// </summary>
        private void oFiels_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ColumnsFields");
        }

        private void oFiels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("ColumnsFields");

        }

        /// <summary>
        /// OnItemMoving detaches this forwarder and OnItemMoved reattaches it, so a Type rebuild
        /// raises no ColumnsFields Changing through this path.
        /// </summary>
        private void _columnsFields_CollectionChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ColumnsFields");
        }

        /// <summary>
        /// Raises Changed for every collection change. On Add, it hooks the column forwarders to
        /// NewItems[0] only, so in an Add carrying several items the others get no forwarders here.
        /// Changing forwarding is attached only in unsubscribed mode.
        /// </summary>
        private void _columnsFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("ColumnsFields");

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems.Count > 0)
                {
                    GAlarmPropItem opItem = e.NewItems[0] as GAlarmPropItem;
                    if (opItem != null)
                    {
                        opItem.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(oFiels_PropertyChanged));

                        if (!_bIsSubscribed)
                            opItem.RegisterOnPropertyChanging(oFiels_PropertyChanging);
                    }
                }
            }
        }

        /// <summary>
        /// Refills the existing collection object instead of replacing it, so handlers attached to
        /// that object stay and m_bAlreadySet is not touched. Each item then gets the column
        /// forwarders. SelectedIndex is read first and written back last, so an index moved by the
        /// replacement is restored with a notification.
        /// </summary>
        public void SetColumnsFields(PHIObservableCollectionWpf<GAlarmPropItem> collection)
        {
            if (!IsColumnsFieldsEqual(collection))
            {
                int index = SelectedIndex;
                if (!InUndoRedo)
                    SetChanging("ColumnsFields");
                ColumnsFields.SetCollection(collection);
                foreach (GAlarmPropItem item in _columnsFields)
                {
                    item.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(oFiels_PropertyChanged));
                    if (!_bIsSubscribed)
                        item.RegisterOnPropertyChanging(oFiels_PropertyChanging);
                }

                SetChanged("ColumnsFields");

                SelectedIndex = index;
            }
        }

        /// <summary>
        /// Order-sensitive comparison by count and then position by position with CompareTo.
        /// Example: [A, B] against [B, A] returns false even though the items match.
        /// </summary>
        public bool IsColumnsFieldsEqual(PHIObservableCollectionWpf<GAlarmPropItem> oFiels)
        {
            if (oFiels.Count != ColumnsFields.Count)
                return false;

            for (int i = 0; i < oFiels.Count; i++)
            {
                if (oFiels[i].CompareTo(ColumnsFields[i]) != 0)
                    return false;
            }

            return true;

        }
        #endregion
        #region Event and Data Access
        #endregion
        #region Developer
        #endregion
        #region Hide

        
        /// <summary>
        /// Raises PropertyChanged on every assignment, even of the same value; it is not
        /// serialized.
        /// </summary>
        public Visibility IsVisible
        {
            get
            {
                return m_oIsVisible;

            }

            set
            {
                m_oIsVisible = value;
                SetChanged("IsVisible");
            }
        }
        #endregion
        #endregion
        #endregion
        #region Interface
        #region Notifications
        /// <summary>
        /// NonSerialized keeps subscribers out of formatter-based serialization, and without
        /// DataMember the data contract skips the field too.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Adds or removes handlers without a lock. The delegate read from the field is combined
        /// and stored only if the field still holds what was read. If another thread changed it
        /// meanwhile, CompareExchange returns the newer value and the loop retries from that.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = _propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, handler3, handler2);
                } while (current != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = _propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, handler3, handler2);
                } while (current != handler2);
            }
        }

        /// <summary>
        /// Copies the field to a local first, so a concurrent unsubscribe between the null check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void SetChanged(string name)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Skipped entirely while LogicalCompiler.ValidatingApplication is set, so nothing
        /// registered during validation receives notifications. Otherwise every subscriber whose
        /// Method equals the handler's is removed before adding, keeping one entry per method.
        /// Matching ignores the target object, so a second instance registering the same method
        /// replaces the first instance's subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (_propertyChanged == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                Delegate[] oDelegates = _propertyChanged.GetInvocationList();
                for (int i = 0; i < oDelegates.Length; i++)
                {
                    Delegate toRemove = oDelegates[i];
                    if (toRemove.Method == handler.Method)
                    {
                        PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)toRemove;
                    }
                }
                PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Removes every subscriber with the same Method, whatever its target. Unlike registration,
        /// this is not skipped during validation.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChanged != null)
            {
                Delegate[] oDelegates = _propertyChanged.GetInvocationList();
                for (int i = 0; i < oDelegates.Length; i++)
                {
                    Delegate oToRemove = oDelegates[i];
                    if (oToRemove.Method==handler.Method)
                    {
                        PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)oToRemove;
                    }
                }
            }
        }

        [field: NonSerialized]
        private PropertyChangingEventHandler _propertyChanging;
        /// <summary>
        /// Uses the same lock-free add and remove loop as PropertyChanged.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler current = _propertyChanging;
                do
                {
                    handler2 = current;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _propertyChanging, handler3, handler2);
                } while (current != handler2);
            }
            remove
            {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler current = _propertyChanging;
                do
                {
                    handler2 = current;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _propertyChanging, handler3, handler2);
                } while (current != handler2);
            }
        }

        /// <summary>
        /// Callers raise this before the value changes and pair it with SetChanged afterwards.
        /// </summary>
        private void SetChanging(string name)
        {
            if (_propertyChanging != null)
            {
                _propertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanged: nothing is registered during validation, and
        /// any existing entry for the same method is replaced.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {

            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (_propertyChanging != null)
            {
                Delegate[] oDelegates = _propertyChanging.GetInvocationList();
                for (int i = 0; i < oDelegates.Length; i++)
                {
                    Delegate toRemove = oDelegates[i];
                    if (toRemove.Method == handler.Method)
                    {
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)toRemove;
                    }
                }
                PropertyChanging += handler;
            }
            else
            {
                PropertyChanging += handler;
            }
        }

        /// <summary>
        /// Removes every PropertyChanging subscriber with the handler's Method, whatever its
        /// target.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                Delegate[] oDelegates = _propertyChanging.GetInvocationList();
                for (int i = 0; i < oDelegates.Length; i++)
                {
                    Delegate oToRemove = oDelegates[i];
                    if (oToRemove.Method == handler.Method)
                    {
                        PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)oToRemove;
                    }
                }
            }
        }
        #endregion
        #region Implementations
        #region IComparable
        /// <summary>
        /// Creates the runtime type through its parameterless constructor, so a subclass clones as
        /// itself. Type is set while the copy still has its empty constructor-built columns, so the
        /// rebuild it triggers filters nothing. ColumnsFields is then assigned a cloned collection,
        /// which leaves m_bAlreadySet set on the copy. Flags such as CanErase and IsLoaded keep the
        /// new object's defaults.
        /// </summary>
        public object Clone()
        {
            //Nuevo objeto
            object newObj = Activator.CreateInstance(this.GetType());
            //clonar cada pripiedad
            ((GAlarmPropEdit)newObj).DataSource = DataSource;
            ((GAlarmPropEdit)newObj).InitialColumnsWidth = InitialColumnsWidth;
            ((GAlarmPropEdit)newObj).SelectedIndex = SelectedIndex;
            ((GAlarmPropEdit)newObj).Type = Type;
            ((GAlarmPropEdit)newObj).ColumnsFields = (PHIObservableCollectionWpf<GAlarmPropItem>)ColumnsFields.Clone();
            return newObj;
        }

        /// <summary>
        /// Returns 0 only for a GAlarmPropEdit with the same width, data source, column list in the
        /// same order, and Type. Every other case, including null, gives 1, so it acts as an
        /// equality test, not an ordering. Selection, tab and the AlarmType and AlarmDates members
        /// are not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAlarmPropEdit oFiel = obj as GAlarmPropEdit;
            if (oFiel != null)
            {
                if ((oFiel.InitialColumnsWidth == this.InitialColumnsWidth) && (oFiel.DataSource.Equals(this.DataSource)) && (IsColumnsFieldsEqual(oFiel.ColumnsFields)))
                {
                    AlarmTypes typeValue = oFiel.Type;
                    if (typeValue.Equals(this.Type))
                    {
                        return 0;
                    }
                }
            }
            return 1;
        }
        #endregion
        #region SetValue
        /// <summary>
        /// Copies one named setting from another GAlarmPropEdit; other argument types and unknown
        /// names do nothing. A null or empty name, or SelectedIndex, copies all four settings with
        /// Type last. With CanErase on and a different type, the copied columns are then filtered
        /// and reordered for that type.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GAlarmPropEdit item = newValue as GAlarmPropEdit;
            if (item == null)
                return;

            switch (propertyName)
            {
                case null:
                case "":
                case "SelectedIndex":
                    SetColumnsFields(item.ColumnsFields);
                    InitialColumnsWidth = item.InitialColumnsWidth;
                    DataSource = item.DataSource;
                    Type = item.Type;
                    break;
                case "Type":
                    Type = item.Type;
                    break;
                case "DataSource":
                    DataSource = item.DataSource;
                    break;
                case "ColumnsFields":
                    SetColumnsFields(item.ColumnsFields);
                    break;
                case "InitialColumnsWidth":
                    InitialColumnsWidth = item.InitialColumnsWidth;
                    break;
            }
        }
        #endregion
        #region IConfigVisualStyle
        /// <summary>
        /// Starts true from the constructor and notifies only on a real change.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;

            }
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }
        #endregion
        #region IPropertyMisc
        /// <summary>
        /// Has no body, so the target object is left as it is.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        /// <summary>
        /// Always false: this editor reports no errors of its own.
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
        /// Returns true without adding anything to errors, whatever the arguments.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;

        }
        /// <summary>
        /// Only raises PropertyChanged named TooltipName; it reads no setting itself.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }
        #endregion

        #region Drag Drop Specific

        /// <summary>
        /// Plain flag; changes raise no notification.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                return m_bIsMoving;
            }
            set
            {
                if (m_bIsMoving != value)
                {
                    m_bIsMoving = value;
                }
            }
        }

        [field: NonSerialized]
        private ItemMovingHandler _itemMoving;

        /// <summary>
        /// Uses the same lock-free add and remove loop as PropertyChanged; ItemMoved below does
        /// too.
        /// </summary>
        public event ItemMovingHandler ItemMoving
        {
            add
            {
                ItemMovingHandler handler2;
                ItemMovingHandler current = _itemMoving;
                do
                {
                    handler2 = current;
                    ItemMovingHandler handler3 = (ItemMovingHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<ItemMovingHandler>(ref _itemMoving, handler3, handler2);
                } while (current != handler2);
            }
            remove
            {
                ItemMovingHandler handler2;
                ItemMovingHandler current = _itemMoving;
                do
                {
                    handler2 = current;
                    ItemMovingHandler handler3 = (ItemMovingHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<ItemMovingHandler>(ref _itemMoving, handler3, handler2);
                } while (current != handler2);
            }
        }
        [field: NonSerialized]
        private ItemMovingHandler _itemMoved;
        public event ItemMovingHandler ItemMoved
        {
            add
            {
                ItemMovingHandler handler2;
                ItemMovingHandler current = _itemMoved;
                do
                {
                    handler2 = current;
                    ItemMovingHandler handler3 = (ItemMovingHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<ItemMovingHandler>(ref _itemMoved, handler3, handler2);
                } while (current != handler2);
            }
            remove
            {
                ItemMovingHandler handler2;
                ItemMovingHandler current = _itemMoved;
                do
                {
                    handler2 = current;
                    ItemMovingHandler handler3 = (ItemMovingHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<ItemMovingHandler>(ref _itemMoved, handler3, handler2);
                } while (current != handler2);
            }
        }
        /// <summary>
        /// Must be paired with OnItemMoved, as the Type setter does. Until then, collection-level
        /// Changing is no longer forwarded. Listeners receive this editor as the argument.
        /// </summary>
        public void OnItemMoving()
        {
            ColumnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);

            if (_itemMoving != null)
            {
                _itemMoving(this);
            }

        }
        /// <summary>
        /// Reattaches the collection-changing forwarder only in unsubscribed mode, matching
        /// SetNotificationChanges, then tells listeners the move is finished.
        /// </summary>
        public void OnItemMoved()
        {
            if (!_bIsSubscribed)
            {
                ColumnsFields.RegisterOnPropertyChanging(_columnsFields_CollectionChanging);
            }

            if (_itemMoved != null)
            {
                _itemMoved(this);
            }
                
        }
        #endregion

        #endregion
        #endregion
        #region PropertyMisc
        /// <summary>
        /// Holds the enum's default value until Type is first set, so setting Type to that default
        /// triggers no rebuild.
        /// </summary>
        private AlarmTypes m_eType;

        private bool m_bCanErase;

        private bool m_bInUndoRedo;

        /// <summary>
        /// One-shot flag set by the ColumnsFields setter and cleared by the next real
        /// InitialColumnsWidth change.
        /// </summary>
        private bool m_bAlreadySet;

        /// <summary>
        /// True means Changing events from the collection and its columns are not forwarded;
        /// Changed events are forwarded either way.
        /// </summary>
        private bool _bIsSubscribed;

        private bool m_bIsLoaded;

        private static Dictionary<string, string> m_lAlarmTypesPaths;

        /// <summary>
        /// Maps each of the twelve column paths used by the Type rebuild to a localized display
        /// name. Built on first read and kept in a static field for the rest of the process, so
        /// every instance shares the names as they read at that moment.
        /// </summary>
        public static Dictionary<string, string> AlarmTypesPaths
        {
            get
            {
                if (m_lAlarmTypesPaths == null)
                {
                    m_lAlarmTypesPaths = new Dictionary<string, string>();
                    m_lAlarmTypesPaths.Add("TAGNAME", StringTable.DisplayName_IAlarm_TagName);
                    m_lAlarmTypesPaths.Add("TAGDESCRIPTION", StringTable.DisplayName_IAlarm_TagDescription);
                    m_lAlarmTypesPaths.Add("TAGVALUE", StringTable.DisplayName_IAlarm_TagValue);
                    m_lAlarmTypesPaths.Add("PRIORITY", StringTable.DisplayName_Priority);
                    m_lAlarmTypesPaths.Add("MESSAGE", StringTable.DisplayName_Message);
                    m_lAlarmTypesPaths.Add("STARTTIME", StringTable.DisplayName_IAlarm_StartTime);
                    m_lAlarmTypesPaths.Add("RETURNTIME", StringTable.DisplayName_IAlarm_ReturnTime);
                    m_lAlarmTypesPaths.Add("ACKTIME", StringTable.DisplayName_IAlarm_AckTime);
                    m_lAlarmTypesPaths.Add("TYPE", StringTable.DisplayName_IAlarm_Type);
                    m_lAlarmTypesPaths.Add("GROUP", StringTable.DisplayName_IAlarm_Group);
                    m_lAlarmTypesPaths.Add("EVENTTIME", StringTable.DisplayName_IUserEvent_EventTime);
                    m_lAlarmTypesPaths.Add("COMMENTARY", StringTable.DisplayName_IAlarm_Commentary);
                }
                return m_lAlarmTypesPaths;
            }
        }
        #endregion
        #region Miscelaneous

        private Visibility m_oIsVisible;
        #endregion
        #region IConfigVisualStyle
        private bool m_bIsCommonPropertyEqual;
        #endregion
        #region PropertyMisc

        #region IDragDrop

        private bool m_bIsMoving;

        #endregion
        #endregion
        #region ADISpecific
        /// <summary>
        /// True only while Dispose(true) runs its teardown; InGarbageCollect exposes it.
        /// </summary>
        private bool m_bInGarbageCollect;
        /// <summary>
        /// Wires the editor to the current collection and its columns: Changed forwarding always,
        /// Changing forwarding only when subscribed is false. The mode is stored for OnItemMoved,
        /// SetColumnsFields and the collection-changed handler when they hook later items.
        /// _columnsFields must be non-null.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {

            _bIsSubscribed = subscribed;

            if (!_bIsSubscribed)
            {
                _columnsFields.RegisterOnPropertyChanging(_columnsFields_CollectionChanging);
            }

            _columnsFields.RegisterOnCollectionChanged(_columnsFields_CollectionChanged);

            foreach (GAlarmPropItem item in _columnsFields)
            {
                item.RegisterOnPropertyChanged(oFiels_PropertyChanged);
                if (!_bIsSubscribed)
                    item.RegisterOnPropertyChanging(oFiels_PropertyChanging);
            }
        }
        #endregion
        #region IDisposable members
        private bool disposed;

        /// <summary>
        /// Runs the teardown and suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs only once; later calls stop at the disposed check. With disposing false, nothing is
        /// released and only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                m_bInGarbageCollect = true;

                // The collection and the items are unhooked before slots are nulled and the list
                // cleared, so those changes do not forward back into this editor. Afterwards
                // ColumnsFields is null, so members that read it must not be used on a disposed
                // editor.
                if (_columnsFields != null)
                {
                    _columnsFields.UnregisterOnCollectionChanged(_columnsFields_CollectionChanged);
                    _columnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);
                    for (int i = 0; i < _columnsFields.Count; i++)
                    {
                        _columnsFields[i].UnregisterOnPropertyChanging(oFiels_PropertyChanging);
                        _columnsFields[i].UnregisterOnPropertyChanged(oFiels_PropertyChanged);
                        _columnsFields[i] = null;
                    }
                    _columnsFields.Clear();
                    _columnsFields = null;
                }

                _dataSource = null;

                m_bInGarbageCollect = false;
            }

            disposed = true;
        }

        /// <summary>
        /// Reports true only while the disposal teardown is running.
        /// </summary>
        public bool InGarbageCollect
        {
            get
            {
                return m_bInGarbageCollect;
            }
        }



        #endregion
    }
}
