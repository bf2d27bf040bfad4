/*
 * Exposes a weekly calendar trigger's settings for binding as seven 0/1 day flags and a week
 * interval, all stored on the trigger reached through the wrapped event. The constructor parses
 * the trigger's semicolon-separated day string and sets the matching flags. Each flag setter
 * updates a sorted list of checked days and writes it back as a new string, so the stored string
 * ends up sorted and without duplicates. Changes raise PropertyChanging and PropertyChanged
 * through handler fields that are updated with compare-exchange loops, and each input control gets
 * an automation ID prefixed with ItemIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EventsEditor.Controls
{
    public class CalendarWeekly : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// On every access, SelectedDays and recurEvery_Weeks cast this to
        /// EventKernel.EventCalendar and cast its evWrapper to IEventCalWeeklyTrigger, so an event
        /// of any other kind throws InvalidCastException.
        /// </summary>
        IEvent ev;
        //for cycle dates
        private int _day1 = 0;
        private int _day2 = 0;
        private int _day3 = 0;
        private int _day4 = 0;
        private int _day5 = 0;
        private int _day6 = 0;

        private int _day7 = 0;

        /// <summary>
        /// Holds the checked day numbers in ascending order, and SelectedDays is rebuilt from it.
        /// The field initializer creates it before the constructor body runs, so the parse in the
        /// constructor can already add to it.
        /// </summary>
        private List<int> lWDays = new List<int>();
        public CalendarWeekly(IEvent evt)
        {
            // ev must be assigned before parsing, because reading SelectedDays goes through it.
            ev = evt;
            ParseStrSelectedDays(SelectedDays);
        }
    
        /// <summary>
        /// PropertyChanging ("WeekDays") fires only when the value differs, but the value is
        /// stored, passed to SetWeeklyCheckBox and announced under the property's own name on every
        /// set. The other six day properties follow the same pattern.
        /// </summary>
        public int weekDay1 { get { return (_day1); } set { if (_day1 != value) OnPropertyChanging("WeekDays"); _day1 = value; SetWeeklyCheckBox(1, value); OnPropertyChanged("weekDay1"); } }

        public int weekDay2 { get { return (_day2); } set { if (_day2 != value) OnPropertyChanging("WeekDays"); _day2 = value; SetWeeklyCheckBox(2, value); OnPropertyChanged("weekDay2"); } }

        public int weekDay3 { get { return (_day3); } set { if (_day3 != value) OnPropertyChanging("WeekDays"); _day3 = value; SetWeeklyCheckBox(3, value); OnPropertyChanged("weekDay3"); } }

        public int weekDay4 { get { return (_day4); } set { if (_day4 != value) OnPropertyChanging("WeekDays"); _day4 = value; SetWeeklyCheckBox(4, value); OnPropertyChanged("weekDay4"); } }

        public int weekDay5 { get { return (_day5); } set { if (_day5 != value) OnPropertyChanging("WeekDays"); _day5 = value; SetWeeklyCheckBox(5, value); OnPropertyChanged("weekDay5"); } }

        public int weekDay6 { get { return (_day6); } set { if (_day6 != value) OnPropertyChanging("WeekDays"); _day6 = value; SetWeeklyCheckBox(6, value); OnPropertyChanged("weekDay6"); } }

        public int weekDay7 { get { return (_day7); } set { if (_day7 != value) OnPropertyChanging("WeekDays"); _day7 = value; SetWeeklyCheckBox(7, value); OnPropertyChanged("weekDay7"); } }

        /// <summary>
        /// A val of 1 adds the day if it is absent, and a val of 0 removes it, which does nothing
        /// if the day is absent. Any other case returns without touching SelectedDays: a val of 1
        /// for a day already in the list, or any value other than 0 or 1. For example, list [2,5]
        /// with (3,1) becomes [2,3,5] and is written as "2;3;5".
        /// </summary>
        public void SetWeeklyCheckBox(int cbDay, int val)
        {
            String sDays = "";
            if (lWDays == null)
                return;
            if (!lWDays.Contains(cbDay) && val == 1)
            {
                lWDays.Add(cbDay);
                lWDays.Sort();
            }
            else if (val == 0)
            {
                lWDays.Remove(cbDay);
                lWDays.Sort();
            }
            else
                return;
            // Joins the days with ';'. Removing the last checked day leaves an empty list, and an
            // empty string is written.
            foreach (Int32 d in lWDays)
            {
                if (string.IsNullOrEmpty(sDays))
                    sDays = d.ToString();
                else
                    sDays = sDays + ";" + d.ToString();
            }
            SelectedDays = sDays;
        }

        /// <summary>
        /// Handles one token per call and recurses on the rest. For "3;1;9", the first call sets
        /// weekDay3, the next sets weekDay1, and 9 reaches the default case and is ignored. Each
        /// set rewrites the trigger's string, ending as "1;3", but strDays is a separate reference,
        /// so the parse is unaffected. A non-numeric token makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public void ParseStrSelectedDays(String strDays)
        {

            if (string.IsNullOrEmpty(strDays))
                return;

            Char c = ';';
            int i;
            Int32 n;
            i = strDays.IndexOf(c);
            // IndexOf returns -1 when there is no separator, and then the whole string is the last
            // token.
            if (i > 0)
            {
                n = Convert.ToInt32(strDays.Substring(0, i));
            }
            else
            {
                n = Convert.ToInt32(strDays);
            }
            switch (n)
            {
                case 1:
                    weekDay1 = 1;
                    break;
                case 2:
                    weekDay2 = 1;
                    break;
                case 3:
                    weekDay3 = 1;
                    break;
                case 4:
                    weekDay4 = 1;
                    break;
                case 5:
                    weekDay5 = 1;
                    break;
                case 6:
                    weekDay6 = 1;
                    break;
                case 7:
                    weekDay7 = 1;
                    break;
                default:
                    break;
            }
            if (i > 0)
            {
                // Keeps only the text after the separator. A trailing ';' leaves an empty string,
                // and the next call returns at once.
                strDays = strDays.Substring(i + 1, strDays.Length - (i + 1));
                ParseStrSelectedDays(strDays);
            }
        }

        /// <summary>
        /// A direct pass-through to the trigger. Setting it raises no notifications and does not
        /// re-parse into the day flags or lWDays.
        /// </summary>
        public String SelectedDays { get { return ((IEventCalWeeklyTrigger)((EventKernel.EventCalendar)ev).evWrapper).SelectedDays; } set { ((IEventCalWeeklyTrigger)((EventKernel.EventCalendar)ev).evWrapper).SelectedDays = value; } }
        /// <summary>
        /// An equal value returns before any event is raised. The changing name "RecurEvery_Week"
        /// differs from this property's name; the changed name is the property's own name.
        /// </summary>
        public int recurEvery_Weeks { get { return ((IEventCalWeeklyTrigger)((EventKernel.EventCalendar)ev).evWrapper).RecurEvery_Weeks; } set { if (((IEventCalWeeklyTrigger)((EventKernel.EventCalendar)ev).evWrapper).RecurEvery_Weeks == value ) return; OnPropertyChanging("RecurEvery_Week"); ((IEventCalWeeklyTrigger)((EventKernel.EventCalendar)ev).evWrapper).RecurEvery_Weeks = value; OnPropertyChanged("recurEvery_Weeks"); } }


        #region INotifyPropertyChanged
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Reads the current delegate, combines the new handler with it, and stores the
                // result only if the field still holds that snapshot. If another thread changed
                // the field in the meantime, CompareExchange returns the newer value and the loop
                // retries with it.
                PropertyChangedEventHandler p2, p1 = propertyChanged;
                do
                {
                    p2 = p1;
                    PropertyChangedEventHandler p3 = (PropertyChangedEventHandler)Delegate.Combine(p2, value);
                    p1 = System.Threading.Interlocked.CompareExchange(ref propertyChanged, p3, p2);
                } while (p1 != p2);
            }
            remove
            {
                PropertyChangedEventHandler p2, p1 = propertyChanged;
                do
                {
                    p2 = p1;
                    // Same retry loop as add, using Delegate.Remove instead of Delegate.Combine.
                    PropertyChangedEventHandler p3 = (PropertyChangedEventHandler)Delegate.Remove(p2, value);
                    p1 = System.Threading.Interlocked.CompareExchange(ref propertyChanged, p3, p2);
                } while (p1 != p2);
            }
        }
        #endregion

        private void OnPropertyChanged(String c)
        {
            // When there are no subscribers, no event is raised.
            if (propertyChanged == null) return; propertyChanged(this, new PropertyChangedEventArgs(c));
        }

        #region INotifyPropertyChanging
        private PropertyChangingEventHandler propertyChanging;
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler = propertyChanging;
                do
                {
                    prevHandler = newHandler;
                    // The same compare-exchange retry pattern used for PropertyChanged.
                    PropertyChangingEventHandler handler = (PropertyChangingEventHandler)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, handler, prevHandler);
                } while (prevHandler != newHandler);
            }
            remove
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler = propertyChanging;
                do
                {
                    prevHandler = newHandler;
                    PropertyChangingEventHandler handler = (PropertyChangingEventHandler)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, handler, prevHandler);
                } while (prevHandler != newHandler);
            }
        }
        #endregion
        private void OnPropertyChanging(String c)
        {
            if (propertyChanging == null) return;
            propertyChanging(this, new PropertyChangingEventArgs(c));
        }

        public string TxtRecurEveryWeeksAutomationId
        {
            get
            {
                // The ID is the item index followed by a fixed suffix; an ItemIndex of 2 gives
                // "2txtRecurEveryWeeks".
                int counter = ItemIndex;
                return counter.ToString() + "txtRecurEveryWeeks";
            }
        }

        public string ChkWeekDay1AutomationId
        {
            get
            {
                // The day checkboxes use the same scheme, so ItemIndex 2 gives "2chkWeekDay1"
                // through "2chkWeekDay7".
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay1";
            }
        }

        public string ChkWeekDay2AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay2";
            }
        }

        public string ChkWeekDay3AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay3";
            }
        }

        public string ChkWeekDay4AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay4";
            }
        }

        public string ChkWeekDay5AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay5";
            }
        }

        public string ChkWeekDay6AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay6";
            }
        }

        public string ChkWeekDay7AutomationId
        {
            get
            {
                int counter = ItemIndex;
                return counter.ToString() + "chkWeekDay7";
            }
        }
    }
}
