/*
 * Hosts an AlarmView for one document inside an AvalonDock dockable panel and passes its editing,
 * undo, highlight and selection calls through to it. CreateView builds the view, subscribes to its
 * properties event and to the document's FillViewEvent, fills it once and places it in gridAlarms.
 * Dispose undoes those subscriptions and releases the view. Several members dereference AlarmView
 * without a null check, so CreateView has to run before them.
 */
using AvalonDock;
using Editors;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlarmsEditor.DockableWindows
{
    public partial class AlarmsDock : DockableContent, IView, ISelectable, IDisposable
    {
        private AlarmView AlarmView;
        /// <summary>
        /// Kept only so Dispose can detach from the same document's FillViewEvent.
        /// </summary>
        private ADocument _document;
        /// <summary>
        /// Static, so one subscriber list is shared by every AlarmsDock; the parameterless
        /// OnSelected raises it with the AlarmView.
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;
        public AlarmsDock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the dock itself rather than the inner AlarmView, so callers work through this
        /// wrapper.
        /// </summary>
        public IView CreateView(ADocument oDocument)
        {
            AlarmView = new AlarmView(oDocument);
            _document = oDocument;
            AlarmView.SelectDocPropertiesEvent += new AlarmView.SelectDocPropertiesHandler(AlarmPropertiesForDoc);
            // The document's FillViewEvent gets a handler here that Dispose removes again.
            oDocument.FillViewEvent += new ADocument.FillView(AlarmView.FillView);
            // Filled once directly so the view shows content at once; later refills arrive through
            // the event.
            AlarmView.FillView(oDocument);
            gridAlarms.Children.Add(AlarmView);
            return this;
        }

        /// <summary>
        /// Goes through the parameterless OnSelected, so both Selected and GotFocusEvent fire.
        /// </summary>
        private void AlarmPropertiesForDoc()
        {
            OnSelected();
        }

        #region IView Interface Implementation
        /// <summary>
        /// Dispose detaches this handler from AlarmView.Loaded.
        /// </summary>
        void TempFrame_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded(this, e);
        }

        /// <summary>
        /// Copying the delegate to a local means the null check and the call use the same handler
        /// list; Dispose detaches this from AlarmView.Selected.
        /// </summary>
        void AlarmsDock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseButtonEventHandler tempHandler = Selected;
            if (tempHandler != null)
                tempHandler(sender, e);
        }

        public FrameworkElement Container
        {
            get { return AlarmView.Container; }
        }

        public void UpdateData()
        {
            if (AlarmView == null) return;

            AlarmView.UpdateData();
        }

        public void UpdateView()
        {
            AlarmView?.UpdateConnectionItems();
        }

        /// <summary>
        /// Save and SaveAs first push pending edits into the view with UpdateData, then run the
        /// view's command, then raise Saved; other commands go straight to the view with no Saved
        /// event.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "Save":
                    UpdateData();
                    AlarmView.MenuCommand(cmd);
                    OnSaved();
                    break;
                case "SaveAs":
                    UpdateData();
                    AlarmView.MenuCommand(cmd);
                    OnSaved();
                    break;
                default:
                    AlarmView.MenuCommand(cmd);
                    break;
            }
        }
        public int UndoCount
        {
            get { return AlarmView.UndoCount; }
        }
        public int RedoCount
        {
            get { return AlarmView.RedoCount; }
        }
        /// <summary>
        /// The getter returns null when there is no view, but the setter needs one.
        /// </summary>
        public IDocument Document
        {
            get
            {
                AlarmView view = AlarmView;
                return view?.Document;
            }
            set
            {
                AlarmView.Document = value;
            }
        }
        public void Undo()
        {
            AlarmView.Undo();
        }
        public void Redo()
        {
            AlarmView.Redo();
        }
        public void Highlight(EditorReference reference)
        {
            if (AlarmView == null) return; 

            AlarmView.Highlight(reference);
        }
        public EditorReference LateHighlight
        {
            get
            {
                return AlarmView.LateHighlight;
            }
            // Silently drops the value when no view exists yet.
            set
            {
                if (AlarmView == null) return; 
                AlarmView.LateHighlight = value;
            }
        }

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }

        #endregion

        #region ISelectable Variables
        public event EventHandler Loaded;
        public event EventHandler Saved;
        public event MouseButtonEventHandler Selected;
        #endregion

        #region ISelectable Functions
        public void OnSelected()
        {
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
            if (GotFocusEvent != null)
                GotFocusEvent(AlarmView);
        }
        /// <summary>
        /// Unlike the parameterless overload, this passes the event arguments to the view and does
        /// not raise GotFocusEvent.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            if (Selected != null)
                Selected(getPropertyForDoc(), null);
            AlarmView.OnSelected(e);
        }
        /// <summary>
        /// Raises Selected with the given object as sender in place of the document's property
        /// container.
        /// </summary>
        public void OnSelected(object obj)
        {
            if (Selected != null)
                Selected(obj, null);
        }
        public void OnSaved()
        {
            Saved?.Invoke(this, new EventArgs());
        }
        public IPropertyContainer getPropertyForDoc()
        {
            return AlarmView.getPropertyForDoc();
        }
        #endregion

        #region IDisposable Members

        bool _disposed;

        /// <summary>
        /// The _disposed flag makes repeated calls return at once; it is set only after the base
        /// disposal finishes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;
            if(disposing)
                Dispose();
            base.Dispose(disposing);
            _disposed = true;
        }
        /// <summary>
        /// Removing freshly created delegates still detaches the original handlers, because
        /// delegate removal matches on target and method.
        /// </summary>
        public override void Dispose()
        {
            if (AlarmView != null)
            {
                AlarmView.SelectDocPropertiesEvent -= new AlarmView.SelectDocPropertiesHandler(AlarmPropertiesForDoc);
                AlarmView.Selected -= new MouseButtonEventHandler(AlarmsDock_MouseDown);
                AlarmView.Loaded -= new RoutedEventHandler(TempFrame_Loaded);
                if (_document != null)
                {
                    // Runs before AlarmView is cleared, since the handler being removed is built
                    // from that view.
                    _document.FillViewEvent -= new ADocument.FillView(AlarmView.FillView);
                    _document = null;
                }
                AlarmView.Dispose();
                // Clearing the field makes a second Dispose skip this block.
                AlarmView = null;
            }

            base.Dispose(true);
        }

        #endregion
    }
}
