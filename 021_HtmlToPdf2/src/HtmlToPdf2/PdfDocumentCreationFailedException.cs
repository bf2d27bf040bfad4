/*
 * Exception carrying only a message string, which the constructor passes unchanged to the base
 * Exception.
 */
using System;
using System.IO.Compression;

namespace HtmlToPdf2
{
    public sealed class PdfDocumentCreationFailedException : Exception
    {
        public PdfDocumentCreationFailedException(string error) : base(error)
        {
        }
    }
}
