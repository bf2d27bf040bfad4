// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): one change of a document: at Offset,
// RemovedText was replaced by InsertedText.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText ?? string.Empty;
            InsertedText = insertedText ?? string.Empty;
        }

        public int Offset { get; }

        public string RemovedText { get; }

        public string InsertedText { get; }

        public int RemovalLength
        {
            get { return RemovedText.Length; }
        }

        public int InsertionLength
        {
            get { return InsertedText.Length; }
        }

        /// <summary>
        /// Where an offset of the text before the change is after it: offsets past the removed
        /// text move by the change of length, offsets inside it go to the end of the inserted
        /// text, like an offset at the change itself.
        /// </summary>
        public int GetNewOffset(int offset)
        {
            if (offset < Offset)
                return offset;
            if (offset > Offset && offset >= Offset + RemovalLength)
                return offset + InsertionLength - RemovalLength;
            return Offset + InsertionLength;
        }
    }
}
