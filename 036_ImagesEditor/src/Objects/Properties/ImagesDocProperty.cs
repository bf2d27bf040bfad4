using AvalonDock;

namespace ImagesEditor.Objects.Properties
{
    /// <summary>
    /// The images document in the property grid (ImagesView.getPropertyForDoc): its name, path and
    /// editor, as every document shows them.
    /// </summary>
    public class ImagesDocProperty : GenericDocProperty
    {
        public ImagesDocProperty(ImagesDocument doc) : base(doc)
        {
        }
    }
}
