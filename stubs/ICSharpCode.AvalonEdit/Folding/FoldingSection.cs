// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Folding): a folding kept by a folding manager.
namespace ICSharpCode.AvalonEdit.Folding
{
    /// <summary>
    /// Only stored here; AvalonEdit collapses the section's lines in the text view when it is set.
    /// </summary>
    public sealed class FoldingSection
    {
        internal FoldingSection(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; internal set; }

        public int EndOffset { get; internal set; }

        public int Length
        {
            get { return EndOffset - StartOffset; }
        }

        public string Title { get; set; }

        public bool IsFolded { get; set; }

        public object Tag { get; set; }
    }
}
