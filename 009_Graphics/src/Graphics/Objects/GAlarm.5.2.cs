/*
 * Sets the relative time window of the alarm list. The window is a start date, a period length and
 * backward/forward flags, all kept in alarmConfiguration.AlarmDates. Overloads that take a string
 * or a double convert it first, by TryParse or as seconds, and pass it to the DateTime/TimeSpan
 * overloads, which write the fields and then call RefreshAlarmList. Each overload that writes
 * fields first returns unchanged when IsAbsolut is set. A date string that does not parse as a
 * DateTime goes to ApplyStartDateSetting. A period that fails to parse is logged as a Failure, and
 * no field is changed.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;

namespace Graphics.Objects
{
public partial class GAlarm
{

public void SetRelativeDate(System.DateTime date)
{
 if(alarmConfiguration.AlarmDates.IsAbsolut)
 {
 return;
 }
 // IndexCBStart is reset to 0 together with the explicit StartDate. Every overload that takes a
 // DateTime start makes this same pair of writes.
 alarmConfiguration.AlarmDates.IndexCBStart = 0;
 alarmConfiguration.AlarmDates.StartDate = date;
 RefreshAlarmList();
}

public void SetRelativeDate(string date)
{
 DateTime d;

 // A string that is not a DateTime is handed to ApplyStartDateSetting. Its bool result is not used
 // here, and this method does not call RefreshAlarmList itself.
 if(!System.DateTime.TryParse(date, out d))
 {
 ApplyStartDateSetting(date);
 }
 else
 SetRelativeDate(d);
}

public void SetRelativePeriod(System.TimeSpan period)
{
 if(alarmConfiguration.AlarmDates.IsAbsolut)
 {
 return;
 }
 
 alarmConfiguration.AlarmDates.DateRelative = period;
 RefreshAlarmList();
}

public void SetRelativePeriod(string period)
{
 TimeSpan d;

 if(!TimeSpan.TryParse(period, out d))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativePeriod(d);
}

public void SetRelativePeriod(double period)
{
 TimeSpan seconds;

 // The value is read as seconds, so 90 becomes 00:01:30. TimeSpan.FromSeconds throws for NaN or
 // for values outside the TimeSpan range.
 seconds = TimeSpan.FromSeconds(period);
 SetRelativePeriod(seconds);
}

public void SetRelativePeriod(System.TimeSpan period, bool isBackward, bool isForward)
{
 if(alarmConfiguration.AlarmDates.IsAbsolut)
 {
 return;
 }

 alarmConfiguration.AlarmDates.DateRelative = period;
 alarmConfiguration.AlarmDates.IsBackward = isBackward;
 // IsForward takes the caller's value only when ForwardEnabled is set. Otherwise it is forced to
 // false, and a Debug message naming Name.Text is logged only if the caller asked for forward.
 if(alarmConfiguration.AlarmDates.ForwardEnabled)
 alarmConfiguration.AlarmDates.IsForward = isForward;
 else
 {
 alarmConfiguration.AlarmDates.IsForward = false;
 if(isForward)
 RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Alarm, string.Format(StringTable.Alarm_IsForwardDisabled, Name.Text));
 }
 RefreshAlarmList();
}

public void SetRelativePeriod(string period, bool isBackward, bool isForward)
{
 TimeSpan d;

 if(!TimeSpan.TryParse(period, out d))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativePeriod(d, isBackward, isForward);
}

public void SetRelativePeriod(double period, bool isBackward, bool isForward)
{
 TimeSpan seconds;

 seconds = TimeSpan.FromSeconds(period);
 SetRelativePeriod(seconds, isBackward, isForward);
}
		
public void SetRelativeDatePeriod(System.DateTime date, System.TimeSpan period)
{
	if(alarmConfiguration.AlarmDates.IsAbsolut)
	{
  		return;
  	}
 	alarmConfiguration.AlarmDates.IndexCBStart = 0;
 	alarmConfiguration.AlarmDates.StartDate = date;
 	alarmConfiguration.AlarmDates.DateRelative = period;
 	RefreshAlarmList();
}

public void SetRelativeDatePeriod(System.DateTime date, string period)
{
 TimeSpan t;

 if(!System.TimeSpan.TryParse(period, out t))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativeDatePeriod(date, t);
}

public void SetRelativeDatePeriod(System.DateTime date, double period)
{
 TimeSpan seconds;

 seconds = TimeSpan.FromSeconds(period);
 SetRelativeDatePeriod(date, seconds);
}

public void SetRelativeDatePeriod(string date, System.TimeSpan period)
{
 DateTime d;

 if(!System.DateTime.TryParse(date, out d))
 {
 // When ApplyStartDateSetting accepts the string, only the period is applied through
 // SetRelativePeriod. StartDate and IndexCBStart are not written by this path.
 if(!ApplyStartDateSetting(date))
 {
 return;
 }

 SetRelativePeriod(period);
 }
 else
 {
 SetRelativeDatePeriod(d, period);
 }
}

public void SetRelativeDatePeriod(string date, string period)
{
 DateTime d;
 TimeSpan t;

 if(!System.DateTime.TryParse(date, out d))
 {
 if(!ApplyStartDateSetting(date))
 {
 return;
 }

 // The period string is parsed by SetRelativePeriod(string), which logs its own failure.
 SetRelativePeriod(period);
 return;
 }
 
 // The period is parsed only after the date parses. So a valid date with a bad period leaves every
 // field untouched, including StartDate.
 if(!TimeSpan.TryParse(period, out t))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativeDatePeriod(d, t);
}

public void SetRelativeDatePeriod(string date, double period)
{
 DateTime d;
 TimeSpan seconds;

 if(!System.DateTime.TryParse(date, out d))
 {
 if(!ApplyStartDateSetting(date))
 {
 return;
 }
 // The number is passed on unconverted; SetRelativePeriod(double) turns it into seconds.
 SetRelativePeriod(period);
 return;
 }

 seconds = TimeSpan.FromSeconds(period);
 SetRelativeDatePeriod(d, seconds);

}

public void SetRelativeDatePeriod(System.DateTime date, System.TimeSpan period, bool isBackward, bool isForward)
{
 	if(alarmConfiguration.AlarmDates.IsAbsolut) return;
 	alarmConfiguration.AlarmDates.IndexCBStart = 0;
 	alarmConfiguration.AlarmDates.StartDate = date;
 	alarmConfiguration.AlarmDates.DateRelative = period;
 	alarmConfiguration.AlarmDates.IsBackward = isBackward;
 	// Here the Debug message is logged whenever ForwardEnabled is false, whatever isForward is. It
 	// uses the unformatted StringTable text.
 	if(alarmConfiguration.AlarmDates.ForwardEnabled)
 		alarmConfiguration.AlarmDates.IsForward = isForward;
 	else
 	{
 		alarmConfiguration.AlarmDates.IsForward = false;
 		RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Alarm, StringTable.Alarm_IsForwardDisabled);
 	}
 	RefreshAlarmList();
}

public void SetRelativeDatePeriod(System.DateTime date, string period, bool isBackward, bool isForward)
{
 TimeSpan t;

 if(!System.TimeSpan.TryParse(period, out t))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativeDatePeriod(date, t, isBackward, isForward);
}

public void SetRelativeDatePeriod(System.DateTime date, double period, bool isBackward, bool isForward)
{
 TimeSpan seconds;

 seconds = TimeSpan.FromSeconds(period);
 SetRelativeDatePeriod(date, seconds, isBackward, isForward);
}


public void SetRelativeDatePeriod(string date, System.TimeSpan period, bool isBackward, bool isForward)
{
 DateTime d;

 if(!System.DateTime.TryParse(date, out d))
 {
 if(!ApplyStartDateSetting(date))
 {
 return;
 }
 // This fallback carries the flags, so the backward/forward gating still applies when the date
 // string is a setting rather than a DateTime.
 SetRelativePeriod(period, isBackward, isForward);
 return;
 }

 SetRelativeDatePeriod(d, period, isBackward, isForward);
}

public void SetRelativeDatePeriod(string date, string period, bool isBackward, bool isForward)
{
 DateTime d;
 TimeSpan t;
 
 if(!System.DateTime.TryParse(date, out d))
 {
 if(!ApplyStartDateSetting(date))
 {
 return;
 }

 SetRelativePeriod(period, isBackward, isForward);
 return;
 }

 // A valid date with a period that does not parse logs a Failure and changes nothing.
 if(!TimeSpan.TryParse(period, out t))
 {
 RuntimeLogger.Log(LogLevel.MessageSeverity.Failure, RuntimeSource.Alarm, StringTable.AlarmDateError);
 return;
 }

 SetRelativeDatePeriod(d, t, isBackward, isForward);
}

}
}
