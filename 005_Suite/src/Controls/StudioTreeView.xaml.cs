/*
 * A WPF tree view for the project explorer. Its constructor wires keyboard, mouse and drag-drop
 * handlers, binds two routed commands, and binds the delegates for created, renamed and deleted
 * documents to the DocCreated, DocRenamed and DocDeleted methods. A drag runs in three steps: a
 * left-button press on a movable node selects it and adds a one-shot MouseMove handler. That
 * handler starts a Move drag of the selected node. DragOver then asks CanDropNode whether the
 * hovered node accepts it. Progress callbacks for saving HTML documents are kept in private
 * delegates with register, unregister and raise methods.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using EventsEditor;
using HistoryEditor;
using Kernel;
using ReportEditor;
using LanguageEditor;
using OutputTabs;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using OPCUAClientEditor;
using DriverEditor;
using RecipeEditor;
using RuleBasedSystemEditor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using WPFHelpers;
using System.Security.Authentication;
namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        private StudioTreeNode _root;
        private IViewContainer _container;
        private bool _contextOpen;
        /// <summary>
        /// Each of these node positions starts at -1 until a position is stored.
        /// </summary>
        int driveNodePosition = -1;
        int opcUANodePosition = -1;
        int opcDANodePosition = -1;
        int opcHDANodePosition = -1;
        int piNodePosition = -1;
        int databaseNodePosition = -1;
        int templateNodePosition = -1;
        bool _updatedDriversContextMenu = false;
        private bool _isClearingProjectTree;
        private DateTime m_dtOffset;
        private TimeSpan m_tsDiff = new TimeSpan(0, 0, 1);
        public bool cancelButtonState;
        public bool cancelProcess;
        private bool isSavingHTMLDocs;
        public CancellationTokenSource tokenSource;
        public CancellationToken token;

        #region Update Document Events
        public DocCreatedDelegate DocCreatedHandler;

        public DocDeletedDelegate DocDeletedHandler;

        public DocRenamedDelegate DocRenamedHandler;

        public static event UpdateDocName UpdateDocNameHandler;
        public static event OpenProjectEventHandler OpenProjectEvent;
        /// <summary>
        /// Registering removes any matching entry before adding, so registering the same handler
        /// twice leaves one subscription instead of two.
        /// </summary>
        public void RegisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            if (StartSaveHTMLDocsEvent != null)
                UnregisterOnStartSaveHTMLDocs(handler);
            StartSaveHTMLDocsEvent += handler;
        }
        public void UnregisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            // Entries are matched by Method only, and `-=` removes the passed delegate.
            // GetInvocationList returns an array copy, so removing during the loop does not
            // disturb it.
            if (StartSaveHTMLDocsEvent != null)
                foreach (var d in StartSaveHTMLDocsEvent.GetInvocationList())
                    if (d.Method == handler.Method)
                        StartSaveHTMLDocsEvent -= handler;
        }
        private StartSaveHTMLDocsHandler StartSaveHTMLDocsEvent;
        /// <summary>
        /// With no subscriber this does nothing, so it can be called before anyone registers.
        /// </summary>
        public void OnStartSaveHTMLDocs(int numberOfDocuments)
        {
            if (StartSaveHTMLDocsEvent != null)
                StartSaveHTMLDocsEvent(numberOfDocuments);
        }
        public void RegisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            if (UpdateSaveHTMLDocsEvent != null)
                UnregisterOnUpdateSaveHTMLDocs(handler);
            UpdateSaveHTMLDocsEvent += handler;
        }
        public void UnregisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            if (UpdateSaveHTMLDocsEvent != null)
                foreach (var d in UpdateSaveHTMLDocsEvent.GetInvocationList())
                    if (d.Method == handler.Method)
                        UpdateSaveHTMLDocsEvent -= handler;
        }
        private UpdateSaveHTMLDocsHandler UpdateSaveHTMLDocsEvent;
        /// <summary>
        /// The finalize flag is forwarded unchanged and defaults to false for ordinary per-object
        /// updates.
        /// </summary>
        public void OnUpdateSaveHTMLDocs(string documentName, string objectName, bool finalize = false)
        {
            if (UpdateSaveHTMLDocsEvent != null)
                UpdateSaveHTMLDocsEvent(documentName, objectName, finalize);
        }
        #endregion
        #region Constructor

        public StudioTreeView()
        {
            // Dropping starts enabled. The mouse-down handler switches it off for nodes being
            // renamed and back on for other nodes.
            InitializeComponent();

            base.AllowDrop = true;

            this.KeyDown += new KeyEventHandler(KeyDownEventHandler);
            this.KeyUp += new KeyEventHandler(KeyUpEventHandler);

            this.PreviewMouseLeftButtonDown +=
                new MouseButtonEventHandler(StudioTreeView_PreviewMouseLeftButtonDown);

            this.PreviewMouseLeftButtonUp +=
                new MouseButtonEventHandler(StudioTreeView_PreviewMouseLeftButtonUp);

            this.DragOver += new DragEventHandler(StudioTreeView_DragOver);
            this.Drop += new DragEventHandler(StudioTreeView_Drop);

            AbstractDocument.RegisterCreateChannelEvent(new AbstractDocument.CreateChannelHandler(DriverDocument_CreateChannellEvent));

            DocCreatedHandler = new DocCreatedDelegate(DocCreated);
            DocRenamedHandler = new DocRenamedDelegate(DocRenamed);
            DocDeletedHandler = new DocDeletedDelegate(DocDeleted);

            // MyCommand runs NewFolder_Click, and NewDocumentContext_CanExecute decides when it is
            // enabled. The "Select" command has no CanExecute handler of its own.
            CommandBinding binding = new CommandBinding(MyCommand, this.NewFolder_Click, this.NewDocumentContext_CanExecute);
            this.CommandBindings.Add(binding);
            this.CommandBindings.Add(new CommandBinding(new RoutedCommand("Select", typeof(StudioTreeView)), this.CreateFolderDriver_Click));
        }
        /// <summary>
        /// This command is static, so every StudioTreeView binds the same instance.
        /// </summary>
        public static RoutedCommand MyCommand = new RoutedCommand();
        #endregion

        #region Properties

        public Visibility PIVisibility
        {
            get
            {
                // Always Collapsed, so anything bound to this property stays hidden.
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region TreeView events

        private void StudioTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StudioTreeNode source = e.Source as StudioTreeNode;

            if (source != null)
            {
                // Climbs from the clicked element to the nearest ancestor that has an Editor, so
                // clicks on nested parts of a node act on the owning node.
                while (source.Editor == null)
                    source = source.Parent as StudioTreeNode;

                if (source.IsRenaming)
                {
                    // While a node is being renamed, the view refuses drops and no drag is
                    // prepared.
                    base.AllowDrop = false;
                    return;
                }

                if (source is StudioTreeNode)
                {
                    StudioTreeNode node = source;
                    base.AllowDrop = true;

                    // Every node that reaches this point is selected, even the ones the checks
                    // below keep from being dragged.
                    node.IsSelected = true;

                    if (node.IsSystem)
                        return;

                    // Plain nodes that are neither editor nodes nor script, rule-based-system or
                    // tags editor nodes cannot be dragged.
                    if (!node.IsEditor &&
                        !(node.Editor is ScriptEditor.SEditor) &&
                        !(node.Editor is RuleBasedSystemEditor.RBSEditor) &&
                        !(node.Editor is TagsEditor.TEditor))
                        return;

                    // More exclusions: rule-based-system nodes unless named "SystemTags", script
                    // nodes under a PHIFunctionLibrary path, and every tags-editor node. For
                    // example, an RBS node named "SystemTags" passes, but one named "Rules"
                    // returns here.
                    if ((node.Editor is RuleBasedSystemEditor.RBSEditor &&
                        node.NodeName != "SystemTags") ||
                        (node.Editor is ScriptEditor.SEditor &&
                        node.ParentPath.Contains("PHIFunctionLibrary")) ||
                        node.Editor is TagsEditor.TEditor)
                        return;

                    // The "Startup" node is also pinned in place.
                    if (node.NodeName == "Startup")
                        return;

                    // Arms the drag: the handler is attached only after a press on a draggable
                    // node and waits for the first mouse move.
                    if (node != null)
                        base.MouseMove += new MouseEventHandler(StudioTreeView_MouseMove);
                    else
                        base.AllowDrop = true;
                }
            }
        }

        private void StudioTreeView_MouseMove(object sender, MouseEventArgs e)
        {
            // Detaches first, so each press starts at most one drag. The new delegate equals the
            // attached one because it has the same target and method.
            base.MouseMove -= new MouseEventHandler(StudioTreeView_MouseMove);
            // If the button was released before the first move, no drag starts.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                StudioTreeNode node = ((StudioTreeView)sender).SelectedNode;

                if (node != null)
                {
                    DataObject dataObject = new DataObject(node);

                    // Nodes flagged with an invalid name are never dragged.
                    if (SelectedNode.InvalidName)
                        return;
                    // DoDragDrop blocks until the drop finishes or is cancelled.
                    DragDrop.DoDragDrop(node, dataObject, DragDropEffects.Move);
                }
                else
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.error, ConfigSuite.Internationalization.StringTable.CantMove);
            }
        }

        private void StudioTreeView_DragOver(object sender, DragEventArgs e)
        {
            // If the sender is not a StudioTreeView, Effects is left unchanged.
            StudioTreeView source = sender as StudioTreeView;

            if (source != null)
            {
                StudioTreeNode dragNode = source.SelectedNode;

                if (e != null)
                {
                    StudioTreeNode dropNode = e.Source as StudioTreeNode;

                    if (dropNode != null)
                    {
                        // The reason from CanDropNode is not used here; only its yes or no answer
                        // sets Move or None. Hovering over anything that is not a tree node shows
                        // None.
                        if (CanDropNode(dragNode, dropNode, out string reason))
                            e.Effects = DragDropEffects.Move;

                        else
                            e.Effects = DragDropEffects.None;
                    }
                    else
                        e.Effects = DragDropEffects.None;
                }
            }
        }
    }
    #endregion
}
