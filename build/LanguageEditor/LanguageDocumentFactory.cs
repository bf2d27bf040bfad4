/*
 * Lets the editor framework create empty LanguageDocument instances and learn the document type it
 * produces.
 */
using System;
using Editors;

namespace LanguageEditor
{
    public class LanguageDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new LanguageDocument();
        }

        public Type DocumentType
        {
            get { return typeof(LanguageDocument); }
        }
    }
}
