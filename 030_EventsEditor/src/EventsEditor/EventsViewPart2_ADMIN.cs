/*
 * Imports event triggers from a CSV file the user picks, adding them to the events view as one
 * undoable step. ImportTrigger checks the file's version on the first line. It reads an optional
 * "Enable Document" row into the document header, then turns each later row into an event object
 * by the kind named in its first column. Each event is passed to Insert. All insertions sit
 * between history.BeginCompoundDo and EndCompoundDo, with a TriggerMemento recorded when at least
 * one row was inserted. Results and errors are reported through Logger.
 */
#pragma warning disable
using System;
using System.Linq;
using Microsoft.Win32;
using System.Threading;
using Memento;
using System.IO;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using System.Windows;
using System.Windows.Controls;
using Editors;
using EventsEditor.Controls;
using EventsEditor.EventKernel;
using System.Windows.Shapes;
using Kernel.Security;
using System.Windows.Markup;
using ConfigSuite.Configuration;
using Kernel.Helpers;

namespace EventsEditor
{
    /// <summary>
    /// Describes methods to generate the user interface for creating and modifying event triggers.
    /// </summary>
    public partial class EventsView : IView
    {
        #region Private Methods


        private void ImportTrigger()
        {
            // Index in m_lsItems of the first inserted item, or -1 until one is inserted; it is
            // handed to TriggerMemento.
            int ctIndex = -1;
            // Set once any event is inserted; it picks the success or failure branch and, in the
            // catch, whether a memento is still recorded.
            bool imported = false;
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                // Pairs the localized filter description with the *.csv pattern.
                dialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv", new object[0]);
                dialog.InitialDirectory = Paths.EventsPath;

                bool? dres = dialog.ShowDialog();

                // ShowDialog returns a nullable bool; both null and false count as cancel, and the
                // history is not touched.
                if (!(dres.HasValue && dres.Value)) //cancelled
                {
                    return;
                }


                // The compound is opened only after a file is chosen, and every later exit path
                // closes it.
                history.BeginCompoundDo();
                StreamReader reader = new StreamReader(new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read));

                string readLine = reader.ReadLine();

                int readCount = 0;
                string versionError = "";
                // Marks that an "Enable Document" row was found, which shifts the data down by one
                // line.
                bool disableDoc = false;
                while (readLine != null)
                {
                    // The second field goes to CanImportFile. On refusal, setting readLine to null
                    // ends the loop and versionError is appended to the failure message.
                    if (readCount == 0)
                    {
                        StringLine versionLine = new StringLine(readLine, ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator[0]);
                        if (!new ConfigSuite.Configuration.Version().CanImportFile(versionLine.GetElement(1)))
                        {
                            readLine = null;
                            versionError = ". " + StringTable.ImportFailed_Version;
                            continue;
                        }

                        readLine = reader.ReadLine();
                        readCount++;
                        continue;
                    }

                    if (readCount == 1)
                    {
                        StringLine docLine = new StringLine(readLine, ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator[0]);
                        if (docLine.GetElement(0) == "Enable Document")
                        {
                            disableDoc = true;
                            ((EventsDocument)Document).eventsList.EventsHeader.Enable = docLine.GetElement(1);
                            ((EventsHeaderWrapper)this.FindResource("eventWrapper")).Enable = ((EventsDocument)Document).eventsList.EventsHeader.Enable;
                        }

                        readLine = reader.ReadLine();
                        readCount++;
                        continue;
                    }

                    if (readCount == 2 && disableDoc)
                    {
                        readLine = reader.ReadLine();
                        readCount++;
                        continue;
                    }

                    // A blank line ends the loop, so rows after it are never read.
                    if (string.IsNullOrEmpty(readLine))
                    {
                        readLine = null;
                        continue;
                    }

                    StringLine tmpStrLine = new StringLine(readLine, ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator[0]);
                    // Rows with fewer than two fields are skipped without any message.
                    if (tmpStrLine.Count < 2)
                    {
                        readLine = reader.ReadLine();
                        readCount++;
                        continue;
                    }

                    string ctAlias = tmpStrLine.GetElement(0);
                    // The second field is the action type index. Non-numeric text throws and goes
                    // to the catch, where rows already inserted are kept.
                    int ct = Convert.ToInt32(tmpStrLine.GetElement(1));

                    IEvent ev = null;

                    // Shared columns: 0 kind, 1 action type, 2 trigger value, 3 expression or
                    // service, 4 alias. A Trigger row also takes its dead band from column 11.
                    if (ctAlias == "Trigger" && tmpStrLine.Count >= 3)
                    {
                        ev = new EventTagTrigger();
                        ((EventTagTrigger)ev).ActionTypeIndex = ct;
                        ((EventTagTrigger)ev).TagTrigger = tmpStrLine.GetElement(2); //tag

                        // An action type of 0 stores column 3 as an expression via
                        // FormatImportTrigger; any other value stores it as a service name with
                        // quotes removed.
                        if (ct == 0)
                        {
                            ((EventTagTrigger)ev).Expression = StringLine.FormatImportTrigger(tmpStrLine.GetElement(3));
                        }
                        else
                        {
                            ((EventTagTrigger)ev).Service = tmpStrLine.GetElement(3).Replace("\"", "");
                        }

                        ((EventTagTrigger)ev).Alias = tmpStrLine.GetElement(4);
                        ((EventTagTrigger)ev).DeadBand = double.Parse(tmpStrLine.GetElement(11));
                    }

                    if (ctAlias == "Condition" && tmpStrLine.Count >= 3)
                    {
                        ev = new EventCondition();
                        ((EventCondition)ev).ActionTypeIndex = ct;
                        ((EventCondition)ev).ConditionTrigger = tmpStrLine.GetElement(2);

                        if (ct == 0)
                        {
                            ((EventCondition)ev).Expression = StringLine.FormatImportTrigger(tmpStrLine.GetElement(3));
                        }
                        else
                        {
                            ((EventCondition)ev).Service = tmpStrLine.GetElement(3).Replace("\"", "");
                        }

                        ((EventCondition)ev).Alias = tmpStrLine.GetElement(4);
                    }

                    if (ctAlias == "Interval" && tmpStrLine.Count >= 3)
                    {
                        ev = new EventInterval();
                        // TimeSpan.Parse reads text such as "01:30:00" as one hour thirty minutes;
                        // bad text throws into the catch.
                        TimeSpan intervalTrigger = TimeSpan.Parse(tmpStrLine.GetElement(2));
                        ((EventInterval)ev).ActionTypeIndex = ct;
                        ((EventInterval)ev).IntervalTrigger = intervalTrigger;

                        if (ct == 0)
                        {
                            ((EventInterval)ev).Expression = StringLine.FormatImportTrigger(tmpStrLine.GetElement(3));
                        }
                        else
                        {
                            ((EventInterval)ev).Service = tmpStrLine.GetElement(3).Replace("\"", "");
                        }

                        ((EventInterval)ev).Alias = tmpStrLine.GetElement(4);
                    }

                    // Calendar rows need at least nine fields, since columns 5 to 7 (and 8 to 10
                    // for Monthly) describe recurrence.
                    if (ctAlias == "Calendar" && tmpStrLine.Count >= 9)
                    {
                        ev = new EventCalendar();

                        // The format is the project DateFormat, a space, then TimeFormat, parsed
                        // with the current thread culture; a mismatch throws into the catch.
                        DateTime evDate = DateTime.ParseExact(tmpStrLine.GetElement(2), ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture);
                        ((EventCalendar)ev).ActionTypeIndex = ct;
                        ((EventCalendar)ev).CalendarTrigger = evDate;

                        if (ct == 0)
                        {
                            ((EventCalendar)ev).Expression = StringLine.FormatImportTrigger(tmpStrLine.GetElement(3));
                        }
                        else
                        {
                            ((EventCalendar)ev).Service = tmpStrLine.GetElement(3).Replace("\"", "");
                        }

                        ((EventCalendar)ev).Alias = tmpStrLine.GetElement(4);

                        string interval = tmpStrLine.GetElement(5);
                        string recurEvery = tmpStrLine.GetElement(6);
                        // Column 7 with quotes removed becomes the selected days for Weekly and
                        // the selected months for Monthly.
                        string selectedDays = tmpStrLine.GetElement(7).Replace("\"", "");

                        // An interval other than Daily, Weekly or Monthly leaves evWrapper unset
                        // here.
                        switch (interval)
                        {
                            case "Daily":
                                ((EventCalendar)ev).evWrapper = new EventDailyCalendar();
                                ((EventDailyCalendar)((EventCalendar)ev).evWrapper).RecurEvery_Days = Convert.ToInt32(recurEvery);
                                break;
                            case "Weekly":
                                ((EventCalendar)ev).evWrapper = new EventWeeklyCalendar();
                                ((EventWeeklyCalendar)((EventCalendar)ev).evWrapper).RecurEvery_Weeks = Convert.ToInt32(recurEvery);
                                ((EventWeeklyCalendar)((EventCalendar)ev).evWrapper).SelectedDays = selectedDays;
                                break;
                            case "Monthly":
                                ((EventCalendar)ev).evWrapper = new EventMonthlyCalendar();
                                ((EventMonthlyCalendar)((EventCalendar)ev).evWrapper)._selectedMonths = selectedDays;

                                string monthlyMode = tmpStrLine.GetElement(8);
                                string selectedWeekDays = tmpStrLine.GetElement(9).Replace("\"", "");
                                string selectedOn = tmpStrLine.GetElement(10).Replace("\"", "");

                                // "Days" uses column 9 as selected days, and "On" uses column 9 as
                                // weekdays plus column 10. Any other mode leaves evMthWrapper
                                // unset here.
                                if (monthlyMode == "Days")
                                {
                                    ((EventMonthlyCalendar)((EventCalendar)ev).evWrapper).evMthWrapper = new EventMonthlyDaysCalendar();
                                    ((EventMonthlyDaysCalendar)((EventMonthlyCalendar)((EventCalendar)ev).evWrapper).evMthWrapper).SelectedDays = selectedWeekDays;
                                }
                                else if (monthlyMode == "On")
                                {
                                    ((EventMonthlyCalendar)((EventCalendar)ev).evWrapper).evMthWrapper = new EventMonthlyOnCalendar();
                                    ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)ev).evWrapper).evMthWrapper).SelectedWeekDays = selectedWeekDays;
                                    ((EventMonthlyOnCalendar)((EventMonthlyCalendar)((EventCalendar)ev).evWrapper).evMthWrapper).SelectedOn = selectedOn;
                                }
                                break;
                        }

                    }


                    // A null event means an unknown kind or too few fields for that kind, so the
                    // row is dropped silently.
                    if (ev != null)
                    {
                        EventsWrapper item = Insert(ev);

                        // Only the first inserted row's index is kept, so the memento points at
                        // the start of the imported block.
                        if (ctIndex < 0)
                            ctIndex = m_lsItems.IndexOf(item);

                        imported = true;
                    }

                    readLine = reader.ReadLine(); // Read next line 
                    readCount++;
                }

                // On success the document is marked dirty and the memento is recorded before the
                // compound closes. The whole import then undoes as one step.
                if (imported)
                {
                    Document.IsDirty = true;
                    history.Do(new TriggerUndo.TriggerMemento(triggerItems.IndexOf(TriggersList), ctIndex));
                    history.EndCompoundDo();
                }
                else
                {
                    // Keeps only the text after the last backslash, so the message shows the bare
                    // file name.
                    string fileName = dialog.FileName.Split('\\').Last();
                    MessageData failData = new MessageData(string.Format(StringTable.Triggers_ImportFail, fileName) + versionError, Document.Name, (string)null, Document.Path);
                    // The compound is closed without a memento, since nothing was inserted.
                    if (history.IsCompoundindDo)
                        history.EndCompoundDo();
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, failData);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including parse failures partway through, is logged with its
                // message.
                MessageData data = new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), Document.Name, ex);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, data);
                // Rows inserted before the exception stay in the list and are recorded in history
                // as on success.
                if (imported && history.IsCompoundindDo)
                {
                    Document.IsDirty = true;
                    history.Do(new TriggerUndo.TriggerMemento(triggerItems.IndexOf(TriggersList), ctIndex));
                }
                if (history.IsCompoundindDo)
                    history.EndCompoundDo();
                // Returning here means the finish message is logged only when the try block
                // completes normally.
                return;
            }

            //load success 
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, new MessageData(StringTable.Import_FinishMessage, Document.Name));

        }

        #endregion
    }
}
