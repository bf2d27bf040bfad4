/*
 * Builds a new report document each time it is asked, and reports that document type.
 */
using Editors;
using System;

namespace ReportEditor
{
    public class ReportDocumentFactory :IDocumentFactory 
    {
        #region IDocumentFactory Members

        /// <summary>
        /// This is an explicit implementation, so it can be called only through an IDocumentFactory
        /// reference.
        /// </summary>
        IDocument IDocumentFactory.Create()
        {
            return new ReportDocument();
        }

        public Type DocumentType { get { return typeof(ReportDocument); } }
        #endregion
    }
}
