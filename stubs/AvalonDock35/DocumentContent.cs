// Stands in for AvalonDock 1.x (AvalonDock35): a content shown only as a document, in the main
// document pane.
using System;
using System.ComponentModel;

namespace AvalonDock
{
    public class DocumentContent : ManagedContent
    {
        /// <summary>
        /// Raised with the document as sender before a document closes; a handler that throws stops
        /// the close.
        /// </summary>
        public static event EventHandler OnCloseDocument;

        public void Show()
        {
            if (Manager == null)
                throw new InvalidOperationException("The document has not been shown in a DockingManager yet.");
            Show(Manager);
        }

        public void Show(DockingManager manager)
        {
            manager.ShowAsDocument(this);
        }

        /// <summary>
        /// Takes the document out of the pane it is in, so it can be put in another pane's items.
        /// </summary>
        public DocumentContent ToPaneWithContent()
        {
            if (ContainerPane != null)
                ContainerPane.Detach(this);
            return this;
        }

        public override void Close()
        {
            DockingManager manager = Manager;
            bool wasActive = manager != null && IsActiveDocument;
            CancelEventArgs closing = new CancelEventArgs();
            if (wasActive)
            {
                manager.OnActiveDocumentClosing(closing);
                if (closing.Cancel)
                    return;
            }
            OnCloseDocument?.Invoke(this, EventArgs.Empty);
            Detach();
            if (wasActive)
                manager.OnActiveDocumentClosed();
        }
    }
}
