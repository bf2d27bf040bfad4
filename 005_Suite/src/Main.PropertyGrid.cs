using System.IO;
using ImagesEditor.DockableWindows;
using Kernel.Helpers;

namespace Suite
{
    public partial class Main
    {
        /// <summary>
        /// An image was written to the images folder (the property grid's symbol download, PropertyGrid.SymbolButtons.cs): the open
        /// images editor of that folder lists it.
        /// </summary>
        public void RefreshImages()
        {
            ImagesDock dock = IsViewOpened(Path.Combine(Paths.ImagesPath, "Images.img")) as ImagesDock;
            if (dock != null)
                dock.RefreshImages();
        }
    }
}
