/*
 * Exports the editor's event list to a CSV file chosen in a save dialog, starting in the events
 * folder. The file opens with a version line and the document's enable flag, then a twelve-column
 * header row, then one row for each entry in Items. Calendar events fill only the schedule
 * columns, and other events fill only the dead band column. The separator comes from project
 * settings, and any exception during the export is logged as an error against the document instead
 * of being thrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using AvalonDock;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.DataVirtualization;
using EventsEditor.Controls;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace EventsEditor
{
    /// <summary>
    /// Interaction logic for EventsView.xaml
    /// </summary>
    public partial class EventsView : ScrollViewer, IView
    {
        private void ExportTrigger()
        {
            try
            {
                // The separator is read once so that the header and every row use the same
                // delimiter and stay column-aligned.
                string separator = ProjectSettingsHandler.ExportSeparator;
                FileDialog SaveFiledialog = new SaveFileDialog();
                // The filter limits the dialog to .csv files, shown under the localized filter
                // label.
                SaveFiledialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                SaveFiledialog.InitialDirectory = Paths.EventsPath;
                var showDialog = SaveFiledialog.ShowDialog();
                // ShowDialog returns a nullable bool, and null or false means the user cancelled,
                // so the method returns before any file is created.
                if (showDialog == null || !showDialog.Value)
                    return;

                // FileMode.Create truncates an existing file of the same name, so exporting to it
                // again replaces its contents.
                StreamWriter sw = new StreamWriter(new FileStream(SaveFiledialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write));
                sw.WriteLine("Quamelin Smartview version" + separator + Configuration.Version.JalleTixVersion);
                sw.WriteLine("Enable Document" + separator + ((EventsDocument)Document).Enable);
                // Each row written below must list its twelve values in this same order; note that
                // the Action Type column receives EventActionTypeIndex.
                sw.WriteLine("Event Type" + separator + "Action Type" + separator + "Trigger/Condition/Interval/Calendar" + separator + "Action" + separator + "Alias" + separator + "Calendar Type" + separator + "Calendar Recur Every" + separator + "Calendar Selected" + separator + "Calendar Monthly Type" + separator + "Calendar Monthly Days" + separator + "Calendar Monthly Occurence On" + separator + "DeadBand");

                foreach (var triggers in Items)
                {
                    var Actions = Kernel.Helpers.StringLine.FormatExportTrigger(triggers.Data.EventActionTxtBlck);
                    // Every optional column starts empty so that unused fields still emit their
                    // separator and each row keeps twelve fields; for example, a daily event
                    // recurring every 3 days with ";" as separator yields "...;Daily;3;;;;;".
                    var calenderType = string.Empty;
                    var calenderRecureEvery = "";
                    var calenderSelected = "";
                    var calenderMthlyType = "";
                    var calenderMthlyDay = "";
                    var calenderMthlyOccurenceOn = "";
                    var deadband = "";
                    // Only calendar-wrapped events get schedule columns, and their dead band
                    // column stays empty.
                    if (triggers.Data.Wrapper is EventCalendarWrapper)
                    {
                        if (((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper is CalendarDaily)
                        {
                            // The daily type fills only the recurrence interval in days.
                            var recurEvery = (((CalendarDaily)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).recurEvery_Days).ToString();
                            calenderType = "Daily";
                            calenderRecureEvery = recurEvery;
                        }
                        else if (((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper is CalendarWeekly)
                        {
                            var recurEvery = (((CalendarWeekly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).recurEvery_Weeks).ToString();
                            // The weekly selected days go through ExportWithQuotes, like every
                            // list-valued column below.
                            var selectedDays = Kernel.Helpers.StringLine.ExportWithQuotes(((CalendarWeekly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).SelectedDays);
                            calenderType = "Weekly";
                            calenderRecureEvery = recurEvery;
                            calenderSelected = selectedDays;
                        }
                        else if (((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper is CalendarMonthly)
                        {
                            // The monthly type leaves Recur Every empty and puts its selected
                            // months into the Calendar Selected column, the same column the weekly
                            // days use.
                            var selectedMonths = Kernel.Helpers.StringLine.ExportWithQuotes(((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).SelectedMonths);
                            calenderType = "Monthly";
                            calenderSelected = selectedMonths;

                            // The monthly subtype decides which monthly columns are filled; if it
                            // matches neither subtype, only the type and months are written.
                            if (((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).MthlyTypeWrapper is CalendarMonthlyDays)
                            {
                                var mthlyType = "Days";
                                var mthlyDays = Kernel.Helpers.StringLine.ExportWithQuotes(((CalendarMonthlyDays)((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).MthlyTypeWrapper).SelectedDays);
                                calenderMthlyType = mthlyType;
                                calenderMthlyDay = mthlyDays;
                            }
                            else if (((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).MthlyTypeWrapper is CalendarMonthlyOn)
                            {
                                var mthlyType = "On";
                                // The "On" variant writes Occurence_Days into the Monthly Days
                                // column and Occurence_On into its own column.
                                var mthlyDays = Kernel.Helpers.StringLine.ExportWithQuotes(((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).MthlyTypeWrapper).Occurence_Days);
                                var mthlyOccrenceOn = Kernel.Helpers.StringLine.ExportWithQuotes(((CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)triggers.Data.Wrapper).typeWrapper).MthlyTypeWrapper).Occurence_On);
                                calenderMthlyType = mthlyType;
                                calenderMthlyOccurenceOn = mthlyOccrenceOn;
                                calenderMthlyDay = mthlyDays;
                            }

                        }
                    }
                    else
                    {
                        // The as-cast yields null when the selected tag trigger is missing or is
                        // not an AbstractEvent, and in that case the dead band column stays empty.
                        var selectedTagTrigger = triggers.Data.SelectedTagTrg as AbstractEvent;
                        if (selectedTagTrigger != null)
                        {
                            var deadBand = (selectedTagTrigger.DeadBand).ToString();
                            deadband = deadBand;
                        }

                    }

                    // The fixed fields are concatenated unchanged, and only the list values were
                    // passed through ExportWithQuotes.
                    sw.WriteLine(triggers.Data.EventType + separator + triggers.Data.EventActionTypeIndex + separator + triggers.Data.EventTrgTxtBlck + separator + Actions + separator + triggers.Data.EventAlias + separator + calenderType + separator + calenderRecureEvery + separator + calenderSelected + separator + calenderMthlyType + separator + calenderMthlyDay + separator + calenderMthlyOccurenceOn + separator + deadband);
                }
                // Closing the writer flushes its buffer, so the rows are only certain to be in the
                // file after this call.
                sw.Close();
            }
            catch (Exception ex)
            {
                // The exception text is formatted into the localized export message and logged
                // with the document name, and it is not rethrown, so the caller never sees the
                // failure.
                var message = new MessageData(string.Format(StringTable.Export_Message, ex.Message), Document.Name, ex);
                Logger.Log(LogLevel.MessageSeverity.Error, message);
            }
        }
    }
}
