/*
 * Commits pending edits in the tags grid and writes them back through the tag managers. SaveGrid
 * ends any open cell edit and runs EditTag on each non-deleted row. It then handles the deleted
 * and replaced entries of the given list, resets deleted rows to dummy tags and shows any
 * collected save errors. Finally it saves the managers, reorders the rows and refreshes the view
 * of each changed tag. DeleteTGCommunication clears every tagged row, drops empty rows, saves each
 * changed manager under a lock and refreshes views. EditTag runs its work while holding a named
 * system mutex.
 */
using Kernel;
using Kernel.Tag;
using ServiceCommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.MockHelper;

namespace Editors.Controls
{
    public partial class TagsGrid : DataGridFix, IDisposable
    {
        public bool TGCellChanged
        {
            get
            {
                return TGridCellChanged;
            }
            set
            {
                TGridCellChanged = value;
            }
        }

        /// <summary>
        /// Shows the error list as a modal dialog centred on the main window and returns its
        /// result; SaveGrid applies the notification items only when this is true.
        /// </summary>
        private bool ShowErrors(List<TagsListErrorItem> errors)
        {
            return new TagsGridErrors(errors)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog().Value;
        }

        /// <summary>
        /// Deleted items are reset to a dummy tag, removed from the list, and TryAddNewItem is
        /// called. Other items are updated without the existing-connection check, and the logical
        /// tree is notified for this host.
        /// </summary>
        private void UpdateCommItems(List<object> items)
        {
            foreach (TagsListItem item in items)
            {
                if (item.Action == TGAction.Deleted)
                {
                    InitializeDummyTag(item, null);
                    oTagsList.Remove(item);
                    TryAddNewItem();
                }
                else
                {
                    EditTag(item, false);
                    UpdateLogicalTreeEvent(HostName, TagManager.GetITagFromVector(item.Tag));
                }
            }
        }

        /// <summary>
        /// Uses UpdatedItems as the list of deleted and replaced entries.
        /// </summary>
        public void SaveGrid()
        {
            SaveGrid(UpdatedItems);
        }

        public void SaveGrid(List<TagsListItem> aux)
        {
            IsPasting = false;
            // An open cell edit is ended here, and the edit-ending handler is called with Commit,
            // so the typed value reaches its item before the rows are read below.
            if (isEditingCell)
            {
                if (CurrentItem != null)
                {
                    DataGridCell cell = DataGridHelper.GetCell(this, Items.IndexOf(CurrentItem as TagsListItem), CurrentColumn.DisplayIndex);
                    if (cell != null)
                    {
                        cell.IsSelected = true;
                        cell.IsEditing = false;
                        ContentPresenter presenter = cell.Content as ContentPresenter;
                        // Applying the template and updating the layout makes the presenter's
                        // content current before the commit handler is called.
                        presenter.ApplyTemplate();
                        presenter.UpdateLayout();
                        TagsGrid_CellEditEnding(this, new DataGridCellEditEndingEventArgs(CurrentColumn, DataGridHelper.GetRow(this, Items.IndexOf(CurrentItem as TagsListItem)), cell, DataGridEditAction.Commit));
                    }
                }
                // Ends edit mode on the first-column cell of each row; rows whose cell is null are
                // skipped.
                for (int i = 0; i < Items.Count; i++)
                {
                    DataGridCell rowCell = DataGridHelper.GetCell(this, i, 0);
                    if (rowCell != null)
                    {
                        rowCell.IsEditing = false;
                    }
                    isEditingCell = false;
                }
                TGrid.TGCellChanged = true;
            }
            // Deleted rows are only collected here and reset after the loop over aux, so EditTag,
            // with the existing-connection check, first runs on every other row.
            List<TagsListItem> deletedItems = new List<TagsListItem>();
            foreach (TagsListItem item in TGrid.Items)
            {
                if (item.Action == TGAction.Deleted)
                {
                    deletedItems.Add(item);
                }
                else
                {
                    EditTag(item, true);
                }
            }
            // Entries from the given list: deleted ones are reset to a dummy tag, and replaced
            // ones are updated without the connection check, so their update always runs.
            foreach (TagsListItem item in aux)
            {
                if (item.Action == TGAction.Deleted)
                {
                    InitializeDummyTag(item, null);
                }
                if (item.Action == TGAction.Replaced)
                {
                    EditTag(item, false);
                }
            }
            foreach (TagsListItem item in deletedItems)
            {
                InitializeDummyTag(item, null);
            }
            // The dialog opens only when errors exist; the list is cleared whether or not the
            // dialog returned true.
            if (saveErrors.Count > 0 && ShowErrors(saveErrors))
            {
                UpdateCommItems(Mock.notification.updateCommItems);
            }
            saveErrors.Clear();
            SaveManagers();
            TGrid.CanOrderCollection = true;
            OrderCollection();
            // Only entries that are ITag refresh their view; the list is cleared afterwards.
            if (changedTags != null)
            {
                for (int i = 0; i < changedTags.Count; i++)
                {
                    ITag tag = changedTags[i] as ITag;
                    if (tag != null)
                    {
                        OnUpdateView(tag, null);
                    }
                }
                changedTags.Clear();
            }
        }

        public void DeleteTGCommunication()
        {
            List<TagsListItem> emptyItems;
            List<TagsListItem> taggedItems;
            // An empty list returns at once, so managers are not saved and changed tags are not
            // refreshed.
            if (oTagsList.Count == 0)
            {
                return;
            }
            taggedItems = new List<TagsListItem>();
            emptyItems = new List<TagsListItem>();
            // Items are sorted into two lists first, because removing from oTagsList while
            // enumerating it would break the loop.
            foreach (TagsListItem item in oTagsList)
            {
                if (!string.IsNullOrEmpty(item.Tag))
                {
                    taggedItems.Add(item);
                }
                else
                {
                    emptyItems.Add(item);
                }
            }
            foreach (TagsListItem item in taggedItems)
            {
                InitializeDummyTag(item, null);
            }
            foreach (TagsListItem item in emptyItems)
            {
                oTagsList.Remove(item);
            }
            foreach (KeyValuePair<string, TagManager> entry in changedManagers)
            {
                TagManager value = entry.Value;
                // Each manager is saved while locked on its own instance.
                lock (value)
                {
                    entry.Value.Save();
                }
            }
            int ix = 0;
            while (ix < changedTags.Count)
            {
                OnUpdateView((ITag)changedTags[ix], null);
                ix = ix + 1;
            }
            changedManagers.Clear();
            changedTags.Clear();
        }

        /// <summary>
        /// True only when the tag has text, its "@"-prefixed form yields a first part, and a
        /// manager exists for that part's MainTag.
        /// </summary>
        private bool HasTagManager(TagsListItem tagItem)
        {
            if (string.IsNullOrEmpty(tagItem.Tag))
            {
                return false;
            }
            GeneralTagEnumerator separatedTag = new GeneralTagEnumerator("@" + tagItem.Tag, null);
            if (!separatedTag.MoveNext())
            {
                return false;
            }
            TagManager tagManager = TagManager.GetManagerFromTagName(separatedTag.Current.MainTag);
            separatedTag.Dispose();
            return tagManager != null;
        }

        private void EditTag(TagsListItem listItem, bool checkExisting)
        {
            GeneralTagEnumerator replacedSeparatedTag = null;
            Mutex reloadTagManager = null;
            try
            {
                bool createdNew;
                // Asks for initial ownership. If the named mutex already existed, ownership is not
                // granted, so WaitOne blocks until it is released. The finally block releases it.
                reloadTagManager = new Mutex(true, "ReloadPersistentTagManager", out createdNew);
                if (!createdNew)
                {
                    createdNew = reloadTagManager.WaitOne();
                }
                // The manager is chosen by the MainTag of the first part of the "@"-prefixed tag.
                // If either is missing, the method returns early, and the finally block still
                // runs.
                replacedSeparatedTag = new GeneralTagEnumerator("@" + listItem.Tag, null);
                if (!replacedSeparatedTag.MoveNext())
                {
                    return;
                }
                TagManager replacedTagManager = TagManager.GetManagerFromTagName(replacedSeparatedTag.Current.MainTag);
                if (replacedTagManager == null)
                {
                    return;
                }
                ITag replacedFoundTag = replacedTagManager.GetTag(listItem.Tag, isGlobal: false);
                // With checkExisting false the update always runs; with true it runs only when
                // HasDriverConnection is false for the item and its found tag.
                if (!checkExisting || !HasDriverConnection(listItem, replacedFoundTag))
                {
                    RunTagUpdate(listItem);
                }
            }
            finally
            {
                reloadTagManager.ReleaseMutex();
                if (replacedSeparatedTag != null)
                {
                    replacedSeparatedTag.Dispose();
                }
            }
        }

        public bool IsTagInUse(TagsListItem tagItem)
        {
            List<TagsListItem> replacingTag = null;

            if (string.IsNullOrEmpty(tagItem.Tag))
                return false;

            // The count includes tagItem itself when it is in the list. For example, two rows
            // tagged "A" give a count of 2, so the result is true.
            replacingTag = oTagsList.Cast<TagsListItem>().Where(item => item.Tag == tagItem.Tag).ToList();

            return replacingTag is { Count: > 1 };
        }
    }
}
