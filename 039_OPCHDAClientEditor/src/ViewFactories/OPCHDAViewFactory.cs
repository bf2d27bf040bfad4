/*
 * Creates an OPCHDADock view for a document and reports OPCHDA_Contract as this factory's view
 * type.
 */
using System;
using Editors;
using OPCHDAClientEditor;
using OPCHDAClientEditor.DockableWindows;

namespace ViewFactories
{
    internal class OPCHDAViewFactory : IViewFactory
    {
        public IView Create(ref IDocument doc)
        {
            var view = new OPCHDADock();
            view.CreateView(doc as OPCHDADocument);
            // Cleared after CreateView, so the newly opened document counts as unmodified.
            doc.IsDirty = false;

            return view;
        }

        public Type ViewType
        {
            get { return typeof(OPCHDA_Contract); }
        }
    }
}
