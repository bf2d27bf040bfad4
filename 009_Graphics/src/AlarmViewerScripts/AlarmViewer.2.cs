using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace AlarmViewerScripts
{
    /// <summary>
    /// Script-facing facade over one GAlarm; every member casts the stored field back to GAlarm or
    /// its base types, so the field must hold the GAlarm passed to the constructor for the wrapper
    /// to work.
    /// </summary>
    internal partial class AlarmViewer : ScriptAbstracGObject, IGAlarmViewer, IAbstractGObject
    {
        /// <summary>
        /// Typed as object, so a wrong instance only fails at the cast inside each call, not at
        /// assignment.
        /// </summary>
        private object alarm;
#if false // repeat of AlarmViewer.cs
        public AlarmViewer(GAlarm a) : base(a)
        {
            this.alarm = a;
            
        }

        /// <summary>
        /// Reads always come from the live DataGrid. Writes go to the grid only while the control
        /// is subscribed; otherwise the index is stored as a string in
        /// SelectedGridIndex.OnOpenValue, so a value set before subscription takes effect later
        /// instead of touching the grid directly.
        /// </summary>
        public int SelectedLine { get { return ((DataGrid)((AbstractGObject)this.alarm).Component).SelectedIndex; } set { if (((AbstractPropertyContainer)this.alarm).IsSubscribed) { ((DataGrid)((AbstractGObject)this.alarm).Component).SelectedIndex = value; } else { ((GAlarm)this.alarm).SelectedGridIndex.OnOpenValue = value.ToString(); } } }
#endif

        public void Acknowledge()
        {
            // Plain acknowledge is the commented form with an empty comment, so both paths share
            // one acknowledgement routine.
            this.AcknowledgeWithComment("");
        }

        public void AcknowledgeWithComment(string commentary)
        {
            ((GAlarm)this.alarm).AcknowledgeSelected(commentary);
        }

#if false // repeat of AlarmViewer.cs
        public void AckAll()
        {
            // Passes null rather than an empty string, so AckAll() and AckAll("") can reach
            // GAlarm.AckAll with different values.
            this.AckAll(null);
        }

        public void AckAll(string a)
        {
            ((GAlarm)this.alarm).AckAll(a);
        }

        public void DeselectLines()
        {
            ((GAlarm)this.alarm).DeselectLines();
        }

        /// <summary>
        /// The key is lower-cased before filtering, so "Priority" and "priority" produce the same
        /// filter entry. A null key throws here. The dictionary overload below passes its keys
        /// through unchanged.
        /// </summary>
        public void Filter(string a, object b)
        {
            ((GAlarm)this.alarm).Filter(new Dictionary<string, object> { { a.ToLower(), b } }, true);
        }

        /// <summary>
        /// Keys are handed over as given, without the lower-casing the single-pair overload
        /// applies.
        /// </summary>
        public void Filter(Dictionary<string, object> a)
        {
            ((GAlarm)this.alarm).Filter(a, true);
        }

        public void SetAbsolutStartDate(DateTime a)
        {
            ((GAlarm)this.alarm).SetAbsolutStartDate(a);
        }

        public void SetAbsolutStartDate(string a)
        {
            ((GAlarm)this.alarm).SetAbsolutStartDate(a);
        }

        /// <summary>
        /// The type-suffixed names duplicate the overloads above and call the same GAlarm method;
        /// they give scripts an unambiguous name when overload resolution on the argument type is
        /// not available.
        /// </summary>
        public void SetAbsolutStartDateDateTime(DateTime a)
        {
            ((GAlarm)this.alarm).SetAbsolutStartDate(a);
        }

        public void SetAbsolutStartDateString(string a)
        {
            ((GAlarm)this.alarm).SetAbsolutStartDate(a);
        }

        public void SetAbsolutEndDate(DateTime a)
        {
            ((GAlarm)this.alarm).SetAbsolutEndDate(a);
        }

        public void SetAbsolutEndDate(string a)
        {
            ((GAlarm)this.alarm).SetAbsolutEndDate(a);
        }

        public void SetAbsolutEndDateDateTime(DateTime a)
        {
            ((GAlarm)this.alarm).SetAbsolutEndDate(a);
        }

        public void SetAbsolutEndDateString(string a)
        {
            ((GAlarm)this.alarm).SetAbsolutEndDate(a);
        }

        public void SetAbsolutStartEndDate(DateTime a, DateTime b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDate(string a, string b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDate(DateTime a, string b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDate(string a, DateTime b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        /// <summary>
        /// Each suffix spells out the argument types in order, for example DateTimeString means
        /// (DateTime start, string end), matching the overload with that signature.
        /// </summary>
        public void SetAbsolutStartEndDateDateTimeDateTime(DateTime a, DateTime b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDateStringString(string a, string b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDateDateTimeString(DateTime a, string b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetAbsolutStartEndDateStringDateTime(string a, DateTime b)
        {
            ((GAlarm)this.alarm).SetAbsolutStartEndDate(a, b);
        }

        public void SetRelativeDate(DateTime a)
        {
            ((GAlarm)this.alarm).SetRelativeDate(a);
        }

        public void SetRelativeDate(string a)
        {
            ((GAlarm)this.alarm).SetRelativeDate(a);
        }

        public void SetRelativeDateDateTime(DateTime a)
        {
            ((GAlarm)this.alarm).SetRelativeDate(a);
        }

        public void SetRelativeDateString(string a)
        {
            ((GAlarm)this.alarm).SetRelativeDate(a);
        }

        public void SetRelativePeriod(TimeSpan a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        public void SetRelativePeriod(string a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        public void SetRelativePeriod(double a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        /// <summary>
        /// The two flags are forwarded unchanged to GAlarm.SetRelativePeriod; their meaning is
        /// decided there.
        /// </summary>
        public void SetRelativePeriod(TimeSpan a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        public void SetRelativePeriod(string a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        public void SetRelativePeriod(double a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        /// <summary>
        /// The suffix variants that follow mirror the SetRelativePeriod overloads one to one.
        /// </summary>
        public void SetRelativePeriodTimeSpan(TimeSpan a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        public void SetRelativePeriodString(string a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        public void SetRelativePeriodDouble(double a)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a);
        }

        public void SetRelativePeriodTimeSpanBoolBool(TimeSpan a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        public void SetRelativePeriodStringBoolBool(string a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        public void SetRelativePeriodDoubleBoolBool(double a, bool b, bool c)
        {
            ((GAlarm)this.alarm).SetRelativePeriod(a, b, c);
        }

        public void SetRelativeDatePeriod(DateTime a, TimeSpan b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriod(DateTime a, string b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriod(DateTime a, double b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriod(string a, TimeSpan b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriod(string a, string b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriod(string a, double b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        /// <summary>
        /// Same forwarding as the two-argument forms, with both flags passed through to GAlarm.
        /// </summary>
        public void SetRelativeDatePeriod(DateTime a, TimeSpan b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriod(DateTime a, string b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriod(DateTime a, double b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriod(string a, TimeSpan b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriod(string a, string b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriod(string a, double b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        /// <summary>
        /// Suffix variants mirror the SetRelativeDatePeriod overloads, named by argument types in
        /// order.
        /// </summary>
        public void SetRelativeDatePeriodDateTimeTimeSpan(DateTime a, TimeSpan b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodDateTimeString(DateTime a, string b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodDateTimeDouble(DateTime a, double b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodStringTimeSpan(string a, TimeSpan b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodStringString(string a, string b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodStringDouble(string a, double b)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b);
        }

        public void SetRelativeDatePeriodDateTimeTimeSpanBoolBool(DateTime a, TimeSpan b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriodDateTimeStringBoolBool(DateTime a, string b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriodDateTimeDoubleBoolBool(DateTime a, double b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriodStringTimeSpanBoolBool(string a, TimeSpan b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriodStringStringBoolBool(string a, string b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void SetRelativeDatePeriodStringDoubleBoolBool(string a, double b, bool c, bool d)
        {
            ((GAlarm)this.alarm).SetRelativeDatePeriod(a, b, c, d);
        }

        public void AddFilter(string newFilter)
        {
            ((GAlarm)this.alarm).AddFilter(newFilter);
        }

        public void RemoveFilter(string filterToRemove)
        {
            ((GAlarm)this.alarm).RemoveFilter(filterToRemove);
        }

        public void CleanFilter()
        {
            ((GAlarm)this.alarm).CleanFilter();
        }

        public void ClearEvents()
        {
            ((GAlarm)this.alarm).ClearEvents();
        }

        public void AddTag(string a)
        {
            ((GAlarm)this.alarm).AddTag(a, true);
        }

        /// <summary>
        /// The list argument is ignored; only the single tag is added, exactly as AddTag(string).
        /// </summary>
        public void AddTag(string a, List<String> l)
        {
            this.AddTag(a);
        }

        public void AddTags(List<String> a)
        {
            ((GAlarm)this.alarm).AddTags(a, true);
        }

        public void AddGroup(string a)
        {
            ((GAlarm)this.alarm).AddGroup(a);
        }

        public void RemoveTag(string a)
        {
            ((GAlarm)this.alarm).RemoveTag(a);
        }

        public void RemoveGroup(string a)
        {
            ((GAlarm)this.alarm).RemoveGroup(a);
        }

        public string GetTagNameSelected()
        {
            // A null field yields a null tag name instead of throwing.
            object obj = this.alarm;
            object obj2;
            if (obj == null) { obj2 = null; }
            else { obj2 = ((GAlarm)this.alarm).GetTagNameSelected(); }
            // This cast succeeds because GetTagNameSelected returns a string and null casts to
            // string.
            return (string)obj2;
        }

        /// <summary>
        /// onlyView is accepted but never forwarded, so the export behaves the same whatever it is
        /// set to.
        /// </summary>
        public bool ExportToCsv(string filePath, bool onlyView = false)
        {
            // Returns false without attempting an export when there is no underlying alarm;
            // otherwise the result of GAlarm.ExportToCsv is returned as is.
            if (this.alarm == null) { return false; }
            return ((GAlarm)this.alarm).ExportToCsv(filePath);
        }
#endif
    }
}
