/*
 * This partial view class connects the tag grid and the alarm notification rows to the undo
 * history. BindGroupTags wires each tag item's name validation, change and removal callbacks back
 * into this view. Each Record method builds a memento addressed by two indices: the edited
 * collection's position in editableItems and the row's position within that collection. Every
 * memento goes through PushTagsGroupMemento. Removal records the memento first, then removes the
 * row, keeps the trailing empty row and marks the document dirty.
 */
using AlarmItemChangeMementos;
using AlarmItemDeletionMementos;
using AlarmItemRemovalMementos;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Messages;
using Memento;
using PropertyContainers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using TagNameMementos;
using TagRemovalMementos;
using TagsGroupEditor.Mementos;

namespace TagsGroupEditor
{
    public partial class TagsGroupView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Used to set focus on a Tag.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            // References of any other type are ignored without a change of selection.
            if (reference is not TagsGroupEditorReference tagsGroupEditorReference) return;
            string tagName = tagsGroupEditorReference.GetReferenceInfo();
            foreach (TagsGroupItem item in dgTags.Items)
            {
                if (item.TagName != tagName) continue;
                dgTags.SelectedItem = item;
                // SelectedIndex already reflects the item just selected, so the grid scrolls to
                // that same row before taking focus.
                dgTags.ScrollIntoView(dgTags.Items[dgTags.SelectedIndex]);
                dgTags.Focus();
                return;
            }
        }

        public IPropertyContainer getPropertyForDoc()
        {
            // The container is created once and cached, so its two handlers are registered only on
            // the first call.
            if (propertyContainer == null)
            {
                propertyContainer = new TagsGroupDocumentProperty((TagsGroupDocument)Document);
                propertyContainer.RegisterOnPropertyChanged(OnDocumentPropertyChanged);
                propertyContainer.RegisterOnPropertyChanging(AlarmsManager_OnPropertyChangingHandler);
            }

            return propertyContainer;
        }

        /// <summary>
        /// Initializes the tag datagrid.
        /// </summary>
        private void BindGroupTags()
        {
            // Clearing ItemsSource first forces the grid to rebind even when GroupTags is the same
            // collection instance as before.
            dgTags.ItemsSource = null;
            dgTags.ItemsSource = GroupTags;

            //Initializes the TagsGroupItems.
            for (int i = 0; i < GroupTags.Count; i++)
            {
                var item = GroupTags[i];
                item.RegisterValidateTagName(IsTagNameUnique);
                item.RegisterOnPropertyChanged(OnTagItemPropertyChanged);
                item.RegisterOnPropertyChanging(OnTagItemPropertyChanging);
                item.RegisterRemoveItem(OnRemoveTagItem);

                // Index is the item's position at bind time. A row appended afterwards by
                // EnsureTrailingEmptyTag is not covered by this loop.
                item.Index = i;
            }

            EnsureTrailingEmptyTag();
        }

        /// <summary>
        /// Validates the tag name by checking for a duplicate name.
        /// </summary>
        /// <param name="tagName"></param>
        private bool IsTagNameUnique(string tagName)
        {
            // An empty or null name always passes, so blank rows never fail validation.
            if (string.IsNullOrEmpty(tagName)) return true;

            // The comparison ignores case, so "Tag1" and "TAG1" count as duplicates. Every row in
            // the list is checked.
            foreach (var tag in GroupTags)
                if (tag.TagName.ToUpper() == tagName.ToUpper()) return false;

            return true;
        }

        /// <summary>
        /// Push the tags group memento into the history.
        /// </summary>
        /// <param name="memento"></param>
        public void PushTagsGroupMemento(TagsGroupMemento memento)
        {
            // During undo or redo, the changes being replayed would otherwise be pushed as new
            // history entries.
            if (undoHistory.InUndoRedo) return;
            undoHistory.Do(memento);
        }

        /// <summary>
        /// Records the tag name of the item in the history.
        /// </summary>
        /// <param name="tagsGroupItem"></param>
        private void RecordTagNameChange(TagsGroupItem tagsGroupItem)
        {
            // Records the name the item holds at the moment of the call, together with its row
            // position.
            var memento = new TagNameMemento(editableItems.IndexOf(GroupTags), GroupTags.IndexOf(tagsGroupItem), tagsGroupItem.TagName);
            PushTagsGroupMemento(memento);
        }

        /// <summary>
        /// Records the removal of the item in the history.
        /// </summary>
        private void RecordTagRemoval(TagsGroupItem tagsGroupItem)
        {
            var memento = new TagRemovalMemento(editableItems.IndexOf(GroupTags), GroupTags.IndexOf(tagsGroupItem), tagsGroupItem);
            PushTagsGroupMemento(memento);
        }

        #region Alarm Events

        /// <summary>
        /// Records the state of an alarm notification item in the history.
        /// </summary>
        /// <param name="rowIndex"></param>
        private void RecordAlarmItemChange(int rowIndex)
        {
            var alarmNotification = document.AlarmNotification;
            // Rows out of range are ignored. For example, rowIndex 3 with three items returns
            // without recording anything.
            if (rowIndex < 0) return;
            if (alarmNotification.AlarmNotificationItems.Count <= rowIndex) return;

            var alarmNotificationItem = alarmNotification.AlarmNotificationItems[rowIndex];
            // A clone is stored so that later edits to the live item do not alter the recorded
            // state.
            var memento = new AlarmItemChangeMemento(editableItems.IndexOf(alarmNotification), rowIndex, alarmNotificationItem.Clone() as AlarmNotificationItem);
            PushTagsGroupMemento(memento);
        }

        /// <summary>
        /// Records the removal of an alarm notification item in the history.
        /// </summary>
        /// <param name="alarmNotificationItem"></param>
        private void RecordAlarmItemRemoval(AlarmNotificationItem alarmNotificationItem)
        {
            var alarmNotification = document.AlarmNotification;
            var memento = new AlarmItemRemovalMemento(editableItems.IndexOf(alarmNotification), alarmNotification.AlarmNotificationItems.IndexOf(alarmNotificationItem), alarmNotificationItem);
            PushTagsGroupMemento(memento);
        }

        /// <summary>
        /// Records the deletion of an alarm notification row in the history.
        /// </summary>
        private void RecordAlarmItemDeletion(int rowIndex)
        {
            var alarmNotification = document.AlarmNotification;
            var memento = new AlarmItemDeletionMemento(editableItems.IndexOf(alarmNotification), rowIndex);
            PushTagsGroupMemento(memento);
        }

        #endregion

        #region Remove TagsGroupItem

        private void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            // The row of the last selected cell is used. If that row is not a TagsGroupItem, the
            // cast yields null and RemoveTagItem returns.
            RemoveTagItem(dgTags.SelectedCells?.LastOrDefault().Item as TagsGroupItem, false);
        }

        private void RemoveTagItem(TagsGroupItem tagItem, bool bSkipPrompt = false)
        {
            if (tagItem == null) return;

            // The last row is the trailing empty placeholder and cannot be removed. For example,
            // with four rows, a request for index 3 returns.
            if (GroupTags.IndexOf(tagItem) == GroupTags.Count - 1) return;

            if (bSkipPrompt || WPFHelpers.MockHelper.Mock.notification.Show(StringTable.RecipeView_ConfirmRemoveOne_Text, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The removal is recorded before the row is removed, so GroupTags.IndexOf still
                // finds the item's position.
                RecordTagRemoval(tagItem);
                GroupTags.Remove(tagItem);
                // Re-adds the empty placeholder row in case the removal left the grid without one.
                EnsureTrailingEmptyTag();
                Document.IsDirty = true;
            }
        }
        #endregion
    }
}
