/*
 * Handles keyboard and selection input for the tags grid, dgTags. Key presses go through
 * HandleGridKeyDown: Ctrl+V pastes, F3 cancels the current cell's edit, and plain typing keys
 * prepare the current cell for editing. Delete removes the selected rows as one undo step, but
 * only after the user confirms. HandleBeginningEdit sends whichever cell is starting an edit to
 * PrepareCellForEditing. GridView_SelectedCellsChanged updates SelectedTag and a clone of it, and
 * resets the shared editingCell field once that cell loses selection.
 */
using Memento;
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite;
using WPFHelpers.Controls;
using WPFHelpers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using WPFHelpers.MockHelper;
using Editors.Controls;

namespace TagsGroupEditor
{
    public partial class TagsGroupView
    {
        void HandleGridKeyDown(object sender, KeyEventArgs e)
        {
            // Clears the cell's IsEditing flag before calling CancelEdit. It does nothing when
            // there is no current item, the item is not in Items, or the cell is not editing.
            void cancelEdit()
            {
                if (dgTags.CurrentItem == null || dgTags.Items.IndexOf(dgTags.CurrentItem) <= -1)
                    return;

                DataGridCell cell = Mock.GetCell(dgTags, dgTags.Items.IndexOf(dgTags.CurrentItem), dgTags.CurrentColumn.DisplayIndex);

                if (cell == null || !cell.IsEditing)
                    return;

                cell.IsEditing = false;
                dgTags.CancelEdit();
            }

            void addRow()
            {
                if (dgTags.CurrentItem == null || dgTags.Items.IndexOf(dgTags.CurrentItem) <= -1)
                    return;

                DataGridCell cell = Mock.GetCell(dgTags, dgTags.Items.IndexOf(dgTags.CurrentItem), dgTags.CurrentColumn.DisplayIndex);

                if (cell == null)
                    return;

                // A cell that already holds a TagPicker is left as it is, so further typing does
                // not prepare it again.
                if (Mock.FindVisualChild<TagPicker>(cell.Content as ContentPresenter) != null)
                    return;

                PrepareCellForEditing(cell);
            }

            void delete()
            {
                // Selected cells are reduced to distinct rows. A row with three selected cells is
                // added once, and rows whose TagName is empty are skipped.
                List<TagsGroupItem> tempList = new List<TagsGroupItem>();

                foreach (DataGridCellInfo info in dgTags.SelectedCells)
                {
                    if (info.Item is not TagsGroupItem || tempList.Contains((TagsGroupItem)info.Item))
                        continue;

                    if (string.IsNullOrEmpty(((TagsGroupItem)info.Item).TagName))
                        continue;

                    tempList.Add(info.Item as TagsGroupItem);
                }

                // If any text box in a chosen row has focus, Delete is taken as text editing, and
                // no row is removed.
                bool isTyping = false;
                foreach (TagsGroupItem item in tempList)
                {
                    if (item == null || string.IsNullOrEmpty(item.TagName))
                        continue;

                    DataGridRowFix row = dgTags.ItemContainerGenerator.ContainerFromItem(item) as DataGridRowFix;
                    if (row == null)
                        continue;

                    List<PhiTextBox> textBoxes = WPFHelper.FindAllVisualChild<PhiTextBox>(row);
                    for (int i = 0; i < textBoxes.Count; i++)
                        isTyping |= textBoxes[i].IsFocused;
                }

                if (isTyping)
                    return;

                // Uses the singular text for exactly one row and the plural text otherwise. Any
                // answer other than Yes cancels the delete.
                if (Mock.notification.Show(tempList.Count == 1 ? StringTable.RecipeView_ConfirmRemoveOne_Text : StringTable.RecipeView_ConfirmRemove_Text, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // The removals are grouped into one compound step, so a single undo restores every
                // deleted row together.
                undoHistory.BeginCompoundDo();

                foreach (TagsGroupItem item in tempList)
                    RemoveTagItem(item, true);

                undoHistory.EndCompoundDo();
            }

            switch (e.Key)
            {
                // Returns early, which skips the Delete check below, and marks the key handled so
                // the grid does not process it further.
                case Key.V when Keyboard.Modifiers == ModifierKeys.Control:
                    Paste();
                    e.Handled = true;
                    return;
                case Key.F3:
                    cancelEdit();
                    break;
                // Covers digits and letters, numpad keys and OEM punctuation. Ctrl or Alt
                // combinations are treated as shortcuts, not typing.
                case >= Key.D0 and <= Key.Z:
                case >= Key.NumPad0 and <= Key.Divide:
                case >= Key.Oem1 and <= Key.Oem102:
                    if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt)
                        break;
                    addRow();
                    break;
            }

            // Delete is checked after the switch and runs only when at least one cell is selected.
            if (e.Key != Key.Delete || dgTags.SelectedCells.Count <= 0)
                return;

            delete();
        }

        private void HandleBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int column;
            DataGridCellsPresenter dataGridCell;
            DataGridCell cell;
            // When an input event started the edit and its source is the cell itself, that cell is
            // prepared directly.
            if (e.EditingEventArgs != null)
            {
                cell = e.EditingEventArgs.Source as DataGridCell;
                if (cell != null)
                {
                    PrepareCellForEditing(cell);
                    return;
                }
            }

            if (e.Row == null || e.Column == null)
                return;

            // Without such a cell, only an edit in the column at display index 0 is handled. That
            // cell is taken from the row's cells presenter at index 0.
            column = e.Column.DisplayIndex;
            if (column != 0)
                return;

            dataGridCell = DataGridHelper.GetVisualChild<DataGridCellsPresenter>(e.Row);
            if (dataGridCell != null)
            {
                cell = (DataGridCell)dataGridCell.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell != null)
                    PrepareCellForEditing(cell);
            }
        }

        private void GridView_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (e.AddedCells.Count > 0)
            {
                // Only the first added cell decides SelectedTag, and a separate clone of it is
                // stored alongside.
                var cellInfo = e.AddedCells[0];
                var item = cellInfo.Item as TagsGroupItem;
                if (item != null)
                {
                    SelectedTag = item;
                    SelectedTagCopy = item.Clone() as TagsGroupItem;
                }
            }

            // An editing cell that is still selected keeps its state. Otherwise its IsEditing flag
            // is cleared and the reference is dropped.
            if (editingCell == null || editingCell.IsSelected)
                return;

            editingCell.IsEditing = false;
            editingCell = null;
        }
    }
}
