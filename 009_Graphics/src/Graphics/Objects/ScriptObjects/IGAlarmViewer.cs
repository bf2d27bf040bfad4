/*
 * Script contract for an alarm viewer control. It covers acknowledging lines with or without a
 * comment, selecting lines, filtering, choosing the time window and the tags and groups it shows,
 * and exporting to CSV. Most time-window setters are declared twice: once as overloads on
 * DateTime, string, TimeSpan or double, and again under a name with the parameter types appended,
 * such as SetAbsolutStartDateString, which gives each signature a unique name.
 */
using System;
using System.Collections.Generic;

namespace Graphics.Objects.ScriptObjects;

public interface IGAlarmViewer : IAbstractGObject
{
	void Acknowledge();

	/// <summary>
	/// Same as Acknowledge, but with a commentary string; AckAll has the same pair of forms.
	/// </summary>
	void AcknowledgeWithComment(string commentary);

	void AckAll();

	void AckAll(string commentary);

	int SelectedLine { get; set; }

	void DeselectLines();

	/// <summary>
	/// Filters by one named property with an untyped value, while the dictionary overload takes
	/// several property and value pairs at once.
	/// </summary>
	void Filter(string type, object filter);

	void Filter(Dictionary<string, object> properties);

	/// <summary>
	/// Sets the start of an absolute window from a DateTime or a string; the DateTime- and
	/// String-suffixed methods are the uniquely named forms of these two signatures.
	/// </summary>
	void SetAbsolutStartDate(DateTime date);

	void SetAbsolutStartDate(string date);

	void SetAbsolutStartDateDateTime(DateTime date);

	void SetAbsolutStartDateString(string date);

	/// <summary>
	/// End date setters mirror the start date setters in the same four forms.
	/// </summary>
	void SetAbsolutEndDate(DateTime date);

	void SetAbsolutEndDate(string date);

	void SetAbsolutEndDateDateTime(DateTime date);

	void SetAbsolutEndDateString(string date);

	/// <summary>
	/// Four overloads cover every mix of DateTime and string for start and end, and the four
	/// suffixed methods below repeat them.
	/// </summary>
	void SetAbsolutStartEndDate(DateTime startDate, DateTime endDate);

	void SetAbsolutStartEndDate(string startDate, string endDate);

	void SetAbsolutStartEndDate(DateTime startDate, string endDate);

	void SetAbsolutStartEndDate(string startDate, DateTime endDate);

	void SetAbsolutStartEndDateDateTimeDateTime(DateTime startDate, DateTime endDate);

	void SetAbsolutStartEndDateStringString(string startDate, string endDate);

	void SetAbsolutStartEndDateDateTimeString(DateTime startDate, string endDate);

	void SetAbsolutStartEndDateStringDateTime(string startDate, DateTime endDate);

	void SetRelativeDate(DateTime date);

	void SetRelativeDate(string date);

	void SetRelativeDateDateTime(DateTime date);

	void SetRelativeDateString(string date);

	/// <summary>
	/// The period can be a TimeSpan, a string or a double, and the four-argument forms add
	/// isBackward and isForward flags.
	/// </summary>
	void SetRelativePeriod(TimeSpan period);

	void SetRelativePeriod(string period);

	void SetRelativePeriod(double period);

	void SetRelativePeriod(TimeSpan period, bool isBackward, bool isForward);

	void SetRelativePeriod(string period, bool isBackward, bool isForward);

	void SetRelativePeriod(double period, bool isBackward, bool isForward);

	void SetRelativePeriodTimeSpan(TimeSpan period);

	void SetRelativePeriodString(string period);

	void SetRelativePeriodDouble(double period);

	void SetRelativePeriodTimeSpanBoolBool(TimeSpan period, bool isBackward, bool isForward);

	void SetRelativePeriodStringBoolBool(string period, bool isBackward, bool isForward);

	void SetRelativePeriodDoubleBoolBool(double period, bool isBackward, bool isForward);

	/// <summary>
	/// Combines a reference date (DateTime or string) with a period (TimeSpan, string or double),
	/// giving six pairs, each also with the two direction flags; the twelve suffixed methods from
	/// SetRelativeDatePeriodDateTimeTimeSpan on repeat all twelve.
	/// </summary>
	void SetRelativeDatePeriod(DateTime date, TimeSpan period);

	void SetRelativeDatePeriod(DateTime date, string period);

	void SetRelativeDatePeriod(DateTime date, double period);

	void SetRelativeDatePeriod(string date, TimeSpan period);

	void SetRelativeDatePeriod(string date, string period);

	void SetRelativeDatePeriod(string date, double period);

	void SetRelativeDatePeriod(DateTime date, TimeSpan period, bool isBackward, bool isForward);

	void SetRelativeDatePeriod(DateTime date, string period, bool isBackward, bool isForward);

	void SetRelativeDatePeriod(DateTime date, double period, bool isBackward, bool isForward);

	void SetRelativeDatePeriod(string date, TimeSpan period, bool isBackward, bool isForward);

	void SetRelativeDatePeriod(string date, string period, bool isBackward, bool isForward);

	void SetRelativeDatePeriod(string date, double period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodDateTimeTimeSpan(DateTime date, TimeSpan period);

	void SetRelativeDatePeriodDateTimeString(DateTime date, string period);

	void SetRelativeDatePeriodDateTimeDouble(DateTime date, double period);

	void SetRelativeDatePeriodStringTimeSpan(string date, TimeSpan period);

	void SetRelativeDatePeriodStringString(string date, string period);

	void SetRelativeDatePeriodStringDouble(string date, double period);

	void SetRelativeDatePeriodDateTimeTimeSpanBoolBool(DateTime date, TimeSpan period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodDateTimeStringBoolBool(DateTime date, string period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodDateTimeDoubleBoolBool(DateTime date, double period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodStringTimeSpanBoolBool(string date, TimeSpan period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodStringStringBoolBool(string date, string period, bool isBackward, bool isForward);

	void SetRelativeDatePeriodStringDoubleBoolBool(string date, double period, bool isBackward, bool isForward);

	/// <summary>
	/// String filters can be added or removed one at a time, or all cleared with CleanFilter.
	/// </summary>
	void AddFilter(string newFilter);

	void RemoveFilter(string filterToRemove);

	void CleanFilter();

	void ClearEvents();

	/// <summary>
	/// Tags can be added singly, as a list, or with a list of types; groups are added and removed
	/// by name.
	/// </summary>
	void AddTag(string tagName);

	void AddTags(List<string> tagsName);

	void AddTag(string tagName, List<string> types);

	void AddGroup(string groupName);

	void RemoveTag(string tagName);

	void RemoveGroup(string groupName);

	string GetTagNameSelected();

	/// <summary>
	/// downloadWeb defaults to false, and the outcome comes back as a bool.
	/// </summary>
	bool ExportToCsv(string filePath, bool downloadWeb = false);
}
