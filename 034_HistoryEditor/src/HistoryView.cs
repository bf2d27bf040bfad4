/*
 * Routes menu commands for a history-item view to insert, remove, export, import, save, undo and
 * redo actions, then re-filters and revalidates the items after every command. Saving shows a
 * progress popup for lists over 100 items, syncs view data, runs a save check, writes the items
 * through the document, refreshes the stored format index, notifies an enclosing dock and clears
 * undo history. Helper members compare this document's tags or single-table name against other
 * history documents loaded through a new editor instance.
 */
using System;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using System.Linq;
using System.Windows;
using System.Data.Common;
using System.Collections;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

using System.Windows.Controls.Primitives;
using System.ComponentModel.Design;
using Memento;
using Editors;

namespace HistoryEditor
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView : ScrollViewer
    {
        /// <summary>
        /// Commands are matched by exact, case-sensitive string comparison; an unmatched command
        /// runs only the trailing re-filter and validation.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            if (cmd == "InsertHistory")
            {
                InsertHistory();
            }
            else if (cmd == "RemoveHistory")
            {
                RemoveHistory();
            }
            else if (cmd == "ExportHistory")
            {
                ExportHistory();
            }
            else if (cmd == "ImportHistory")
            {
                ImportHistory();
            }
            else if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
            {
                // The popup opens before UpdateData so it covers the data sync and the save check,
                // and both branches below close it again.
                this.ShowSaveProgress();
                UpdateData();

                // "SaveAs" is gated by CanSaveAs, while "Save" and "SaveAll" use CanSave.
                bool canSave = cmd == "SaveAs" ? this.CanSaveAs() : this.CanSave();

                if (canSave)
                {
                    // The popup closes before the document write, so the write itself runs without
                    // it.
                    this.CloseSaveProgress();

                    if (cmd == "SaveAs")
                        this.document.SaveAs(this.HistoryItems);
                    else
                        this.document.Save(this.HistoryItems);

                    // formatIndex keeps its previous value when the document has no default item.
                    if (this.document.DefaultItem != null)
                        this.formatIndex = this.document.DefaultItem.TsFormatIndex;

                    // The dock is notified only when this view's parent is a Grid whose own parent
                    // is a HistoryDock; any other layout skips the saved notification.
                    HistoryEditor.DockableContent.HistoryDock dock = null;
                    Grid grid = this.Parent as Grid;

                    if (grid != null)
                    {
                        dock = grid.Parent as HistoryEditor.DockableContent.HistoryDock;

                        if (dock != null)
                            dock.onSaved(this, new EventArgs());
                    }

                    // Undo history is cleared only on the successful save path, so a refused save
                    // keeps it.
                    this.undoHistory.Clear();
                }
                else
                {
                    this.CloseSaveProgress();
                }
            }
            else if (cmd == "Undo")
            {
                Undo();
            }
            else if (cmd == "Redo")
            {
                Redo();
            }

            // These run after every command, including unrecognised ones.
            RemoveFilteredItems();
            ValidateItem(null);
        }

        private void ShowSaveProgress()
        {
            // The threshold is strict, so 101 items show the popup and 100 do not.
            if (this.HistoryItems.Count > 100)
            {
                WPFHelpers.Dialogs.ProgressBarPopup.Start(ConfigSuite.Internationalization.StringTable.OpenDocEngPasswordDlg_SavingDocMsg, 0, 0, true);
            }
        }

        private void CloseSaveProgress()
        {
            // The item count is checked again here, so the popup is closed only under the same
            // over-100 condition used to open it.
            if (this.HistoryItems != null)
            {
                if (this.HistoryItems.Count > 100)
                {
                    WPFHelpers.Dialogs.ProgressBarPopup.Close();
                }
            }
            else return;
        }

        /// <summary>
        /// Each item with a non-empty TagName is parsed as a tag string, and the first parsed entry
        /// is resolved only when it has no error. All ITags of the result are then appended,
        /// duplicates included, and a null list yields an empty list.
        /// </summary>
        private List<ITag> CollectTags(List<HistoryItem> items)
        {
            List<ITag> tags = new List<ITag>();
            if (items != null)
            {
                foreach (HistoryItem item in items)
                {
                    if (!string.IsNullOrEmpty(item.TagName))
                    {
                        string tagString;

                        // For example, TagName "Pump1" is looked up as "@Pump1".
                        tagString = "@" + item.TagName;

                        ITypeString found = null;

                        // The using block disposes the enumerator before the resolved object is
                        // inspected.
                        using (GeneralTagEnumerator enumerator = new GeneralTagEnumerator(tagString, null))
                        {
                            if (enumerator.MoveNext())
                            {
                                if (enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                                    found = enumerator.FindTag(enumerator.Current);
                            }
                        }

                        // A null result or any other resolved type adds no tags.
                        if (found is ITag)
                        {
                            // Single tag
                            TagManager.GetAllITags(found, tags);
                        }
                        else if (found is AbstractVector)
                        {
                            TagManager.GetAllITags(found, tags);
                        }
                        else if (found is TagManager)
                        {
                            TagManager.GetAllITags(found, tags);
                        }
                    }
                }
            }
            return tags;
        }

        /// <summary>
        /// Reports a conflict only when this document is single-table, has a default item and a
        /// non-blank table name, and another single-table history document with a different
        /// FullName uses the same trimmed name, ignoring case; for example, " Log " and "log"
        /// match.
        /// </summary>
        private bool HasSameTableConflict
        {
            get
            {
                if (this.Document == null)
                    return false;

                if (this.Document.IsSingleTable)
                {
                    if (this.Document.DefaultItem == null)
                        return false;

                    if (string.IsNullOrWhiteSpace(this.Document.TableName))
                        return false;
                    else
                    {
                        string tableName = this.Document.TableName.Trim();

                        // Every read of this property loads all documents again.
                        foreach (IDocument otherDocument in new HistEditor().LoadAllDocuments())
                        {
                            if (otherDocument == null || otherDocument.FullName == this.Document.FullName)
                                continue;

                            HistoryDocument historyDocument = otherDocument as HistoryDocument;

                            if (historyDocument != null)
                            {
                                if (historyDocument.IsSingleTable == true)
                                {
                                    if (historyDocument.TableName.Trim().Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        private bool IsDirty
        {
            get { return dirty; }
        }

        /// <summary>
        /// Refuses with a warning and an error log entry when there are two or more items, or
        /// exactly one item with a tag name. A null list, an empty list or a single untagged item
        /// returns true.
        /// </summary>
        public bool CanSaveAs()
        {
            if (this.historyItems != null)
            {
                if (this.historyItems.Count > 1
                    || (this.historyItems.Count == 1 && !string.IsNullOrEmpty(this.historyItems[0].TagName)))
                {
                    WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.Hist_Error_SameName, ConfigSuite.Internationalization.StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ConfigSuite.Internationalization.StringTable.HistoryView_SaveAs_Error, this.Document.FullNameDocument, this.Document.GetEditorReference()));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gathers the tags of every other history document, then returns true at the first tag of
        /// this view's items that appears among them.
        /// </summary>
        private bool HasTagConflict
        {
            get
            {
                IList<IDocument> documents = new HistEditor().LoadAllDocuments();
                List<ITag> otherTags = new List<ITag>();

                foreach (IDocument otherDocument in documents)
                {
                    if (otherDocument == null || otherDocument.FullName == this.Document.FullName)
                        continue;

                    HistoryDocument historyDocument = otherDocument as HistoryDocument;

                    if (historyDocument != null)
                        otherTags.AddRange(this.CollectTags(historyDocument.Items));
                }

                // The items are copied into a List because CollectTags takes a List.
                foreach (ITag tag in this.CollectTags(this.historyItems.ToList<HistoryItem>()))
                {
                    if (otherTags.Contains(tag))
                        return true;
                }
                return false;
            }
        }
    }
}
