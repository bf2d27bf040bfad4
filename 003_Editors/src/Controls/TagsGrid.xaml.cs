/*
 * Builds the editable list of tags for one group and server. InitializeTagsGrid filters every tag
 * from TagManager by the document's group and server and merges the pending entries in
 * UpdatedItems into cachedItems. CachItemsToList then moves those items into the bound oTagsList
 * in batches of 200. Event handlers drop rows that were changed from another document and record
 * the row a cell edit starts on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Kernel;
using WPFHelpers.Controls;
using Kernel.Tag;
using Kernel.Helpers;
using System.Collections.ObjectModel;

namespace Editors.Controls
{
    //------------------------------------------------------------------------
    public partial class TagsGrid : DataGridFix
    {
        /// <summary>
        /// Reacts to a tag changed in another document by removing its row here. Only the first row
        /// with that tag is removed.
        /// </summary>
        public void TagsGrid_UpdateOpenedTagsGridEvent(string tag, string document)
        {

            var tgitem = oTagsList.FirstOrDefault(p => p.Tag == tag);
            if (tgitem != null)
            {
                // A change raised by this grid's own group leaves the list alone.
                if (document == gridGroup)
                    return;

                // Rows with pending local changes in UpdatedItems stay, so those edits are not
                // lost.
                if (!UpdatedItems.Exists(p => p.Tag == tag))
                {
                    oTagsList.Remove(tgitem);

                    Items.Refresh();
                }
                   
            }
        }

        private void TagsGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // While a message box is open, the stored pre-edit snapshot is kept as it is.
            if (isMessageBoxOpen)
                return;

            DataGrid dataGrid = sender as DataGrid;
            DataGridCellInfo currentCell = dataGrid.CurrentCell;
            if (!(currentCell.Item is TagsListItem))
                return;
            currentCell = dataGrid.CurrentCell;
            // The clone keeps the values from before the edit, while EditingItem refers to the
            // live row the user edits.
            itemOldValue = (TagsListItem)((TagsListItem)currentCell.Item).Clone();
            currentCell = dataGrid.CurrentCell;
            EditingItem = (TagsListItem)currentCell.Item;
            RaiseUpdateLogicalTree();
        }

        /// <summary>
        /// Initializes the tags grid
        /// </summary>
        /// <param name="docFullName">Document</param>
        /// <param name="docServer">Server</param>
        public void InitializeTagsGrid(string docFullName, string docServer)
        {
            if (this.oTagsList == null)
                this.oTagsList = new ObservableCollection<TagsListItem>();
            else
                this.oTagsList.Clear();

            // For example, "Srv/Area/Sub" has its first '/' at index 3, so the group is "Area/Sub"
            // and then "Area\Sub". With no '/' or a leading '/', the whole name is used.
            int num1 = docFullName.IndexOf("/");
            if (num1 > 0)
                gridGroup = docFullName.Substring(num1 + 1);
            else
                gridGroup = docFullName;
            gridGroup = gridGroup.Replace("/", "\\");
            gridServer = docServer;

            if (cachedItems != null)
                cachedItems.Clear();
            else
                cachedItems = new List<TagsListItem>();

            IList<Kernel.Tag.ITag> all = TagManager.RetrieveAllTagsBeforeSerializing();
            foreach (Kernel.Tag.ITag tag in all)
            {
                // A tag's group matches whether it is written with '/' or '\' separators.
                if (!(gridGroup == tag.CommUri.Group) && !(gridGroup == tag.CommUri.Group.Replace("/", "\\")))
                    continue;

                if (!(gridServer == tag.CommUri.Server))
                    continue;

                // The segment after the first '/' of the tag name is resolved through the
                // enumerator, and the first result gives the row's tag name. Tags with no result
                // are skipped.
                string tagPath = tag.Name.ValueString.Split('/')[1];
                TagsListItem item = new TagsListItem();
                TagEnumerator enumerator = new GeneralTagEnumerator("@" + tagPath, null);
                if (!enumerator.MoveNext())
                    continue;

                item.Tag = enumerator.Current.TagName;
                // For internal-server tags, only the text before the first '¨' is shown as the
                // item.
                if (tag.CommUri.Server == ServerType.Internal.ToString() && tag.CommUri.Item.Contains('¨'))
                    item.Item = tag.CommUri.Item.Split('¨')[0];
                else
                    item.Item = tag.CommUri.Item;

                cachedItems.Add(item);
                enumerator.Dispose();
            }
            all.Clear();

            foreach (TagsListItem updatedItem in UpdatedItems)
            {
                // Pending tags are compared with spaces removed and in upper case, so "my tag"
                // matches a cached "MYTAG".
                string updatedTag = updatedItem.Tag.Replace(" ", "").ToUpper();
                int index2 = cachedItems.FindIndex(g => g.Tag == updatedTag);
                // A deleted entry only acts when its tag is cached. A matching entry replaces the
                // cached row, and an unmatched one is added only when HasTagManager accepts it.
                if (updatedItem.Action == TGAction.Deleted)
                {
                    if (index2 != -1)
                    {
                        cachedItems.RemoveAt(index2);
                        InitializeDummyTag(updatedItem, null);
                    }
                }
                else if (index2 != -1)
                {
                    cachedItems[index2] = updatedItem;
                }
                else if (HasTagManager(updatedItem))
                {
                    cachedItems.Add(updatedItem);
                }
            }

            OrderCollection();
            // An empty result still shows a single blank row.
            if (cachedItems.Count > 0)
                CachItemsToList();
            else
                oTagsList.Add(new TagsListItem());
        }

        /// <summary>
        /// Moves at most 200 cached items per call. For example, 450 items take three calls (200,
        /// 200, 50), and TryAddNewItem runs only on the call that empties the cache.
        /// </summary>
        private void CachItemsToList()
        {
            if (cachedItems == null)
                return;

            lock (cachedItems)
            {
                if (cachedItems.Count <= 0)
                    return;

                if (cachedItems.Count <= 200)
                {
                    for (int i = 0; i < cachedItems.Count; ++i)
                        oTagsList.Add(cachedItems[i]);
                    cachedItems.Clear();
                    TryAddNewItem();
                }
                else
                {
                    for (int i = 0; i < 200; ++i)
                        oTagsList.Add(cachedItems[i]);
                    cachedItems.RemoveRange(0, 200);
                }
            }
        }

        public void ReInitializeTagsGrid()
        {
            // gridGroup already uses '\' separators, so InitializeTagsGrid finds no '/' and reuses
            // it unchanged.
            this.InitializeTagsGrid(gridGroup, gridServer);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Saves the documents
        /// </summary>
        public bool SaveDocuments(IViewContainer container, bool saveDocument)
        {
            // Saves using the grid's own pending entries in UpdatedItems, with false for the
            // overload's last flag.
            return SaveDocuments(container, saveDocument, this.UpdatedItems, false);
        }

        /// <summary>
        /// Strips one trailing '.' or '[', so "Motor." becomes "Motor", but "A.." only becomes
        /// "A.".
        /// </summary>
        private string RemoveTrailingSeparator(string aLoc_tagName)
        {
            if (aLoc_tagName.EndsWith('.'))
                return aLoc_tagName.Remove(aLoc_tagName.Length - 1);

            if (aLoc_tagName.EndsWith('['))
                return aLoc_tagName.Remove(aLoc_tagName.Length - 1);

            return aLoc_tagName;
        }
    }
}
