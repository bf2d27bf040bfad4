/*
 * Holds the settings of an alarm view: an alarm-type combo, grid column settings, tag settings, a
 * date range, event and type filters, a grouping flag and a commentary flag. Each setting is a
 * child property object, and the alarm type chosen in the combo decides which of the others are
 * visible. Once SetNotificationChanges has wired them, the children's change events arrive in
 * ProcessPropertyChanged and ProcessPropertyChanging. These methods turn them into this object's
 * own PropertyChanged and PropertyChanging events under fixed names. Data-contract serialization
 * stores the children, and OnDeserializedConfiguration rebuilds any that the stored data lacks.
 */
#region Using directives

using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using WPFHelpers;
using WPFHelpers.Collections;

#endregion

namespace Graphics.Objects
{
    /// <summary>
    /// Stored member names come from the DataMember names rather than the field names, so a field
    /// can be renamed without changing what is read from or written to stored data.
    /// </summary>
    [DataContract(Name = "GAlarmPropertiesConfiguration", Namespace = "Graphics.Objects")]
    public class GAlarmPropertiesConfiguration : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region Properties

        /// <summary>
        /// The four options are filled in by the constructor or by OnDeserializedConfiguration, in
        /// the order Online, History, Event, EventAndHistory; SelectedIndex is cast straight to
        /// AlarmTypes wherever the grid type is set.
        /// </summary>
        [DataMember(Name = "AlarmType")]
        private GPropCombo mAlarmType;

        [DataMember(Name = "Config")]
        private GAlarmPropEdit mGridConfig;

        [DataMember(Name = "AlarmTags")]
        private GAlarmTagEdit mTagConfig;

        /// <summary>
        /// Copy of TagConfig.CompoundDo, refreshed in ProcessPropertyChanged whenever any child
        /// reports a "CompoundDo" change; it is a plain field with no DataMember, so it is not
        /// serialized.
        /// </summary>
        public bool CompoundDo;

        /// <summary>
        /// Last argument given to SetNotificationChanges; it decides whether the changing handlers
        /// are attached.
        /// </summary>
        private bool mNotificationsSubscribed;

        /// <summary>
        /// Set at the end of Dispose(bool) so that a second dispose call returns at once.
        /// </summary>
        private bool mDisposed;

        [OrderAttribute(0),
            OrderCategory(CategoryIndex.General),
            AttributeTooltip("PropertyGrid_Config_AlarmConfiguration_Type"),
            AttributeDisplayName("DisplayName_AlarmType"),
            AttributeDescription("Description_AlarmType")]
        public GPropCombo AlarmType
        {
            get { return mAlarmType; }
            // The order is: store the combo, push its index to GridConfig.Type as an AlarmTypes
            // value, then raise the change and update visibility. A null value throws when
            // SelectedIndex is read.
            set
            {
                mAlarmType = value;

                GridConfig.Type = (AlarmTypes)value.SelectedIndex;

                SetChanged("AlarmType");

                // Indices 1 and 3 (History and EventAndHistory in the option list) show the date
                // range, and any other index hides it. For example, index 3 shows both AlarmDates
                // and TagConfig, while index 2 hides both. The visibility of TypeFilter,
                // GroupHistAlarms and EnableCommentary is only changed in ProcessPropertyChanged,
                // when the combo itself reports a change.
                if (this.AlarmType.SelectedIndex == 3 || this.AlarmType.SelectedIndex == 1)
                {
                    AlarmDates.IsVisible = Visibility.Visible;

                    SetChanged("AlarmDates");
                }
                else
                {
                    AlarmDates.IsVisible = Visibility.Collapsed;

                    SetChanged("AlarmDates");
                }

                if (this.AlarmType.SelectedIndex == 2)
                    TagConfig.IsVisible = Visibility.Collapsed;
                else
                    TagConfig.IsVisible = Visibility.Visible;

                SetChanged("TagConfig");

                SetChanged("EventsFilter");
            }
        }
        
        [OrderAttribute(1),
            OrderCategory(CategoryIndex.General),
            AttributeTooltip("PropertyGrid_Config_GridConfig"),
            AttributeDisplayName("DisplayName_GAlarmGridConfig"),
            AttributeDescription("Description_GAlarmGridConfig")]
        public GAlarmPropEdit GridConfig
        {
            get
            {
                return mGridConfig;
            }
            set
            {
                // The setter raises no notification, and handlers that SetNotificationChanges
                // attached to the earlier instance do not move to the new one; changes from a
                // replacement are forwarded only after SetNotificationChanges runs again.
                mGridConfig = value;
            }
        }

        [OrderAttribute(2),
            OrderCategory(CategoryIndex.General),
            AttributeTooltip("PropertyGrid_Config_AlarmConfig_TagConfig"),
            AttributeDisplayName("DisplayName_TagConfig"),
            AttributeDescription("Description_TagConfig")]
        public GAlarmTagEdit TagConfig
        {
            get { return mTagConfig; }
            set
            {
                // Like GridConfig, this only swaps the reference; its visibility is driven by the
                // alarm-type index, and it is collapsed for index 2.
                mTagConfig = value;
            }
        }


        [DataMember(Name = "AlarmDates")]
        private GPropEditDateTime mAlarmDates;
        [OrderAttribute(3),
            OrderCategory(CategoryIndex.General),
            AttributeDisplayName("DisplayName_AlarmDateRange"),
            AttributeDescription("Description_StartDate")]
        public GPropEditDateTime AlarmDates
        {
            get { return mAlarmDates; }
            set
            {
                // The notification raised here carries the name "StartDate", not "AlarmDates", so
                // listeners keyed on "AlarmDates" are not told of the swap.
                mAlarmDates = value;

                SetChanged("StartDate");
            }
        }


        [DataMember(Name = "EventsFilter")]
        private GAlarmEventFilter mEventsFilter;
        [OrderAttribute(4),
            OrderCategory(CategoryIndex.General),
            AttributeTooltip("PropertyGrid_Config_AlarmConfig_Filters"),
            AttributeDisplayName("DisplayName_EventsFilter"),
            AttributeDescription("Description_EventsFilter")]
        public GAlarmEventFilter EventsFilter
        {
            get { return mEventsFilter; }
            set
            {
                // ProcessPropertyChanged writes FilterAlarmType on this object whenever the grid
                // reports a change to SelectedItem or Type.
                mEventsFilter = value;
            }
        }

        [DataMember(Name = "TypeFilter")]
        private GAlarmFilterType mTypeFilter;
        [OrderAttribute(4),
            OrderCategory(CategoryIndex.General),
            AttributeTooltip("PropertyGrid_Config_AlarmConfig_TypeFilter"),
            AttributeDisplayName("DisplayName_TypeFilter"),
            AttributeDescription("Description_TypeFilter")]
        public GAlarmFilterType TypeFilter
        {
            get { return mTypeFilter; }
            set
            {
                // The visibility is set from the alarm-type index (collapsed only for index 2) in
                // ProcessPropertyChanged and in OnDeserializedConfiguration.
                mTypeFilter = value;
            }
        }

        [DataMember(Name = "GroupHistAlarms")]
        private GPropBool mGroupHistAlarms;
        [OrderAttribute(5),
            OrderCategory(CategoryIndex.General),
            AttributeDisplayName("DisplayName_GroupHistAlarms"),
            AttributeDescription("Description_GroupHistAlarms")]
        public GPropBool GroupHistAlarms
        {
            get { return mGroupHistAlarms; }
            set
            {
                // Visible only for alarm-type indices 1 and 3; setDefaults collapses it.
                mGroupHistAlarms = value;
            }
        }


        [DataMember(Name = "EnableCommentary")]
        private GPropBool mEnableCommentary;
        /// <summary>
        /// Listed under the Configuration category rather than General, and visible only while the
        /// alarm type index is 0.
        /// </summary>
        [AttributeCategory("Category_Configuration"),
            OrderCategory(CategoryIndex.Configuration),
            AttributeTooltip("PropertyGrid_Config_AlarmConfig_EnableCommentary"),
            AttributeDisplayName("DisplayName_EnableCommentary"),
            AttributeDescription("Description_EnableCommentary")]
        public GPropBool EnableCommentary
        {
            get { return mEnableCommentary; }
            set
            {             
                mEnableCommentary = value;
            }
        }


        /// <summary>
        /// Snapshot of AlarmDates taken in OnDeserializedConfiguration and exposed read-only
        /// through InitialDates; on a freshly constructed object it stays null until
        /// deserialization happens.
        /// </summary>
        private GPropEditDateTime InitialDatesValue;
        [Browsable(false)]
        public GPropEditDateTime InitialDates
        {
            get { return InitialDatesValue; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates all eight child objects, so no getter returns null on a new instance. Note that
        /// deserialization bypasses this constructor, which is why OnDeserializedConfiguration
        /// repeats part of this work.
        /// </summary>
        public GAlarmPropertiesConfiguration()
        {
            mAlarmType = new GPropCombo();
            mGridConfig = new GAlarmPropEdit();
            mTagConfig = new GAlarmTagEdit();
            mAlarmDates = new GPropEditDateTime();
            mEventsFilter = new GAlarmEventFilter();
            mTypeFilter = new GAlarmFilterType();
            mGroupHistAlarms = new GPropBool();
            mEnableCommentary = new GPropBool();


            // The order of this list fixes the meaning of AlarmType.SelectedIndex throughout the
            // class: 0 Online, 1 History, 2 Event, 3 EventAndHistory.
            List<string> typesList = new List<string>();

            // Create types List
            typesList.Add(AlarmTypes.Online.ToString());
            typesList.Add(AlarmTypes.History.ToString());
            typesList.Add(AlarmTypes.Event.ToString());
            typesList.Add(AlarmTypes.EventAndHistory.ToString());

            // Assign options PropGrid
            this.AlarmType.Options = typesList;

            // The date editor starts disabled, and nothing in this class enables it again.
            this.AlarmDates.IsEnabled = false;

            // No handler can be attached yet, so this raises nothing on a newly built object.
            SetChanged("AlarmDates");

            // Exit constructor
            return;
        }
        #endregion

        #region Public Methods'
        /// <summary>
        /// Writes the combo's SelectedIndex directly, not through the AlarmType setter, so the
        /// setter's GridConfig.Type and visibility updates do not run here.
        /// </summary>
        public void setDefaults()
        {
            // Setting Alarm Format
            this.AlarmType.SelectedIndex = 0;

            // Each column is built with the alarm type cast from index 0 via Enum.ToObject, so all
            // nine items share the same type value.
            GAlarmPropItem col_tagname = new GAlarmPropItem("TAGNAME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_priority = new GAlarmPropItem("PRIORITY", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_message = new GAlarmPropItem("MESSAGE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_description = new GAlarmPropItem("TAGDESCRIPTION", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_startime = new GAlarmPropItem("STARTTIME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_endtime = new GAlarmPropItem("RETURNTIME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_type = new GAlarmPropItem("TYPE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_group = new GAlarmPropItem("GROUP", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));
            GAlarmPropItem col_value = new GAlarmPropItem("TAGVALUE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), AlarmType.SelectedIndex));

            // Replaces the whole column collection. Its order (tag name, description, priority,
            // message, start, return, type, group, value) differs from the order in which the
            // items were created above.
            this.GridConfig.ColumnsFields = new PHIObservableCollectionWpf<GAlarmPropItem>
            {
                col_tagname,
                col_description,
                col_priority,
                col_message,
                col_startime,
                col_endtime,
                col_type,
                col_group,
                col_value
            };

            // A relative range reaching backward one hour: TimeSpan(1, 0, 0) is one hour and zero
            // minutes.
            this.AlarmDates.IsAbsolut = false;
            this.AlarmDates.IndexCBStart = 2;

            this.AlarmDates.DateRelative = new TimeSpan(1, 0, 0);
            this.AlarmDates.IsBackward = true;

            // The type filter starts visible and shows acknowledged, activated and normalized
            // alarms alike.
            this.TypeFilter.IsVisible = Visibility.Visible;
            this.TypeFilter.ShowAcked = true;
            this.TypeFilter.ShowActivated = true;
            this.TypeFilter.ShowNormalized = true;

            // Hides Group history alarms
            this.GroupHistAlarms.IsVisible = Visibility.Collapsed;

            // Commentary is visible here because index 0 was just selected, matching the rule in
            // ProcessPropertyChanged.
            this.EnableCommentary.IsVisible = Visibility.Visible;

            // Exit function
            return;
        }

        /// <summary>
        /// Changed-handlers go onto all eight children whatever the argument is, and the grid, tag
        /// and event filter children then get the flag passed on. TagConfig and AlarmType are
        /// dereferenced before any null check, so this must run before Dispose.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            mNotificationsSubscribed = subscribed;

            this.AlarmType.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.AlarmDates.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.GridConfig.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.TagConfig.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.EventsFilter.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.TypeFilter.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.GroupHistAlarms.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.EnableCommentary.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            this.GridConfig.SetNotificationChanges(subscribed);

            if (this.TagConfig != null)
                this.TagConfig.SetNotificationChanges(subscribed);

            if (this.EventsFilter != null)
                this.EventsFilter.SetNotificationChanges(subscribed);

            // Changing-handlers are attached only when subscribed is false.
            if (!mNotificationsSubscribed)
            {
                this.AlarmType.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.AlarmDates.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.GridConfig.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.TagConfig.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.EventsFilter.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.TypeFilter.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.GroupHistAlarms.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                this.EnableCommentary.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            return;
        }


        /// <summary>
        /// Turns a child's change into this object's change, choosing the branch by comparing the
        /// sender's reference with each child; property names decide what is ignored or forwarded.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Checked before any sender test, so a "CompoundDo" change from any child copies
            // TagConfig.CompoundDo and stops there.
            if (e.PropertyName == "CompoundDo")
            {
                CompoundDo = TagConfig.CompoundDo;

                SetChanged("CompoundDo");
                return;
            }

            string name = e.PropertyName;

            // These names are dropped for every sender. As a result, the IsVisible and
            // FilterAlarmType writes made further down are not forwarded again as fresh changes.
            if (name == "IsCommonPropertyEqual" || name == "Error" || name == "IsVisible" || name == "FilterAlarmType")
                return;

            if (obj == AlarmDates)
            {
                // Date changes are published under the name "AlarmsDate".
                SetChanged("AlarmsDate");
                return;
            }

            // A combo change rebuilds the dependent state. For index 2, TagConfig, TypeFilter,
            // GroupHistAlarms and EnableCommentary are all collapsed. For index 0, all except
            // GroupHistAlarms are visible. For index 1 or 3, GroupHistAlarms is shown and
            // EnableCommentary hidden.
            if (obj == AlarmType)
            {
                // The grid's InUndoRedo is raised around the type change and selection reset, then
                // lowered again after the date visibility is set.
                GridConfig.InUndoRedo = true;

                GridConfig.Type = (AlarmTypes)AlarmType.SelectedIndex;

                // The count check keeps ColumnsFields[0] from throwing on an empty collection; an
                // empty grid keeps its old selection.
                if (GridConfig.ColumnsFields.Count > 0)
                {
                    GridConfig.SelectedIndex = 0;
                    GridConfig.SelectedItem = GridConfig.ColumnsFields[0];
                }

                // Unlike the AlarmType setter, this test compares the enum value in
                // GridConfig.Type rather than the combo index.
                if (GridConfig.Type == AlarmTypes.History || GridConfig.Type == AlarmTypes.EventAndHistory)
                    AlarmDates.IsVisible = Visibility.Visible;
                else
                    AlarmDates.IsVisible = Visibility.Collapsed;

                SetChanged("AlarmDates");

                GridConfig.InUndoRedo = false;

                if (AlarmType.SelectedIndex != 2)
                    TagConfig.IsVisible = Visibility.Visible;
                else
                    TagConfig.IsVisible = Visibility.Collapsed;

                SetChanged("TagConfig");

                if (AlarmType.SelectedIndex != 2)
                    TypeFilter.IsVisible = Visibility.Visible;
                else
                    TypeFilter.IsVisible = Visibility.Collapsed;

                if (AlarmType.SelectedIndex == 2 || AlarmType.SelectedIndex == 0)
                    GroupHistAlarms.IsVisible = Visibility.Collapsed;
                else
                    GroupHistAlarms.IsVisible = Visibility.Visible;

                if (AlarmType.SelectedIndex == 0)
                    EnableCommentary.IsVisible = Visibility.Visible;
                else
                    EnableCommentary.IsVisible = Visibility.Collapsed;

                // Three names are raised, so bindings for the filters and the combo refresh
                // together after a type switch.
                SetChanged("EventsFilter");
                SetChanged("AlarmType");
                SetChanged("TypeFilter");
                return;
            }

            if (obj == GridConfig)
            {
                // A selection change or a group-box visibility change inside the grid is not
                // treated as a change to the configuration.
                if (name != "SelectedIndex" && name != "SelectedItem" && name != "GroupBoxVisibility")
                    SetChanged("GridConfig");

                // Keeps the events filter's alarm type in step with the grid's type. The
                // FilterAlarmType notification this may cause is dropped by the name filter above.
                if (name == "SelectedItem" || name == "Type")
                    EventsFilter.FilterAlarmType = GridConfig.Type;

                return;
            }

            if (obj == TagConfig)
            {
                // Selection and visibility changes in the tag editor are not forwarded; any other
                // tag change is forwarded as a TagConfig change.
                if (name != "SelectedIndex" && name != "SelectedItem" && name != "GroupBoxVisibility" && name != "IsVisible")
                    SetChanged("TagConfig");

                return;
            }

            if (obj == EventsFilter)
            {
                SetChanged("EventsFilter");
                return;
            }

            if (obj == TypeFilter)
            {
                SetChanged("TypeFilter");
                return;
            }

            if (obj == GroupHistAlarms)
            {
                SetChanged("GroupHistAlarms");
                return;
            }

            // Any sender that is not one of the eight children falls through to here and is
            // ignored.
            if (obj != EnableCommentary)
                return;

            SetChanged("EnableCommentary");

            return;
        }

        /// <summary>
        /// Maps the sender to the name of a pending change. Several names differ from the property
        /// names ("AlarmsDate", "AGridConfig", "ATypeFilter", "AEnableCommentary"), so listeners
        /// must match these exact strings.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == AlarmDates)
            {
                SetChanging("AlarmsDate");
                return;
            }

            if (obj == AlarmType)
            {
                SetChanging("AlarmType");
                return;
            }

            if (obj == GridConfig)
            {
                SetChanging("AGridConfig");
                return;
            }

            if (obj == TagConfig)
            {
                SetChanging("TagConfig");
                return;
            }

            if (obj == EventsFilter)
            {
                SetChanging("EventsFilter");
                return;
            }

            if (obj == TypeFilter)
            {
                SetChanging("ATypeFilter");
                return;
            }
         
            if (obj == EnableCommentary)
            {
                SetChanging("AEnableCommentary");
                return;
            }

            if (obj != GroupHistAlarms)
                return;

            SetChanging("GroupHistAlarms");

            return;
        }

        /// <summary>
        /// 'PropertyChanged' event it's fired when a property in the object is changed. This event it's define
        /// in order to implement the interface notify property. The objects bind using a DataContext in their
        /// different child control use this event in order to know if it's requires update or not the value
        /// shown in the control. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            return;
        }

        /// <summary>
        /// While LogicalCompiler.ValidatingApplication is true, registration is skipped entirely.
        /// Otherwise any handler with the same method is removed first, so registering twice leaves
        /// a single copy.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChanged != null)
                this.UnregisterOnPropertyChanged(handler);

            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Loops over a snapshot from GetInvocationList, so removing entries inside the loop does
        /// not disturb it, and every match is removed. Matching is by method only, so a handler
        /// using the same method but bound to another target object is removed as well.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
                return;

            Delegate[] delegates = this.PropertyChanged.GetInvocationList();
            for (int i = 0; i < delegates.Length; ++i)
            {
                Delegate del = delegates[i];
                if (del.Method != handler.Method)
                    continue;

                this.PropertyChanged -= del as PropertyChangedEventHandler;
            }
        }

        /// <summary>
        /// 'PropertyChanging' event it's fired when a property in the object is going to be changed. 
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void SetChanging(string name)
        {
            if (this.PropertyChanging == null)
                return;

            PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Follows the same rules as RegisterOnPropertyChanged: nothing is registered during
        /// application validation, and earlier handlers with the same method are replaced.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChanging != null)
                this.UnregisterOnPropertyChanging(handler);

            this.PropertyChanging += handler;
        }

        /// <summary>
        /// Matches by method only and removes every matching entry found in the snapshot of the
        /// invocation list.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging == null)
                return;

            Delegate[] delegates = this.PropertyChanging.GetInvocationList();
            for (int i = 0; i < delegates.Length; ++i)
            {
                Delegate del = delegates[i];
                if (del.Method != handler.Method)
                    continue;

                this.PropertyChanging -= del as PropertyChangingEventHandler;
            }
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Assigning through the setters matters. The AlarmType setter writes the clone's index
        /// into the GridConfig made by the constructor, and that GridConfig is then replaced by the
        /// cloned one on the next line. CompoundDo, InitialDates, IsCommonPropertyEqual, InUndoRedo
        /// and any subscriptions are not copied.
        /// </summary>
        public virtual object Clone()
        {
            GAlarmPropertiesConfiguration cloned = new GAlarmPropertiesConfiguration();

            cloned.AlarmType = this.AlarmType.Clone() as GPropCombo;
            cloned.GridConfig = this.GridConfig.Clone() as GAlarmPropEdit;
            cloned.TagConfig = this.TagConfig.Clone() as GAlarmTagEdit;
            cloned.AlarmDates = this.AlarmDates.Clone() as GPropEditDateTime;
            cloned.EventsFilter = this.EventsFilter.Clone() as GAlarmEventFilter;
            cloned.TypeFilter = this.TypeFilter.Clone() as GAlarmFilterType;
            cloned.GroupHistAlarms = this.GroupHistAlarms.Clone() as GPropBool;
            cloned.EnableCommentary = this.EnableCommentary.Clone() as GPropBool;
            return cloned;
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Returns only 0 or 1, so it acts as an equality test rather than an ordering. A null or
        /// another type gives 1, and the checks stop at the first child whose own CompareTo is
        /// non-zero.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAlarmPropertiesConfiguration alarmConfig = obj as GAlarmPropertiesConfiguration;
            if ((object)alarmConfig == null)
                return 1;

            if (AlarmType.CompareTo(alarmConfig.AlarmType) != 0) // Alarm Type
                return 1;

            if (GridConfig.CompareTo(alarmConfig.GridConfig) != 0) // Grid alarms configuration
                return 1;

            if (TagConfig.CompareTo(alarmConfig.TagConfig) != 0) // Tag configuration
                return 1;

            if (AlarmDates.CompareTo(alarmConfig.AlarmDates) != 0) // Dates filter
                return 1;

            if (EventsFilter.CompareTo(alarmConfig.EventsFilter) != 0) // Events filter
                return 1;

            if (TypeFilter.CompareTo(alarmConfig.TypeFilter) != 0) // Type filter
                return 1;

            if (EnableCommentary.CompareTo(alarmConfig.EnableCommentary) != 0) // Enable Commentary Configuration
                return 1;

            if (GroupHistAlarms.CompareTo(alarmConfig.GroupHistAlarms) != 0) // Group query Alarms
                return 1;

            // Objects are equals
            return 0;
        }

        #endregion

        #region IGraphicProperty interface
        /// <summary>
        /// With an empty name, the whole configuration is handed to five children: the combo, grid,
        /// tags, dates and events filter. TypeFilter, GroupHistAlarms and EnableCommentary are not
        /// updated. A value that is not a GAlarmPropertiesConfiguration changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                GAlarmPropertiesConfiguration alarmCfg = newValue as GAlarmPropertiesConfiguration;
                if (alarmCfg == null)
                    return;

                this.AlarmType.SetValue(alarmCfg, propertyName);
                this.GridConfig.SetValue(alarmCfg, propertyName);
                this.TagConfig.SetValue(alarmCfg, propertyName);
                this.AlarmDates.SetValue(alarmCfg, propertyName);
                this.EventsFilter.SetValue(alarmCfg, propertyName);

                return;
            }

            // The first character picks a case, and then an exact match picks the child, which
            // receives the value with a null name. For example, "GroupHistAlarms" reaches case 'G'
            // and sets that child, while "Alarm" reaches case 'A', matches nothing and changes
            // nothing.
            char propName = propertyName[0];

            switch (propName)
            {
                case 'A':
                    {
                        if (propertyName == "AlarmType")
                            this.AlarmType.SetValue(newValue, null);
                        else if (propertyName == "AlarmDates")
                            this.AlarmDates.SetValue(newValue, null);

                        break;
                    }

                case 'G':
                    {
                        if (propertyName == "GridConfig")
                            this.GridConfig.SetValue(newValue, null);
                        else if (propertyName == "GroupHistAlarms")
                            this.GroupHistAlarms.SetValue(newValue, null);
                        break;
                    }
                case 'T':
                    {
                        if (propertyName == "TypeFilter")
                            this.TypeFilter.SetValue(newValue, null);
                        else if (propertyName == "TagConfig")
                            this.TagConfig.SetValue(newValue, null);

                        break;
                    }

                case 'E':
                    {
                        if (propertyName == "EventsFilter")
                            this.EventsFilter.SetValue(newValue, null);
                        else if (propertyName == "EnableCommentary")
                            this.EnableCommentary.SetValue(newValue, null);
                        break;
                    }

                default:
                    break;
            }

            return;
        }
        #endregion

        #region ICommonProperty Members
        /// <summary>
        /// Raises its change only when the value actually changes; the same name coming from a
        /// child is ignored by ProcessPropertyChanged.
        /// </summary>
        bool mIsCommonPropertyEqual = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return mIsCommonPropertyEqual;
            }
            set
            {
                if (mIsCommonPropertyEqual != value)
                {
                    mIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        #endregion
        /// <summary>
        /// Property "InUndoRedo".
        /// This property is used to indicate when a command of undo-redo is active.
        /// This property it's used in order to avoid that some controls of the editor modify the
        /// value of the property when this is running.
        /// </summary>
        bool mInUndoRedo = true;
        /// <summary>
        /// Starts true. No code in this class reads it; ProcessPropertyChanged toggles the grid's
        /// flag, not this one.
        /// </summary>
        [Browsable(false)]
        public bool InUndoRedo {
            get
            {
                return mInUndoRedo;
            }
            set
            {
                if (mInUndoRedo == value)
                    return;

                mInUndoRedo = value;
            }
        }

        #region ICloneableValidation
        /// <summary>
        /// Nothing to copy; this type adds no validation events of its own.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            return;
        }

        /// <summary>
        /// The text, propertyName and filePath arguments are not used. Because &amp;= does not
        /// short-circuit, TagConfig is validated even when AlarmDates fails, so errors from both
        /// are added to the list.
        /// </summary>
        public bool Validate(string text, ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors,
            string propertyName = "", string objectName = "",
            string fileName = "", string filePath = "")
        {
            bool isValid = this.AlarmDates.Validate("", ref errors, "Alarm Dates", objectName, fileName, "");

            isValid &= this.TagConfig.Validate("", ref errors, "Alarm Tag Edit", objectName, fileName, "");

            return isValid;
        }
        #endregion

        #region ICloneableHasValidationError

        [Browsable(false)]
        public bool HasError
        {
            // Only the tag editor and the date range are checked; errors in the other children do
            // not count here.
            get
            {
                if (TagConfig.HasError)
                    return true;
                if (AlarmDates.HasError)
                    return true;
                return false;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: the real work happens in Dispose(true), and finalization is
        /// suppressed afterward.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// New delegate instances are passed for unsubscription; this relies on each child's
        /// unregister matching by method, as this class's own Unregister methods do. After disposal
        /// every child field is null, so most members then throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed)
                return;

            if (disposing)
            {
                if (this.AlarmType != null)
                {
                    this.AlarmType.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.AlarmType.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.AlarmType.Dispose();
                    mAlarmType = null;
                }

                if (this.GridConfig != null)
                {
                    this.GridConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.GridConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.GridConfig.Dispose();
                    mGridConfig = null;
                }

                if (this.TagConfig != null)
                {
                    this.TagConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.TagConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.TagConfig.Dispose();
                    mTagConfig = null;
                }
               
                if (this.AlarmDates != null)
                {
                    this.AlarmDates.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.AlarmDates.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.AlarmDates.Dispose();
                    mAlarmDates = null;
                }

                if (this.EventsFilter != null)
                {
                    this.EventsFilter.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.EventsFilter.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.EventsFilter.Dispose();
                    mEventsFilter = null;
                }

                if (this.TypeFilter != null)
                {
                    this.TypeFilter.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.TypeFilter.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.TypeFilter.Dispose();
                    mTypeFilter = null;
                }

                if (this.EnableCommentary != null)
                {
                    this.EnableCommentary.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.EnableCommentary.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.EnableCommentary.Dispose();
                    mEnableCommentary = null;
                }

                if (this.GroupHistAlarms != null)
                {
                    this.GroupHistAlarms.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    this.GroupHistAlarms.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    this.GroupHistAlarms.Dispose();
                    mGroupHistAlarms = null;
                }
            }

            mDisposed = true;

            return;
        }
        #endregion
        /// <summary>
        /// Just before writing, each tag item refreshes its property dictionary so that the stored
        /// data reflects its current state; with a null TagConfig, nothing is done.
        /// </summary>
        [OnSerializing]
        void OnSerializingConfiguration(StreamingContext context)
        {
            int i;
            
            if (this.TagConfig == null)
                return;

            for (i = 0; i < this.TagConfig.Items.Count; i++)
                this.TagConfig.Items[i].UpdateAlarmPropertiesDictionary();
        }
        /// <summary>
        /// DataContractSerializer does not run the constructor, so children absent from the stored
        /// data arrive as null. This method fills them in, with the combo rebuilt first because the
        /// later visibility choices read its SelectedIndex. GridConfig and TagConfig are not
        /// recreated when missing.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedConfiguration(StreamingContext context)
        {
            int i;

            if (mAlarmType == null)
            {
                mAlarmType = new GPropCombo();

                List<string> typesList = new List<string>();

                // Create types List
                typesList.Add(AlarmTypes.Online.ToString());
                typesList.Add(AlarmTypes.History.ToString());
                typesList.Add(AlarmTypes.Event.ToString());
                typesList.Add(AlarmTypes.EventAndHistory.ToString());

                // Assign options PropGrid
                mAlarmType.Options = typesList;
            }

            if (this.TagConfig != null)
            {
                for (i = 0; i < this.TagConfig.Items.Count; i++)
                {
                    // While the viewer's tag manager is running, every full name is looked up from
                    // TagName. Otherwise a full name is computed only for items that have a Tag
                    // but no TagFullName yet.
                    if (Kernel.Tag.ViewerTagManager.IsRunning)
                        this.TagConfig.Items[i].TagFullName = Kernel.Tag.ViewerTagManager.GetFullTagName(this.TagConfig.Items[i].TagName);
                    else if (this.TagConfig.Items[i].Tag != null && this.TagConfig.Items[i].TagFullName == null)
                        this.TagConfig.Items[i].UpdateTagFullName();
                }
            }

            if (mAlarmDates == null)
                mAlarmDates = new GPropEditDateTime();

            // Taken after the null check, so the snapshot always exists once deserialization has
            // finished.
            InitialDatesValue = mAlarmDates.Clone() as GPropEditDateTime;

            if (mEventsFilter == null)
                mEventsFilter = new GAlarmEventFilter();

            // A missing type filter gets the same visibility rule as elsewhere (collapsed only for
            // index 2) and shows all three categories.
            if (mTypeFilter == null)
            {
                mTypeFilter = new GAlarmFilterType();

                if (mAlarmType.SelectedIndex == 2)
                    mTypeFilter.IsVisible = System.Windows.Visibility.Collapsed;
                else
                    mTypeFilter.IsVisible = System.Windows.Visibility.Visible;

                mTypeFilter.ShowAcked = true;
                mTypeFilter.ShowActivated = true;
                mTypeFilter.ShowNormalized = true;
            }

            if (mGroupHistAlarms == null)
            {
                mGroupHistAlarms = new GPropBool();

                // For example, stored data with index 3 but no grouping flag gets a visible flag;
                // index 0 or 2 gets a hidden one.
                if (mAlarmType.SelectedIndex == 1 || mAlarmType.SelectedIndex == 3)
                    mGroupHistAlarms.IsVisible = System.Windows.Visibility.Visible;
                else
                    mGroupHistAlarms.IsVisible = System.Windows.Visibility.Collapsed;
            }

            // A missing commentary flag starts false and is visible only for index 0.
            if (mEnableCommentary == null)
            {
                mEnableCommentary = new GPropBool();
                mEnableCommentary.Value = false;

                if (mAlarmType.SelectedIndex == 0)
                    mEnableCommentary.IsVisible = System.Windows.Visibility.Visible;
                else
                    mEnableCommentary.IsVisible = System.Windows.Visibility.Collapsed;
            }

            return;
        }
    }

}
