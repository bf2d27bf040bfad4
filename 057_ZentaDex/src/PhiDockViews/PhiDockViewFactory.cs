/*
 * Creates ZentaDexDock views for documents and reports ZentaDexDock as its view type.
 */
using System;
using Editors;
using ZentaDex;
using ZentaDex.DockableWindows;

namespace PhiDockViews;

internal class PhiDockViewFactory : IViewFactory
{
    public IView Create(ref IDocument document)
    {
        ZentaDexDock pHIDockingView = new ZentaDexDock();
        // A document of any other type reaches CreateView as null.
        pHIDockingView.CreateView(document as PHIFunctionLibraryDocument);
        return pHIDockingView;
    }

    public Type ViewType => typeof(ZentaDexDock);
}
