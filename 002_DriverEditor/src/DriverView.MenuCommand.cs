/*
 * Handles menu commands for the driver view. A save command removes empty rows and appends a new
 * item. It rejects duplicate tags, then saves the document and writes pending comm and tag-manager
 * changes. Finally it refreshes the affected views and reloads. Other commands insert or remove
 * grid rows, undo, redo or run tag integration. The pending collections (removedItems, addedItems,
 * managersToSave, tagsToUpdateView) are cleared only at the end of a completed save, so a rejected
 * or cancelled save keeps them for the next attempt.
 */
#region Imports

using ConfigSuite.Internationalization;

using Editors;
using Editors.Controls;

using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.MockHelper;

#endregion Imports

#pragma warning disable CS8600, CS8602, CS8604

namespace DriverEditor
{
    /// <summary>
    /// Lógica interna para DriversView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, INotifyPropertyChanged
    {
        #region Public Methods

        public void MenuCommand(string cmd)
        {
            if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
            {
                // Empty rows are dropped and a new item appended before validation, so the
                // duplicate check below runs on the list that will be saved.
                RemoveEmptyItems();
                AppendNewItem(true);
                SetDriverKeyProperties();

                // Impede salvar quando a mesma tag está configurada mais de uma vez
                foreach (var h in Items)
                {
                    ValidateUpdateItem(h);

                    // A tag counts as duplicated when more than one item carries it; empty tags
                    // are exempt, so blank rows never block a save. The first duplicate found
                    // aborts before anything is written.
                    if (Items.Count(c => c.Tag == h.Tag) > 1 && !string.IsNullOrEmpty(h.Tag))
                    {
                        Mock.notification.Show(string.Format(StringTable.DriverTagConfigTwice, h.Tag), StringTable.Warning);
                        return;
                    }
                }

                if (!CanSaveDocuments(Document.Editor.Container))
                    return;

                bool savedAs = false;

                if (cmd == "Save" || cmd == "SaveAll")
                {
                    Document.Save();
                }
                else
                {
                    Document.SaveAs();
                    savedAs = true;
                }

                // A cancelled save returns here, before any pending comm or tag-manager change is
                // written.
                if (((DriverDocument)Document).SaveCancel)
                    return;

                if (savedAs)
                {
                    foreach (IDriverItem h in driverItems2)
                        h.OldTag = "";
                }

                // A null dictionary is replaced with an empty one so the save loop below can run
                // when nothing was queued.
                if (managersToSave == null)
                    managersToSave = new Dictionary<string, TagManager>();

                // Comm removal and tag updates run before the save loop, which writes whatever
                // managersToSave holds at that point.
                foreach (var h in removedItems)
                    RemoveComm(h);

                UpdateCommTags();

                foreach (var item in managersToSave)
                {
                    // Each manager is locked while it saves, so other code taking the same lock
                    // cannot change it mid-write.
                    lock (item.Value)
                    {
                        item.Value.Save();
                    }
                }

                for (int i = 0; i < tagsToUpdateView.Count; i++)
                {
                    var ss = tagsToUpdateView[i];

                    ViewUpdater.OnUpdateView(ss, null);

                    // Atualiza o nome da view quando a tag modifica
                    var sec = "";

                    var tagInfo = ss as ITag;

                    if (tagInfo != null)
                    {
                        sec = tagInfo.Name.ValueString;
                    }
                    else
                    {
                        DynamicVector? f = ss as DynamicVector;

                        if (f != null)
                        {
                            TagManager.GetVectorFullName(f);
                        }
                        else
                        {
                            TagManager? g = ss as TagManager;

                            if (g != null)
                                sec = Paths.GetParcialPath(g.Name);
                        }
                    }

                    // Only the second path segment is kept: "A/B/C" gives "B". A name without '/'
                    // is used whole.
                    if (sec.Contains('/'))
                        sec = sec.Split('/')[1];

                    ViewUpdater.OnUpdateOpenedViewGrid(sec, Document.FullNameDocument);
                }

                // After a completed save the pending sets are emptied, the document is reloaded
                // and undo history is cleared, so undo cannot step back past the saved state.
                managersToSave.Clear();
                removedItems.Clear();
                addedItems.Clear();
                tagsToUpdateView.Clear();

                LoadDocument(Document as DriverDocument);
                undoHistory.Clear();

                loadedHandler?.Invoke(this, null);
            }
            else if (cmd == "InsertDriverItem")
            {
                AppendNewItem(true);
            }
            else if (cmd == "RemoveDriverItem")
            {
                List<int> selectedIndex = new List<int>();

                var dg = GetTagsGrid();

                // With no grid there is nothing to remove.
                if (dg == null)
                    return;

                // Several selected cells can share a row; each row index is added once, so
                // RemoveSelectedItems receives distinct rows.
                foreach (var cellInfo in dg.SelectedCells)
                {
                    if (!selectedIndex.Contains(FindItemRowIndex(dg, (IDriverItem)cellInfo.Item)))
                        selectedIndex.Add(FindItemRowIndex(dg, (IDriverItem)cellInfo.Item));
                }

                RemoveSelectedItems(selectedIndex, false);
                selectedIndex.Clear();
            }
            else if (cmd == "Undo")
            {
                Undo();
            }
            else if (cmd == "Redo")
            {
                Redo();
            }
            else if (cmd == "TagIntegration")
            {
                TagIntegration();
            }
        }

        #endregion Public Methods
    }
}
