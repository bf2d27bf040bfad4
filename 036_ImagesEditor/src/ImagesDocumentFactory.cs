/*
 * Supplies the editor with new ImagesDocument instances and reports ImagesDocument as the document
 * type it produces.
 */
using Editors;
using System;
namespace ImagesEditor
{
    public class ImagesDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new ImagesDocument();
        }
        public Type DocumentType
        {
            get { return typeof(ImagesDocument); }
        }
    }
}
