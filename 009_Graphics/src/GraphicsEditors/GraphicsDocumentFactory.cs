namespace GraphicsEditors
{
    using Editors;

    /// <summary>
    /// Makes the documents of the screen editor (GEditor): a screen, or a user object for the user
    /// objects' editor. Declared nowhere in the first commit; written from GEditor's use of it.
    /// </summary>
    internal class GraphicsDocumentFactory : IDocumentFactory
    {
        private readonly bool isUserObject;

        public GraphicsDocumentFactory(bool isUserObject)
        {
            this.isUserObject = isUserObject;
        }

        public IDocument Create()
        {
            return new Graphics.GDocument(isUserObject);
        }

        public System.Type DocumentType
        {
            get { return typeof(Graphics.GDocument); }
        }
    }
}
