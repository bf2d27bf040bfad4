/*
 * Lets the editor framework create empty TDocument instances and learn that TDocument is the type
 * it produces.
 */
using WPFHelpers;
using TagsEditor;

namespace DocumentFactories
{
    internal class TagsDocumentFactory : Editors.IDocumentFactory
    {
        public Editors.IDocument Create()
        {
            return new TDocument();
        }

        public System.Type DocumentType { get { return typeof(TDocument); } }
    }
}
