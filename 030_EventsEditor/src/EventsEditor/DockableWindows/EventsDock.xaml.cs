/*
 * Hosts an EventsView inside a dockable pane and forwards most editing, undo, highlight and save
 * requests to it. CreateView must run first: it builds the view, subscribes to its
 * property-selection event, registers the view's FillView with the document so the document can
 * refill it, fills it once and adds it to the grid. Selection is reported through the instance
 * Selected event and the static GotFocusEvent. Dispose reverses the wiring and drops the view.
 */
#pragma warning disable 1591

namespace EventsEditor.DockableWindows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Editors;
    using Kernel.Messages;

    /// <summary>
    /// Interaction logic for EventsDock.xaml
    /// </summary>
    public partial class EventsDock : AvalonDock.DockableContent, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Set by CreateView and cleared by Dispose; every member except the Document getter and
        /// Dispose dereferences it without a null check.
        /// </summary>
        private EventsView view;

        private bool disposed;

        public event EventHandler Loaded;

        public event EventHandler Saved;

        /// <summary>
        /// Static, so one subscriber list is shared by every EventsDock; raised only from the
        /// parameterless OnSelected, with the view as argument.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;

        public EventsDock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the dock itself rather than the inner view, so callers work with the dock's
        /// IView members.
        /// </summary>
        public IView CreateView(EventsDocument document)
        {
            view = new EventsView(document);
            view.SelectDocPropertiesEvent += new EventsView.SelectDocPropertiesHandler(OnSelectDocProperties);
            // Removed in Dispose with a fresh delegate, which matches this one because delegates
            // compare equal by target and method.
            document.RegisterFillViewEvent(new EventsDocument.FillView(view.FillView));

            view.FillView(document);
            gridEvents.Children.Add(view);
            return this;
        }        

        private void OnSelectDocProperties()
        {
            OnSelected();
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        /// <summary>
        /// 'Loaded' event handler
        /// </summary>
        /// <param name="sender">event's sender</param>
        /// <param name="e">event's arguments</param>
        private void EventsDock_Loaded(object sender, EventArgs e)
        {
            OnLoaded(this, e);
        }

        /// <summary>
        /// mouse button event handler
        /// </summary>
        /// <param name="sender">event's sender</param>
        /// <param name="e">event's arguments</param>
        private void DockEvents_MouseButton(object sender, MouseButtonEventArgs e)
        {
            // Forwards the original sender and mouse arguments, unlike OnSelected, which sends the
            // document's property container.
            if (Selected != null)
                Selected(sender, e);
        }

        /// <summary>
        /// called to update all displayed data.
        /// </summary>
        public void UpdateData()
        {
            view.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            // Save and SaveAs first push displayed data through UpdateData so the view saves
            // current edits, then raise Saved; any other command goes to the view unchanged.
            switch (cmd)
            {
                case "Save":
                    UpdateData();
                    view.MenuCommand(cmd);
                    OnSaved();
                    break;
                case "SaveAs":
                    UpdateData();
                    view.MenuCommand(cmd);
                    OnSaved();
                    break;
                case "Undo":
                    Undo();
                    break;
                case "Redo":
                    Redo();
                    break;
                default:
                    view.MenuCommand(cmd);
                    break;
            }
        }

        public int UndoCount
        {
            get
            {
                return view.UndoCount;
            }
        }

        public int RedoCount
        {
            get
            {
                return view.RedoCount;
            }
        }

        public IDocument Document
        {
            get
            {
                // The only member that tolerates a missing view, returning null before CreateView
                // or after Dispose.
                if (view != null)
                    return view.Document;
                return null;
            }
            set
            {
                view.Document = value;
            }
        }

        public void UpdateServices(string newName, string oldName)
        {
            view.UpdateServices(newName, oldName);
        }

        public void Undo()
        {
            view.Undo();
        }

        public void Redo()
        {
            view.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            view.Highlight(reference);
        }

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }

        public EditorReference LateHighlight
        {
            get
            {
                return view.LateHighlight;
            }
            set
            {
                view.LateHighlight = value;
            }
        }

        public void OnSaved()
        {
            if (Saved != null)
                Saved(this, new EventArgs());
        }

        /// <summary>
        /// Sends the document's property container as the sender with null event arguments, then
        /// notifies static listeners.
        /// </summary>
        public void OnSelected()
        {
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
            if (GotFocusEvent != null)
                GotFocusEvent(view);
        }

        /// <summary>
        /// Unlike the parameterless overload, this does not raise GotFocusEvent; it passes the
        /// arguments on to the view instead.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
            view.OnSelected(e);
        }

        public event MouseButtonEventHandler Selected;

        /// <summary>
        /// Reports any given object as the current selection, with null mouse arguments.
        /// </summary>
        public void OnSelected(object obj)
        {
            if (Selected != null)
                Selected(obj, null);
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return view.getPropertyForDoc();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // The disposed flag is set only after base disposal finishes, so an earlier return
            // happens only once a previous call has completed.
            if (disposing)
                Dispose();

            base.Dispose(disposing);

            disposed = true;
        }

        /// <summary>
        /// dispose the dock and its view.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing before the view is disposed and nulled keeps the view from calling
            // back into this dock.
            if (view != null)
                view.SelectDocPropertiesEvent -= new EventsView.SelectDocPropertiesHandler(OnSelectDocProperties);
            if (view != null)
            {
                // The cast assumes the document is the EventsDocument that CreateView registered
                // with.
                if (view.Document != null)
                    ((EventsDocument)view.Document).UnregisterFillViewEvent(new EventsDocument.FillView(view.FillView));
                view.Dispose();
                view = null;
            }
            base.Dispose(true);
        }
    }
}

#pragma warning restore 1591
