/*
 * Writes the tag group and its alarm notification settings to a CSV file the user picks, and
 * removes the tag rows selected in the grid after the user confirms. Export writes a version line,
 * the tag names, a blank line, a column header, and then one row per alarm notification item. The
 * last field of each row packs that item's notification entries. DeleteGroups collects the
 * selected rows from dgTags and stops if a text box in any of them has focus. It then calls
 * RemoveTagItem for each row between BeginCompoundDo and EndCompoundDo on undoHistory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Memento;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers;
using WPFHelpers.Controls;
using LogLevel =  ConfigSuite.ProjectSettings.LogLevel;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace TagsGroupEditor
{
    public partial class TagsGroupView : INotifyPropertyChanged
    {
        #region Commands

        private void Export()
        {
            try
            {
                // The separator from project settings goes between every field of the version
                // line, the header and the alarm rows.
                var separator = ProjectSettingsHandler.ExportSeparator;
                var dialog = new SaveFileDialog
                    {
                        InitialDirectory = Paths.TagsGroupPath,
                        Filter = $@"{StringTable.ImportExport_BrowseFilter}|*.csv"
                    };

                // ShowDialog returns a nullable bool, so cancelling or a null result both end the
                // method without writing anything.
                if (dialog.ShowDialog() != true)
                    return;
                // FileMode.Create overwrites any existing file with the chosen name.
                var streamWriter = new StreamWriter(new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write));
                streamWriter.WriteLine("Quamelin Smartview version" + separator + ConfigSuite.Configuration.Version.JalleTixVersion);
                streamWriter.WriteLine("Tag Name");
                foreach (var groupsTagse in GroupTags)
                {
                    // Items with a null or empty TagName are left out, so only named tags are
                    // listed.
                    if (string.IsNullOrEmpty(groupsTagse.TagName))
                        continue;
                    streamWriter.WriteLine(groupsTagse.TagName);
                }
                streamWriter.WriteLine("");
                // Thirteen header columns, one for each field written into every alarm row below.
                streamWriter.WriteLine("Alias" + separator + "IsEnabled" + separator + "LoLo" + separator + "Lo" + separator + "Hi" + separator + "HiHi" + separator + "Deviation" + separator + "Freeze" + separator + "WatchDog" + separator + "WatchDog" + separator + "True" + separator + "False" + separator + "Email/WhatsApp");
                foreach (var alarmNotificationItem in document.AlarmNotification.AlarmNotificationItems)
                {
                    // Booleans are written through ToString as True or False. The trailing
                    // separator opens the last column for the notification list.
                    var stringToWite = alarmNotificationItem.Alias + separator + alarmNotificationItem.IsEnabled + separator + alarmNotificationItem.IsLoLo.ToString() + separator + alarmNotificationItem.IsLo.ToString() + separator + alarmNotificationItem.IsHi.ToString() + separator + alarmNotificationItem.IsHiHi.ToString() + separator + alarmNotificationItem.IsDeviation.ToString() + separator + alarmNotificationItem.IsFreeze.ToString() + separator + alarmNotificationItem.IsWatchDog.ToString() + separator + alarmNotificationItem.IsEnumeration.ToString() + separator + alarmNotificationItem.IsTrue.ToString() + separator + alarmNotificationItem.IsFalse.ToString() + separator;
                    bool first = true;
                    foreach (var notificationItem in alarmNotificationItem.NotificationItems)
                    {
                        // For entries with aliases a and b, this gives "a&X|b&Y", where X and Y
                        // are the NotificationType names. An empty list leaves the last column
                        // empty.
                        stringToWite += (!first ? "|" : "") + notificationItem.Alias + "&" + notificationItem.NotificationType.ToString();
                        first = false;
                    }
                    streamWriter.WriteLine(stringToWite);
                }
                streamWriter.Close();
            }
            catch (Exception ex)
            {
                // Failures are logged with the import error text and are not rethrown.
                var message = new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), Document.Name, ex);
                Logger.Log(LogLevel.MessageSeverity.Error, message);
            }
        }

        private void DeleteGroups()
        {
            var tagItemsToDelete = new List<TagsGroupItem>();
            foreach (var cellInfo in dgTags.SelectedCells)
            {
                // SelectedCells has one entry per selected cell, so a row can appear several
                // times. The Contains check below keeps each row only once.
                if (cellInfo.Item is not TagsGroupItem item)
                    continue;

                if (tagItemsToDelete.Contains(item))
                    continue;

                if (string.IsNullOrEmpty(item.TagName))
                    continue;

                tagItemsToDelete.Add(item);
            }

            bool isEditing = false;
            foreach (var tagItem in tagItemsToDelete)
            {
                if (tagItem == null || string.IsNullOrEmpty(tagItem.TagName))
                    continue;

                // Rows with no generated container, or a container of another type, are skipped.
                if (dgTags.ItemContainerGenerator.ContainerFromItem(tagItem) is not DataGridRowFix itemRow)
                    continue;
                var phiGridTextBoxes = WPFHelper.FindAllVisualChild<PhiTextBox>(itemRow);
                for (var i = 0; i < phiGridTextBoxes.Count; i++)
                {
                    // If any PhiTextBox in any selected row has focus, the method returns without
                    // asking or deleting.
                    isEditing |= phiGridTextBoxes[i].IsFocused;
                }
            }

            if (isEditing)
                return;

            // One row gets the singular prompt, and any other count gets the plural one. Any
            // answer but Yes cancels.
            if (MockHelper.Mock.notification.Show(tagItemsToDelete.Count == 1
                    ? StringTable.RecipeView_ConfirmRemoveOne_Text
                    : StringTable.RecipeView_ConfirmRemove_Text, StringTable.Question,
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // Every removal in the loop happens inside this compound begun on undoHistory.
            undoHistory.BeginCompoundDo();
            using var tagsGroupItem1 = tagItemsToDelete.GetEnumerator();
            while (tagsGroupItem1.MoveNext())
            {
                var currentTag = tagsGroupItem1.Current;
                RemoveTagItem(currentTag, true);
            }

            // Closes the compound once all selected rows have been removed.
            undoHistory.EndCompoundDo();
        }
        #endregion
    }
}
