/*
 * Imports history items from a CSV file chosen in a file dialog, and shows the dialog again after
 * each attempt until the user cancels. The first line is checked for a supported file version and
 * the second line is skipped. Each later line is parsed into a HistoryItem by ParseHistoryItem and
 * attached to the view, either as a new item or as a replacement for a same-tag item when the user
 * allows overwriting. Attached items are collected by tag and then replayed as InsertItemMemento
 * commands inside one compound undo step, so the whole import undoes as a unit. The isFilling flag
 * is set while rows are read and cleared at the end of a completed import.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;

namespace HistoryEditor
{
  /// <summary>
  /// Interaction logic for HistoryView.xaml
  /// </summary>
  public partial class HistoryView : ScrollViewer
  {
    /// <summary>
    /// This function will import a history from a history csv file
    /// </summary>
    private void ImportHistory()
    {
      // The loop ends only when the file dialog is cancelled. After each import attempt, whether
      // it succeeds or fails, ValidateItem runs and the dialog opens again.
      do
      {
        try // try to import
        {
          // Only the first character of the configured separator is used to split lines.
          string separator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;

          HistoryItem lastAdded = null;
          bool overwrite = false, confirm, importSettings;
          string line;

          int index = 0;
          string path = "", tempstr = "";
          StringLine mainArray;
          StringLine columns;
          MessageData wrongItems = null;

          Microsoft.Win32.FileDialog ofd = new Microsoft.Win32.OpenFileDialog();

          ofd.Filter = String.Format(ConfigSuite.Internationalization.StringTable.ImportExport_BrowseFilter + "|*.csv");
          ofd.InitialDirectory = Paths.HistoryPath;
          confirm = ofd.ShowDialog() == true;

          if (confirm)
          {
            // importSettings decides whether document settings are read from the first data line
            // and whether the last item's values are copied to the default item afterwards.
            importSettings = CustomMessageBox.Show(Window.GetWindow(this), StringTable.ImportHistory_Confirm, StringTable.ImportHistory_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            // Opened here so that every InsertItemMemento below joins one compound undo step; the
            // outer catch closes it if the import fails.
            undoHistory.BeginCompoundDo();

            // Maps each tag to a two-element list holding an int position and the imported
            // HistoryItem, which are cast back when the undo commands are built. Keying by tag
            // keeps one entry per tag when an overwrite replaces it.
            var dictionary = new Dictionary<string, List<object>>();

            using (StreamReader file = new StreamReader(new FileStream(ofd.FileName, FileMode.Open, FileAccess.Read)))
            {
              isFilling = true;

              // A trailing item with an empty TagName is removed before any rows are attached.
              if (HistoryItems.Count > 0 && string.IsNullOrEmpty(HistoryItems[HistoryItems.Count - 1].TagName))
                HistoryItems.RemoveAt(HistoryItems.Count - 1);

              // With Yes, a row whose tag matches an existing item replaces that item; with No,
              // such rows are skipped.
              overwrite = CustomMessageBox.Show(StringTable.HistView_ImportExport_OkImportMessage, "Alarms", MessageBoxButton.YesNo) == MessageBoxResult.Yes;

              line = file.ReadLine();
              index = 0;
              // Reading stops at end of file or at the first empty line. index counts lines from
              // 0, including the two header lines.
              while (!string.IsNullOrEmpty(line))
              {
                if (index == 0)
                {
                  // check import file version
                  mainArray = new StringLine(line, separator[0]);
                  ConfigSuite.Configuration.Version version = new ConfigSuite.Configuration.Version();
                  // Element 1 of the first line holds the file version. A rejected version stops
                  // the loop before any item is read, and tempstr adds the version reason to the
                  // failure message logged below.
                  if (!version.CanImportFile(mainArray.GetElement(1)))
                  {
                    line = null;
                    tempstr = ". " + StringTable.ImportFailed_Version;
                  }
                  else
                    line = file.ReadLine();
                }
                else if (index == 1)
                {
                  // The second line carries no item data and is skipped.
                  line = file.ReadLine();
                }
                else
                {
                  columns = new StringLine(line, separator[0]);
                  // Lines with fewer than 11 or more than 18 columns are skipped without logging.
                  if (columns.Count < 11 || columns.Count > 18)
                  {
                    line = file.ReadLine();
                  }
                  else
                  {
                    try
                    {
                      ImportRow row = new ImportRow();
                      row.ReferenceItem = ParseHistoryItem(columns, Document, importSettings);
                      if (row.ReferenceItem != null)
                      {
                        // Document-level settings come only from the first data line (index 2),
                        // and only when that line parses to an item.
                        if (index == 2 && importSettings)
                        {
                          string enableExpression, tableType, tableName, storeQuality;
                          document.Trigger = row.ReferenceItem.SaveTrigger;
                          // Column positions depend on the row width. Under 14 columns, the enable
                          // expression is at 8 and the table fields are at 13 to 15; otherwise
                          // they are at 10 and 15 to 17.
                          if (columns.Count < 14)
                          {
                            enableExpression = columns.GetElement(8);
                            tableType = columns.GetElement(13);
                            tableName = columns.GetElement(14);
                            storeQuality = columns.GetElement(15);
                          }
                          else
                          {
                            enableExpression = columns.GetElement(10);
                            tableType = columns.GetElement(15);
                            tableName = columns.GetElement(16);
                            storeQuality = columns.GetElement(17);
                          }
                          // An empty expression falls back to TRUE, an empty or non-numeric table
                          // type becomes 0, and an unparsable quality flag becomes false.
                          EnableControl.BCExpression = string.IsNullOrEmpty(enableExpression) ? "TRUE" : enableExpression;
                          int type;
                          document.TableType = !string.IsNullOrEmpty(tableType) && int.TryParse(tableType, out type) ? type : 0;
                          document.TableName = tableName;
                          bool quality;
                          document.StoreQuality = bool.TryParse(storeQuality, out quality) ? quality : false;
                        }

                        HistoryItem existing = historyItems.FirstOrDefault(row.MatchesTag);
                        if (existing != null)
                        {
                          if (overwrite)
                          {
                            historyItems.Remove(existing);
                            AttachHistoryItem(row.ReferenceItem, true);
                            if (dictionary.ContainsKey(row.ReferenceItem.Tag))
                              dictionary.Remove(row.ReferenceItem.Tag);
                            // Any earlier entry for the same tag is removed first, because
                            // Dictionary.Add throws on a duplicate key.
                            dictionary.Add(row.ReferenceItem.Tag, new List<object> { gridItemList.IndexOf(dgHistoryItems), row.ReferenceItem });
                          }
                        }
                        else
                        {
                          AttachHistoryItem(row.ReferenceItem, true);
                          dictionary.Add(row.ReferenceItem.Tag, new List<object> { gridItemList.IndexOf(dgHistoryItems), row.ReferenceItem });
                        }
                      }
                    }
                    catch (Exception ex)
                    {
                      // A failing line is logged with its zero-based line index, and the import
                      // continues with the next line.
                      Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(String.Format(StringTable.Import_LineErrorMessage, index, ex.Message), Document.Name, ex));
                    }
                    line = file.ReadLine();
                  }
                }
                index++;
              }
            }

            // Each collected item becomes an undoable insert. An empty dictionary means nothing
            // was imported, so a failure is logged instead.
            if (dictionary.Count > 0)
            {
              var enumerator = dictionary.GetEnumerator();
              while (enumerator.MoveNext())
              {
                var item = enumerator.Current;
                var pair = item.Value;
                undoHistory.Do(new UndoCommands.InsertItemMemento((int)pair[0], (HistoryItem)pair[1]));
              }

              Document.IsDirty = true;
              Logger.Log(LogLevel.MessageSeverity.Info, new MessageData(StringTable.Import_FinishMessage, Document.Name));
            }
            else
            {
              // Only the part of the path after the last backslash goes into the failure message.
              path = ofd.FileName.Split('\\').Last();
              wrongItems = new MessageData(String.Format(StringTable.History_ImportFail, path) + tempstr, Document.Name, null, Document.Path);
              Logger.Log(LogLevel.MessageSeverity.Error, wrongItems);
            }

            if (importSettings && historyItems.Count > 0)
            {
              // The last item in the list, whether it was imported or already present, supplies
              // the new default item's settings.
              lastAdded = historyItems.Last();
              if (lastAdded != null)
              {
                Document.DefaultItem.HistoryType = lastAdded.HistoryType;
                Document.DefaultItem.DatabaseConnection = lastAdded.DatabaseConnection;
                Document.DefaultItem.TsFormatIndex = lastAdded.TsFormatIndex;
                Document.DefaultItem.TsFormatTypeIndex = lastAdded.TsFormatTypeIndex;
                Document.DefaultItem.SaveTrigger = lastAdded.SaveTrigger;

                Document.DefaultItem.IsTrigger = lastAdded.IsTrigger;
                Document.DefaultItem.IsTimeFrequency = lastAdded.IsTimeFrequency;
                Document.DefaultItem.TimeFrequency = lastAdded.TimeFrequency;
                Document.DefaultItem.IsOnTagChanged = lastAdded.IsOnTagChanged;
                Document.DefaultItem.DaysToKeep = lastAdded.DaysToKeep;
                Document.DefaultItem.NeverDeleteHistory = lastAdded.NeverDeleteHistory;
              }
            }

            Document.UpdateItems(false);
            undoHistory.EndCompoundDo();
            isFilling = false;
          }
          else
            break;
        }
        catch (Exception _e)
        {
          MessageData message = new MessageData(String.Format(StringTable.Import_ErrorMessage, _e.Message), Document.Name, _e);
          Logger.Log(LogLevel.MessageSeverity.Error, message);
          // The compound step is closed only if it is still open, because the failure may occur
          // before BeginCompoundDo or after EndCompoundDo.
          if (undoHistory.IsCompoundindDo)
            undoHistory.EndCompoundDo();
        }
        ValidateItem(null);
      }
      while (true);
    }
  }
}
