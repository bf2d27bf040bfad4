using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Editors;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using Microsoft.Win32;
using System.IO.Packaging;

namespace AvalonDock
{
    /// <summary>
    /// This is the core element of AvalonDock.
    /// </summary>
    public partial class DockingManager : ContentControl, IDisposable, INotifyPropertyChanged
    {
        #region EventHandlers

        /// <summary>
        /// Occurs when the active Documents closing starts.
        /// </summary>
        public event EventHandler<CancelEventArgs> DocumentClosing
        {
            add { documentClosing += value; }
            remove { documentClosing -= value; }
        }

        protected virtual void OnDocumentClosing(CancelEventArgs e)
        {
            // Once a listener has set Cancel, none of the remaining listeners are called.
            if (documentClosing != null && !e.Cancel)
                documentClosing(this, e);
        }

        /// <summary>
        /// Occurs when the active Documents closing is done.
        /// </summary>
        public event EventHandler DocumentClosed
        {
            add { documentClosed += value; }
            remove { documentClosed -= value; }
        }

        protected virtual void OnDocumentClosed()
        {
            if (documentClosed != null)
                documentClosed(this, EventArgs.Empty);
        }

        internal void RaiseDocumentClosing(CancelEventArgs a)
        {
            OnDocumentClosing(a);
        }

        internal void RaiseDocumentClosed()
        {
            OnDocumentClosed();
        }

        /// <summary>
        /// Registers the handler which is called when a document has been selected.
        /// </summary>
        /// <param name="handler">
        /// The handler to register which is called when a document has been selected.
        /// </param>
        public void RegisterOnDocumentSelected(EventHandler handler)
        {
            // Any handler with the same method is removed first, so registering the same handler
            // twice still leaves one subscription. Matching is by method only, so a handler with
            // that method on a different target object is removed as well.
            if (documentSelected != null)
                UnregisterOnDocumentSelected(handler);

            OnDocumentSelected += handler;
        }

        /// <summary>
        /// Unregisters the handler which is called when a document has been selected.
        /// </summary>
        /// <param name="handler">
        /// The handler to unregister which is called when a document has been selected.
        /// </param>
        public void UnregisterOnDocumentSelected(EventHandler handler)
        {
            if (documentSelected != null)
            {
                Delegate[] propDelegates = documentSelected.GetInvocationList();
                foreach (var propDelegate in propDelegates)
                {
                    if (propDelegate.Method == handler.Method)
                    {
                        // Removing here does not disturb the loop, because it walks the array
                        // taken from GetInvocationList before any removal.
                        OnDocumentSelected -= (EventHandler)propDelegate;
                    }
                }

            }
        }

        #endregion

        #region InternalHandlers

        /// <summary>
        /// Sets the <see cref="ActiveContent"/> to a given <see cref="ManagedContent"/>.
        /// </summary>
        /// <param name="document">
        /// The <see cref="ManagedContent"/> to set as <see cref="ActiveContent"/>.
        /// </param>
        public void SelectDocument(ManagedContent document)
        {
            // The event fires only when the document is both the active document and the active
            // content; otherwise nothing changes.
            if (document.IsActiveDocument
                && document.IsActiveContent)
            {
                ActiveContent = document;

                if (documentSelected != null)
                    documentSelected(document, new EventArgs());
            }
        }
        public void SelectDocument(ManagedContent document, bool tabClicked)
        {
            // This is read before ActiveContent changes, and the event fires before the
            // assignment. Listeners therefore still see the previous ActiveContent and learn from
            // the flag whether the selection really changed.
            bool doFireOnDocumentSelectedEvent = ActiveContent != document;

            if (documentSelected != null)
                documentSelected(document, new BoolEventArgs(doFireOnDocumentSelectedEvent, tabClicked));

            ActiveContent = document;
        }

        #endregion

        #region DockManager/FloatingWindow Delegates

        /// <summary>
        /// A change and an update to the documents both rebuild the document pane area the same
        /// way.
        /// </summary>
        private void HandleDocumentsChanged(object s, EventArgs a)
        {
            UpdateDocumentPaneArea();
        }

        private void HandleDocumentsUpdated(object s, EventArgs a)
        {
            UpdateDocumentPaneArea();
        }

        /// <summary>
        /// Hides the given dockable content.
        /// </summary>
        /// <param name="a">content to hide</param>
        private void HideDockableContent(DockableContent a)
        {
            Hide(a);
        }

        private void UpdateDocumentView(DockableContent a)
        {
            // Visible content is always updated. Hidden content is updated only if it is an IView
            // whose Document is null or an AbstractDocument.
            if (a.State == DockableContentState.Hidden)
            {
                Editors.IView lb_View = a as Editors.IView;
                if (lb_View == null)
                    return;
                if (lb_View.Document != null && !(lb_View.Document is AbstractDocument))
                    return;
            }
            DockableContents.Update(a);
        }

        #endregion

        #region Public Properties

        private void AddDocument(DocumentContent document)
        {
            Documents.Move(document);
        }

        private void AddDocumentToMainPane(DocumentContent document)
        {
            MainDocumentPane.Items.Add(document.ToPaneWithContent());
        }

        #endregion

        #region DockManger utility
        private void AddDockableContent(DockableContent dockable)
        {
            // Hidden dockables are not moved into DockableContents.
            if (dockable.State == DockableContentState.Hidden)
                return;

            DockableContents.Move(dockable);
        }

        /// <summary>
        /// Applies the manager's flow direction to a floating window
        /// </summary>
        /// <param name="floatingWindow">floating window to update</param>
        private void SetFloatingWindowFlowDirection(FloatingWindow floatingWindow)
        {

            floatingWindow.FlowDirection = FlowDirection;
        }

        private bool IsDocumentOutsideManager(DocumentContent document)
        {
            // Content with no container pane counts as outside this manager.
            if (document.ContainerPane == null)
                return true;

            return document.ContainerPane.GetManager() != this;
        }

        private bool IsDockableOutsideManager(DockableContent dockable)
        {
            if (dockable.ContainerPane == null)
                return true;

            return dockable.ContainerPane.GetManager() != this;
        }

        #endregion
    }
}
