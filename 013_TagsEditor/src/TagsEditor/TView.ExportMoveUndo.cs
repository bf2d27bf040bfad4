/*
 * The TView partial adds tag export and import, moving the selected tag row with undo records, and
 * the Undo entry point. Export and Import both check document.IsDirty first and go through the
 * "Save" menu command. Export waits for the document's saved event before running ExportTags on
 * the dispatcher, while Import goes on only if saving cleared the dirty flag. Every move (up,
 * down, to first, to last, drag-drop) reads the selected row's Index before the list moves it. It
 * then pushes a TagInsertMemento holding that index onto undoRedoHistory and marks the document
 * dirty.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Memento;
using WPFHelpers;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using TagListMementos;
using System.Windows.Data;
using System.Collections.Concurrent;

namespace TagsEditor
{
	/// <summary>
	/// Interaction logic for TView.xaml
	/// </summary>
	public partial class TView : Grid, IView, ISelectable
	{
        #region Private Methods

        /// <summary>
        /// Builds a tab-separated row over the seven columns Name, Type, Dimension, Size1, Size2,
        /// Size3, Dynamic. The cells of line go in from column start, and every column before or
        /// after them is taken from selectedTag. For example, start 2 and line "a\tb" give Name,
        /// Type, a, b, Size2, Size3, Dynamic. A null tag or an empty line returns an empty string.
        /// </summary>
        private string ProcessTagData(int start, string line, TagWrapper selectedTag)
        {
	        StringBuilder res = new StringBuilder();
	        if (selectedTag != null && !string.IsNullOrEmpty(line))
	        {
                string[] splitLine = line.Split('\t');

                for (int j = 0; j < start; j++)
                {
                    switch (j)
                    {
                        case 0: res.Append(selectedTag.Name); break;
                        case 1: res.Append(selectedTag.Type); break;
                        case 2: res.Append(selectedTag.Dimension); break;
                        case 3: res.Append(selectedTag.Size1); break;
                        case 4: res.Append(selectedTag.Size2); break;
                        case 5: res.Append(selectedTag.Size3); break;
                        case 6: res.Append(selectedTag.Dynamic); break;
                    }
                    res.Append('\t');
                }

                // Every cell of line is appended, even when start plus the cell count runs past
                // seven columns.
                for (int i = start; i < start + splitLine.Length; i++)
                {
                    res.Append(splitLine[i - start]);
                    res.Append('\t');
                }

                // Runs only while start plus the cell count is below seven; k < 6 leaves no tab
                // after the Dynamic column.
                for (int k = start + splitLine.Length; k < 7; k++)
                {
                    switch (k)
                    {
                        case 0: res.Append(selectedTag.Name); break;
                        case 1: res.Append(selectedTag.Type); break;
                        case 2: res.Append(selectedTag.Dimension); break;
                        case 3: res.Append(selectedTag.Size1); break;
                        case 4: res.Append(selectedTag.Size2); break;
                        case 5: res.Append(selectedTag.Size3); break;
                        case 6: res.Append(selectedTag.Dynamic); break;
                    }
                    if (k < 6)
                        res.Append('\t');
                }
	        }
	        // Removes the tab left after a pasted cell that ends the row, along with any trailing
	        // empty cells.
	        return res.ToString().TrimEnd('\t');
        }


        private void Export()
        {
            if (document == null)
                return;

            if (document.IsDirty)
            {
                if (CustomMessageBox.Show(Window.GetWindow(this), StringTable.TView_ImportExport_Confirm_Text,
                            StringTable.TView_Export_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return;

                // The handler is registered before Save is issued, so the export runs once saving
                // completes. Answering No exports nothing.
                document.RegisterSaved(OnDocumentSaved);
                MenuCommand("Save");
            }
            else
            {
                PerformExport();
            }
        }

        private void PerformExport()
        {
            try
            {
                // Runs ExportTags synchronously on the UI thread; a failure is only logged, with
                // no message shown to the user.
                Dispatcher.Invoke(ExportTags);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Export_Message + " " + ex.Message);
            }
        }

        private void OnDocumentSaved(object sender, EventArgs e)
        {
            PerformExport();

            // The handler unregisters itself so later saves do not export again.
            if (document != null)
                document.UnregisterSaved(OnDocumentSaved);
        }

        public void DecreaseTagIndex()
	    {
	        var selectedItem = TagList.GetSelectedItem();
            if (selectedItem == null)
                return;

	        // The index is read before the swap so the memento can return the row to where it was.
	        int orderIndex = selectedItem.Data.Index;
            // The swap direction is given by the flag: false here, true in IncreaseTagIndex. A
            // failed swap records no undo step.
            if (!TagList.SwapSelectedRow(false))
                return;
	        undoRedoHistory.Do(new TagInsertMemento(this, selectedItem, orderIndex));
	        document.IsDirty = true;
        }

	    public void IncreaseTagIndex()
	    {
	        var selectedItem = TagList.GetSelectedItem();
	        if (selectedItem == null)
	            return;

	        int orderIndex = selectedItem.Data.Index;

	        if (!TagList.SwapSelectedRow(true))
	            return;

            undoRedoHistory.Do(new TagInsertMemento(this, selectedItem, orderIndex));
            document.IsDirty = true;
	    }

	    public void SetTagIndexToZero()
	    {
	        var selectedItem = TagList.GetSelectedItem();

	        if (selectedItem == null)
	            return;

	        int orderIndex = selectedItem.Data.Index;

	        if (!TagList.MoveSelectedRow(0))
	            return;

            undoRedoHistory.Do(new TagInsertMemento(this, selectedItem, orderIndex));
            document.IsDirty = true;
	    }


	    public void SetTagIndexToMax()
	    {
	        var selectedItem = TagList.GetSelectedItem();

	        if (selectedItem == null)
	            return;

	        int orderIndex = selectedItem.Data.Index;

            // The last valid position is the count minus one, e.g. 10 rows give 9.
            int numItems = ((CollectionView)(TagList.Items)).Count - 1;

	        if (!TagList.MoveSelectedRow(numItems))
	            return;

            undoRedoHistory.Do(new TagInsertMemento(this, selectedItem, orderIndex));
            document.IsDirty = true;
	    }

	    #region Drag Handling

	    /// <summary>
	    /// The drop is cancelled when there is no row under the mouse, no selection, the target is
	    /// the dragged row itself, or the target is not a DataWrapper&lt;TagWrapper&gt;.
	    /// </summary>
	    private void OnRowDrop(object sender, DragEventArgs e)
	    {
            if (TagList.RowUnderDraggedMouse == null)
            {
                TagList.CancelDrag();
                return;
            }

	        var origSelection = TagList.GetSelectedItem();

	        if (origSelection == null)
	        {
	            TagList.CancelDrag();
                return;
            }

            if (origSelection == TagList.RowUnderDraggedMouse.Item)
            {
                TagList.CancelDrag();
                return;
            }

	        var newSelection = TagList.RowUnderDraggedMouse.Item as DataWrapper<TagWrapper>;

            if (newSelection == null)
            {
                TagList.CancelDrag();
                return;
            }

            int orderIndex = origSelection.Data.Index;

            // DropDraggedRow reports no result, so the memento is pushed without a success check.
            TagList.DropDraggedRow();

	        undoRedoHistory.Do(new TagInsertMemento(this, origSelection, orderIndex));
	        document.IsDirty = true;
        }

	    #endregion Drag Handling

        #endregion Private Methods

        private void Import()
        {
            if (document.IsDirty)
            {
                if (CustomMessageBox.Show(Window.GetWindow(this), StringTable.TView_ImportExport_Confirm_Text, StringTable.TView_Import_Confirm_Caption,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    MenuCommand("Save");

                // Checked again after the prompt: a No answer, or a save that leaves the document
                // dirty, stops the import.
                if (document.IsDirty)
                    return;
            }

            try
            {
                // IOException is shown to the user and logged; any other exception is only logged.
                Dispatcher.Invoke(ImportTagsFromFile);
            }
            catch (IOException ex)
            {
                CustomMessageBox.Show(ex.Message, StringTable.Import_ErrorMessage);
                Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Import_ErrorMessage + " " + ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, StringTable.Import_ErrorMessage + " " + ex.Message);
            }
        }

        #region IView implementation

        public bool CanReselectInUndoRedo
	    {
	        get { return canReselectInUndoRedo; }
	    }

	    public void Undo()
        {
            if (!undoRedoHistory.CanUndo)
                return;

            // Taken before undoing: when the selection count differs from the count in
            // indexTagWrappers, the list scrolls back to the first row at the end.
            bool rowsAddedDeleted = selectedItems.Count != indexTagWrappers.Count;

            // When this comparison holds, the selection is cleared and reselection is turned off
            // for the undo. Otherwise a selected sample-tag property undoes its own pending change
            // before the history step.
            if (TagList.CompareSelectedItemsWithOne(false, true, false))
            {
                TagList.SelectedIndex = -1;
		        canReselectInUndoRedo = false;
	        }
	        else if (SelectedTProperty is TPropertySampleTag)
	        {
	            ((TPropertySampleTag) SelectedTProperty).Undo();
	        }

            undoRedoHistory.Undo();

            // Reselection is turned back on once the history step is applied.
            canReselectInUndoRedo = true;

            // The document is marked dirty first, and then undoRedoHistory is given the document
            // to clear that flag through ClearIsDirty.
            document.IsDirty = true;

            undoRedoHistory.ClearIsDirty(document);

            if (rowsAddedDeleted && TagList.Items.Count > 0)
                TagList.ScrollIntoView(TagList.Items[0]);
        }

	    #endregion IView implementation

	}
}
