/*
 * Commits tag grid edits. The edited row is compared with a cloned snapshot of its earlier state,
 * held in itemOldValue, and any real change raises the OnChangeEvent routed event and is queued in
 * UpdatedItems as a new, replaced or deleted entry. AddItemToUpdate and AddItemToRemove keep at
 * most one pending entry per tag, and a tag that is added and then deleted leaves no entry at all.
 * After each committed edit the snapshot is refreshed, a row with both Tag and Item empty is
 * dropped, and TryAddNewItem appends a blank row unless the last row is already blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace Editors.Controls
{
    public partial class TagsGrid
    {
        /// <summary>
        /// Reconciles the ended edit with itemOldValue. An empty old tag means the row is being
        /// filled for the first time, so a changed tag is reported as New. Otherwise the change is
        /// reported as Replaced. In both branches a tag already used elsewhere is rejected with a
        /// message, and the row is cleared.
        /// </summary>
        private void TagsGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            int selectedCell;
            TagPicker picker;
            TGChangedRoutedEventArgs changedEventArgs;
            string strTag;
            bool isChanged;
            DataGridCell dgcCell;

            // EditingItem is resynced to the committed row when it is stale, meaning it is no
            // longer in oTagsList or points at another row.
            if (oTagsList.IndexOf(EditingItem) == -1 || EditingItem != e.Row.Item)
            {
                EditingItem = (TagsListItem)e.Row.Item;
            }

            selectedCell = Items.IndexOf(EditingItem);
            // The tag cell is column 0. If a TagPicker is found inside it, its typed tag and
            // validation error are copied to the item before any comparison. With no picker, the
            // item keeps its current values.
            dgcCell = DataGridHelper.GetCell(this, selectedCell, 0);
            picker = WPFHelper.FindVisualChild<TagPicker>(dgcCell.Content as ContentPresenter);
            if (picker != null)
            {
                EditingItem.Tag = picker.NameTag;
                EditingItem.Error = picker.ErrorMessage;
            }

            if (!(e.Row.Item is TagsListItem))
            {
                return;
            }

            ((DataGrid)sender).Items.IndexOf(e.Row.Item);
            changedEventArgs = new TGChangedRoutedEventArgs(OnChangeEvent);
            isEditingCell = false;

            if (String.IsNullOrEmpty(itemOldValue.Tag))
            {
                if (((TagsListItem)e.Row.Item).Tag == "")
                {
                    strTag = "";

                    // The tag is still empty after the edit, so when the tag column was edited,
                    // the autocomplete box's text is taken as the tag.
                    if (e.Column.Header.ToString() == StringTable.DGrid_Tag && dgcCell != null && picker != null)
                    {
                        strTag = ((TagAutoCompleteBox)picker.ptbTagName).Text;
                    }

                    ((TagsListItem)e.Row.Item).Tag = strTag;
                }

                if (IsTagInUse((TagsListItem)e.Row.Item))
                {
                    // The handler is detached while the modal message box is shown and the row is
                    // cleared, so edit-ending events raised in that span do not re-enter this
                    // method. It is reattached before returning.
                    CellEditEnding -= TagsGrid_CellEditEnding;
                    CustomMessageBox.Show(String.Format(StringTable.TagsGrid_TagAlreadyInUse, EditingItem.Tag));
                    EditingItem.Tag = "";
                    EditingItem.Error = "";
                    CellEditEnding += TagsGrid_CellEditEnding;
                    return;
                }

                if (((TagsListItem)e.Row.Item).Tag != itemOldValue.Tag)
                {
                    changedEventArgs.Action = TGAction.New;
                    RaiseEvent(changedEventArgs);
                    AddItemToUpdate(EditingItem);
                }
            }
            else
            {
                if (IsTagInUse((TagsListItem)e.Row.Item))
                {
                    CellEditEnding -= TagsGrid_CellEditEnding;
                    CustomMessageBox.Show(String.Format(StringTable.TagsGrid_TagAlreadyInUse, EditingItem.Tag));
                    EditingItem.Tag = "";
                    EditingItem.Error = "";
                    CellEditEnding += TagsGrid_CellEditEnding;
                    return;
                }

                // Clearing an existing tag raises Replaced and queues the old state for deletion.
                if (((TagsListItem)e.Row.Item).Tag == "")
                {
                    changedEventArgs.Action = TGAction.Replaced;
                    RaiseEvent(changedEventArgs);
                    AddItemToRemove((TagsListItem)itemOldValue.Clone());
                }
                else if (((TagsListItem)e.Row.Item).Tag != itemOldValue.Tag)
                {
                    isChanged = true;
                    // When both tags contain "[", they are compared with spaces removed. For
                    // example, "A[ 1 ]" against "A[1]" counts as unchanged, and nothing is queued.
                    if (((TagsListItem)e.Row.Item).Tag.Contains("[") && itemOldValue.Tag.Contains("["))
                    {
                        isChanged = ((TagsListItem)e.Row.Item).Tag.Replace(" ", "") != itemOldValue.Tag.Replace(" ", "");
                    }

                    if (isChanged)
                    {
                        changedEventArgs.Action = TGAction.Replaced;
                        RaiseEvent(changedEventArgs);
                        AddItemToUpdate(EditingItem);
                        // A changed tag queues the new state for update and the old one for
                        // removal; both lookups match on Tag, so the edited row stays.
                        AddItemToRemove((TagsListItem)itemOldValue.Clone());
                    }
                }
                else if (itemOldValue.Item != ((TagsListItem)e.Row.Item).Item)
                {
                    changedEventArgs.Action = TGAction.Replaced;
                    RaiseEvent(changedEventArgs);
                    AddItemToUpdate(EditingItem);
                }
                else
                {
                    // With no change at all, the method returns without refreshing the snapshot or
                    // adding a blank row.
                    return;
                }
            }

            if (EditingItem != null)
            {
                // The snapshot is refreshed so the next edit compares against the committed
                // values.
                itemOldValue = (TagsListItem)EditingItem.Clone();
                if (String.IsNullOrEmpty(EditingItem.Tag) && String.IsNullOrEmpty(EditingItem.Item))
                {
                    oTagsList.Remove(EditingItem);
                }
            }

            isEditingCell = false;
            TryAddNewItem();
        }

        void TagsGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGridCell item;

            // A new edit is cancelled while a cell edit is in progress. Otherwise the cell at the
            // current row and the column's display index goes to BeginEditCell.
            if (IsEditingCell)
            {
                e.Cancel = true;
                return;
            }

            item = DataGridHelper.GetCell(this, Items.IndexOf(CurrentItem as TagsListItem), e.Column.DisplayIndex);
            if (item != null)
            {
                BeginEditCell(item, null);
            }
        }

        /// <summary>
        /// On an empty list this adds one row. Otherwise repeated calls leave at most one trailing
        /// blank row, because the check is on the last row.
        /// </summary>
        public void TryAddNewItem()
        {
            TagsListItem t = new TagsListItem();
            if (this.oTagsList.Count > 0)
            {
                if (String.IsNullOrEmpty(this.oTagsList[this.oTagsList.Count - 1].Item) && String.IsNullOrEmpty(this.oTagsList[this.oTagsList.Count - 1].Tag))
                {
                    return;
                }
            }
            this.oTagsList.Add(t);
            base.ScrollIntoView(t);
        }

        /// <summary>
        /// Inserisce la riga specificata per effettuare l'update
        /// </summary>
        /// <param name="updatedItem"></param>
        public void AddItemToUpdate(TagsListItem updatedItem)
        {
            // Entries are keyed on Tag, so at most one pending entry exists per tag.
            int i = this.UpdatedItems.FindIndex(o => o.Tag == updatedItem.Tag); // Ulteriore controllo che non ci siano già elementi con quel tag

            // The new action is merged with any pending entry. With no entry, a New clone is
            // added. An entry that is not Deleted is replaced by a clone that keeps its action, so
            // a New stays New. A Deleted entry is removed, so deleting and then re-adding the same
            // tag leaves nothing pending. The caller's item has its Action overwritten.
            if (i == -1)
            {
                updatedItem.Action = TGAction.New;
                this.UpdatedItems.Add(updatedItem.Clone() as TagsListItem);
            }
            else if (this.UpdatedItems[i].Action != TGAction.Deleted)
            {
                updatedItem.Action = this.UpdatedItems[i].Action;
                this.UpdatedItems[i] = updatedItem.Clone() as TagsListItem;
            }
            else
            {
                this.UpdatedItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Each item goes through AddItemToUpdate in list order. The parameter named Items hides
        /// the grid's own Items property inside this method.
        /// </summary>
        void AddItemsToUpdate(List<TagsListItem> Items)
        {
            foreach (TagsListItem item in Items)
            {
                this.AddItemToUpdate(item);
            }
        }

        /// <summary>
        /// Inserisce l'elemento rimosso per essere poi eliminato dalla variante
        /// </summary>
        /// <param name="removedItem"></param>
        public void AddItemToRemove(TagsListItem removedItem)
        {
            // The pending entry is found by Tag alone. With no entry, a Deleted clone is added. A
            // pending New entry is dropped, since it was never stored. Any other entry is marked
            // Deleted in place. The passed item's Action is also set to Deleted.
            TagsListItem updatedItem = this.UpdatedItems.Find(o => o.Tag == removedItem.Tag);
            TagsListItem listItem = this.oTagsList.FirstOrDefault(o => o.Tag == removedItem.Tag && o.Item == removedItem.Item);
            if (listItem == null)
            {
                listItem = updatedItem;
            }

            removedItem.Action = TGAction.Deleted;

            if (updatedItem == null)
            {
                this.UpdatedItems.Add(removedItem.Clone() as TagsListItem);
            }
            else if (updatedItem.Action == TGAction.New)
            {
                this.UpdatedItems.Remove(updatedItem);
            }
            else
            {
                updatedItem.Action = TGAction.Deleted;
            }

            // The shown row is matched by Tag and Item; when it is no longer listed, the pending
            // entry found above is passed to Remove.
            this.oTagsList.Remove(listItem);
        }

        /// <summary>
        /// Lancia un evento se il controllo cambia
        /// </summary>
        /// <param name="action"></param>
        public void RaiseOnChangeEvent(TGAction action)
        {
            // Lets code outside the edit handler raise the same change event with a chosen action.
            var arg = new TGChangedRoutedEventArgs(TagsGrid.OnChangeEvent);
            arg.Action = action;
            this.RaiseEvent(arg);
        }
    }
}
