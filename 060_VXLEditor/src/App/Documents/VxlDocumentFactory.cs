/*
 * Creates a new VXLDocument on each call and reports VXLDocument as the document type it produces.
 */
using System;
using Editors;
using VXLEditor;

namespace App.Documents
{
    internal class VxlDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new VXLDocument();
        }
        public Type DocumentType => typeof(VXLDocument);
    }
}
