/*
 * Presents one calendar-triggered event to the WPF view and to UI automation, letting the user
 * choose a daily, weekly or monthly recurrence and edit the trigger date. The three int properties
 * act as radio flags. Setting one of them to 1 goes through CalendarTypeChecked, which makes sure
 * the event holds a matching calendar kind object, builds a fresh type-specific wrapper, forwards
 * that wrapper's change notifications as its own and hands it the GetIndex callback. The trigger
 * date property reads and writes the event directly and keeps the event's text trigger value in
 * step.
 */
using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Controls;


namespace EventsEditor.Controls
{
    /// <summary>
    /// Wrapper of Event for automation
    /// </summary>
    internal class EventCalendarWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {

        /// <summary>
        /// Reference on event view for backward-ref
        /// </summary>
        private object mView;

        /// <summary>
        /// Event wrapped
        /// </summary>
        private object m_Event;

        /// <summary>
        /// Event calendar
        /// </summary>
        private object m_EventCalendar;

        /// <summary>
        /// Specification of event
        /// </summary>
        public object typeWrapper;

        /// <summary>
        /// Handlers of the PropertyChanged event
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChanged;

        /// <summary>
        /// Handlers of the PropertyChanging event
        /// </summary>
        private PropertyChangingEventHandler m_PropertyChanging;


        /// <summary>
        /// Leaves the event, calendar and view references null, so members that cast m_Event work
        /// only on instances built with the two-argument constructor.
        /// </summary>
        public EventCalendarWrapper()
        {
        }

        /// <summary>
        /// The event must implement IEventCalendarTrigger and be an EventCalendar, or the casts
        /// below throw InvalidCastException.
        /// </summary>
        public EventCalendarWrapper(IEvent evt, EventsView view)
        {
            m_Event = evt;

            // Holds the same object as m_Event, only cast to a calendar trigger; it is not a
            // separate calendar.
            m_EventCalendar = (IEventCalendarTrigger)m_Event;

            mView = view;

            // Assigns the trigger its own current value, so CompareTo returns 0 in the setter and
            // only PropertyChanging fires, at a point where no handler can be attached yet.
            CalendarDateTimeTrigger = ((IEventCalendarTrigger)m_Event).CalendarTrigger;

            // Seeds the matching radio flag from the calendar kind already stored on the event.
            // The setter then calls CalendarTypeChecked, which keeps that existing kind object and
            // builds typeWrapper. If evWrapper is none of the three kinds, no flag is set and
            // typeWrapper stays null.
            if (((EventsEditor.EventKernel.EventCalendar)m_EventCalendar).evWrapper is EventsEditor.EventKernel.EventDailyCalendar)
            {
                rdTpMonthlyDl = 1;
            }
            else if (((EventsEditor.EventKernel.EventCalendar)m_EventCalendar).evWrapper is EventsEditor.EventKernel.EventWeeklyCalendar)
            {
                rdTpMonthlyWl = 1;
            }
            else if (((EventsEditor.EventKernel.EventCalendar)m_EventCalendar).evWrapper is EventsEditor.EventKernel.EventMonthlyCalendar)
            {
                rdTpMonthlyMl = 1;
            }
        }


        #region rdTpMonthlyDl
        /// <summary>
        /// Radio flag for the daily kind: only the value 1 is treated as selected.
        /// </summary>
        private int _rdTpMonthlyDl;

        public int rdTpMonthlyDl
        {
            get
            {
                return _rdTpMonthlyDl;
            }
            set
            {
                // Raised on every assignment, including 0 and a repeat of 1, under the shared name
                // rdTp rather than this property's name.
                SetChanging("rdTp");

                // if 'value' is checked
                if (value == 1)
                {
                    // There is no early return in this setter, so assigning 1 while the flag is
                    // already 1 still rebuilds the daily wrapper and re-registers GetIndex.
                    CalendarTypeChecked(1);
                }

                if (_rdTpMonthlyDl != value)
                {
                    _rdTpMonthlyDl = value;

                    // Going from 1 to 0 updates the field without PropertyChanged; only a switch
                    // to 1 is announced.
                    if (_rdTpMonthlyDl == 1)
                    {
                        SetChanged("rdTpMonthlyDl");
                    }
                }

            }
        }
        #endregion rdTpMonthlyDl


        #region rdTpMonthlyWl
        private int _rdTpMonthlyWl;

        public int rdTpMonthlyWl
        {
            get
            {
                return _rdTpMonthlyWl;
            }
            set
            {
                // If _rdTpMonthlyWl == 1 and value == 1 => nothing
                if (_rdTpMonthlyWl == 1 && value == 1)
                {
                    return;
                }

                // Any other assignment, including 0, raises the shared rdTp changing notice.
                SetChanging("rdTp");

                // if value is checked
                if (value == 1)
                {

                    CalendarTypeChecked(2);

                }

                if (_rdTpMonthlyWl != value)
                {
                    _rdTpMonthlyWl = value;

                    // Unlike the daily and monthly setters, this one announces both 0 to 1 and 1
                    // to 0.
                    SetChanged("rdTpMonthlyWl");

                }

            }
        }
        #endregion


        #region rdTpMonthlyMl
        private int _rdTpMonthlyMl;

        public int rdTpMonthlyMl
        {
            get
            {
                return _rdTpMonthlyMl;
            }
            set
            {
                // Repeating 1 is ignored, so the monthly wrapper is not rebuilt.
                if (_rdTpMonthlyMl == 1 && value == 1)
                {
                    return;
                }
                else if (value == 1)
                {
                    // PropertyChanging fires here only when value is 1; clearing the flag to 0
                    // raises no changing notice.
                    SetChanging("rdTp");

                    CalendarTypeChecked(3);

                }


                if (_rdTpMonthlyMl != value)
                {
                    _rdTpMonthlyMl = value;

                    // Only the switch to 1 is announced, as in the daily setter.
                    if (_rdTpMonthlyMl == 1)
                    {
                        SetChanged("rdTpMonthlyMl");
                    }
                }
            }
        }
        #endregion




        /// <summary>
        /// Switches the event to calendar kind type, where 1 is daily, 2 weekly and 3 monthly; any
        /// other number clears both the event's kind object and typeWrapper. The event object must
        /// be an EventCalendar for the casts below.
        /// </summary>
        public void CalendarTypeChecked(int type)
        {
            // Detaches GetIndex from the wrapper about to be replaced, so only the current wrapper
            // holds the callback.
            if (typeWrapper != null)
            {

                ((WrapperAutomationModel)typeWrapper).UnregisterGetItemIndex(GetIndex);

            }

            switch (type)
            {
                case 1:

                    // An evWrapper already of the right kind is kept, so its settings survive
                    // reselecting the same type; only a different kind is replaced by a new
                    // object.
                    if (!(((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper is EventsEditor.EventKernel.EventDailyCalendar))
                    {
                        ((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper = new EventsEditor.EventKernel.EventDailyCalendar();
                    }

                    // A new wrapper is built on each call, even when the kind object was kept, and
                    // its change events are re-raised through this wrapper.
                    typeWrapper = new CalendarDaily((IEvent)m_Event);

                    ((CalendarDaily)typeWrapper).PropertyChanged += EventCalendarWrapper_PropertyChanged; ;
                    ((CalendarDaily)typeWrapper).PropertyChanging += EventCalendarWrapper_PropertyChanging;

                    break;

                case 2:

                    if (!(((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper is EventsEditor.EventKernel.EventWeeklyCalendar))
                    {
                        ((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper = new EventsEditor.EventKernel.EventWeeklyCalendar();
                    }

                    typeWrapper = new CalendarWeekly((IEvent)m_Event);

                    ((CalendarWeekly)typeWrapper).PropertyChanged += EventCalendarWrapper_PropertyChanged; ;
                    ((CalendarWeekly)typeWrapper).PropertyChanging += EventCalendarWrapper_PropertyChanging;

                    break;

                case 3:

                    if (!(((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper is EventsEditor.EventKernel.EventMonthlyCalendar))
                    {
                        ((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper = new EventsEditor.EventKernel.EventMonthlyCalendar();
                    }

                    typeWrapper = new CalendarMonthly((IEvent)m_Event);

                    ((CalendarMonthly)typeWrapper).PropertyChanged += EventCalendarWrapper_PropertyChanged; ;
                    ((CalendarMonthly)typeWrapper).PropertyChanging += EventCalendarWrapper_PropertyChanging;

                    break;

                // For example, CalendarTypeChecked(0) leaves the event with no calendar kind and
                // the view with no type-specific wrapper.
                default:
                    ((EventsEditor.EventKernel.EventCalendar)m_Event).evWrapper = null;
                    typeWrapper = null;
                    break;
            }

            // Raised before registration so bound views switch to the new wrapper object; the new
            // wrapper then receives GetIndex.
            SetChanged("TypeWrapper");
            
            if (typeWrapper != null)
            {

                ((WrapperAutomationModel)typeWrapper).RegisterGetItemIndex(GetIndex);

            }
        }

        /// <summary>
        /// Re-raises a change from the current type wrapper under the same property name, with this
        /// wrapper as sender, so bindings on this object see nested changes.
        /// </summary>
        private void EventCalendarWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged(e.PropertyName);
        }

        private void EventCalendarWrapper_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging(e.PropertyName);
        }

        /// <summary>
        /// Read-only access to typeWrapper; CalendarTypeChecked announces its changes under the
        /// name TypeWrapper.
        /// </summary>
        public object TypeWrapper
        {

            get
            {
                return typeWrapper;

            }

        }

        /// <summary>
        /// Reads and writes the event's trigger date directly, so no copy is kept here.
        /// </summary>
        public DateTime CalendarDateTimeTrigger
        {
            get
            {

                return ((IEventCalendarTrigger)m_Event).CalendarTrigger;

            }

            set
            {
                // Changing fires on every assignment, even when the value is equal and nothing is
                // written.
                SetChanging("CalendarDateTimeTrigger");

                // DateTime.CompareTo compares ticks only, so values with the same ticks but a
                // different Kind count as equal and are not written.
                if (((IEventCalendarTrigger)m_Event).CalendarTrigger.CompareTo(value) != 0)
                {
                    ((IEventCalendarTrigger)m_Event).CalendarTrigger = value;

                    SetChanged("CalendarDateTimeTrigger");

                    ((IEvent)m_Event).TriggerValue = CalendarDateTimeTrigger.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);

                    // Announced after TriggerValue has been rewritten from the stored date in the
                    // project's date-time format, so listeners for EventTrgTxtBlck pick up the new
                    // text.
                    SetChanged("EventTrgTxtBlck");

                }
            }
        }


        #region WPF
        /// <summary>
        /// Event wrapper propertychanged handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds a handler without a lock. It builds the combined delegate from a snapshot and
            // swaps it in only if the field still holds that snapshot. If another thread changed
            // the field in the meantime, CompareExchange returns a different delegate and the loop
            // retries with the fresh value.
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler newHandler;

                while (true)
                {
                    oldHandler = m_PropertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);

                    if (Interlocked.CompareExchange(ref m_PropertyChanged, newHandler, oldHandler) == oldHandler)
                    {
                        break;
                    }
                }
            }

            // Uses the same retry loop as add. Removing a handler that was never added leaves the
            // delegate unchanged, so the swap succeeds on the first pass.
            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler newHandler;

                while (true)
                {
                    oldHandler = m_PropertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);

                    if (Interlocked.CompareExchange(ref m_PropertyChanged, newHandler, oldHandler) == oldHandler)
                    {
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Does nothing when no handler is attached; otherwise the handlers run in order on the
        /// calling thread.
        /// </summary>
        private void SetChanged(string name)
        {
            if (m_PropertyChanged != null)
            {

                m_PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }

        /// <summary>
        /// Wrapper change event handler
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            // Uses the same compare-and-swap loop as PropertyChanged, here for the changing
            // handlers.
            add
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler newHandler;

                while (true)
                {
                    oldHandler = m_PropertyChanging;
                    newHandler = (PropertyChangingEventHandler)Delegate.Combine(oldHandler, value);

                    if (Interlocked.CompareExchange(ref m_PropertyChanging, newHandler, oldHandler) == oldHandler)
                    {
                        break;
                    }
                }
            }

            remove
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler newHandler;

                while (true)
                {
                    oldHandler = m_PropertyChanging;
                    newHandler = (PropertyChangingEventHandler)Delegate.Remove(oldHandler, value);

                    if (Interlocked.CompareExchange(ref m_PropertyChanging, newHandler, oldHandler) == oldHandler)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of SetChanged for PropertyChanging; the setters call it before the value is
        /// written.
        /// </summary>
        private void SetChanging(string name)
        {
            if (m_PropertyChanging != null)
            {

                m_PropertyChanging(this, new PropertyChangingEventArgs(name));

            }
        }

        #region Automation
        /// <summary>
        /// Builds an automation id by prefixing the inherited ItemIndex, so each item in a list
        /// gets distinct ids; an ItemIndex of 3 gives 3RdTpMonthlyDl.
        /// </summary>
        public string RadioTypeMonthlyDlAutomationId
        {
            get {
                return ItemIndex + "RdTpMonthlyDl";
            }
        }

        public string RadioTypeMonthlyWlAutomationId
        {
            get
            {
                return ItemIndex + "RdTpMonthlyWl";
            }
        }

        public string RadioTypeMonthlyMlAutomationId
        {
            get
            {
                return ItemIndex + "RdTpMonthlyMl";
            }
        }

        /// <summary>
        /// Uses the same prefix scheme for the date picker, so the picker and the three radio
        /// buttons of one item share the same index prefix.
        /// </summary>
        public string CalendarTimePickerDateAutomationId
        {
            get
            {
                return ItemIndex + "CalenTimePickerDate";
            }
        }
        #endregion Automation
        #endregion WPF
    }

}
