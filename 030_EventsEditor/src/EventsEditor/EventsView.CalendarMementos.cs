/*
 * Records undo snapshots for the calendar settings of one event within the selected trigger. Each
 * method reads one group of calendar controls from the given event wrapper, builds a memento from
 * them and hands it to PushEventMemento. Every memento starts with the same two keys, the position
 * of TriggersList within triggerItems and the wrapper's Index, which tie the snapshot to one
 * trigger and one event. The methods differ only in which group they capture: the recurrence type
 * radios with every sub-setting, the daily or weekly interval, the weekday checkboxes, the month
 * checkboxes, the monthly mode, the day-of-month checkboxes, or the occurrence checkboxes. Each
 * one casts oEventWrapper.Wrapper to EventCalendarWrapper and then walks down TypeWrapper and
 * MthlyTypeWrapper, so the method called must match the calendar layout the event currently holds.
 */
using System;
using System.Windows.Controls;
using Editors;

namespace EventsEditor
{
  /// <summary>
  /// Interaction logic for EventsView.xaml
  /// </summary>
  public partial class EventsView : ScrollViewer, IView, ISelectable, IDisposable
  {
        /// <summary>
        /// Snapshots the whole calendar state of the event, starting with the three recurrence type
        /// radios rdTpMonthlyDl, rdTpMonthlyWl and rdTpMonthlyMl. Unlike the other methods, it
        /// tests each nested layout with `is` before reading from it. Fields that belong to a
        /// layout that is not present get 0 or "", so it can be called whichever of the daily,
        /// weekly or monthly layouts TypeWrapper holds.
        /// </summary>
        public void PushCalendarRDTypeMemento(Controls.EventsWrapper oEventWrapper)
        {
            // For example, if TypeWrapper is CalendarWeekly, only recurEvery_Weeks and
            // SelectedDays carry real values. recurEvery_Days and both monthly mode values become
            // 0, and SelectedMonths and the three monthly detail strings become "". If TypeWrapper
            // is CalendarMonthly, its mode values and SelectedMonths are read, and
            // MthlyTypeWrapper decides which detail is filled: SelectedDays for
            // CalendarMonthlyDays, or Occurence_Days and Occurence_On for CalendarMonthlyOn. The
            // argument order must match the constructor of MonthlyRecurrenceMemento, since every
            // value is passed by position.
            PushEventMemento(new App.Mementos.MonthlyRecurrence.MonthlyRecurrenceMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyDl, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyWl, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).rdTpMonthlyMl, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarDaily ? ((Controls.CalendarDaily)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Days : 0, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarWeekly ? ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Weeks : 0, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarWeekly ? ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).SelectedDays : "", ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly ? ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyDays : 0, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly ? ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyOn : 0, ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly ? ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).SelectedMonths : "", ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly ? (((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyDays ? ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).SelectedDays : "") : "", ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly && ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_Days : "", ((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper is Controls.CalendarMonthly && ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_On : ""));
        }

        /// <summary>
        /// Captures just the "recur every N days" interval of a daily calendar. TypeWrapper is cast
        /// directly to CalendarDaily, so calling this while another layout is shown throws
        /// InvalidCastException.
        /// </summary>
        public void PushCalendarCDlRecurEveryDaysMemento(Controls.EventsWrapper oEventWrapper)
        {
            // The snapshot holds the two position keys and recurEvery_Days only. The type radios
            // and any other setting are not part of it.
            PushEventMemento(new App.Mementos.DailyRecurrence.DailyRecurrenceMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarDaily)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Days));
        }

        /// <summary>
        /// Captures just the "recur every N weeks" interval of a weekly calendar. It requires
        /// TypeWrapper to be CalendarWeekly, because the cast is unconditional.
        /// </summary>
        public void PushCalendarRecurEveryWeeksMemento(Controls.EventsWrapper oEventWrapper)
        {
            // Only recurEvery_Weeks is stored next to the trigger and event positions. The weekday
            // selection is recorded separately by PushCalendarCWlWeekDaysMemento.
            PushEventMemento(new App.Mementos.WeeklyRecurrence.WeeklyRecurrenceMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).recurEvery_Weeks));
        }

        /// <summary>
        /// Captures the seven weekday checkboxes of a weekly calendar as individual values rather
        /// than the combined SelectedDays string used by PushCalendarRDTypeMemento. It requires
        /// TypeWrapper to be CalendarWeekly.
        /// </summary>
        public void PushCalendarCWlWeekDaysMemento(Controls.EventsWrapper oEventWrapper)
        {
            // weekDay1 through weekDay7 are passed in that fixed order. The WeeklyDaysMemento
            // constructor receives them by position, so reordering the arguments would shift every
            // day's value onto its neighbour.
            PushEventMemento(new App.Mementos.WeeklyDays.WeeklyDaysMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay1, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay2, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay3, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay4, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay5, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay6, ((Controls.CalendarWeekly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).weekDay7));
        }

        /// <summary>
        /// Captures the twelve month checkboxes of a monthly calendar one by one. It requires
        /// TypeWrapper to be CalendarMonthly; any other layout makes the cast throw.
        /// </summary>
        public void PushCalendarCMlMonthesMemento(Controls.EventsWrapper oEventWrapper)
        {
            // The months go from cbJan to cbDec in calendar order, matching the positional
            // parameters of MonthSelectionMemento. SelectedMonths, the combined form stored by
            // PushCalendarRDTypeMemento, is not included here.
            PushEventMemento(new CalendarMonthlyMonths.MonthSelectionMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbJan, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbFeb, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbMar, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbApr, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbMay, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbJun, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbJul, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbAug, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbSep, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbOct, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbNov, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).cbDec));
        }

        /// <summary>
        /// Captures which monthly mode is chosen, by day numbers or by "on" occurrences, together
        /// with the detail of the current mode. TypeWrapper is cast directly to CalendarMonthly,
        /// but MthlyTypeWrapper is checked with `is`, so either monthly sub-layout is accepted.
        /// </summary>
        public void PushCalendarMlRDTypeMonthlyMemento(Controls.EventsWrapper oEventWrapper)
        {
            // rdTpMonthlyDays and rdTpMonthlyOn come first, followed by the sub-layout's values,
            // with "" for the mode that is not present. For example, with CalendarMonthlyOn shown
            // the call receives "" for SelectedDays and the real Occurence_Days and Occurence_On
            // strings. With CalendarMonthlyDays shown it receives SelectedDays and two empty
            // strings.
            PushEventMemento(new App.Mementos.MonthlyType.CalendarMonthly(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyDays, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).rdTpMonthlyOn, ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyDays ? ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).SelectedDays : "", ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_Days : "", ((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper is Controls.CalendarMonthlyOn ? ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).Occurence_On : ""));
        }

        /// <summary>
        /// Captures the thirty-one day-of-month checkboxes of the "by days" monthly mode. It needs
        /// TypeWrapper to be CalendarMonthly and MthlyTypeWrapper to be CalendarMonthlyDays. Both
        /// casts are unconditional, so calling it in the "on" mode throws InvalidCastException.
        /// </summary>
        public void PushCalendarMlDaysMemento(Controls.EventsWrapper oEventWrapper)
        {
            // cbDay1 to cbDay31 are passed in ascending order. All 31 are sent whatever the
            // selected months are, so short months still carry values for days 29 to 31, and the
            // MonthlyDaysMemento parameters must keep the same order.
            PushEventMemento(new EventCalendarMementos.MonthlyDaysMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay1, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay2, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay3, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay4, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay5, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay6, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay7, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay8, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay9, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay10, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay11, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay12, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay13, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay14, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay15, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay16, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay17, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay18, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay19, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay20, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay21, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay22, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay23, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay24, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay25, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay26, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay27, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay28, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay29, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay30, ((Controls.CalendarMonthlyDays)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbDay31));
        }

        /// <summary>
        /// Captures the five occurrence checkboxes of the "on" monthly mode. It requires
        /// TypeWrapper to be CalendarMonthly and MthlyTypeWrapper to be CalendarMonthlyOn.
        /// </summary>
        public void PushCalendarMlDaysOnMemento(Controls.EventsWrapper oEventWrapper)
        {
            // The values follow the order cbFirst, cbSecond, cbThird, cbFourth, cbLast, which
            // MonthlyOnMemento receives by position. Occurence_Days is not taken here; only
            // PushCalendarRDTypeMemento and PushCalendarMlRDTypeMonthlyMemento record it.
            PushEventMemento(new MonthlyOnMemento(triggerItems.IndexOf(TriggersList), oEventWrapper.Index, ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbFirst, ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbSecond, ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbThird, ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbFourth, ((Controls.CalendarMonthlyOn)((Controls.CalendarMonthly)((Controls.EventCalendarWrapper)oEventWrapper.Wrapper).TypeWrapper).MthlyTypeWrapper).cbLast));
        }
    }
}
