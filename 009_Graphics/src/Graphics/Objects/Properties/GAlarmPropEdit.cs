/*
 * Holds the settings of an alarm list grid (data source, alarm type, an ordered list of column
 * items and an initial column width) and persists them with DataContract. Every edit is reported
 * through PropertyChanging and PropertyChanged. Edits inside the column collection or any of its
 * items are forwarded under the single name ColumnsFields, so listeners see them as changes of one
 * property. Changing Type rebuilds the column list between OnItemMoving and OnItemMoved, keeping
 * only the existing columns the new type shows. SetValue and Clone copy state between instances,
 * CompareTo tests equality, and Dispose unhooks every forwarding handler.
 */
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using WPFHelpers;
using System.Threading;
using WPFHelpers.Controls;
using WPFHelpers.Collections;
using System.Runtime.CompilerServices;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the five DataMember fields are written and read by the DataContract serializer. The
    /// local fields further down are not persisted, and because that serializer does not run the
    /// constructor, they hold their default values on a deserialized instance.
    /// </summary>
    [DataContract(Name = "GAlarmPropEdit", Namespace = "Graphics.Objects.Properties")]
    public class GAlarmPropEdit : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable,
                               IGraphicProperty, IDragDropProperty, ICommonProperty, IDisposable, ITooltip
    {
        #region Properties

        [DataMember(Name = "AlarmType")] private GPropCombo m_eAlarmType;//EventAndAlarmType (ISA-18 Alarm & Event)
        [DataMember(Name = "AlarmDates")] private GPropEditDateTime m_dtAlarmDates;//EventAndAlarmDate (ISA-18 Alarm & Event)
        /// <summary>
        /// The constructor starts it as an empty string and Dispose sets it to null.
        /// </summary>
        [DataMember(Name = "DataSource")] private string _dataSource;
        /// <summary>
        /// The order of items here is the column order, and IsColumnsFieldsEqual compares it
        /// position by position.
        /// </summary>
        [DataMember(Name = "ColumnsFields")] private PHIObservableCollectionWpf<GAlarmPropItem> _columnsFields;
        /// <summary>
        /// Starts at 50 in the constructor and is persisted under the name InitialColumnWidth,
        /// without the s of the property name.
        /// </summary>
        [DataMember(Name = "InitialColumnWidth")] private int _initialColumnsWidth;
        #endregion

        #region Local Fields
        /// <summary>
        /// Backing field of Type; the setter compares against it before any rebuild.
        /// </summary>
        private AlarmTypes m_eType;
        private int m_iSelectedTab;
        /// <summary>
        /// When true (the constructor default), a Type change rebuilds the column list; when false,
        /// only the type field changes.
        /// </summary>
        private bool m_bCanErase;
        private bool m_bInUndoRedo;
        /// <summary>
        /// Set by the ColumnsFields setter and consumed by the next differing InitialColumnsWidth
        /// write, which then raises neither changing nor changed.
        /// </summary>
        private bool m_bAlreadySet;
        /// <summary>
        /// Records the argument of the last SetNotificationChanges call. When true, changing
        /// notifications from the collection and its items are not forwarded, only changed ones.
        /// </summary>
        private bool _bIsSubscribed;
        /// <summary>
        /// Gates the changed notification of Type; it is set from outside through IsLoaded.
        /// </summary>
        private bool m_bIsLoaded;
        private GAlarmPropItem m_SelectedItem;
        private int m_iSelectedIndex;
        #endregion

        #region Implementation of Interfaces
        #region ITooltip

        /// <summary>
        /// Returns null when tooltips are switched off in the project settings, otherwise the
        /// localized grid configuration text.
        /// </summary>
        [Browsable(false)]
        public string TooltipAlarmGridConfig
        {
            get
            {
                if (!ProjectSettingsHandler.ShowTooltip)
                    return null;
                else
                    return StringTable.PropertyGrid_Config_GridConfig;
            }
        }
        #endregion
        #region IGraphicProperty
        /// <summary>
        /// Once true, later Type changes also raise their changed notification.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return m_bIsLoaded;
            }
            set
            {
                m_bIsLoaded = value;
            }
        }
        public bool CanErase
        {
            get
            {
                return m_bCanErase;
            }
            set
            {
                m_bCanErase = value;
            }
        }

        /// <summary>
        /// While true, ColumnsFields, SetColumnsFields and InitialColumnsWidth skip their changing
        /// notification but still raise changed.
        /// </summary>
        public bool InUndoRedo
        {
            get
            {
                return m_bInUndoRedo;
            }
            set
            {
                m_bInUndoRedo = value;
            }
        }

        /// <summary>
        /// Raises changed only on a real change and never raises changing, unlike ColumnsFields and
        /// InitialColumnsWidth.
        /// </summary>
        public string DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    SetChanged("DataSource");
                }
            }
        }

        public int SelectedTab
        {
            get
            {
                return m_iSelectedTab;
            }
            set
            {
                m_iSelectedTab = value;
            }
        }

        public AlarmTypes Type
        {
            get
            {
                return m_eType;
            }
            // Rebuilds ColumnsFields for the new type. Existing items are reused, never created,
            // and kept only when their path belongs to the new type's column set. An unchanged
            // value returns at once, and the changed notification is raised only once IsLoaded is
            // true.
            set
            {
                if (m_eType.Equals(value))
                    return;

                m_eType = value;

                // With CanErase false, only the field is updated; the columns keep their old type
                // and order.
                if (CanErase)
                {
                    //Rebuild the columns arrangement depending on the new alarm type
                    PHIObservableCollectionWpf<GAlarmPropItem> collection = new PHIObservableCollectionWpf<GAlarmPropItem>();
                    // Paths mirrors ColumnsFields index for index, so IndexOf on it gives the
                    // position of the matching item in the old list. With duplicated paths, only
                    // the first matching item is picked.
                    List<string> Paths = new List<string>();

                    // Detaches the collection-changing forwarder and raises ItemMoving, so the
                    // rebuild does not report ColumnsFields as changing. OnItemMoved at the end
                    // puts the forwarder back.
                    OnItemMoving();

                    // Every existing item gets the new type first, so the items copied into the
                    // rebuilt list already carry it.
                    foreach (GAlarmPropItem c in ColumnsFields)
                    {
                        c.Type = m_eType;
                        Paths.Add(c.Path);
                    }

                    #region Tag Columns
                    // These items are built only to obtain the Path each key yields; none of them
                    // is added to the new list.
                    GAlarmPropItem m_colName = new GAlarmPropItem("TAGNAME", m_eType);
                    GAlarmPropItem m_colDescription = new GAlarmPropItem("TAGDESCRIPTION", m_eType);
                    GAlarmPropItem m_colValue = new GAlarmPropItem("TAGVALUE", m_eType);
                    #endregion

                    GAlarmPropItem m_colPriority = new GAlarmPropItem("PRIORITY", m_eType);
                    GAlarmPropItem m_colMessage = new GAlarmPropItem("MESSAGE", m_eType);
                    GAlarmPropItem m_colTime = new GAlarmPropItem("STARTTIME", m_eType);
                    GAlarmPropItem m_colReturnTime = new GAlarmPropItem("RETURNTIME", m_eType);
                    GAlarmPropItem m_colAckTime = new GAlarmPropItem("ACKTIME", m_eType);

                    GAlarmPropItem m_colType = new GAlarmPropItem("TYPE", m_eType);
                    GAlarmPropItem m_colGroup = new GAlarmPropItem("GROUP", m_eType);

                    //EventAndAlarm Columns
                    GAlarmPropItem m_colEventTime = new GAlarmPropItem("EVENTTIME", m_eType);
                    GAlarmPropItem m_colCommentary = new GAlarmPropItem("COMMENTARY", m_eType);

                    // Reused by every lookup below; it holds the item's position in the old list,
                    // not in the list being built.
                    int index = 0;

                    #region Common Columns
                    // Group, priority and message are kept for every type and appended in that
                    // fixed order, ahead of the type-specific columns.
                    if (Paths.Contains(m_colGroup.Path))
                    {
                        index = Paths.IndexOf(m_colGroup.Path);
                        GAlarmPropItem item = ColumnsFields[index];
                        collection.Add(item);
                    }
                    if (Paths.Contains(m_colPriority.Path))
                    {
                        index = Paths.IndexOf(m_colPriority.Path);
                        GAlarmPropItem item = ColumnsFields[index];
                        collection.Add(item);
                    }
                    if (Paths.Contains(m_colMessage.Path))
                    {
                        index = Paths.IndexOf(m_colMessage.Path);
                        GAlarmPropItem item = ColumnsFields[index];
                        collection.Add(item);
                    }
                    #endregion

                    // The branch is chosen by the enum name as text. A type whose name matches
                    // none of the branches keeps only the common columns.
                    string cel = m_eType.ToString();
                    #region History && Online
                    // Each type-specific column goes back to its old index, capped at the current
                    // count. Example: old paths TAGNAME, MESSAGE, PRIORITY, STARTTIME and type
                    // History. The common pass gives PRIORITY, MESSAGE. TAGNAME had index 0 and is
                    // inserted at 0. STARTTIME had index 3, equal to the count 3, so it goes to
                    // the end. The result is TAGNAME, PRIORITY, MESSAGE, STARTTIME.
                    if (cel == "History" || cel == "Online")
                    {
                        if (Paths.Contains(m_colAckTime.Path))
                        {
                            index = Paths.IndexOf(m_colAckTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            // Capping keeps Insert from throwing when the old index lies past the
                            // end of the shorter list being built.
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colName.Path))
                        {
                            index = Paths.IndexOf(m_colName.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colDescription.Path))
                        {
                            index = Paths.IndexOf(m_colDescription.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colValue.Path))
                        {
                            index = Paths.IndexOf(m_colValue.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colTime.Path))
                        {
                            index = Paths.IndexOf(m_colTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colReturnTime.Path))
                        {
                            index = Paths.IndexOf(m_colReturnTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colType.Path))
                        {
                            index = Paths.IndexOf(m_colType.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colCommentary.Path))
                        {
                            index = Paths.IndexOf(m_colCommentary.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                    }
                    #endregion
                    #region Event
                    else if (cel == "Event")
                    {
                        // For Event, the event time is the only column kept besides the common
                        // ones, so tag, start, return, ack, type and commentary columns are
                        // dropped.
                        if (Paths.Contains(m_colEventTime.Path))
                        {
                            index = Paths.IndexOf(m_colEventTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                    }
                    #endregion
                    #region EventAndHistory
                    else if (cel == "EventAndHistory")
                    {
                        // Keeps the tag, time, type and commentary columns plus the event time,
                        // each placed by the same capped old-index rule.
                        if (Paths.Contains(m_colName.Path))
                        {
                            index = Paths.IndexOf(m_colName.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colDescription.Path))
                        {
                            index = Paths.IndexOf(m_colDescription.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colValue.Path))
                        {
                            index = Paths.IndexOf(m_colValue.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colTime.Path))
                        {
                            index = Paths.IndexOf(m_colTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colReturnTime.Path))
                        {
                            index = Paths.IndexOf(m_colReturnTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colEventTime.Path))
                        {
                            index = Paths.IndexOf(m_colEventTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colAckTime.Path))
                        {
                            index = Paths.IndexOf(m_colAckTime.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colType.Path))
                        {
                            index = Paths.IndexOf(m_colType.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                        if (Paths.Contains(m_colCommentary.Path))
                        {
                            index = Paths.IndexOf(m_colCommentary.Path);
                            GAlarmPropItem item = ColumnsFields[index];
                            collection.Insert(index > collection.Count ? collection.Count : index, item);
                        }
                    }
                    #endregion

                    // Registers the collection-changed forwarder on the current list before its
                    // contents are swapped.
                    ColumnsFields.RegisterOnCollectionChanged(_columnsFields_CollectionChanged);

                    // Replaces the contents in place through SetColumnsFields, which raises
                    // ColumnsFields changing and changed and does nothing if the rebuilt list
                    // equals the old one item by item.
                    SetColumnsFields(collection);//here we realy change and apply the new configuration to the selected alarm list 

                    // Restores the collection-changing forwarder (only in unsubscribed mode) and
                    // raises ItemMoved.
                    OnItemMoved();
                }

                if (m_bIsLoaded)
                    SetChanged("Type");
            }
        }

        #region Sorted Columns (combo)

        /// <summary>
        /// Builds a new list of the three localized alignment texts, in left, right, center order,
        /// on every read. A text equal to one already added is skipped, so the list can hold fewer
        /// than three entries.
        /// </summary>
        public List<string> Alignment
        {
            get
            {
                List<string> m_lAlignment = new List<string>();
                string alignLeft = StringTable.AlignLeft;
                if (!m_lAlignment.Contains(alignLeft))
                {
                    m_lAlignment.Add(alignLeft);
                }

                string alignRight = StringTable.AlignRight;
                if (!m_lAlignment.Contains(alignRight))
                {
                    m_lAlignment.Add(alignRight);
                }

                string alignCenter = StringTable.AlignCenter;
                if (!m_lAlignment.Contains(alignCenter))
                {
                    m_lAlignment.Add(alignCenter);
                }

                return m_lAlignment;
            }
        }


        public GAlarmPropItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                // A change is assumed whenever nothing was selected before, even if the new value
                // is also null; otherwise CompareTo decides. GroupBoxVisibility is raised too
                // because it is computed from SelectedItem.
                if (m_SelectedItem == null || (m_SelectedItem != null && m_SelectedItem.CompareTo(value) != 0))
                {
                    m_SelectedItem = value;
                    SetChanged("SelectedItem");
                    SetChanged("GroupBoxVisibility");
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                return m_iSelectedIndex;
            }
            set
            {
                // Raises changed only when the index differs; SetColumnsFields relies on this when
                // it writes the saved index back.
                if (m_iSelectedIndex != value)
                {
                    m_iSelectedIndex = value;
                    SetChanged("SelectedIndex");
                }
            }
        }
        #endregion

        /// <summary>
        /// True only when at least one column exists.
        /// </summary>
        public bool AllowColumnConfig
        {
            get
            {
                if (this.ColumnsFields.Count == 0)
                    return false;
                return true; ;
            }
        }


        public Visibility GroupBoxVisibility
        {
            // Visible only while an item is selected; the SelectedItem setter refreshes it.
            get { return SelectedItem != null ? Visibility.Visible : Visibility.Hidden; }
        }

        public PHIObservableCollectionWpf<GAlarmPropItem> ColumnsFields
        {
            get
            {
                return _columnsFields;
            }
            set
            {
                // Swaps in a different collection instance, unlike SetColumnsFields, which
                // replaces contents. The value must not be null, since IsColumnsFieldsEqual reads
                // its Count. Handlers on the old list and its items are removed before the swap
                // and attached to the new list through SetNotificationChanges, in the current
                // subscription mode.
                if (!IsColumnsFieldsEqual(value))
                {
                    if (!InUndoRedo)
                        SetChanging("ColumnsFields");

                    if (_columnsFields != null)
                    {
                        _columnsFields.UnregisterOnCollectionChanged(_columnsFields_CollectionChanged);
                        _columnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);
                        foreach (GAlarmPropItem oFiels in _columnsFields)
                        {
                            oFiels.UnregisterOnPropertyChanging(oFiels_PropertyChanging);
                            oFiels.UnregisterOnPropertyChanged(oFiels_PropertyChanged);
                        }
                    }

                    _columnsFields = value;
                    SetNotificationChanges(_bIsSubscribed);
                    SetChanged("ColumnsFields");
                    // Marks that the collection was just assigned, so the next differing
                    // InitialColumnsWidth write is silent.
                    m_bAlreadySet = true;
                }
            }
        }

        public int InitialColumnsWidth
        {
            get
            {
                return _initialColumnsWidth;
            }
            set
            {
                // Equal values return at once and leave m_bAlreadySet untouched. If the flag is
                // set, the value is stored without any notification and the flag is cleared;
                // otherwise changing (unless in undo or redo) and changed are raised.
                if (_initialColumnsWidth == value)
                    return;

                if (!InUndoRedo && !m_bAlreadySet)
                    SetChanging("InitialColumnsWidth");

                _initialColumnsWidth = value;

                if (m_bAlreadySet)
                {
                    m_bAlreadySet = false;
                    return;
                }

                SetChanged("InitialColumnsWidth");
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Creates empty defaults, then hooks the empty column collection in unsubscribed mode, so
        /// both changing and changed events of the collection are forwarded.
        /// </summary>
        public GAlarmPropEdit()
        {
            m_eAlarmType = new GPropCombo();
            m_dtAlarmDates = new GPropEditDateTime();
            _dataSource = "";
            _columnsFields = new PHIObservableCollectionWpf<GAlarmPropItem>();
            _initialColumnsWidth = 50;
            m_bCanErase = true;
            m_bIsCommonPropertyEqual = true;

            SetNotificationChanges(false);
        }

        #region ICDProperty implementation
        /// <summary>
        /// Hooks this object onto the current column list and onto each item in it. Changed events
        /// are always forwarded; changing events only when subscribed is false. This method only
        /// registers, so handlers attached by an earlier call stay in place.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            _bIsSubscribed = subscribed;

            // This runs only against the current _columnsFields. The ColumnsFields setter calls it
            // again for a collection assigned later.
            _columnsFields.RegisterOnCollectionChanged(_columnsFields_CollectionChanged);

            if (!_bIsSubscribed)
                _columnsFields.RegisterOnPropertyChanging(_columnsFields_CollectionChanging);

            foreach (GAlarmPropItem oFiels in _columnsFields)
            {
                oFiels.RegisterOnPropertyChanged(oFiels_PropertyChanged);
                if (!_bIsSubscribed)
                    oFiels.RegisterOnPropertyChanging(oFiels_PropertyChanging);
            }
        }
        /// <summary>
        /// Forwards a pending edit of any column item as a change of ColumnsFields as a whole.
        /// </summary>
        void oFiels_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ColumnsFields");
        }
        /// <summary>
        /// Forwards a completed item edit under the ColumnsFields name.
        /// </summary>
        private void oFiels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("ColumnsFields");
        }
        /// <summary>
        /// Forwards the collection's own changing notification under the ColumnsFields name.
        /// </summary>
        private void _columnsFields_CollectionChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ColumnsFields");
        }
        /// <summary>
        /// Raises ColumnsFields changed for every collection change, then hooks a newly added item
        /// so its later edits are forwarded too.
        /// </summary>
        void _columnsFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("ColumnsFields");

            #region RegisterNewItems
            // Only Add actions are handled here, and only the first entry of NewItems is hooked.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                GAlarmPropItem oProperty = e.NewItems[0] as GAlarmPropItem;
                if (oProperty != null)
                {
                    oProperty.RegisterOnPropertyChanged(oFiels_PropertyChanged);
                    if (!_bIsSubscribed)
                        oProperty.RegisterOnPropertyChanging(oFiels_PropertyChanging);
                }
            }
            #endregion
        }

        /// <summary>
        /// Copies the given items into the existing collection instead of replacing it, so handlers
        /// attached to the collection itself stay in place. Returns early when both lists match
        /// item by item.
        /// </summary>
        public void SetColumnsFields(PHIObservableCollectionWpf<GAlarmPropItem> collection)
        {
            if (IsColumnsFieldsEqual(collection))
                return;

            // SelectedIndex is saved before the replacement and written back after it; its setter
            // raises changed only if the index was altered in between.
            int selectedIndex = SelectedIndex;

            if (!InUndoRedo)
                SetChanging("ColumnsFields");

            ColumnsFields.SetCollection(collection);

            // Every item now in the list is hooked, in the same subscription mode that
            // SetNotificationChanges uses.
            foreach (GAlarmPropItem oFiels in _columnsFields)
            {
                oFiels.RegisterOnPropertyChanged(oFiels_PropertyChanged);
                if (!_bIsSubscribed)
                    oFiels.RegisterOnPropertyChanging(oFiels_PropertyChanging);
            }

            SetChanged("ColumnsFields");
            this.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Order-sensitive: the lists are equal only when the counts match and each pair at the
        /// same index compares to 0. Two empty lists are equal, and a null argument throws because
        /// Count is read.
        /// </summary>
        public bool IsColumnsFieldsEqual(PHIObservableCollectionWpf<GAlarmPropItem> oFiels)
        {
            #region Columns
            if (oFiels.Count != ColumnsFields.Count)
                return false;

            for (int i = 0; i < oFiels.Count; i++)
            {
                if (oFiels[i].CompareTo(ColumnsFields[i]) != 0)
                    return false;
            }
            #endregion
            return true;
        }
        #endregion

        #region ITextAnnotationProperty Implementation
        private bool m_bIsCommonPropertyEqual;
        private bool m_bIsMoving;
        private ItemMovingHandler ud;
        private ItemMovingHandler ue;

        /// <summary>
        /// The setter raises changed on every write, even when the value is the same.
        /// </summary>
        public Visibility IsVisible
        {
            get { return m_oIsVisible; }
            set
            {
                m_oIsVisible = value;
                SetChanged("IsVisible");
            }
        }
        #region INotifyPropertyChanged implementation

        private Visibility m_oIsVisible;

        // Using a temp variable is faster than using EventHandler<PropertyChangedEventArgs>
        // directly since that could result in an extra null check each time
        // an event is raised.
        private PropertyChangedEventHandler ub;
        /// <summary>
        /// Add and remove swap the delegate with Interlocked.CompareExchange and retry when another
        /// thread changed the field between the read and the swap, so no subscription is lost and
        /// no lock is needed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = ub;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ub, newHandler, oldHandler);

                } while (currentHandler != oldHandler);

            }
            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = ub;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ub, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (ub != null)
                ub(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Does nothing while the application is being validated. Before adding, every attached
        /// delegate whose Method equals the handler's method is removed. Matching is by method
        /// only, so a delegate for the same method on another target object is dropped as well, and
        /// at most one handler per method remains.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (ub != null)
            {
                System.Delegate[] delegates = ub.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    System.Delegate del = delegates[i];
                    if (del.Method == handler.Method)
                        this.PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
            this.PropertyChanged += handler;
        }
        /// <summary>
        /// Removes every attached delegate whose method equals the handler's, whatever its target;
        /// does nothing when none is attached.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (ub == null)
                return;

            System.Delegate[] delegates = ub.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                System.Delegate del = delegates[i];
                if (del.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }
        #endregion
        #region INotifyPropertyChanging implementation

        // Using a temp variable is faster than using EventHandler<PropertyChangingEventArgs>
        // directly since that could result in an extra null check each time
        // an event is raised.
        private PropertyChangingEventHandler uc;
        /// <summary>
        /// Uses the same lock-free add and remove as PropertyChanged, on the uc field.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler currentHandler = uc;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref uc, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
            remove
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler currentHandler = uc;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref uc, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Private, unlike SetChanged, so only this class raises changing; nothing happens without
        /// handlers.
        /// </summary>
        private void SetChanging(string name)
        {
            if (uc != null)
                uc(this, new PropertyChangingEventArgs(name));
        }
        /// <summary>
        /// Follows the same one-handler-per-method rule and validation guard as
        /// RegisterOnPropertyChanged.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (uc != null)
            {
                System.Delegate[] delegates = uc.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    System.Delegate del = delegates[i];
                    if (del.Method == handler.Method)
                        this.PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
            this.PropertyChanging += handler;
        }
        /// <summary>
        /// Removes by method, whatever the target, like UnregisterOnPropertyChanged.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (uc == null)
                return;

            System.Delegate[] delegates = uc.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                System.Delegate del = delegates[i];
                if (del.Method == handler.Method)
                {
                    this.PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
        }
        #endregion
        #endregion

        #region ICloneable implementation
        public object Clone()
        {
            // Creates the runtime type, so a subclass is cloned as itself. Type is set while the
            // clone's column list is still empty, so the rebuild in its setter has nothing to
            // reorder. The cloned columns are assigned afterwards and keep their order, which
            // leaves m_bAlreadySet set on the clone.
            GAlarmPropEdit oClonedObject = (GAlarmPropEdit)Activator.CreateInstance(GetType());
            oClonedObject.DataSource = DataSource;
            oClonedObject.InitialColumnsWidth = InitialColumnsWidth;
            oClonedObject.SelectedIndex = SelectedIndex;
            oClonedObject.Type = Type;
            oClonedObject.ColumnsFields = (PHIObservableCollectionWpf<GAlarmPropItem>)ColumnsFields.Clone();
            return oClonedObject;
        }
        #endregion

        #region IComparable Implementation
        /// <summary>
        /// Returns 0 only when type, data source, columns (in order) and initial width all match,
        /// and 1 otherwise, including for null or an object of another type. It never returns a
        /// negative value, so it tests equality rather than order. SelectedIndex is not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAlarmPropEdit oToComapreWith = obj as GAlarmPropEdit;
            if (oToComapreWith == null)
                return 1;

            AlarmTypes alarmType = oToComapreWith.Type;
            if (alarmType.Equals(Type))
            {
                if (oToComapreWith.DataSource.Equals(DataSource))
                {
                    if (!IsColumnsFieldsEqual(oToComapreWith.ColumnsFields))
                        return 1;

                    if (oToComapreWith.InitialColumnsWidth != InitialColumnsWidth)
                        return 1;

                    return 0;
                }
            }
            return 1;
        }
        #endregion

        #region GProperty Implementation
        public void SetValue(object newValue, string propertyName)
        {
            // Copies from another GAlarmPropEdit; any other kind of object is ignored.
            GAlarmPropEdit oProp = newValue as GAlarmPropEdit;

            if (oProp == null)
                return;

            switch (propertyName)
            {
                // A null name, IsVisible or SelectedIndex copies every member; a specific name
                // copies only that member, and unknown names do nothing.
                case null:
                case "IsVisible":
                case "SelectedIndex":
                    SetColumnsFields(oProp.ColumnsFields);
                    InitialColumnsWidth = oProp.InitialColumnsWidth;
                    DataSource = oProp.DataSource;
                    // Type is applied last, so when it differs and CanErase is true, the column
                    // rebuild works on the columns just copied.
                    Type = oProp.Type;
                    break;
                case "ColumnsFields":
                    SetColumnsFields(oProp.ColumnsFields);
                    break;
                case "Type":
                    Type = oProp.Type;
                    break;
                case "InitialColumnsWidth":
                    InitialColumnsWidth = oProp.InitialColumnsWidth;
                    break;
                case "DataSource":
                    DataSource = oProp.DataSource;
                    break;
                default:
                    break;
            }
        }
        #endregion

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            // Starts true in the constructor and raises changed only on a real change.
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        #region ICommonProperty Members

        /// <summary>
        /// Empty here; a subclass may override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }
        #endregion

        #region IErrorProperty Members
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts every text and never adds to errors.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Only raises a changed notification named TooltipName.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }
        #endregion

        #region IDragDropProperty
        
        public bool IsMoving
        {
            get
            {
                return m_bIsMoving;
            }
            set
            {
                m_bIsMoving = value;
            }
        }

        #region ItemMoving Event

        /// <summary>
        /// Uses the same lock-free add and remove as PropertyChanged, on the ud field.
        /// </summary>
        public event ItemMovingHandler ItemMoving
        {
            add
            {
                ItemMovingHandler oldHandler;
                ItemMovingHandler currentHandler = ud;
                do
                {
                    oldHandler = currentHandler;
                    ItemMovingHandler newHandler = (ItemMovingHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ud, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
            remove
            {
                ItemMovingHandler oldHandler;
                ItemMovingHandler currentHandler = ud;
                do
                {
                    oldHandler = currentHandler;
                    ItemMovingHandler newHandler = (ItemMovingHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ud, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }
        /// <summary>
        /// Detaches the collection-changing forwarder before raising ItemMoving, so the list's
        /// changing notifications are not forwarded until OnItemMoved. The two are meant to be
        /// called as a pair, as the Type setter does.
        /// </summary>
        public void OnItemMoving()
        {
            ColumnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);

            if (ud != null)
                ud(this);
        }
        #endregion

        #region ItemMoved Event

        /// <summary>
        /// Uses the same lock-free add and remove as ItemMoving, on the ue field.
        /// </summary>
        public event ItemMovingHandler ItemMoved
        {
            add
            {
                ItemMovingHandler oldHandler;
                ItemMovingHandler currentHandler = ue;
                do
                {
                    oldHandler = currentHandler;
                    ItemMovingHandler newHandler = (ItemMovingHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ue, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
            remove
            {
                ItemMovingHandler oldHandler;
                ItemMovingHandler currentHandler = ue;
                do
                {
                    oldHandler = currentHandler;
                    ItemMovingHandler newHandler = (ItemMovingHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref ue, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }
        /// <summary>
        /// Reattaches the collection-changing forwarder only in unsubscribed mode, matching
        /// SetNotificationChanges, then raises ItemMoved.
        /// </summary>
        public void OnItemMoved()
        {
            if (!_bIsSubscribed)
                ColumnsFields.RegisterOnPropertyChanging(_columnsFields_CollectionChanging);

            if (ue != null)
                ue(this);
        }
        #endregion
        #endregion

        private static Dictionary<string, string> m_lAlarmTypesPaths;
        /// <summary>
        /// Built on first read and kept in a static field shared by all instances. It maps each
        /// column path key used in the Type setter to its localized display name, and the names are
        /// read from StringTable only at that first read.
        /// </summary>
        public static Dictionary<string, string> AlarmTypesPaths
        {
            get
            {
                if (m_lAlarmTypesPaths == null)
                {
                    m_lAlarmTypesPaths = new Dictionary<string, string>() {
                    { "TAGNAME", StringTable.DisplayName_IAlarm_TagName },
                    { "TAGDESCRIPTION", StringTable.DisplayName_IAlarm_TagDescription },
                    { "TAGVALUE", StringTable.DisplayName_IAlarm_TagValue },
                    { "PRIORITY", StringTable.DisplayName_Priority },
                    { "MESSAGE", StringTable.DisplayName_Message },
                    { "STARTTIME", StringTable.DisplayName_IAlarm_StartTime },
                    { "RETURNTIME", StringTable.DisplayName_IAlarm_ReturnTime},
                    { "ACKTIME", StringTable.DisplayName_IAlarm_AckTime},
                    { "TYPE", StringTable.DisplayName_IAlarm_Type},
                    { "GROUP", StringTable.DisplayName_IAlarm_Group},
                    { "EVENTTIME", StringTable.DisplayName_IUserEvent_EventTime},
                    { "COMMENTARY", StringTable.DisplayName_IAlarm_Commentary},
                    };

                };
                return m_lAlarmTypesPaths;
            }
        }

        /// <summary>
        /// True only while Dispose(true) is tearing down the column list.
        /// </summary>
        public bool InGarbageCollect
        {
            get
            {
                return m_bInGarbageCollect;
            }
        }

        #region "Dispose" methods - prevent memory leaks
        bool m_bInGarbageCollect;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool disposed = false;
        /// <summary>
        /// Unhooks this object from the column list and each of its items, empties the list and
        /// drops it, so ColumnsFields returns null afterwards. A second call does nothing because
        /// of the disposed flag; with disposing false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called. 
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources. 
                if (disposing)
                {
                    m_bInGarbageCollect = true;

                    // Dispose managed resources.                    
                    if (_columnsFields != null)
                    {
                        _columnsFields.UnregisterOnCollectionChanged(_columnsFields_CollectionChanged);
                        _columnsFields.UnregisterOnPropertyChanging(_columnsFields_CollectionChanging);

                        // Handlers are removed from each item before its slot is cleared, since
                        // the item is unreachable from here once the slot is null.
                        for (int i = 0; i < _columnsFields.Count; i++)
                        {
                            _columnsFields[i].UnregisterOnPropertyChanging(oFiels_PropertyChanging);
                            _columnsFields[i].UnregisterOnPropertyChanged(oFiels_PropertyChanged);
                            _columnsFields[i] = null;
                        }

                        _columnsFields.Clear();
                        _columnsFields = null;
                    }

                    if (_dataSource != null)
                        _dataSource = null;

                    m_bInGarbageCollect = false;
                }

                // Note disposing has been done.
                disposed = true;
            }
        }

        #endregion
    }
}
