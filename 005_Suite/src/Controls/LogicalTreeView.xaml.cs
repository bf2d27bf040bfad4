/*
 * Shows the project's editors as a tabbed list under one root node, and lets the user highlight or
 * open the logical objects inside them. Init must run first: it creates the root node that Insert
 * fills with one node per editor and SetItemsSource binds to ContentTabs. A single click on an
 * object highlights it only if its document is already the active view. A double click or an Open
 * menu item highlights it in any case. Document-created notifications are serialized through a
 * named mutex and handed to a background task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using DatabaseEditor;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using OPCDAClientEditor;
using OPCUAClientEditor;
using System.Threading.Tasks;
using System.Threading;
using VXLEditor;
using Tunnel.Nodes;
using ServiceCommonTypes;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for LogicalTreeView.xaml
    /// </summary>
    public partial class LogicalTreeView : Grid
    {
        #region Private Fields

        /// <summary>
        /// Created in Init; Insert and SetItemsSource read its Items list, so both need Init to
        /// have run.
        /// </summary>
        private LogicalTreeNodeRoot _root;
        private IViewContainer _container;
        /// <summary>
        /// Set when a node's context menu opens and cleared when it closes, so repeated opening
        /// events do not reselect the node.
        /// </summary>
        private bool _contextOpen;

        /// <summary>
        /// Last path given to UpdateLogicalTreeViewEvent; the constructor resets it to empty.
        /// </summary>
        string sPath = "";

        object oItem = null;

        /// <summary>
        /// The constructor binds these to this instance's DocCreated, DocDeleted, DocChanged and
        /// DocRenamed methods.
        /// </summary>
        public DocCreatedDelegate DocCreatedHandler;
        public DocDeletedDelegate DocDeletedHandler;
        public DocChangedDelegate DocChangedHandler;
        public DocRenamedDelegate DocRenamedHandler;

        LogicalTreeNodeBase m_oSelectedListNode = null;

        /// <summary>
        /// One source per document event; DocCreated cancels and replaces its source on every call.
        /// </summary>
        CancellationTokenSource tokenSourceDocCreated, tokenSourceDocDeleted, tokenSourceDocChanged;

        CancellationToken tokenDocCreated, tokenDocDeleted, tokenDocChanged;

        private static bool filterEnabled;
        #endregion

        #region Constructors

        /// <summary>
        /// Binds the event delegates after the XAML loads, then starts DoWork on a BackgroundWorker
        /// thread.
        /// </summary>
        public LogicalTreeView()
        {
            sPath = "";

            InitializeComponent();
            DocCreatedHandler = new DocCreatedDelegate(DocCreated);
            DocDeletedHandler = new DocDeletedDelegate(DocDeleted);
            DocChangedHandler = new DocChangedDelegate(DocChanged);
            DocRenamedHandler = new DocRenamedDelegate(DocRenamed);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(DoWork);
            worker.RunWorkerAsync();
        }

        public void UpdateLogicalTreeViewEvent(string _path, object _item)
        {
            sPath = _path;
            oItem = _item;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts logical tree node representing specified editor.
        /// </summary>
        /// <remarks>
        /// <para>This method is used by studio to specify when the logical tree
        /// should be visible and when it should be hidden.</para>
        /// <para>If editor can not be shown in logical tree the there's no
        /// reason to add editor logical tree node and thus the logical tree is
        /// hidden.</para>
        /// </remarks>
        /// <param name="editor">Editor whose node is to be inserted in tree.</param>
        public void Insert(IEditor editor)
        {
            // Editors that opt out get no node, so they never appear as tabs.
            if (!editor.IncludeInLogicalTree)
                return;

            LogicalTreeNodeEditor node;

            // These five communication editor types get the communication node type; every other
            // editor gets the plain editor node.
            if (editor is OPCDAEditor
                || editor is OPCHDAClientEditor.OPCHDAEditor
                || editor is VXL_Editor
                || editor is DriverEditor.DriverEditor
                || editor is DBEditor)
                node = new LogicalTreeNodeCommEditor(_root, editor);
            else
                node = new LogicalTreeNodeEditor(_root, editor);

            _root.Items.Add(node);
        }

        /// <summary>
        /// Registers items collection with the logical tree control.
        /// </summary>
        /// <remarks>
        /// Since there are 3 levels tree <i>(editor, groups, objects)</i> and they can change
        /// during application lifetime we did not manage to easily bind logical
        /// tree control to items directly. For that reason this method is necessary
        /// to create binding manually.
        /// </remarks>
        public void SetItemsSource()
        {
            // Binds the root's list directly, selects the first tab, then sorts the list.
            ContentTabs.ItemsSource = _root.Items;
            ContentTabs.SelectedIndex = 0;
            SortList();
        }

        public void Init(IViewContainer container)
        {
            _container = container;
            // The root is labelled with the project file path and uses the packed root icon.
            _root = new LogicalTreeNodeRoot(Paths.ProjectFile, Res.GetBmpPackedImageUri("/Icons/Root.ico", (string)null));
        }
        #endregion


        #region Private Properties

        private LogicalTreeNode SelectedNode
        {
            get
            {
                return null;
            }
        }

        private LogicalTreeNodeBase SelectedListNode
        {
            get { return m_oSelectedListNode; }
            set
            {
                m_oSelectedListNode = value;
            }
        }

        #endregion

        #region Node Related Handlers

        /// <summary>
        /// A second click is routed to the double-click handler. A single press is marked handled
        /// so parent elements do not act on it; the highlight then comes from the button-up
        /// handler.
        /// </summary>
        private void Node_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Node_MouseDoubleClick(sender, e);
            }
            else
            {
                e.Handled = true;
            }
        }

        private void Node_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            Open_Click(sender, e);
        }

        private void Node_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            Highlight_Click(sender, e);
        }

        /// <summary>
        /// Only logical objects and tunnel items can be opened; a null or any other data context is
        /// ignored.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs args)
        {
            if (((FrameworkElement)sender).DataContext == null)
                return;
            else if (!(((FrameworkElement)sender).DataContext is LogicalTreeNodeLogicalObject) && !(((FrameworkElement)sender).DataContext is TunnelItemNode))
                return;

            Highlight_Click(sender, args, true);
        }

        private void Highlight_Click(object sender, RoutedEventArgs args)
        {
            Highlight_Click(sender, args, false);
        }

        /// <summary>
        /// With bForceOpen false, nothing happens unless the active view shows the node's document.
        /// With true, HighlightObject is called even when no view or another document is active. A
        /// missing reference on either node type stops the call.
        /// </summary>
        private void Highlight_Click(object sender, RoutedEventArgs args, bool bForceOpen)
        {
            LogicalTreeNodeLogicalObject o = ((FrameworkElement)sender).DataContext as LogicalTreeNodeLogicalObject;

            if (o != null)
            {
                if (!bForceOpen && (_container.ActiveView == null || _container.ActiveView.Document.Path != o.DocumentPath))
                    return;

                EditorReference r = o.LogicalObjectReference;
                if (r == null)
                    return;

                _container.HighlightObject(o.DocumentPath, r);
            }
            else
            {
                TunnelItemNode t = ((FrameworkElement)sender).DataContext as TunnelItemNode;
                if (t == null)
                    return;

                if (!bForceOpen && (_container.ActiveView == null || _container.ActiveView.Document.Path != t.DocumentPath))
                    return;

                EditorReference r = t.GetReference();
                if (r == null)
                    return;

                _container.HighlightObject(t.DocumentPath, r);
            }

            // Selects the list item that holds the clicked element, so the list selection follows
            // whatever was highlighted.
            ListBoxItem item = WPFHelpers.WPFHelper.GetVisualParent<ListBoxItem>(sender as Visual);

            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        private void Open_Doc_Click(object sender, RoutedEventArgs args)
        {
            Open_Click(sender, args);
        }

        /// <summary>
        /// Asks the user to confirm, then asks the container to delete the document. Failure or an
        /// exception is reported in a message box.
        /// </summary>
        private void Delete_Doc_Click(object sender, RoutedEventArgs args)
        {
            if (!SelectedNode.Editor.CanDeleteDocument)
                return;

            LogicalTreeNode node = SelectedNode;
            LogicalTreeNode parent = (LogicalTreeNode)SelectedNode.Parent;

            if (CustomMessageBox.Show(Window.GetWindow(this),
                    string.Format(StringTable.StudioTreeView_Delete_Confirm_Text, node.NodeName),
                    StringTable.StudioTreeView_Delete_Confirm_Caption,
                    MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            try
            {
                _container.IsViewOpened(node.Document.Path);

                if (!_container.DeleteViewDocument(SelectedNode.Document.Path))
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.Delete_error);
                    return ;
                }

                // The node is removed from its parent only after the container reports a
                // successful delete.
                parent.Items.Remove(node);
            }
            catch (Exception)
            {
                CustomMessageBox.Show(Window.GetWindow(this),
                    StringTable.StudioTreeView_Delete_Confirm_Exception);
            }
        }

        private void Open_Obj_Click(object sender, RoutedEventArgs args)
        {
            Open_Click(sender, args);
        }

        private void Rename_Obj_Click(object sender, RoutedEventArgs args)
        {
            return;
        }

        private void Delete_Obj_Click(object sender, RoutedEventArgs args)
        {
            return;
        }

        /// <summary>
        /// Marks the node under the menu as selected, once per opening.
        /// </summary>
        private void Node_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (_contextOpen)
                return;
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

        #region Public IDE Events
        /// <summary>
        /// Serializes calls across threads through a named mutex, then starts DocCreateIDE on a
        /// pool task.
        /// </summary>
        public void DocCreated(string sPath)
        {
            bool bNew = false;
            Mutex _docCreatedThreadID = null;
            try
            {
                // With initiallyOwned true, a new mutex is owned at once; if the name already
                // exists, bNew is false and the thread waits on WaitOne.
                _docCreatedThreadID = new Mutex(true, "_docCreatedThreadID", out bNew);

                if (!bNew)
                    _docCreatedThreadID.WaitOne();

                if (tokenSourceDocCreated == null)
                {
                    tokenSourceDocCreated = new CancellationTokenSource();
                }
                else
                {
                    // Cancels the previous request's token and pauses 100 ms before making a new
                    // source. The token goes only to Task.Run, which can skip the task if it is
                    // cancelled before it starts.
                    tokenSourceDocCreated.Cancel();
                    Thread.Sleep(100);
                    tokenSourceDocCreated = new CancellationTokenSource();
                }
                tokenDocCreated = tokenSourceDocCreated.Token;
                Task.Run(() => { DocCreateIDE(sPath); }, tokenDocCreated);
            }
            catch
            {
            }
            finally
            {
                // Released in finally so later calls are not blocked; the empty catch above drops
                // any exception.
                if (_docCreatedThreadID != null)
                {
                    _docCreatedThreadID.ReleaseMutex();
                    _docCreatedThreadID = null;
                }
            }
        }
        #endregion
    }
}
