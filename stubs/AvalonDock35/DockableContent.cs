// Stands in for AvalonDock 1.x (AvalonDock35): a content that can be docked on a side of the
// manager, shown as a document, floated, auto-hidden or hidden.
using System;

namespace AvalonDock
{
    public class DockableContent : ManagedContent
    {
        public delegate void DockStateChanged(DockableContent content, DockableContentState state);

        /// <summary>
        /// Raised for every dockable content whose State changes.
        /// </summary>
        public static event DockStateChanged DockStateChangedEvent;

        /// <summary>
        /// Raised with the content as sender before a dockable content closes; a handler that throws
        /// stops the close.
        /// </summary>
        public static event EventHandler OnCloseDocument;

        private DockableContentState state = DockableContentState.None;

        public DockableContentState State
        {
            get { return state; }
            internal set
            {
                if (state == value)
                    return;
                state = value;
                DockStateChangedEvent?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The anchor of the pane it was last docked in, used when it is shown again.
        /// </summary>
        internal AnchorStyle LastAnchor = AnchorStyle.None;

        public void Show()
        {
            Show(ManagerOrThrow());
        }

        /// <summary>
        /// Shows the content in the manager where it was last placed; the first time, in the main
        /// document pane.
        /// </summary>
        public void Show(DockingManager manager)
        {
            manager.Show(this);
        }

        public void Show(AnchorStyle anchor)
        {
            Show(ManagerOrThrow(), anchor);
        }

        public void Show(DockingManager manager, AnchorStyle anchor)
        {
            manager.Show(this, anchor);
        }

        public void ShowAsDocument()
        {
            ShowAsDocument(ManagerOrThrow());
        }

        public void ShowAsDocument(DockingManager manager)
        {
            manager.ShowAsDocument(this);
        }

        /// <summary>
        /// Hides the content; it stays in the manager's DockableContents and Show brings it back.
        /// </summary>
        public void Hide()
        {
            ManagerOrThrow().Hide(this);
        }

        public override void Close()
        {
            OnCloseDocument?.Invoke(this, EventArgs.Empty);
            Detach();
            State = DockableContentState.None;
        }

        private DockingManager ManagerOrThrow()
        {
            if (Manager == null)
                throw new InvalidOperationException("The content has not been shown in a DockingManager yet.");
            return Manager;
        }
    }
}
