/*
 * Creates tag views: each Create builds a new TDock and returns the view it makes for the
 * document, which must be a TDocument or the cast throws.
 */
using System;
using Editors;
using TagsEditor;
using TagsEditor.DockableWindow;

namespace ViewFactories;

internal class TagViewFactory : IViewFactory
{
    public IView Create(ref IDocument document)
    {
        TDock dock = new TDock();
        return dock.CreateView((TDocument)document);
    }

    public Type ViewType
    {
        get { return typeof(TView); }
    }
}
