/*
 * Builds graphics views for the editor framework. Each Create method makes a GraphicsDock,
 * read-only if asked, and passes it the document cast with as to GDocument, which is null when the
 * document is of another type.
 */
using System;
using System.Windows;
using Editors;
using Graphics.DockableWindows;

namespace GraphicsEditors
{
    class GraphicsViewFactory: IViewFactory
    {
        public IView Create(ref IDocument a)
        {
            GraphicsDock view = new GraphicsDock();
            view.CreateView(a as Graphics.GDocument);
            return view;
        }

        public IView CreateDocked(ref IDocument a, bool readOnly)
        {
            GraphicsDock view = new GraphicsDock(readOnly);
            view.CreateView(a as Graphics.GDocument);
            return view;
        }

        public Type ViewType
        {
            get { return typeof(Graphics.GView); }
        }
    }
}
