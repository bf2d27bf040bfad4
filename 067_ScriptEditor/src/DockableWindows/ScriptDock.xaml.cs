/*
 * Hosts one SView inside a dockable pane, forwards editing operations (undo, redo, highlight, menu
 * commands, keyboard focus) to it, and relays the view's load and property-selection notifications
 * outward as its own events. CreateView must run first: it builds the view, wires its events, adds
 * it to gridScript and reconciles the document's error flag. Apart from the Document getter,
 * members use the view without a null check. Dispose unhooks the view's handlers, disposes it and
 * clears the field. GotFocusEvent is static, so every dock raises it through the same subscriber
 * list.
 */
using System;
using System.Linq;
using System.Windows;
using AvalonDock;
using Editors;
using Kernel;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScriptEditor.DockableWindows
{
    /// <summary>
    /// ScriptDock MDI content host.<br/>
    /// Receives editing events from views and passes to the main window.
    /// </summary>
    public partial class ScriptDock : DockableContent, IView, ISelectable, IDisposable
    {


        private SView m_oSView;
        private Boolean _disposed = false;
        /// <summary>
        /// Static, so subscribers hear from every dock; it is raised with the inner view as
        /// argument, not the dock.
        /// </summary>
        public static event ScriptDock.GotFocusHandler GotFocusEvent;
        public event MouseButtonEventHandler Selected;
        public event EventHandler Loaded;

        public ScriptDock()
        {
            InitializeComponent();
        }

        public IView CreateView(SDocument oDocument)
        {
            m_oSView = new SView(oDocument);

            m_oSView.Loaded += new RoutedEventHandler(View_Loaded);

            m_oSView.SelectDocPropertiesEvent += new SView.SelectDocPropertiesHandler(m_oSView_SelectDocPropertiesEvent);

            gridScript.Children.Add(m_oSView);

            // The document is read back from the view rather than taken from the argument, and the
            // cast requires it to be an SDocument.
            SDocument oViewDocument = (SDocument)m_oSView.Document;
            
            // Every branch leaves HasError equal to the view's HasErrorMsg: a flagged document
            // whose view reports no message is cleared, an unflagged one with a message is set,
            // and each path returns this dock.
            if (oViewDocument.HasError)
            {
                if (m_oSView.HasErrorMsg)
                {
                    oViewDocument.HasError = true;
                    return this;
                }

                oViewDocument.HasError = false;
                return this;
            }
            

            if (m_oSView.HasErrorMsg)
            {
                oViewDocument.HasError = true;
                return this;
            }

            return this;
        }

        private void View_Loaded(Object sender, RoutedEventArgs e)
        {
            OnLoaded(this, e);
        }

        private void View_Selected(Object sender, MouseButtonEventArgs e)
        {
            Selected?.Invoke(sender, e);
        }

        public FrameworkElement Container
        {
            get { return m_oSView.Container; }
        }

        public void UpdateData()
        {
            Keyboard.Focus(m_oSView);
        }

        public void MenuCommand(string cmd)
        {
            // The view processes the command first; only Save and SaveAs then raise Saved, and any
            // other command raises nothing here.
            m_oSView.MenuCommand(cmd);

            switch (cmd)
            {
                case ("Save"):
                    if (Saved != null) Saved(this, new EventArgs());
                    break;
                case ("SaveAs"):
                    if (Saved != null) Saved(this, new EventArgs());
                    break;
                default:
                    break;
            }
        }


        public int UndoCount
        {
            get { return m_oSView.UndoCount; }
        }
        public int RedoCount
        {
            get { return m_oSView.RedoCount; }
        }

        public IDocument Document
        {
            get
            {
                // Reading the field once into a local means a Dispose that nulls it between the
                // check and the use cannot cause a null dereference.
                SView oTmp = m_oSView;
                if (oTmp == null) return null;
                return oTmp.Document;
            }
            set { m_oSView.Document = value; }
        }

        public void Undo()
        {
            m_oSView.Undo();
        }

        public void Redo()
        {
            m_oSView.Redo();
        }


        public void Highlight(Kernel.Messages.EditorReference reference)
        {
            m_oSView.Highlight(reference);
        }


        public void OnLoaded(object sender, EventArgs e)
        {
            // Copying the handler before the null check means a subscriber removed in between
            // cannot cause a null invocation.
            EventHandler loaded = Loaded;
            if (loaded != null)
            {
                loaded(sender, e);
            }
        }

        public Kernel.Messages.EditorReference LateHighlight
        {
            get { return m_oSView.LateHighlight; }
            set { m_oSView.LateHighlight = value; }
        }

        public event EventHandler Saved;

        public void OnSelected()
        {
            if (Selected != null)
            {
                // The sender is the document's property container and the args are null.
                // GotFocusEvent fires only when Selected has subscribers.
                Selected(getPropertyForDoc(), null);

                if (GotFocusEvent != null)
                    GotFocusEvent(m_oSView);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
            // The argument is ignored; this behaves exactly like the parameterless overload.
            OnSelected();
        }
        public IPropertyContainer getPropertyForDoc()
        {
            return m_oSView.getPropertyForDoc();
        }

        public void m_oSView_SelectDocPropertiesEvent()
        {
            OnSelected();
        }
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // When disposing, the public Dispose releases the view. _disposed is set only after
            // the base call completes.
            if (disposing)
            {
                this.Dispose();
            }

            base.Dispose(disposing);

            _disposed = true;
        }

        public override void Dispose()
        {
            if (m_oSView != null)
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method.
                m_oSView.Loaded -= new RoutedEventHandler(View_Loaded);
                m_oSView.SelectDocPropertiesEvent -= new SView.SelectDocPropertiesHandler(m_oSView_SelectDocPropertiesEvent);
                m_oSView.Dispose();
                m_oSView = null;
            }
            
            base.Dispose(true);
        }
    }
}
