/*
 * Keeps a tabbed tree of project editors, their documents and the logical objects inside them in
 * step with document events and with what the user selects. It also lets the user highlight, sort
 * and filter those lists. Init builds the root node, Insert adds one node per editor, and
 * SetItemsSource binds the root's children to the tab control, in that order. DocCreated,
 * DocDeleted, DocChanged and DocRenamed each hand their event to a background task that edits the
 * tree on the UI thread through the Dispatcher; each event kind has its own cancellation source,
 * guarded by a named mutex. A BackgroundWorker started in the constructor polls the path and item
 * set by UpdateLogicalTreeViewEvent and, when either changes, selects and scrolls to the matching
 * node. Nodes and WPF controls are linked by position and by visual-tree searches, so selecting a
 * node walks the node tree and the control tree side by side.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using AvalonDock;
using ConfigSuite.Internationalization;
using DatabaseEditor;
using DriverEditor;
using Kernel.Messages;
using Kernel.Tag;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using VXLEditor;
using TagsEditor;
using TunnelingEditor;
using WPFHelpers;
using WPFHelpers.Dialogs;
using Editors;
using ConfigSuite.Configuration;
using Kernel.Helpers;
using System.ComponentModel;
using Nodes;
using Tunneling;
using ReferencedNodes;
using LogicalTreeFiltering;


namespace Suite.Controls
{
    /// <summary>
    /// Logica de interaccion para LogicalTreeView.xaml
    /// </summary>
    public partial class LogicalTreeView : Grid
    {
        /// <summary>
        /// Created only in Init; Insert, SetItemsSource, the document handlers, the lookups and the
        /// sorting and filtering code all read it, so Init has to run before any of them.
        /// </summary>
        private LogicalTreeNodeRoot _root;
        /// <summary>
        /// View host that reports the active view and open views, deletes documents and highlights
        /// objects; set only in Init.
        /// </summary>
        private IViewContainer _container;
        /// <summary>
        /// True while a context menu is open, so further opening events do nothing until the
        /// closing handler resets it.
        /// </summary>
        private bool _contextOpen;
        /// <summary>
        /// sPath and oItem are written by UpdateLogicalTreeViewEvent on the caller's thread and
        /// read by the DoWork polling loop and the UI callback it queues; nothing here locks them.
        /// </summary>
        private string sPath;
        private object oItem;

        /// <summary>
        /// Delegate types matching the four public document handlers; the fields below give callers
        /// a ready-made delegate bound to this instance.
        /// </summary>
        public delegate void DocCreatedDelegate(string sPath);
        public delegate void DocDeletedDelegate(string sPath);
        public delegate void DocChangedDelegate(string sPath);
        public delegate void DocRenamedDelegate(string sOldPath, string sNewPath);
        /// <summary>
        /// Public and writable; the constructor binds each one to this instance's method of the
        /// same event kind, and callers invoke them to report document changes.
        /// </summary>
        public DocCreatedDelegate DocCreatedHandler;
        public DocDeletedDelegate DocDeletedHandler;
        public DocChangedDelegate DocChangedHandler;
        public DocRenamedDelegate DocRenamedHandler;

        public LogicalTreeView()
        {
            // sPath must hold a value before the worker starts, because DoWork compares it with
            // its last seen path; the empty string keeps the loop idle until a real path arrives.
            sPath = "";
            InitializeComponent();

            DocCreatedHandler = new DocCreatedDelegate(DocCreated);
            DocDeletedHandler = new DocDeletedDelegate(DocDeleted);
            DocChangedHandler = new DocChangedDelegate(DocChanged);
            DocRenamedHandler = new DocRenamedDelegate(DocRenamed);

            // The worker runs DoWork until ConfigHelper.threadState turns false. It starts before
            // Init has created _root, but DoWork touches the tree only after a non-empty path has
            // been set.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(DoWork);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Only records the values; the selection happens later, when the DoWork loop sees the
        /// change (within about 10 ms) and queues the lookup on the UI thread.
        /// </summary>
        public void UpdateLogicalTreeViewEvent(string _path, object _item)
        {
            sPath = _path;
            oItem = _item;
        }

        /// <summary>
        /// Editors that return false from IncludeInLogicalTree get no node. Nodes are appended in
        /// call order; SortList later orders the editors' children, never the editors themselves.
        /// </summary>
        public void Insert(IEditor editor)
        {
            if (editor.IncludeInLogicalTree)
            {
                LogicalTreeNodeEditor node = null;

                // The OPC DA, OPC HDA, VXL, driver and database editors get the communication node
                // type; the same five-editor test recurs in the document handlers, where these
                // editors are always rebuilt as a whole.
                if (editor is OPCDAEditor || editor is OPCHDAEditor || editor is VXL_Editor || editor is DriverEditor.DriverEditor || editor is DBEditor)
                {
                    node = new LogicalTreeNodeCommEditor(_root, editor);
                }
                else
                {
                    node = new LogicalTreeNodeEditor(_root, editor);
                }

                _root.Items.Add(node);
            }
        }

        /// <summary>
        /// Call after all Insert calls: it binds the tab control to the root's children, shows the
        /// first tab and applies the sort option currently checked.
        /// </summary>
        public void SetItemsSource()
        {
            TreeTabs.ItemsSource = _root.Items;
            TreeTabs.SelectedIndex = 0;
            SortList();
        }

        /// <summary>
        /// Stores the container and creates the root node for the project file, with the root icon
        /// from the packed resources.
        /// </summary>
        public void Init(IViewContainer container)
        {
            this._container = container;
            this._root = new LogicalTreeNodeRoot(Paths.ProjectFile, Res.GetBmpPackedImageUri("/Icons/Root.ico"));                      
        }

        private LogicalTreeNode SelectedNode
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Last node picked in a document list, set by lb_docs_SelectionChanged.
        /// </summary>
        private LogicalTreeNodeBase m_oSelectedListNode;
        private LogicalTreeNodeBase SelectedListNode
        {
            get
            {
                return m_oSelectedListNode;
            }
            set
            {
                m_oSelectedListNode = value;
            }
        }

        /// <summary>
        /// A press with ClickCount 2 goes to the open path and stays unhandled. Any other press is
        /// marked handled so it stops bubbling to the enclosing list, and the plain-click highlight
        /// is done on button release instead.
        /// </summary>
        private void Node_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2) //Double Click
            {
                Node_MouseDoubleClick(sender, e);
                return;
            }
            e.Handled = true;
        }

        private void Node_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Open_Click(sender, e); 
        }

        /// <summary>
        /// A single click highlights only if the node belongs to the document already shown in the
        /// active view (see the three-argument Highlight_Click).
        /// </summary>
        private void Node_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Highlight_Click(sender, e);
        }

        /// <summary>
        /// Only logical-object and tunnel-item nodes react; opening forces the highlight even when
        /// another document is active. Any other DataContext is ignored.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs args)
        {
            if ((sender as FrameworkElement).DataContext == null) return;

            if ((sender as FrameworkElement).DataContext is LogicalTreeNodeLogicalObject || (sender as FrameworkElement).DataContext is TunnelItemNode)
            {
                this.Highlight_Click(sender, args, true);
            }
        }

        private void Highlight_Click(object sender, RoutedEventArgs args)
        {
            this.Highlight_Click(sender, args,false);
        }

        /// <summary>
        /// Both branches do the same work for their node type. Without bForceOpen, the request is
        /// sent only when the active view's document path equals the node's DocumentPath: a click
        /// on a node of document X while Y is shown does nothing. With bForceOpen, the container
        /// gets the request whatever is active. After the request, the ListBoxItem around the
        /// clicked element is selected so the list marks the node as current.
        /// </summary>
        private void Highlight_Click(object sender, RoutedEventArgs args , bool bForceOpen)
        {
            var logicalObjectNode = (sender as FrameworkElement).DataContext as LogicalTreeNodeLogicalObject;
            if (logicalObjectNode != null)
            {
                bool bProceedToHighlightObject = true;

                if (!bForceOpen)
                {
                    // When no view is active, ActiveView is null and a plain click does nothing.
                    bProceedToHighlightObject = (_container.ActiveView != null && _container.ActiveView.Document.Path == logicalObjectNode.DocumentPath);
                }
                
                if (bProceedToHighlightObject)
                {
                    EditorReference reference = logicalObjectNode.LogicalObjectReference;

                    // A node without a reference cannot be located by the container, so nothing is
                    // highlighted or selected.
                    if (reference != null)
                    {
                        _container.HighlightObject(logicalObjectNode.DocumentPath, reference);
                        ListBoxItem lbItem = WPFHelper.GetVisualParent<ListBoxItem>(sender as Visual);
                        if (lbItem != null)
                        {
                            lbItem.IsSelected = true;
                        }
                    }
                }
            }
            else
            {
                var logicalObjectNodeWithState = (sender as FrameworkElement).DataContext as TunnelItemNode;
                if (logicalObjectNodeWithState != null)
                {
                    bool bProceedToHighlightObject = true;

                    if (!bForceOpen)
                    {
                        bProceedToHighlightObject = (_container.ActiveView != null && _container.ActiveView.Document.Path == logicalObjectNodeWithState.DocumentPath);
                    }

                    if (bProceedToHighlightObject)
                    {
                        // Tunnel items build their reference through GetReference instead of a
                        // stored property.
                        EditorReference reference = logicalObjectNodeWithState.GetReference();

                        if (reference != null)
                        {
                            _container.HighlightObject(logicalObjectNodeWithState.DocumentPath, reference);
                            ListBoxItem lbItem = WPFHelper.GetVisualParent<ListBoxItem>(sender as Visual);
                            if (lbItem != null)
                            {
                                lbItem.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        private void Open_Doc_Click(object sender, RoutedEventArgs args)
        {
            Open_Click(sender, args);
        }

        private void Delete_Doc_Click(object sender, RoutedEventArgs args)
        {
            if (!SelectedNode.Editor.CanDeleteDocument)
                return;

            LogicalTreeNode node = SelectedNode;
            LogicalTreeNode parent = (SelectedNode.Parent as LogicalTreeNode);

            if (CustomMessageBox.Show(Window.GetWindow(this), string.Format(StringTable.StudioTreeView_Delete_Confirm_Text, node.NodeName),
                    StringTable.StudioTreeView_Delete_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                    //Comprobar si esta abierto, para cerrar todos los Views existentes
                    var docPtr = _container.IsViewOpened(node.Document.Path);

                    //Borrar el documento
                    if (!_container.DeleteViewDocument(SelectedNode.Document.Path))
                    {
                        CustomMessageBox.Show(Window.GetWindow(this), ConfigSuite.Internationalization.StringTable.Delete_error);
                        return;
                    }
                    else //Actualizar el arbol logico
                    {
                        parent.Items.Remove(node);
                    }
  
                }
                catch (Exception)
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.StudioTreeView_Delete_Confirm_Exception);
                }
            }
        }

        private void Open_Obj_Click(object sender, RoutedEventArgs args)
        {
            Open_Click(sender, args);
        }

        private void Rename_Obj_Click(object sender, RoutedEventArgs args)
        {
        }

        private void Delete_Obj_Click(object sender, RoutedEventArgs args)
        {
        }
      
        #region ContextMenu Handlers
        /// <summary>
        /// Only the first opening event while no menu is open runs; it selects the sender when that
        /// is a LogicalTreeNode, and the flag stays set until closing.
        /// </summary>
        private void Node_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (_contextOpen) return;

            LogicalTreeNode node = sender as LogicalTreeNode;
            if (node != null)
                node.IsSelected = true;

            _contextOpen = true;
        }

        private void Node_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            _contextOpen = false;
        }
        #endregion

        #region Asynchronous Callback Methods

        // Tokens
        CancellationTokenSource tokenSourceDocCreated = null;
        /// <summary>
        /// Each event kind keeps its own source, which the scheduler cancels, and the token that
        /// its Execute method polls through _cancelTask. Created, deleted and changed events never
        /// cancel one another.
        /// </summary>
        CancellationToken tokenDocCreated;

        CancellationTokenSource tokenSourceDocDeleted = null;
        CancellationToken tokenDocDeleted;

        CancellationTokenSource tokenSourceDocChanged = null;
        CancellationToken tokenDocChanged;

        /// <summary>
        /// Método principal que crea la tarea encargada de ejecutar la lógica de la acción.
        /// De esta manera, se evita que el evento llame al método de ejecución directamente, y por
        /// tanto bloquee el hilo principal de ejecución.
        /// </summary>
        /// <param name="path"></param>
        public void DocCreated(string sPath)
        {
            // Returns quickly: the tree work runs in ExecuteDocCreated on a thread-pool task,
            // which sends the edits back to the UI thread.
            bool isNew = false;
            Mutex mutex = null;
            try
            {
                // The mutex name is constant, so every instance of this view uses the same one,
                // and as a named Windows mutex it is shared across the machine. With
                // initiallyOwned true, the call that creates it owns it at once; a call that finds
                // it already existing waits for it. Scheduling of created events is therefore
                // serialized.
                mutex = new Mutex(true, "_docCreatedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperara a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();

                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocCreated != null)
                {
                    // Cancelling signals the running ExecuteDocCreated, which stops at its next
                    // _cancelTask check by throwing OperationCanceledException.
                    tokenSourceDocCreated.Cancel();

                    // Espera a que la tarea sea realmente abortada
                    Thread.Sleep(100);
                }

                // Crea el token de control nuevo y lo guarda para cancelar la ejecución si es necesario
                tokenSourceDocCreated = new CancellationTokenSource();
                // The token is also given to Task.Run, so a token cancelled before the task starts
                // means the delegate never runs.
                tokenDocCreated = tokenSourceDocCreated.Token;

                // Crea una nueva tarea encargada de ejecutar en paralelo la acción indicada
                Task.Run(() => ExecuteDocCreated(sPath), tokenDocCreated);

            }
            catch
            {
            }
            finally
            {
                // The release sits in finally so it happens whatever the try did; the empty catch
                // above means any failure while scheduling is dropped silently, and no task is
                // started.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        #region Abortar el hilo de ejecución DocCreated
        /// <summary>
        /// En caso de falla indica como abortar la ejecucion debido a un bloqueo total
        /// </summary>
        /// <param name="path"></param>
        public void AbortDocCreatedExectuion()
        {     

            // Uses the same mutex as DocCreated, so an abort waits for any scheduling in progress.
            // It cancels without starting a new task, and the running task's finally later clears
            // the source.
            bool isNew = false;
            Mutex mutex = null;
            try
            {
                mutex = new Mutex(true, "_docCreatedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperata a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();


                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocCreated != null)
                {
                    tokenSourceDocCreated.Cancel();

                }
            }
            catch
            {
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Método que ejecuta todo el proceso de lógica de la acción Doc_created y que
        /// puede ser cancelado invocando a la cancelación de la tarea en ejecución desde fuera.
        /// </summary>
        private void ExecuteDocCreated(string sPath)
        {
            // Ejecuta la acción indicada mediante el delegado de forma segura mediante la comprobación
            // de la cancelación de la tarea actual.
            try
            {
                // Checked before the UI work so a task cancelled while it was queued leaves the
                // tree untouched.
                _cancelTask(tokenDocCreated);

                // Invoke runs the whole rebuild synchronously on the UI thread; the _cancelTask
                // calls inside are the only points where a newer event can stop it.
                Dispatcher.Invoke(() =>
                {
                    // A path that maps to no editor node (see getEditorNode) ends the update
                    // without changes.
                    LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
                    if (editorNode == null)
                    {
                        return;
                    }
                    LogicalTreeNodeBase parentOfNewNode = null;
                    // The document is created once here and created again further down only if
                    // this first attempt returned null.
                    Editors.IDocument doc = editorNode.Editor.CreateDocument(sPath);
                    if (editorNode.Editor.IncludeDocsInLogicalTree)
                    {
                        _cancelTask(tokenDocCreated);
                        // Any existing node for the same path is removed first, so a re-created
                        // document never appears twice under the editor.
                        parentOfNewNode = getDocNode(editorNode, sPath);
                        if (parentOfNewNode != null)
                        {
                            editorNode.Items.Remove(parentOfNewNode);
                        }
                        // A null document after the retry skips the node work entirely, but the
                        // editor node is still ordered and the search reapplied at the end.
                        if (doc == null)
                            doc = editorNode.Editor.CreateDocument(sPath);
                        _cancelTask(tokenDocCreated);
                        // The five communication editors do not get a per-document node; their
                        // editor node is emptied and repopulated as a whole.
                        if (doc != null)
                            if (doc.Editor is OPCDAClientEditor.OPCDAEditor || doc.Editor is OPCHDAClientEditor.OPCHDAEditor || doc.Editor is VXLEditor.VXL_Editor || doc.Editor is DriverEditor.DriverEditor || doc.Editor is DatabaseEditor.DBEditor)
                            {
                                editorNode.Items.Clear();
                                editorNode.Populate();
                                _cancelTask(tokenDocCreated);
                            }
                            else
                            {
                                LogicalTreeNodeDocument docNode = new LogicalTreeNodeDocument(editorNode, editorNode.Editor, doc);
                                editorNode.Items.Add(docNode);
                                docNode.Populate();
                                // A tags document that is not a DTE also triggers a rebuild of the
                                // OPC HDA, OPC DA, database, PI and driver editor nodes, each
                                // cleared, repopulated and reordered by its editor's
                                // getLogicalTreeOrder, with cancellation checks between them.
                                if (doc.Editor is TagsEditor.TEditor && !((TDocument)doc).IsDTE)
                                {
                                    LogicalTreeNodeEditor editorNodeOPCHDA = getEditorNode(Paths.OPCHDAClientPath);
                                    editorNodeOPCHDA.Items.Clear();
                                    editorNodeOPCHDA.Populate();
                                    editorNodeOPCHDA.Order(editorNodeOPCHDA.Editor.getLogicalTreeOrder);
                                    _cancelTask(tokenDocCreated);
                                    LogicalTreeNodeEditor editorNodeOPC = getEditorNode(Paths.OPCDAClientPath);
                                    editorNodeOPC.Items.Clear();
                                    editorNodeOPC.Populate();
                                    editorNodeOPC.Order(editorNodeOPC.Editor.getLogicalTreeOrder);
                                    LogicalTreeNodeEditor editorNodeDatabase = getEditorNode(Paths.DatabasePath);
                                    editorNodeDatabase.Items.Clear();
                                    editorNodeDatabase.Populate();
                                    editorNodeDatabase.Order(editorNodeDatabase.Editor.getLogicalTreeOrder);
                                    _cancelTask(tokenDocCreated);
                                    // The PI editor node is touched only when
                                    // ConfigHelper.HasPIInstalled is true.
                                    if (ConfigHelper.HasPIInstalled)
                                    {
                                        LogicalTreeNodeEditor editorNodePI = getEditorNode(Paths.PIPath);
                                        editorNodePI.Items.Clear();
                                        editorNodePI.Populate();
                                        editorNodePI.Order(editorNodePI.Editor.getLogicalTreeOrder);
                                    }
                                    _cancelTask(tokenDocCreated);
                                    LogicalTreeNodeEditor editorNodeDriver = getEditorNode(Paths.DriverPath);
                                    editorNodeDriver.Items.Clear();
                                    editorNodeDriver.Populate();
                                    editorNodeDriver.Order(editorNodeDriver.Editor.getLogicalTreeOrder);
                                    _cancelTask(tokenDocCreated); 
                                }
                            }
                    }
                    else
                    {
                        // Editors without document nodes hold the objects of all their documents
                        // directly under the editor node, side by side.
                        parentOfNewNode = editorNode;
                        if (doc == null)
                            doc = editorNode.Editor.CreateDocument(sPath);
                        if (doc != null)
                        foreach (object obj in doc.getLogicalObjects())
                        {
                            _cancelTask(tokenDocCreated);
                            // Objects that do not implement IReferencedObject are skipped, since
                            // every node type built here needs a reference.
                            if (obj is IReferencedObject)
                            {

                                // A tunnel item is shown only if at least one side names a tag:
                                // TagLeft "A" with TagRight "" gives a node, both empty gives
                                // none.
                                if (doc.Editor is TunEditor)
                                {
                                    TunItem item = obj as TunItem;
                                    if (item.TagLeft != string.Empty || item.TagRight != string.Empty)
                                    {
                                        TunnelingTreeNode logNode = new TunnelingTreeNode(parentOfNewNode, doc, (IReferencedObject)obj);
                                        parentOfNewNode.Items.Add(logNode);
                                        logNode.Populate();
                                    }
                                }
                                else
                                    if (doc.Editor is TEditor)
                                    {
                                        LogicalTreeNodeBase logicalObject = null;
                                        // In the tags editor, ITag objects become plain
                                        // logical-object nodes, and any other referenced object
                                        // becomes a TagTreeNode that can hold child nodes of its
                                        // own.
                                        if (obj is ITag)
                                        {
                                            logicalObject = new LogicalTreeNodeLogicalObject(parentOfNewNode, doc, (IReferencedObject)obj);
                                        }
                                        else
                                        {
                                            logicalObject = new TagTreeNode(parentOfNewNode, doc, (IReferencedObject)obj, obj);
                                        }
                                        if (logicalObject != null)
                                        {
                                            parentOfNewNode.Items.Add(logicalObject);
                                            logicalObject.Populate();
                                        }
                                    }
                                    else
                                    {
                                        LogicalTreeNodeLogicalObject logNode = new LogicalTreeNodeLogicalObject(editorNode, doc, (IReferencedObject)obj);
                                        parentOfNewNode.Items.Add(logNode);
                                        logNode.Populate();
                                    }
                            }
                        }

                        _cancelTask(tokenDocCreated);


                        // Same dependent rebuild as in the document branch, but here the OPC HDA
                        // editor node is not rebuilt, only OPC DA, database, PI (if installed) and
                        // driver.
                        if (doc != null && doc.Editor is TEditor && !((TDocument)doc).IsDTE)
                        {
                            LogicalTreeNodeEditor editorNodeOPC = getEditorNode(Paths.OPCDAClientPath);
                            editorNodeOPC.Items.Clear();
                            editorNodeOPC.Populate();
                            editorNodeOPC.Order(editorNodeOPC.Editor.getLogicalTreeOrder);
                            _cancelTask(tokenDocCreated);
                            LogicalTreeNodeEditor editorNodeDatabase = getEditorNode(Paths.DatabasePath);
                            editorNodeDatabase.Items.Clear();
                            editorNodeDatabase.Populate();
                            editorNodeDatabase.Order(editorNodeDatabase.Editor.getLogicalTreeOrder);
                            if (ConfigHelper.HasPIInstalled)
                            {
                                LogicalTreeNodeEditor editorNodePI = getEditorNode(Paths.PIPath);
                                editorNodePI.Items.Clear();
                                editorNodePI.Populate();
                                editorNodePI.Order(editorNodePI.Editor.getLogicalTreeOrder);
                            }
                            _cancelTask(tokenDocCreated);
                            LogicalTreeNodeEditor editorNodeDriver = getEditorNode(Paths.DriverPath);
                            editorNodeDriver.Items.Clear();
                            editorNodeDriver.Populate();
                            editorNodeDriver.Order(editorNodeDriver.Editor.getLogicalTreeOrder);
                        }

                    }
                    // Both branches finish by ordering the editor node and re-running the search,
                    // so new nodes respect the current filter text.
                    _cancelTask(tokenDocCreated);
                    editorNode.Order(editorNode.Editor.getLogicalTreeOrder);
                    //Buscar
                    SearchButton_Click(null, null);
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Cancellation through _cancelTask arrives as OperationCanceledException and is
                // caught above; other exceptions, except a thread abort or interrupt, are rethrown
                // out of the task.
                if (ex is ThreadAbortException || ex is ThreadInterruptedException)
                {
                    //Este error es saltado cuando la tarea se cancela, por lo que no se trata
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                //Elimina la instancia de la tarea actual
                this.tokenSourceDocCreated = null;
            }
        }

        /// <summary>
        /// Método principal que crea la tarea encargada de ejecutar la lógica de la acción.
        /// De esta manera, se evita que el evento llame al método de ejecución directamente, y por
        /// tanto bloquee el hilo principal de ejecución.
        /// </summary>
        /// <param name="path"></param>
        public void DocDeleted(string sPath)
        {
            // Same scheduling pattern as DocCreated, with its own mutex name and cancellation
            // source, so delete events are serialized separately from create events.
            bool isNew = false;

            Mutex mutex = null;
            try
            {
                // Inicializar el control del hilo ad-hoc por si es la primera ejecución, o el
                // mutex sobre el hilo ya está creado
                mutex = new Mutex(true, "_docDeletedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperará a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();
                
                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocDeleted != null)
                {
                    // Cancels the previous delete task, which stops at its next _cancelTask check
                    // inside the UI callback.
                    tokenSourceDocDeleted.Cancel();

                    // Espera a que la tarea sea realmente abortada
                    Thread.Sleep(100);
                }

                // Crea el token de control nuevo y lo guarda para cancelar la ejecución si es necesario
                tokenSourceDocDeleted = new CancellationTokenSource();
                tokenDocDeleted = tokenSourceDocDeleted.Token;

                // Crea una nueva tarea encargada de ejecutar en paralelo la acción indicada
                Task.Run(()=> ExecuteDocDeleted(sPath), tokenDocDeleted);
            }
            catch
            {
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        #region Abortar el hilo de ejecución DocDeleted
        /// <summary>
        /// En caso de falla indica como abortar la ejecucion debido a un bloqueo total
        /// </summary>
        /// <param name="path"></param>
        public void AbortDocDeletedExectuion()
        {
            bool isNew = false;
            Mutex mutex = null;
            try
            {
                mutex = new Mutex(true, "_docDeletedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperata a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();


                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocDeleted != null)
                {
                    tokenSourceDocDeleted.Cancel();

                }


            }
            catch
            {
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Método que ejecuta todo el proceso de lógica de la acción Doc_deleted y que
        /// puede ser cancelado invocando a la cancelación de la tarea en ejecución desde fuera.
        /// </summary>
        private void ExecuteDocDeleted(string sPath)
        {
            // Ejecuta la acción indicada mediante el delegado de forma segura mediante la comprobación
            // de la cancelación de la tarea actual.
            try
            {
                // Checked before any UI work so a delete task cancelled while it was queued does
                // nothing.
                _cancelTask(tokenDocDeleted);



                Dispatcher.Invoke(() =>
                {
                    // An unknown path leaves the tree as it is.
                    LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
                    if (editorNode == null)
                    {
                        return;
                    }
                    LogicalTreeNodeBase parentOfDeletedNode = null;

                    _cancelTask(tokenDocDeleted);
                    // Editors with document nodes: communication editors are rebuilt whole through
                    // Populate, and the rest simply drop the node for this document.
                    if (editorNode.Editor.IncludeDocsInLogicalTree)
                    {
                        if (editorNode.Editor is OPCDAClientEditor.OPCDAEditor || editorNode.Editor is OPCHDAClientEditor.OPCHDAEditor || editorNode.Editor is VXLEditor.VXL_Editor || editorNode.Editor is DriverEditor.DriverEditor || editorNode.Editor is DatabaseEditor.DBEditor)
                        {
                            editorNode.Items.Clear();
                            editorNode.Populate();
                        }
                        else
                        {
                            // When the document has no node, Remove gets null, finds nothing and
                            // leaves the list unchanged.
                            parentOfDeletedNode = getDocNode(editorNode, sPath);
                            editorNode.Items.Remove(parentOfDeletedNode);
                        }
                        _cancelTask(tokenDocDeleted);
                    }
                    else
                    {
                        parentOfDeletedNode = editorNode;
                        // The index moves on only when nothing was removed, because RemoveAt
                        // shifts later children down. For example, children [A(p), B(p), C(q)] and
                        // path p: remove at 0, remove at 0 again, keep C at 0, and the loop ends
                        // at i = 1. Only logical-object and tag-tree children are matched by
                        // DocumentPath.
                        int i = 0;
                        while (i < parentOfDeletedNode.Items.Count)
                        {
                            _cancelTask(tokenDocDeleted);
                            if (parentOfDeletedNode.Items[i] is LogicalTreeNodeLogicalObject && (parentOfDeletedNode.Items[i] as LogicalTreeNodeLogicalObject).DocumentPath == sPath)
                                parentOfDeletedNode.Items.RemoveAt(i);
                            else if (parentOfDeletedNode.Items[i] is TagTreeNode && (parentOfDeletedNode.Items[i] as TagTreeNode).DocumentPath == sPath)
                                parentOfDeletedNode.Items.RemoveAt(i);
                            else
                                i++;
                        }
                    }
                    

                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (ex is ThreadAbortException || ex is ThreadInterruptedException)
                {
                    //Este error es saltado cuando la tarea se cancela, por lo que no se trata
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                //Elimina la instancia de la tarea actual
                this.tokenSourceDocDeleted = null;
            }
        }

        /// <summary>
        /// Each call only schedules a task, so a rename becomes two separate updates: nodes for the
        /// old path are removed and nodes for the new path are built, each under its own mutex and
        /// cancellation source.
        /// </summary>
        public void DocRenamed(string sOldPath, string sNewPath)
        {
            this.DocDeleted(sOldPath);
            this.DocCreated(sNewPath);
        }

        /// <summary>
        /// Método principal que crea la tarea encargada de ejecutar la lógica de la acción.
        /// De esta manera, se evita que el evento llame al método de ejecución directamente, y por
        /// tanto bloquee el hilo principal de ejecución.
        /// </summary>
        /// <param name="path"></param>
        public void DocChanged(string sPath)
        {
            // Same scheduling pattern as DocCreated, under the change mutex, but with no pause
            // after cancelling, so a new change task can start while the previous one runs on to
            // its next check.
            bool isNew = false;

            Mutex mutex = null;
            try
            {
                // Inicializar el control del hilo ad-hoc por si es la primera ejecución, o el
                // mutex sobre el hilo ya está creado
                mutex = new Mutex(true, "_docChangedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperará a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();

                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocChanged != null)
                {
                    // The null check is repeated through ?., so this line cancels the source only
                    // when the field was set.
                    tokenSourceDocChanged?.Cancel();
                    
                }

                // Crea el token de control nuevo y lo guarda para cancelar la ejecución si es necesario
                tokenSourceDocChanged = new CancellationTokenSource();
                tokenDocChanged = tokenSourceDocChanged.Token;

                // Crea una nueva tarea encargada de ejecutar en paralelo la acción indicada
                Task.Run(()=> ExecuteDocChanged(sPath), tokenDocChanged);
            }
            catch 
            {
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        #region AbortarDocChanged
        /// <summary>
        /// En caso de falla indica como abortar la ejecucion debido a un bloqueo total
        /// </summary>
        /// <param name="path"></param>
        public void AbortDocChangedExectuion()
        {
            bool isNew = false;
            Mutex mutex = null;
            try
            {
                mutex = new Mutex(true, "_docChangedThreadID", out isNew);

                //En caso de no ser un hilo creado, esperata a que la instancia creadora termine
                //su ejecución
                if (!isNew)
                    mutex.WaitOne();


                // Cancela la ejecución de la tarea anterior si ya estaba siendo ejecutada
                if (tokenSourceDocChanged != null)
                {
                    tokenSourceDocChanged.Cancel();

                }

            }
            catch
            {
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// En caso de cancelación de la tarea esta lanza una excepcion para forzar la salida de la misma.
        /// </summary>
        /// <param name="token"></param>
        private void _cancelTask(CancellationToken token)
        {
            // Throws OperationCanceledException once the token is cancelled. Each Execute method
            // catches it, so an update ends quietly at its last passed check, and any edits made
            // before that check stay in the tree.
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Métodos que ejecuta todo el proceso de lógica de la acción Doc_changed y que
        /// puede ser cancelado invocando a la cancelación de la tarea en ejecución desde fuera.
        /// </summary>
        private void ExecuteDocChanged(string sPath)
        {
            // Ejecuta la acción indicada mediante el delegado de forma segura mediante la comprobación
            // de la cancelación de la tarea actual.
            try
            {
                _cancelTask(tokenDocChanged);

                // Empty or null paths are dropped before anything is sent to the UI thread.
                if (String.IsNullOrEmpty(sPath)) return;

                Dispatcher.Invoke(() =>
                {
                    // Every exception inside the UI callback is swallowed here, including the
                    // OperationCanceledException from _cancelTask, so a cancelled or failing
                    // change update just stops and never reaches the outer handlers.
                    try
                    {
                        LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
                        if (editorNode == null)
                        {
                            return;
                        }
                        LogicalTreeNodeBase parentOfNode = null;
                        // When the document is open in a view, that view's document object is
                        // used, so the tree shows the content being edited. Otherwise a document
                        // is created from the path.
                        var docPtr = _container.IsViewOpened(sPath);
                        Editors.IDocument doc = (docPtr != null && docPtr.Document != null) ? docPtr.Document : editorNode.Editor.CreateDocument(sPath);
                        if (doc != null)
                        {
                            _cancelTask(tokenDocChanged);
                            if (editorNode.Editor.IncludeDocsInLogicalTree)
                            {
                                // Communication editors are only emptied here; the second pass
                                // below repopulates them.
                                if (doc.Editor is OPCDAClientEditor.OPCDAEditor || doc.Editor is OPCHDAClientEditor.OPCHDAEditor || doc.Editor is VXLEditor.VXL_Editor || doc.Editor is DriverEditor.DriverEditor || doc.Editor is DatabaseEditor.DBEditor)
                                {
                                    editorNode.Items.Clear();
                                }
                                else
                                {
                                    // The document node is kept and only its children are
                                    // replaced; if the document has no node yet, the update ends
                                    // without changes.
                                    parentOfNode = getDocNode(editorNode, sPath);
                                    if (parentOfNode == null)
                                        return;
                                    // For a non-DTE tags document, the dependent editor nodes are
                                    // emptied now and rebuilt after the new objects are added.
                                    // This happens only if an OPC HDA editor node exists.
                                    if (doc.Editor is TagsEditor.TEditor && !((TDocument)doc).IsDTE)
                                    {
                                        LogicalTreeNodeEditor editorNodeOPCHDA = getEditorNode(Paths.OPCHDAClientPath);
                                        if (editorNodeOPCHDA != null)
                                        {
                                            editorNodeOPCHDA.Items.Clear();
                                            editorNodeOPCHDA = getEditorNode(Paths.OPCDAClientPath);
                                            editorNodeOPCHDA.Items.Clear();
                                            editorNodeOPCHDA = getEditorNode(Paths.DatabasePath);
                                            editorNodeOPCHDA.Items.Clear();
                                            if (ConfigHelper.HasPIInstalled)
                                            {
                                                editorNodeOPCHDA = getEditorNode(Paths.PIPath);
                                                editorNodeOPCHDA.Items.Clear();
                                            }
                                            editorNodeOPCHDA = getEditorNode(Paths.DriverPath);
                                            editorNodeOPCHDA.Items.Clear();
                                        }
                                    }
                                    parentOfNode.Items.Clear();
                                }
                                _cancelTask(tokenDocChanged);
                            }
                            else
                            {
                                // Editors without document nodes: only children from this path are
                                // removed, with the same index walk as ExecuteDocDeleted; fresh
                                // ones are appended below.
                                parentOfNode = editorNode;

                                int i = 0;
                                while (i < parentOfNode.Items.Count)
                                {
                                    _cancelTask(tokenDocChanged);
                                    if (parentOfNode.Items[i] is LogicalTreeNodeLogicalObject && (parentOfNode.Items[i] as LogicalTreeNodeLogicalObject).DocumentPath == sPath)
                                        parentOfNode.Items.RemoveAt(i);
                                    else if (parentOfNode.Items[i] is TagTreeNode && (parentOfNode.Items[i] as TagTreeNode).DocumentPath == sPath)
                                        parentOfNode.Items.RemoveAt(i);
                                    else
                                        i++;
                                }
                            }
                            _cancelTask(tokenDocChanged);
                            // Second pass by editor type: communication editors are rebuilt from
                            // scratch, and all other editors get new child nodes from the
                            // document's logical objects under parentOfNode, which is the document
                            // node or the editor node chosen above.
                            if (editorNode.Editor is OPCDAClientEditor.OPCDAEditor || editorNode.Editor is OPCHDAClientEditor.OPCHDAEditor || editorNode.Editor is VXLEditor.VXL_Editor || doc.Editor is DriverEditor.DriverEditor || editorNode.Editor is DatabaseEditor.DBEditor)
                            {
                                editorNode.Items.Clear();
                                editorNode.Populate();
                                _cancelTask(tokenDocChanged);
                            }
                            else
                            {
                                // A null result from getLogicalObjects leaves parentOfNode empty
                                // after the clearing above.
                                var objs = doc.getLogicalObjects();

                                if (objs != null)
                                {
                                    foreach (object obj in objs)
                                    {
                                        if (obj is IReferencedObject)
                                        {
                                            _cancelTask(tokenDocChanged);
                                            if (doc.Editor is TunEditor)
                                            {
                                                TunItem item = obj as TunItem;
                                                if (item.TagLeft != string.Empty || item.TagRight != string.Empty)
                                                {
                                                    TunnelingTreeNode logNode = new TunnelingTreeNode(parentOfNode, doc, (IReferencedObject)obj);
                                                    parentOfNode.Items.Add(logNode);
                                                    logNode.Populate();
                                                }
                                            }
                                            else
                                            if (doc.Editor is TEditor)
                                            {
                                                LogicalTreeNodeBase logicalObject = null;
                                                if (obj is ITag)
                                                {
                                                    logicalObject = new LogicalTreeNodeLogicalObject(parentOfNode, doc, (IReferencedObject)obj);
                                                }
                                                else
                                                {
                                                    logicalObject = new TagTreeNode(parentOfNode, doc, (IReferencedObject)obj, obj);
                                                }
                                                if (logicalObject != null)
                                                {
                                                    parentOfNode.Items.Add(logicalObject);
                                                    logicalObject.Populate();
                                                }
                                            }
                                            else
                                            {
                                                LogicalTreeNodeLogicalObject logNode = new LogicalTreeNodeLogicalObject(parentOfNode, doc, (IReferencedObject)obj);
                                                parentOfNode.Items.Add(logNode);
                                                logNode.Populate();
                                            }
                                        }
                                    }
                                }
                                // Rebuilds the dependent editor nodes emptied earlier, each
                                // cleared, repopulated and reordered. Unlike the created handler,
                                // the PI node is checked for null before use.
                                if (doc.Editor is TagsEditor.TEditor && !((TDocument)doc).IsDTE)
                                {
                                    LogicalTreeNodeEditor editorNode2 = getEditorNode(Paths.OPCHDAClientPath);
                                    if (editorNode2 != null)
                                    {
                                        _cancelTask(tokenDocChanged);
                                        editorNode2.Items.Clear();
                                        editorNode2.Populate();
                                        editorNode2.Order(editorNode2.Editor.getLogicalTreeOrder);

                                        editorNode2 = getEditorNode(Paths.OPCDAClientPath);
                                        editorNode2.Items.Clear();
                                        editorNode2.Populate();
                                        editorNode2.Order(editorNode2.Editor.getLogicalTreeOrder);
                                        _cancelTask(tokenDocChanged);
                                        editorNode2 = getEditorNode(Paths.DatabasePath);
                                        editorNode2.Items.Clear();
                                        editorNode2.Populate();
                                        editorNode2.Order(editorNode2.Editor.getLogicalTreeOrder);
                                        if (ConfigHelper.HasPIInstalled)
                                        {
                                            editorNode2 = getEditorNode(Paths.PIPath);
                                            if (editorNode2 != null)
                                            {
                                                editorNode2.Items.Clear();
                                                editorNode2.Populate();
                                                editorNode2.Order(editorNode2.Editor.getLogicalTreeOrder);
                                            }
                                        }
                                        editorNode2 = getEditorNode(Paths.DriverPath);
                                        editorNode2.Items.Clear();
                                        editorNode2.Populate();
                                        editorNode2.Order(editorNode2.Editor.getLogicalTreeOrder);
                                        _cancelTask(tokenDocChanged);
                                    }
                                }
                            }
                            // Like ExecuteDocCreated, this ends by ordering the editor node and
                            // reapplying the search filter.
                            editorNode.Order(editorNode.Editor.getLogicalTreeOrder);
                            //Buscar
                            SearchButton_Click(null, null);
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (ex is ThreadAbortException || ex is ThreadInterruptedException)
                {
                    //Este error es saltado cuando la tarea se cancela, por lo que no se trata
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Clearing the source means the next DocChanged finds nothing to cancel.
                this.tokenSourceDocChanged = null;
            }
        }

        /// <summary>
        /// Gets the document node in the logical tree for an given file path
        /// </summary>
        /// <param name="sPath">the path of the document</param>
        /// <returns>
        /// LogicalTreeNodeEditor with drill down until the last docfile but 
        /// not include document childs neither logical tree content.
        /// </returns>
        public LogicalTreeNodeEditor getEditorNode(string sPath)
        {
            // Null or empty paths, and paths whose full name is empty, give null instead of a
            // lookup.
            if (string.IsNullOrEmpty(sPath))
            {
                return null;
            }

            string fullname = Paths.GetFullNameFromPath(sPath);
            if (string.IsNullOrEmpty(fullname))
            {
                return null;
            }
            // The full name is split on either slash kind, and at least two segments are required.
            // The first segment picks the editor node by document directory; the second may
            // redirect to a child editor node.
            string[] categories = fullname.Split('\\', '/');
            if (categories.Length < 2)
            {
                return null;
            }
            string editorKey = categories[0];
            string nodeKey = categories[1];
            LogicalTreeNodeEditor editor = _root.FindChildByDocDirectory(editorKey);
            if (editor == null)
            {
                return null;
            }
            // Example: full name "E/OPC1/doc" with E's node owning a DriverEditor gives segments
            // ["E", "OPC1", "doc"]; "OPC1" contains "OPC", so the lookup becomes "E\OPC1". "PI"
            // must match exactly, while "OPC" and "Database" may appear anywhere in the segment.
            // If nothing is registered under the combined key, the result is null, not the parent
            // editor node.
            if ((editor.Editor is DriverEditor.DriverEditor) && (nodeKey.Contains("OPC") || nodeKey == "PI" || nodeKey.Contains("Database")))
            {
                //Pasar al DriversChild
                editor = _root.FindChildByDocDirectory(editorKey + "\\" + nodeKey);
            }
            else
            {
                // Tags editors redirect the same way when the second segment contains "Tags
                // Group"; any other segment keeps the top-level editor node.
                if ((editor.Editor is TagsEditor.TEditor) && nodeKey.Contains("Tags Group"))
                {
                    //Pasar al ChildTag
                    editor = _root.FindChildByDocDirectory(editorKey + "\\" + nodeKey);
                }
            }
            return editor;
        }

        /// <summary>
        /// Gets the document node for an given editor node and a file path document
        /// </summary>
        /// <param name="editorNode">the editor node</param>
        /// <param name="sPath">the path of the document</param>
        /// <returns>
        /// The LogicalTreeNodeDocument found
        /// </returns>
        public LogicalTreeNodeDocument getDocNode(LogicalTreeNodeEditor editorNode, string sPath)
        {
            // Backslashes become forward slashes before the name lookup, so "E\OPC1\doc" and
            // "E/OPC1/doc" give the same key. A match that is not a LogicalTreeNodeDocument comes
            // back as null.
            string path = Paths.GetFullNameFromPath(sPath).Replace('\\', '/');
            return editorNode.FindChildByName(path) as LogicalTreeNodeDocument;
        }

        /// <summary>
        /// Gets the communication host node for an given editor node and a host name
        /// </summary>
        /// <param name="editorNode">the editor node</param>
        /// <param name="sPath">the name of the host</param>
        /// <returns>
        /// The LogicalTreeNodeCommHost found
        /// </returns>
        public LogicalTreeNodeCommHost getNodeCommHost(LogicalTreeNodeEditor editorNode, string sPath)
        {
            // The host name is matched as given, with no normalization; a match of another node
            // type gives null.
            return editorNode.FindChildByName(sPath) as LogicalTreeNodeCommHost;
        }

        public void selectItem(string sPath)
        {
            LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
            if (editorNode == null)
            {
                return;
            }

            if (!editorNode.Editor.IncludeDocsInLogicalTree)
            {
                return;
            }
            LogicalTreeNodeDocument docNode = getDocNode(editorNode, sPath);
            if (docNode == null)
            {
                return;
            }
        }

        /// <summary>
        /// Searches only the direct children of the document node, or of the editor node when the
        /// editor has no document nodes. It picks the first logical object or tunnel item whose
        /// reference compares equal, then scrolls to it and selects it; a miss changes nothing.
        /// </summary>
        public void selectItem(string sPath, object oItem)
        {
            LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
            
            if (editorNode == null) return;
            
            LogicalTreeNodeBase parentOfLogicalObject = editorNode; //Nodo padre donde se busca el objeto en el arbol. Por defecto el editorNode
           
            // When the editor shows document nodes, the objects live one level deeper, under the
            // document node for this path; a missing document node ends the search.
            if (editorNode.Editor.IncludeDocsInLogicalTree) //El nodo padre es el LogicalTreeNodeDocument
            {
                LogicalTreeNodeDocument docNode = getDocNode(editorNode, sPath); //Nodo Documento
                if (docNode == null) return;
                parentOfLogicalObject = docNode;
            }

            // A GenericDocProperty yields the reference of its Document when that document is an
            // IReferencedObject. Any other IReferencedObject yields its own reference, and every
            // other item leaves the reference null.
            EditorReference reference = null;
            if (oItem is GenericDocProperty)
            {
                //Obtenemos la referencia del objeto seleccionado
                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.                
                // para ello obtenemos el DocProperty del documento
                if (reference == null && oItem != null && ((GenericDocProperty)oItem).Document is IReferencedObject)
                    reference = ((IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();      
            }
            else
            {
                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.
                if (reference == null && oItem != null && oItem is IReferencedObject)
                    reference = ((IReferencedObject)oItem).GetEditorReference();
            }
            //Busco el nodo asociado al objeto en el arbol
            LogicalTreeNodeBase logicalNode = null;
            // Children of other node types are passed over, and the loop stops at the first match.
            foreach (LogicalTreeNodeBase n in parentOfLogicalObject.Items)
            {
                if (n is LogicalTreeNodeLogicalObject)
                {
                    if (((LogicalTreeNodeLogicalObject)n).LogicalObjectReference.CompareTo(reference) == 0)
                    {
                        logicalNode = n;
                        break;
                    }
                }
                else if (n is TunnelItemNode)
                {
                    if (((TunnelItemNode)n).GetReference().CompareTo(reference) == 0)
                    {
                        logicalNode = n;
                        break;
                    }
                }
            }
            if (logicalNode != null)
            {
                showItem(logicalNode);
                logicalNode.IsSelected = true;
            }
        }
        /// <summary>
        /// Runs on the worker thread for the whole life of the view and polls the fields set by
        /// UpdateLogicalTreeViewEvent.
        /// </summary>
        private void DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string sPathOld = "";
            Object oItemOld = null;
            while (ConfigHelper.threadState)
            {
                // While CanExecuteSecondaryThreads is false, changes are not checked; they are
                // still seen later, because the last-seen values have not moved.
                if (ThreadHelper.CanExecuteSecondaryThreads)
                {
                    // Fires when the path is non-empty and differs from the last one seen, or when
                    // the item is non-null and a different object reference; the same path with a
                    // new item still triggers. The last-seen values are updated before queuing, so
                    // each change queues one callback.
                    if ((!string.IsNullOrEmpty(sPath) && sPathOld != sPath) || (oItem != null && oItemOld != oItem))
                    {
                        sPathOld = sPath;
                        oItemOld = oItem;
                        // BeginInvoke queues without waiting. The callback reads the sPath and
                        // oItem fields when it runs, which may already hold newer values than the
                        // ones just compared.
                        Dispatcher.BeginInvoke(() =>
                        {
                            LogicalTreeNodeEditor editorNode = getEditorNode(sPath);

                            if (editorNode == null) return;

                            LogicalTreeNodeBase parentOfLogicalObject = editorNode; //Nodo padre donde se busca el objeto en el arbol. Por defecto el editorNode

                            if (editorNode.Editor.IncludeDocsInLogicalTree) //El nodo padre es el LogicalTreeNodeDocument
                            {
                                LogicalTreeNodeDocument docNode = getDocNode(editorNode, sPath); //Nodo Documento
                                if (docNode == null) return;
                                parentOfLogicalObject = docNode;
                            }

                            EditorReference reference = null;
                            if (oItem is GenericDocProperty)
                            {
                                //Obtenemos la referencia del objeto seleccionado
                                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.                
                                // para ello obtenemos el DocProperty del documento
                                if (reference == null && oItem != null && ((GenericDocProperty)oItem).Document is IReferencedObject)
                                    reference = ((IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();
                            }
                            else
                            {
                                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.

                                if (reference == null && oItem != null && oItem is IReferencedObject)
                                    reference = ((IReferencedObject)oItem).GetEditorReference();
                            }
                            //Busco el nodo asociado al objeto en el arbol
                            LogicalTreeNodeBase logicalNode = null;
                            // Same search as selectItem(sPath, oItem), plus one level inside a
                            // TagTreeNode whose own reference matches, where a matching child is
                            // preferred.
                            foreach (LogicalTreeNodeBase n in parentOfLogicalObject.Items)
                            {
                                if (n is LogicalTreeNodeLogicalObject)
                                {
                                    if (((LogicalTreeNodeLogicalObject)n).LogicalObjectReference.CompareTo(reference) == 0)
                                    {
                                        logicalNode = n;
                                        break;
                                    }
                                }
                                else if (n is TunnelItemNode)
                                {
                                    if (((TunnelItemNode)n).GetReference().CompareTo(reference) == 0)
                                    {
                                        logicalNode = n;
                                        break;
                                    }
                                }
                                else if (n is TagTreeNode)
                                {
                                    // A break in the inner loop does not stop the outer one, so
                                    // later siblings are still checked and a later LogicalObject
                                    // or TunnelItem match can replace the child found here.
                                    if (((TagTreeNode)n).GetReference().CompareTo(reference) == 0)
                                    {
                                        //Buscamos dentro del nodo
                                        foreach (LogicalTreeNodeBase n2 in n.Items)
                                        {
                                            if (n2 is LogicalTreeNodeLogicalObject)
                                            {
                                                if (((LogicalTreeNodeLogicalObject)n2).LogicalObjectReference.CompareTo(reference) == 0)
                                                {
                                                    logicalNode = n2;
                                                    break;
                                                }
                                            }
                                            else if (n2 is TagTreeNode)
                                            {
                                                if (((TagTreeNode)n2).GetReference().CompareTo(reference) == 0)
                                                {
                                                    logicalNode = n2;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (logicalNode != null)
                            {
                                showItem(logicalNode);
                                logicalNode.IsSelected = true;
                            }
                        });
                    }
                }
                // The 10 ms sleep bounds the polling rate, so a change is noticed roughly within
                // that time.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Variant for editors that group documents under communication hosts: the search runs
        /// under the host named serverName instead of under a document node.
        /// </summary>
        public void selectItem(string sPath, string serverName, object oItem)
        {
            LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
            if (editorNode == null)
            {
                return;
            }
            LogicalTreeNodeBase parentOfLogicalObject = editorNode; //Nodo padre donde se busca el objeto en el arbol. Por defecto el editorNode
            // If the editor does not show document nodes, the editor node itself is searched, and
            // only its LogicalTreeNodeDocument children take part in the loop below.
            if (editorNode.Editor.IncludeDocsInLogicalTree) //El nodo padre es el LogicalTreeNodeCommHost
            {
                LogicalTreeNodeCommHost hostNode = getNodeCommHost(editorNode, serverName); //Nodo Documento
                if (hostNode == null) return;
                parentOfLogicalObject = hostNode;
            }

            EditorReference reference = null;
            if (oItem is GenericDocProperty)
            {
                //Obtenemos la referencia del objeto seleccionado
                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.                
                // para ello obtenemos el DocProperty del documento
                if (reference == null && oItem != null && ((GenericDocProperty)oItem).Document is IReferencedObject)
                    reference = ((IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();
            }
            else
            {
                //Si hay un objeto seleccionado el cual sea compatible, se obtendra su referencia
                //Si no hubiera un objeto compatible seleccionado, la referencia seria nula; por lo que entonces validamos que
                // el documento seleccionado sea compatible y obtenemos la referencia a través de él.

                if (reference == null && oItem != null && oItem is IReferencedObject)
                    reference = ((IReferencedObject)oItem).GetEditorReference();
            }
            //Busco el nodo asociado al objeto en el arbol
            LogicalTreeNodeBase logicalNode = null;
            // Each document under the host is searched for logical-object children, then for
            // tunnel-item children. The breaks leave only the inner loops, so every document is
            // visited and the last match found is the one selected.
            foreach (LogicalTreeNodeDocument documentNode in parentOfLogicalObject.Items.OfType<LogicalTreeNodeDocument>()) //Verifica Si en el objeto CommHost (PlcConnectNode) hay un documento editable con objetos logicos seleccionables
            {
                if (documentNode != null)
                {
                    foreach (LogicalTreeNodeLogicalObject n in documentNode.Items.OfType<LogicalTreeNodeLogicalObject>())
                    {
                        if (n != null)
                        {
                            if (n.LogicalObjectReference.CompareTo(reference) == 0)
                            {
                                logicalNode = n;
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < documentNode.Items.Count; i++)
                    {
                        var obj = (documentNode.Items[i] as TunnelItemNode);
                        if (obj != null)
                        {
                            if (obj.GetReference().CompareTo(reference) == 0)
                            {
                                logicalNode = obj;
                                break;
                            }
                        }
                    }
                }
            }

            if (logicalNode != null)
            {
                showItem(logicalNode);
                logicalNode.IsSelected = true;
            }
        }


        /// <summary>
        /// Only logical-object and tunnel-item nodes that have a parent are scrolled to; other
        /// nodes are ignored.
        /// </summary>
        protected void showItem(LogicalTreeNodeBase item)
        {
            if (item.Parent != null)
                if ((item is LogicalTreeNodeLogicalObject) || (item is TunnelItemNode))
                    scrollItemIntoView(item);
        }

        /// <summary>
        /// Función recursiva que busca el control asociado al Nodo ingresado como argumento
        /// y scrollea hasta que llega al mismo. Nodos Root y Editor no son controles de interfaz.
        /// </summary>
        /// <param name="item"></param>
        private object scrollItemIntoView(LogicalTreeNodeBase item)
        {
            if (item == null)
                return null;
            // Recursion starts at the root: the node without a parent maps to the first TabControl
            // inside this view. Each level returns the control that holds its children, or null to
            // stop the walk. For example, an object under a document under an editor tab goes
            // TabControl, then the tab's ListBox, then the document expander's ListBox, and is
            // selected there.
            object parentControl = null;
            if (item.Parent != null)
                parentControl = scrollItemIntoView(item.Parent);
            else
                return WPFHelper.FindVisualChild<TabControl>(this);

            if (parentControl == null)
                return null;

            // The node's position among its parent's children picks the item in the control, so
            // the control's items must be in the same order as the node's Items; a node at index 2
            // selects the third tab or list entry.
            int index = item.Parent == null ? 0 : item.Parent.Items.IndexOf(item);

            if (index >= 0 && index < (parentControl as Selector).Items.Count)
            {
                (parentControl as Selector).SelectedItem = (parentControl as Selector).Items.GetItemAt(index);
            }

            if (item is LogicalTreeNodeDocument)
            {
                (parentControl as ListBox).ScrollIntoView(item);
            }

            // Containers exist only after the control has generated them; when this one does not
            // exist yet, the walk stops and nothing is selected.
            object container = (parentControl as Selector).ItemContainerGenerator.ContainerFromItem((parentControl as Selector).SelectedItem);
            if (container == null) return null;
            if (item is LogicalTreeNodeLogicalObject || item is TunnelItemNode)
            {
                item.IsSelected = true;
                (container as ListBoxItem).IsSelected = true;
                return null;
            }
            else if (item is LogicalTreeNodeDocument)
            {
                // Expanding the document's expander and forcing its template and layout creates
                // its content, so the nested ListBox can be found and handed to the next level.
                Expander docExpander = WPFHelper.FindVisualChild<Expander>(container as Visual);

                if (docExpander != null)
                {
                    docExpander.IsExpanded = true;
                    docExpander.ApplyTemplate();
                    docExpander.UpdateLayout();
                }

                (parentControl as Selector).SelectedIndex = -1; //Para que no se mantenga el seleccionado anterior

                // Without an expander there is no list to descend into, so the walk ends here.
                if (docExpander == null) return null;
                if (docExpander.Content is ListBox)
                    return docExpander.Content as Control;
                return WPFHelper.FindVisualChild<ListBox>(docExpander.Content as Visual);
            }
            else if (item is LogicalTreeNodeCommHost)
            {
                // Communication hosts are opened the same way as documents, but the outer list's
                // selection is left in place.
                Expander docExpander = WPFHelper.FindVisualChild<Expander>(container as Visual);

                if (docExpander != null)
                {
                    docExpander.IsExpanded = true;
                    docExpander.ApplyTemplate();
                    docExpander.UpdateLayout();
                }
                if (docExpander == null) return null;
                if (docExpander.Content is ListBox)
                    return docExpander.Content as Control;
                return WPFHelper.FindVisualChild<ListBox>(docExpander.Content as Visual);
            }
            else if (parentControl is Selector)
            {
                (parentControl as Selector).UpdateLayout();
            }

            // For an editor tab, the template and layout are forced so the tab's content presenter
            // holds its ListBox when searched below.
            if (container is TabItem)
            {
                (container as TabItem).ApplyTemplate();
                (container as TabItem).UpdateLayout();
            }
            else if (container is ListBoxItem)
            {
                (container as ListBoxItem).ApplyTemplate();
                (container as ListBoxItem).UpdateLayout();
            }

            // Returns the ListBox inside the selector's content presenter, which is the content of
            // the selected tab.
            return WPFHelper.FindVisualChild<ListBox>(WPFHelper.FindVisualChild<ContentPresenter>(parentControl as Selector));
        }
        #endregion
        /// <summary>
        /// Ordenar la lista del árbol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortingList(object sender, RoutedEventArgs e)
        {
            // Events raised before IsInitialized is set are ignored. After sorting, the filter is
            // reapplied unless the box still shows the placeholder text.
            if (!this.IsInitialized) return;
            SortList();

            if (SearchBox.Text.CompareTo(ConfigSuite.Internationalization.StringTable.SearchBox_Text) != 0)
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        private void SortList()
        {
            // The order is Internal unless a radio button is checked; rbType is tested last, so it
            // wins if both are checked.
            ELogicalTreeOrder elto = ELogicalTreeOrder.Internal;
            if (rbName.IsChecked == true)
            {
                elto = ELogicalTreeOrder.IdAsc;
            }


            if (rbType.IsChecked == true)
            {
                elto = ELogicalTreeOrder.TypeAsc;
            }

            if (_root != null)
            {
                foreach (LogicalTreeNodeEditor editorNode in _root.Items)
                {
                    // Editors with document nodes get their document list replaced by Sort's
                    // output, and then each document orders its own children with elto. Other
                    // editors order their object list directly.
                    if (editorNode.Editor.IncludeDocsInLogicalTree)
                    {
                        // elto here is only Internal, IdAsc or TypeAsc, so Sort never takes its
                        // reverse branch from this call and returns documents by name ascending;
                        // elto matters only to the Order calls.
                        editorNode.Items = Sort(editorNode.Items, elto);

                        foreach (LogicalTreeNodeBase item in editorNode.Items)
                        {
                            item.Order(elto);
                        }
                    }
                    else
                    {
                        editorNode.Order(elto);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection ordered by NodeName with the default string sort and leaves the
        /// input untouched. Example: nodes named "b", "a", "c" give names sorted "a", "b", "c", and
        /// the output holds the nodes in that order.
        /// </summary>
        public ObservableCollection<LogicalTreeNodeBase> Sort(ObservableCollection<LogicalTreeNodeBase> Items, ELogicalTreeOrder elto)
        {
            try
            {
                ObservableCollection<LogicalTreeNodeBase> ocInput = Items;
                ObservableCollection<LogicalTreeNodeBase> ocOutput = new ObservableCollection<LogicalTreeNodeBase>();
                List<string> nodesName = new List<string>();

                //Ingresa en una lista de string los nombres de los Nodos del ObsevableCollection
                for (int i = 0; i < ocInput.Count(); i++)
                {
                    nodesName.Add(ocInput[i].NodeName.ToString());
                }

                //Ordena la lista de acuerdo al criterio seleccionado
                nodesName.Sort();

                // Only ELogicalTreeOrder.Asc reverses the sorted names; every other value keeps
                // them ascending.
                if (elto == ELogicalTreeOrder.Asc)
                {
                    nodesName.Reverse();
                }

                //Crea el ObservableCollection de acuerdo al criterio seleccionado
                for (int i = 0; i < nodesName.Count; i++)
                {
                    // Each sorted name is matched back to the first input node carrying that name,
                    // and the inner loop stops there.
                    for (int j = 0; j < nodesName.Count; j++)
                    {
                        if (ocInput[j].NodeName.ToString() == nodesName[i])
                        {
                            ocOutput.Add(ocInput[j]);
                            break;
                        }
                    }
                }

                return ocOutput;
            }
            catch (Exception ex)
            {
                // Any exception returns the original collection, so a failed sort leaves the order
                // as it was.
                return Items;
            }
        }


        /// <summary>
        /// Filtrar la lista del árbol
        /// </summary>

        private void FindLogicalObject()
        {
            //Nuevo filtrado
            foreach (LogicalTreeNodeEditor editorNode in _root.Items)
            {
                // For editors with document nodes, each document's first child decides the layout.
                // If it is not a logical object, all children are treated as folder documents and
                // their own lists are filtered; otherwise the document's list is filtered. Editors
                // without document nodes filter their own list.
                if (editorNode.Editor.IncludeDocsInLogicalTree)
                {
                    foreach (LogicalTreeNodeBase docNode in editorNode.Items)
                    {
                        if (docNode.Items.Count > 0 && !(docNode.Items[0] is LogicalTreeNodeLogicalObject))
                        {
                            foreach (LogicalTreeNodeBase Folder in docNode.Items)
                            {
                                // GetDefaultView returns the one default view shared by every
                                // control bound to that collection, so the applier built over it
                                // with SearchBox affects whichever list displays those nodes.
                                FilterApplier filterName = new FilterApplier(CollectionViewSource.GetDefaultView(((LogicalTreeNodeDocument)Folder).Items), SearchBox);
                            }
                        }
                        else
                        {
                            FilterApplier filterName = new FilterApplier(CollectionViewSource.GetDefaultView(docNode.Items), SearchBox);
                        }
                    }
                }
                else
                {
                    FilterApplier filterName = new FilterApplier(CollectionViewSource.GetDefaultView(editorNode.Items), SearchBox);
                }
            }
        }

        /// <summary>
        /// Placeholder handling: focusing while the placeholder is shown empties the box for
        /// typing; focusing on real text selects all of it and marks the event handled.
        /// </summary>
        private void SearchBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (SearchBox.Text == ConfigSuite.Internationalization.StringTable.SearchBox_Text)
            {
                SearchBox.Text = "";
            }
            else
            {
                SearchBox.Focus();
                SearchBox.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A click into real text selects all of it and handles the press, so the text box does not
        /// move the caret and undo the selection.
        /// </summary>
        private void SearchBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SearchBox.Text != ConfigSuite.Internationalization.StringTable.SearchBox_Text)
            {
                SearchBox.SelectAll();
                Keyboard.Focus(SearchBox);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving an empty box puts the placeholder back; leaving with text applies the filter.
        /// </summary>
        private void SearchBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (SearchBox.Text == "")
            {
                SearchBox.Text = ConfigSuite.Internationalization.StringTable.SearchBox_Text;
            }
            else
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }
        /// <summary>
        /// Static, so one flag is shared by every instance of the view; each filter path here sets
        /// it to true before calling FindLogicalObject.
        /// </summary>
        private static bool enableFilter;
        /// <summary>
        /// Habilita la opción de filtrar en la lógica de AlarmsEditor (AEditor)
        /// </summary>
        /// <returns></returns>
        public static bool EnableFilter
        {
            get
            {
                return enableFilter;
            }
            set
            {
                enableFilter = value;
            }
        }

        /// <summary>
        /// Escape empties the box, and because the check below then sees empty text, the filter is
        /// reapplied with nothing to match in the same keystroke. Enter applies the current text,
        /// and any other key that leaves the box empty also reapplies the filter.
        /// </summary>
        private void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!this.IsInitialized) return;
            if (e.Key == Key.Escape)
            {
                SearchBox.Text = "";
            }
            if (e.Key == Key.Enter)
            {
                EnableFilter = true;
                FindLogicalObject();
            }
            if (SearchBox.Text == "")
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        private void KeyUpEventHandler(object sender, KeyEventArgs e)
        {
            if (SelectedNode == null) return;
            if (!SelectedNode.IsLogicalObject)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        {
                            LogicalTreeNode node = SelectedNode;
                            node.IsExpanded = !node.IsExpanded;
                            e.Handled = true;
                            break;
                        }
                    case Key.Delete:
                        {
                            if (!SelectedNode.IsRenaming)
                                Delete_Doc_Click(sender, e);
                            e.Handled = true;
                            break;
                        }
                }
            } 
            else
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        {
                            if (!SelectedNode.IsRenaming)
                                Open_Obj_Click(sender, e);
                            e.Handled = true;
                            break;
                        }
                    case Key.Delete:
                        {
                            if (!SelectedNode.IsRenaming)
                                Delete_Obj_Click(sender, e);
                            e.Handled = true;
                            break;
                        }
                    case Key.F2:
                        {
                            if (!SelectedNode.IsRenaming)
                                Rename_Obj_Click(sender, e);
                            e.Handled = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Filtrar por columna
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Also called with null arguments after tree rebuilds to reapply the search; it does
            // nothing while the placeholder text is shown.
            if (SearchBox.Text.CompareTo(ConfigSuite.Internationalization.StringTable.SearchBox_Text) != 0)
            {
                EnableFilter = true;
                FindLogicalObject();
            }
        }

        /// <summary>
        /// Función recursiva que busca el control asociado al Nodo ingresado como argumento
        /// y retorna el ListBox.
        /// </summary>
        /// <param name="item"></param>
        private object GetEditorControl(LogicalTreeNodeBase item)
        {
            // Climbs to the root the same way scrollItemIntoView does; the root maps to the
            // TabControl, and the level below it returns the ListBox of the selected tab.
            if (item == null)
                return null;
            object parentControl = null;
            if (item.Parent != null)
            { 
                parentControl = GetEditorControl(item.Parent);
                // Once an ancestor has produced a ListBox, it is passed up unchanged, so every
                // deeper node yields the selected tab's ListBox, not a list of its own.
                if (parentControl is ListBox)
                    return parentControl;
            }
            else
                return WPFHelper.FindVisualChild<TabControl>(this);

            if (parentControl == null)
                return null;

            int index = item.Parent == null ? 0 : item.Parent.Items.IndexOf(item);

            // The tab container comes from the TabControl's SelectedItem, not from the node's
            // index, so the result always belongs to the tab currently shown.
            object container = (parentControl as TabControl).ItemContainerGenerator.ContainerFromItem((parentControl as TabControl).SelectedItem);
            if (container == null) return null;
            (parentControl as TabControl).UpdateLayout();
            (container as TabItem).ApplyTemplate();
            (container as TabItem).UpdateLayout();
            return WPFHelper.FindVisualChild<ListBox>(WPFHelper.FindVisualChild<ContentPresenter>(parentControl as TabControl));
        }

        /// <summary>
        /// Gathers the ListBox of every document expander inside the editor's list, for
        /// lb_docs_SelectionChanged to clear stale selections.
        /// </summary>
        private List<ListBox> GetDocumentsControl(ListBox oEditorControl)
        {
            List<ListBox> docInstances = new List<ListBox>();

            List<Expander> docExpanders = WPFHelper.FindAllVisualChild<Expander>(oEditorControl);
            if (docExpanders != null)
            {
                foreach (Expander docExpander in docExpanders)
                {
                    // Each expander is briefly expanded and laid out so its content exists, then
                    // returned to its previous state. Its ListBox, either the content itself or
                    // the first one found inside it, is collected.
                    bool bExpandedValue = docExpander.IsExpanded;
                    docExpander.IsExpanded = true;
                    docExpander.ApplyTemplate();
                    docExpander.UpdateLayout();
                    docExpander.IsExpanded = bExpandedValue;
                    if (docExpander.Content is ListBox)
                        docInstances.Add(docExpander.Content as ListBox);
                    else
                    {
                        ListBox docListBox = WPFHelper.FindVisualChild<ListBox>(docExpander.Content as Visual);
                        docInstances.Add(docListBox);
                    }
                }
            }

            return docInstances;
        }

        /// <summary>
        /// A newly selected node is cleaned and repopulated, then the whole tree is re-sorted. The
        /// deselected node is cleaned as well, so only the shown node keeps freshly built children.
        /// </summary>
        private void tc1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (this)
            {
                if (e.AddedItems.Count > 0)
                {
                    LogicalTreeNodeBase item = e.AddedItems[0] as LogicalTreeNodeBase;
                    item.Clean();
                    item.Populate();
                    SortList();
                }
                if (e.RemovedItems.Count > 0)
                {
                    LogicalTreeNodeBase item = e.RemovedItems[0] as LogicalTreeNodeBase;
                    // A deselected TagTreeNode keeps its children; the method returns before
                    // cleaning it.
                    if (item is TagTreeNode)
                    {
                        return;
                    }
                    item.Clean();
                }
            }
            
        }

        /// <summary>
        /// Populates the node just picked, then walks every document list in the selected tab.
        /// Lists that do not contain it and still have a selection are cleared; for example,
        /// picking in the second document's list clears a selection left in the first.
        /// </summary>
        private void lb_docs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SelectedListNode = e.AddedItems[0] as LogicalTreeNodeBase;
                SelectedListNode.Populate();

                ListBox oEditorControl = GetEditorControl(e.AddedItems[0] as LogicalTreeNodeBase) as ListBox;
                oEditorControl.UpdateLayout();
                oEditorControl.ApplyTemplate();
                foreach (ListBox docListBox in GetDocumentsControl(oEditorControl))
                {
                    // Clearing another list raises that list's own SelectionChanged with no added
                    // items, which this handler ignores. Marking the event handled stops it from
                    // bubbling further up the element tree.
                    if (!docListBox.Items.Contains(SelectedListNode) && docListBox.SelectedItems.Count > 0)
                        docListBox.SelectedItem = null;
                    else
                        e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Empties the children of every document node and then each editor's own list. The editor
        /// nodes stay on the root, so the tabs remain and can be repopulated without calling Insert
        /// again.
        /// </summary>
        public void ClearLogicalTree()
        {
            if (_root != null)
            {
                foreach (LogicalTreeNodeEditor editorNode in _root.Items)
                {
                    if (editorNode.Editor.IncludeDocsInLogicalTree)
                    {
                        foreach (LogicalTreeNodeBase item in editorNode.Items)
                        {
                            item.Items.Clear();
                        }
                    }
                    if (editorNode.Items.Count > 0)
                    {
                        editorNode.Items.Clear();
                    }
                }
            }
        }

    }
}
