/*
 * Edits a VXL communication document: server IP and port, an action, an enable expression and a
 * grid of tags. Before the document changes one of its four watched properties, OnPropertyChanging
 * records the old value as a memento keyed by the control's position in m_UndoRedoControls, and
 * the history replays those mementos onto that same list for Undo and Redo. Saving runs through
 * MenuCommand, which checks the tags grid, saves the document, resynchronises the grid and then
 * clears the history. Static TagsGrid and TagManager registrations made in the constructor are
 * undone in Dispose, which also disposes the document.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using VXLEditor.Objects;
using VXLEditor.Objects.Properties;
using VXLEditor.DockableWindows;
using ConfigSuite;
using Editors.Controls;
using Editors;
using Kernel;
using WPFHelpers;
using Memento;
using Memento.Controls;
using Kernel.Messages;
using Kernel.Helpers;
using Kernel.Tag;

namespace VXLEditor
{
    public partial class VXLView : ScrollViewer, ICommunicationView, INotifyPropertyChanged
    {
        #region Private Members

        //Data
        VXLDocument m_Document = null;
        //History
        UndoRedoHistory<ArrayList> m_History = null;
        //Prop Selected
        SelectDocPropertiesHandler m_SelectedPropsEvt;
        //Undo/Redo Controls
        ArrayList m_UndoRedoControls = new ArrayList();

        /// <summary>
        /// Created on the first getPropertyForDoc call and reused afterwards.
        /// </summary>
        private VXLDocProperty m_SelectedProp = null;

        //IDisposable
        private bool m_Disposed = false;

        #endregion

        #region Events & Delegates

        /// <summary>
        /// The add accessor builds the combined delegate from a snapshot and stores it only if the
        /// field still holds that snapshot, retrying otherwise, so concurrent subscribers cannot
        /// overwrite each other's handlers.
        /// </summary>
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            add
            {
                SelectDocPropertiesHandler OldHandler;
                SelectDocPropertiesHandler NewHandler;
                do
                {
                    OldHandler = m_SelectedPropsEvt;
                    NewHandler = (SelectDocPropertiesHandler)System.Delegate.Combine(OldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_SelectedPropsEvt, NewHandler, OldHandler) != OldHandler);
            }
            // Same compare-exchange loop with Delegate.Remove; removing a handler that is not
            // subscribed leaves the list as it was.
            remove
            {
                SelectDocPropertiesHandler OldHandler;
                SelectDocPropertiesHandler NewHandler;
                do
                {
                    OldHandler = m_SelectedPropsEvt;
                    NewHandler = (SelectDocPropertiesHandler)System.Delegate.Remove(OldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref m_SelectedPropsEvt, NewHandler, OldHandler) != OldHandler);
            }
        }

        /// <summary>
        /// Subscriptions are accepted and dropped, and nothing in this class raises the event, so
        /// subscribers receive no notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        #endregion

        /// <summary>
        /// Selecting the whole address on focus means typing replaces it rather than inserting into
        /// it.
        /// </summary>
        public void Remote_GotFocus(object sender, RoutedEventArgs e)
        {
            this.m_oTextBoxServerIP.SelectAll();
        }

        public void m_oTextBoxServerIP_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the box the text is reloaded from the document, so the control shows the
            // value the document actually holds.
            this.m_oTextBoxServerIP.Valor = ((VXLDocument)Document).ServerIP;
        }

        #region Constructor

        //Constructor
        public VXLView(VXLDocument doc)
        {
            //AddDataContext
            this.m_Document = doc;

            // Each change of ServerIP, ServerPort, Action or Enable now produces an undo memento
            // before the value is replaced.
            this.m_Document.RegisterOnPropertyChanging(this.OnPropertyChanging);

            InitializeComponent();

            // Uses the name built by EnableControlName.
            this.BControl.Name = this.EnableControlName;

            m_UndoRedoControls = new ArrayList();
            // The history holds this same list instance, so the controls added below are visible
            // to it.
            this.m_History = new UndoRedoHistory<ArrayList>(m_UndoRedoControls);
            // Mementos store IndexOf positions in this list: IP 0, port 1, actions 2, BControl 3,
            // tags list 4, updated items 5.
            m_UndoRedoControls.Add(this.m_oTextBoxServerIP);
            m_UndoRedoControls.Add(this.m_oTextBoxServerPort);
            m_UndoRedoControls.Add(this.m_oComboboxActions);
            m_UndoRedoControls.Add(this.BControl);
            m_UndoRedoControls.Add(this.TGrid.oTagsList);
            m_UndoRedoControls.Add(this.TGrid.UpdatedItems);

            this.m_oTextBoxServerIP.LostFocus += new RoutedEventHandler(m_oTextBoxServerIP_LostFocus);

            this.TGrid.InitializeTagsGrid(m_Document.FullName, m_Document.Editor.Server);            
            TGrid.HostName = ((VXLDocument)Document).ServerIP;

            // These static registrations are removed again in Dispose.
            TagsGrid.RegisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));
            TagsGrid.RegisterRefreshEvent(new TagsGrid.Refresh(TGrid.RefreshTGrid));
            TagsGrid.RegisterSaveDocumentEvent(new TagsGrid.SaveDocument(this.SaveDocument));

            TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(OnTagManagerReloaded));

            this.PreviewMouseDown += new MouseButtonEventHandler(OnMouseDown);
        }

        //Método que realiza a invokação das tags do TagManager de modo a, o TagsGrid ficar atualizado
        //Visto este método estar dentro de um thread fora da forma da MainWindow é necessário invocar a GUI Thread
        private void OnTagManagerReloaded(string e)
        {
            // BeginInvoke queues ResetData on this view's dispatcher and returns without waiting;
            // the string argument is not used.
            this.Dispatcher.BeginInvoke(new System.Action(ResetData));
        }

        #endregion

        #region GUI/Window Events

        /// <summary>
        /// Being a preview handler, this runs before child controls handle the click. It activates
        /// the hosting VXLDock, selects it in its manager, and then raises
        /// SelectDocPropertiesEvent.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Activate My Parent
            VXLDock parent;

            // The view may sit directly in the dock or inside a Grid within it; with any other
            // parent only the event is raised.
            if (this.Parent is Grid)
                parent = ((Grid)this.Parent).Parent as VXLDock;
            else
                parent = this.Parent as VXLDock;

            if (parent != null)
            {
                parent.Activate();

                //SelectDocument For Focus
                parent.Manager.SelectDocument(parent);
            }

            //Send Properties
            if (m_SelectedPropsEvt != null)
                m_SelectedPropsEvt();
        }

        /// <summary>
        /// Returns false only when the name equals the current document's name and no file with
        /// that name and the editor's extension exists under VXLPath or its subfolders. Any other
        /// name returns true without searching the disk.
        /// </summary>
        private bool Check_FileName(string fileName)
        {
            if (fileName.CompareTo(Document.Name) == 0)
            {
                IList<string> twincatFiles = new List<string>();
                Paths.GetDocumentsWithSubFolders(Paths.VXLPath, twincatFiles, "*." + Document.Editor.Extention, "");
                if (!twincatFiles.Contains(Document.Name))
                   return false;
            }

            return true;
        }

        //Saves current document with escapes of ENTER / Double execution
        private void SaveDocument()
        {
            // The dock is notified only when the view sits in a Grid inside a VXLDock; a view
            // placed directly in the dock is saved without notifying it.
            MenuCommand("Save");
            if (this.Parent is Grid && ((Grid)this.Parent).Parent is VXLDock)
                ((VXLDock)((Grid)this.Parent).Parent).OnSaved();
        }

        /// <summary>
        /// The event args must be TGRoutedEventArgs, or the cast throws. The browse dialog is owned
        /// by the window containing the sender, falling back to the main window, and its result is
        /// written back into the args for the raiser to read.
        /// </summary>
        private void CBUpdate_Click(object sender, RoutedEventArgs e)
        {
            Window oWindow = WPFHelpers.WPFHelper.GetVisualParent<Window>(sender as Visual);
            if (oWindow == null)
                oWindow = Application.Current.MainWindow;

            ((TGRoutedEventArgs)e).NewItem = Document.BrowseItem(oWindow, ((TGRoutedEventArgs)e).CurrentItem);
        }

        #endregion

        #region IEditor Members

        public System.Windows.FrameworkElement Container
        {
            get { return this; }
        }

        /// <summary>
        /// The setter uses "as", so a document that is not a VXLDocument sets the field to null.
        /// </summary>
        public IDocument Document
        {
            get
            {
                return m_Document;
            }
            set
            {
                m_Document = value as VXLDocument;
            }
        }

        //Gets control enable name
        public string EnableControlName
        {
            // Element names cannot start with a digit, so one is prefixed: "3Line" becomes
            // "_3Line_Enable". A null or empty group name gives "_Enable".
            get
            {
                string result = Paths.ReturnCompiledGroupName(m_Document.FullName, m_Document.Editor.DocDirectory);
                if (string.IsNullOrEmpty(result))
                    return string.Concat(result, "_Enable");
                if (Char.IsDigit(result[0]))
                    result = "_" + result;
                return string.Concat(result, "_Enable");
            }
        }

        public VXLDocument Settings
        {
            get { return m_Document; }
        }

        public EditorReference LateHighlight
        {
            // Always null; assignments are ignored.
            get { return null; }
            set { }
        }

        public int UndoCount
        {
            get { return m_History.UndoCount; }
        }

        public int RedoCount
        {
            get { return m_History.RedoCount; }
        }

        public string ServerIP
        {
            get { return m_Document.ServerIP; }
            set
            {
                // Assigning only on a real difference keeps any change notification, and with it
                // an undo memento, from firing for an unchanged value. string.Compare treats two
                // nulls as equal.
                if (string.Compare(value, m_Document.ServerIP) != 0)
                    m_Document.ServerIP = value;
            }
        }

        public string Enable
        {
            get { return m_Document.Enable; }
            set
            {
                if (string.Compare(value, m_Document.Enable) != 0)
                    m_Document.Enable = value;
            }
        }

        public ushort ServerPort
        {
            get { return m_Document.ServerPort; }
            // Unlike ServerIP and Enable, the port is assigned even when unchanged.
            set { m_Document.ServerPort = value; }
        }

        public void UpdateData()
        {
            // Moving focus to the view makes the focused editor lose focus; the IP box then
            // reloads its text from the document.
            System.Windows.Input.Keyboard.Focus(this);
        }

        public void MenuCommand(string cmd)
        {
            if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
            {
                // The first grid check runs with false; if it refuses, nothing is saved.
                if (!TGrid.SaveDocuments(Document.Editor.Container, false))
                    return;

                // The updated tag items are copied before the document is saved, so SaveGrid
                // receives them as they were at this point.
                List<TagsListItem> updatedItems = new List<TagsListItem>();
                foreach (TagsListItem item in TGrid.UpdatedItems)
                    updatedItems.Add(item);

                if (cmd == "SaveAs")
                    Document.SaveAs();
                else
                    Document.Save();

                // When the document reports the save as cancelled, the grid is not resynchronised
                // and the undo history is kept.
                if (((VXLDocument)Document).SaveCancel)
                    return;

                // UpdateGrid is detached while the grid regroups and saves and is re-registered
                // afterwards, so it is not invoked on this grid during those steps.
                TagsGrid.UpdateViewEvent -= new TagsGrid.UpdateView(TGrid.UpdateGrid);
                TGrid.CanOrderCollection = false;
                // Regrouping uses FullName, which SaveAs may have changed.
                TGrid.ForceUpdateGroup(m_Document.FullName);
                TGrid.HostName = ((VXLDocument)Document).ServerIP;
                TGrid.SaveGrid(updatedItems);
                TagsGrid.RegisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));

                // The dirty flag is cleared here only when TGCellChanged is set.
                if (TGrid.TGCellChanged)
                    Document.IsDirty = false;

                // After a completed save, undo cannot step back past it.
                m_History.Clear();
                TGrid.SaveDocuments(Document.Editor.Container, true);
            }
            else if (cmd == "Undo")
                this.Undo();
            else if (cmd == "Redo")
                this.Redo();
        }

        public void Undo()
        {
            if (m_History.CanUndo)
            {
                m_History.Undo();
                // ClearIsDirty receives the document so the history can decide its dirty state
                // after the undo.
                m_History.ClearIsDirty(m_Document);
            }
        }

        public void Redo()
        {
            if (m_History.CanRedo)
            {
                m_History.Redo();
                // Any redo marks the document dirty.
                m_Document.IsDirty = true;
            }
        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            // Built once; a later Document assignment does not replace it.
            if (m_SelectedProp == null)
                m_SelectedProp = new VXLDocProperty(Document as VXLDocument);

            return m_SelectedProp;
        }

        #endregion

        #region Events

        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Names other than these four create no memento.
            switch (e.PropertyName)
            {
                case "ServerIP":
                    OnServerIPChanging();
                    break;
                case "ServerPort":
                    OnServerPortChanging();
                    break;
                case "Action":
                    OnActionChanging();
                    break;
                case "Enable":
                    OnEnableChanging();
                    break;
            }
        }

        private void LogChange(IMemento<ArrayList> memento)
        {
            // Applying a memento changes document properties, which fires OnPropertyChanging
            // again. Skipping the log during undo or redo keeps that replay from adding new
            // history entries.
            if (!this.m_History.InUndoRedo)
                this.m_History.Do(memento);
        }

        private void OnServerIPChanging()
        {
            // Captures the value before the change, together with the control's index in
            // m_UndoRedoControls.
            TextBoxMementos.TextBoxStateMemento undoMemento = new TextBoxMementos.TextBoxStateMemento(m_UndoRedoControls.IndexOf(this.m_oTextBoxServerIP), m_Document.ServerIP);

            this.LogChange(undoMemento);
        }

        private void OnServerPortChanging()
        {
            TextValueMementos.TextValueMemento undoMemento = new TextValueMementos.TextValueMemento(m_UndoRedoControls.IndexOf(this.m_oTextBoxServerPort), m_Document.ServerPort);

            this.LogChange(undoMemento);
        }

        private void OnActionChanging()
        {
            // The action is stored as its integer value.
            ComboBoxMementos.ComboBoxSelectionMemento undoMemento = new ComboBoxMementos.ComboBoxSelectionMemento(m_UndoRedoControls.IndexOf(this.m_oComboboxActions), (int)m_Document.Action);

            this.LogChange(undoMemento);
        }
        
        private void OnEnableChanging()
        {
            ExpressionMementos.ExpressionControlMemento undoMemento = new ExpressionMementos.ExpressionControlMemento(m_UndoRedoControls.IndexOf(this.BControl), m_Document.Enable);

            this.LogChange(undoMemento);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops.
            if (!this.m_Disposed)
            {
                if (disposing)
                {
                    // Fresh delegate instances still unregister correctly, because delegate
                    // equality compares the target and the method.
                    TagsGrid.UnregisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));
                    TagsGrid.UnregisterRefreshEvent(new TagsGrid.Refresh(TGrid.RefreshTGrid));
                    TagsGrid.UnregisterSaveDocumentEvent(new TagsGrid.SaveDocument(this.SaveDocument));

                    TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(this.OnTagManagerReloaded));

                    this.m_oTextBoxServerIP.LostFocus -= new RoutedEventHandler(m_oTextBoxServerIP_LostFocus);

                    this.PreviewMouseDown -= new MouseButtonEventHandler(OnMouseDown);

                    if (m_History != null)
                    {
                        this.m_History.Clear();
                        this.m_History = null;
                    }

                    if (m_UndoRedoControls != null)
                    {
                        this.m_UndoRedoControls.Clear();
                        this.m_UndoRedoControls = null;
                    }

                    // The view owns the document: it stops listening, then disposes it, leaving
                    // Document null.
                    if (m_Document != null)
                    {
                        m_Document.UnregisterOnPropertyChanging(this.OnPropertyChanging);
                        m_Document.Dispose();
                        m_Document = null;
                    }

                    this.TGrid.Dispose();
                }

                this.m_Disposed = true;
            }
        }

        #endregion

        #region Tags Commands

        //Highlight the tag (change focus have to know everything)
        //Check TagsGrid_Highlight (Editors.Controls.TagsGrid) for more details
        public void Highlight(EditorReference reference)
        {
            // Selection is cleared first. Tag references highlight by m_sName, and VXL references
            // either focus the enable expression or highlight their tag. Any other reference type
            // only clears the selection.
            this.TGrid.UnselectAllCells();

            if (reference is TagEditorReference)
            {
                TGrid.TagsGrid_Highlight(((TagEditorReference)reference).m_sName);

                return;
            }

            if (reference is VXLEditorReference)
            {
                if (reference.GetReferenceInfo() == "Enabled")
                {
                    FocusManager.SetFocusedElement(this, (WPFHelpers.Controls.PhiTextBox)BControl.expContent());
                    BControl.FocusTagExpression();
                    return;
                }

                if (!String.IsNullOrEmpty(((VXLEditorReference)reference).TagName))
                    TGrid.TagsGrid_Highlight(((VXLEditorReference)reference).TagName);

                return;
            }
        }

        /// <summary>
        /// Records tag grid edits as mementos. maxCount and refreshIndex are the positions of the
        /// tags list (4) and the updated items (5) in the controls list.
        /// </summary>
        private void m_TGrid_OnChange(object sender, RoutedEventArgs e)
        {
            TagsGrid u = (TagsGrid)sender;
            //get new item
            TGChangedRoutedEventArgs changed = (TGChangedRoutedEventArgs)e;

            int maxCount = m_UndoRedoControls.IndexOf(TGrid.oTagsList);
            int refreshIndex = m_UndoRedoControls.IndexOf(TGrid.UpdatedItems);

            // While a cell is being edited, the document is only marked dirty and no memento is
            // created.
            if (u.IsEditingCell)
            {
                Document.IsDirty = true;
                return;
            }

            if (changed.Action == TGAction.Insert)
            {
                TagsGridInsertMemento undoInsertMemento = new TagsGridInsertMemento(maxCount, refreshIndex, TGrid.EditingIndex, false);

                LogChange(undoInsertMemento);
            }
            else if (changed.Action == TGAction.Replace)
            {
                TagsGridReplaceMemento replaceMemento = new TagsGridReplaceMemento(maxCount, refreshIndex, TGrid.EditingIndex, TGrid.ItemOldValue.Tag, TGrid.ItemOldValue.Item);

                LogChange(replaceMemento);
            }
            else
            {
                // Any action other than Insert or Replace is logged as a removal, using
                // SelectedIndex rather than EditingIndex.
                TagsGridRemoveMemento undoMemento = new TagsGridRemoveMemento(maxCount, refreshIndex, TGrid.SelectedIndex, TGrid.ItemOldValue, false);

                LogChange(undoMemento);
            }

            Document.IsDirty = true;
        }

        // Toogle DEL button to delete selected cells
        public bool DeleteTGCommunication()
        {
            // Get old tags if comm was removed and Document was not saved (to update the tags in the comboBox)
            List<TagsListItem> oOldTags = new List<TagsListItem>(TGrid.oTagsList);

            // The tag list is copied before deletion, so both checks receive the tags as they
            // were. If the first check refuses, nothing is deleted and false is returned.
            if (!TGrid.SaveDocuments(Document.Editor.Container, false, oOldTags, true))
                return false;

            TGrid.DeleteTGCommunication();

            // The second call runs with true and the pre-deletion tags once the deletion is done.
            TGrid.SaveDocuments(Document.Editor.Container, true, oOldTags, true);

            return true;
        }

        //Refresh Opened Document with VXLEditor group name
        public void RenameOpenedTagsGrid()
        {
            // Regroups the grid under the document's current FullName.
            TGrid.ForceUpdateGroup(m_Document.FullName);
        }

        private void ResetData()
        {
            // Runs on the UI thread, queued there by OnTagManagerReloaded.
            TGrid.RefreshTGrid();
        }

        #endregion
    }
}
