/*
 * Supplies the editor framework with new, empty tag group documents and reports their type.
 */
using System;
using Editors;
using TagsGroupEditor;

namespace DocumentFactories
{
    internal class TagsGroupDocumentFactory : IDocumentFactory
    {
        IDocument IDocumentFactory.Create() => new TagsGroupDocument();

        public Type DocumentType => typeof (TagsGroupDocument);
    }
}
