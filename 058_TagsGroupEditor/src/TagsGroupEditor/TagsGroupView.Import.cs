/*
 * Imports tags and alarm notifications from a CSV file the user picks. The file holds a version
 * line, a tag header, one tag name per line, an empty line, a notification header, and then
 * notification rows of 13 fields. Import reads the file one line at a time and uses the
 * readingTags and readingNotifications flags to know which section it is in. It adds only new
 * items, all inside one undo compound step, marks the document dirty if anything was added, and
 * reports header, version or exception errors through a message box and the logger.
 */
#region Using

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Editors;
using Kernel.Helpers;
using WPFHelpers.Dialogs;

#endregion

namespace TagsGroupEditor
{
    /// <summary>
    ///     Interaction logic for TagsGroupView.xaml
    ///     Import CSV, one document a time
    /// </summary>
    public partial class TagsGroupView : ContentControl, INotifyPropertyChanged, IComponentConnector, IStyleConnector
    {
        private void Import()
        {
            string line = null;
            // Declared before the try so the catch can tell whether a compound step is still open
            // and must be ended.
            var compoundOpen = false;
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = string.Format(ConfigSuite.Internationalization.StringTable.ImportExport_BrowseFilter +
                                           "|*.csv"),
                    InitialDirectory = Paths.TagsGroupPath
                };


                var result = dlg.ShowDialog();
                // A cancelled or closed dialog gives null or false, so the method returns before
                // any undo step is opened or any data is changed.
                if (!result.HasValue || !result.Value) return;

                // Opens one compound undo step, so every tag and notification added by this import
                // is undone together. If an exception is thrown, the catch below calls
                // EndCompoundDo, so the step is closed.
                undoHistory.BeginCompoundDo();
                compoundOpen = true;
                // Only the first character of this setting, sep[0], is used as the field
                // separator.
                var sep = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;
                var sr = new StreamReader(new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read));
                line = sr.ReadLine();
                string errorImport = null;
                var errorDetail = "";
                var readingTags = false;
                var readingNotifications = false;
                // Counts the lines read, starting at 1 for the line just read, and is only
                // compared with 1 to spot the first line.
                var lineNumber = 1;
                // These counters record how many tags and notifications were actually added, and
                // they decide whether the document is marked dirty.
                var elementsTime = 0;
                var elementsNotificationTime = 0;

                while (line != null)
                {
                    // This branch uses up two lines, the version and the tag header, so the
                    // ReadLine at the end of the loop moves on to the first tag name.
                    if (lineNumber == 1)
                    {
                        // VERSION
                        var versionLine = new StringLine(line, sep[0]);
                        // Only element 1 of the first line is passed to the version check. A
                        // rejected version sets errorImport and errorDetail, so a message box is
                        // shown and the failure is logged.
                        if (!new ConfigSuite.Configuration.Version().CanImportFile(versionLine.GetElement(1)))
                        {
                            errorImport = ConfigSuite.Internationalization.StringTable.ImportFailed_Version;
                            errorDetail = ". " + ConfigSuite.Internationalization.StringTable.ImportFailed_Version;
                            break;
                        }

                        // Tag List HEADER. IT TAKES SECOND LINE OF THE FILE
                        line = sr.ReadLine();
                        lineNumber++;
                        // The header must match TagsGridHeaderValue exactly, or the import stops
                        // before any tag is added.
                        if (line != TagsGridHeaderValue)
                        {
                            errorImport = ConfigSuite.Internationalization.StringTable.TagsGroup_Import_TagsGridHeaderError;
                            break;
                        }

                        readingTags = true;
                    }
                    else if (readingTags)
                    {
                        if (string.IsNullOrEmpty(line))
                        {
                            // AN EMPTY LINE ENDS THE TAG LIST, THEN COMES THE Notification List HEADER
                            readingTags = false;
                            line = sr.ReadLine();
                            lineNumber++;
                            // The line after the empty line must match NotificationHeader exactly;
                            // otherwise the loop stops, and tags already added stay in the
                            // document.
                            if (line != NotificationHeader)
                            {
                                errorImport = ConfigSuite.Internationalization.StringTable.TagsGroup_Import_AlarmNotificationHeaderError;
                                break;
                            }

                            readingNotifications = true;
                        }
                        else if (GroupTags.FirstOrDefault(x => x.TagName == line) == null)
                        {
                            // AN EMPTY TAG IS REUSED, OTHERWISE A NEW ONE IS ADDED
                            var emptyTag = GroupTags.FirstOrDefault(x => string.IsNullOrEmpty(x.TagName));
                            // The first tag with an empty name is reused before a new one is
                            // appended. For example, with tags "A" and "" and an import of "B" and
                            // "C", "B" fills the empty row and "C" is appended.
                            if (emptyTag == null)
                                GroupTags.Add(new TagsGroupItem(line));
                            else
                                emptyTag.TagName = line;
                            elementsTime++;
                        }
                    }
                    else if (readingNotifications)
                    {
                        // IMPORTING ITEMS NOTIFICATION FROM CSV
                        var importLine = new StringLine(line, sep[0]);
                        // Rows without exactly 13 fields, or whose alias in field 0 already
                        // exists, are skipped with no error message.
                        if (importLine != null && importLine.Count == 13 &&
                            document.AlarmNotification.AlarmNotificationItems.FirstOrDefault(x => x.Alias == importLine.GetElement(0)) == null)
                        {
                            // Field 1 is copied as text into IsEnabled, while fields 2 to 11 are
                            // read as booleans.
                            var alarmnotificationData = new AlarmNotificationItem
                            {
                                Alias = importLine.GetElement(0),
                                IsEnabled = importLine.GetElement(1),
                                IsLoLo = importLine.GetElementBool(2),
                                IsLo = importLine.GetElementBool(3),
                                IsHi = importLine.GetElementBool(4),
                                IsHiHi = importLine.GetElementBool(5),
                                IsDeviation = importLine.GetElementBool(6),
                                IsFreeze = importLine.GetElementBool(7),
                                IsWatchDog = importLine.GetElementBool(8),
                                IsEnumeration = importLine.GetElementBool(9),
                                IsTrue = importLine.GetElementBool(10),
                                IsFalse = importLine.GetElementBool(11)
                            };

                            #region EXTRA OPTIONS

                            // Field 12 lists entries separated by '|', each in the form
                            // type&number. For example, "a&2||b&x|c" gives only
                            // NotificationItem("a", 2): the empty entry, "b&x" (not an integer)
                            // and "c" (no '&') are skipped.
                            var notificationElements = importLine.GetElement(12).Split('|');
                            for (var cont = 0; cont < notificationElements.Length; cont++)
                            {
                                var element = notificationElements[cont];
                                if (string.IsNullOrEmpty(element)) continue;
                                var notificationData = element.Split('&');
                                // Entries with no '&' are skipped, and any parts after the second
                                // one are ignored.
                                if (notificationData.Length <= 1) continue;
                                var type1 = notificationData[0];
                                if (!int.TryParse(notificationData[1], out var type2)) continue;

                                var notification = new NotificationItem(type1, type2);
                                alarmnotificationData.NotificationItems.Add(notification);
                            }

                            #endregion

                            // IF THE NEW ALARM NOTIFICATION DOESNT EXIST, WE ADD IT TO THE LIST
                            document.AlarmNotification.AlarmNotificationItems.Add(alarmnotificationData);
                            elementsNotificationTime++;
                        }
                    }

                    line = sr.ReadLine();
                    lineNumber++;
                }

                // The step is reached both at the end of the file and after a break caused by an
                // error, so the undo step is always closed on this path. compoundOpen is cleared
                // first so the catch does not end the step a second time if EndCompoundDo throws.
                sr.Close();
                compoundOpen = false;
                undoHistory.EndCompoundDo();

                // Both branches mark the document dirty, but a trailing empty tag is only ensured
                // when tags were added.
                if (elementsTime > 0)
                {
                    EnsureTrailingEmptyTag();
                    Document.IsDirty = true;
                }
                else if (elementsNotificationTime > 0)
                {
                    Document.IsDirty = true;
                }

                // The error is reported after the undo step closes, so items added before a header
                // error are kept and can be undone as one step.
                if (errorImport != null)
                {
                    var messageBoxText = string.Format(ConfigSuite.Internationalization.StringTable.Import_Failed,
                        dlg.FileName.Split('\\').Last(), errorImport);
                    CustomMessageBox.Show(messageBoxText, ConfigSuite.Internationalization.StringTable.Import_ErrorCaption,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                        new Kernel.Messages.MessageData(messageBoxText + errorDetail, Document.Name, null, Document.Path));
                }
            }
            catch (Exception e)
            {
                // Ends the compound step if the exception happened after it was opened, so a
                // half-finished import still forms one undo step.
                if (compoundOpen)
                {
                    compoundOpen = false;
                    undoHistory.EndCompoundDo();
                }
                CustomMessageBox.Show(
                    $"{ ConfigSuite.Internationalization.StringTable.Import_ErrorMessage} { e.Message}",
                    ConfigSuite.Internationalization.StringTable.Import_ErrorCaption, MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // Unlike the header and version error log, this entry also carries the exception.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new Kernel.Messages.MessageData($"{ConfigSuite.Internationalization.StringTable.Import_ErrorMessage} { e.Message}", Document.Name, e));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object after Dispose(true) has
            // run.
            GC.SuppressFinalize(this);
        }
    }
}
