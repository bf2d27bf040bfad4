/*
 * Imports alarm rows from a delimited file into this view's document as one undoable compound
 * step. ImportAlarm reads the file line by line. The first line carries a version that is checked
 * by CanImportFile, the second sets the alarm-type and connection combo boxes, the third is
 * skipped, and later four-element rows become AlarmItems. A row whose tag is new to both the
 * document and the file is inserted with its own memento. A clashing tag is either skipped or,
 * when the user accepted overwriting, merged into the existing view entry. The toOverWrite field
 * and undoHistory are shared with the rest of the view.
 */
using AlarmsEditor.Controls;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Memento;
using InsertAlarmMementos;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;
using AlarmFields = Kernel.Alarm.AlarmFields;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace AlarmsEditor
{
    public partial class AlarmView
    {
        /// <summary>
        /// Exceptions from the dialog, the file or undo history are caught below and logged, so
        /// none reach the caller.
        /// </summary>
        private void ImportAlarm()
        {
            try
            {
                string seprator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.ExportSeparator;
                // The flag list in the last column uses whichever of '|' and '-' is not the row
                // separator. With separator ';' a value reads like 'Hi|LoLo'; with separator '|'
                // it reads 'Hi-LoLo'.
                string fieldSeparator = seprator == "|" ? "-" : "|";

                string line;
                int importnumber = 0;
                string error = "";

                var dialog = new OpenFileDialog();
                // The localized description and the *.csv pattern are joined into the dialog's
                // description|pattern filter pair.
                dialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv", Array.Empty<object>());
                dialog.InitialDirectory = Paths.AlarmsPath;

                bool? result = dialog.ShowDialog();
                // Cancelling or closing the dialog gives false or null and returns here, before
                // any undo step is opened and without reaching NotifyViewChanged.
                if (!result.GetValueOrDefault())
                    return;

                // All inserts and edits from this file are grouped, so one undo reverts the whole
                // import. Every path after this point closes the group, including the outer catch.
                undoHistory.BeginCompoundDo();

                StreamReader reader = new StreamReader(new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read));
                line = reader.ReadLine();

                bool imported = false;
                importnumber = 0;
                error = "";

                // The overwrite choice is asked once for the whole file, before any row is
                // checked. It is kept in the view's toOverWrite field after the import ends.
                if (CustomMessageBox.Show(StringTable.AlarmView_ImportExport_OkImportMessage, "Alarms", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    toOverWrite = true;
                }
                else
                {
                    toOverWrite = false;
                }

                // updatedTags limits RecordAlarmChange to one call per tag. alarmItemsInFile holds
                // the upper-cased tags inserted from this file, so a later row repeating one, in
                // any case, counts as a clash.
                var updatedTags = new List<string>();
                var alarmItemsInFile = new List<string>();

                while (line != null)
                {
                    // importnumber is the zero-based index of the current line, and it also
                    // appears in per-row error messages.
                    if (importnumber == 0)
                    {
                        var fileline = new StringLine(line, seprator[0]);

                        // If the version in the header's second element is rejected, setting line
                        // to null ends the loop at once. Nothing is imported, and the error text
                        // is appended to the failure message.
                        if (new ConfigSuite.Configuration.Version().CanImportFile(fileline.GetElement(1)))
                        {
                            line = reader.ReadLine();
                            importnumber++;
                        }
                        else
                        {
                            line = null;
                            error = ". " + StringTable.ImportFailed_Version;
                        }

                        continue;
                    }

                    // Owner history or 'empty' select type index 0 and clear the connection.
                    // Database history selects index 1 and the connection named in element 1. Any
                    // other value clears both. IndexOf gives -1 for an unknown connection name,
                    // which also clears it.
                    if (importnumber == 1)
                    {
                        var typeLine = new StringLine(line, seprator[0]);
                        var type = typeLine.GetElement(0);

                        if (type == ConfigSuite.Internationalization.StringTable.History_Owner)
                        {
                            cbAlarmType.SelectedIndex = 0;
                            cbConnItem.SelectedIndex = -1;
                        }
                        else if (type == "empty")
                        {
                            cbAlarmType.SelectedIndex = 0;
                            cbConnItem.SelectedIndex = -1;
                        }
                        else if (type == ConfigSuite.Internationalization.StringTable.History_Database)
                        {
                            cbAlarmType.SelectedIndex = 1;

                            var itemValue = typeLine.GetElement(1) ?? "";
                            var itemIndex = cbConnItem.Items.IndexOf(itemValue);

                            cbConnItem.SelectedIndex = itemIndex;
                        }
                        else
                        {
                            cbAlarmType.SelectedIndex = -1;
                            cbConnItem.SelectedIndex = -1;
                        }
                    }

                    // The third line is skipped without being parsed.
                    if (importnumber == 2)
                    {
                        line = reader.ReadLine();
                        importnumber++;
                        continue;
                    }

                    // The first empty line ends the import, and any rows after it are ignored.
                    if (string.IsNullOrEmpty(line))
                    {
                        line = null;
                        continue;
                    }

                    StringLine linesplit = new StringLine(line, seprator[0]);

                    // Rows that don't split into exactly four elements are passed over without a
                    // log entry.
                    if (linesplit.Count == 4)
                    {
                        // A parse failure in one row is logged with its line index, and the loop
                        // moves on to the next line.
                        try
                        {
                            bool neverDeleteHistory = bool.Parse(linesplit.GetElement(0));
                            int days = int.Parse(linesplit.GetElement(1));
                            var tag = linesplit.GetElement(2);
                            // Enum.Parse accepts a comma-separated list of flag names. So
                            // 'Hi|LoLo' with field separator '|' becomes 'Hi, LoLo' and parses to
                            // Hi combined with LoLo. An unknown name throws and is caught below.
                            AlarmFields fields = (AlarmFields)Enum.Parse(typeof(AlarmFields), linesplit.GetElement(3).Replace(fieldSeparator, ", "));

                            AlarmItem lineitem = new AlarmItem();

                            lineitem.NeverDeleteHistory = neverDeleteHistory;
                            lineitem.Days = days;
                            lineitem.Tag = tag;
                            lineitem.Fields = fields;

                            if (lineitem.Tag != null)
                            {
                                bool cancel = false;

                                // Tags are compared case-insensitively through ToUpper, so 'tank1'
                                // clashes with an existing 'TANK1'.
                                foreach (AlarmItem item in (Document as ADocument).Alarms)
                                {
                                    if (item.Tag == null)
                                    {
                                        continue;
                                    }

                                    if (!(item.Tag.ToUpper() == lineitem.Tag.ToUpper()))
                                    {
                                        continue;
                                    }

                                    cancel = true;
                                    break;
                                }

                                if (alarmItemsInFile.Contains(lineitem.Tag.ToUpper()))
                                {
                                    cancel = true;
                                }

                                if (!cancel)
                                {
                                    // Only a newly inserted tag is added to alarmItemsInFile. A
                                    // later row with an overwritten tag still clashes through the
                                    // document's alarms.
                                    Insert(lineitem);
                                    imported = true;
                                    alarmItemsInFile.Add(lineitem.Tag.ToUpper());
                                    // Each insert pushes its own memento inside the compound step.
                                    undoHistory.Do(new ArrayListMemento());
                                }
                                else if (toOverWrite)
                                {
                                    // Items is copied into a plain list first, so entries can be
                                    // removed from Items while the copy is being enumerated.
                                    var alarmWrappers = new List<object>();
                                    alarmWrappers.AddRange(Items.Cast<object>());

                                    // When several view entries share the tag, all but the last
                                    // are removed and the last is updated. With three matches,
                                    // itemNumberInAlarmView goes 0 then 1 while two are removed,
                                    // and the third falls through to the update.
                                    int numberOfAlarmsInThisAlarmView = alarmWrappers.Count(x => x is DataWrapper<AlarmItemWrapper> && ((DataWrapper<AlarmItemWrapper>)x).Data.Item.Tag != null && ((DataWrapper<AlarmItemWrapper>)x).Data.Item.Tag.ToUpper() == lineitem.Tag.ToUpper());
                                    int itemNumberInAlarmView = 0;

                                    foreach (DataWrapper<AlarmItemWrapper> aiw in alarmWrappers.Where(x => x is DataWrapper<AlarmItemWrapper> && ((DataWrapper<AlarmItemWrapper>)x).Data.Item.Tag != null && ((DataWrapper<AlarmItemWrapper>)x).Data.Item.Tag.ToUpper() == lineitem.Tag.ToUpper()))
                                    {
                                        if (itemNumberInAlarmView < numberOfAlarmsInThisAlarmView - 1)
                                        {
                                            itemNumberInAlarmView++;
                                            Items.Remove(aiw);
                                            continue;
                                        }

                                        // The existing wrapper is recorded for undo before its
                                        // first change. updatedTags compares tags as written, not
                                        // upper-cased.
                                        if (!updatedTags.Contains(lineitem.Tag))
                                        {
                                            updatedTags.Add(lineitem.Tag);
                                            RecordAlarmChange(aiw.Data);
                                        }

                                        // Each of the nine named flags below is set when its name
                                        // appears in the parsed value's text, and cleared
                                        // otherwise. For Hi plus LoLo, ToString gives 'Hi, LoLo',
                                        // so Hi and LoLo are set and HiHi, Lo, Deviation, Freeze,
                                        // WatchDog, True and False are cleared. Any bits outside
                                        // these names keep their current value.
                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("Hi"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.Hi;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.Hi;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("HiHi"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.HiHi;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.HiHi;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("Lo"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.Lo;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.Lo;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("LoLo"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.LoLo;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.LoLo;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("Deviation"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.Deviation;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.Deviation;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("Freeze"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.Freeze;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.Freeze;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("WatchDog"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.WatchDog;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.WatchDog;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("True"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.True;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.True;
                                        }

                                        fields = lineitem.Fields;
                                        if (Array.ConvertAll(fields.ToString().Split(','), x => x.Trim()).Contains("False"))
                                        {
                                            aiw.Data.Fields |= AlarmFields.False;
                                        }
                                        else
                                        {
                                            aiw.Data.Fields &= ~AlarmFields.False;
                                        }

                                        // The remaining values are copied from the parsed row
                                        // object. The entry's tag keeps the spelling it already
                                        // had.
                                        aiw.Data.Item.NeverDeleteHistory = lineitem.NeverDeleteHistory;
                                        aiw.Data.Item.Days = lineitem.Days;
                                        aiw.Data.Item.TagDescription = lineitem.TagDescription;
                                        imported = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(MessageSeverity.error, new MessageData(string.Format(StringTable.Import_LineErrorMessage, importnumber, ex.Message), Document.Name, ex));
                        }
                    }

                    // Every line that does not continue earlier advances here, including the type
                    // line once its combo boxes are set.
                    line = reader.ReadLine();
                    importnumber++;
                }

                reader.Dispose();

                // The document is marked dirty only when at least one row was inserted or
                // overwritten. The compound step is closed either way.
                if (imported)
                {
                    Document.IsDirty = true;
                    undoHistory.EndCompoundDo();
                    Logger.Log(MessageSeverity.info, new MessageData(StringTable.Import_FinishMessage, Document.Name));
                }
                else
                {
                    undoHistory.EndCompoundDo();
                    // Only the part after the last backslash names the file in the failure
                    // message. error stays empty unless the version check failed.
                    var opendialog = dialog.FileName.Split('\\').Last();
                    Logger.Log(MessageSeverity.error, new MessageData(string.Concat(string.Format(StringTable.Alarm_ImportFail, opendialog), error), Document.Name, null, Document.Path));
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-row handler, such as opening the file, land here. The
                // compound step is closed only if it was opened.
                Logger.Log(MessageSeverity.error, new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), Document.Name, ex));

                if (undoHistory.IsCompoundindDo)
                {
                    undoHistory.EndCompoundDo();
                }
            }

            // This runs after success, after failure or after a caught exception, but not after a
            // cancelled dialog.
            NotifyViewChanged();
        }
    }
}
