/*
 * Presents one editable event to the view by wrapping the IEvent that an ItemAllocator currently
 * selects. Setting EventType makes the allocator switch its selection to an event of that type,
 * keeps the old Id, and refreshes the cached event through UpdateTheEvent. It then rebuilds a
 * trigger wrapper (oWrapper) and an action wrapper (oObject). Those child wrappers are subscribed
 * so that their PropertyChanged events are relayed under the same names, and their
 * PropertyChanging events become memento pushes on the EventsView. The enableWrap flag is raised
 * while UpdateTheEvent runs so that programmatic refreshes do not record mementos. The static
 * factory and the static _oldWrapper are shared by every instance.
 */
using ConfigSuite.ProjectSettings;
using EventsEditor.EventKernel;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EventsEditor.Controls
{
    /// <summary>
    /// Wrapper Class for Events! This handles INotifyPropertyChangeds and more...
    /// </summary>
    public class EventsWrapper : System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Members
        /// <summary>
        /// True only when built by the parameterless constructor around a fresh Trigger event;
        /// false when wrapping existing data.
        /// </summary>
        private bool          isNew;
        private EventsView    eventView;
        /// <summary>
        /// Shared by all instances and created in the static constructor, so it exists before the
        /// parameterless constructor asks it for a default Trigger event.
        /// </summary>
        private static EventFactory factory;
        /// <summary>
        /// Cached current event; EventInternal refills it lazily from the allocator selection when
        /// it is null, and UpdateTheEvent replaces it when the selection changes.
        /// </summary>
        private IEvent        theEvent;
        private IItemAllocator itemAllocator;
        private object          oWrapper;
        /// <summary>
        /// Static, so it holds the last trigger wrapper set by any instance; the next EventType set
        /// on any instance unregisters that instance's GetIndex from it.
        /// </summary>
        public  static object   _oldWrapper;
        /// <summary>
        /// Row position in the list, set to -1 by every constructor; it feeds SetSelectedItem and
        /// the automation ids, e.g. 3 gives "3comboEvtType".
        /// </summary>
        private int             nIndex;
        /// <summary>
        /// Action wrapper: an expression wrapper for action index 0, a service wrapper for 1, and
        /// null for other indexes when set through EventActionTypeIndex.
        /// </summary>
        private object          oObject;
        private bool            isCloned;
        private bool            isCloning;
        /// <summary>
        /// True only while UpdateTheEvent runs; the setters and the PropertyChanging handler check
        /// it so that refresh-driven writes push no mementos.
        /// </summary>
        private bool            enableWrap;
        #endregion
        /// <summary>
        /// Meant to be managed through RegisterOnCloneEvent and UnregisterOnCloneEvent, which keep
        /// one entry per handler method.
        /// </summary>
        public event CloneEventDelegate OnCloneEvent;
        #region Constructors

        /// <summary>
        /// Builds a wrapper around a new Trigger event from the shared factory; assigning EventType
        /// runs the full setter, which builds the trigger and action wrappers.
        /// </summary>
        public EventsWrapper(EventsView view)
        {
            isNew       = true;
            eventView   = view;
            // Must be assigned before EventType, because that setter reads and rewrites the Id of
            // ItemAllocator.Selected.
            itemAllocator = new ItemAllocator<IEvent>(
                factory.Create(EnumEventType.Trigger));
            EventType   = ConfigSuite.Internationalization.StringTable.ListEvent_ComboTrigger;
            OnPropertyChanged("EventType");
            // Stays -1 until the list assigns a row, so automation ids read "-1comboEvtType" and
            // similar until then.
            Index       = -1;
        }

        /// <summary>
        /// data must be an IEvent that also implements ITypeString; otherwise the casts below throw
        /// InvalidCastException.
        /// </summary>
        public EventsWrapper(object data, EventsView view)
        {
            isNew       = false;
            eventView   = view;
            itemAllocator = new ItemAllocator<IEvent>(data);
            // Setting the type first builds the trigger wrapper; the action-index setter that
            // follows always rebuilds the action wrapper and action text, even when the index is
            // unchanged.
            EventType   = ((ITypeString)(IEvent)data).StringType;
            EventActionTypeIndex = ((IEvent)data).ActionTypeIndex;
            EventActionType      = ((IEvent)data).ActionType;
            OnPropertyChanged("EventType");
            OnPropertyChanged("EventActionType");
            OnPropertyChanged("EventActionTypeIndex");
            Index       = -1;
        }

        /// <summary>
        /// Runs the full data constructor first, then only marks the instance as cloned.
        /// </summary>
        public EventsWrapper(object data, EventsView view, bool isCloned):this(data, view)
        {
            this.isCloned = isCloned;
        }

        #endregion

        #region Properties

        public  IItemAllocator  ItemAllocator
        {
            get
            {
                return itemAllocator;
            }
        }
        
        public bool IsNew
        {
            get
            {
                return isNew;
            }

            set
            {
                isNew = value;
            }
        }
        public string EventTrgTxtBlck
        {
            get
            {
                // Tag-trigger text is shown with every '@' removed, e.g. "@Tank1@" displays as
                // "Tank1"; other types return the stored text.
                if(EventInternal is EventKernel.EventTagTrigger)
                    return EventInternal.TriggerValue.Replace('@'.ToString(), "");
                else if (EventInternal is EventKernel.EventCalendar)
                {
                    if (ProjectSettingsHandler.TimeFormat.IndexOf("tt") < 0)
                    {
                        return EventInternal.TriggerValue;
                    }
                    else
                    {
                        return EventInternal.TriggerValue;
                    }
                }
                else
                    return EventInternal.TriggerValue;
            }
            // Interval input is normalised through TimeSpan, e.g. "1:30" is stored as "01:30:00".
            // Calendar input is parsed with DateTime.TryParse and reformatted with
            // DateTimeFormatWithSeparator. Unparsable input stores nothing, but the change
            // notification is still raised because the input differed from the stored text.
            set
            {
                if (EventInternal.TriggerValue != value)
                {
                    if (EventInternal is EventKernel.EventInterval)
                    {
                        TimeSpan span;
                        if (TimeSpan.TryParse(value, out span))
                            EventInternal.TriggerValue = span.ToString();
                    }
                    else if (EventInternal is EventKernel.EventCalendar)
                    {
                        DateTime dtime;

                        if (DateTime.TryParse(value, out dtime))
                            EventInternal.TriggerValue = dtime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                    }
                    else
                    {
                        EventInternal.TriggerValue = value;
                    }

                    OnPropertyChanged("EventTrgTxtBlck");
                }
            }
        }

        public string EventActionTxtBlck
        {
            get
            {
                // Reads and writes TriggerAction on the current event; UpdateTheEvent fills it
                // from Expression or Service according to the action index.
                return EventInternal.TriggerAction;
            }
            set
            {
                if (EventInternal.TriggerAction != value)
                {
                    EventInternal.TriggerAction = value;

                    OnPropertyChanged("EventActionTxtBlck");
                }
            }
        }

        /// <summary>
        /// Refresh the current event from the selection of the ItemAllocator
        /// </summary>
        private void UpdateTheEvent()
        {
            // Held for the whole refresh so the property writes below do not push mementos; it is
            // cleared only at the end.
            enableWrap = true;

            object valueSelected = ItemAllocator.Selected;
            IEvent theEvt = theEvent;

            // If the selection is not an IEvent, the previously cached event is kept.
            if (valueSelected is IEvent)
                theEvent = (IEvent)valueSelected;

            // When the selection moved to a different event object, as it does after a type
            // switch, Service, Expression, ActionType and ActionTypeIndex are copied from the old
            // event to the new one; Alias and DeadBand are not copied.
            if (theEvt != null && theEvt != theEvent)
            {
                EventInternal.Service = theEvt.Service;
                EventInternal.Expression = theEvt.Expression;
                EventInternal.ActionType = theEvt.ActionType;
                EventInternal.ActionTypeIndex = theEvt.ActionTypeIndex;
            }

            // The type checks run in order calendar, interval, tag, condition, so an object that
            // implements several interfaces takes the first match. Each write goes through the
            // EventTrgTxtBlck setter and its parsing.
            if (ItemAllocator != null && ItemAllocator.Selected is IEvent)
            {
                if (ItemAllocator.Selected is IEventCalendarTrigger)
                {
                    EventTrgTxtBlck = SelectedCalendarTrg.CalendarTrigger.ToString();
                }
                else if (ItemAllocator.Selected is IEventIntervalTrigger )
                {
                    EventTrgTxtBlck = SelectedIntervalTrg.IntervalTrigger.ToString();
                }
                else if (ItemAllocator.Selected is IEventTagTrigger)
                {
                    EventTrgTxtBlck = SelectedTagTrg.TagTrigger;
                }
                else if (ItemAllocator.Selected is IEventConditionTrigger)
                {
                    EventTrgTxtBlck = SelectedConditionTrg.ConditionTrigger;
                }

                // The action text mirrors Expression for index 0 and Service for index 1; other
                // non-negative indexes leave it as it was.
                if (EventInternal != null && EventInternal.ActionTypeIndex > -1)
                {
                    if (EventInternal.ActionTypeIndex == 0)
                        EventActionTxtBlck = EventInternal.Expression;
                    else if (EventInternal.ActionTypeIndex == 1)
                        EventActionTxtBlck = EventInternal.Service;
                }
            }

            OnPropertyChanged("EventType");
            enableWrap = false;
        }

        /// <summary>
        /// Both lists come from static EventFactory members, so every instance returns the same
        /// contents.
        /// </summary>
        public System.Collections.Generic.IList<string> EventTypes
        {
            get
            {
                return EventFactory.EventTypes;
            }
        }

        public System.Collections.Generic.IList<string> ActionTypes
        {
            get
            {
                return EventFactory.ActionTypes;
            }
        }

        /// <summary>
        /// Lazy accessor: UpdateTheEvent assigns theEvent from the selection before it reads
        /// EventInternal again, so this path does not recurse. It can still return null when the
        /// selection is not an IEvent.
        /// </summary>
        private IEvent EventInternal
        {
            get
            {
                if (theEvent == null)
                {
                    UpdateTheEvent();
                }
                return theEvent;
            }
            set
            {
                theEvent = value;
            }
        }
        
        public string EventType
        {
            get
            {
                return ItemAllocator.EventType;
            }
            set
            {
                // A memento is pushed only when a view exists, no refresh is running and the type
                // actually changes; it is pushed before the switch, so it sees the old state.
                if (eventView != null)
                    if (!enableWrap && ItemAllocator != null && ItemAllocator.EventType != value)
                        eventView.PushEventTypeMemento(this);

                if (ItemAllocator != null)
                {
                    // The Id is read from the old selection and written onto the one the allocator
                    // selects for the new type, so the event keeps its identity across a type
                    // change; Selected must be an AbstractEvent or the cast throws.
                    Guid eventId = ((AbstractEvent)ItemAllocator.Selected).Id;

                    ItemAllocator.EventType = value;
                    ((AbstractEvent)ItemAllocator.Selected).Id = eventId;

                    // old wrapper automationId to remove
                    if (_oldWrapper != null)
                    {
                        ((WrapperAutomationModel)_oldWrapper).UnregisterGetItemIndex(GetIndex);
                    }
                }

                OnPropertyChanged("EventType");
                // Picks up the newly selected event and copies the action settings over from the
                // previous one before the wrappers are rebuilt.
                UpdateTheEvent();

                // The type is matched against the localized combo strings with CompareTo. In each
                // matching branch the action wrapper is rebuilt only for index 0 or 1; any other
                // index leaves oObject as it was. An unmatched type falls back to a tag wrapper.
                if (EventType.CompareTo(ConfigSuite.Internationalization.StringTable.ListEvent_ComboTrigger) == 0)
                {
                    // Create the ITrigger selection
                    oWrapper = new EventTagWrapper(SelectedTagTrg, eventView);

                    if (EventActionTypeIndex == 1)
                        oObject = new EventServiceWrapper(EventInternal, eventView);
                    else if (EventActionTypeIndex == 0)
                        oObject = new EventExpressionWrapper(EventInternal, eventView);
                }
                else if (EventType.CompareTo(ConfigSuite.Internationalization.StringTable.ListEvent_ComboCondition) == 0)
                {
                    oWrapper = new EventConditionWrapper(SelectedConditionTrg, eventView);

                    if (EventActionTypeIndex == 1)
                        oObject = new EventServiceWrapper(EventInternal, eventView);
                    else if (EventActionTypeIndex == 0)
                        oObject = new EventExpressionWrapper(EventInternal, eventView);
                }
                else if (EventType.CompareTo(ConfigSuite.Internationalization.StringTable.ListEvent_ComboInterval) == 0)
                {
                    oWrapper = new EventIntervalWrapper(SelectedIntervalTrg, eventView);

                    if (EventActionTypeIndex == 1)
                        oObject = new EventServiceWrapper(EventInternal, eventView);
                    else if (EventActionTypeIndex == 0)
                        oObject = new EventExpressionWrapper(EventInternal, eventView);
                }
                else if (EventType.CompareTo(ConfigSuite.Internationalization.StringTable.ListEvent_ComboCalendar) == 0)
                {
                    oWrapper = new EventCalendarWrapper(SelectedCalendarTrg, eventView);

                    EventCalendarWrapper calendarWrapper = (EventCalendarWrapper)oWrapper;
                    // When rdTpMonthlyDl, rdTpMonthlyWl and rdTpMonthlyMl are all 0, rdTpMonthlyDl
                    // is set to 1, so the calendar wrapper never leaves this setter with all three
                    // at 0.
                    if (calendarWrapper.rdTpMonthlyDl == 0 && calendarWrapper.rdTpMonthlyWl == 0 && calendarWrapper.rdTpMonthlyMl == 0)
                        calendarWrapper.rdTpMonthlyDl = 1;

                    if (EventActionTypeIndex == 1)
                        oObject = new EventServiceWrapper(EventInternal, eventView);
                    else if (EventActionTypeIndex == 0)
                        oObject = new EventExpressionWrapper(EventInternal, eventView);
                }
                else
                {
                    oWrapper = new EventTagWrapper(SelectedTagTrg, eventView);
                }

                // The new trigger wrapper is subscribed so that its PropertyChanging events become
                // memento pushes and its PropertyChanged events are relayed. The wrapper must
                // derive from WrapperAutomationModel for the GetIndex registration cast to work.
                if (oWrapper != null)
                {
                    if (oWrapper is System.ComponentModel.INotifyPropertyChanging)
                    {
                        System.ComponentModel.INotifyPropertyChanging iNotPropChanging = oWrapper
                            as System.ComponentModel.INotifyPropertyChanging;
                        iNotPropChanging.PropertyChanging += new System.ComponentModel.PropertyChangingEventHandler(EventsWrapper_PropertyChanging);
                    }

                    if (oWrapper is System.ComponentModel.INotifyPropertyChanged)
                    {
                        System.ComponentModel.INotifyPropertyChanged iNotPropChanged = oWrapper as System.ComponentModel.INotifyPropertyChanged;

                        iNotPropChanged.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EventsWrapper_PropertyChanged);
                    }

                    // new wrapper automationId - so that it gets updated every time listtrigger is refreshed - use the wrapper instead of the trigger
                    ((WrapperAutomationModel)oWrapper).RegisterGetItemIndex(GetIndex);
                }

                // The action wrapper gets the same subscriptions and GetIndex registration as the
                // trigger wrapper.
                if (oObject != null)
                {
                    if (oObject is System.ComponentModel.INotifyPropertyChanging)
                    {
                        System.ComponentModel.INotifyPropertyChanging iNotPropChanging = oObject
                            as System.ComponentModel.INotifyPropertyChanging;
                        iNotPropChanging.PropertyChanging += new System.ComponentModel.PropertyChangingEventHandler(EventsWrapper_PropertyChanging);
                    }
                    if (oObject is System.ComponentModel.INotifyPropertyChanged)
                    {
                        System.ComponentModel.INotifyPropertyChanged iNotPropChanged = oObject as System.ComponentModel.INotifyPropertyChanged;

                        iNotPropChanged.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EventsWrapper_PropertyChanged);
                    }

                    ((WrapperAutomationModel)oObject).RegisterGetItemIndex(GetIndex);
                }

                // These three properties all depend on the event type, so bindings to them are
                // told to re-read.
                OnPropertyChanged("ActionWrapper");
                OnPropertyChanged("Wrapper");
                OnPropertyChanged("EventVisibilityDeadBand");

                // Stored statically so the next EventType set can unregister GetIndex from this
                // wrapper.
                _oldWrapper = oWrapper;
            }
        }
        public string EventActionType
        {
            get
            {
                if (this.EventInternal.ActionType != null)
                    return this.EventInternal.ActionType;
                return "";
            }
            set
            {
                if (this.EventInternal.ActionType != value)
                {
                    EventInternal.ActionType = value;

                    OnPropertyChanged("EventActionType");
                }
            }
        }
        public int EventActionTypeIndex
        {
            get
            {
                return EventInternal.ActionTypeIndex;
            }
            
            set
            {
                object oLastAction = null;

                // The memento is pushed before the write and only for a real change made outside a
                // refresh.
                if (EventInternal.ActionTypeIndex!=value)
                {
                    if (eventView != null)
                        if(!enableWrap)
                            eventView.PushEventActionTypeMemento(this);

                    EventInternal.ActionTypeIndex = value;
                    OnPropertyChanged("EventActionTypeIndex");
                }

                // The previous action wrapper stops serving GetIndex, because a new one is built
                // on every set, even when the index did not change.
                oLastAction = oObject;

                if (oLastAction != null)
                {
                    ((WrapperAutomationModel)oLastAction).UnregisterGetItemIndex(GetIndex); // Unregister the get index handler!
                }

                // Index 0 builds an expression wrapper, and 1 builds a service wrapper and also
                // notifies AvailableServices. Any other value, e.g. -1, clears the action wrapper
                // and sets the action text to "".
                if (this.EventActionTypeIndex == 0)
                {
                    oObject = new EventExpressionWrapper(EventInternal, eventView);
                    EventActionTxtBlck = EventInternal.Expression;
                }
                else if (EventActionTypeIndex == 1)
                {
                    oObject = new EventServiceWrapper(EventInternal, eventView);
                    EventActionTxtBlck = this.EventInternal.Service;
                    OnPropertyChanged("AvailableServices");
                }
                else
                {
                    oObject = null;
                    EventActionTxtBlck = "";
                }

                if (oObject != null)
                {
                    if (oObject is System.ComponentModel.INotifyPropertyChanged)
                    {
                        System.ComponentModel.INotifyPropertyChanged iNotPropChanged = oObject as System.ComponentModel.INotifyPropertyChanged;

                        iNotPropChanged.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EventsWrapper_PropertyChanged);
                    }

                    if (oObject is System.ComponentModel.INotifyPropertyChanging)
                    {
                        System.ComponentModel.INotifyPropertyChanging iNotPropChanging
                            = oObject as System.ComponentModel.INotifyPropertyChanging;

                        iNotPropChanging.PropertyChanging += new System.ComponentModel.PropertyChangingEventHandler(EventsWrapper_PropertyChanging);
                    }

                    ((WrapperAutomationModel)oObject).RegisterGetItemIndex(GetIndex);
                }

                // Compares references, so the notification fires whenever a new wrapper was built,
                // and stays silent only when both the old and new wrapper are null.
                if (oObject != oLastAction)
                    OnPropertyChanged("ActionWrapper");
            }
        }
        public string EventAlias
        {
            get
            {
                // A null alias is shown as an empty string; the setter pushes a memento before
                // storing a changed alias.
                return this.EventInternal.Alias != null ? this.EventInternal.Alias : "";
            }
            set
            {
                if (this.EventInternal.Alias != value)
                {
                    if (eventView != null)
                        if(!enableWrap)
                            eventView.PushEventAlias(this);

                    this.EventInternal.Alias = value;

                    OnPropertyChanged("EventAlias");
                }
            }
        }
        public double EventDeadBand
        {
            get
            {
                return EventInternal.DeadBand;
            }
            set
            {
                // Exact double comparison, so any change in value, however small, pushes a memento
                // outside a refresh.
                if (EventInternal.DeadBand != value)
                {
                    if (eventView != null)
                        if (!enableWrap)
                            eventView.PushEventDeadBandMemento(this);

                    EventInternal.DeadBand = value;
                    OnPropertyChanged("EventDeadBand");
                }
            }
        }
        /// <summary>
        /// Visible only when the allocator's type string equals the trigger combo entry; every
        /// other type collapses the dead-band field.
        /// </summary>
        public Visibility EventVisibilityDeadBand
        {
            get
            {
                // Compares against the localized combo string used by the EventType setter.
                if (ItemAllocator.EventType.Equals(ConfigSuite.Internationalization.StringTable.ListEvent_ComboTrigger))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public object ActionWrapper
        {
            get
            {
                return oObject;
            }
        }
        public object Wrapper
        {
            get
            {
                return oWrapper;
            }
        }
        public IEventTagTrigger SelectedTagTrg
        {
            get
            {
                // Uses 'as', so a non-tag event yields null, while the three properties below use
                // direct casts that throw InvalidCastException on a type mismatch.
                return EventInternal as IEventTagTrigger;
            }
        }
        public IEventConditionTrigger SelectedConditionTrg
        {
            get
            {
                return (IEventConditionTrigger)EventInternal;
            }
        }
        public IEventCalendarTrigger SelectedCalendarTrg
        {
            get
            {
                return (IEventCalendarTrigger)EventInternal;
            }
        }
        public IEventIntervalTrigger SelectedIntervalTrg
        {
            get
            {
                return (IEventIntervalTrigger)EventInternal;
            }
        }

        /// <summary>
        /// Written by the owner after placement; GetIndex and the automation ids read it live, so
        /// they follow changes.
        /// </summary>
        public int Index
        {
            get
            {
                return nIndex;
            }
            set
            {
                nIndex = value;
            }
        }

        /// <summary>
        /// Returns TRUE if this EventsWrapper was cloned
        /// </summary>
        public bool IsCloned
        {
            get
            {
                return isCloned;
            }
            // Private setter; in this class isCloned is set only by the cloning constructor.
            private set
            {
                isCloned = value;
            }
        }

        public bool IsCloning
        {
            get
            {
                return isCloning;
            }
            private set
            {
                isCloning = value;
            }
        }
        #endregion

        public void SetSelectedItem()
        {
            // The DataWrapper is built from nIndex before the null-view check. The list row nIndex
            // is then selected, and ScrollIntoView is handed that new DataWrapper.
            WPFHelpers.DataVirtualization.DataWrapper<EventsWrapper> SelectedTrigger = new WPFHelpers.DataVirtualization.DataWrapper<EventsWrapper>(nIndex);
            if (eventView == null)
                return;
            eventView.TriggersList.SelectedIndex = nIndex;
            this.eventView.TriggersList.ScrollIntoView(SelectedTrigger);
        }

        /// <summary>
        /// Existing entries with the same method are removed first, so registering the same handler
        /// method twice leaves one entry. The match uses Method only, so an entry for that method
        /// bound to another target is removed as well.
        /// </summary>
        public void RegisterOnCloneEvent(CloneEventDelegate handler)
        {
            if (OnCloneEvent != null)
                UnregisterOnCloneEvent(handler);

            OnCloneEvent += handler;
        }

        /// <summary>
        /// Walks a snapshot taken with GetInvocationList, so removing entries inside the loop does
        /// not disturb the iteration.
        /// </summary>
        public void UnregisterOnCloneEvent(CloneEventDelegate handler)
        {
            Delegate[] theDelegates;
            int index = 0;

            if (OnCloneEvent == null) return;
            theDelegates = OnCloneEvent.GetInvocationList();

            while (index < theDelegates.Length)
            {
                if (((CloneEventDelegate)theDelegates[index]).Method == handler.Method)
                {
                    OnCloneEvent -= (CloneEventDelegate)theDelegates[index];
                }
                index++;
            }
        }

        #region PropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }
        /// <summary>
        /// Ignores the sender and arguments and just refreshes the cached event and the texts from
        /// the allocator selection.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateTheEvent();
        }
        /// <summary>
        /// Relays child-wrapper names unchanged, so bindings on this wrapper also see names such as
        /// "TagTrigger" or "Days".
        /// </summary>
        private void EventsWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
        private void EventsWrapper_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // Changes raised while a refresh runs are not recorded; property names that are not
            // listed below are ignored.
            if (enableWrap)
                return;

            string property = e.PropertyName;

            switch (property)
            {
                // Each known child property name maps to the EventsView push method that records
                // the matching calendar, trigger, action or dead-band memento for this wrapper.
                case "Days":
                    this.eventView.PushCalendarMlDaysMemento(this);
                    break;
                case "rdTp":
                    this.eventView.PushCalendarRDTypeMemento(this);
                    break;
                case "DaysOn":
                    this.eventView.PushCalendarMlDaysOnMemento(this);
                    break;
                case "Monthes":
                    this.eventView.PushCalendarCMlMonthesMemento(this);
                    break;
                case "DeadBand":
                    this.eventView.PushEventDeadBandMemento(this);
                    break;
                case "WeekDays":
                    this.eventView.PushCalendarCWlWeekDaysMemento(this);
                    break;
                case "TagTrigger":
                    this.eventView.PushEventTagTriggerMemento(this);
                    break;
                case "DayOfWeekOn":
                    this.eventView.PushCalendarMlDaysOfWeekOnMemento(this);
                    break;
                case "RdTpMonthly":
                    this.eventView.PushCalendarMlRDTypeMonthlyMemento(this);
                    break;
                case "ServiceTrigger":
                    this.eventView.PushEventServiceTriggerMemento(this);
                    break;
                case "RecurEvery_Week":
                    this.eventView.PushCalendarRecurEveryWeeksMemento(this);
                    break;
                case "ConditionTrigger":
                    this.eventView.PushEventConditionTriggerMemento(this);
                    break;
                case "ExpressionTrigger":
                    this.eventView.PushEventExpressionTriggerMemento(this);
                    break;
                case "CDlRecurEvery_Days":
                    this.eventView.PushCalendarCDlRecurEveryDaysMemento(this);
                    break;
                case "IntervalTimeTrigger":
                    this.eventView.PushIntervalTimeTriggerMemento(this);
                    break;
                case "CalendarDateTimeTrigger":
                    this.eventView.PushCalendarDateTimeTriggerMemento(this);
                    break;
            }
        }

        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // Does nothing at all while LogicalCompiler.ValidatingApplication is true; otherwise
            // it removes entries with the same method and then adds the handler, as
            // RegisterOnCloneEvent does.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            Delegate[] theDelegates;

            // Removes every entry whose Method equals the handler's method, working over a
            // snapshot of the invocation list.
            if (PropertyChanged == null) return;
            theDelegates = PropertyChanged.GetInvocationList();

            for (int index = 0; index < theDelegates.Length; index++)
                if (((System.ComponentModel.PropertyChangedEventHandler)theDelegates[index]).Method == handler.Method)
                    PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)theDelegates[index];
        }
        #endregion

        #region Automation UI

        /// <summary>
        /// Get this item index - returns the internal help var - Used by UI Automation code to get automation Id
        /// </summary>
        public int GetIndex()
        {
            // Passed as a delegate to the child wrappers' RegisterGetItemIndex, so they read the
            // current nIndex rather than a copy.
            return nIndex;
        }

        public string ComboEventTypeAutomationId
        {
            get
            {
                // The id is the row index followed by a fixed suffix, e.g. index 3 gives
                // "3comboEvtType"; the two properties below follow the same pattern.
                return nIndex.ToString() +"comboEvtType";
            }
        }

        public string ComboActionTypeAutomationId
        {
            get
            {
                return nIndex.ToString() + "comboActType";
            }
        }

        public string ExpEventsAutomationId
        {
            get
            {
                return nIndex.ToString() + "ExpEvents";
            }
        }
        #endregion
        /// <summary>
        /// Runs once before the first use of the class and creates the shared factory the
        /// parameterless constructor depends on.
        /// </summary>
        static EventsWrapper()
        {
            factory = new EventFactory();
        }
    }
}
