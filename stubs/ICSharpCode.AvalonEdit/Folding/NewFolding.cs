// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Folding): a folding that a folding strategy
// found, to be handed to FoldingManager.UpdateFoldings.
namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding()
        {
        }

        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        /// <summary>
        /// The text shown for the folding when it is folded.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether a folding that is new starts folded.
        /// </summary>
        public bool DefaultClosed { get; set; }

        public bool IsDefinition { get; set; }
    }
}
