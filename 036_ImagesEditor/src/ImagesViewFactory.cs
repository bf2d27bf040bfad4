using System;
using Editors;
using ImagesEditor.DockableWindows;

namespace ImagesEditor
{
    /// <summary>
    /// Makes the view of an images document: the dock that holds its ImagesView. The studio opens it
    /// through ImagesEditor.CreateView (ImageEditorLauncher, the studio tree) and finds it again as an
    /// ImagesDock.
    /// </summary>
    public class ImagesViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document)
        {
            return new ImagesDock().CreateView(document as ImagesDocument);
        }

        public Type ViewType
        {
            get { return typeof(ImagesDock); }
        }
    }
}
