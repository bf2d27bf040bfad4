/*
 * A dockable panel that hosts one HistoryView and passes view, undo/redo, highlight and property
 * calls through to it. CreateView must run first, since most members use the hosted view directly.
 * Selecting the dock raises this dock's Selected event with the view's property container, then
 * the static GotFocusEvent, which is shared by every HistoryDock. Disposing releases the hosted
 * view and clears the reference.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Editors;

namespace HistoryEditor.DockableContent
{
    /// <summary>
    /// GUI element used to present Editor pages in th main window
    /// </summary>
    public partial class HistoryDock : AvalonDock.DockableContent, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// The single hosted view: set by CreateView or the HistoryView setter, and cleared by
        /// Dispose().
        /// </summary>
        private HistoryView tpHistory;

        /// <summary>
        /// Event triggered when any of the editors in this view gets the focus
        /// </summary>
        public static event GotFocusHandler GotFocusEvent;






        /// <summary>
        /// Explicit Constructor
        /// </summary>
        public HistoryDock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning view to the corresponding document
        /// </summary>
        /// <param name="oDocument">The document the elements will belong to</param>
        public IView CreateView(HistoryDocument oDocument)
        {
            tpHistory = new HistoryView(oDocument);
            gridHistory.Children.Add(tpHistory);
            // Lets the document push its content into the view whenever it raises FillViewEvent.
            oDocument.FillViewEvent += tpHistory.FillView;
            // Returns the dock itself, not the inner view, so callers work through the dock.
            return this;
        }

        public HistoryView HistoryView
        {
            get
            {
                return tpHistory;
            }
            set
            {
                // Only replaces the reference; the new view is not added to the grid or subscribed
                // to the document's events.
                tpHistory = value;
            }
        }

        #region IView Members

        public System.Windows.FrameworkElement Container
        {
            get { return this; }
        }


        public IDocument Document
        {
            get
            {
                HistoryView otpHistory = tpHistory;
                // Document is the one member that tolerates a missing view, returning null before
                // CreateView or after Dispose.
                if (otpHistory == null)
                {
                    return null;
                }
                return otpHistory.Document;
            }
            set
            {
                // The "as" cast turns any document that is not a HistoryDocument into null, which
                // is then assigned.
                tpHistory.Document = value as HistoryDocument;
            }
        }


        public void UpdateData()
        {
            tpHistory.UpdateData();
        }

        /// <summary>
        /// "new" hides the inherited UpdateView; this version refreshes the view's connection items
        /// instead.
        /// </summary>
        public new void UpdateView()
        {
            tpHistory.UpdateConnectionItems();
        }

        public void MenuCommand(string cmd)
        {
            tpHistory.MenuCommand(cmd);
        }

        #endregion

        #region IUndo Members

        public int UndoCount
        {
            get { return tpHistory.UndoCount; }
        }

        public int RedoCount
        {
            get { return tpHistory.RedoCount; }
        }

        public void Undo()
        {
            tpHistory.Undo();
        }

        public void Redo()
        {
            tpHistory.Redo();
        }

        #endregion

        #region ILinkableView Members

        public void Highlight(Kernel.Messages.EditorReference reference)
        {
            tpHistory.Highlight(reference);
        }

        public event EventHandler Saved;

        public Kernel.Messages.EditorReference LateHighlight
        {
            get
            {
                return tpHistory.LateHighlight;
            }
            set
            {
                tpHistory.LateHighlight = value;
            }
        }

        #endregion

        #region ISelectable Members

        public void OnSelected()
        {
            // With no Selected subscriber the method returns here, so GotFocusEvent is not raised
            // either.
            if (Selected == null)
            {
                return;
            }
            // The property container is passed as the sender and the mouse arguments as null.
            Selected(getPropertyForDoc(), null);
            if (GotFocusEvent != null)
            {
                GotFocusEvent(tpHistory);
            }
        }

        /// <summary>
        /// The event arguments are ignored.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            OnSelected();
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return tpHistory.getPropertyForDoc();    
        }
        public event MouseButtonEventHandler Selected;

        #endregion

        /// <summary>
        /// Save event callback
        /// </summary>
        public void onSaved(object sender, EventArgs args)
        {
            if (Saved != null)
            {
                // Re-raises the save notification with this dock as the sender.
                Saved(this, args);
            }
        }

        #region IDisposable Members

        private bool _disposed = false;


        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    this.Dispose();
                }
                base.Dispose(disposing);
            }
            // Set after either branch, so a second call skips the whole body.
            _disposed = true;
        }


        public override void Dispose()
        {
            // The null check plus clearing the field means a repeated Dispose() does not dispose
            // the view twice.
            if (tpHistory != null)
            {
                tpHistory.Dispose();
                tpHistory = null;
            }
            base.Dispose(true);
        }

        #endregion
    }
}
