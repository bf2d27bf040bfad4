/*
 * Hosts an OPCHDAView inside a dockable panel, forwards editing, undo/redo, highlighting and menu
 * commands to it, and relays its load and selection events to outside subscribers. CreateView must
 * run first: it builds the view, wires its events and hooks the document's refill callback. Only
 * Container and Document tolerate a missing view. Dispose reverses the wiring made in CreateView.
 */
using System;
using AvalonDock;
using Kernel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Kernel.Messages;
using System.Windows.Controls;
using System.ComponentModel;
using Editors;

namespace OPCHDAClientEditor.DockableWindows
{
    /// <summary>
    /// Interaction logic for OPCHDADock.xaml
    /// </summary>
    public partial class OPCHDADock : AvalonDock.DockableContent, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Null until CreateView runs and again after Dispose.
        /// </summary>
        private OPCHDAView control;
        /// <summary>
        /// Static, so one subscription hears every dock instance; it receives the hosted view
        /// whenever OnSelected notifies Selected subscribers.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;

        public OPCHDADock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers are attached and FillView is registered with the document before the first
        /// fill, so later document changes refill this view. The dock itself is returned as the
        /// IView.
        /// </summary>
        public IView CreateView(OPCHDADocument oDocument)
        {
            control = new OPCHDAView(oDocument);
            control.Loaded += new EventHandler(control_Loaded);
            control.SelectDocPropertiesEvent += new OPCHDAView.SelectDocPropertiesHandler(c_SelectDocPropertiesEvent);
            oDocument.RegisterFillViewEvent(new OPCHDADocument.FillView(control.FillView));
            control.FillView(oDocument, false);
            gridOPCHDA.Children.Add(control);
            return this;
        }

        void c_SelectDocPropertiesEvent()
        {
            OnSelected();
        }

        void control_Loaded(object sender, EventArgs e)
        {
            OnLoaded(this, e);
        }

        void OPCHDAView_Selected(object sender, MouseButtonEventArgs e)
        {
            if (Selected != null)
                Selected(sender, e);
        }

        public FrameworkElement Container
        {
            get { return (control != null) ? control.Container : null; }
        }

        public IDocument Document
        {
            get { return (control != null) ? control.Document : null; }
            // Requires CreateView to have run, unlike the getter.
            set { control.Document = value; }
        }

        public void UpdateData()
        {
            control.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            // For "Save", pending edits are pushed into the document, the view saves, then Saved
            // fires. A command such as "Undo" is only forwarded.
            if (cmd == "Save" || cmd == "SaveAs" || cmd == "SaveAll")
                UpdateData();
            control.MenuCommand(cmd);
            if (cmd == "Save" || cmd == "SaveAs" || cmd == "SaveAll")
                OnSaved();
        }

        public int UndoCount
        {
            get { return control.UndoCount; }
        }

        public int RedoCount
        {
            get { return control.RedoCount; }
        }

        public void Undo()
        {
            control.Undo();
        }

        public void Redo()
        {
            control.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            control.Highlight(reference);
            // Makes the highlighted view the focused element within this panel's focus scope.
            FocusManager.SetFocusedElement(this, control);
        }

        public event EventHandler Loaded;

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }

        public EditorReference LateHighlight
        {
            get
            {
                return control.LateHighlight;
            }
            set
            {
                control.LateHighlight = value;
            }
        }

        public event EventHandler Saved;

        /// <summary>
        /// The sender is the document's property container. GotFocusEvent is raised only when
        /// Selected has subscribers.
        /// </summary>
        public void OnSelected()
        {
            if (Selected != null)
            {
                Selected(getPropertyForDoc(), null);

                if (GotFocusEvent != null)
                    GotFocusEvent(control);
            }
        }

        /// <summary>
        /// The view handles the selection state first, then listeners are notified.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            control.OnSelected(e);
            OnSelected();
        }

        public event MouseButtonEventHandler Selected = null;

        /// <summary>
        /// Lets callers choose the sender passed to Selected handlers.
        /// </summary>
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

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            return control.getPropertyForDoc();
        }

        private bool isDisposed = false;
        protected override void Dispose(bool disposing)
        {
            // The flag stops repeat runs. Managed cleanup goes through the public Dispose.
            if (isDisposed) 
                return;
            
            if (disposing)
            {
                Dispose();
            }
            base.Dispose(disposing);
            isDisposed = true;
        }

        public override void Dispose()
        {
            if (control != null)
            {
                control.Loaded -= control_Loaded;
                control.SelectDocPropertiesEvent -= c_SelectDocPropertiesEvent;
                ((OPCHDADocument)(control.Document)).UnregisterFillViewEvent(new OPCHDADocument.FillView(control.FillView));
                control.Dispose();
                // Clearing the field makes a second Dispose skip this block and makes Container
                // and Document return null.
                control = null;
            }
            base.Dispose(true);
        }
    }
}
