/*
 * Holds one int flag per day of the month, 1 to 31, for data binding, and keeps those flags in
 * step with a semicolon-separated day string stored on the wrapped calendar event. The constructor
 * reads that string through SelectedDays and passes it to ParseStrSelectedDays, which sets the
 * matching cbDayN property to 1 for each day it finds. Each cbDayN setter sends the change to
 * SetMonthlyDaysCheckBox. That method updates the sorted selectedDaysNo list and writes the whole
 * list back as a string such as "3;9;17". selectedDaysNo is the state shared between the
 * properties and the stored string, and the ChkDayNAutomationId properties build per-box
 * identifiers from the inherited ItemIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using EventsEditor.EventKernel;

namespace EventsEditor.Controls
{
    /// <summary>
    /// Implements both change-notification interfaces so bindings can follow the flags; the base
    /// class supplies the ItemIndex that every automation identifier below starts with.
    /// </summary>
    public class CalendarMonthlyDays
        : WrapperAutomationModel,
          INotifyPropertyChanged,
          INotifyPropertyChanging
    {
        private List<CheckBox> checkList;

        /// <summary>
        /// Backing values for cbDay1 to cbDay31 start at 0. The setters treat 1 as selected and 0
        /// as cleared, while any other value is stored but leaves the day list and the stored
        /// string unchanged.
        /// </summary>
        private int cbDay1_val;
        private int cbDay2_val;
        private int cbDay3_val;
        private int cbDay4_val;
        private int cbDay5_val;
        private int cbDay6_val;
        private int cbDay7_val;
        private int cbDay8_val;
        private int cbDay9_val;
        private int cbDay10_val;
        private int cbDay11_val;
        private int cbDay12_val;
        private int cbDay13_val;
        private int cbDay14_val;
        private int cbDay15_val;
        private int cbDay16_val;
        private int cbDay17_val;
        private int cbDay18_val;
        private int cbDay19_val;
        private int cbDay20_val;
        private int cbDay21_val;
        private int cbDay22_val;
        private int cbDay23_val;
        private int cbDay24_val;
        private int cbDay25_val;
        private int cbDay26_val;
        private int cbDay27_val;
        private int cbDay28_val;
        private int cbDay29_val;
        private int cbDay30_val;
        private int cbDay31_val;

        /// <summary>
        /// The event whose nested monthly-days object holds the stored SelectedDays string;
        /// SelectedDays casts through it on every read and write.
        /// </summary>
        private IEvent m_Event;
        /// <summary>
        /// Day numbers currently selected, kept ascending and without duplicates by
        /// SetMonthlyDaysCheckBox; the stored string is rebuilt from this list on each change.
        /// </summary>
        private List<int> selectedDaysNo;

        /// <summary>
        /// m_Event must be assigned before SelectedDays is read, and selectedDaysNo must exist
        /// before parsing, because SetMonthlyDaysCheckBox returns early while the list is null and
        /// the parsed days would then be missing from it.
        /// </summary>
        public CalendarMonthlyDays(IEvent m_Event)
        {
            checkList = new List<CheckBox>();
            this.m_Event = m_Event;

            selectedDaysNo = new List<int>();
            // Parsing sets cbDayN properties, so it also rewrites SelectedDays in sorted form: a
            // stored "12;5" becomes "12" after the first day and "5;12" after the second. No
            // handler can be attached yet, so the notifications raised during this parse reach
            // nobody.
            ParseStrSelectedDays(SelectedDays);
        }

        #region Events

        /// <summary>
        /// PropertyChanging is raised under the shared name "Days" by every day setter, while
        /// PropertyChanged carries the specific cbDayN name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raises only when a handler is subscribed; with none attached the event field is null and
        /// invoking it would throw NullReferenceException.
        /// </summary>
        void RaiseOnPropertyChanged(string p)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }
        void RaiseOnPropertyChanging(string p)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(p));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Selection flag for day 1: 1 adds the day to SelectedDays and 0 removes it. The same
        /// pattern repeats for every day up to 31.
        /// </summary>
        public int cbDay1
        {
            get { return cbDay1_val; }
            set
            {
                // Equal values return before any notification, so parsing the same day twice, or a
                // binding writing back the current value, neither raises events nor rewrites
                // SelectedDays.
                if (cbDay1_val == value)
                    return;

                // Notifies under "Days" before either the stored flag or the event's string
                // changes.
                RaiseOnPropertyChanging("Days");
                cbDay1_val = value;
                // Writes the change through to selectedDaysNo and the event's SelectedDays before
                // PropertyChanged fires, so handlers of that event already see the updated string.
                SetMonthlyDaysCheckBox(1, value);
                // Fires only after a real change, because of the equality check at the top of the
                // setter.
                RaiseOnPropertyChanged("cbDay1");
            }
        }

        /// <summary>
        /// Same as cbDay1 with day number 2. Each setter passes its own number to
        /// SetMonthlyDaysCheckBox, so a mismatched number here would toggle a different day in the
        /// stored string.
        /// </summary>
        public int cbDay2
        {
            get { return cbDay2_val; }
            set
            {
                if (cbDay2_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay2_val = value;
                SetMonthlyDaysCheckBox(2, value);
                RaiseOnPropertyChanged("cbDay2");
            }
        }

        public int cbDay3
        {
            get { return cbDay3_val; }
            set
            {
                if (cbDay3_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay3_val = value;
                SetMonthlyDaysCheckBox(3, value);
                RaiseOnPropertyChanged("cbDay3");
            }
        }

        public int cbDay4
        {
            get { return cbDay4_val; }
            set
            {
                if (cbDay4_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay4_val = value;
                SetMonthlyDaysCheckBox(4, value);
                RaiseOnPropertyChanged("cbDay4");
            }
        }

        public int cbDay5
        {
            get { return cbDay5_val; }
            set
            {
                if (cbDay5_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay5_val = value;
                SetMonthlyDaysCheckBox(5, value);
                RaiseOnPropertyChanged("cbDay5");
            }
        }

        public int cbDay6
        {
            get { return cbDay6_val; }
            set
            {
                if (cbDay6_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay6_val = value;
                SetMonthlyDaysCheckBox(6, value);
                RaiseOnPropertyChanged("cbDay6");
            }
        }

        public int cbDay7
        {
            get { return cbDay7_val; }
            set
            {
                if (cbDay7_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay7_val = value;
                SetMonthlyDaysCheckBox(7, value);
                RaiseOnPropertyChanged("cbDay7");
            }
        }

        public int cbDay8
        {
            get { return cbDay8_val; }
            set
            {
                if (cbDay8_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay8_val = value;
                SetMonthlyDaysCheckBox(8, value);
                RaiseOnPropertyChanged("cbDay8");
            }
        }

        public int cbDay9
        {
            get { return cbDay9_val; }
            set
            {
                if (cbDay9_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay9_val = value;
                SetMonthlyDaysCheckBox(9, value);
                RaiseOnPropertyChanged("cbDay9");
            }
        }

        public int cbDay10
        {
            get { return cbDay10_val; }
            set
            {
                if (cbDay10_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay10_val = value;
                SetMonthlyDaysCheckBox(10, value);
                RaiseOnPropertyChanged("cbDay10");
            }
        }

        public int cbDay11
        {
            get { return cbDay11_val; }
            set
            {
                if (cbDay11_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay11_val = value;
                SetMonthlyDaysCheckBox(11, value);
                RaiseOnPropertyChanged("cbDay11");
            }
        }

        public int cbDay12
        {
            get { return cbDay12_val; }
            set
            {
                if (cbDay12_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay12_val = value;
                SetMonthlyDaysCheckBox(12, value);
                RaiseOnPropertyChanged("cbDay12");
            }
        }

        public int cbDay13
        {
            get { return cbDay13_val; }
            set
            {
                if (cbDay13_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay13_val = value;
                SetMonthlyDaysCheckBox(13, value);
                RaiseOnPropertyChanged("cbDay13");
            }
        }

        public int cbDay14
        {
            get { return cbDay14_val; }
            set
            {
                if (cbDay14_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay14_val = value;
                SetMonthlyDaysCheckBox(14, value);
                RaiseOnPropertyChanged("cbDay14");
            }
        }

        public int cbDay15
        {
            get { return cbDay15_val; }
            set
            {
                if (cbDay15_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay15_val = value;
                SetMonthlyDaysCheckBox(15, value);
                RaiseOnPropertyChanged("cbDay15");
            }
        }

        public int cbDay16
        {
            get { return cbDay16_val; }
            set
            {
                if (cbDay16_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay16_val = value;
                SetMonthlyDaysCheckBox(16, value);
                RaiseOnPropertyChanged("cbDay16");
            }
        }

        public int cbDay17
        {
            get { return cbDay17_val; }
            set
            {
                if (cbDay17_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay17_val = value;
                SetMonthlyDaysCheckBox(17, value);
                RaiseOnPropertyChanged("cbDay17");
            }
        }

        public int cbDay18
        {
            get { return cbDay18_val; }
            set
            {
                if (cbDay18_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay18_val = value;
                SetMonthlyDaysCheckBox(18, value);
                RaiseOnPropertyChanged("cbDay18");
            }
        }

        public int cbDay19
        {
            get { return cbDay19_val; }
            set
            {
                if (cbDay19_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay19_val = value;
                SetMonthlyDaysCheckBox(19, value);
                RaiseOnPropertyChanged("cbDay19");
            }
        }

        public int cbDay20
        {
            get { return cbDay20_val; }
            set
            {
                if (cbDay20_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay20_val = value;
                SetMonthlyDaysCheckBox(20, value);
                RaiseOnPropertyChanged("cbDay20");
            }
        }

        public int cbDay21
        {
            get { return cbDay21_val; }
            set
            {
                if (cbDay21_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay21_val = value;
                SetMonthlyDaysCheckBox(21, value);
                RaiseOnPropertyChanged("cbDay21");
            }
        }

        public int cbDay22
        {
            get { return cbDay22_val; }
            set
            {
                if (cbDay22_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay22_val = value;
                SetMonthlyDaysCheckBox(22, value);
                RaiseOnPropertyChanged("cbDay22");
            }
        }

        public int cbDay23
        {
            get { return cbDay23_val; }
            set
            {
                if (cbDay23_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay23_val = value;
                SetMonthlyDaysCheckBox(23, value);
                RaiseOnPropertyChanged("cbDay23");
            }
        }

        public int cbDay24
        {
            get { return cbDay24_val; }
            set
            {
                if (cbDay24_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay24_val = value;
                SetMonthlyDaysCheckBox(24, value);
                RaiseOnPropertyChanged("cbDay24");
            }
        }

        public int cbDay25
        {
            get { return cbDay25_val; }
            set
            {
                if (cbDay25_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay25_val = value;
                SetMonthlyDaysCheckBox(25, value);
                RaiseOnPropertyChanged("cbDay25");
            }
        }

        public int cbDay26
        {
            get { return cbDay26_val; }
            set
            {
                if (cbDay26_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay26_val = value;
                SetMonthlyDaysCheckBox(26, value);
                RaiseOnPropertyChanged("cbDay26");
            }
        }

        public int cbDay27
        {
            get { return cbDay27_val; }
            set
            {
                if (cbDay27_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay27_val = value;
                SetMonthlyDaysCheckBox(27, value);
                RaiseOnPropertyChanged("cbDay27");
            }
        }

        public int cbDay28
        {
            get { return cbDay28_val; }
            set
            {
                if (cbDay28_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay28_val = value;
                SetMonthlyDaysCheckBox(28, value);
                RaiseOnPropertyChanged("cbDay28");
            }
        }

        public int cbDay29
        {
            get { return cbDay29_val; }
            set
            {
                if (cbDay29_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay29_val = value;
                SetMonthlyDaysCheckBox(29, value);
                RaiseOnPropertyChanged("cbDay29");
            }
        }

        public int cbDay30
        {
            get { return cbDay30_val; }
            set
            {
                if (cbDay30_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay30_val = value;
                SetMonthlyDaysCheckBox(30, value);
                RaiseOnPropertyChanged("cbDay30");
            }
        }

        /// <summary>
        /// Last per-day property. ParseStrSelectedDays has one switch case for each of the 31
        /// properties, so the two must be changed together.
        /// </summary>
        public int cbDay31
        {
            get { return cbDay31_val; }
            set
            {
                if (cbDay31_val == value)
                    return;

                RaiseOnPropertyChanging("Days");
                cbDay31_val = value;
                SetMonthlyDaysCheckBox(31, value);
                RaiseOnPropertyChanged("cbDay31");
            }
        }

        #endregion

        #region Parse string

        /// <summary>
        /// Reads a semicolon-separated list of day numbers and sets the matching cbDayN property to
        /// 1 for each. It only adds selections: days missing from strDays keep their current value,
        /// so a second call never clears anything. A null or empty string leaves everything
        /// unchanged.
        /// </summary>
        public void ParseStrSelectedDays(string strDays)
        {
            string seperator;
            int indexOfSeperator, selectedDay;

            if (String.IsNullOrEmpty(strDays))
                return;

            // Each pass takes one number off the front of strDays. For "5;12;31", the ';' at 1
            // gives 5 and leaves "12;31", the ';' at 2 gives 12 and leaves "31", and with no ';'
            // (-1) "31" is converted whole and the loop ends.
            do
            {
                indexOfSeperator = strDays.IndexOf(seperator = ";");
                // Only a positive index splits the string. With no separator, or one at position
                // 0, the whole remaining text goes to Convert.ToInt32. That call throws
                // FormatException for text that is not an integer, such as ";5" or the empty
                // remainder left by a trailing ';'.
                if (indexOfSeperator > 0)
                {
                    selectedDay = Convert.ToInt32(strDays.Substring(0, indexOfSeperator));
                    // Keeps everything after the separator. Only this local parameter is
                    // reassigned, so the SelectedDays rewrites triggered by the switch below do
                    // not disturb the text being parsed.
                    strDays = strDays.Substring(indexOfSeperator + 1, strDays.Length - (indexOfSeperator + 1));
                }
                else
                {
                    // Handles the last or only number; indexOfSeperator is not positive here, so
                    // the loop exits once this day is applied.
                    selectedDay = Convert.ToInt32(strDays);
                }

                // Numbers outside 1 to 31 match no case and are skipped. A day listed twice is
                // harmless because its setter returns early when the value is already 1.
                switch (selectedDay)
                {
                    case 1: cbDay1 = 1;
                        break;
                    case 2: cbDay2 = 1;
                        break;
                    case 3: cbDay3 = 1;
                        break;
                    case 4: cbDay4 = 1;
                        break;
                    case 5: cbDay5 = 1;
                        break;
                    case 6: cbDay6 = 1;
                        break;
                    case 7: cbDay7 = 1;
                        break;
                    case 8: cbDay8 = 1;
                        break;
                    case 9: cbDay9 = 1;
                        break;
                    case 10: cbDay10 = 1;
                        break;
                    case 11: cbDay11 = 1;
                        break;
                    case 12: cbDay12 = 1;
                        break;
                    case 13: cbDay13 = 1;
                        break;
                    case 14: cbDay14 = 1;
                        break;
                    case 15: cbDay15 = 1;
                        break;
                    case 16: cbDay16 = 1;
                        break;
                    case 17: cbDay17 = 1;
                        break;
                    case 18: cbDay18 = 1;
                        break;
                    case 19: cbDay19 = 1;
                        break;
                    case 20: cbDay20 = 1;
                        break;
                    case 21: cbDay21 = 1;
                        break;
                    case 22: cbDay22 = 1;
                        break;
                    case 23: cbDay23 = 1;
                        break;
                    case 24: cbDay24 = 1;
                        break;
                    case 25: cbDay25 = 1;
                        break;
                    case 26: cbDay26 = 1;
                        break;
                    case 27: cbDay27 = 1;
                        break;
                    case 28: cbDay28 = 1;
                        break;
                    case 29: cbDay29 = 1;
                        break;
                    case 30: cbDay30 = 1;
                        break;
                    case 31: cbDay31 = 1;
                        break;
                }
            }
            while (indexOfSeperator > 0);
        }

        /// <summary>
        /// Reads and writes the day string on the event through three direct casts: the event as
        /// EventCalendar, its evWrapper as EventMonthlyCalendar, then its evMthWrapper as
        /// EventMonthlyDaysCalendar. An object of another type at any step throws
        /// InvalidCastException, and a null at any step throws NullReferenceException.
        /// </summary>
        public string SelectedDays
        {
            get { return ((EventMonthlyDaysCalendar)((EventMonthlyCalendar)((EventCalendar)m_Event).evWrapper).evMthWrapper).SelectedDays; }
            set { ((EventMonthlyDaysCalendar)((EventMonthlyCalendar)((EventCalendar)m_Event).evWrapper).evMthWrapper).SelectedDays = value; }
        }

        /// <summary>
        /// Adds or removes one day in selectedDaysNo and rewrites SelectedDays from the whole list.
        /// A val of 1 adds, 0 removes, and any other value does nothing. It does not touch the
        /// cbDayN fields, so a direct call leaves the matching property out of step with the list.
        /// </summary>
        public void SetMonthlyDaysCheckBox(int day, int val)
        {
            if (selectedDaysNo == null) return;

            if (val == 1)
            {
                // An already selected day is skipped entirely, so the stored string is not
                // rewritten.
                if (!(selectedDaysNo.Contains(day)))
                {
                    selectedDaysNo.Add(day);
                    // Sorting after each insert keeps the list ascending, so the rebuilt string
                    // lists days in order no matter which order they were checked in.
                    selectedDaysNo.Sort();

                    // Joins the list with ';' and no trailing separator: [3, 9, 17] becomes
                    // "3;9;17", and an empty list gives "". The empty test marks the first
                    // element, because an int never formats as an empty string.
                    string str = "";
                    foreach (int i in selectedDaysNo)
                    {
                        if (String.IsNullOrEmpty(str))
                            str = i.ToString();
                        else
                            str += ";" + i.ToString();
                    }
                    // The assignment goes straight through to the event's monthly-days object and
                    // replaces its previous string.
                    SelectedDays = str;
                }
            }
            else if (val == 0)
            {
                // Remove does nothing for a day that is not present, but the string below is still
                // rebuilt and written, so clearing an unselected day also rewrites SelectedDays.
                selectedDaysNo.Remove(day);
                selectedDaysNo.Sort();

                string str = "";
                foreach (int i in selectedDaysNo)
                {
                    if (String.IsNullOrEmpty(str))
                        str = i.ToString();
                    else
                        str += ";" + i.ToString();
                }
                // Clearing the last selected day writes "", which ParseStrSelectedDays treats as
                // no days.
                SelectedDays = str;
            }
        }

        #endregion

        #region chkday AutomationIds

        /// <summary>
        /// Automation identifier for day 1's box: the inherited ItemIndex in text form followed by
        /// "chkDay1", so an ItemIndex that formats as 2 gives "2chkDay1".
        /// </summary>
        public string ChkDay1AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay1"; }
        }
        public string ChkDay2AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay2"; }
        }
        public string ChkDay3AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay3"; }
        }
        public string ChkDay4AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay4"; }
        }
        public string ChkDay5AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay5"; }
        }
        public string ChkDay6AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay6"; }
        }
        public string ChkDay7AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay7"; }
        }
        public string ChkDay8AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay8"; }
        }
        public string ChkDay9AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay9"; }
        }
        public string ChkDay10AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay10"; }
        }
        public string ChkDay11AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay11"; }
        }
        public string ChkDay12AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay12"; }
        }
        public string ChkDay13AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay13"; }
        }
        public string ChkDay14AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay14"; }
        }
        public string ChkDay15AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay15"; }
        }
        public string ChkDay16AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay16"; }
        }
        public string ChkDay17AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay17"; }
        }
        public string ChkDay18AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay18"; }
        }
        public string ChkDay19AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay19"; }
        }
        public string ChkDay20AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay20"; }
        }
        public string ChkDay21AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay21"; }
        }
        public string ChkDay22AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay22"; }
        }
        public string ChkDay23AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay23"; }
        }
        public string ChkDay24AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay24"; }
        }
        public string ChkDay25AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay25"; }
        }
        public string ChkDay26AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay26"; }
        }
        public string ChkDay27AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay27"; }
        }
        public string ChkDay28AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay28"; }
        }
        public string ChkDay29AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay29"; }
        }
        public string ChkDay30AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay30"; }
        }
        /// <summary>
        /// Last of the 31 identifiers. The number at the end of each string matches the day in the
        /// property name, and each identifier is built afresh on every read from the current
        /// ItemIndex.
        /// </summary>
        public string ChkDay31AutomationId
        {
            get { return this.ItemIndex.ToString() + "chkDay31"; }
        }

        #endregion
    }
}
