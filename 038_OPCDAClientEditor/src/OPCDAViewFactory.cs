using System;
using Editors;
using OPCDAClientEditor.DockableWindows;

namespace OPCDAClientEditor
{
    /// <summary>
    /// Makes the docked view of an OPC DA client document (the editor's IViewFactory, written as
    /// the other communication editors' factories are).
    /// </summary>
    public class OPCDAViewFactory : IViewFactory
    {
        public IView Create(ref IDocument doc)
        {
            var view = new OPCDock();
            view.CreateView(doc as OPCDADocument);
            // Opening a document is no edit: the view's setup leaves it clean.
            doc.IsDirty = false;
            return view;
        }

        public Type ViewType => typeof(OPCDock);
    }
}
