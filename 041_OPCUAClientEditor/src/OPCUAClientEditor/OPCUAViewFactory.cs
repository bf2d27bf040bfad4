using System;
using Editors;
using OPCUAClientEditor.DockableWindows;

namespace OPCUAClientEditor
{
    /// <summary>
    /// Makes the docked view of an OPC UA client document (the editor's IViewFactory, written as
    /// the other communication editors' factories are).
    /// </summary>
    public class OPCUAViewFactory : IViewFactory
    {
        public IView Create(ref IDocument doc)
        {
            var view = new OPCUADock();
            view.CreateView(doc as OPCUADocument);
            // Opening a document is no edit: the view's setup leaves it clean.
            doc.IsDirty = false;
            return view;
        }

        public Type ViewType => typeof(OPCUADock);
    }
}
