/*
 * Implements the editor framework's document factory by creating TunDocument instances and
 * reporting that type.
 */
using System;

using ConfigSuite;

using System.IO;


namespace TunnelingEditor
{
    public class TunDocumentFactory : Editors.IDocumentFactory
    {
        /// <summary>
        /// Explicit implementation, so Create is only reachable through an IDocumentFactory
        /// reference.
        /// </summary>
        Editors.IDocument Editors.IDocumentFactory.Create()
        {
            return new TunDocument();
        }

        public Type DocumentType
        {
            get { return typeof(TunDocument); }
        }
    }
}
