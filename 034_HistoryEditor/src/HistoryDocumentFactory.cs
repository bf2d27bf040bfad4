/*
 * Supplies new HistoryDocument instances through IDocumentFactory, each Create call constructing a
 * separate one.
 */
using System;
using Editors;

namespace HistoryEditor
{
    public class HistoryDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new HistoryDocument();
        }

        /// <summary>
        /// Must stay in step with the type Create constructs.
        /// </summary>
        public Type DocumentType
        {
            get
            {
                return typeof(HistoryDocument);
            }
        }
    }
}
