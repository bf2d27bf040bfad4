using Editors;

namespace FunctionLibrary
{
    /// <summary>
    /// Factory for FunctionLibraryDocument.
    /// </summary>    
    public class FunctionLibraryDocumentFactory : IDocumentFactory
    {
        #region IDocumentFactory implementation
        /// <summary>
        /// Creates an instance of FunctionLibraryDocument.
        /// </summary>
        /// <returns>The new instance.</returns>
        public IDocument Create()
        {
            // Each call returns a new, unshared document, and DocumentType below must report this
            // same type.
            return new FunctionLibraryDocument();
        }

        /// <summary>
        /// Type of the IDocumet.
        /// </summary>
        public System.Type DocumentType { get { return typeof(FunctionLibraryDocument); } }

        #endregion
    }
}
