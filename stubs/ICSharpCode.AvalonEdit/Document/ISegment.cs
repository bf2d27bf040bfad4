// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): a range of a document, and a plain
// segment that holds one.
namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }

        int Length { get; }

        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public TextSegment()
        {
        }

        public TextSegment(int offset, int length)
        {
            StartOffset = offset;
            Length = length;
        }

        public int StartOffset { get; set; }

        public int Length { get; set; }

        public int EndOffset
        {
            get { return StartOffset + Length; }
            set { Length = value - StartOffset; }
        }

        int ISegment.Offset
        {
            get { return StartOffset; }
        }
    }
}
