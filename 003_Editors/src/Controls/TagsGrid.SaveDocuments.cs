/*
 * Commits edits from the tags grid to the tag managers and refreshes the views that show those
 * tags. The four-argument SaveDocuments either only checks through CanSaveDocuments or saves. When
 * saving, it first saves any open, dirty .tg view of each item's manager, then turns each item
 * into a dummy tag or an update. It finishes by calling SaveManagers, SaveTagsGrid and
 * ReInitializeTagsGrid in that order. The changedManagers and changedTags collections are emptied
 * by that flush, and saveErrors is emptied after each check. ApplyTagsListChanges applies the
 * pending actions of list items that are not in UpdatedItems.
 */
namespace Editors.Controls
{
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Kernel;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using WPFHelpers.Controls;
    using WPFHelpers.MockHelper;
    using Clipboard = System.Windows.Clipboard;
    using DataGridCell = System.Windows.Controls.DataGridCell;
    using MenuItem = System.Windows.Controls.MenuItem;
    using Screen = System.Windows.Forms.Screen;

    /// <summary>
    /// Interaction logic for TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix
    {
        /// <summary>
        /// Saves the documents.
        /// </summary>
        private void SaveManagers()
        {
            // Each changed manager is saved while holding a lock on the manager object itself, so
            // the save cannot overlap other code that locks the same manager.
            foreach (KeyValuePair<string, TagManager> manager in changedManagers)
            {
                TagManager tagManager = manager.Value;
                lock (tagManager)
                {
                    manager.Value.Save();
                }
            }

            // Cleared only after the loop, since clearing inside the foreach would change the
            // collection during enumeration; the next save pass then starts empty.
            changedManagers.Clear();
        }

        /// <summary>
        /// Refreshes the opened views for the added tags
        /// </summary>
        private void SaveTagsGrid()
        {
            ITypeString iTypeString;
            string ItemTag;
            ITag tag;
            DynamicVector dyn;
            for (int i = 0; i < changedTags.Count; i++)
            {
                iTypeString = changedTags[i];
                // Reset on every pass, so an entry that is neither an ITag nor a DynamicVector
                // sends an empty name to the view updater.
                ItemTag = "";
                tag = iTypeString as ITag;
                if (tag != null)
                {
                    ItemTag = tag.Name.ValueString;
                    OnUpdateView(tag, null);
                }
                else
                {
                    dyn = iTypeString as DynamicVector;
                    if (dyn != null)
                    {
                        ItemTag = TagManager.GetVectorFullName(dyn);
                        OnUpdateView(tag, null);
                    }
                }

                // Keeps only the second path segment, e.g. "Group/Speed/Max" becomes "Speed"; a
                // name without '/' is used whole.
                if (ItemTag.Contains('/'))
                {
                    ItemTag = ItemTag.Split('/')[1];
                }
                ViewUpdater.OnUpdateOpenedViewGrid(ItemTag, gridGroup);
            }
            // Emptied after all views are refreshed, so the next save only refreshes tags changed
            // after this one.
            changedTags.Clear();
        }

        /// <summary>
        /// Saves tag and variables from the documents.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="items"></param>
        public bool SaveDocuments(IViewContainer container, bool saveDocument, List<TagsListItem> items, bool deleting)
        {
            // With saveDocument true the save always reports true; otherwise nothing is written
            // and the result of the check is returned.
            if (saveDocument)
            {
                if (deleting)
                {
                    // The rows being deleted are removed first, and an empty list is passed on.
                    // The inner loop then does nothing, and only the manager save and grid refresh
                    // run.
                    RemoveItemsList(items);
                    items = new List<TagsListItem>();
                }
                SaveDocuments(container, items, deleting);
                return true;
            }
            else
            {
                return CanSaveDocuments(container, items);
            }
        }

        /// <summary>
        /// Saves the documents.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="itemsToAdd"></param>
        /// <param name="deleting"> Esta eliminando.</param>
        public void SaveDocuments(IViewContainer container, List<TagsListItem> itemsToAdd, bool deleting)
        {
            IsPasting = false;
            foreach (TagsListItem item in itemsToAdd)
            {
                // A row with no tag name is dropped from oTagsList. The empty-tag message is
                // logged only for ordinary saves, not deletions.
                if (string.IsNullOrEmpty(item.Tag))
                {
                    item.Item = "";
                    if (!deleting)
                    {
                        MessageData message = new MessageData(StringTable.TagsGrid_TagEmpty, gridGroup);
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Information, message);
                    }
                    oTagsList.Remove(item);
                }
                else
                {
                    // The name is normalized before it is prefixed with "@" for the enumerator,
                    // and the normalized value stays on the item.
                    item.Tag = RemoveTrailingSeparator(item.Tag);

                    using (GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + item.Tag))
                    {
                        if (tagEnumerator.MoveNext())
                        {
                            TagManager manager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);
                            if (manager != null)
                            {
                                // If the manager's .tg document is open with unsaved changes, it
                                // is saved before this item's change is applied.
                                IView view = container.IsViewOpened(Paths.AppendTagsPath(manager.Name + ".tg"));
                                if (view != null && view.Document.IsDirty)
                                {
                                    view.MenuCommand("Save");
                                }
                            }
                        }
                    }

                    // Deleted rows become dummy tags; every other action goes through the update
                    // path.
                    if (item.Action == TGAction.Deleted)
                    {
                        InitializeDummyTag(item, null);
                    }
                    else
                    {
                        RunTagUpdate(item);
                    }
                }
            }
            // Managers are written to disk before views are refreshed and the grid is rebuilt.
            SaveManagers();
            SaveTagsGrid();
            ReInitializeTagsGrid();
        }
        /// <summary>
        /// Determina si se puede guardar el <see cref="TagsListItem"/>.
        /// </summary>
        /// <returns>booleana, si se puede salvar la tabla</returns>
        public bool CanSaveDocuments(IViewContainer container)
        {
            return CanSaveDocuments(container, UpdatedItems);
        }
        /// <summary>
        /// Determina si se puede guardar el <see cref="TagsListItem"/>.
        /// </summary>
        /// <returns>booleana, si se puede salvar la tabla</returns>
        public bool CanSaveDocuments(IViewContainer container, List<TagsListItem> itemsToAdd)
        {
            // Rows with no tag name cannot conflict and are skipped.
            foreach (TagsListItem item in itemsToAdd)
            {
                if (string.IsNullOrEmpty(item.Tag))
                {
                    continue;
                }

                // This check also normalizes item.Tag in place, so calling it changes the items it
                // is given.
                item.Tag = RemoveTrailingSeparator(item.Tag);
                using (GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + item.Tag))
                {
                    if (!tagEnumerator.MoveNext())
                        continue;

                    TagManager tagManager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);
                    if (tagManager == null)
                        continue;

                    ITag tag = tagManager.GetTag(item.Tag);

                    // A driver-connection conflict is only recorded as a new-tag error; checking
                    // continues with the open-view test.
                    if (HasDriverConnection(item, tag))
                    {
                        TagsListErrorItem error = new TagsListErrorItem();
                        error.Tag = new TagsListItem();
                        error.Tag.Tag = item.Tag;
                        error.Tag.Action = TGAction.New;
                        error.Message = string.Format(StringTable.TagsGrid_CommConfiguredAnotherServer, item.Tag);
                        saveErrors.Add(error);
                    }

                    bool isModified;

                    // If the manager's .tg file is not open in the container, there is no unsaved
                    // work to guard and the item passes.
                    IView view = container.IsViewOpened(Paths.AppendTagsPath(tagManager.Name + ".tg"));
                    if (view != null)
                    {
                        isModified = view.Document.IsDirty;
                    }
                    else
                    {
                        continue;
                    }

                    // An open, dirty manager document blocks the whole save. The user is notified,
                    // errors collected so far are discarded and false is returned.
                    if (isModified)
                    {
                        WPFHelpers.MockHelper.Mock.notification.Show(string.Format(StringTable.TagsGrid_TagsModifiedError, tagManager.Name));
                        saveErrors.Clear();
                        return false;
                    }
                }
            }

            // Conflicts are shown to the user. Any communication items chosen in that notification
            // are applied and written right away, and UpdatedItems is cleared because those edits
            // are then saved.
            if (saveErrors.Count > 0)
            {
                ShowErrors(saveErrors);
                List<object> tagsCheckAction = Mock.notification.updateCommItems;

                if (tagsCheckAction.Count > 0)
                {
                    UpdateCommItems(tagsCheckAction);
                    tagsCheckAction.Clear();
                    SaveManagers();
                    SaveTagsGrid();
                    ReInitializeTagsGrid();
                    UpdatedItems.Clear();
                }
                saveErrors.Clear();
            }
            // Reaching this point means no open manager document was dirty, even if conflicts were
            // found and shown.
            return true;
        }
        /// <summary>
        /// Aplica las acciones pendientes de los elementos de la tabla que no estan actualizados
        /// </summary>
        private void ApplyTagsListChanges()
        {
            ITag tag;
            string prefix = "@";
            TagManager manager;
            GeneralTagEnumerator tagEnumerator;
            // The trailing separator is stripped from every row before the UpdatedItems check,
            // including rows that are then skipped.
            foreach (TagsListItem item in oTagsList)
            {
                item.Tag = RemoveTrailingSeparator(item.Tag);
                tag = null;
                if (UpdatedItems.Contains(item))
                    continue;

                tagEnumerator = new GeneralTagEnumerator("@" + item.Tag);
                if (tagEnumerator.MoveNext())
                {
                    manager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);
                    // If the "@"-prefixed lookup finds no manager, it is tried again with the
                    // leading '@' removed from the main tag.
                    if (manager == null && tagEnumerator.Current.MainTag.StartsWith(prefix))
                    {
                        manager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag.Substring(1));
                    }

                    // A row whose manager cannot be found gets no action applied at all.
                    if (manager == null)
                    {
                        tagEnumerator.Dispose();
                        continue;
                    }

                    tag = manager.GetTag(item.Tag);
                    // A dummy result for a name starting with '@' is looked up once more without
                    // that character.
                    if (TagManager.IsDummyTag(tag) && item.Tag.StartsWith(prefix))
                    {
                        tag = manager.GetTag(item.Tag.Substring(1));
                    }
                }

                // If the enumerator yields nothing, tag stays null and InitializeDummyTag receives
                // null, as it does in SaveDocuments.
                if (item.Action == TGAction.Deleted)
                {
                    InitializeDummyTag(item, tag);
                }
                else
                {
                    RunTagUpdate(item);
                }
            }

        }
    }
}
