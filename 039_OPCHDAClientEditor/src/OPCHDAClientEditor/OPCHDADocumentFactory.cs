/*
 * Factory that the editor uses to make blank OPC HDA documents and to report the runtime type of
 * those documents.
 */
using System;
using Editors;

namespace OPCHDAClientEditor
{
    public class OPCHDADocumentFactory : Editors.IDocumentFactory
    {
        #region IDocumentFactory Members

        public IDocument Create()
        {
            return new OPCHDADocument();
        }

        public Type DocumentType
        {
            get { return typeof(OPCHDADocument); }
        }

        #endregion
    }
}
