/*
 * Imports recipe settings and tag names from a separator-delimited CSV file into the view, checks
 * smart items for repeated tags, and steps undo and redo through the shared history. The import
 * reads the file once from top to bottom: a version line, one ignored line, a settings line, then
 * one tag name per line, adding only tags not already in RecipeItems. Undo and Redo peek at the
 * top memento before moving it, so PushStackEvent can report the step, unwrapping a compound
 * memento to its first entry.
 */
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Editors.Controls;
using Editors.Dialogs;
using Kernel.Helpers;
using Kernel.Messages;
using Memento;
using Microsoft.Win32;
using RecipeEditor.Mementos;
using RecipeEditor.Objects.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace RecipeEditor
{
    public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Any exception while reading or applying the file is caught below and logged as a
        /// warning; rows already added before the failure stay in RecipeItems.
        /// </summary>
        private void unit_import_Handler ()
        {
            try
            {
                // Only the first character of the configured separator is passed to StringLine.
                string txtSeparator = ProjectSettingsHandler.ExportSeparator;

                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                dlg.InitialDirectory = Paths.RecipePath;

                // Display OpenFileDialog by calling ShowDialog method
                bool? result = dlg.ShowDialog();

                // Get the selected file name 
                if (result == true)
                {
                    StreamReader imn = new StreamReader(new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read));

                    string Data;

                    Data = imn.ReadLine();
                    bool ise = false;
                    int x = 0;
                    string errorVersion = "";

                    while (Data != null)
                    {
                        // x tracks the phase: 0 expects the version line, 2 the settings line, and
                        // 3 or more means tag rows.
                        if (x == 0)
                        {
                            StringLine strLine = new StringLine(Data, txtSeparator[0]);

                            if (new ConfigSuite.Configuration.Version().CanImportFile(strLine.GetElement(1)))
                            {
                                // Reads line two and discards it, leaving line three in Data for
                                // the settings branch.
                                Data = imn.ReadLine();
                                Data = imn.ReadLine();
                                x += 2;
                            }
                            else
                            {
                                Data = null;
                                errorVersion = ". " + StringTable.ImportFailed_Version;
                            }

                            // If the version was accepted, continue sends the settings line to the
                            // x == 2 branch; if it was rejected, the null Data ends the loop with
                            // nothing imported.
                            continue;
                        }

                        if (x == 2)
                        {
                            StringLine strLine = new StringLine(Data, txtSeparator[0]);

                            settings.RecipePath = strLine.GetElement(0).ToString();
                            cbType.SelectedItem = strLine.GetElement(1).ToString();
                            // The save mode is matched by the display text of the ContentControl
                            // items; if no text matches, the current selection is kept.
                            cBoxSaveMode.SelectedItem = cBoxSaveMode.Items.OfType<ContentControl>().FirstOrDefault(p => p.Content?.ToString() == strLine.GetElement(2).ToString()) ?? cBoxSaveMode.SelectedItem;
                            tpTriggerSave.NameTag = strLine.GetElement(3).ToString();
                            tpTriggerLoad.NameTag = strLine.GetElement(4).ToString();

                            // The line after the settings row is not consumed by a separate pass;
                            // it falls through to the tag handling below in this same iteration.
                            Data = imn.ReadLine();
                            x++;
                        }

                        // The column header row is skipped, and so is any tag name already
                        // present, so importing the same file twice adds nothing.
                        if (Data == "Tag Name")
                        {
                            Data = imn.ReadLine();
                        }
                        else if (RecipeItems.FirstOrDefault(p => p.TagName == Data) != null)
                        {
                            Data = imn.ReadLine();
                        }
                        else
                        {
                            // SaveItemsRec runs once, just before the first new tag is applied,
                            // and not at all if the file brings no new tags.
                            if (!ise)
                                SaveItemsRec();

                            // A row with an empty tag name, such as the blank row appended by an
                            // earlier import, is filled before a new row is added.
                            RcpItem itemDettach = RecipeItems.FirstOrDefault(p => string.IsNullOrEmpty(p.TagName));

                            if (itemDettach != null)
                            {
                                itemDettach.TagName = Data;
                            }
                            else
                            {
                                RcpItem recipeItem = new RcpItem(Data);
                                RecipeItems.Add(recipeItem);
                            }

                            ise = true;

                            // Validation looks at the last row of the collection; its grid cell in
                            // column 0 may be null, and then it is not validated.
                            int i = RecipeItems.Count - 1;

                            if (RecipeItems[i].hasError)
                            {
                                DataGridCell _cellError = WPFHelpers.MockHelper.Mock.GetCell(dgTags, i, 0);

                                if (_cellError != null)
                                    ValidateTagName(_cellError, i);
                            }

                            Data = imn.ReadLine();
                        }
                    }

                    imn.Close();

                    if (ise)
                    {
                        // Appends an empty row after the imported tags, so the grid ends with a
                        // blank entry.
                        RecipeItems.Add(new RcpItem());

                        Document.IsDirty = true;
                    }
                    else
                    {
                        //Split the path to get file name
                        string fileNameS = dlg.FileName.Split('\\').Last();

                        // errorVersion stays empty unless the version check rejected the file, and
                        // then it adds the version reason to the message.
                        MessageData _failMessage = new MessageData(string.Format(StringTable.Recipe_ImportFail, fileNameS) + errorVersion, Document.Name, null, Document.Path);
                        Logger.Log(LogLevel.MessageSeverity.Warning, _failMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageData _message = new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), Document.Name, ex);
                Logger.Log(LogLevel.MessageSeverity.Warning, _message);
            }
        }

        /// <summary>
        /// Only when TypeIndex is 1 are smart items compared by Tag; the method returns true when
        /// no two items share a tag, otherwise it logs an error and returns false.
        /// </summary>
        bool SmartDuplicated()
        {
            bool dup_Flag = true; ;

            if (settings.TypeIndex == 1)
            {
                foreach (SmartItem smt in settings.SmartConfig.SmartItems)
                { 
                    List<SmartItem> itemSmart = settings.SmartConfig.SmartItems.Where(p => p.Tag == smt.Tag).ToList();

                    if (settings.SmartConfig.SmartItems.Count(p => p.Tag == smt.Tag) > 1)
                    {
                        foreach (var p in itemSmart)
                        {
                            p.IsUnique = false;
                        }

                        // The break stops at the first repeated tag, so only that group is marked
                        // not unique, even if more groups repeat.
                        dup_Flag = false;
                        break;
                    }
                }
            }

            if (dup_Flag)
            {
                return true;
            }
            else
            {
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.Recipe_Error_SameName, settings.Name));
                return false;
            }
        }

        /// <summary>
        /// Number of steps that can be undone
        /// </summary>
        public int UndoCount
        {
            get { return history.UndoCount; }
        }

        /// <summary>
        /// Number of steps that can be redone
        /// </summary>
        public int RedoCount
        {
            get { return history.RedoCount; }
        }

        /// <summary>
        /// Undo the last changes made by the editor.
        /// </summary>
        public void Undo()
        {
            if (!history.CanUndo)
                return;

            // The memento is taken before history.Undo() runs, so the event describes the step
            // being undone and not whatever is on top afterwards.
            IMemento<ArrayList> _peekMemento = history.PeekUndo();

            if (_peekMemento is RecipeCompoundMemento<ArrayList> cMemento1 && cMemento1.Size > 0)
            {
                _peekMemento = cMemento1.PeekAt(0);
            }

            history.Undo();
            history.ClearIsDirty(settings);

            // If the peeked memento is not a RecipeMemento, the as cast passes null to
            // PushStackEvent.
            PushStackEvent(_peekMemento as RecipeMemento);
        }

        /// <summary>
        /// Redo the last undone change made by the editor.
        /// </summary>
        public void Redo()
        {
            if (!history.CanRedo)
                return;

            IMemento<ArrayList> _peekMemento = history.PeekRedo();

            if (_peekMemento is RecipeCompoundMemento<ArrayList> cMemento1 && cMemento1.Size > 0)
            {
                _peekMemento = cMemento1.PeekAt(0);
            }

            history.Redo();
            // Unlike Undo, which clears the dirty state through the history, Redo always marks the
            // document dirty.
            Document.IsDirty = true;

            PushStackEvent(_peekMemento as RecipeMemento);
        }
    }
}
