using System;
using Editors;
using ScriptEditor.DockableWindows;

namespace ScriptEditor
{
    /// <summary>
    /// Makes the view of a service document: the dock that holds its script view (SView).
    /// </summary>
    public class SViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document)
        {
            return new ScriptDock().CreateView(document as SDocument);
        }

        public Type ViewType
        {
            get { return typeof(ScriptDock); }
        }
    }
}
