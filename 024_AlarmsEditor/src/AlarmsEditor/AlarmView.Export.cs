using System;
using System.IO;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers.DataVirtualization;
using AlarmsEditor.Controls;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace AlarmsEditor
{
    public partial class AlarmView
    {
        /// <summary>
        /// Writes the view's alarms to a CSV file in the form ImportAlarm reads: line 0 the version,
        /// line 1 the storage type and connection, line 2 the column names, then one alarm a line:
        /// never-delete flag, days, tag and flags (the flag names joined by "-" when the column
        /// separator is "|", else by "|").
        /// </summary>
        private void ExportAlarm()
        {
            try
            {
                string sep = ProjectSettingsHandler.ExportSeparator;
                string fieldSeparator = sep == "|" ? "-" : "|";

                var dialog = new SaveFileDialog();
                dialog.Filter = StringTable.ImportExport_BrowseFilter + "|*.csv";
                dialog.InitialDirectory = Paths.AlarmsPath;

                if (dialog.ShowDialog() != true)
                    return;

                using (var writer = new StreamWriter(new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write)))
                {
                    writer.WriteLine("Version" + sep + ConfigSuite.Configuration.Version.JalleTixVersion);
                    if (document.AlarmType == 1)
                        writer.WriteLine(StringTable.History_Database + sep + document.DatabaseConnection);
                    else
                        writer.WriteLine(StringTable.History_Owner);
                    writer.WriteLine("NeverDeleteHistory" + sep + "Days" + sep + "Tag" + sep + "Fields");

                    foreach (DataWrapper<AlarmItemWrapper> row in Items)
                    {
                        if (row == null || row.Data == null || string.IsNullOrEmpty(row.Data.Tag))
                            continue;

                        AlarmItem item = row.Data.Item;
                        writer.WriteLine(item.NeverDeleteHistory.ToString() + sep + item.Days.ToString() + sep + item.Tag + sep +
                            item.Fields.ToString().Replace(", ", fieldSeparator));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Warning, new MessageData(String.Format(StringTable.Export_Message, ex.Message), Document.Name, ex));
            }
        }
    }
}
