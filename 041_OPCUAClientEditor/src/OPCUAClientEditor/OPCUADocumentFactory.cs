using System;
using Editors;

namespace OPCUAClientEditor
{
    /// <summary>
    /// A factory for creating OPC UA document instances.
    /// </summary>
    public class OPCUADocumentFactory : IDocumentFactory
    {
        /// <summary>
        /// Create a new instance of OPC UA 
        /// </summary>
        /// <returns>Returns the created IDocument object</returns>
        public IDocument Create()
        { 
            // Each call yields a new, separate document.
            return new OPCUADocument();
        }

        /// <summary>
        /// Reports the same concrete type that Create returns, so the host can match this factory
        /// to OPCUADocument instances.
        /// </summary>
        public Type DocumentType => typeof(OPCUADocument);
    }
}
