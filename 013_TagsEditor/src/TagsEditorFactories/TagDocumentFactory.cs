/*
 * Lets the editor framework create empty TDocument instances through IDocumentFactory and reports
 * TDocument as the type it produces.
 */
using System;
using Editors;
using TagsEditor;

namespace TagsEditorFactories
{
    class TagDocumentFactory : IDocumentFactory
    {
        #region IDocumentFactory Members

        public IDocument Create()
        {
            return new TDocument();
        }

        public Type DocumentType
        {
            get { return typeof(TDocument); }
        }

        #endregion
    }
}
