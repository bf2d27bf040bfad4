/*
 * Applies replayed query history records, tags grid edits and highlight requests to a database
 * view, and also supplies document properties and the database file path. A query record arrives
 * as an integer action code plus a change record. Each branch updates the document, the local
 * query list and the query name combo box, then sets the selection. Tags grid changes become
 * undoable mementos that find their lists by index in UndoableControls, and each change marks the
 * document dirty. Highlight moves the selection or the focus based on the reference type and its
 * info string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Editors;
using Editors.Controls;
using Kernel.Messages;
using DatabaseEditor.Objects.Properties;
using Memento.Controls;
using WPFHelpers;


namespace DatabaseEditor
{
    /// <summary>
    /// Interaction logic for DBView.xaml
    /// </summary>
    public partial class DBView : ScrollViewer, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// The value of e picks the action: 0 removes, 1 adds, and 2 or 3 renames; any other value
        /// does nothing. The record o must be of the matching args type, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void HandleQueryMessage(int e, HistoryHelpers.ChangeRecord o)
        {
            if (e == 0)
            {
                RemoveQueryArgs removeArgs = (RemoveQueryArgs)o;
                dbDocument.RemoveQuery((DBQuery)removeArgs.GetQuery());
                // Setting ItemsSource to null first makes the combo box rebind, even when
                // QueriesForCombo returns the same collection instance.
                cbNameQuery.ItemsSource = null;
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                // Selection moves to the last query in the list before the record's query is removed
                // from it.
                SelectedQuery = queries[queries.Count - 1];
                // The list must hold at least one query before this branch runs, because the line
                // above indexes its last element.
                queries.Remove((DBQuery)removeArgs.GetQuery());
            }
            else if (e == 1)
            {
                AddQueryArgs addArgs = (AddQueryArgs)o;
                // The record's query goes back into the local list before the document gets the
                // same query.
                queries.Add((DBQuery)addArgs.GetQuery());
                dbDocument.AddQuery((DBQuery)addArgs.GetQuery());
                cbNameQuery.ItemsSource = null;
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                SelectedQuery = (DBQuery)addArgs.GetQuery();
            }
            else if (e == 2 || e == 3)
            {
                // Code 2 reads the new name from a RenameQueryArgs and code 3 reads it from a
                // NameChangeArgs. Both act on currentQuery, not on a query carried by the record.
                string newName = e == 2 ? ((RenameQueryArgs)o).GetNewName() : ((NameChangeArgs)o).GetNewName();
                DBQuery query = currentQuery;
                // The old name is kept here so that RenameQueryInTags can move tag references from
                // the old name to the new one once the rename is done.
                string oldName = query.Name;
                dbDocument.RemoveQuery(currentQuery);
                dbDocument.RenameQuery(query, newName);
                cbNameQuery.ItemsSource = null;
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                SelectedQuery = query;
                RenameQueryInTags(oldName, newName);
            }
        }

        /// <summary>
        /// Both counts read straight from undoHistory on each call, with no cached value.
        /// </summary>
        public int UndoCount
        {
            get
            {
                return undoHistory.UndoCount;
            }
        }

        public int RedoCount
        {
            get
            {
                return undoHistory.RedoCount;
            }
        }

        /// <summary>
        /// The container is created once, from the document cast to DBDocument. Later calls return
        /// that same instance.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (docProperty == null)
                docProperty = new DatabaseDocProperty((DBDocument)(((ICommunicationView)this).Document));

            return docProperty;
        }

        private void OnBrowseItemRequested(object sender, RoutedEventArgs e)
        {
            // When the sender is not inside a Window, MockHelper.Mock.MainWindow is used as the
            // owner for the browse dialog.
            Window window = WPFHelper.GetVisualParent<Window>(sender as Visual);
            if (window == null)
                window = MockHelper.Mock.MainWindow;
            TGRoutedEventArgs args = (TGRoutedEventArgs)e;
            // The result goes back through args.NewItem, so the grid that raised the event can
            // read the chosen item.
            args.NewItem = Document.BrowseItem(window, args.CurrentItem);
        }

        private void OnTagsGridChanged(object sender, RoutedEventArgs e)
        {
            TagsGrid grid = (TagsGrid)sender;
            TGChangedRoutedEventArgs args = (TGChangedRoutedEventArgs)e;
            // The undo steps store list positions in UndoableControls, not the lists themselves, so
            // replay depends on both lists keeping their places.
            int listIndex = UndoableControls.IndexOf(TGrid.oTagsList);
            int updatedIndex = UndoableControls.IndexOf(TGrid.UpdatedItems);
            // No memento is pushed while a cell is still being edited, but the document is still
            // marked dirty. Any action other than Insert or Replace is recorded as a removal at
            // SelectedIndex.
            if (!grid.IsEditingCell)
            {
                if (args.Action == TGAction.Insert)
                    PushMemento(new TagsGridInsertMemento(listIndex, updatedIndex, TGrid.EditingIndex, false));
                else if (args.Action == TGAction.Replace)
                    PushMemento(new TagsGridReplaceMemento(listIndex, updatedIndex, TGrid.EditingIndex, TGrid.ItemOldValue.Tag, TGrid.ItemOldValue.Item));
                else
                    PushMemento(new TagsGridRemoveMemento(listIndex, updatedIndex, TGrid.SelectedIndex, TGrid.ItemOldValue, false));
            }
            Document.IsDirty = true;
        }

        public bool DeleteTGCommunication()
        {
            // The copy lets both SaveDocuments calls get the list as it stood before
            // DeleteTGCommunication runs. If the first save fails, nothing is deleted and false is
            // returned. The result of the second save is ignored.
            List<TagsListItem> items = new List<TagsListItem>(TGrid.oTagsList);
            if (!TGrid.SaveDocuments(Document.Editor.Container, false, items, true))
                return false;
            TGrid.DeleteTGCommunication();
            TGrid.SaveDocuments(Document.Editor.Container, true, items, true);
            return true;
        }

        #region Events
        public void RenameOpenedTagsGrid()
        {
            //Rename delle tabelle aperte
            TGrid.ForceUpdateGroup(dbDocument.FullName);
        }

        public void Highlight(EditorReference reference)
        {
            TGrid.UnselectAllCells();
            if (reference is TagEditorReference)
            {
                // A negative SelectedIndex after this call means no row was selected, so nothing
                // is scrolled.
                TGrid.TagsGrid_Highlight(((TagEditorReference)reference).m_sName);
                if (TGrid.SelectedIndex < 0)
                    return;
                if (TGrid.Items.Count > TGrid.SelectedIndex)
                    TGrid.ScrollIntoView(TGrid.Items[TGrid.SelectedIndex]);
                return;
            }
            if (reference is DataBaseEditorReference)
            {
                //Sto cercando info all'interno della view del database
                if (reference.GetReferenceInfo() == "Enable")
                {
                    System.Windows.Input.FocusManager.SetFocusedElement(this, BControl.expContent());
                    BControl.FocusTagExpression();
                }
                else if (reference.GetReferenceInfo() == "StatusWrite")
                {
                    tpStatusWrite.GetTextObj().Focus();
                    tpStatusWrite.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo() == "StatusRead")
                {
                    tpStatusRead.GetTextObj().Focus();
                    tpStatusRead.GetTextObj().SelectAll();
                }

                else if (reference.GetReferenceInfo() == "Status")
                {
                    tpStatus.GetTextObj().Focus();
                    tpStatus.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo() == "Tags List")
                {
                    TGrid.TagsGrid_Highlight(((DataBaseEditorReference)reference).TagName);
                    // Unlike the TagEditorReference branch, this one does not check Items.Count
                    // before indexing.
                    if (TGrid.SelectedIndex >= 0)
                        TGrid.ScrollIntoView(TGrid.Items[TGrid.SelectedIndex]);
                }
            }
        }
        /// <summary>
        /// This property only stores the reference. Nothing in this code reads it back.
        /// </summary>
        public EditorReference LateHighlight
        {
            get
            {
                return editorReference;
            }
            set
            {
                editorReference = value;
            }
        }
        public void UpdateDBPath()
        {
            string[] parameters;
            if (Settings == null)
                return;

            if (Settings.ConnectionString != null)
            {
                // Example: for "Provider=P;Data Source=\"data.db\"", the second part matches and
                // DBFilePath becomes data.db. The prefix test is case-sensitive and fails if there
                // is a space before the key. Only the first match is used.
                parameters = Settings.ConnectionString.Split(';');
                for(int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].StartsWith("Data Source="))
                    {
                        Settings.DBFilePath = parameters[i].Replace("Data Source=","").Replace("\"","");
                        // The relative path option is cleared each time a path is taken from the
                        // connection string.
                        m_oRelative.IsChecked = false;
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
