/*
 * Routes menu commands for the database view: save commands push the grid's changes into the
 * document and reset the history, and Undo and Redo step the memento history and replay any
 * query-list step through HandleQueryMessage. Undo and Redo both set dbDocument._isUndoRedo for
 * their whole run and clear it at the end. After each step, the Delete and Rename buttons are
 * switched to match whether the document still holds queries.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using Editors;
using Editors.Controls;
using Memento;
using Kernel;
using InteropServices = System.Runtime.InteropServices;
using IOPath = System.IO.Path;
// The history's query-list steps, under the names Undo and Redo test them by (HandleQueryMessage
// takes RenameQuery as code 0, CopyQuery as 1, DeleteQuery as 2, InsertQuery as 3).
using RenameQuery = DatabaseEditor.RemoveQueryArgs;
using CopyQuery = DatabaseEditor.AddQueryArgs;
using DeleteQuery = DatabaseEditor.RenameQueryArgs;
using InsertQuery = DatabaseEditor.NameChangeArgs;

namespace DatabaseEditor
{
    public partial class DBView
    {
        #region Interface Implementation

        public void MenuCommand(string cmd)
        {
            if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
            {
                // The rest of the save runs only if the grid saves its documents and reports no
                // error; SaveAll still refreshes the grid either way.
                if (TGrid.SaveDocuments(Document.Editor.Container, false) && !TGrid.HasError)
                {
                    // ToList copies the updated items before the document is saved, and SaveGrid
                    // later receives this copy.
                    List<TagsListItem> Queries = TGrid.UpdatedItems.ToList();
                    if (cmd == "Save" || cmd == "SaveAll")
                        Document.Save();
                    else
                        Document.SaveAs();

                    // When SaveCancel is set, the grid, the dirty flag and the history are left as
                    // they were.
                    if (((DBDocument)Document).SaveCancel == false)
                    {
                        // The grid's UpdateGrid handler is detached while the grid is regrouped
                        // and saved, and reattached after SaveGrid, so it does not fire between
                        // these steps.
                        TagsGrid.UpdateViewEvent -= TGrid.UpdateGrid;
                        TGrid.CanOrderCollection = false;
                        TGrid.ForceUpdateGroup(dbDocument.FullName);
                        TGrid.HostName = ((DBDocument)Document).ConnectionString;
                        if (cmd == "SaveAs")
                            TGrid.CanSaveDocuments(Document.Editor.Container, TGrid.oTagsList.ToList());
                        TGrid.SaveGrid(Queries);
                        TagsGrid.UpdateViewEvent += new TagsGrid.UpdateView(TGrid.UpdateGrid);
                        if (TGrid.TGCellChanged)
                            Document.IsDirty = false;
                        // Clearing the history after a completed save stops Undo from stepping
                        // back past the saved state.
                        undoHistory.Clear();
                        TGrid.SaveDocuments(Document.Editor.Container, true);
                    }
                }
                if (cmd == "SaveAll")
                    RefreshTagsGrid();
                return;
            }
            else if (cmd == "Undo")
            {
                Undo();
                return;
            }
            else if (cmd == "Redo")
            {
                Redo();
                return;
            }
        }

        public void Undo()
        {
            if (!undoHistory.CanUndo)
                return;

            dbDocument._isUndoRedo = true;

            // pop previous command (using history class Memento pattern)
            IMemento<ArrayList> current = undoHistory.PeekUndo();
            // A compound step can hold several records. The loop picks the first query-list record
            // so that this record, not the compound, chooses the HandleQueryMessage code; the
            // history's Undo still steps back the whole entry.
            if (current.GetType() == typeof(CompoundMemento<ArrayList>))
            {
                for (int i = 0; i < ((CompoundMemento<ArrayList>)current).Size; i++)
                {
                    IMemento<ArrayList> Query = ((CompoundMemento<ArrayList>)current).PeekAt(i);
                    if (Query.GetType() == typeof(RenameQuery)
                        || Query.GetType() == typeof(CopyQuery)
                        || Query.GetType() == typeof(DeleteQuery))
                    {
                        current = Query;
                        break;
                    }
                }
            }
            // The record is peeked first, so it is read before the history's own Undo steps past
            // it.
            undoHistory.Undo();

            // For example, an undone CopyQuery record gives code 1. InsertQuery is not tested
            // here, and Redo tests InsertQuery in place of DeleteQuery.
            if (current.GetType() == typeof(RenameQuery))
            {
                HandleQueryMessage(0, (HistoryHelpers.ChangeRecord)current);
            }
            else if (current.GetType() == typeof(CopyQuery))
            {
                HandleQueryMessage(1, (HistoryHelpers.ChangeRecord)current);
            }
            else if (current.GetType() == typeof(DeleteQuery))
            {
                HandleQueryMessage(2, (HistoryHelpers.ChangeRecord)current);
            }
            // Unlike Redo, which always sets the dirty flag, Undo lets the history decide whether
            // the document is back at its saved state.
            undoHistory.ClearIsDirty(dbDocument);

            if (dbDocument.Queries.Count > 0)
            {
                // The buttons change only when both disagree with the query count. With a count of
                // 0, Delete enabled and Rename disabled, neither branch runs and both buttons stay
                // as they are.
                if (DeleteButton.IsEnabled == false && RenameButton.IsEnabled == false)
                {
                    DeleteButton.IsEnabled = true;
                    RenameButton.IsEnabled = true;
                }
            }
            else if (DeleteButton.IsEnabled && RenameButton.IsEnabled)
            {
                DeleteButton.IsEnabled = false;
                RenameButton.IsEnabled = false;
            }
            dbDocument._isUndoRedo = false;
        }

        public void Redo()
        {
            if (!undoHistory.CanRedo)
                return;

            dbDocument._isUndoRedo = true;

            // pop command (using history class Memento pattern)
            IMemento<ArrayList> current = undoHistory.PeekRedo();
            // Same selection as in Undo, but the records searched for include InsertQuery in place
            // of DeleteQuery.
            if (current.GetType() == typeof(CompoundMemento<ArrayList>))
            {
                for (int i = 0; i < ((CompoundMemento<ArrayList>)current).Size; i++)
                {
                    IMemento<ArrayList> Query = ((CompoundMemento<ArrayList>)current).PeekAt(i);
                    if (Query.GetType() == typeof(RenameQuery)
                        || Query.GetType() == typeof(CopyQuery)
                        || Query.GetType() == typeof(InsertQuery))
                    {
                        current = Query;
                        break;
                    }
                }
            }
            undoHistory.Redo();

            if (current.GetType() == typeof(RenameQuery))
            {
                HandleQueryMessage(0, (HistoryHelpers.ChangeRecord)current);
            }
            else if (current.GetType() == typeof(CopyQuery))
            {
                HandleQueryMessage(1, (HistoryHelpers.ChangeRecord)current);
            }
            else if (current.GetType() == typeof(InsertQuery))
            {
                HandleQueryMessage(3, (HistoryHelpers.ChangeRecord)current);
            }
            // Any redone step leaves changes that have not been saved, so the document is marked
            // dirty without asking the history.
            dbDocument.IsDirty = true;

            if (dbDocument.Queries.Count > 0)
            {
                if (DeleteButton.IsEnabled == false && RenameButton.IsEnabled == false)
                {
                    DeleteButton.IsEnabled = true;
                    RenameButton.IsEnabled = true;
                }
            }
            else if (DeleteButton.IsEnabled && RenameButton.IsEnabled)
            {
                DeleteButton.IsEnabled = false;
                RenameButton.IsEnabled = false;
            }
            dbDocument._isUndoRedo = false;
        }
        #endregion
    }
}
