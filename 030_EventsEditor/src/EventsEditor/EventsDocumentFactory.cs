/*
 * Builds a new, empty EventsDocument on each Create call and exposes EventsDocument as its
 * DocumentType.
 */
using System;
using Editors;

namespace EventsEditor
{
    public class EventsDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new EventsDocument();
        }

        public Type DocumentType => typeof(EventsDocument);
    }
}
