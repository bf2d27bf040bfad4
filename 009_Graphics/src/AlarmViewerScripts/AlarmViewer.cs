/*
 * AlarmViewer gives scripts a handle on one GAlarm. The alarm is kept in alarmObject, and every
 * member casts it back to GAlarm and passes the call on unchanged, except SelectedLine, which
 * reads and writes the alarm's DataGrid itself. The many date and period members come in pairs: an
 * overload set, and suffixed names such as SetRelativePeriodDoubleBoolBool that reach the same
 * GAlarm method with the same arguments. Only GetTagNameSelected and ExportToCsv check alarmObject
 * for null; in every other member a null alarm makes the call on the cast result throw
 * NullReferenceException.
 */
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using System.Windows.Controls;

namespace AlarmViewerScripts
{
	partial class AlarmViewer : Graphics.Objects.ScriptObjects.ScriptAbstracGObject, IGAlarmViewer, Graphics.Objects.ScriptObjects.IAbstractGObject
	{

		/// <summary>
		/// Hands the alarm to the base class and also stores it in alarmObject, which is the only
		/// place this class writes that field; every later member reads the alarm from there.
		/// </summary>
		public    AlarmViewer(Graphics.Objects.GAlarm alarm)

			: base(alarm)

		{
			alarmObject = alarm;
		}



        /// <summary>
        /// The getter returns SelectedIndex of the DataGrid held as the alarm's Component. The
        /// setter writes that SelectedIndex directly only while the alarm is subscribed; otherwise
        /// it stores the index as text in SelectedGridIndex.OnOpenValue, so setting 3 then stores
        /// "3" and leaves the grid untouched.
        /// </summary>
        public int SelectedLine { get => ((System.Windows.Controls.DataGrid)((Graphics.Objects.AbstractGObject)alarmObject).Component).SelectedIndex; set { if (((Editors.AbstractPropertyContainer)alarmObject).IsSubscribed) ((System.Windows.Controls.DataGrid)((Graphics.Objects.AbstractGObject)alarmObject).Component).SelectedIndex = value; else ((Graphics.Objects.GAlarm)alarmObject).SelectedGridIndex.OnOpenValue = value.ToString(); } }

        /// <summary>
        /// Passes an empty string as the commentary, whereas AckAll() below passes null, so GAlarm
        /// receives different "no comment" values from the two parameterless forms.
        /// </summary>
        public void Ack() { Ack(""); }
		public void Ack(string commentary)
		{
			((Graphics.Objects.GAlarm)alarmObject).Ack(commentary);
		}
		/// <summary>
		/// Forwards a null commentary to the one-argument AckAll.
		/// </summary>
		public void AckAll()	{ AckAll(null); }
		public void AckAll(string commentary)
		{
			((Graphics.Objects.GAlarm)alarmObject).AckAll(commentary);
		}
		public void DeselectLines()
		{
			((Graphics.Objects.GAlarm)alarmObject).DeselectLines();
		}
		/// <summary>
		/// Wraps one key/value pair into a dictionary, lower-casing the key with the current
		/// culture: Filter("Severity", 2) sends {"severity": 2}. A null key throws here before
		/// GAlarm is reached. The call passes true as its second argument, as the dictionary
		/// overload does.
		/// </summary>
		public void    Filter (string key, object value)
		{
			var      filters = new Dictionary<string, object> { { key.ToLower(), value } };

			((Graphics.Objects.GAlarm)alarmObject).Filter(filters, true);
		}
		/// <summary>
		/// Unlike the single-pair overload, the caller's dictionary goes through as is, so its keys
		/// are not lower-cased.
		/// </summary>
		public void    Filter (Dictionary<string, object> filters)
		{
			((Graphics.Objects.GAlarm)alarmObject).Filter(filters, true);
		}
		/// <summary>
		/// DateTime form; the string overload below leaves any parsing of the text to
		/// GAlarm.SetAbsolutStartDate.
		/// </summary>
		public void    SetAbsolutStartDate (System.DateTime startDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartDate(startDate);
		}
		public void    SetAbsolutStartDate (string startDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartDate(startDate);
		}

		/// <summary>
		/// Same call as the DateTime overload of SetAbsolutStartDate, reachable under a
		/// type-suffixed name.
		/// </summary>
		public void    SetAbsolutStartDateDateTime (System.DateTime startDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartDate(startDate); }

		public void    SetAbsolutStartDateString (string startDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartDate(startDate); }

		/// <summary>
		/// DateTime and string forms of the end date, mirroring the start-date pair above.
		/// </summary>
		public void    SetAbsolutEndDate (System.DateTime endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutEndDate(endDate);
		}
		public void    SetAbsolutEndDate (string endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutEndDate(endDate);
		}

		public void    SetAbsolutEndDateDateTime (System.DateTime endDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutEndDate(endDate); }

		public void    SetAbsolutEndDateString (string endDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutEndDate(endDate); }
			
		/// <summary>
		/// Start and end are set in one GAlarm call; the four overloads cover each DateTime/string
		/// combination of the two arguments.
		/// </summary>
		public void    SetAbsolutStartEndDate (System.DateTime startDate, System.DateTime endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate);
		}
		public void    SetAbsolutStartEndDate (string startDate, string endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate);
		}

		public void    SetAbsolutStartEndDate (System.DateTime startDate, string endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate);
		}

		public void    SetAbsolutStartEndDate (string startDate, System.DateTime endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate);
		}
		
		/// <summary>
		/// Suffixed names for the four SetAbsolutStartEndDate combinations; the suffix lists the
		/// argument types in order, start first.
		/// </summary>
		public void    SetAbsolutStartEndDateDateTimeDateTime (System.DateTime startDate, System.DateTime endDate)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate);
		}

		public void    SetAbsolutStartEndDateStringString (string startDate, string endDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate); }

		public void    SetAbsolutStartEndDateDateTimeString (System.DateTime startDate, string endDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate); }

		public void    SetAbsolutStartEndDateStringDateTime (string startDate, System.DateTime endDate)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetAbsolutStartEndDate(startDate, endDate); }

		/// <summary>
		/// DateTime and string forms of the relative date, each forwarded without conversion.
		/// </summary>
		public void    SetRelativeDate (System.DateTime date)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDate(date);
		}
		public void    SetRelativeDate (string date)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDate(date);
		}

		public void    SetRelativeDateDateTime (System.DateTime date)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDate(date);
		}

		public void    SetRelativeDateString (string date)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDate(date);
		}
		
		/// <summary>
		/// The period may be a TimeSpan, a string or a double; how text or a bare number is read as
		/// a period is decided by GAlarm.SetRelativePeriod.
		/// </summary>
		public void    SetRelativePeriod (System.TimeSpan period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}
		public void    SetRelativePeriod (string period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}

		public void    SetRelativePeriod (double period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}

		/// <summary>
		/// Both flags go through to GAlarm in the same order, with no default or check applied
		/// here.
		/// </summary>
		public void    SetRelativePeriod (System.TimeSpan period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}
		public void    SetRelativePeriod (string period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}

		public void    SetRelativePeriod (double period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}
		
		/// <summary>
		/// Suffixed equivalents of the SetRelativePeriod overloads, one per argument-type list.
		/// </summary>
		public void    SetRelativePeriodTimeSpan (System.TimeSpan period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}

		public void    SetRelativePeriodString (string period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}

		public void    SetRelativePeriodDouble (double period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period);
		}

		public void    SetRelativePeriodTimeSpanBoolBool (System.TimeSpan period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}

		public void    SetRelativePeriodStringBoolBool (string period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}

		public void    SetRelativePeriodDoubleBoolBool (double period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativePeriod(period, firstFlag, secondFlag);
		}
		
		/// <summary>
		/// Sets date and period together; the overloads cover DateTime or string dates with
		/// TimeSpan, string or double periods, six combinations in all.
		/// </summary>
		public void    SetRelativeDatePeriod (System.DateTime date, System.TimeSpan period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}
		public void    SetRelativeDatePeriod (System.DateTime date, string period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}

		public void    SetRelativeDatePeriod (System.DateTime date, double period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}
		
		public void    SetRelativeDatePeriod (string date, System.TimeSpan period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}
		public void    SetRelativeDatePeriod (string date, string period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}

		public void    SetRelativeDatePeriod (string date, double period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}
		
		/// <summary>
		/// The same six combinations again, each with the two flags appended and forwarded in
		/// order.
		/// </summary>
		public void    SetRelativeDatePeriod (System.DateTime date, System.TimeSpan period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriod (System.DateTime date, string period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriod (System.DateTime date, double period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}
		
		public void    SetRelativeDatePeriod (string date, System.TimeSpan period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriod (string date, string period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriod (string date, double period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}
		
		/// <summary>
		/// Suffixed equivalents of every SetRelativeDatePeriod overload; the suffix spells out the
		/// argument types, flags included as BoolBool.
		/// </summary>
		public void    SetRelativeDatePeriodDateTimeTimeSpan (System.DateTime date, System.TimeSpan period)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period); }

		public void    SetRelativeDatePeriodDateTimeString (System.DateTime date, string period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}

		public void    SetRelativeDatePeriodDateTimeDouble (System.DateTime date, double period)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period); }
	
		public void    SetRelativeDatePeriodStringTimeSpan (string date, System.TimeSpan period)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period);
		}

		public void    SetRelativeDatePeriodStringString (string date, string period)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period); }

		public void    SetRelativeDatePeriodStringDouble (string date, double period)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period); }

		public void    SetRelativeDatePeriodDateTimeTimeSpanBoolBool (System.DateTime date, System.TimeSpan period, bool firstFlag, bool secondFlag)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag); }

		public void    SetRelativeDatePeriodDateTimeStringBoolBool (System.DateTime date, string period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriodDateTimeDoubleBoolBool (System.DateTime date, double period, bool firstFlag, bool secondFlag)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag); }
			
		public void    SetRelativeDatePeriodStringTimeSpanBoolBool (string date, System.TimeSpan period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}

		public void    SetRelativeDatePeriodStringStringBoolBool (string date, string period, bool firstFlag, bool secondFlag)
			{ ((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag); }

		public void    SetRelativeDatePeriodStringDoubleBoolBool (string date, double period, bool firstFlag, bool secondFlag)
		{
			((Graphics.Objects.GAlarm)alarmObject).SetRelativeDatePeriod(date, period, firstFlag, secondFlag);
		}
		
		/// <summary>
		/// AddFilter, RemoveFilter and CleanFilter work with filter strings on GAlarm, separate
		/// from the key/value dictionaries passed by Filter.
		/// </summary>
		public void    AddFilter (string newFilter)
		{
			((Graphics.Objects.GAlarm)alarmObject).AddFilter(newFilter);
		}
		public void    RemoveFilter (string filterToRemove)
		{
			((Graphics.Objects.GAlarm)alarmObject).RemoveFilter(filterToRemove);
		}
		public void    CleanFilter()
		{
			((Graphics.Objects.GAlarm)alarmObject).CleanFilter();
		}
		
		/// <summary>
		/// Forwards to GAlarm.ClearEvents with no argument.
		/// </summary>
		public void    ClearEvents()
		{
			((Graphics.Objects.GAlarm)alarmObject).ClearEvents();
		}
		
		/// <summary>
		/// Adds one tag and passes true, the same flag AddTags passes for a list.
		/// </summary>
		public void    AddTag (string tagName) {
			((Graphics.Objects.GAlarm)alarmObject).AddTag(tagName, true);
		}

		/// <summary>
		/// The list argument is not used; the call behaves exactly like AddTag(tagName).
		/// </summary>
		public void    AddTag (string tagName, List<string> list) { AddTag(tagName); }

		public void    AddTags (List<string> tagNames) {
			((Graphics.Objects.GAlarm)alarmObject).AddTags(tagNames, true);
		}

		/// <summary>
		/// Groups are added and removed by name; unlike the tag methods, AddGroup passes no flag to
		/// GAlarm.
		/// </summary>
		public void    AddGroup (string groupName) {
			((Graphics.Objects.GAlarm)alarmObject).AddGroup(groupName);
		}
		public void    RemoveTag (string tagName) {
			((Graphics.Objects.GAlarm)alarmObject).RemoveTag(tagName);
		}

		public void    RemoveGroup (string groupName) {
			((Graphics.Objects.GAlarm)alarmObject).RemoveGroup(groupName);
		}

		/// <summary>
		/// Reads alarmObject once into a local and returns null when no alarm is held, instead of
		/// throwing as most other members would.
		/// </summary>
		public string  GetTagNameSelected () {
			object alarm;

			if ((alarm = alarmObject) == null)
				return null;

			return ((Graphics.Objects.GAlarm)alarm).GetTagNameSelected();
		}

		/// <summary>
		/// Returns false when no alarm is held; otherwise returns GAlarm's result. Only filepath is
		/// passed on, so withoutUnit does not reach GAlarm.
		/// </summary>
		public bool    ExportToCsv (string filepath, bool withoutUnit = false) {

			if (alarmObject != null) 
				return ((Graphics.Objects.GAlarm)alarmObject).ExportToCsv(filepath);
			
			return false;
		}
		/// <summary>
		/// Typed as object and assigned only in the constructor, so each member casts it back to
		/// GAlarm, or to the grid or container types, at every use.
		/// </summary>
		private object alarmObject;

	}
}
