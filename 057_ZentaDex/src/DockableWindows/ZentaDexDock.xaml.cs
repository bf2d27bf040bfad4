/*
 * A dockable panel that hosts one ZentaDexView and forwards editor work to it: data updates, menu
 * commands, undo/redo, highlighting and document access. CreateView must run first. It creates the
 * inner view, hooks its Loaded, Selected and SelectDocPropertiesEvent events, adds it to the
 * gridSelroVio grid and returns the dock itself as the IView. The inner view's events come back
 * out through this dock's own Loaded and Selected events, and a document-properties selection also
 * raises the static GotFocusEvent. Dispose unhooks these handlers and disposes the inner view.
 */
using System;
using Editors;

namespace ZentaDex.DockableWindows
{
    public partial class ZentaDexDock : AvalonDock.DockableContent, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Null until CreateView runs and again after Dispose; most members use it without a null
        /// check.
        /// </summary>
        ZentaDexView functionLibraryView;

        public delegate void GotFocusHandler(object obj);
        /// <summary>
        /// Static, so subscribers hear from every dock instance; it is raised only from the
        /// parameterless OnSelected.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;
        public ZentaDexDock()
        {
            InitializeComponent();
        }

        public IView CreateView(PHIFunctionLibraryDocument oDocument)
        {
            functionLibraryView = new ZentaDexView(oDocument);
            functionLibraryView.Loaded += View_Loaded;
            functionLibraryView.Selected += View_Selected;
            functionLibraryView.SelectDocPropertiesEvent += View_SelectDocProperties;
            gridSelroVio.Children.Add(functionLibraryView);
            // Returns the dock rather than the inner view, so callers work through the element
            // that sits in the docking layout.
            return this;
        }

        private void View_Selected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Keeps the inner view's sender but drops the mouse args; subscribers receive null
            // args.
            OnSelected(sender);
        }

        private void View_SelectDocProperties()
        {
            OnSelected();
        }

        private void View_Loaded(object sender, EventArgs e)
        {
            // Re-raises with the dock as sender instead of the inner view.
            OnLoaded(this, e);
        }

        public System.Windows.FrameworkElement Container
        {
            get
            {
                return this;
            }
        }

        public void UpdateData()
        {
            functionLibraryView.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            functionLibraryView.MenuCommand(cmd);
        }

        /// <summary>
        /// Always -1, whatever the inner view's state.
        /// </summary>
        public int UndoCount
        {
            get
            {
                return -1;
            }
        }

        public int RedoCount
        {
            get
            {
                return -1;
            }
        }

        public IDocument Document
        {
            get
            {
                var document = functionLibraryView;
                // Only the getter checks for null, so it yields null before CreateView or after
                // Dispose, while the setter would throw then.
                if (document is null)
                {
                    return null;
                }

                return document.Document;
            }

            set
            {
                functionLibraryView.Document = value;
            }
        }

        public void Undo()
        {
            functionLibraryView.Undo();
        }

        public void Redo()
        {
            functionLibraryView.Redo();
        }

        public void Highlight(Kernel.Messages.EditorReference reference)
        {
            functionLibraryView.Highlight(reference);
        }

        public Kernel.Messages.EditorReference LateHighlight
        {
            get
            {
                return functionLibraryView.LateHighlight;
            }

            set
            {
                functionLibraryView.LateHighlight = value;
            }
        }

        public event EventHandler Loaded;
        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded is not null)
            {
                Loaded(sender, e);
            }
            else
            {
                return;
            }
        }
        public event EventHandler Saved;

        public void OnSelected()
        {
            // With no Selected subscriber, GotFocusEvent is skipped as well.
            if (Selected is null)
            {
                return;
            }

            // The sender is the document's property container, not the dock, and the args are
            // null.
            Selected(getPropertyForDoc(), null);
            if (GotFocusEvent is not null)
            {
                GotFocusEvent(functionLibraryView);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
            // Unlike the other overloads, this one still reaches the inner view's OnSelected when
            // Selected has no subscribers.
            Selected?.Invoke(getPropertyForDoc(), null);
            functionLibraryView.OnSelected(e);
        }
        public event System.Windows.Input.MouseButtonEventHandler Selected;
        public void OnSelected(object obj)
        {
            if (Selected is null)
            {
                return;
            }

            Selected(obj, null);
        }

        public void OnSaved()
        {
            if (Saved is null)
            {
                return;
            }

            Saved(this, new EventArgs());
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return functionLibraryView.getPropertyForDoc();
        }

        bool disposed;

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated calls return without running the teardown again.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                Dispose();
            }

            base.Dispose(disposing);
            disposed = true;
        }

        public override void Dispose()
        {
            if (functionLibraryView is not null)
            {
                // Handlers are removed before the inner view is disposed, so its later events no
                // longer reach this dock.
                functionLibraryView.Loaded -= View_Loaded;
                functionLibraryView.SelectDocPropertiesEvent -= View_SelectDocProperties;
                functionLibraryView.Selected -= View_Selected;
                functionLibraryView.Dispose();
            }

            functionLibraryView = null;
            base.Dispose(true);
        }
    }
}
