/*
 * Builds GraphicsDock windows as views for graphics documents and reports GView as the view type.
 */
namespace GraphicsEditors
{
    using Editors;

    internal class GraphicsViewFactory : IViewFactory
    {
        public Editors.IView Create(ref Editors.IDocument document)
        {
            Graphics.DockableWindows.GraphicsDock window = new Graphics.DockableWindows.GraphicsDock();
            // The as-cast gives null instead of throwing when the document is not a GDocument.
            window.CreateView(document as Graphics.GDocument);

            return window;
        }

        public Editors.IView CreateDocked(ref Editors.IDocument document, bool createView)
        {
            // createView goes only to the constructor; CreateView is still called afterwards.
            Graphics.DockableWindows.GraphicsDock window = new Graphics.DockableWindows.GraphicsDock(createView);
            window.CreateView(document as Graphics.GDocument);

            return window;
        }

        public System.Type ViewType
        {
            get
            {
                return typeof(Graphics.GView);
            }
        }
    }
}
