/*
 * Creates new, empty ADocument instances and reports ADocument as the type it produces.
 */
using Editors;
using System;

namespace AlarmsEditor
{
    public class ADocumentFactory : IDocumentFactory
    {
        /// <summary>
        /// Because this is an explicit implementation, Create can only be called through an
        /// IDocumentFactory reference.
        /// </summary>
        IDocument IDocumentFactory.Create()
        {
            return new ADocument();
        }
        public Type DocumentType
        {
            get { return typeof(ADocument); }

        }
    }
}
