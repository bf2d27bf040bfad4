using System;
using Editors;

namespace DockViewFactories
{
    /// <summary>
    /// Builds tag editor views hosted in a dockable window.
    /// </summary>
    internal class DockViewFactory : IViewFactory
    {
        #region Interface
        /// <summary>
        /// Creates a view and assigns a document
        /// </summary>
        public IView Create(ref IDocument Document)
        {
            // The document must be a TDocument; any other type throws InvalidCastException.
            return (new TagsEditor.DockableWindow.TDock().CreateView((TagsEditor.TDocument)Document));
        }

        /// <summary>
        /// Type of the editor
        /// </summary>
        public Type ViewType => typeof(TagsEditor.DockableWindow.TDock);

        #endregion
    }
}
