/*
 * Hosts the editing view for one OPC UA communication document: connection settings bound to the
 * document, plus a tags grid (TGrid) mapping tags to server items. Property-changing notifications
 * from the document and its subscription settings become mementos in one undo/redo history. That
 * history addresses the edited objects by their index in m_controlsArrayList. Grid edits reach
 * TGrid_OnChange and become insert, replace or remove mementos. Saving, tag integration from a
 * server browse dialog, highlighting from editor references, column sizing, filtering and sorting
 * all act on the same TGrid and document. Dispose detaches every static and document subscription
 * the constructor made and disposes the document.
 */
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using Memento.Controls;

using OPCUAClientEditor.Dialogs;
using OPCUAClientEditor.DockableWindows;
using OPCUAClientEditor.Objects.Properties;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using Undo.ArrayBrowse;
using Undo.ReadSettings;
using Undo.Subscription;

using WPFHelpers;
using WPFHelpers.Controls;

namespace OPCUAClientEditor
{
    /// <summary>
    /// Interaction logic for OPCUAView.xaml
    /// </summary>
    public partial class OPCUAView : Grid, ICommunicationView, INotifyPropertyChanged
    {
        public delegate void SelectDocPropertiesHandler();
        /// <summary>
        /// The document this view edits. The constructor subscribes to it, and Dispose disposes it
        /// and sets it to null, so the view owns it for its whole lifetime.
        /// </summary>
        public OPCUADocument m_OPCUADocument;

        /// <summary>
        /// Undo/redo history over m_controlsArrayList. Each memento stores an index into that list
        /// rather than a direct reference to the object it restores.
        /// </summary>
        private UndoRedoHistory<ArrayList> undoRedoBuffer;
        /// <summary>
        /// The objects that mementos address by index: the target and port boxes at 0 and 1, sync
        /// write at 2, action at 3, enable at 4, the tag list at 5, the updated items at 6 and the
        /// document at 7. Indices are looked up with IndexOf when a change is recorded, so the list
        /// must not be reordered or shrunk while the history holds mementos.
        /// </summary>
        private ArrayList m_controlsArrayList;
        private bool isDisposed;
        /// <summary>
        /// Collection view over TGrid.ItemsSource. It is created on first use by either filtering
        /// or sorting and then shared by both, so the filter and the custom sort apply to the same
        /// view.
        /// </summary>
        private ListCollectionView m_tagsView;

        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;

        /// <summary>
        /// Constructor
        /// Initializes the window.
        /// </summary>
        public
        OPCUAView(OPCUADocument doc)
        {
            // The document is stored before InitializeComponent and before the name assignment
            // below, because EnableControlName reads the document's FullName and Editor.
            m_OPCUADocument = doc;
            InitializeComponent();

            // The document and its SubscriptionProperties share the same two handlers. The
            // handlers tell the sources apart by comparing sender with SubscriptionProperties.
            m_OPCUADocument.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnDocumentPropertyChanged));
            m_OPCUADocument.RegisterOnPropertyChanging(new PropertyChangingEventHandler(PropertyChanging));
            m_OPCUADocument.SubscriptionProperties.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnDocumentPropertyChanged));
            m_OPCUADocument.SubscriptionProperties.RegisterOnPropertyChanging(new PropertyChangingEventHandler(PropertyChanging));

            // The enable control gets a name derived from the compiled group name. See
            // EnableControlName for how the name is built.
            BControl.Name = EnableControlName;
            // Sorting is intercepted so that TGrid_Sorting can apply its own comparer in place of
            // the default column sort.
            TGrid.Sorting += new DataGridSortingEventHandler(TGrid_Sorting);
            TGrid.InitializeTagsGrid(m_OPCUADocument.FullName, m_OPCUADocument.Editor.Server);

            // These are static registrations on TagsGrid and TagManager, so they outlive this view
            // unless Dispose unregisters them with matching delegates.
            TagsGrid.RegisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));
            TagsGrid.RegisterRefreshEvent(new TagsGrid.Refresh(TGridRefresh));
            TagsGrid.RegisterSaveDocumentEvent(new TagsGrid.SaveDocument(TGridSaveDocumentEvent));
            TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(TagManager_OnTagManagerReloaded));

            PreviewMouseDown += new MouseButtonEventHandler(OPCDAView_PreviewMouseDown);

            // The history is constructed over the list while it is still empty. The list is filled
            // only after that, and the insertion order fixes the indices mementos depend on.
            m_controlsArrayList = new ArrayList();
            undoRedoBuffer = new UndoRedoHistory<ArrayList>(m_controlsArrayList);

            m_controlsArrayList.Add(txtTarget);
            m_controlsArrayList.Add(txtPort);
            m_controlsArrayList.Add(m_oBCSyncWrite);
            m_controlsArrayList.Add(m_oComboBoxAction);
            m_controlsArrayList.Add(BControl);
            m_controlsArrayList.Add(TGrid.oTagsList);
            m_controlsArrayList.Add(TGrid.UpdatedItems);
            m_controlsArrayList.Add(m_OPCUADocument);
        }

        /// <summary>
        /// TagManager may raise this notification outside the UI thread. BeginInvoke queues the
        /// refresh asynchronously on this view's dispatcher.
        /// </summary>
        private void TagManager_OnTagManagerReloaded(string e)
        {
            Dispatcher.BeginInvoke(new Action(TGridRefreshView));
        }

        private void TGridRefreshView()
        {
            TGridRefresh();
        }

        #region EventHandlers
        /// <summary>
        /// Clicking anywhere in the view, even on a child that handles the click itself, activates
        /// the hosting dock and selects it as the current document. Listeners of
        /// SelectDocPropertiesEvent are raised only when such a dock is found.
        /// </summary>
        private void OPCDAView_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // The view may sit directly in an OPCUADock or inside a Grid that the dock contains,
            // so both the parent and the grandparent are checked.
            var parent = this.Parent as OPCUADock;
            if (parent == null && this.Parent is Grid)
                parent = (this.Parent as Grid).Parent as OPCUADock;

            OPCUADock myDockableWindow = parent;
            if (myDockableWindow != null)
            {
                myDockableWindow.Activate();
                myDockableWindow.Manager.SelectDocument(myDockableWindow);
                if (SelectDocPropertiesEvent != null)
                {
                    SelectDocPropertiesEvent();
                }
            }
        }

        /// <summary>
        /// Refreshes TG view
        /// </summary>
        private void
        TGridRefresh()
        {
            // Refreshing reloads the grid. It is skipped while the document has unsaved changes so
            // that pending edits are not replaced.
            if (!Document.IsDirty)
            {
                TGrid.RefreshTGrid();
            }
        }

        /// <summary>
        /// Saves the document
        /// </summary>
        private void
        TGridSaveDocumentEvent()
        {
            // MenuCommand("Save") calls Document.Save when the grid allows saving.
            MenuCommand("Save");

            // OnSaved is called when the grandparent is an OPCUADock, whether or not the save
            // above actually ran or was cancelled.
            var vParent = this.Parent as Grid;

            if (vParent != null)
            {

                if (vParent.Parent is DockableWindows.OPCUADock)
                {

                    (vParent.Parent as DockableWindows.OPCUADock).OnSaved();
                    return;
                }
            }
        }

        private void TGrid_BrowseItem(object sender, RoutedEventArgs e)
        {
            // The endpoint is built as target:port with an optional /server suffix. For example,
            // target "plc1", port 4840 and server name "srv" give "plc1:4840/srv", and an empty
            // server name gives "plc1:4840". The browse result replaces NewItem on the event args
            // so the grid can read it back.
            string filename = m_OPCUADocument.Target + ":" + m_OPCUADocument.Port.ToString() + (string.IsNullOrEmpty(m_OPCUADocument.ServerName) ? "" : "/" + m_OPCUADocument.ServerName);
            (e as TGRoutedEventArgs).NewItem = Communication.BrowseOpcUA(
                filename,
                (e as TGRoutedEventArgs).CurrentItem,
                m_OPCUADocument.Name,
                m_OPCUADocument.IsAnonymous,
                m_OPCUADocument.Username,
                m_OPCUADocument.Password,
                m_OPCUADocument.SecurityMode,
                m_OPCUADocument.SecurityPolicy
                );
        }

        private void TGrid_OnChange(object sender, RoutedEventArgs e)
        {
            var tg = (TagsGrid)sender;
            var args = (TGChangedRoutedEventArgs)e;

            // These indices let the grid mementos find the tag list and the updated-items
            // collection in the undo target list.
            int iControlIndex = m_controlsArrayList.IndexOf(TGrid.oTagsList);
            int iControlIndexUpdated = m_controlsArrayList.IndexOf(TGrid.UpdatedItems);

            // While a cell is still being edited, only the dirty flag is set. No memento is
            // recorded until the edit raises a later change that is not in edit mode.
            if (tg.IsEditingCell)
            {
                Document.IsDirty = true;
                return;
            }

            // Added rows record an insert at the editing index. Changed rows record a replace that
            // keeps the old tag and item, so undo can restore them. Any other action is treated as
            // a removal.
            if (args.Action == TGAction.Added)
            {
                TagsGridInsertMemento insertCmd = new TagsGridInsertMemento(iControlIndex, iControlIndexUpdated, TGrid.EditingIndex, false);
                DoTagsGridMemento(insertCmd);
            }
            else
            if (args.Action == TGAction.Changed)
            {
                TagsGridReplaceMemento replaceCmd = new TagsGridReplaceMemento(
                    iControlIndex, iControlIndexUpdated, TGrid.EditingIndex, TGrid.ItemOldValue.Tag, TGrid.ItemOldValue.Item);
                DoTagsGridMemento(replaceCmd);
            }
            else
            {
                // For a removal, the current selection wins when one exists (index 0 or above).
                // Otherwise the index the grid remembered before the selection changed is used.
                // TagIntegration clears SelectedIndex to -1 so that its own OldSelectedIndex is
                // the one taken.
                int currentRow = TGrid.OldSelectedIndex;
                if (TGrid.SelectedIndex >= 0) currentRow = TGrid.SelectedIndex;
                TagsGridRemoveMemento removeCmd = new TagsGridRemoveMemento(iControlIndex, iControlIndexUpdated, currentRow, TGrid.ItemOldValue, false);
                DoTagsGridMemento(removeCmd);
            }
            Document.IsDirty = true;
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes coming from SubscriptionProperties mark the document dirty here.
            // Changes raised by the document itself are ignored by this handler.
            if (sender != m_OPCUADocument.SubscriptionProperties)
                return;
            Document.IsDirty = true;
        }

        private void PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Runs before a property changes, so each Record method captures the still-current
            // value as the state undo returns to. Names not listed produce no memento.
            // SecurityMode, SecurityPolicy and SignatureAlgorithm all record the same security
            // memento, and ReadType and ReadInterval record the same read-settings memento.
            if (String.Compare(e.PropertyName, "Enable") == 0)
                RecordEnableChange();
            else
            if (String.Compare(e.PropertyName, "Action") == 0)
                RecordActionChange();
            else
            if (String.Compare(e.PropertyName, "Target") == 0)
                RecordTargetChange();
            else
            if (String.Compare(e.PropertyName, "SyncWrite") == 0)
                RecordSyncWriteChange();
            else
            if (String.Compare(e.PropertyName, "Port") == 0)
                RecordPortChange();
            else
            if (String.Compare(e.PropertyName, "ServerName") == 0)
                RecordServerNameChange();
            else
            if (String.Compare(e.PropertyName, "IsAnonymous") == 0 || String.Compare(e.PropertyName, "Username") == 0 || String.Compare(e.PropertyName, "Password") == 0)
                RecordCredentialsChange();
            else
            if (String.Compare(e.PropertyName, "SecurityMode") == 0)
                RecordSecurityChange();
            else
            if (String.Compare(e.PropertyName, "SecurityPolicy") == 0)
                RecordSecurityChange();
            else
            if (String.Compare(e.PropertyName, "SignatureAlgorithm") == 0)
                RecordSecurityChange();
            else
            if (String.Compare(e.PropertyName, "ArrayBrowseMode") == 0)
                RecordArrayBrowseModeChange();
            else
            if (String.Compare(e.PropertyName, "Status") == 0 ||
                String.Compare(e.PropertyName, "StatusRead") == 0 ||
                String.Compare(e.PropertyName, "StatusWrite") == 0)
                RecordStatusChange();
            else
            if (String.Compare(e.PropertyName, "ReadType") == 0)
                RecordReadSettingsChange();
            else
            if (String.Compare(e.PropertyName, "ReadInterval") == 0)
                RecordReadSettingsChange();

            // This check runs independently of the name chain above. Any change on
            // SubscriptionProperties records a full subscription snapshot, including when its name
            // also matched one of the listed names.
            if (sender == m_OPCUADocument.SubscriptionProperties)
                RecordSubscriptionChange();
        }
        #endregion

        #region Properties

        public FrameworkElement Container { get { return this; } }

        public IDocument Document
        {
            get { return m_OPCUADocument; }
            // The cast yields null for any IDocument that is not an OPCUADocument, which leaves
            // the view without a document.
            set { m_OPCUADocument = value as OPCUADocument; }
        }

        /// <summary>
        /// Gets the name of the enable control.
        /// </summary>
        /// <value>The name of the enable control.</value>
        public String EnableControlName
        {
            get 
            {
                string lName = "";

                // A name that starts with a digit gets an underscore prefix, and every name ends
                // in "_Enable". For example, "3Pumps" becomes "_3Pumps_Enable", and an empty group
                // name gives "_Enable".
                lName = Paths.ReturnCompiledGroupName(m_OPCUADocument.FullName, m_OPCUADocument.Editor.DocDirectory);

                if (!string.IsNullOrEmpty(lName) && char.IsDigit(lName[0]))
                    lName = "_" + lName;

                return lName + "_Enable";
            }
        }

        /// <summary>
        /// the function sets the current control in focus
        /// </summary>
        public void UpdateData()
        {
            Keyboard.Focus(this);
        }

        #endregion

        #region Execute Menu Commands
        /// <summary>
        /// Executes the menu command.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        public void MenuCommand(string cmd)
        {
            // Unknown command strings are ignored. All three save commands share SaveDocument,
            // which tells them apart again.
            if (cmd == "Save" || cmd == "SaveAll" || cmd == "SaveAs")
                SaveDocument(cmd);
            else if (cmd == "Undo")
                Undo();
            else if (cmd == "Redo")
                Redo();
            else if (cmd == "TagIntegration")
                TagIntegration();
        }

        /// <summary>
        /// Saves the document and the tags grid.
        /// </summary>
        /// <param name="cmd">The save command.</param>
        private void SaveDocument(string cmd)
        {
            // Nothing is saved unless the grid allows saving for the editor's container. The
            // SaveAll refresh at the end still runs either way.
            if (TGrid.CanSaveDocuments(Document.Editor.Container))
            {
                // Save and SaveAll both call Save, and only SaveAs calls SaveAs, because only
                // those three commands reach this method.
                if (cmd == "Save")
                    Document.Save();
                else if (cmd == "SaveAll")
                    Document.Save();
                else
                    Document.SaveAs();

                // SaveCancel is checked after the save call, so a save dialog the user cancelled
                // leaves the grid and the history untouched.
                if (!m_OPCUADocument.SaveCancel)
                {
                    // The grid's update handler is detached while the grid's group is renamed and
                    // saved, so the grid does not receive its own update notifications during the
                    // save.
                    TagsGrid.UpdateViewEvent -= new TagsGrid.UpdateView(TGrid.UpdateGrid);
                    TGrid.CanOrderCollection = false;
                    TGrid.ForceUpdateGroup(m_OPCUADocument.FullName);

                    if (cmd == "SaveAs")
                    {
                        // SaveAs checks the current rows against the container again before saving
                        // the grid. It keeps the undo history and leaves the dirty flag as it is.
                        TGrid.CanSaveDocuments(Document.Editor.Container, TGrid.oTagsList.ToList());
                        TGrid.SaveGrid();
                    }
                    else
                    {
                        TGrid.SaveGrid();

                        // The dirty flag is cleared only when the grid reports a changed cell. The
                        // history is cleared on every Save or SaveAll, so nothing before this
                        // point can be undone.
                        if (TGrid.TGCellChanged)
                            Document.IsDirty = false;

                        undoRedoBuffer.Clear();
                    }
                    // The update handler is reattached on both save paths.
                    TagsGrid.UpdateViewEvent += new TagsGrid.UpdateView(TGrid.UpdateGrid);

                    TGrid.RefreshTGrid();
                    TGrid.UpdatedItems.Clear();
                }
            }

            // SaveAll refreshes afterwards. TGridRefresh does nothing if the document is still
            // dirty.
            if (cmd == "SaveAll")
                TGridRefresh();
        }
        #endregion

        #region Undo Redo

        /// <summary>
        /// Gets the undo count.
        /// </summary>
        /// <value>The undo count.</value>
        public int UndoCount
        {
            get
            {
                return undoRedoBuffer.UndoCount;
            }
        }

        /// <summary>
        /// Gets the redo count.
        /// </summary>
        /// <value>The redo count.</value>
        public int RedoCount
        {
            get
            {
                return undoRedoBuffer.RedoCount;
            }
        }

        /// <summary>
        /// Undoes this instance.
        /// </summary>
        public void Undo()
        {
            // After an undo, the document is marked dirty first so that ClearIsDirty on the
            // history acts on the final state of the flag. Empty rows are then removed before the
            // grid may add a new item.
            if (undoRedoBuffer.CanUndo)
            {
                undoRedoBuffer.Undo();

                m_OPCUADocument.IsDirty = true;

                undoRedoBuffer.ClearIsDirty(m_OPCUADocument);
                TGrid.RemoveEmptyTags();
                TGrid.TryAddNewItem();
            }
        }

        /// <summary>
        /// Redoes the action.
        /// </summary>
        public void Redo()
        {
            // Redo follows the same cleanup as Undo, without the ClearIsDirty call.
            if (undoRedoBuffer.CanRedo)
                undoRedoBuffer.Redo();
            else return;
            m_OPCUADocument.IsDirty = true;
            TGrid.RemoveEmptyTags();
            TGrid.TryAddNewItem();
        }

        /// <summary>
        /// Records the change of the sync write setting.
        /// </summary>
        private void
        RecordSyncWriteChange()
        {
            // Each Record method below snapshots the value before it changes, together with the
            // index of the object it belongs to, and passes the memento to DoMemento.
            SyncWriteMemento locCmd = new SyncWriteMemento(m_controlsArrayList.IndexOf(m_oBCSyncWrite), m_OPCUADocument.SyncWrite);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the action setting.
        /// </summary>
        private void
        RecordActionChange()
        {
            ActionMemento locCmd = new ActionMemento(m_controlsArrayList.IndexOf(m_oComboBoxAction), (int)m_OPCUADocument.Action);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the enable setting.
        /// </summary>
        private void
        RecordEnableChange()
        {
            EnableMemento locCmd = new EnableMemento(m_controlsArrayList.IndexOf(BControl), m_OPCUADocument.Enable);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the read settings.
        /// </summary>
        private void
        RecordReadSettingsChange()
        {
            // Read type and interval are captured together, so undoing either property restores
            // both.
            ReadSettingsMemento locCmd = new ReadSettingsMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.ReadType, m_OPCUADocument.ReadInterval);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the security settings.
        /// </summary>
        private void
        RecordSecurityChange()
        {
            SecurityMemento locCmd = new SecurityMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.SecurityMode, m_OPCUADocument.SecurityPolicy);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the credentials.
        /// </summary>
        private void
        RecordCredentialsChange()
        {
            CredentialsMemento locCmd = new CredentialsMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.IsAnonymous, m_OPCUADocument.Username, m_OPCUADocument.Password);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the status settings.
        /// </summary>
        private void
        RecordStatusChange()
        {
            StatusMemento locCmd = new StatusMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.Status, m_OPCUADocument.StatusRead, m_OPCUADocument.StatusWrite);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the array browse mode.
        /// </summary>
        private void
        RecordArrayBrowseModeChange()
        {
            ArrayBrowseMemento locCmd = new ArrayBrowseMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.ArrayBrowseMode);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the subscription settings.
        /// </summary>
        private void
        RecordSubscriptionChange()
        {
            // All six subscription values are captured in one memento, whichever of them is about
            // to change.
            int index = m_controlsArrayList.IndexOf(m_OPCUADocument);
            var subProp = m_OPCUADocument.SubscriptionProperties;
            SubscriptionMemento locCmd = new SubscriptionMemento(index,
                subProp.PublishingInterval, subProp.MaxNotificationPerPublish, subProp.Priority, subProp.SamplingInterval,
                subProp.QueueSize, subProp.DiscardOldest
            );
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the target.
        /// </summary>
        private void
        RecordTargetChange()
        {
            TargetMemento locCmd = new TargetMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.Target);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the port.
        /// </summary>
        private void
        RecordPortChange()
        {
            PortMemento locCmd = new PortMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.Port);
            DoMemento(locCmd);
        }

        /// <summary>
        /// Records the change of the server name.
        /// </summary>
        private void
        RecordServerNameChange()
        {
            ServerNameMemento locCmd = new ServerNameMemento(m_controlsArrayList.IndexOf(m_OPCUADocument),
                m_OPCUADocument.ServerName);
            DoMemento(locCmd);
        }
        #endregion
        #region Undo Redo 2.0

        /// <summary>
        /// Mementos are not recorded while the history is applying an undo or redo. Otherwise the
        /// property changes that restoring raises would record new entries inside the undo itself.
        /// </summary>
        void DoMemento(IMemento<ArrayList> e)
        {
            if (undoRedoBuffer.InUndoRedo)
                return;
            undoRedoBuffer.Do(e);
        }

        /// <summary>
        /// Grid mementos use the same guard, because undoing a grid change raises grid change
        /// events that lead back here.
        /// </summary>
        void DoTagsGridMemento(IMemento<ArrayList> e)
        {
            if (undoRedoBuffer.InUndoRedo)
                return;
            undoRedoBuffer.Do(e);
        }

        #endregion
        #region Highlight
        /// <summary>
        /// Highlights the element the editor reference points to.
        /// </summary>
        /// <param name="reference">The editor reference.</param>
        public void Highlight(EditorReference reference)
        {
            // Any previous cell selection is cleared before a new target is focused. A reference
            // of an unrecognised type only clears the selection.
            TGrid.UnselectAllCells();

            if (reference is Kernel.Messages.OPCUAEditorReference)
            {
                var opc_ref = reference as OPCUAEditorReference;
                // Flagged references are only handled when their info is "Tags List". Any other
                // info on a flagged reference returns without focusing anything.
                if (opc_ref.Flag)
                {
                    if (opc_ref.GetReferenceInfo() == "Tags List")
                        TGrid.TagsGrid_Highlight((reference as Kernel.Messages.OPCDAEditorReference).TagName);
                    return;
                }
                if (opc_ref.GetReferenceInfo() == "Enable")
                {
                    // Each recognised info string focuses its control and returns. The status
                    // boxes also select their whole text.
                    FocusManager.SetFocusedElement(this, BControl.expContent() as PhiTextBox);
                    BControl.FocusTagExpression();
                    return;
                }
                if (opc_ref.GetReferenceInfo() == "Status")
                {
                    tpStatus.GetTextObj().Focus();
                    tpStatus.GetTextObj().SelectAll();
                    return;
                }
                if (opc_ref.GetReferenceInfo() == "StatusRead")
                {
                    tpStatusRead.GetTextObj().Focus();
                    tpStatusRead.GetTextObj().SelectAll();
                    return;
                }
                if (opc_ref.GetReferenceInfo() == "StatusWrite")
                {
                    tpStatusWrite.GetTextObj().Focus();
                    tpStatusWrite.GetTextObj().SelectAll();
                    return;
                }
                if (opc_ref.GetReferenceInfo() == "Sync Write")
                {
                    FocusManager.SetFocusedElement(this, m_oBCSyncWrite.expContent() as PhiTextBox);
                    m_oBCSyncWrite.FocusTagExpression();
                }
            }
            else if (reference is Kernel.Messages.TagEditorReference)
            {
                TGrid.TagsGrid_Highlight((reference as Kernel.Messages.TagEditorReference).m_sName);
            }
        }
        #endregion

        #region Implementation of ICommunicationView
        /// <summary>
        /// Subscribing to Saved, Loaded or Selected has no effect, because the accessors do not
        /// store the handlers, so these events never reach a caller.
        /// </summary>
        public event EventHandler Saved
        {
            add { }
            remove { }
        }

        public new event EventHandler Loaded
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Stored and returned as given. Nothing in this view reads it.
        /// </summary>
        private EditorReference m_lateHighlight;

        public event MouseButtonEventHandler Selected
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets or sets the late highlight.
        /// </summary>
        /// <value>The late highlight.</value>
        public EditorReference LateHighlight
        {
            get { return m_lateHighlight; }
            set { m_lateHighlight = value; }
        }

        /// <summary>
        /// This method is called when a CommunicationView (this one) is selected.
        /// </summary>
        public void OnSelected()
        {
        }

        public void OnSelected(BoolEventArgs e) { }

        private OPCUADocProperty m_propertyContainer;
        /// <summary>
        /// The property container is created on the first call and cached. Later calls return the
        /// same instance, even if Document has been reassigned since.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (m_propertyContainer != null)
                return m_propertyContainer;
            m_propertyContainer = new OPCUADocProperty((OPCUADocument)Document);
            return m_propertyContainer;
        }

        #region Tags grid function
        public bool DeleteTGCommunication()
        {
            // The rows are copied before deletion, so SaveDocuments still receives the items that
            // were in the grid. Returns false, with nothing deleted, when saving is not allowed.
            List<TagsListItem> oItems = new List<TagsListItem>(TGrid.oTagsList);
            if (TGrid.CanSaveDocuments(Document.Editor.Container, oItems))
            {
                TGrid.DeleteTGCommunication();
                TGrid.SaveDocuments(Document.Editor.Container, true, oItems, true);

                return true;
            }
            else
                return false;
        }


        public void RenameOpenedTagsGrid()
        {
            TGrid.ForceUpdateGroup(m_OPCUADocument.FullName);
        }

        private void TagIntegration()
        {
            // Endpoint and credentials are built the same way as for browsing. The dialog starts
            // from a copy of the current rows.
            OpcUaTagIntegrationDlg dlg = new OpcUaTagIntegrationDlg(TGrid.oTagsList.ToList());
            string filename = m_OPCUADocument.Target + ":" + m_OPCUADocument.Port.ToString() + (string.IsNullOrEmpty(m_OPCUADocument.ServerName) ? "" : "/" + m_OPCUADocument.ServerName);
            dlg.FillOpcUaInfo(filename, m_OPCUADocument.IsAnonymous, m_OPCUADocument.Username, m_OPCUADocument.Password, m_OPCUADocument.SecurityMode, m_OPCUADocument.SecurityPolicy);

            bool? locRes = dlg.ShowDialog();

            // A closed or cancelled dialog (null or false) leaves the grid untouched.
            if (!locRes.HasValue || !locRes.Value)
                return;

            List<TagIntegrationOpcUaItem> oTags = dlg.Tags.ToList();

            // The compound section groups the mementos recorded for all removals, additions and
            // changes below into one undo step. EndCompoundDo at the end closes it.
            undoRedoBuffer.BeginCompoundDo();

            // Rows whose tag is not among the dialog's tags are removed, matched by exact,
            // case-sensitive name. Rows with an empty tag are skipped.
            List<TagsListItem> oRemovedItems = TGrid.oTagsList.Where(t => !oTags.Any(o => o.TagName == t.Tag)).ToList();
            foreach (TagsListItem oRemovedItem in oRemovedItems)
            {
                if (string.IsNullOrEmpty(oRemovedItem.Tag))
                    continue;

                // The selection is cleared first so it cannot take precedence over
                // OldSelectedIndex; clearing it raises SelectionChanged, which resets ItemOldValue,
                // so ItemOldValue is set after it.
                TGrid.SelectedIndex = -1;
                TGrid.ItemOldValue = oRemovedItem;
                TGrid.OldSelectedIndex = TGrid.oTagsList.IndexOf(oRemovedItem);
                TGrid.AddItemToRemove(oRemovedItem);
                TGrid.RaiseOnChangeEvent(TGAction.Removed);
            }

            // Dirty is set when more than one row was selected for removal, or when exactly one
            // was and it has a tag. A single empty placeholder row alone does not mark the
            // document dirty.
            if (oRemovedItems.Count > 1 || (oRemovedItems.Count == 1 && !string.IsNullOrEmpty(oRemovedItems[0].Tag)))
                m_OPCUADocument.IsDirty = true;

            foreach (TagIntegrationOpcUaItem item in oTags)
            {
                string lName = item.TagName;
                // A tag unknown to TagManager, or known only as a dummy, is created first. If that
                // fails the dialog entry is skipped.
                ITag oNewTag = (TagManager.GetRuntimeTagFromTagName(lName) as ITag);

                if (oNewTag == null || TagManager.IsDummyTag(oNewTag))
                {
                    // The tag file path is built from the target and the directory part of the
                    // item path. For example, target "plc.line1" and path "A\B\x" give the
                    // directory "plc_line1\A\B" and the tags path "PLC_LINE1/A/B/TAGS".
                    string file_path = string.IsNullOrEmpty(item.Path) ? "" : System.IO.Path.GetDirectoryName(item.Path);
                    string tags_path = null;
                    if (!string.IsNullOrEmpty(file_path))
                    {
                        file_path = System.IO.Path.Combine(m_OPCUADocument.Target.Replace(".", "_"), file_path);
                        tags_path = System.IO.Path.Combine(file_path, "Tags");
                        tags_path = tags_path.Replace("\\", "/").ToUpper();
                    }

                    //
                    // make sure that tags grid group was opened
                    //
                    if (!System.IO.File.Exists(Paths.AppendTagsPath(tags_path + ".tg")))
                        TagManager.Create(tags_path, false);

                    EnsureTagsDirectory(file_path);

                    string error = "";
                    // Brackets and dots are not kept in new tag names. For example,
                    // "Motor[2].Speed" becomes "Motor_2__Speed".
                    lName = lName.Replace('[', '_').Replace(']', '_').Replace('.', '_');
                    if (TagManager.SaveNewTag(lName, item.TagType, tags_path, 0, 0, 0, 0, false, ref error))
                        oNewTag = (TagManager.GetRuntimeTagFromTagName(lName) as ITag);

                    if (oNewTag == null)
                        continue;
                }

                // Existing rows are matched against the dialog's unsanitised name, ignoring case.
                // Rows with a null tag never match.
                TagsListItem oOldItem = TGrid.oTagsList.FirstOrDefault(t =>
                {
                    if (t.Tag == null) return false;
                    return t.Tag.ToUpper() == item.TagName.ToUpper();
                });

                // A new row is added to the list before the Added event is raised, so the insert
                // memento sees the row already in place.
                if (oOldItem == null)
                {
                    oOldItem = new TagsListItem
                    {
                        Tag = lName,
                        Item = item.Item
                    };
                    // Rows are registered as updated so the grid includes them in its next save.
                    TGrid.AddItemToUpdate(oOldItem);
                    TGrid.oTagsList.Add(oOldItem);
                    TGrid.RaiseOnChangeEvent(TGAction.Added);
                    m_OPCUADocument.IsDirty = true;
                }
                else if (oOldItem.Item != item.Item)
                {
                    // The editing item and a clone of the old row are set before the Changed
                    // event, because TGrid_OnChange reads TGrid.ItemOldValue to build the replace
                    // memento. The item is overwritten only after that.
                    TGrid.EditingItem = oOldItem;
                    TGrid.AddItemToUpdate(oOldItem);
                    TGrid.ItemOldValue = oOldItem.Clone() as TagsListItem;
                    TGrid.RaiseOnChangeEvent(TGAction.Changed);
                    oOldItem.Item = item.Item;
                    m_OPCUADocument.IsDirty = true;
                }
            }

            // The main window, when it is an IViewContainer, refreshes its tag count after the
            // grid has changed.
            Editors.IViewContainer main_w = System.Windows.Application.Current?.MainWindow as Editors.IViewContainer;
            if (main_w != null)
                main_w.UpdateNumberOfTags();

            // Cleanup happens inside the compound step, so undoing the integration also covers it.
            TGrid.RemoveEmptyTags();
            TGrid.TryAddNewItem();

            undoRedoBuffer.EndCompoundDo();
        }

        private void EnsureTagsDirectory(string path)
        {
            // Each level of the relative path is created under Paths.TagsPath in turn. For
            // example, "PLC_LINE1\A\B" creates TagsPath\PLC_LINE1, then \A, then \B. Any exception
            // stops creation silently and leaves the levels made so far in place.
            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                string[] parts = path.Split(System.IO.Path.DirectorySeparatorChar);
                string dir = Paths.TagsPath;
                foreach (string part in parts)
                {
                    dir = System.IO.Path.Combine(dir, part);
                    if (!System.IO.Directory.Exists(dir))
                        System.IO.Directory.CreateDirectory(dir);
                }
            }
            catch
            {
            }
        }
        #endregion

        #endregion

        #region INotifyPropertyChanged Member

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the changed.
        /// </summary>
        /// <param name="prop">The prop.</param>
        public void SetChanged(String prop)
        {
            // Raises PropertyChanged with the given name when there are subscribers. Nothing in
            // this view calls it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion
        #region IDisposable Member

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) has already released everything.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once the view is disposed.
            if (isDisposed)
                return;

            if (disposing)
            {
                // Fresh delegates with the same target and method compare equal to the ones
                // registered in the constructor, so they unregister those handlers.
                TagsGrid.UnregisterUpdateView(new TagsGrid.UpdateView(TGrid.UpdateGrid));
                TagsGrid.UnregisterRefreshEvent(new TagsGrid.Refresh(TGridRefresh));
                TagsGrid.UnregisterSaveDocumentEvent(new TagsGrid.SaveDocument(TGridSaveDocumentEvent));
                TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(TagManager_OnTagManagerReloaded));
                PreviewMouseDown -= new MouseButtonEventHandler(OPCDAView_PreviewMouseDown);

                if (undoRedoBuffer != null)
                {
                    undoRedoBuffer.Clear();
                    undoRedoBuffer = null;
                }

                if (m_controlsArrayList != null)
                {
                    m_controlsArrayList.Clear();
                    m_controlsArrayList = null;
                }

                // The subscription handlers are removed before the document's own, and then the
                // document is disposed. Any other holder of the same document instance sees it
                // disposed too.
                if (m_OPCUADocument != null)
                {
                    if (m_OPCUADocument.SubscriptionProperties != null)
                    {
                        m_OPCUADocument.SubscriptionProperties.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnDocumentPropertyChanged));
                        m_OPCUADocument.SubscriptionProperties.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(PropertyChanging));
                    }
                    m_OPCUADocument.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnDocumentPropertyChanged));
                    m_OPCUADocument.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(PropertyChanging));

                    m_OPCUADocument.Dispose();
                    m_OPCUADocument = null;
                }

                m_tagsView = null;
                // The sort handler is removed before the grid is disposed.
                TGrid.Sorting -= new DataGridSortingEventHandler(TGrid_Sorting);
                TGrid.Dispose();
            }

            // Indicate that the instance has been disposed.
            isDisposed = true;
        }

        #endregion

        #region Size of columns management

        // Handler for size adjusting event
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var vGrid = sender as Grid;

            // Resizing only applies when the grid has exactly two columns.
            if (vGrid == null || TGrid == null)
                return;

            if (TGrid.Columns.Count == 2)
            {
                double vGridWidth = vGrid.ActualWidth;

                var thickness = TGrid.BorderThickness;
                // w0 is the grid border plus the row header. w1 adds both column minimum widths,
                // and the grid is never narrower than w1. For example, a border of 1+1, a row
                // header of 20 and minimums of 100 and 100 give w1 = 222, so a container 150 wide
                // still gets a grid 222 wide.
                var w0 = thickness.Left + thickness.Right + TGrid.RowHeaderActualWidth;
                var w1 = w0 + TGrid.Columns[0].MinWidth + TGrid.Columns[1].MinWidth;

                TGrid.Width = vGridWidth < w1 ? w1 : vGridWidth;

                {
                    var w = TGrid.Width;
                    double vColumn0ActualWidth = TGrid.Columns[0].Width.DisplayValue;
                    double vRowHeaderAndColumn0ActualWidth = w0 + vColumn0ActualWidth;
                    double vColumn1ActualWidth = TGrid.Columns[1].Width.DisplayValue;
                    double vGridRowHeaderAndColumnsActualWidth = vRowHeaderAndColumn0ActualWidth + vColumn1ActualWidth;

                    // Any spare width goes to the second column. For example, grid width 500, w0 =
                    // 22, column widths 150 and 200: used width 372, so column 1 becomes 200 + 128
                    // = 328. When the grid gets narrower, the columns are not shrunk.
                    if (w > vGridRowHeaderAndColumnsActualWidth)
                    {
                        var diff = vColumn1ActualWidth + (w - vGridRowHeaderAndColumnsActualWidth);

                        TGrid.Columns[1].Width = new DataGridLength(diff);
                    }
                }
            }
        }
        #endregion

        #region Filter TagsViewList
        private void TagFind_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The default view is fetched once and cached, and sorting reuses it.
            if (m_tagsView == null)
                m_tagsView = (ListCollectionView)CollectionViewSource.GetDefaultView(TGrid.ItemsSource);

            if (m_tagsView == null)
                return;

            // An empty filter box removes the filter, so every row is shown again.
            if (string.IsNullOrEmpty(tbFilter.Text))
            {
                m_tagsView.Filter = null;
            }
            else
            {
                m_tagsView.Filter = new Predicate<object>(Filter);
            }
        }

        public bool Filter(object oItem)
        {
            // Matching is a case-insensitive substring test. For example, "mot" matches "Motor_1".
            // Objects that are not TagsListItems, and rows with an empty tag such as the blank
            // entry row, always stay visible.
            TagsListItem mItem = (oItem as TagsListItem);
            if (mItem == null)
                return true;

            string sTag_Enter = tbFilter.Text;

            if (String.IsNullOrEmpty(sTag_Enter))
                return true;
            if (string.IsNullOrEmpty(mItem.Tag)) return true;

            else
                return (mItem.Tag.ToLower().Contains(sTag_Enter.ToLower()));
        }
        #endregion

        #region Sort TagsViewList by tag
        /// <summary>
        /// Replaces the grid's default sorting with a custom comparer on the shared view. The
        /// column's current direction decides the next one.
        /// </summary>
        private void TGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Usual setting
            e.Handled = true;

            // Get CollectionViewHandler for TG ItemsSource
            if (m_tagsView == null)
                m_tagsView = (ListCollectionView)CollectionViewSource.GetDefaultView(TGrid.ItemsSource);

            // Check if obtaining CollectionViewHandler is successful
            if (m_tagsView == null)
                return;

            // Revert sortdirection
            ListSortDirection? eSortDirection = e.Column.SortDirection;

            // Obtain sortdirection
            bool bSortAscending = (eSortDirection != ListSortDirection.Ascending);

            // An unsorted or descending column becomes ascending, and an ascending column becomes
            // descending. The comparer receives true as its first argument only when the column
            // sorts by "Tag".
            e.Column.SortDirection = bSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;

            // Using IComparer for custom sorting. 
            // Standard column name can be determined by e.Column.SortMemberPath
            m_tagsView.CustomSort = new TagsListItemComparer(e.Column.SortMemberPath == "Tag", bSortAscending);
        }
        #endregion
    }
}
