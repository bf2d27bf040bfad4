/*
 * Keeps a monthly recurrence's chosen weekdays and week occurrences in step between twelve integer
 * checkbox properties and two semicolon-separated strings stored on the event. The constructor
 * reads both strings, splits them with ParseStr and sets the matching properties to 1. Each
 * property setter passes its number to SetMonthlyOn_DaysCheckBox or SetMonthlyOn_OccurCheckBox,
 * which update a sorted list and write it back as a string through Occurence_Days or Occurence_On.
 * Weekdays run from 1 for Sunday to 7 for Saturday; occurrences run from 1 to 4 for first to
 * fourth, with 5 for last. Property changes raise PropertyChanging and PropertyChanged around that
 * write-back, and the class also exposes automation ids for the checkboxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using EventsEditor.EventKernel;

namespace EventsEditor.Controls {
    /// <summary>
    /// Implements both change notifications so bindings hear of a checkbox change before and after
    /// the event string is rewritten.
    /// </summary>
    public class CalendarMonthlyOn : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging {

        /// <summary>
        /// Backing values for the checkbox properties, where 1 means checked and 0 unchecked; only
        /// these two values move a number into or out of mDayOn or mDayOccurOn.
        /// </summary>
        private int cbSunday_Data;
        private int cbMonday_Data;
        private int cbTuesday_Data;
        private int cbWednesday_Data;
        private int cbThursday_Data;
        private int cbFriday_Data;
        private int cbSaturday_Data;
        private int cbFirst_Data;
        private int cbSecond_Data;
        private int cbThird_Data;
        private int cbFourth_Data;
        private int cbLast_Data;


        #region "Data-bound properties"
        /// <summary>
        /// Each weekday setter acts only on a real change. It raises PropertyChanging under the
        /// shared name DayOfWeekOn and stores the value. It then passes the weekday number (1 here,
        /// up to 7 for Saturday) to SetMonthlyOn_DaysCheckBox so the event string is rewritten, and
        /// finally raises PropertyChanged under the property's own name.
        /// </summary>
        public int cbSunday {
            get {
                return cbSunday_Data;
            }
            set {
                if ((cbSunday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbSunday_Data = value;
                    SetMonthlyOn_DaysCheckBox(1, value);
                    this.RaisePropertyChanged("cbSunday");
                }
             }
        }

        public int cbMonday {
            get {
                return cbMonday_Data;
            }
            set {
                if ((cbMonday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbMonday_Data = value;
                    SetMonthlyOn_DaysCheckBox(2, value);
                    this.RaisePropertyChanged("cbMonday");
                }
            }
        }
        public int cbTuesday {
            get {
                return cbTuesday_Data;
            }
            set {
                if ((cbTuesday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbTuesday_Data = value;
                    SetMonthlyOn_DaysCheckBox(3, value);
                    this.RaisePropertyChanged("cbTuesday");
                }
            }
        }
        public int cbWednesday {
            get {
                return cbWednesday_Data;
            }
            set {
                if ((cbWednesday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbWednesday_Data = value;
                    SetMonthlyOn_DaysCheckBox(4, value);
                    this.RaisePropertyChanged("cbWednesday");
                }
            }
        }
        public int cbThursday {
            get {
                return cbThursday_Data;
            }
            set {
                if ((cbThursday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbThursday_Data = value;
                    SetMonthlyOn_DaysCheckBox(5, value);
                    this.RaisePropertyChanged("cbThursday");
                }
            }
        }
        public int cbFriday {
            get {
                return cbFriday_Data;
            }
            set {
                if ((cbFriday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbFriday_Data = value;
                    SetMonthlyOn_DaysCheckBox(6, value);
                    this.RaisePropertyChanged("cbFriday");
                }
            }
        }
        public int cbSaturday {
            get {
                return cbSaturday_Data;
            }
            set {
                if ((cbSaturday_Data != value)) {
                    this.RaisePropertyChanging("DayOfWeekOn");
                    cbSaturday_Data = value;
                    SetMonthlyOn_DaysCheckBox(7, value);
                    this.RaisePropertyChanged("cbSaturday");
                }
            }
        }
        /// <summary>
        /// The occurrence setters follow the same pattern, using the shared changing name DaysOn
        /// and SetMonthlyOn_OccurCheckBox, and numbering first to fourth as 1 to 4 and last as 5.
        /// </summary>
        public int cbFirst {
            get {
                return cbFirst_Data;
            }
            set {
                if ((cbFirst_Data != value)) {
                    this.RaisePropertyChanging("DaysOn");
                    cbFirst_Data = value;
                    SetMonthlyOn_OccurCheckBox(1, value);
                    this.RaisePropertyChanged("cbFirst");
                }
            }
        }
        public int cbSecond {
            get {
                return cbSecond_Data;
            }
            set {
                if ((cbSecond_Data != value)) {
                    this.RaisePropertyChanging("DaysOn");
                    cbSecond_Data = value;
                    SetMonthlyOn_OccurCheckBox(2, value);
                    this.RaisePropertyChanged("cbSecond");
                }
            }
        }
        public int cbThird {
            get {
                return cbThird_Data;
            }
            set {
                if ((cbThird_Data != value)) {
                    this.RaisePropertyChanging("DaysOn");
                    cbThird_Data = value;
                    SetMonthlyOn_OccurCheckBox(3, value);
                    this.RaisePropertyChanged("cbThird");
                }
            }
        }
        public int cbFourth {
            get {
                return cbFourth_Data;
            }
            set {
                if ((cbFourth_Data != value)) {
                    this.RaisePropertyChanging("DaysOn");
                    cbFourth_Data = value;
                    SetMonthlyOn_OccurCheckBox(4, value);
                    this.RaisePropertyChanged("cbFourth");
                }
            }
        }
        public int cbLast {
            get {
                return cbLast_Data;
            }
            set {
                if ((cbLast_Data != value)) {
                    this.RaisePropertyChanging("DaysOn");
                    cbLast_Data = value;
                    SetMonthlyOn_OccurCheckBox(5, value);
                    this.RaisePropertyChanged("cbLast");
                }
            }
        }
        #endregion

        /// <summary>
        /// Arrays (list of integer) to store the calendar checkbox days and occurances
        /// </summary>
        private List<int> mDayOccurOn;
        /// <summary>
        /// Sorted weekday numbers that are currently checked, while mDayOccurOn holds checked
        /// occurrence numbers the same way; each event string is rebuilt from its list on every
        /// change.
        /// </summary>
        private List<int> mDayOn;

        #region "Member"
        private List<CheckBox> mthCheckBoxOccur;
        private List<CheckBox> mthChkBoxDays;
        private IEvent mEvent;
        /// <summary>
        /// Order matters here. mEvent must be assigned before Occurence_Days and Occurence_On are
        /// read, and both lists must exist before parsing, because the SetMonthlyOn methods reached
        /// through the setters return early when their list is null.
        /// </summary>
        public CalendarMonthlyOn(IEvent m_Event) {
            mthCheckBoxOccur = new List<CheckBox>();
            mthChkBoxDays = new List<CheckBox>();
            this.mEvent = m_Event;
            mDayOccurOn = new List<int>();
            mDayOn = new List<int>();
            // Parsing sets properties, and each set writes the string back in sorted,
            // de-duplicated form holding only recognised numbers; a stored "3;1;9" ends as "1;3"
            // after Tuesday and then Sunday are set, while a string with no recognised number is
            // left as it was.
            ParseOccurrenceDaysStr(Occurence_Days);
            ParseOccurrenceOnStr(Occurence_On);
        }
        #endregion

        #region "Method"

        /// <summary>
        /// Parses a semicolon-separated list of integers
        /// </summary>
        public List<int> ParseStr(string strDays) {
            // Splits by repeatedly taking the text before the first semicolon and keeping the
            // rest, so "1;3;5" yields 1, then 3, then 5 from the final remainder. Every segment
            // must be a non-empty integer: a leading, trailing or doubled semicolon leads
            // Convert.ToInt32 to throw FormatException, and a null argument throws at IndexOf.
            // Duplicates are kept in the result.
            List<int> lst = new List<int>();
            string delimStr = ";";
            int splitPosition;
            do {
                splitPosition = strDays.IndexOf(delimStr);
                int dayIndex;
                // A semicolon at index 0 does not count as a split point, so such text falls
                // through to the whole-string conversion.
                if (splitPosition > 0) {
                    dayIndex = Convert.ToInt32(strDays.Substring(0, splitPosition));
                    strDays = strDays.Substring(splitPosition+1, strDays.Length - (splitPosition + 1));
                } else {
                    dayIndex = Convert.ToInt32(strDays);
                }
                lst.Add(dayIndex);
            } while (splitPosition > 0);
            return lst;
        }

        /// <summary>
        /// Parses the Calendar:byDay datafield value.
        /// </summary>
        public void ParseOccurrenceDaysStr(string strOccurrenceDays) {
            // Null or empty text leaves every weekday as it is. Numbers outside 1 to 7 are
            // skipped, and a number already checked changes nothing because the setter ignores an
            // equal value. This method only checks boxes and never clears one the string omits.
            if (!string.IsNullOrEmpty(strOccurrenceDays)) {
                foreach (int day in this.ParseStr(strOccurrenceDays)) {
                    switch (day) {
                        case 1:
                            this.cbSunday = 1;
                            break;
                        case 2:
                            this.cbMonday = 1;
                            break;
                        case 3:
                            this.cbTuesday = 1;
                            break;
                        case 4:
                            this.cbWednesday = 1;
                            break;
                        case 5:
                            this.cbThursday = 1;
                            break;
                        case 6:
                            this.cbFriday = 1;
                            break;
                        case 7:
                            this.cbSaturday = 1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the Calendar:bymonthday datafield value.
        /// </summary>
        public void ParseOccurrenceOnStr(string strOccurrenceOn) {
            // Same approach for occurrences: 1 to 4 check first through fourth, 5 checks last,
            // other numbers are ignored, and nothing is cleared.
            if (!string.IsNullOrEmpty(strOccurrenceOn)) {
                foreach (int day in this.ParseStr(strOccurrenceOn)) {
                    switch (day) {
                        // First
                        case 1:
                            this.cbFirst = 1;
                            break;
                        // Fourth
                        case 4:
                            this.cbFourth = 1;
                            break;
                        // Last
                        case 5:
                            this.cbLast = 1;
                            break;
                        // Second
                        case 2:
                            this.cbSecond = 1;
                            break;
                        // Third
                        case 3:
                            this.cbThird = 1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Set and store byDay values
        /// </summary>
        public void SetMonthlyOn_DaysCheckBox(int wDay, int val) {
            if (this.mDayOn == null) {
                return;
            }
            // A val of 1 with wDay absent adds it below. A val of 0 removes it and rewrites the
            // string, giving the same string if it was absent. A val of 1 already present, or any
            // other value, returns without touching the list or the event string.
            if (this.mDayOn.Contains(wDay) || val != 1) {
                if (val != 0) {
                    return;
                }
                this.mDayOn.Remove(wDay);
                // The string is rebuilt from scratch as the sorted numbers joined by semicolons:
                // removing 5 from [2,5] stores "2", and an empty list stores an empty string.
                this.mDayOn.Sort();
                string expr = "";
                foreach (int num in this.mDayOn) {
                    if (string.IsNullOrEmpty(expr)) {
                        expr = num.ToString();
                    } else {
                        expr = string.Concat(expr, ";", num.ToString());
                    }
                }
                this.Occurence_Days = expr;
                return;
            }
            // Adding and then sorting keeps the string ordered whatever order the boxes are
            // checked in, so checking 5 and then 2 stores "2;5".
            this.mDayOn.Add(wDay);
            this.mDayOn.Sort();
            string expr3 = "";
            foreach (int num3 in this.mDayOn)
            {
                if (string.IsNullOrEmpty(expr3))
                {
                    expr3 = num3.ToString();
                }
                else
                {
                    expr3 = string.Concat(expr3, ";", num3.ToString());
                }
            }
            this.Occurence_Days = expr3;
        }

        /// <summary>
        /// Set and store byMonthDay values
        /// </summary>
        public void SetMonthlyOn_OccurCheckBox(int occur, int val) {
            if (this.mDayOccurOn == null) {
                return;
            }
            // Uses the same decision table as SetMonthlyOn_DaysCheckBox, applied to occurrence
            // numbers and Occurence_On; checking last (5) and then first (1) stores "1;5".
            if (this.mDayOccurOn.Contains(occur) || val != 1) {
                if (val != 0) {
                    return;
                }
                this.mDayOccurOn.Remove(occur);
                this.mDayOccurOn.Sort();
                string expr = "";
                foreach (int num in this.mDayOccurOn)
                {
                    if (string.IsNullOrEmpty(expr))
                    {
                        expr = num.ToString();
                    }
                    else
                    {
                        expr = string.Concat(expr, ";", num.ToString());
                    }
                }
                Occurence_On = expr;
                return;
            }
            this.mDayOccurOn.Add(occur);
            this.mDayOccurOn.Sort();
            string expr3 = "";
            foreach (int num3 in this.mDayOccurOn) {
                if (string.IsNullOrEmpty(expr3)) {
                    expr3 = num3.ToString();
                } else {
                    expr3 = string.Concat(expr3, ";", num3.ToString());
                }
            }
            this.Occurence_On = expr3;
        }
        #endregion

        #region "Property"

        /// <summary>
        /// returns the Event property of IEvent
        /// </summary>
        public string Occurence_On {
            get {
                // Each access casts mEvent down through evWrapper and evMthWrapper, so the event
                // must be an EventCalendar whose wrappers are an EventMonthlyCalendar and an
                // EventMonthlyOnCalendar, or an InvalidCastException is thrown. Nothing is cached,
                // so a read sees the wrapper's current SelectedOn.
                return ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)this.mEvent).evWrapper).evMthWrapper).SelectedOn;
            }
            set {
                ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)this.mEvent).evWrapper).evMthWrapper).SelectedOn = value;
            }
        }

        /// <summary>
        /// returns the Event property of IEvent
        /// </summary>
        public string Occurence_Days {
            get {
                // Same cast chain as Occurence_On, but it reads and writes the weekday string
                // SelectedWeekDays.
                return ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)this.mEvent).evWrapper).evMthWrapper).SelectedWeekDays;
            }
            set {
                ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)this.mEvent).evWrapper).evMthWrapper).SelectedWeekDays = value;
            }
        }

        #endregion

        #region "Event Handlers"
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName) {
            // With no subscribers the raise is skipped, so setters can run during construction
            // before any binding attaches.
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Setters raise this with the group name DayOfWeekOn or DaysOn instead of their own name,
        /// before the event string is rewritten.
        /// </summary>
        private void RaisePropertyChanging(string propertyName) {
            if ((this.PropertyChanging != null)) {
                this.PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Each id joins ItemIndex with a fixed suffix, so if ItemIndex is 2 this yields
        /// "2chkSunday", which gives checkboxes in different items distinct ids.
        /// </summary>
        public string ChkSundayAutomationId => ItemIndex + "chkSunday";

        public string ChkMondayAutomationId => ItemIndex + "chkMonday";

        public string ChkTuesdayAutomationId => ItemIndex + "chkTuesday";

        public string ChkWednesdayAutomationId => ItemIndex + "chkWednesday";

        public string ChkThursdayAutomationId => ItemIndex + "chkThursday";

        public string ChkFridayAutomationId => ItemIndex + "chkFriday";

        public string ChkSaturdayAutomationId => ItemIndex + "chkSaturday";

        /// <summary>
        /// The occurrence ids follow the same pattern, with suffixes chkFirst through chkLast.
        /// </summary>
        public string ChkFirstAutomationId => ItemIndex + "chkFirst";

        public string ChkSecondAutomationId => ItemIndex + "chkSecond";

        public string ChkThirdAutomationId => ItemIndex + "chkThird";

        public string ChkFourthAutomationId => ItemIndex + "chkFourth";

        public string ChkLastAutomationId => ItemIndex + "chkLast";
    }
}
