/*
 * Holds the design-time settings of an alarm view: which alarm source is shown, the grid columns,
 * the tag list, a date range, event and type filters, and grouping and commentary flags. Each
 * setting is a child property object stored as a data member. The selected alarm type decides
 * which other children are visible, both in the AlarmType setter and in ProcessPropertyChanged
 * when the combo changes on its own. Once SetNotificationChanges hooks the children, their change
 * and changing events are re-raised under this object's property names. Clone, CompareTo and
 * SetValue work child by child, serialization callbacks refresh tag data before writing and
 * rebuild missing children after reading, and Dispose unhooks and releases all eight children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    [DataContract(Name = "GAlarmPropertiesConfiguration", Namespace = "Graphics.Objects")]
    public class GAlarmPropertiesConfiguration : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        /// <summary>
        /// Combo whose index selects the alarm source. The constructor fills its options as Online,
        /// History, Event, EventAndHistory, so index 2 is Event and indices 1 and 3 are the two
        /// history kinds; every visibility rule below depends on this order.
        /// </summary>
        [DataMember(Name = "AlarmType")] private GPropCombo _alarmType;

        [DataMember(Name = "Config")] private GAlarmPropEdit _config = new GAlarmPropEdit();

        [DataMember(Name = "AlarmTags")] private GAlarmTagEdit _alarmTags = new GAlarmTagEdit();

        [DataMember(Name = "AlarmDates")] private GPropEditDateTime _alarmDates = new GPropEditDateTime();

        [DataMember(Name = "EventsFilter")] private GAlarmEventFilter _eventsFilter = new GAlarmEventFilter();

        [DataMember(Name = "TypeFilter")] private GAlarmFilterType _typeFilter = new GAlarmFilterType();

        [DataMember(Name = "GroupHistAlarms")] private GPropBool _groupHistAlarms = new GPropBool();

        [DataMember(Name = "EnableCommentary")]
        private GPropBool _enableCommentary = new GPropBool();

        /// <summary>
        /// Copy of the date range as it was just after deserialization, taken in
        /// OnDeserializedConfiguration; it stays null for instances built by the constructor or by
        /// Clone.
        /// </summary>
        private GPropEditDateTime initialDates;

        /// <summary>
        /// Records the flag last passed to SetNotificationChanges.
        /// </summary>
        private bool _isSubscribed;

        /// <summary>
        /// Mirror of the tag edit's CompoundDo value, refreshed in ProcessPropertyChanged whenever
        /// any hooked child reports a "CompoundDo" change.
        /// </summary>
        public bool CompoundDo;

        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_AlarmType")]
        [AttributeDescription("Description_AlarmType")]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfiguration_Type")]
        [OrderAttribute(0)]
        public GPropCombo AlarmType
        {
            get => _alarmType;
            // Assigning a combo re-applies the type-driven visibility to the current children and
            // raises AlarmType, AlarmDates, TagConfig and EventsFilter. Example: an index of 1
            // shows the dates and the tags; an index of 2 collapses both. Type filter, grouping
            // and commentary visibility are not changed here, only in ProcessPropertyChanged. The
            // value must not be null, because its SelectedIndex is read at once.
            set
            {
                _alarmType = value;
                // Casts the raw index straight to AlarmTypes, so the enum's values must line up
                // with the option order set in the constructor.
                GridConfig.Type = (AlarmTypes)value.SelectedIndex;

                SetChanged("AlarmType");

                if (value.SelectedIndex == 3 || value.SelectedIndex == 1)
                {
                    AlarmDates.IsVisible = Visibility.Visible;
                }
                else
                {
                    AlarmDates.IsVisible = Visibility.Collapsed;
                }

                SetChanged("AlarmDates");

                if (value.SelectedIndex == 2)
                {
                    TagConfig.IsVisible = Visibility.Collapsed;
                }
                else
                {
                    TagConfig.IsVisible = Visibility.Visible;
                }

                SetChanged("TagConfig");
                SetChanged("EventsFilter");
            }
        }

        [OrderAttribute(1)]
        [AttributeTooltip("PropertyGrid_Config_GridConfig")]
        [AttributeDescription("Description_GAlarmGridConfig")]
        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_GAlarmGridConfig")]
        public GAlarmPropEdit GridConfig
        {
            get => _config;
            // Unlike AlarmType, this plain setter and the ones on TagConfig, EventsFilter,
            // TypeFilter, GroupHistAlarms and EnableCommentary raise nothing and hook nothing. A
            // replaced child gets no ProcessPropertyChanged handler until SetNotificationChanges
            // is called again.
            set
            {
                _config = value;
            }
        }

        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_TagConfig")]
        [AttributeDescription("Description_TagConfig")]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfig_TagConfig")]
        [OrderAttribute(2)]
        public GAlarmTagEdit TagConfig
        {
            get => _alarmTags;
            set
            {
                _alarmTags = value;
            }
        }


        [OrderAttribute(3)]
        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_AlarmDateRange")]
        [AttributeDescription("Description_StartDate")]
        public GPropEditDateTime AlarmDates
        {
            get => _alarmDates;
            set
            {
                // The old child keeps any handlers this object registered on it, and the new one
                // has none until SetNotificationChanges runs again.
                _alarmDates = value;
                SetChanged("StartDate");
            }
        }

     

        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_EventsFilter")]
        [AttributeDescription("Description_EventsFilter")]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfig_Filters")]
        [OrderAttribute(4)]
        public GAlarmEventFilter EventsFilter
        {
            get => _eventsFilter;
            set
            {
                _eventsFilter = value;
            }
        }


        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_TypeFilter")]
        [AttributeDescription("Description_TypeFilter")]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfig_TypeFilter")]
        [OrderAttribute(4)]
        public GAlarmFilterType TypeFilter
        {
            get => _typeFilter;
            set
            {
                _typeFilter = value;
            }
        }


        [OrderAttribute(5)]
        [OrderCategory(CategoryIndex.DesignNotEditable)]
        [AttributeDisplayName("DisplayName_GroupHistAlarms")]
        [AttributeDescription("Description_GroupHistAlarms")]
        public GPropBool GroupHistAlarms
        {
            get => _groupHistAlarms;
            set
            {
                _groupHistAlarms = value;
            }
        }

        [OrderCategory(CategoryIndex.MainCategory)]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_AlarmConfig_EnableCommentary")]
        [AttributeDisplayName("DisplayName_EnableCommentary")]
        [AttributeDescription("Description_EnableCommentary")]
        public GPropBool EnableCommentary
        {
            get => _enableCommentary;
            set
            {
                _enableCommentary = value;
            }
        }


        /// <summary>
        /// Hidden from the property display by Browsable(false); read-only access to the snapshot
        /// taken at load time.
        /// </summary>
        [Browsable(false)]
        public GPropEditDateTime InitialDates => initialDates;

        /// <summary>
        /// Constructor
        /// </summary>
        public GAlarmPropertiesConfiguration()
        {
            // Field initializers have already created every other child; only the combo is created
            // here, and its selected index is left at the combo's own default.
            _alarmType = new GPropCombo();

            var properties = new List<string>();
            properties.Add(AlarmTypes.Online.ToString());
            properties.Add(AlarmTypes.History.ToString());
            properties.Add(AlarmTypes.Event.ToString());
            properties.Add(AlarmTypes.EventAndHistory.ToString());

            AlarmType.Options = properties;

            // Disables the date editor itself, which is separate from the IsVisible flag that the
            // type rules toggle later.
            AlarmDates.IsEnabled = false; // By default is AlarmTypes.Online

            SetChanged("AlarmDates");
        }

        /// <summary>
        /// Puts a new configuration into the Online state with nine standard columns, a relative
        /// date range and all three type-filter flags on. It sets the combo's index in place rather
        /// than through the AlarmType setter, so none of that setter's side effects run here.
        /// </summary>
        public void setDefaults()
        {
            AlarmType.SelectedIndex = 0;

            // Each column item takes the alarm type cast from the index just set to 0, so all nine
            // columns are built for the first enum value.
            GAlarmPropItem priority = new GAlarmPropItem("PRIORITY", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem message = new GAlarmPropItem("MESSAGE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem tagname = new GAlarmPropItem("TAGNAME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem tagdescription = new GAlarmPropItem("TAGDESCRIPTION", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem tagvalue = new GAlarmPropItem("TAGVALUE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem starttime = new GAlarmPropItem("STARTTIME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem returntime = new GAlarmPropItem("RETURNTIME", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem type = new GAlarmPropItem("TYPE", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));
            GAlarmPropItem group = new GAlarmPropItem("GROUP", (AlarmTypes)Enum.ToObject(typeof(AlarmTypes), _alarmType.SelectedIndex));

            // The order of this collection, not the order in which the items were created, decides
            // the column order. It starts with TAGNAME and TAGDESCRIPTION and ends with TAGVALUE.
            GridConfig.ColumnsFields =
                new WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmPropItem> { tagname, tagdescription, priority, message, starttime, returntime, type, group, tagvalue };

            // A relative range with a span of one hour (TimeSpan of 1 h, 0 min, 0 s) and
            // IsBackward set.
            AlarmDates.IsAbsolut = false;
            AlarmDates.IndexCBStart = 2;
            AlarmDates.DateRelative = new TimeSpan(1, 0, 0);
            AlarmDates.IsBackward = true;

            _typeFilter.IsVisible = Visibility.Visible;
            _typeFilter.ShowAcked = true;
            _typeFilter.ShowActivated = true;
            _typeFilter.ShowNormalized = true;

            // Matches the Online rules in ProcessPropertyChanged: grouping is hidden for index 0
            // and commentary is shown only for index 0.
            _groupHistAlarms.IsVisible = Visibility.Collapsed;
            _enableCommentary.IsVisible = Visibility.Visible;
        }

        /// <summary>
        /// Hooks this object's change handler to all eight children and passes the flag on to the
        /// grid config, tag edit and event filter. Call it after the children are in place, and
        /// again after replacing one. The changing handler is hooked only when the flag is false;
        /// when it is true the method returns before that step.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            _isSubscribed = subscribed;

            // Each child's Register method may first drop an earlier delegate with the same
            // method, as this class's own Register methods do, so repeated calls are meant to
            // avoid stacking duplicate handlers.
            _alarmType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _alarmDates.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _config.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _alarmTags.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _eventsFilter.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _typeFilter.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _groupHistAlarms.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _enableCommentary.RegisterOnPropertyChanged(ProcessPropertyChanged);

            _config.SetNotificationChanges(subscribed);
            _alarmTags.SetNotificationChanges(subscribed);
            _eventsFilter.SetNotificationChanges(subscribed);

            if (_isSubscribed)
            {
                return;
            }

            _alarmType.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _alarmDates.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _config.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _alarmTags.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _eventsFilter.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _typeFilter.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _groupHistAlarms.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _enableCommentary.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }

        /// <summary>
        /// Turns a child's change into notifications under this object's names, and applies the
        /// alarm-type rules when the combo itself changes. The sender is compared by reference with
        /// the current fields, so events from a child that has been replaced fall through every
        /// branch.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Handled before the name filter, whichever child sent it. The value is always read
            // from the tag edit.
            if (e.PropertyName == "CompoundDo")
            {
                CompoundDo = _alarmTags.CompoundDo;
                SetChanged("CompoundDo");
                return;
            }

            string propertyName = e.PropertyName;

            // These names are dropped before any branch runs. This includes the FilterAlarmType
            // change that this method itself pushes into the event filter, so that push never
            // comes back here.
            if (propertyName == "IsCommonPropertyEqual" || propertyName == "Error" ||
                propertyName == "IsVisible" || propertyName == "FilterAlarmType")
            {
                return;
            }

            // Visibility by index, applied below. 0 Online: dates hidden, tags shown, type filter
            // shown, grouping hidden, commentary shown. 1 History and 3 EventAndHistory: dates,
            // tags, type filter and grouping shown, commentary hidden. 2 Event: all five hidden.
            if (obj == _alarmType)
            {
                // The grid config is flagged as InUndoRedo while its type and selection are
                // rewritten, and the flag is cleared after the date visibility is set.
                _config.InUndoRedo = true;
                _config.Type = (AlarmTypes)_alarmType.SelectedIndex;

                // Resets the grid selection to the first column, but only when there is one; with
                // no columns the selection is left as it was.
                if (_config.ColumnsFields.Count > 0)
                {
                    _config.SelectedIndex = 0;
                    _config.SelectedItem = _config.ColumnsFields[0];
                }

                // Date visibility is tested on the cast enum value, while the other rules test raw
                // indices 1 and 3; both agree only while the enum order matches the option order.
                if (_config.Type == AlarmTypes.History || _config.Type == AlarmTypes.EventAndHistory)
                {
                    _alarmDates.IsVisible = Visibility.Visible;
                }
                else
                {
                    _alarmDates.IsVisible = Visibility.Collapsed;
                }

                SetChanged("AlarmDates");

                _config.InUndoRedo = false;

                _alarmTags.IsVisible = _alarmType.SelectedIndex == 2 ? Visibility.Collapsed : Visibility.Visible;
                SetChanged("TagConfig");

                _typeFilter.IsVisible = _alarmType.SelectedIndex == 2 ? Visibility.Collapsed : Visibility.Visible;

                if (_alarmType.SelectedIndex == 2 || _alarmType.SelectedIndex == 0)
                {
                    _groupHistAlarms.IsVisible = Visibility.Collapsed;
                }
                else
                {
                    _groupHistAlarms.IsVisible = Visibility.Visible;
                }

                _enableCommentary.IsVisible = _alarmType.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;

                SetChanged("EventsFilter");
                SetChanged("AlarmType");
                SetChanged("TypeFilter");
            }
            else if (obj == _config)
            {
                // Changes to selection and group-box visibility inside the grid config are not
                // reported as a GridConfig change; any other property name is.
                if (propertyName != "SelectedIndex" && propertyName != "SelectedItem" && propertyName != "GroupBoxVisibility")
                {
                    SetChanged("GridConfig");
                }

                // Keeps the event filter's alarm type in step with the grid config whenever the
                // grid's type or selected item changes.
                if (propertyName == "SelectedItem" || propertyName == "Type")
                {
                    _eventsFilter.FilterAlarmType = new AlarmTypes?(_config.Type);
                }
            }
            else if (obj == _alarmTags)
            {
                if (propertyName != "SelectedIndex" && propertyName != "SelectedItem" && propertyName != "GroupBoxVisibility")
                {
                    SetChanged("TagConfig");
                }
            }
            else if (obj == _alarmDates)
            {
                SetChanged("AlarmsDate");
            }
            else if (obj == _eventsFilter)
            {
                SetChanged("EventsFilter");
            }
            else if (obj == _typeFilter)
            {
                SetChanged("TypeFilter");
            }
            else if (obj == _groupHistAlarms)
            {
                SetChanged("GroupHistAlarms");
            }
            else if (obj == _enableCommentary)
            {
                SetChanged("EnableCommentary");
            }
        }

        /// <summary>
        /// Forwards a child's changing event under a name of this object. A sender that matches
        /// none of the eight fields is ignored.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == _alarmType)
            {
                SetChanging("AlarmType");
            }
            else if (obj == _config)
            {
                SetChanging("AGridConfig");
            }
            else if (obj == _alarmDates)
            {
                SetChanging("AlarmsDate");
            }
            else if (obj == _eventsFilter)
            {
                SetChanging("EventsFilter");
            }
            else if (obj == _alarmTags)
            {
                SetChanging("TagConfig");
            }
            else if (obj == _typeFilter)
            {
                SetChanging("ATypeFilter");
            }
            else if (obj == _groupHistAlarms)
            {
                SetChanging("GroupHistAlarms");
            }
            else
            {
                if (obj != _enableCommentary)
                    return;
                SetChanging("AEnableCommentary");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this object as the sender; does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// While LogicalCompiler.ValidatingApplication is true, no handler is attached at all.
        /// Otherwise any existing delegate over the same method is removed first, so registering
        /// twice leaves one copy.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Works on a snapshot of the invocation list, so removing delegates inside the loop is
            // safe for the iteration. A null event returns early.
            Delegate[] invocationList = PropertyChanged?.GetInvocationList();
            if (invocationList == null)
                return;
            for (int index = 0; index < invocationList.Length; ++index)
            {
                var oDelegateToRemove = invocationList[index];

                // Matches by method only, not by target object, so every subscribed delegate over
                // that method is removed, whatever instance it is bound to.
                if (oDelegateToRemove.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)oDelegateToRemove;
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string name)
        {
            if (PropertyChanging == null)
                return;
            PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanged: skipped while validating, de-duplicated by
        /// method.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            
            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same snapshot-and-match-by-method removal as UnregisterOnPropertyChanged, applied to
            // the changing event.
            Delegate[] invocationList = PropertyChanging?.GetInvocationList();
            if (invocationList == null)
                return;
            for (int index = 0; index < invocationList.Length; ++index)
            {
                var oDelegateToRemove = invocationList[index];
                if (oDelegateToRemove.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)oDelegateToRemove;
            }
        }

        #region CLONE

        /// <summary>
        /// Builds a new instance through the constructor and assigns a clone of each child through
        /// the public setters. AlarmType is assigned first, so its setter's visibility and type
        /// changes land on the new instance's default GridConfig, AlarmDates and TagConfig, which
        /// the next assignments replace with clones that keep their own state. The copy has no
        /// subscribers, no hooked child handlers, CompoundDo false and a null InitialDates.
        /// </summary>
        public virtual object Clone()
        {
            GAlarmPropertiesConfiguration propertiesAlarm = new GAlarmPropertiesConfiguration();

            propertiesAlarm.AlarmType = this._alarmType.Clone() as GPropCombo;
            propertiesAlarm.GridConfig = this._config.Clone() as GAlarmPropEdit;
            propertiesAlarm.TagConfig = this._alarmTags.Clone() as GAlarmTagEdit;
            propertiesAlarm.AlarmDates = this._alarmDates.Clone() as GPropEditDateTime;
            propertiesAlarm.EventsFilter = this._eventsFilter.Clone() as GAlarmEventFilter;
            propertiesAlarm.TypeFilter = this._typeFilter.Clone() as GAlarmFilterType;
            propertiesAlarm.GroupHistAlarms = this._groupHistAlarms.Clone() as GPropBool;
            propertiesAlarm.EnableCommentary = this._enableCommentary.Clone() as GPropBool;

            return propertiesAlarm;
        }

        /// <summary>
        /// Serves as an equality test, not an ordering: it returns 0 only when obj is this type and
        /// all eight children compare as 0, and 1 in every other case, never -1. Example: the same
        /// alarm type but a different grid config gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is GAlarmPropertiesConfiguration propertiesAlarm))
                return 1;
            if (_alarmType.CompareTo(propertiesAlarm._alarmType) != 0)
                return 1;
            if (_config.CompareTo(propertiesAlarm._config) != 0)
                return 1;
            if (_alarmTags.CompareTo(propertiesAlarm._alarmTags) != 0)
                return 1;
            if (_alarmDates.CompareTo(propertiesAlarm._alarmDates) != 0)
                return 1;
            if (_eventsFilter.CompareTo(propertiesAlarm._eventsFilter) != 0)
                return 1;
            if (_typeFilter.CompareTo(propertiesAlarm._typeFilter) != 0)
                return 1;
            if (_groupHistAlarms.CompareTo(propertiesAlarm._groupHistAlarms) != 0)
                return 1;
            if (_enableCommentary.CompareTo(propertiesAlarm._enableCommentary) != 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Two modes. A null or empty name copies a whole configuration child by child. A known
        /// property name passes newValue to that one child with a null name. Unknown names are
        /// ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // Only a whole configuration is accepted here; any other value is ignored. Each
                // child gets its counterpart in the configuration and the empty name.
                GAlarmPropertiesConfiguration configuration = newValue as GAlarmPropertiesConfiguration;
                if (configuration == null)
                    return;

                _alarmType.SetValue(configuration._alarmType, propertyName);
                _config.SetValue(configuration._config, propertyName);
                _alarmTags.SetValue(configuration._alarmTags, propertyName);
                _alarmDates.SetValue(configuration._alarmDates, propertyName);
                _eventsFilter.SetValue(configuration._eventsFilter, propertyName);
                _typeFilter.SetValue(configuration._typeFilter, propertyName);
                _groupHistAlarms.SetValue(configuration._groupHistAlarms, propertyName);
                _enableCommentary.SetValue(configuration._enableCommentary, propertyName);
                return;
            }

            switch (propertyName)
            {
                case "AlarmType":
                    // The combo is updated in place, so the AlarmType setter's side effects don't
                    // run; any type-driven visibility change comes only through
                    // ProcessPropertyChanged if the combo reports it.
                    _alarmType.SetValue(newValue, null);
                    return;

                case "TagConfig":
                    _alarmTags.SetValue(newValue, null);
                    return;

                case "AlarmDates":
                    _alarmDates.SetValue(newValue, null);
                    return;

                case "GridConfig":
                    _config.SetValue(newValue, null);
                    return;

                case "TypeFilter":
                    _typeFilter.SetValue(newValue, null);
                    return;

                case "EventsFilter":
                    _eventsFilter.SetValue(newValue, null);
                    return;

                case "GroupHistAlarms":
                    _groupHistAlarms.SetValue(newValue, null);
                    return;

                case "EnableCommentary":
                    _enableCommentary.SetValue(newValue, null);
                    return;
            }
        }

        #endregion

        #region ICommonProperty Members

        /// <summary>
        /// Starts true; the setter raises IsCommonPropertyEqual only when the value actually
        /// changes, and ProcessPropertyChanged ignores that name coming from children.
        /// </summary>
        private bool bPropertyEqual = true;

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get => bPropertyEqual;
            set
            {
                if (bPropertyEqual == value)
                {
                    return;
                }

                bPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #endregion ICommonProperty Members

        #region IValidable Members

        /// <summary>
        /// Backs InUndoRedo. It starts true and changes raise no notification.
        /// </summary>
        private bool bValidating = true;

        [Browsable(false)]
        public bool InUndoRedo
        {
            get => bValidating;
            set
            {
                if (bValidating == value)
                {
                    return;
                }

                bValidating = value;
            }
        }

        #region CloneValidation

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Always validates the dates; validates the tags unless the alarm type index is 2 (Event),
        /// where the tag editor is hidden. Both children append to the same errors list, and the
        /// results are combined with &amp;= so a failure in one does not skip the other. Example:
        /// dates fail and tags pass, so the result is false and only the date errors are added.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "",
            string fileName = "", string filePath = "")
        {
            bool flag = _alarmDates.Validate("", ref errors, "Alarm Dates", objectName, fileName, "");

            if (_alarmType.SelectedIndex != 2)
            {
                flag &= _alarmTags.Validate("", ref errors, "Alarm Tag Edit", objectName, fileName, "");
            }

            return flag;
        }

        [Browsable(false)]
        public bool HasError
        {
            // True when either the dates or the tags report an error. Unlike Validate, the tags
            // are counted here even for the Event type.
            get
            {
                if (!_alarmDates.HasError)
                {
                    return _alarmTags.HasError;
                }

                return true;
            }
        }

        #endregion CloneValidation

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Set once disposal has run, so later calls return at once.
        /// </summary>
        private bool liberado;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, each non-null child has this object's handlers removed and is then
        /// disposed and set to null, so afterwards the public properties return null. With false,
        /// only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (liberado)
            {
                return;
            }

            if (disposing)
            {
                if (_alarmType != null)
                {
                    _alarmType.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _alarmType.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _alarmType.Dispose();
                    _alarmType = null;
                }

                if (_config != null)
                {
                    _config.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _config.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _config.Dispose();
                    _config = null;
                }

                if (_alarmTags != null)
                {
                    _alarmTags.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _alarmTags.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _alarmTags.Dispose();
                    _alarmTags = null;
                }

                if (_alarmDates != null)
                {
                    _alarmDates.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _alarmDates.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _alarmDates.Dispose();
                    _alarmDates = null;
                }

                if (_eventsFilter != null)
                {
                    _eventsFilter.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _eventsFilter.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _eventsFilter.Dispose();
                    _eventsFilter = null;
                }

                if (_typeFilter != null)
                {
                    _typeFilter.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _typeFilter.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _typeFilter.Dispose();
                    _typeFilter = null;
                }

                if (_enableCommentary != null)
                {
                    _enableCommentary.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _enableCommentary.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _enableCommentary.Dispose();
                    _enableCommentary = null;
                }

                if (_groupHistAlarms != null)
                {
                    _groupHistAlarms.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _groupHistAlarms.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _groupHistAlarms.Dispose();
                    _groupHistAlarms = null;
                }
            }

            liberado = true;
        }

        #region OrderingSaved

        [OnSerializing]
        private void OnSerializingConfiguration(StreamingContext context)
        {
            // Runs before writing so that the stored data of each tag item reflects its current
            // state. A null tag edit or an empty list is skipped.
            if (_alarmTags is not null)
            {
                if (_alarmTags.Items.Count > 0)
                {
                    for (int i = 0; i < _alarmTags.Items.Count; i++)
                    {
                        _alarmTags.Items[i].UpdateAlarmPropertiesDictionary(); // Force update TagsAlarm
                    }
                }
            }

        }

        #endregion

        #region OrderingLoaded

        /// <summary>
        /// it reinstantiates the properties that have not been deserialized from the JSON and that are used in the design.
        /// </summary>
        /// <param name="strc">Needed but not used</param>
        [OnDeserialized]
        private void OnDeserializedConfiguration(StreamingContext strc)
        {
            // Rebuilt first because the null checks below read _alarmType.SelectedIndex. A rebuilt
            // combo gets the same four options as the constructor, with its index left at the
            // combo default.
            if (_alarmType is null)
            {
                _alarmType = new GPropCombo();
                _alarmType.Options = new List<string>();
                _alarmType.Options.Add(AlarmTypes.Online.ToString());
                _alarmType.Options.Add(AlarmTypes.History.ToString());
                _alarmType.Options.Add(AlarmTypes.Event.ToString());
                _alarmType.Options.Add(AlarmTypes.EventAndHistory.ToString());
            }

            if (_alarmTags is not null)
            {
                if (_alarmTags.Items.Count > 0)
                {
                    for (var i = 0; i < _alarmTags.Items.Count; i++)
                    {
                        // While the viewer's tag manager is running, every item's full name is
                        // resolved again from its TagName. Otherwise a full name is filled in only
                        // when the item has a Tag and no full name yet.
                        if (Kernel.Tag.ViewerTagManager.IsRunning)
                        {
                            _alarmTags.Items[i].TagFullName = ViewerTagManager.GetFullTagName(_alarmTags.Items[i].TagName);
                        }
                        else if (_alarmTags.Items[i].Tag is not null && _alarmTags.Items[i].TagFullName == null)
                        {
                            _alarmTags.Items[i].UpdateTagFullName();
                        }
                    }
                }
            }

            if (_alarmDates is null)
            {
                _alarmDates = new GPropEditDateTime();
            }

            // Taken after the null check, so InitialDates is never null once deserialization has
            // finished.
            initialDates = _alarmDates.Clone() as GPropEditDateTime;

            if (_eventsFilter is null)
            {
                _eventsFilter = new Graphics.Objects.Properties.GAlarmEventFilter();
            }

            // A missing type filter gets the same defaults as setDefaults, with its visibility
            // taken from the loaded alarm type instead of assuming Online.
            if (_typeFilter is null)
            {
                _typeFilter = new Properties.GAlarmFilterType();
                _typeFilter.IsVisible = _alarmType.SelectedIndex == 2 ? Visibility.Collapsed : Visibility.Visible;
                _typeFilter.ShowAcked = true;
                _typeFilter.ShowActivated = true;
                _typeFilter.ShowNormalized = true;
            }

            // A missing grouping flag is shown only for indices 1 and 3, the same rule
            // ProcessPropertyChanged applies.
            if (_groupHistAlarms is null)
            {
                _groupHistAlarms = new Graphics.Objects.Properties.GPropBool();

                if (_alarmType.SelectedIndex == 1 || _alarmType.SelectedIndex == 3)
                {
                    _groupHistAlarms.IsVisible = Visibility.Visible;
                }
                else
                {
                    _groupHistAlarms.IsVisible = Visibility.Collapsed;
                }
            }

            // A missing commentary flag starts false and is visible only for index 0 (Online).
            if (_enableCommentary is null)
            {
                _enableCommentary = new Graphics.Objects.Properties.GPropBool();
                _enableCommentary.Value = false;
                _enableCommentary.IsVisible = _alarmType.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion OrderingLoaded

        #endregion IDisposable Members
    }
}
