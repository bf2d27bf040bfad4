// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): one line of a document, with its
// place and the length of its line break.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class DocumentLine : ISegment
    {
        private readonly TextDocument document;

        internal DocumentLine(TextDocument document, int lineNumber, int offset, int length, int delimiterLength)
        {
            this.document = document;
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
            DelimiterLength = delimiterLength;
        }

        /// <summary>
        /// The number of the line, counted from 1.
        /// </summary>
        public int LineNumber { get; }

        public int Offset { get; }

        /// <summary>
        /// The length of the line without its line break.
        /// </summary>
        public int Length { get; }

        public int EndOffset
        {
            get { return Offset + Length; }
        }

        public int DelimiterLength { get; }

        public int TotalLength
        {
            get { return Length + DelimiterLength; }
        }

        public DocumentLine NextLine
        {
            get { return LineNumber < document.LineCount ? document.GetLineByNumber(LineNumber + 1) : null; }
        }

        public DocumentLine PreviousLine
        {
            get { return LineNumber > 1 ? document.GetLineByNumber(LineNumber - 1) : null; }
        }

        public override string ToString()
        {
            return "[DocumentLine " + LineNumber + " Offset=" + Offset + " Length=" + Length + "]";
        }
    }
}
