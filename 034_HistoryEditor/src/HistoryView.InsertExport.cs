/*
 * Adds history rows, checks whether the history table may be saved, and writes every row to a CSV
 * file. A new row starts from the document's default item and is hooked to the property-change
 * handlers so that later edits are tracked. Each insert marks the document dirty and pushes an
 * undo step. Save checks stop at the first failing rule, which shows one warning and logs it.
 * Export failures are only logged.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers.Dialogs;

namespace HistoryEditor
{
    /// <summary>
    /// Lógica de interacción para HistoryView.xaml
    /// </summary>
    public partial class HistoryView : ScrollViewer
    {
        /// <summary>
        /// Returns true with no checks when there are no items, or when the only item has an empty
        /// tag name. Otherwise the conflict checks run in order and the first one that fails
        /// decides the message.
        /// </summary>
        public bool CanSave()
        {
            if (historyItems != null)
            {
                if (historyItems.Count > 0)
                {
                    if (historyItems.Count == 1)
                    {
                        if (string.IsNullOrEmpty(historyItems[0].TagName))
                            return true;
                    }

                    // A table-name conflict is reported before any tag conflict.
                    if (HasSameTableConflict)
                    {
                        CustomMessageBox.Show(StringTable.HistoryView_DuplicatedTableName, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(StringTable.HistoryView_DuplicatedTags, Document.FullNameDocument, Document.GetEditorReference()));
                        return false;
                    }

                    // A true IsDirty blocks saving and shows the duplicated-tags warning.
                    if (IsDirty)
                    {
                        CustomMessageBox.Show(StringTable.HistoryView_DuplicatedTags, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(StringTable.HistoryView_DuplicatedTags, Document.FullNameDocument, Document.GetEditorReference()));
                        return false;
                    }

                    if (HasTagConflict)
                    {
                        CustomMessageBox.Show(StringTable.Hist_Error_SameName, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(StringTable.Hist_Error_SameName, Document.FullNameDocument, Document.GetEditorReference()));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the part after the last slash, so "a/b/c" gives "c". Text with no slash is
        /// returned whole. The argument must be a string or the cast throws.
        /// </summary>
        private static string GetLastPathSegment(object c)
        {
            if (((string)c).Contains('/')) return ((string)c).Split('/').Last();
            return (string)c;
        }

        private void InsertHistory()
        {
            if (historyItems == null)
                historyItems = new ObservableCollection<HistoryItem>();

            HistoryItem nItem = new HistoryItem();
            nItem.IsNew = true;

            // Every setting is copied from the document's default item except SaveToDisk, which is
            // always true for new rows.
            nItem.DatabaseConnection = Document.DefaultItem.DatabaseConnection;
            nItem.DaysToKeep = Document.DefaultItem.DaysToKeep;
            nItem.IsOnTagChanged = Document.DefaultItem.IsOnTagChanged;
            nItem.IsTimeFrequency = Document.DefaultItem.IsTimeFrequency;
            nItem.IsTrigger = Document.DefaultItem.IsTrigger;
            nItem.NeverDeleteHistory = Document.DefaultItem.NeverDeleteHistory;
            nItem.SaveToDisk = true;
            nItem.SaveTrigger = Document.DefaultItem.SaveTrigger;
            nItem.TimeFrequency = Document.DefaultItem.TimeFrequency;
            nItem.HistoryType = Document.DefaultItem.HistoryType;

            // Handlers are registered before the row is added, so the first edit is already
            // tracked.
            nItem.RegisterOnPropertyChanged(HandlePropertyChanged);
            nItem.RegisterOnPropertyChanging(OnPropertyChanging);

            HistoryItems.Add(nItem);
            Document.IsDirty = true;
            // The undo step records the grid's index in gridItemList together with the new item,
            // so undo can find the row.
            undoHistory.Do(new UndoCommands.InsertItemMemento(gridItemList.IndexOf(dgHistoryItems), nItem));
        }

        /// <summary>
        /// Unlike InsertHistory, this neither marks the document dirty nor records an undo step.
        /// The newItem flag is set only after the item is in the collection.
        /// </summary>
        private void AttachHistoryItem(HistoryItem item, bool newItem)
        {
            historyItems.Add(item);
            item.IsNew = newItem;
            item.RegisterOnPropertyChanged(HandlePropertyChanged);
            item.RegisterOnPropertyChanging(OnPropertyChanging);
        }

        private void ExportHistory()
        {
            FileDialog sfd = null;
            bool? result;
            string sep;
            try
            {
                // The column separator comes from the project settings, so the CSV layout follows
                // that setting.
                sep = ProjectSettingsHandler.ExportSeparator;
                sfd = new SaveFileDialog();
                sfd.InitialDirectory = Paths.HistoryPath;
                sfd.Filter = String.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                result = sfd.ShowDialog();

                // Cancelling the dialog leaves any existing file untouched. Confirming overwrites
                // it because of FileMode.Create.
                if (result != true)
                    return;

                StreamWriter sw = new StreamWriter(new FileStream(sfd.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write));
                sw.WriteLine("Quamelin Smartview version" + sep  + ConfigSuite.Configuration.Version.JalleTixVersion);
                // The header has 18 columns in the same order as the values in each row below.
                sw.WriteLine("TagName" + sep + "NeverDeleteHistory" + sep + "SaveToDisk" + sep + "DaysToKeep" + sep + "IsOnTagChanged" + sep +
                    "IsTimeFrequency" + sep + "IsTrigger" + sep + "TagChangeDeadBand" + sep + "SaveTrigger" + sep + "TimeFrequency" + sep + "EnableSave" +
                    sep + "Type" + sep + "Connection Item" + sep + "Timespan Formatted Type" + sep + "Timespan Format" + sep +
                    "Table Type" + sep + "Table Name" + sep + "Store Quality");

                foreach (HistoryItem item in document.Items)
                {
                    // SaveTrigger, EnableSave, table type, table name and store quality come from
                    // the document rather than the item, so they repeat on every row.
                    sw.WriteLine(item.TagName + sep + item.NeverDeleteHistory.ToString() + sep +
                                        item.SaveToDisk.ToString() + sep + item.DaysToKeep.ToString() + sep + item.IsOnTagChanged.ToString() + sep +
                                        item.IsTimeFrequency.ToString() + sep + item.IsTrigger.ToString() + sep + item.TagChangeDeadBand.ToString() + sep + document.Trigger + sep + item.TimeFrequency + sep + document.Enable + sep +
                                        item.HistoryType.ToString() + sep + item.DatabaseConnection + sep + item.TsFormatTypeIndex.ToString() + sep + item.TsFormatIndex.ToString() + sep + document.TableType.ToString() + sep + document.TableName + sep + document.StoreQuality.ToString());
                }

                sw.Close();

            }
            catch (Exception ex)
            {
                // Errors are only logged as warnings with the exception attached, and no dialog is
                // shown to the user.
                MessageData msgData = new MessageData(String.Format(StringTable.Export_Message, ex.Message), Document.Name, ex);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, msgData);
            }
        }
    }
}
