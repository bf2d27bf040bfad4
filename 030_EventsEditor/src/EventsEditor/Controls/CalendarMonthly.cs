/*
 * Backs a monthly calendar trigger editor. It keeps twelve integer month flags and two mode flags
 * in step with the event's monthly trigger object, and builds a child view model for the selected
 * mode. The event-taking constructor reads the current mode and the stored month list. Setting a
 * month flag goes through SetMonthlyCheckBox, which keeps a sorted month list and writes it back
 * as a semicolon-separated string through SelectedMonths. Setting either mode flag to 1 calls
 * CalendarMthlyChanged, which makes sure the event holds the matching monthly sub-object, builds
 * CalendarMonthlyDays or CalendarMonthlyOn over the same event and re-raises that child's
 * notifications as its own.
 */
using System;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Collections.Generic;
using System.ComponentModel;

namespace EventsEditor.Controls
{
    /// <summary>
    /// PropertyChanged is raised with each property's own name, but PropertyChanging uses the
    /// grouped names "Monthes" for month flags and "RdTpMonthly" for both mode flags.
    /// </summary>
    public class CalendarMonthly : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Ref
        /// <summary>
        /// Every access casts this to EventKernel.EventCalendar, and its evWrapper is treated both
        /// as an EventMonthlyCalendar and as an IEventCalMonthlyTrigger.
        /// </summary>
        private EventsEditor.EventKernel.IEvent m_Event;
        /// <summary>
        /// Holds the child view model for the current mode, a CalendarMonthlyDays or
        /// CalendarMonthlyOn, or null; only CalendarMthlyChanged replaces it.
        /// </summary>
        private object m_MthlyTypeWrapper;
        #endregion Ref

        /// <summary>
        /// Backs rdTpMonthlyDays; the shown code only sets it to 1.
        /// </summary>
        private int m_RdTpMonthly;
        /// <summary>
        /// Backs rdTpMonthlyOn, not any trigger setting.
        /// </summary>
        private int m_CalTrigger;
        private List<CheckBox> m_CheckBoxes;
        /// <summary>
        /// Sorted month numbers mirrored into SelectedMonths; when null, SetMonthlyCheckBox does
        /// nothing.
        /// </summary>
        private List<int> m_SelectedMonths;
        /// <summary>
        /// Month flags, 1 for checked and 0 for unchecked, each kept in step with its entry in
        /// m_SelectedMonths by its setter.
        /// </summary>
        private int m_January;
        private int m_February;
        private int m_March;
        private int m_April;
        private int m_May;
        private int m_June;
        private int m_July;
        private int m_August;
        private int m_September;
        private int m_October;
        private int m_November;
        private int m_December;

        #region Constructors

        /// <summary>
        /// Leaves m_Event and m_SelectedMonths null, so month setters here only store flags and
        /// raise events.
        /// </summary>
        public CalendarMonthly()
        {
            m_CheckBoxes = new List<CheckBox>();
        }

        public CalendarMonthly(EventKernel.IEvent m_Event)
        {
      
            this.m_Event = m_Event;

            m_CheckBoxes = new List<CheckBox>();
            // Must exist before any month flag is set below, or SetMonthlyCheckBox skips the
            // update.
            m_SelectedMonths = new List<int>();

            // A null evWrapper leaves both mode values at 0 and creates no mode wrapper. The
            // months are only parsed below when evWrapper is set.
            if (((EventKernel.EventCalendar)this.m_Event).evWrapper != null)//Monthly
            {
                // Setting a mode flag calls CalendarMthlyChanged, which keeps this sub-object
                // because its type already matches and builds the child view model over it. A
                // sub-object of neither type sets no flag and builds no child.
                if (((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)this.m_Event).evWrapper).evMthWrapper is EventKernel.EventMonthlyDaysCalendar)
                {
                    rdTpMonthlyDays = 1;
                }
                else
                    if (((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)this.m_Event).evWrapper).evMthWrapper is EventKernel.EventMonthlyOnCalendar)
                    {
                        rdTpMonthlyOn = 1;
                    }
            }

            if (((EventKernel.EventCalendar)this.m_Event).evWrapper != null)
            {
                // The string is read once before parsing because each flag set below rewrites
                // SelectedMonths from the sorted list; a stored "3;1" becomes "3", then "1;3".
                ParseSelectedMonthsStr(SelectedMonths);
            }

        }
        #endregion Constructors

        /// <summary>
        /// PropertyChanging fires only on a real change, yet the value is stored,
        /// SetMonthlyCheckBox runs and PropertyChanged fires on every set. The eleven setters below
        /// follow the same pattern with month numbers 2 to 12.
        /// </summary>
        public int cbJan
        {
            get { return m_January; }
            set
            {
                if (m_January != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_January = value;
                SetMonthlyCheckBox(1, value);
                OnPropertyChanged("cbJan");
            }
        }
        public int cbFeb
        {
            get { return m_February; }
            set
            {
                if (m_February != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_February = value;
                SetMonthlyCheckBox(2, value);
                OnPropertyChanged("cbFeb");
            }
        }
        public int cbMar
        {
            get { return m_March; }
            set
            {
                if (m_March != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_March = value;
                SetMonthlyCheckBox(3, value);
                OnPropertyChanged("cbMar");
            }
        }
        public int cbApr
        {
            get { return m_April; }
            set
            {
                if (m_April != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_April = value;
                SetMonthlyCheckBox(4, value);
                OnPropertyChanged("cbApr");
            }
        }
        public int cbMay
        {
            get { return m_May; }
            set
            {
                if (m_May != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_May = value;
                SetMonthlyCheckBox(5, value);
                OnPropertyChanged("cbMay");
            }
        }
        public int cbJun
        {
            get { return m_June; }
            set
            {
                if (m_June != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_June = value;
                SetMonthlyCheckBox(6, value);
                OnPropertyChanged("cbJun");
            }
        }
        public int cbJul
        {
            get { return m_July; }
            set
            {
                if (m_July != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_July = value;
                SetMonthlyCheckBox(7, value);
                OnPropertyChanged("cbJul");
            }
        }
        public int cbAug
        {
            get { return m_August; }
            set
            {
                if (m_August != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_August = value;
                SetMonthlyCheckBox(8, value);
                OnPropertyChanged("cbAug");
            }
        }
        public int cbSep
        {
            get { return m_September; }
            set
            {
                if (m_September != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_September = value;
                SetMonthlyCheckBox(9, value);
                OnPropertyChanged("cbSep");
            }
        }
        public int cbOct
        {
            get { return m_October; }
            set
            {
                if (m_October != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_October = value;
                SetMonthlyCheckBox(10, value);
                OnPropertyChanged("cbOct");
            }
        }
        public int cbNov
        {
            get { return m_November; }
            set
            {
                if (m_November != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_November = value;
                SetMonthlyCheckBox(11, value);
                OnPropertyChanged("cbNov");
            }
        }
        public int cbDec
        {
            get { return m_December; }
            set
            {
                if (m_December != value)
                {
                    OnPropertyChanging("Monthes");
                }
                m_December = value;
                SetMonthlyCheckBox(12, value);
                OnPropertyChanged("cbDec");
            }
        }
        /// <summary>
        /// Only a move to 1 raises PropertyChanging, and every set to 1, even when already 1,
        /// rebuilds the child through CalendarMthlyChanged(1). Setting 0 stores the value without
        /// touching the child or the event, and the two mode flags never reset each other.
        /// </summary>
        public int rdTpMonthlyDays
        {
            get { return m_RdTpMonthly; }
            set
            {
                if (m_RdTpMonthly != value && value == 1)
                {
                    OnPropertyChanging("RdTpMonthly");
                }
                m_RdTpMonthly = value;
                if (m_RdTpMonthly == 1)
                {
                    CalendarMthlyChanged(1);
                }
                OnPropertyChanged("rdTpMonthlyDays");
            }
        }
        /// <summary>
        /// Works like rdTpMonthlyDays but selects mode 2, the CalendarMonthlyOn child.
        /// </summary>
        public int rdTpMonthlyOn
        {
            get { return m_CalTrigger; }
            set
            {
                if (m_CalTrigger != value && value == 1)
                {
                    OnPropertyChanging("RdTpMonthly");
                }
                m_CalTrigger = value;
                if (m_CalTrigger == 1)
                {
                    CalendarMthlyChanged(2);
                }
                OnPropertyChanged("rdTpMonthlyOn");
            }
        }

        /// <summary>
        /// Splits a semicolon-separated list by cutting off one number at a time. For "1;4;12": idx
        /// 1 adds 1 and leaves "4;12", idx 1 adds 4 and leaves "12", idx -1 adds 12 and ends. An
        /// empty remainder, as after a trailing ';', makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public List<int> ParseStr(string strDays)
        {
            List<int> m_Days = new List<int>();
            string Delimiter = @";";
            int idx = 0;
            do
            {
                idx = strDays.IndexOf(Delimiter);
                // A test of idx > 0 sends a leading ';' to the else branch, which converts the
                // whole remaining string.
                if (idx > 0)
                {
                    m_Days.Add(Convert.ToInt32(strDays.Substring(0, idx)));
                    strDays = strDays.Substring(idx + 1, strDays.Length - idx - 1);
                }
                else
                {
                    m_Days.Add(Convert.ToInt32(strDays));
                }
            } while (idx > 0);

            return m_Days;
        }
        /// <summary>
        /// Null or empty input sets nothing. Numbers outside 1 to 12 match no case and are dropped;
        /// a repeated month does nothing more, since its setter finds it already in the list.
        /// </summary>
        public void ParseSelectedMonthsStr(string strSelectedMonths)
        {
            if (string.IsNullOrEmpty(strSelectedMonths))
            {
                return;
            }
            foreach (var m_Day in ParseStr(strSelectedMonths))
            {
                switch (m_Day)
                {
                    case 1:
                        cbJan = 1;
                        break;
                    case 2:
                        cbFeb = 1;
                        break;
                    case 3:
                        cbMar = 1;
                        break;
                    case 4:
                        cbApr = 1;
                        break;
                    case 5:
                        cbMay = 1;
                        break;
                    case 6:
                        cbJun = 1;
                        break;
                    case 7:
                        cbJul = 1;
                        break;
                    case 8:
                        cbAug = 1;
                        break;
                    case 9:
                        cbSep = 1;
                        break;
                    case 10:
                        cbOct = 1;
                        break;
                    case 11:
                        cbNov = 1;
                        break;
                    case 12:
                        cbDec = 1;
                        break;                 
                   
                }
            }
        }
        /// <summary>
        /// Value 1 adds an absent month and value 0 removes a present one. Other values return
        /// early, as does a nonzero value for a month already listed. A 0 for an absent month
        /// changes nothing but still rewrites the string.
        /// </summary>
        public void SetMonthlyCheckBox(int month, int val)
        {
            string strWeekDays = "";

            if (m_SelectedMonths == null)
            {
                return;
            }
            if (m_SelectedMonths.Contains(month))
            {
                if (val != 0)
                {
                    return;
                }
                m_SelectedMonths.Remove(month);
            }
            else if (val == 1)
            {
                m_SelectedMonths.Add(month);
            }
            else if (val != 0)
            {
                return;
            }

            // Sorting gives a stable order whatever the click order: adding 9 to [5, 2] gives
            // "2;5;9".
            m_SelectedMonths.Sort();
            foreach (var idxDay in m_SelectedMonths)
            {
                if (String.IsNullOrEmpty(strWeekDays))
                {
                    strWeekDays = idxDay.ToString();
                }
                else
                {
                    strWeekDays = strWeekDays + ";" + idxDay.ToString();
                }
            }
            // An empty list writes "", which ParseSelectedMonthsStr later treats as no months.
            SelectedMonths = strWeekDays;
        }

        /// <summary>
        /// Reads and writes the event's trigger object directly, so nothing is cached here and the
        /// constructor's parse sees whatever the event stored.
        /// </summary>
        public string SelectedMonths
        {
            get
            {
                return ((EventKernel.IEventCalMonthlyTrigger)((EventKernel.EventCalendar)m_Event).evWrapper).SelectedMonths;
            }
            set
            {
                ((EventKernel.IEventCalMonthlyTrigger)((EventKernel.EventCalendar)m_Event).evWrapper).SelectedMonths = value;
            }
        }   

        /// <summary>
        /// Type 1 selects the days mode, type 2 the on mode, and any other value clears the mode on
        /// both the event and this object.
        /// </summary>
        public void CalendarMthlyChanged(int type)
        {
            // GetIndex is unregistered before the reference is overwritten, because the old child
            // cannot be reached afterward.
            if (m_MthlyTypeWrapper != null)
            {
                ((WrapperAutomationModel)m_MthlyTypeWrapper).UnregisterGetItemIndex(GetIndex);
            }

            if (type == 1)
            {
                // The event's sub-object is replaced only when its type differs, so a matching one
                // keeps its settings.
                if (((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)m_Event).evWrapper).evMthWrapper is EventKernel.EventMonthlyDaysCalendar == false)
                {
                    ((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)m_Event).evWrapper).evMthWrapper = new EventKernel.EventMonthlyDaysCalendar();
                }
                // A new child is built on every call, even when the type is unchanged.
                m_MthlyTypeWrapper = new CalendarMonthlyDays(m_Event);
                ((CalendarMonthlyDays)m_MthlyTypeWrapper).PropertyChanged += CalendarMthly_PropertyChanged;
                ((CalendarMonthlyDays)m_MthlyTypeWrapper).PropertyChanging += CalendarMthly_PropertyChanging;
            }
            else if (type == 2)
            {
                if (((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)m_Event).evWrapper).evMthWrapper is EventKernel.EventMonthlyOnCalendar == false)
                {
                    ((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)m_Event).evWrapper).evMthWrapper = new EventKernel.EventMonthlyOnCalendar();
                }
                m_MthlyTypeWrapper = new CalendarMonthlyOn(m_Event);

                ((CalendarMonthlyOn)m_MthlyTypeWrapper).PropertyChanged += CalendarMthly_PropertyChanged;
                ((CalendarMonthlyOn)m_MthlyTypeWrapper).PropertyChanging += CalendarMthly_PropertyChanging;
            }
            else
            {
                ((EventKernel.EventMonthlyCalendar)((EventKernel.EventCalendar)m_Event).evWrapper).evMthWrapper = null;
                m_MthlyTypeWrapper = null;
            }

            // The new child gets GetIndex so it can ask this object for its item index.
            if (m_MthlyTypeWrapper != null)
            {
                ((WrapperAutomationModel)m_MthlyTypeWrapper).RegisterGetItemIndex(GetIndex);
            }
            // Lets bindings on MthlyTypeWrapper reload the newly built child.
            OnPropertyChanged("MthlyTypeWrapper");
        }

        /// <summary>
        /// Re-raises the child's notification under the same name, so bindings on this object also
        /// see the child's properties change.
        /// </summary>
        private void CalendarMthly_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void CalendarMthly_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            OnPropertyChanging(e.PropertyName);
        }


        /// <summary>
        /// Typed as object because it holds either child type or null.
        /// </summary>
        public object MthlyTypeWrapper
        {
            get
            {
                return m_MthlyTypeWrapper;
            }
        }


        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion INotifyPropertyChanged Members
        #region INotifyPropertyChanging Members
        public event PropertyChangingEventHandler PropertyChanging;
        private void OnPropertyChanging(string info)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(info));
            }
        }

        #endregion INotifyPropertyChanging Members

        /// <summary>
        /// Built on each read from the base class's ItemIndex, so with index 3 this gives
        /// "3rdTpMonthlyDays". The other ids below follow the same pattern.
        /// </summary>
        public string RdTpMonthlyDaysAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "rdTpMonthlyDays";
            }
        }
        public string RdTpMonthlyOnAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "rdTpMonthlyOn";
            }
        }

        public string ChkJanuaryAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkJanuary";
            }
        }
        public string ChkFebruaryAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkFebruary";
            }
        }
        public string ChkMarchAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkMarch";
            }
        }
        public string ChkAprilAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkApril";
            }
        }
        public string ChkMayAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkMay";
            }
        }
        public string ChkJuneAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkJune";
            }
        }

        public string ChkJulyAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkJuly";
            }
        }
        public string ChkAugustAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkAugust";
            }
        }
        public string ChkSeptemberAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkSeptember";
            }
        }
        public string ChkOctoberAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkOctober";
            }
        }
        public string ChkNovemberAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkNovember";
            }
        }
        public string ChkDecemberAutomationId
        {
            get
            {
                int idx = ItemIndex;
                return idx + "chkDecember";
            }
        }

    }
}
