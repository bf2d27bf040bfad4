/*
 * Decides whether a calendar event is due today and, if so, at what time of day. It also holds the
 * timers created for such events so they can be disposed together. GetNextRunDelay branches on the
 * event's recurrence wrapper: none, daily, weekly, or monthly by days or by nth weekday. It uses
 * the interval and weekday helpers, and ParseIntList reads the semicolon-separated selections. It
 * returns the trigger's time of day when the event is due, and a negative TimeSpan of -1 h -1 m -1
 * s otherwise.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using EventsEditor.EventKernel;

namespace EventEngine.CalendarSchedules
{
    internal class CalendarScheduler
    {
        /// <summary>
        /// Holds the timers handed over through RegisterTimer; the scheduler keeps them until
        /// DisposeTimers releases them.
        /// </summary>
        protected List<Timer> Timers;

        public CalendarScheduler()
        {
            Timers = new List<Timer>();
        }

        public void DisposeTimers()
        {
            if (Timers == null) return;

            //dispose of all timers
            foreach (var item in Timers)
            {
                item.Dispose();
            }

            // Clearing after disposal leaves the list holding only timers registered afterwards,
            // so a later call does not touch already disposed ones.
            Timers.Clear();
        }

        public void RegisterTimer(Timer e)
        {
            Timers.Add(e);
        }
        /// <summary>
        /// Returns the runtime type name of the event's recurrence wrapper. The argument must be an
        /// EventCalendar with a non-null evWrapper, or the cast or the member access throws.
        /// </summary>
        public static String GetWrapperTypeName(Object e) { return ((EventCalendar)e).evWrapper.GetType().Name; }
        /// <summary>
        /// Only the date part of CalendarTrigger decides the day rule. Its hour, minute and second
        /// become the returned TimeSpan, so a trigger at 14:30:00 yields 14:30:00 on a due day.
        /// </summary>
        public static TimeSpan GetNextRunDelay(Object e)
        {
            DateTime d;
            List<Int32> w;

            // A one-off event (no recurrence) is due on its own date only.
            if (((EventCalendar)e).evWrapper == null)
            {
                if (((EventCalendar)e).CalendarTrigger.Date == DateTime.Today) { d = ((EventCalendar)e).CalendarTrigger; return new TimeSpan(d.Hour, d.Minute, d.Second); }
            }
            else if (((EventCalendar)e).evWrapper is EventDailyCalendar)
            {
                // Due when the whole days since the trigger date divide by RecurEvery_Days. For a
                // trigger on the 1st, today the 7th and a 3-day interval, 6 % 3 = 0, so the event
                // is due.
                if (IsDueByDayInterval(((EventDailyCalendar)((EventCalendar)e).evWrapper).RecurEvery_Days, ((EventCalendar)e).CalendarTrigger))
                {
                    d = ((EventCalendar)e).CalendarTrigger;
                    return new TimeSpan(d.Hour, d.Minute, d.Second);
                }
                // The trigger date itself still counts as due when the interval is zero or
                // negative, which IsDueByDayInterval rejects.
                if (((EventCalendar)e).CalendarTrigger.Date == DateTime.Today) { d = ((EventCalendar)e).CalendarTrigger; return new TimeSpan(d.Hour, d.Minute, d.Second); }
            }
            else if (((EventCalendar)e).evWrapper is EventWeeklyCalendar)
            {
                // The week must be due by interval or contain the trigger date itself, and today's
                // weekday also has to appear in SelectedDays.
                if (IsDueByWeekInterval(((EventWeeklyCalendar)((EventCalendar)e).evWrapper).RecurEvery_Weeks, ((EventCalendar)e).CalendarTrigger)
                    || ((EventCalendar)e).CalendarTrigger.Date == DateTime.Today)
                {
                    w = ParseIntList(((EventWeeklyCalendar)((EventCalendar)e).evWrapper).SelectedDays);
                    if (w.Contains(ToOneBasedDayNumber(DateTime.Today.DayOfWeek)))
                    {
                        d = ((EventCalendar)e).CalendarTrigger;
                        return new TimeSpan(d.Hour, d.Minute, d.Second);
                    }
                }
            }
            else if (((EventCalendar)e).evWrapper is EventMonthlyCalendar)
            {
                w = ParseIntList(((EventMonthlyCalendar)((EventCalendar)e).evWrapper)._selectedMonths);
                // A month not in the selection ends the check at once with the not-due value,
                // before either day rule is looked at.
                if (!w.Contains(DateTime.Today.Month)) { return new TimeSpan(-1, -1, -1); }

                if (((EventMonthlyCalendar)((EventCalendar)e).evWrapper).evMthWrapper is EventMonthlyDaysCalendar)
                {
                    w = ParseIntList(((EventMonthlyDaysCalendar)((EventMonthlyCalendar)((EventCalendar)e).evWrapper).evMthWrapper).SelectedDays);
                    if (w.Contains(DateTime.Today.Day))
                    {
                        d = ((EventCalendar)e).CalendarTrigger;
                        return new TimeSpan(d.Hour, d.Minute, d.Second);
                    }
                }
                else if (((EventMonthlyCalendar)((EventCalendar)e).evWrapper).evMthWrapper is EventMonthlyOnCalendar)
                {
                    // SelectedOn is compared with the occurrence number of today's weekday in the
                    // month, and SelectedWeekDays with today's 1-based weekday number; both must
                    // match.
                    w = ParseIntList(((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)e).evWrapper).evMthWrapper).SelectedOn);
                    var wds = ParseIntList(((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)e).evWrapper).evMthWrapper).SelectedWeekDays);
                    if (IsNthWeekdayOfMonth(w, wds)) { d = ((EventCalendar)e).CalendarTrigger; return new TimeSpan(d.Hour, d.Minute, d.Second); }
                }
            }

            return new TimeSpan(-1, -1, -1);
        }

        /// <summary>
        /// Maps DayOfWeek.Sunday (0) to 1 through Saturday (6) to 7, the numbering that the weekly
        /// and monthly selections are compared against.
        /// </summary>
        public static Int32 ToOneBasedDayNumber(DayOfWeek e) { return (Int32)e + 1; }
        /// <summary>
        /// Splits a semicolon-separated string such as "1;3;5" into [1, 3, 5] by repeatedly cutting
        /// off the text before the first separator. Null or empty input gives an empty list. The
        /// argument must be a string and each piece a valid integer, or the cast or Convert.ToInt32
        /// throws.
        /// </summary>
        public static List<Int32> ParseIntList(Object e)
        {
            var r = new List<Int32>();
            var i = 0;
            var sep = ";";
            if (String.IsNullOrEmpty((String)e)) { return r; }
            do
            {
                i = ((String)e).IndexOf(sep);
                if (i > 0)
                {
                    r.Add(Convert.ToInt32(((String)e).Substring(0, i)));
                    e = ((String)e).Substring(i + 1, ((String)e).Length - (i + 1));
                }
                else
                {
                    r.Add(Convert.ToInt32((String)e));
                    break;
                }

            }
            while (true);
            return r;
        }
        public static Boolean IsNthWeekdayOfMonth(List<Int32> calendar_weeks, List<Int32> calendar_days)
        {
            var t = DateTime.Today.Date;
            var w = t.DayOfWeek;
            var d = ToOneBasedDayNumber(w);
            if (!calendar_days.Contains(d)) { return false; }
            var f = new DateTime(t.Year, t.Month, 1);
            // Steps forward from the 1st to the first day of the month that shares today's
            // weekday.
            while (f.DayOfWeek != w)
            {
                f = f.AddDays(1);
            }

            // Whole weeks between that first occurrence and today, plus one, give the occurrence
            // number. If it falls on the 3rd and today is the 17th, 14 / 7 + 1 = 3, the third such
            // weekday.
            var count = (Int32)Math.Floor((t - f).TotalDays) / 7 + 1;
            return calendar_weeks.Contains(count);
        }
        public static Boolean IsDueByWeekInterval(Int32 recur_weeks, DateTime calendarTrigger)
        {
            // A zero or negative interval is never due, which also keeps the modulo below from
            // dividing by zero.
            if (recur_weeks <= 0) return false;
            var d = DateTime.Today;
            var diff = d.Date - calendarTrigger.Date;
            // Counts completed weeks since the trigger date, then adds one when the trigger's
            // weekday comes later in the Sunday-first week than today's. The count thus follows
            // calendar weeks, not 7-day blocks. A Wednesday trigger and a Monday 12 days later
            // give floor(12 / 7) = 1, plus one = 2.
            Int32 count = (Int32)Math.Floor(diff.TotalDays / 7);
            d = calendarTrigger.Date;
            var dci = (Int32)d.DayOfWeek;
            d = DateTime.Today.Date;
            var di = (Int32)d.DayOfWeek;
            if (dci > di) { count++; }
            if (count < 0) return false;
            return (count % recur_weeks) == 0;
        }
        public static Boolean IsDueByDayInterval(Int32 recur_days, DateTime calendarTrigger)
        {
            if (recur_days <= 0) return false;
            var d = DateTime.Today;
            var diff = d.Date - calendarTrigger.Date;
            // Both dates are date-only, so TotalDays is already a whole number of days.
            Int32 count = (Int32)Math.Floor((Double)diff.TotalDays);
            if (count < 0) return false;
            return (count % recur_days) == 0;
        }
    }
}
