/*
 * Hosts a single DriverView inside a dockable window and passes document access, saving,
 * undo/redo, highlighting and selection through to it. CreateView builds the view, adds it to
 * gridDriver and subscribes to its property-selection event. Apart from the null-checked Document
 * getter and Container, members use driverView directly, so CreateView must run first and Dispose
 * must not have run. Selection is reported through the instance Selected event and the static
 * GotFocusEvent.
 */
using AvalonDock;
using Editors;
using Kernel;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Input;

namespace DriverEditor.DockableWindows
{
    /// <summary>
    /// Interactieregel voor DriverDock.xaml
    /// </summary>

    public partial class DriverDock : DockableContent, IView, ISelectable, IDisposable
    {
        DriverView driverView;
        public delegate void GotFocusHandler(IView sender);
        /// <summary>
        /// Static, so one subscriber list is shared by every DriverDock instance; handlers receive
        /// the inner DriverView, not the dock.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;
        public DriverDock()
        {
            InitializeComponent();
        }

        #region IView Members


        /// <summary>
        /// Returns this dock, so the caller gets the IView that wraps the new DriverView.
        /// </summary>
        public IView CreateView(DriverDocument oDocument)
        {
            driverView = new DriverView(oDocument);
            driverView.SelectDocPropertiesEvent += new DriverView.SelectDocPropertiesHandler(driverView_SelectDocPropertiesEvent);
            gridDriver.Children.Add(driverView);
            return (this);
        }

        public IDocument Document
        {
            get { return driverView == null ? null : driverView.Document; }
            set { driverView.Document = value; }
        }

        private void DockableContent_Loaded(object sender, EventArgs e)
        {
            OnLoaded(this, e);
        }

        public System.Windows.FrameworkElement Container
        {
            get
            {
                return driverView == null ? null : driverView.Container;
            }
        }

        public void RefreshGrid()
        {
            // Reloads the grid from the current document's full name.
            driverView.InitializeGrid(driverView.Document.FullNameDocument);
        }

        private bool _disposed = false;

        /// <summary>
        /// When disposing, the public Dispose unhooks and releases the view before the base class
        /// is disposed; _disposed stops a second pass through this overload only.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                    Dispose();
                base.Dispose(disposing);
                _disposed = true;
            }
        }
        public override void Dispose()
        {
            if (driverView != null)
            {
                // A new delegate built from the same target and method compares equal, so this
                // removes the handler added in CreateView.
                driverView.SelectDocPropertiesEvent -= new DriverView.SelectDocPropertiesHandler(driverView_SelectDocPropertiesEvent);
                driverView.Dispose();
                driverView = null;
            }
            base.Dispose(true);
        }

        public void UpdateData()
        {
            driverView.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "Save":
                case "SaveAs":
                    // Pending edits are pushed into the view before it saves, and Saved is raised
                    // only after the view's command returns.
                    UpdateData();
                    driverView.MenuCommand(cmd);
                    OnSaved();
                    break;
                default:
                    driverView.MenuCommand(cmd);
                    break;
            }
        }

        public int UndoCount
        {
            get { return driverView.UndoCount; }
        }

        public int RedoCount
        {
            get { return driverView.RedoCount; }
        }

        public void Undo()
        {
            driverView.Undo();
        }

        public void Redo()
        {
            driverView.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            FocusManager.SetFocusedElement(this, driverView);
            driverView.Highlight(reference);
        }

        public event EventHandler Loaded;

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }
        public EditorReference LateHighlight
        {
            get { return driverView.LateHighlight; }
            set { driverView.LateHighlight = value; }
        }

        public event EventHandler Saved;

        private void driverView_SelectDocPropertiesEvent()
        {
            OnSelected();
        }

        public void OnSelected()
        {
            if (Selected != null)
            {
                // The property container is passed as the sender and the event args are null.
                Selected(getPropertyForDoc(), null);
                // GotFocusEvent fires only when this instance's Selected has at least one
                // subscriber.
                if (GotFocusEvent != null)
                    GotFocusEvent(driverView);
            }
        }
        public void OnSelected( Editors.BoolEventArgs e ) {
            // Unlike the parameterless overload, the view is notified even when Selected has no
            // subscribers.
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
            driverView.OnSelected(e);
        }


        public event MouseButtonEventHandler Selected;


        public void OnSelected(object obj)
        {
            // Passes obj through as the sender unchanged.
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
            return driverView.getPropertyForDoc();
        }

        #endregion
    }
}
