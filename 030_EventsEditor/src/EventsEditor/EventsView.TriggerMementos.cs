/*
 * Each method copies one setting of an event row, or the whole row, into a memento object and
 * passes it to PushEventMemento, which records it so the change can be undone. Row-level methods
 * locate the event by two numbers: the position of TriggersList within triggerItems and the row's
 * own Index. The enable method is the exception: it uses the position of EnableControl and stores
 * no row index. The type-specific methods cast the row's wrapper directly, so each must only be
 * called when the row holds that kind of wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using Editors;
using App.Mementos.Alias;
using App.Mementos.DateTrigger;
using App.Mementos.DeadBand;
using App.Mementos.Enable;
using App.Mementos.ExpressionTrigger;
using App.Mementos.IntervalTrigger;
using App.Mementos.ServiceTrigger;

namespace EventsEditor
{
    /// <summary>
    /// EventsView class
    /// </summary>
    public partial class EventsView : ScrollViewer, IView, ISelectable
    {
        #region Memento

        /// <summary>
        /// push event triggertype memento
        /// </summary>
        public void PushEventTypeMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            // The row index is paired with triggerItems.IndexOf(TriggersList) in every memento
            // below, and IndexOf gives -1 if TriggersList is not in triggerItems.
            int nIndex = oEventWrapper.Index;
            // isCalendar gates every calendar cast below, and each later flag includes the one
            // before it. Because a conditional expression evaluates only its chosen branch, no
            // cast is attempted on a wrapper of another type.
            var isCalendar = oEventWrapper.Wrapper is Controls.EventCalendarWrapper;
            var isDaily = isCalendar && (((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarDaily);
            var isWeekly = isCalendar && (((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarWeekly);
            var isMonthly = isCalendar && (((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly);
            // These two flags pick the active monthly sub-panel. For example, a calendar wrapper
            // whose CalendarMonthly holds a CalendarMonthlyOn gives isMonthly true, IsMonthyDays
            // false and isMontyOn true. The memento then gets SelectedMonths, Occurence_Days and
            // Occurence_On, with "" for the monthly days list.
            var IsMonthyDays = isMonthly && (((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyDays);
            var isMontyOn = isMonthly && (((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyOn);
            // The constructor takes every trigger field at once, so fields that don't belong to
            // the active wrapper get placeholders: "" for text, 0 for numbers, a zero TimeSpan,
            // and new DateTime(), which is DateTime.MinValue. The action text comes from the
            // expression wrapper first, then the service wrapper, and otherwise is "". The
            // arguments are positional, so their order must follow the constructor's parameter
            // list.
            EventCalendarMementos.CalendarEventMemento oMemento = new EventCalendarMementos.CalendarEventMemento(triggerItems.IndexOf(TriggersList), nIndex, oEventWrapper.EventType,
            oEventWrapper.EventActionType, (oEventWrapper.ActionWrapper is Controls.EventExpressionWrapper ? ((EventsEditor.Controls.EventExpressionWrapper)oEventWrapper.ActionWrapper).EventExpressionTrigger
                                                                          : (oEventWrapper.ActionWrapper is Controls.EventServiceWrapper ? ((EventsEditor.Controls.EventServiceWrapper)oEventWrapper.ActionWrapper).EventServiceTrigger
                                                                          : "")),
                                            ((oEventWrapper.Wrapper is EventsEditor.Controls.EventTagWrapper) ? ((EventsEditor.Controls.EventTagWrapper)oEventWrapper.Wrapper).TagTrigger : ""),
                                            ((oEventWrapper.Wrapper is EventsEditor.Controls.EventConditionWrapper) ? ((EventsEditor.Controls.EventConditionWrapper)oEventWrapper.Wrapper).ConditionTrigger : ""),
                                            ((oEventWrapper.Wrapper is EventsEditor.Controls.EventIntervalWrapper) ? ((Controls.EventIntervalWrapper)oEventWrapper.Wrapper).IntervalTimeTrigger : new System.TimeSpan()),
                                           (isCalendar ? ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).CalendarDateTimeTrigger : new System.DateTime()),
                                           (isCalendar ? ((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyDl : 0),
                                           (isCalendar ? ((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyWl : 0),
                                           (isCalendar ? ((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyMl : 0),
                                            (isDaily ? ((Controls.CalendarDaily)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Days : 0),
                                            (isWeekly ? ((Controls.CalendarWeekly)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Weeks : 0),
                                            (isWeekly ? ((Controls.CalendarWeekly)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).SelectedDays : ""),
                                            (isMonthly ? ((Controls.CalendarMonthly)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyDays : 0),
                                            (isMonthly ? ((Controls.CalendarMonthly)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyOn : 0),
                                            (isMonthly ? ((Controls.CalendarMonthly)((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).SelectedMonths : ""),
                                            (IsMonthyDays ? ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).SelectedDays : ""),
                                            (isMontyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_Days : ""),
                                            (isMontyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_On : ""));
            // The full snapshot is pushed, so the memento carries the event type together with
            // every setting read above, not just the field that changed.
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event action triggertype memento
        /// </summary>
        public void PushEventActionTypeMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // This memento stores EventActionTypeIndex, whereas the full type memento stores
            // EventActionType. It also keeps the current action text, which is "" when the action
            // wrapper is neither an expression nor a service wrapper.
            EventActionMementos.EventActionMemento oMemento = new EventActionMementos.EventActionMemento(triggerItems.IndexOf(TriggersList), nIndex, oEventWrapper.EventActionTypeIndex,
                                           (oEventWrapper.ActionWrapper is EventsEditor.Controls.EventExpressionWrapper ? ((EventsEditor.Controls.EventExpressionWrapper)oEventWrapper.ActionWrapper).EventExpressionTrigger
                                           : (oEventWrapper.ActionWrapper is EventsEditor.Controls.EventServiceWrapper ? ((EventsEditor.Controls.EventServiceWrapper)oEventWrapper.ActionWrapper).EventServiceTrigger : ""))
                                           );
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event alias memento
        /// </summary>
        public void PushEventAlias(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // Only the alias text is kept, located by list position and row index.
            EventAliasMemento oMemento = new EventAliasMemento(triggerItems.IndexOf(TriggersList), nIndex, oEventWrapper.EventAlias);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event expression trigger  memento
        /// </summary>
        public void PushEventExpressionTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // This is a direct cast, so an ActionWrapper that is not an EventExpressionWrapper
            // throws InvalidCastException, and a null ActionWrapper throws when its property is
            // read.
            EventExpressionTriggerMemento oMemento = new EventExpressionTriggerMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventExpressionWrapper)oEventWrapper.ActionWrapper).EventExpressionTrigger);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event service trigger memento
        /// </summary>
        public void PushEventServiceTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // As with the expression memento, the direct cast requires the action to be an
            // EventServiceWrapper.
            EventServiceTriggerMemento oMemento = new EventServiceTriggerMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventServiceWrapper)oEventWrapper.ActionWrapper).EventServiceTrigger);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event enable memento
        /// </summary>
        public void PushEventEnableMemento(EventsEditor.Controls.EventsHeaderWrapper oEventWrapper)
        {
            // The enable flag belongs to the header wrapper rather than a row, so no row index is
            // stored and the position of EnableControl in triggerItems replaces that of
            // TriggersList.
            EventEnableMemento oMemento = new EventEnableMemento(triggerItems.IndexOf(EnableControl), oEventWrapper.Enable);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event tag trigger memento
        /// </summary>
        public void PushEventTagTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // The direct cast requires Wrapper to be an EventTagWrapper, otherwise the call throws
            // before anything is pushed.
            EventTagMementos.EventTagMemento oMemento = new EventTagMementos.EventTagMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventTagWrapper)oEventWrapper.Wrapper).TagTrigger);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event deadband trigger  memento
        /// </summary>
        public void PushEventDeadBandMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // The dead band is stored as its ToString() text, so the memento holds a string
            // whatever type EventDeadBand has.
            EventDeadBandMemento oMemento = new EventDeadBandMemento(triggerItems.IndexOf(TriggersList), nIndex, oEventWrapper.EventDeadBand.ToString());
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push event condition trigger memento
        /// </summary>
        public void PushEventConditionTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // The direct cast requires Wrapper to be an EventConditionWrapper.
            EventConditionMementos.EventConditionMemento oMemento = new EventConditionMementos.EventConditionMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventConditionWrapper)oEventWrapper.Wrapper).ConditionTrigger);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push interval time trigger memento
        /// </summary>
        public void PushIntervalTimeTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // The interval is kept as the TimeSpan itself, and the direct cast requires an
            // EventIntervalWrapper.
            IntervalTriggerMemento oMemento = new IntervalTriggerMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventIntervalWrapper)oEventWrapper.Wrapper).IntervalTimeTrigger);
            PushEventMemento(oMemento);
        }

        /// <summary>
        /// push calendar date time trigger memento
        /// </summary>
        public void PushCalendarDateTimeTriggerMemento(EventsEditor.Controls.EventsWrapper oEventWrapper)
        {
            int nIndex = oEventWrapper.Index;
            // Only the date and time are saved here. Recurrence fields such as recurEvery_Days or
            // SelectedMonths are captured only by the full memento in PushEventTypeMemento.
            DateTriggerMemento oMemento = new DateTriggerMemento(triggerItems.IndexOf(TriggersList), nIndex, ((EventsEditor.Controls.EventCalendarWrapper)oEventWrapper.Wrapper).CalendarDateTimeTrigger);
            PushEventMemento(oMemento);
        }
        #endregion
    }
}
