/*
 * Wraps an OPCUAView in a dockable pane: CreateView builds the view for a document, adds it to
 * gridOPCUA and hooks its load and property-selection events. Most members forward to that view,
 * so they need CreateView to have run first; Container and the Document getter return null
 * instead. Saving first pulls pending edits into the document, then runs the view's save command,
 * then raises Saved. Selection raises Selected with the document's property container as sender.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using Editors;
using Kernel.Messages;

namespace OPCUAClientEditor.DockableWindows
{
    public partial class OPCUADock : DockableContent, IView, ISelectable, IDisposable, ITagsGridDock
    {
        /// <summary>
        /// Set by CreateView and cleared by Dispose(); members that use it without a null check
        /// throw NullReferenceException until CreateView runs or after disposal.
        /// </summary>
        private OPCUAView m_oOPCUAView;
        private bool m_bDisposed;

        /// <summary>
        /// Static, so it is shared by every dock, and its handlers receive the inner view rather
        /// than the dock.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;

        public OPCUADock()
        {
            InitializeComponent();
        }

        public IView CreateView(OPCUADocument oDocument)
        {
            m_oOPCUAView = new OPCUAView(oDocument);
            m_oOPCUAView.Loaded += new EventHandler(m_oOPCUAView_Loaded);
            m_oOPCUAView.SelectDocPropertiesEvent += new OPCUAView.SelectDocPropertiesHandler(m_oOPCUAView_SelectDocPropertiesEvent);
            gridOPCUA.Children.Add(m_oOPCUAView);
            // Returns the dock itself, because the dock implements IView by forwarding to the
            // inner view.
            return this;
        }

        private void m_oOPCUAView_Loaded(object sender, EventArgs e)
        {
            // Re-raises the view's load as this dock's Loaded event, with the dock as sender.
            OnLoaded(this, e);
        }

        public FrameworkElement Container
        {
            get
            {
                if (m_oOPCUAView != null)
                    return m_oOPCUAView.Container;
                return null;
            }
        }

        public void UpdateData()
        {
            m_oOPCUAView.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            // Both save commands call UpdateData first so the view saves current edits. Saved
            // fires only after the view has handled the command. Any other command goes straight
            // to the view.
            if (cmd == "Save" || cmd == "SaveAs")
            {
                UpdateData();
                m_oOPCUAView.MenuCommand(cmd);
                OnSaved();
                return;
            }
            m_oOPCUAView.MenuCommand(cmd);
        }

        public int UndoCount
        {
            get { return m_oOPCUAView.UndoCount; }
        }

        public int RedoCount
        {
            get { return m_oOPCUAView.RedoCount; }
        }

        public IDocument Document
        {
            get
            {
                OPCUAView view = m_oOPCUAView;
                if (view != null)
                    return view.Document;
                return null;
            }
            set
            {
                m_oOPCUAView.Document = value;
            }
        }

        public void RenameOpenedTagsGrid()
        {
            m_oOPCUAView.RenameOpenedTagsGrid();
        }

        public void Undo()
        {
            m_oOPCUAView.Undo();
        }

        public void Redo()
        {
            m_oOPCUAView.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            FocusManager.SetFocusedElement(this, m_oOPCUAView);
            m_oOPCUAView.Highlight(reference);
        }

        public event EventHandler Loaded;

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }

        public EditorReference LateHighlight
        {
            get { return m_oOPCUAView.LateHighlight; }
            set { m_oOPCUAView.LateHighlight = value; }
        }

        public event EventHandler Saved;

        public void OnSelected()
        {
            if (Selected != null)
            {
                // The sender argument carries the property container rather than the dock.
                // GotFocusEvent is raised only when Selected has at least one subscriber.
                Selected(getPropertyForDoc(), null);
                if (GotFocusEvent != null)
                    GotFocusEvent(m_oOPCUAView);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
            if (Selected != null)
            {
                Selected(getPropertyForDoc(), null);
                // The view is told of the selection only when something subscribes to Selected.
                m_oOPCUAView.OnSelected(e);
            }
        }

        public event MouseButtonEventHandler Selected;

        public void OnSelected(object obj)
        {
            if (Selected != null)
                Selected(obj, null);
        }

        public void OnSaved()
        {
            if (Saved != null)
                Saved(this, new EventArgs());
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return m_oOPCUAView.getPropertyForDoc();
        }

        public void m_oOPCUAView_SelectDocPropertiesEvent()
        {
            // Turns the view's request to show document properties into a full selection,
            // including GotFocusEvent.
            OnSelected();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing.
            if (!m_bDisposed)
            {
                if (disposing)
                    Dispose();
                base.Dispose(disposing);
                m_bDisposed = true;
            }
        }

        public override void Dispose()
        {
            if (m_oOPCUAView != null)
            {
                // Removing a newly built delegate works because delegate equality compares the
                // target and the method.
                m_oOPCUAView.Loaded -= new EventHandler(m_oOPCUAView_Loaded);
                m_oOPCUAView.Dispose();
                // Clearing the field makes Container and the Document getter return null
                // afterwards.
                m_oOPCUAView = null;
            }
            base.Dispose(true);
        }
    }
}
