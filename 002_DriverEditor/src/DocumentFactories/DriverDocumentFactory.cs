/*
 * Produces new, empty DriverDocument instances through the IDocumentFactory interface and reports
 * DriverDocument as the document type it creates.
 */
using System;
using DriverEditor;
using Editors;

namespace DocumentFactories
{
    internal class DriverDocumentFactory : IDocumentFactory
    {
        #region Public Properties

        public Type DocumentType { get { return typeof(DriverDocument); } }

        #endregion Public Properties

        #region Public Methods

        public IDocument Create()
        {
            return new DriverDocument();
        }

        #endregion Public Methods
    }
}
