/*
 * Shows a database document as a scroll viewer. The constructor makes the first value of the
 * document's Queries the current query, wires the tags grid callbacks and the compound undo events
 * to this view, and registers the editable controls with an undo/redo history. Mouse presses
 * activate and select the hosting DatabaseDock, then raise the select-document-properties event.
 * Grid callbacks refresh the tags grid only while the document is clean, and save through the
 * "Save" menu command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AvalonDock;
using DatabaseEditor.DockableWindows;
using DatabaseEditor.Objects.Properties;
using Editors;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Messages;
using Memento;
using WPFHelpers.Controls;
using WPFHelpers.Utils;
using SD = System.Drawing;
using SWC = System.Windows.Controls;
using SWD = System.Windows.Data;
using SWI = System.Windows.Input;
using SWM = System.Windows.Media;
using SMT = System.Windows.Media.Effects;
namespace DatabaseEditor
{
    public partial class DBView : SWC.ScrollViewer, ICommunicationView, INotifyPropertyChanged
    {
        private DBDocument dbDocument;
        private DBQuery currentQuery;
        private List<DBQuery> queries = new List<DBQuery>();
        private SelectDocPropertiesHandler selectDocPropertiesHandler;
        /// <summary>
        /// Undo/redo history over UndoableControls. It is created over that list before the
        /// controls are added to it.
        /// </summary>
        private UndoRedoHistory<ArrayList> undoHistory;
        private ArrayList UndoableControls;
        private PropertyChangedEventHandler propertyChangedHandler;
        private DatabaseDocProperty docProperty;
        private EditorReference editorReference;
        private bool isDisposed;
        private SWD.ListCollectionView filteredItems;
        internal SWC.TextBlock tbStatus;
        internal TagPicker tpStatus;
        internal BoolControl BControl;
        internal SWC.TextBlock tbStatusRead;
        internal TagPicker tpStatusRead;
        internal SWC.TextBlock tbStatusWrite;
        internal TagPicker tpStatusWrite;
        internal SWC.ComboBox cbConnectionItem;
        internal PhiTextBox dbRPath;
        internal SWC.CheckBox m_oRelative;
        internal PhiTextBox m_oTextBoxConnString;
        internal PhiTextBox m_oTextBoxTimeout;
        internal PhiTextBox m_oTextBoxRetryInterval;
        internal SWC.ComboBox m_oComboboxActions;
        internal SWC.ComboBox cbNameQuery;
        internal SWC.Button RenameButton;
        internal SWC.Button DeleteButton;
        internal SWC.ListBox lstQueries;
        internal SWC.TextBox tbFilter;
        internal TagsGrid TGrid;
        private bool isEditing;

        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            add { selectDocPropertiesHandler += value; }
            remove { selectDocPropertiesHandler -= value; }
        }

        public DBView(DBDocument document)
        {
            dbDocument = document;
            // With no queries, currentQuery stays null. The rename and delete buttons are then
            // disabled further down.
            if (dbDocument.Queries.Count > 0)
            {
                currentQuery = dbDocument.Queries.Values.ToArray()[0]; // Set first Query as current
                currentQuery.RegisterOnPropertyChanged(OnQueryPropertyChanged);
            }

            // Subscribes to document changes before InitializeComponent, so this handler is in
            // place before any control exists.
            dbDocument.RegisterOnPropertyChanging(DocPropertyChanging);
            InitializeComponent();

            // Control fields such as BControl and TGrid are used only after InitializeComponent,
            // which creates them from the markup.
            BControl.Name = EnableControlName;

            TGrid.Sorting += OnColumnSorting;
            TGrid.InitializeTagsGrid(dbDocument.FullName, dbDocument.Editor.Server);
            // These three registrations go through static TagsGrid members rather than the TGrid
            // instance.
            TagsGrid.RegisterUpdateView(TGrid.UpdateGrid);
            TagsGrid.RegisterRefreshEvent(RefreshTagsGrid);
            TagsGrid.RegisterSaveDocumentEvent(SaveDocumentFromMenu);
            PreviewMouseDown += OnPreviewMouseDown;
            // The compound undo events are keyed by the document's full name. Only begin/end calls
            // for this document reach this view's history.
            Events.RegisterGViewBeginCompoundDo(OnBeginCompoundDo, Document.FullName);
            Events.RegisterGViewEndCompoundDo(OnEndCompoundDo, Document.FullName);

            if (dbDocument.Queries.Count == 0)
            {
                DeleteButton.IsEnabled = false;
                RenameButton.IsEnabled = false;
            }

            UndoableControls = new ArrayList();
            undoHistory = new UndoRedoHistory<ArrayList>(UndoableControls);
            UndoableControls.Add(cbConnectionItem);
            UndoableControls.Add(m_oTextBoxConnString);
            UndoableControls.Add(m_oTextBoxTimeout);
            UndoableControls.Add(m_oTextBoxRetryInterval);
            UndoableControls.Add(m_oComboboxActions);
            UndoableControls.Add(cbNameQuery);
            UndoableControls.Add(BControl);
            UndoableControls.Add(Settings);
            UndoableControls.Add(TGrid.oTagsList);
            UndoableControls.Add(TGrid.UpdatedItems);

            // The connection item is updated only when the document's editor is a DBEditor. Other
            // editors skip this step.
            DBEditor oEditor;
            if (dbDocument.Editor is DBEditor)
            {
                oEditor = (DBEditor)dbDocument.Editor;
                oEditor.UpdateConnectionItem(dbDocument, null);
            }

            // The query list box is cleared and then holds just the current query.
            lstQueries.Items.Clear();
            lstQueries.Items.Add(currentQuery);
            UndoableControls.Add(currentQuery);
            if (currentQuery != null)
            {
                currentQuery.SetView(dbDocument, this);
            }
        }

        /// <summary>
        /// The guard covers events that arrive before the constructor has created undoHistory,
        /// because the handlers are registered earlier than the history. The showDialog argument is
        /// ignored.
        /// </summary>
        private void OnBeginCompoundDo(bool showDialog = true)
        {
            if (undoHistory == null)
            {
                return;
            }

            undoHistory.BeginCompoundDo();
        }

        private void OnEndCompoundDo(bool showDialog = true)
        {
            if (undoHistory == null)
            {
                return;
            }

            undoHistory.EndCompoundDo();
        }

        private void OnPreviewMouseDown(object sender, SWI.MouseButtonEventArgs e)
        {
            // The view is hosted either inside a Grid whose parent is the dock, or directly in the
            // dock. Both layouts are checked here.
            DatabaseDock oFileDock = null;

            if (Parent is SWC.Grid)
            {
                oFileDock = (this.Parent as SWC.Grid).Parent as DatabaseDock;
            }
            else
            {
                oFileDock = Parent as DatabaseDock;
            }

            // If neither layout yields a DatabaseDock, the press does nothing else. Otherwise the
            // dock is activated and selected before the properties event is raised.
            if (oFileDock != null)
            {
                oFileDock.Activate();
                oFileDock.Manager.SelectDocument(oFileDock);
                // Raises the event only when at least one handler is subscribed.
                if (selectDocPropertiesHandler != null)
                {
                    selectDocPropertiesHandler();
                }
            }
        }

        private bool IsDocumentNameAvailable(string sDatabasePath)
        {
            // Any path that differs from the current document name counts as available. Example:
            // path "A" with Document.Name "B" returns true at once, without scanning the disk.
            if (sDatabasePath.CompareTo(Document.Name) != 0)
            {
                return true;
            }

            // When the path equals the current name, DatabasePath and its subfolders are scanned
            // for files with the editor's extension. The result is true only if the current name
            // appears among them.
            List<string> oDatabaseDocuments = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.DatabasePath, oDatabaseDocuments,
                "*." + Document.Editor.Extention, "");
            if (!oDatabaseDocuments.Contains(Document.Name))
            {
                return false;
            }

            return true;
        }

        private void RefreshTagsGrid()
        {
            // The grid is reloaded only when the document has no unsaved changes. While it is
            // dirty the refresh request is dropped.
            if (!Document.IsDirty)
            {
                TGrid.RefreshTGrid();
            }
        }

        /// <summary>
        /// The "Save" menu command saves the document when the grid allows it. The dock is told
        /// about the save only when the view sits inside a Grid whose parent is a DatabaseDock.
        /// </summary>
        private void SaveDocumentFromMenu()
        {
            MenuCommand("Save");
            if (this.Parent is SWC.Grid && ((SWC.Grid)this.Parent).Parent is DatabaseDock)
            {
                (((SWC.Grid)this.Parent).Parent as DatabaseDock).OnSaved();
            }
        }
    }
}
