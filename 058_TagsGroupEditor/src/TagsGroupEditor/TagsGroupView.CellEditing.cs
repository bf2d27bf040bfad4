/*
 * Manages cell editing in the tags grid and the lifecycle of the tag items in it.
 * PrepareCellForEditing puts a cell into edit mode and stores it in editingCell, and
 * OnCellEditEnding later reads and clears that field. Each tag item is created with callbacks for
 * name validation, removal and change notifications. Every tag change marks the document dirty and
 * keeps one blank row at the end of the list. Tag name edits and alarm notification edits are
 * recorded through the Record methods when their changing notifications arrive.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Editors.Controls;
using Kernel;
using WPFHelpers;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Windows.Threading;
using WPFHelpers.Controls;
using ConfigSuite;
using WPFHelpers.MockHelper;
using PropertyContainers;



namespace TagsGroupEditor
{
    /// <summary>
    /// Interaction logic for TagsGroupView.xaml
    /// </summary>
    public partial class TagsGroupView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both paths set e.Cancel, so the grid's own edit ending is always cancelled, and the
        /// cell's IsEditing flag is set directly instead.
        /// </summary>
        void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (editingCell is null)
                return;

            ContentPresenter cellContent = editingCell.Content as ContentPresenter;
            TagPicker tagPicker = Mock.FindVisualChild<TagPicker>(cellContent);

            if (tagPicker is not null)
            {
                // Both tests must hold: a picker that shows an error but has no text does not keep
                // the cell open.
                if (!string.IsNullOrEmpty(tagPicker.ErrorMessage) && !string.IsNullOrEmpty(tagPicker.GetText()))
                {
                    // Keeps the cell in edit mode and reapplies the template and layout so the
                    // picker stays visible with its error. editingCell stays set, so the next edit
                    // ending checks the cell again.
                    editingCell.IsEditing = true;
                    cellContent.ApplyTemplate();
                    cellContent.UpdateLayout();
                    e.Cancel = true;
                    return;
                }
            }

            editingCell.IsEditing = false;
            editingCell = null;
            e.Cancel = true;
        }

        void EnsureTrailingEmptyTag()
        {
            // Adds a row when the list is empty or the last item has a name. Typing into the blank
            // last row raises a property change, which calls this method and appends a new blank
            // row.
            if (GroupTags.Count == 0 || !string.IsNullOrEmpty(GroupTags.Last().TagName))
                AddTagItem();            
        }

        void AddTagItem()
        {
            TagsGroupItem item = new TagsGroupItem();
            item.RegisterValidateTagName(IsTagNameUnique);
            item.RegisterRemoveItem(OnRemoveTagItem);
            // Index is the item's position when it is appended; for example, with two items
            // already in the list, the new item gets 2.
            item.Index = GroupTags.Count;
            item.RegisterOnPropertyChanged(OnTagItemPropertyChanged);
            item.RegisterOnPropertyChanging(OnTagItemPropertyChanging);

            GroupTags.Add(item);
        }

        void OnRemoveTagItem(TagsGroupItem item)
        {
            RemoveTagItem(item, true);
        }

        void OnTagItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            TagsGroupItem item = sender as TagsGroupItem;
            // Only TagName changes are recorded, and only when the sender is a TagsGroupItem.
            if (e.PropertyName == nameof(TagsGroupItem.TagName) && item is not null)
                RecordTagNameChange(item);
        }

        void AlarmsManager_OnPropertyChangingHandler(object sender, PropertyChangingEventArgs e)
        {
            TagsGroupDocumentProperty property = sender as TagsGroupDocumentProperty;

            if (property is not null)
            {
                if (e.PropertyName == "RemoveAlarmNotificationItems")
                {
                    // The removal is recorded only when RemovingItemIndex falls inside the list,
                    // so the indexer cannot throw.
                    if (property.DocumentAlarmNotification.RemovingItemIndex >= 0 && property.DocumentAlarmNotification.AlarmNotificationItems.Count > property.DocumentAlarmNotification.RemovingItemIndex)
                    {
                        AlarmNotificationItem item = property.DocumentAlarmNotification.AlarmNotificationItems[property.DocumentAlarmNotification.RemovingItemIndex];

                        RecordAlarmItemRemoval(item);
                    }
                }
                else if (e.PropertyName == "AddAlarmNotificationItems")
                {
                    // Additions are recorded by passing the current item count rather than an
                    // item.
                    RecordAlarmItemDeletion(property.DocumentAlarmNotification.AlarmNotificationItems.Count);
                }
                else
                {
                    // Any other property name is recorded as a change at the document property's
                    // SelectedIndex.
                    RecordAlarmItemChange(property.SelectedIndex);
                }
            }
        }


        void OnTagItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            document.IsDirty = true;
            EnsureTrailingEmptyTag();
        }

        private void OnDocumentPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A change to Name does not mark the document dirty; every other property change does.
            if(e.PropertyName != "Name")
            {
                document.IsDirty = true;
            }
        }

        void PrepareCellForEditing(DataGridCell cell)
        {
            // IndexOf returns -1 when the cell's content is not one of the grid's items, which
            // leaves the grid with no selected row.
            dgTags.SelectedIndex = dgTags.Items.IndexOf((cell.Content as ContentPresenter).Content as TagsGroupItem);
            cell.IsSelected = true;
            cell.IsEditing = true;
            ContentPresenter cellContent = cell.Content as ContentPresenter;
            // The template is applied and the layout updated first, so that the TagPicker exists
            // in the visual tree before it is searched for.
            cellContent.ApplyTemplate();
            cellContent.UpdateLayout();
            TagPicker tagPicker = Mock.FindVisualChild<TagPicker>(cellContent);

            if (tagPicker is not null)
                tagPicker.GetFocus();

            editingCell = cell;
        }

        public void FocusOnGrid()
        {
            dgTags.Focus();
        }
        public void SelectAll()
        {
            dgTags.SelectAll();
        }

        public void UnselectAll()
        {
            dgTags.UnselectAll();
        }
    }
}
