using System.IO;
using Editors;

namespace Suite
{
    /// <summary>
    /// The members of IViewContainer that the project and logical trees call (open a document in the editor the tree
    /// node names, delete a document) and no piece of Main held, written from those callers.
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// OpenView(path) with the editor given by the caller (a folder document, a device, the symbol library) instead
        /// of the one registered for the extension: an open view is brought to the front and null is returned.
        /// </summary>
        public IView OpenView(string path, IEditor editor)
        {
            IView view = IsViewOpened(path);
            if (view != null)
            {
                Activate(view);
                return null;
            }

            view = editor?.CreateView(path);
            if (view != null)
                Add(view);
            return view;
        }

        /// <summary>
        /// "Open" on a project tree node that is no document (an editor or a folder, StudioTreeView.OpenProjectEvent):
        /// the node's document (a device's channel) is opened or created with its editor and shown.
        /// </summary>
        private void MyTree_FileSelected(object sender, System.Windows.RoutedEventArgs args)
        {
            Suite.Controls.StudioTreeNode node = MyTree.SelectedItem as Suite.Controls.StudioTreeNode;
            IDocument document = node?.OpenDocument();
            if (document != null)
                OpenView(document.Path, document.Editor ?? node.Editor);
        }

        /// <summary>
        /// Closes the document's view (false when its document refuses to close) and deletes the document: the
        /// editor clears what points at it (AbstractEditor.DeleteDocument), then the file goes.
        /// </summary>
        public bool DeleteViewDocument(string path)
        {
            // A docked view is closed as its tab is (OnDocumentClosing closes the document, asking first for a dirty
            // one; a cancel there throws to the caller); another view's document is closed directly.
            IView view = IsViewOpened(path);
            if (view is AvalonDock.ManagedContent content)
                content.Close();
            else if (view?.Document != null && !view.Document.Close())
                return false;

            IEditor editor;
            if (Editors.TryGetValue(Path.GetExtension(path).ToUpper(), out editor))
                (editor as AbstractEditor)?.DeleteDocument(path);
            if (File.Exists(path))
                File.Delete(path);
            return true;
        }
    }
}
