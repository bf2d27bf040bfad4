/*
 * Hosts the WPF editor for one OPC DA client document: its connection fields, the enable
 * expression, the status tags and a tags grid. The constructor subscribes to the document's
 * property-change events and to static TagsGrid and TagManager events, and Dispose removes the
 * same subscriptions. InicializaCoisas then fills m_oFields, an ordered list of controls and tag
 * lists, and the undo history works over that list. Just before a tracked document property
 * changes, its old value is recorded as a memento that holds its m_oFields index, and tags grid
 * edits add insert, replace or remove mementos the same way. The OPC server list is fetched by
 * reflection, and only after the first mouse move over the server combo box.
 */
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using Memento.Controls;
using OPCDAClientEditor.DockableWindows;
using OPCDAClientEditor.Objects.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Loader;
using WPFHelpers;
using WPFHelpers.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OPCDAClientEditor
{
    /// <summary>
    /// Interaction logic for OPCDAView.xaml
    /// </summary>
    public partial class OPCDAView : Grid, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// The document being edited. The Document setter replaces it, and Dispose disposes it and
        /// sets it to null, so the view owns it.
        /// </summary>
        private OPCDADocument m_oOPCDA;
        /// <summary>
        /// Starts true, and while it is true Servers returns null, so no ping or reflected server
        /// lookup runs while the view loads. The first mouse move over the server combo box clears
        /// it.
        /// </summary>
        public bool isInitializing = true;
        /// <summary>
        /// Reflected server-listing method, cached by m_oGetMethodForGetServers together with the
        /// instance it is invoked on, which is held in the next field. Dispose clears both.
        /// </summary>
        private MethodInfo MD_GetServers = null;
        private object k_oGetServersHandle = null;
        /// <summary>
        /// Undo and redo history over m_oFields; mementos reach the control or list they restore
        /// through an index into that list.
        /// </summary>
        UndoRedoHistory<ArrayList> m_oUndoRedoHistory;
        /// <summary>
        /// Indices into this list are stored in mementos, so the order set in InicializaCoisas must
        /// not change while the history holds entries.
        /// </summary>
        ArrayList m_oFields;
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Built on the first call to getPropertyForDoc and then reused for the life of the view.
        /// </summary>
        OPCDADocProperty m_oOPCDAProperty = null;
        /// <summary>
        /// Set at the end of Dispose(bool) so that a second Dispose call returns at once.
        /// </summary>
        private bool m_bDispose = false;
        /// <summary>
        /// Default collection view of the grid's ItemsSource, fetched lazily by whichever of
        /// filtering or sorting runs first, so that both act on the same view.
        /// </summary>
        private ListCollectionView m_oCollectionView;

        /// <summary>
        /// InitializeComponent must run before any named control is touched, and InicializaCoisas
        /// last, because it stores references to those controls. Each static registration made here
        /// has a matching removal in Dispose(bool).
        /// </summary>
        public OPCDAView(OPCDADocument document)
        {
            m_oOPCDA = document;
            InitializeComponent();
            // Gives the default load context a second chance to find a dependency as a .dll of the
            // same name in the install folder.
            AssemblyLoadContext.Default.Resolving += ResolveAssembly;
            m_oOPCDA.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Document_PropertyChanged));
            m_oOPCDA.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Document_PropertyChanging));
            BControl.Name = EnableControlName;
            TGrid.Sorting += new DataGridSortingEventHandler(Column_Sorting);
            TGrid.InitializeTagsGrid(m_oOPCDA.FullName, m_oOPCDA.Editor.Server);
            // An empty RemotePC means the local machine, which the grid receives as "localhost".
            TGrid.HostName = m_oOPCDA.RemotePC == "" ? "localhost" : m_oOPCDA.RemotePC;
            ((UIElement)m_oTextBoxRemotePC).LostFocus += new RoutedEventHandler(m_oTextBoxRemotePC_LostFocus);
            TagsGrid.RegisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));
            TagsGrid.RegisterRefreshEvent(new TagsGrid.Refresh(RefreshTGrid));
            TagsGrid.RegisterSaveDocumentEvent(new TagsGrid.SaveDocument(OnSaveDocument));
            TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(OnTagManagerReloaded));
            PreviewMouseDown += new MouseButtonEventHandler(OnPreviewMouseDown);
            InicializaCoisas();
        }

        /// <summary>
        /// A returned null lets resolution go on failing as it would without this handler. For
        /// example, a request for "Foo" loads InstallPath\Foo.dll only if that file exists.
        /// </summary>
        private Assembly ResolveAssembly(AssemblyLoadContext context, AssemblyName assemblyName)
        {
            if (assemblyName == null)
                return null;
            string path = System.IO.Path.Combine(Paths.InstallPath, assemblyName.Name + ".dll");
            if (path == null || !System.IO.File.Exists(path))
                return null;
            return context.LoadFromAssemblyPath(path);
        }

        /// <summary>
        /// The view sits either directly in an OPCDock or in a Grid inside one, so both parents are
        /// tried. Clicking anywhere in the view activates that dock, makes its document the
        /// selected one, and raises SelectDocPropertiesEvent. If no dock is found, nothing happens.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OPCDock dock;
            if (this.Parent is Grid)
                dock = ((Grid)this.Parent).Parent as OPCDock;
            else
                dock = this.Parent as OPCDock;
            if (dock == null)
                return;
            dock.Activate();
            dock.Manager.SelectDocument(dock);
            if (SelectDocPropertiesEvent != null)
                SelectDocPropertiesEvent();
        }

        /// <summary>
        /// BeginInvoke queues the refresh on this view's dispatcher, so the grid is updated on the
        /// UI thread whatever thread raised the reload.
        /// </summary>
        private void OnTagManagerReloaded(string name)
        {
            Dispatcher.BeginInvoke(new Action(RefreshTGrid));
        }

        private void RefreshTGrid()
        {
            this.TGrid.RefreshTGrid();
        }

        /// <summary>
        /// The save runs through MenuCommand, which saves the document only when the grid allows
        /// it, and the dock is told about the save only when the view is hosted in a Grid inside an
        /// OPCDock.
        /// </summary>
        private void OnSaveDocument()
        {
            MenuCommand("Save");
            if (this.Parent is Grid && ((Grid)this.Parent).Parent is OPCDock)
                ((OPCDock)((Grid)this.Parent).Parent).OnSaved();
        }

        /// <summary>
        /// Runs before the document's value changes, so each Record method reads the old value from
        /// m_oOPCDA and stores it as the value an undo restores. Names are matched
        /// case-sensitively, and any other property name records nothing.
        /// </summary>
        private void Document_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (string.Compare(e.PropertyName, "RemotePC") == 0)
                RecordRemotePCState();
            else if (string.Compare(e.PropertyName, "Server") == 0)
                RecordServerState();
            else if (string.Compare(e.PropertyName, "ForceV2") == 0)
                RecordForceV2State();
            else if (string.Compare(e.PropertyName, "Action") == 0)
                RecordActionState();
            else if (string.Compare(e.PropertyName, "SyncWrite") == 0)
                RecordSyncWriteState();
            else if (string.Compare(e.PropertyName, "UpdateRate") == 0)
                RecordUpdateRateState();
            else if (string.Compare(e.PropertyName, "Enable") == 0)
                RecordEnableState();
            else if (string.Compare(e.PropertyName, "Status") == 0)
                RecordStatusState();
            else if (string.Compare(e.PropertyName, "StatusRead") == 0)
                RecordStatusReadState();
            else if (string.Compare(e.PropertyName, "StatusWrite") == 0)
                RecordStatusWriteState();
        }

        /// <summary>
        /// A new remote PC means a different server list, so bindings on Servers are told to read
        /// it again.
        /// </summary>
        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "RemotePC") == 0)
                SetChanged("Servers");
        }

        /// <summary>
        /// Builds the enable control's name from the compiled group name, adding a leading
        /// underscore when that name starts with a digit. For example, "3Pumps" gives
        /// "_3Pumps_Enable", and an empty group name gives "_Enable".
        /// </summary>
        public string EnableControlName
        {
            get
            {
                string sName = Paths.ReturnCompiledGroupName(m_oOPCDA.FullName, m_oOPCDA.Editor.DocDirectory);
                if (!string.IsNullOrEmpty(sName) && char.IsDigit(sName[0]))
                    sName = "_" + sName;
                return sName + "_Enable";
            }
        }
        public OPCDADocument Settings { get => m_oOPCDA; }
        /// <summary>
        /// Adds each name returned by the reflected method to names, skipping any it already
        /// contains, so repeated calls do not create duplicates. An empty hostName is passed for
        /// the local machine. Any exception, including a failure to load the assembly, is logged
        /// and not rethrown, and names keeps whatever was already added.
        /// </summary>
        public void GetServers(IList<string> names, string hostName)
        {
            try
            {
                MethodInfo md = m_oGetMethodForGetServers();
                if (md != null)
                {
                    string[] arrinfo = { hostName };
                    // The argument array has one string, so the reflected method is invoked with
                    // the host name as its only argument.
                    object ls = md.Invoke(k_oGetServersHandle, arrinfo);
                    if (ls != null)
                    {
                        // A result that is not a string array is ignored and adds nothing.
                        string[] sList = ls as string[];
                        if (sList != null)
                        {
                            foreach (string lLocalDaServers in sList)
                            {
                                if (!names.Contains(lLocalDaServers))
                                    names.Add(lLocalDaServers);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string exMessage = ExceptionsTreatments.GetoOpcDaError(hostName, "GetServers", ex);
                Logger.Log(LogLevel.MessageSeverity.Error, exMessage);
            }
        }
        /// <summary>
        /// On the first call, loads the assembly from the install folder, creates the runtime
        /// instance and looks up its GetServers method. If creating the instance or finding the
        /// method fails, MD_GetServers stays null and the next call tries again. LoadFile throws
        /// when the file is missing, and GetServers catches that.
        /// </summary>
        MethodInfo m_oGetMethodForGetServers()
        {
            if (MD_GetServers == null)
            {
                Assembly assembly = Assembly.LoadFile(System.IO.Path.Combine(Paths.InstallPath, "WelriTo.dll"));
                if (null != assembly)
                {
                    k_oGetServersHandle = assembly.CreateInstance("WelriTo.Runtime");
                    if (k_oGetServersHandle != null)
                        MD_GetServers = k_oGetServersHandle.GetType().GetMethod("GetServers");
                }
            }
            return MD_GetServers;
        }

        /// <summary>
        /// The setter writes to the document and raises Enable only when the new text differs,
        /// compared case-sensitively, so assigning an equal value changes nothing.
        /// </summary>
        public string Enable
        {
            get { return m_oOPCDA.Enable; }
            set
            {
                if (string.Compare(value, m_oOPCDA.Enable) != 0)
                {
                    m_oOPCDA.Enable = value;
                    SetChanged("Enable");
                }
            }
        }
        public string[] Servers
        {
            get
            {
                if (isInitializing) return null;
                IList<string> listS = new List<string>();
                if (m_oOPCDA.RemotePC.Length > 0
                    && !m_oOPCDA.RemotePC.Equals("localhost")
                    && !m_oOPCDA.RemotePC.Equals("127.0.0.1")
                    && IsPingable(m_oOPCDA.RemotePC))
                    GetServers(listS, m_oOPCDA.RemotePC);
                else
                    GetServers(listS, "");
                return listS.ToArray();
            }
        }

        /// <summary>
        /// Runs the lookup only once: it clears isInitializing and raises Servers under a wait
        /// cursor, so bindings that read Servers during the notification now get the real list.
        /// </summary>
        private void m_oComboBoxServer_MouseMove(object sender, MouseEventArgs e)
        {
            if (isInitializing)
            {
                Cursor = Cursors.Wait;
                isInitializing = false;
                SetChanged("Servers");
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Gives the host 250 ms to answer. Any other reply status, or any exception such as a name
        /// that cannot be resolved, counts as not reachable.
        /// </summary>
        private bool IsPingable(string host)
        {
            try
            {
                Ping pinger = new Ping();
                PingOptions options = new PingOptions();
                int timeout = 250;
                PingReply reply = pinger.Send(host, timeout);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public FrameworkElement Container
        {
            get { return this; }
        }
        /// <summary>
        /// The setter uses an as cast, so assigning any document that is not an OPCDADocument
        /// leaves m_oOPCDA null.
        /// </summary>
        public IDocument Document
        {
            get { return m_oOPCDA; }
            set
            {
                m_oOPCDA = value as OPCDADocument;
            }
        }
        /// <summary>
        /// Only moves keyboard focus to the view itself, which takes focus away from whichever
        /// field was being edited.
        /// </summary>
        public void UpdateData()
        {
            Keyboard.Focus(this);
        }
        public void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        public int UndoCount { get { return this.m_oUndoRedoHistory.UndoCount; } }
        public int RedoCount { get { return this.m_oUndoRedoHistory.RedoCount; } }
        /// <summary>
        /// Created from the current Document on the first call; later calls return the same
        /// container even if Document has since been replaced.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (m_oOPCDAProperty == null)
            {
                m_oOPCDAProperty = new OPCDADocProperty((OPCDADocument)this.Document);
            }
            return m_oOPCDAProperty;
        }
        /// <summary>
        /// The dialog's owner is the window holding the clicked element, or the main window when
        /// none is found. The chosen item goes back to the grid through the event args, which must
        /// be TGRoutedEventArgs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window wind = WPFHelper.GetVisualParent<Window>(sender as Visual);
            if (wind == null)
            {
                wind = Application.Current.MainWindow;
            }
            ((TGRoutedEventArgs)e).NewItem = this.Document.BrowseItem(wind, ((TGRoutedEventArgs)e).CurrentItem);
        }
        /// <summary>
        /// Marked handled so this routed event goes no further up the tree.
        /// </summary>
        private void TGrid_TextSearchTextPath(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void TGrid_TextSearchBlock(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void Grid_Drop(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {

        }
        /// <summary>
        /// Clears the grid's cell selection, then focuses the field named by the reference's info
        /// text. When the reference has its Flag set, only "Tags List" does something, and it
        /// highlights that tag in the grid. A TagEditorReference highlights its tag by m_sName, and
        /// an info text that matches nothing leaves only the cleared selection.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            ((DataGrid)this.TGrid).UnselectAllCells();
            OPCDAEditorReference o = reference as OPCDAEditorReference;
            if (o != null)
            {
                if (o.Flag)
                {
                    if (o.GetReferenceInfo() == "Tags List")
                        this.TGrid.TagsGrid_Highlight(o.TagName);
                    return;
                }
                if (o.GetReferenceInfo() == "Enable")
                {
                    FocusManager.SetFocusedElement(this, (PhiTextBox)this.BControl.expContent());
                    this.BControl.FocusTagExpression();
                }
                else if (o.GetReferenceInfo() == "Sync Write")
                {
                    FocusManager.SetFocusedElement(this, (PhiTextBox)this.m_oBCSyncWrite.expContent());
                    this.m_oBCSyncWrite.FocusTagExpression();
                }
                else if (o.GetReferenceInfo() == "Status")
                {
                    this.tpStatus.GetTextObj().Focus();
                    this.tpStatus.GetTextObj().SelectAll();
                }
                else if (o.GetReferenceInfo() == "StatusRead")
                {
                    this.tpStatusRead.GetTextObj().Focus();
                    this.tpStatusRead.GetTextObj().SelectAll();
                }
                else if (o.GetReferenceInfo() == "StatusWrite")
                {
                    this.tpStatusWrite.GetTextObj().Focus();
                    this.tpStatusWrite.GetTextObj().SelectAll();
                }
                else if (o.GetReferenceInfo() == "Update Rate")
                {
                    FocusManager.SetFocusedElement(this, this.m_oTextBoxUpdateRate);
                }
            }
            else if (reference is TagEditorReference)
            {
                this.TGrid.TagsGrid_Highlight(((TagEditorReference)reference).m_sName);
            }
        }
        /// <summary>
        /// Finds where the tag list and the updated-items list sit in m_oFields so the memento can
        /// reach them. No memento is added while a cell is still being edited, but the document is
        /// marked dirty either way. Any action other than Add or Edit is recorded as a removal at
        /// the selected index.
        /// </summary>
        private void TGrid_OnChange(object sender, RoutedEventArgs e)
        {
            TagsGrid tagsGrid = (TagsGrid)sender;
            TGChangedRoutedEventArgs changedRoutedEventArgs = (TGChangedRoutedEventArgs)e;
            int index1 = this.m_oFields.IndexOf((object)this.TGrid.oTagsList);
            int index2 = this.m_oFields.IndexOf((object)this.TGrid.UpdatedItems);
            if (!tagsGrid.IsEditingCell)
            {
                if (changedRoutedEventArgs.Action == TGAction.Add)
                {
                    TagsGridInsertMemento memento = new TagsGridInsertMemento(index1, index2, this.TGrid.EditingIndex, false);
                    this.AddMemento(memento);
                }
                else if (changedRoutedEventArgs.Action == TGAction.Edit)
                {
                    TagsGridReplaceMemento memento = new TagsGridReplaceMemento(index1, index2, this.TGrid.EditingIndex, this.TGrid.ItemOldValue.Tag, this.TGrid.ItemOldValue.Item);
                    this.AddMemento(memento);
                }
                else
                {
                    TagsGridRemoveMemento memento = new TagsGridRemoveMemento(index1, index2, this.TGrid.SelectedIndex, this.TGrid.ItemOldValue, false);
                    this.AddMemento(memento);
                }
            }
            this.Document.IsDirty = true;
        }
        /// <summary>
        /// Copies the tag list before deleting, so the second SaveDocuments call still receives the
        /// items that were removed. If the first call returns false, nothing is deleted and false
        /// is returned.
        /// </summary>
        public bool DeleteTGCommunication()
        {
            List<TagsListItem> list = new List<TagsListItem>((IEnumerable<TagsListItem>)this.TGrid.oTagsList);
            if (!this.TGrid.SaveDocuments(this.Document.Editor.Container, false, list, true))
                return false;
            this.TGrid.DeleteTGCommunication();
            this.TGrid.SaveDocuments(this.Document.Editor.Container, true, list, true);
            return true;
        }
        public void RenameOpenedTagsGrid()
        {
            this.TGrid.ForceUpdateGroup(this.m_oOPCDA.FullName);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The += subscriptions are removed with new delegates for the same target and method,
        /// which delegate equality treats as the same handler. The document and the grid are
        /// disposed here, and the flag is set even when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.m_bDispose)
                return;
            if (disposing)
            {
                AssemblyLoadContext.Default.Resolving -= ResolveAssembly;
                ((UIElement)this.m_oTextBoxRemotePC).LostFocus -= new RoutedEventHandler(m_oTextBoxRemotePC_LostFocus);
                TagsGrid.UnregisterUpdateView(new TagsGrid.UpdateView(this.TGrid.UpdateGrid));
                TagsGrid.UnregisterRefreshEvent(new TagsGrid.Refresh(RefreshTGrid));
                TagsGrid.UnregisterSaveDocumentEvent(new TagsGrid.SaveDocument(OnSaveDocument));
                TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(OnTagManagerReloaded));
                PreviewMouseDown -= new MouseButtonEventHandler(OnPreviewMouseDown);
                if (this.m_oUndoRedoHistory != null)
                {
                    this.m_oUndoRedoHistory.Clear();
                    this.m_oUndoRedoHistory = null;
                }
                if (this.m_oFields != null)
                {
                    this.m_oFields.Clear();
                    this.m_oFields = null;
                }
                if (this.m_oOPCDA != null)
                {
                    this.m_oOPCDA.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(Document_PropertyChanged));
                    this.m_oOPCDA.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(Document_PropertyChanging));
                    this.m_oOPCDA.Dispose();
                    this.m_oOPCDA = null;
                }
                this.k_oGetServersHandle = null;
                this.MD_GetServers = null;
                this.m_oCollectionView = null;
                this.TGrid.Sorting -= new DataGridSortingEventHandler(Column_Sorting);
                this.TGrid.Dispose();
            }
            this.m_bDispose = true;
        }
        /// <summary>
        /// Does nothing when there is no step to undo. After an undo, the history's ClearIsDirty is
        /// given the document, while Redo below always marks the document dirty.
        /// </summary>
        public void Undo()
        {
            if (!this.m_oUndoRedoHistory.CanUndo)
                return;
            this.m_oUndoRedoHistory.Undo();
            this.m_oUndoRedoHistory.ClearIsDirty(m_oOPCDA);
        }
        public void Redo()
        {
            if (!this.m_oUndoRedoHistory.CanRedo)
                return;
            this.m_oUndoRedoHistory.Redo();
            this.m_oOPCDA.IsDirty = true;
        }
        /// <summary>
        /// For the three save commands, the grid's SaveDocuments call with false must succeed
        /// before the document is saved. UpdatedItems is captured before the save so the grid can
        /// be synced with it afterwards. A cancelled save skips the resync. "SaveAll" refreshes the
        /// grid whether or not the save went ahead. Commands this method does not name are ignored.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
            {
                if (this.TGrid.SaveDocuments(this.Document.Editor.Container, false))
                {
                    List<TagsListItem> updatedItems = this.TGrid.UpdatedItems;
                    if (cmd == "Save" || cmd == "SaveAll")
                        this.Document.Save();
                    else
                        this.Document.SaveAs();

                    if (!((OPCDADocument)this.Document).SaveCancel)
                    {
                        // This grid's UpdateGrid is detached from the static update event while
                        // the grid resyncs, and attached again afterwards.
                        TagsGrid.UpdateViewEvent -= new TagsGrid.UpdateView(this.TGrid.UpdateGrid);
                        this.TGrid.CanOrderCollection = false;
                        this.TGrid.ForceUpdateGroup(this.m_oOPCDA.FullName);
                        this.TGrid.HostName = ((OPCDADocument)this.Document).RemotePC == "" ? "localhost" : ((OPCDADocument)this.Document).RemotePC;
                        if (cmd == "SaveAs")
                            this.TGrid.CanSaveDocuments(this.Document.Editor.Container, this.TGrid.oTagsList.ToList());
                        this.TGrid.SaveGrid(updatedItems);
                        TagsGrid.UpdateViewEvent += new TagsGrid.UpdateView(this.TGrid.UpdateGrid);
                        // The dirty flag is cleared only when the grid reports a changed cell;
                        // otherwise it is left as the save left it.
                        if (this.TGrid.TGCellChanged)
                        {
                            this.Document.IsDirty = false;
                        }
                        // The history is cleared so undo cannot step back past a save.
                        this.m_oUndoRedoHistory.Clear();
                        this.TGrid.SaveDocuments(this.Document.Editor.Container, true);
                    }
                }
                if (cmd == "SaveAll")
                    this.RefreshTGrid();
                return;
            }
            if (cmd == "Undo")
            {
                this.Undo();
                return;
            }
            if (cmd == "Redo")
            {
                this.Redo();
            }
        }
        /// <summary>
        /// The order of these entries gives the indices mementos store, for example 0 for the
        /// server combo box, 6 for the tag list and 7 for the updated items. The two tag lists are
        /// stored as the list objects themselves, so TGrid_OnChange finds them by IndexOf only
        /// while the grid keeps the same instances.
        /// </summary>
        private void InicializaCoisas()
        {
            this.m_oFields = new ArrayList();
            // The history is given the list before it is filled; it is the same reference, so the
            // entries added below are part of it.
            this.m_oUndoRedoHistory = new UndoRedoHistory<ArrayList>(this.m_oFields);
            this.m_oFields.Add((object)this.m_oComboBoxServer);
            this.m_oFields.Add((object)this.m_oTextBoxRemotePC);
            this.m_oFields.Add((object)this.m_oBCSyncWrite);
            this.m_oFields.Add((object)this.m_oTextBoxUpdateRate);
            this.m_oFields.Add((object)this.m_oComboBoxAction);
            this.m_oFields.Add((object)this.BControl);
            this.m_oFields.Add((object)this.TGrid.oTagsList);
            this.m_oFields.Add((object)this.TGrid.UpdatedItems);
            this.m_oFields.Add((object)this.tpStatus);
            this.m_oFields.Add((object)this.tpStatusRead);
            this.m_oFields.Add((object)this.tpStatusWrite);
            this.m_oFields.Add((object)this.ckbForceV2);
        }
        /// <summary>
        /// Records nothing while the history is applying an undo or redo, so restoring a value,
        /// which changes the document again, does not add a memento of its own.
        /// </summary>
        private void AddMemento(IMemento<ArrayList> memento)
        {
            if (!this.m_oUndoRedoHistory.InUndoRedo)
                this.m_oUndoRedoHistory.Do(memento);
        }
        /// <summary>
        /// Each Record method pairs the field's index in m_oFields with the document's current
        /// value, which is still the old value because it runs from PropertyChanging.
        /// </summary>
        private void RecordSyncWriteState()
        {
            SyncWriteState oSetOpc = new SyncWriteState(this.m_oFields.IndexOf((object)this.m_oBCSyncWrite), this.m_oOPCDA.SyncWrite);
            this.AddMemento(oSetOpc);
        }
        private void RecordUpdateRateState()
        {
            UpdateRateState oOpc = new UpdateRateState(this.m_oFields.IndexOf((object)this.m_oTextBoxUpdateRate), m_oOPCDA.UpdateRate);
            this.AddMemento(oOpc);
        }
        private void RecordActionState()
        {
            // The action is stored as its int value.
            ActionState oOpc = new ActionState(this.m_oFields.IndexOf((object)this.m_oComboBoxAction), (int)this.m_oOPCDA.Action);
            this.AddMemento(oOpc);
        }
        private void RecordEnableState()
        {
            EnableState oOPCenable = new EnableState(this.m_oFields.IndexOf((object)this.BControl), this.m_oOPCDA.Enable);
            this.AddMemento(oOPCenable);
        }
        private void RecordStatusState()
        {
            StatusState oOpcStatus = new StatusState(this.m_oFields.IndexOf((object)this.tpStatus), this.m_oOPCDA.Status);
            this.AddMemento(oOpcStatus);
        }
        private void RecordStatusReadState()
        {
            StatusReadState oOpcStatus = new StatusReadState(this.m_oFields.IndexOf((object)this.tpStatusRead), this.m_oOPCDA.StatusRead);
            this.AddMemento(oOpcStatus);
        }
        private void RecordStatusWriteState()
        {
            StatusWriteState oOpcStatus = new StatusWriteState(this.m_oFields.IndexOf((object)this.tpStatusWrite), this.m_oOPCDA.StatusWrite);
            this.AddMemento(oOpcStatus);
        }
        private void RecordServerState()
        {
            ServerState oOpcServer = new ServerState(this.m_oFields.IndexOf((object)this.m_oComboBoxServer), this.m_oOPCDA.Server);
            this.AddMemento(oOpcServer);
        }
        private void RecordForceV2State()
        {
            ForceV2State oForceV2 = new ForceV2State(this.m_oFields.IndexOf((object)this.ckbForceV2), this.m_oOPCDA.ForceV2);
            this.AddMemento(oForceV2);
        }
        private void RecordRemotePCState()
        {
            RemotePCState oRemote = new RemotePCState(this.m_oFields.IndexOf((object)this.m_oTextBoxRemotePC), this.m_oOPCDA.RemotePC);
            this.AddMemento(oRemote);
        }
        /// <summary>
        /// When the remote PC field loses focus, an empty document value is shown as "localhost",
        /// and the grid gets the same host name.
        /// </summary>
        public void m_oTextBoxRemotePC_LostFocus(object sender, RoutedEventArgs e)
        {
            this.TGrid.HostName = ((OPCDADocument)this.Document).RemotePC == "" ? "localhost" : ((OPCDADocument)this.Document).RemotePC;
            this.m_oTextBoxRemotePC.Valor = this.TGrid.HostName;
        }
        public void Remote_GotFocus(object sender, RoutedEventArgs e)
        {
            this.m_oTextBoxRemotePC.SelectAll();
        }
        /// <summary>
        /// Acts only when the grid has exactly two columns. The grid width is the container width,
        /// but never less than the borders plus the row header plus both column minimum widths, and
        /// any extra space goes to the second column. Example: a 500 px container, borders of 1 and
        /// 1, a 20 px row header and columns 150 and 200 give 372, so the second column grows by
        /// 128 to 328.
        /// </summary>
        private void TGrid_SizeChange(object sender, SizeChangedEventArgs arg)
        {
            Grid grid = sender as Grid;
            if (grid == null || this.TGrid == null)
                return;
            if (this.TGrid.Columns.Count != 2)
                return;
            double actualWidth = grid.ActualWidth;
            Thickness borderThickness = this.TGrid.BorderThickness;
            double width1 = borderThickness.Left + borderThickness.Right + this.TGrid.RowHeaderActualWidth;
            double num2 = width1 + this.TGrid.Columns[0].MinWidth + this.TGrid.Columns[1].MinWidth;
            this.TGrid.Width = actualWidth < num2 ? num2 : actualWidth;
            double width = this.TGrid.Width;
            double displayValue = width1 + this.TGrid.Columns[0].Width.DisplayValue + this.TGrid.Columns[1].Width.DisplayValue;
            if (width > displayValue)
            {
                double val2 = width - displayValue;
                double displayValue2 = this.TGrid.Columns[1].Width.DisplayValue;
                this.TGrid.Columns[1].Width = new DataGridLength(displayValue2 + val2);
            }
        }
        /// <summary>
        /// Empty text removes the filter. Otherwise the Filter predicate is set again, and setting
        /// Filter on the view makes it filter the items again against the new text.
        /// </summary>
        private void tbFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.m_oCollectionView == null)
                this.m_oCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(((ItemsControl)TGrid).ItemsSource);
            if (this.m_oCollectionView == null)
                return;
            if (string.IsNullOrEmpty(this.tbFilter.Text))
            {
                this.m_oCollectionView.Filter = null;
            }
            else
            {
                this.m_oCollectionView.Filter = new Predicate<object>(this.Filter);
            }
        }

        /// <summary>
        /// Matches case-insensitively anywhere in the tag name, so "pum" keeps "Pump1". Items that
        /// are not TagsListItem, and items with an empty Tag, always stay visible.
        /// </summary>
        public bool Filter(object oItem)
        {
            TagsListItem item = oItem as TagsListItem;
            if (item == null)
                return true;
            var filtro = this.tbFilter.Text;
            if (string.IsNullOrEmpty(filtro))
                return true;
            if (string.IsNullOrEmpty(item.Tag))
                return true;
            return item.Tag.ToLower().Contains(filtro.ToLower()); // Tenta EXATAMENTE tudo o que foi digitado
        }
        /// <summary>
        /// Marking the event handled stops the DataGrid's own sort, and this sort is applied
        /// through CustomSort instead. A column that is unsorted or sorted descending becomes
        /// ascending, and an ascending one becomes descending. The comparer is told whether the
        /// column sorts by Tag and which direction to use.
        /// </summary>
        private void Column_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            if (this.m_oCollectionView == null)
                this.m_oCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(((ItemsControl)TGrid).ItemsSource);
            if (this.m_oCollectionView == null)
                return;
            ListSortDirection? nullable2 = e.Column.SortDirection;
            bool flag1 = !(nullable2 == ListSortDirection.Ascending);
            DataGridColumn column = e.Column;
            column.SortDirection = flag1 ? ListSortDirection.Ascending : ListSortDirection.Descending;
            this.m_oCollectionView.CustomSort = new TagsListItemComparer(e.Column.SortMemberPath == "Tag", flag1);
        }
    }
}
