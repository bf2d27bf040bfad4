using System.Windows.Controls;

namespace TunnelingEditor
{
    /// <summary>
    /// Members of the view its pieces call and none declares.
    /// </summary>
    public partial class TunView : ScrollViewer
    {
        /// <summary>
        /// Raised when the view is clicked, so its dock shows the document's properties.
        /// </summary>
        public delegate void SelectDocPropertiesHandler();

        /// <summary>
        /// Brings the rows up to date once the document's items are in the view (after the view is
        /// built, the rows left to load are loaded, an undo or redo, a removal): numbers them,
        /// hooks the duplicate check on each one and keeps one blank row at the end for a new link.
        /// Like the document's Filter, this leaves the document as dirty as it was.
        /// </summary>
        private void Rebuild(bool addArray)
        {
            bool isDirty = Settings.IsDirty;
            AssignItemRows();
            foreach (TunItem item in Settings.Items)
            {
                HookExpressionBoxes(item);
            }
            NewItemAdd(addArray);
            Settings.IsDirty = isDirty;
        }

        private void HandleUpdate(bool addArray)
        {
            Rebuild(addArray);
        }

        private void UpdateInfo(bool addArray)
        {
            Rebuild(addArray);
        }

        /// <summary>
        /// Leaves the document and its items, so they no longer call back into the view.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || tunDocument == null)
            {
                return;
            }
            PreviewMouseDown -= OnPreviewMouseDown;
            tunDocument.UnregisterOnPropertyChanging(DocPropertyChanging);
            if (tunDocument.Items != null)
            {
                foreach (TunItem item in tunDocument.Items)
                {
                    item.UnregisterOnCanConfigureDirection(CanConfigureDirection);
                }
            }
            undoHistory.Clear();
        }
    }
}
