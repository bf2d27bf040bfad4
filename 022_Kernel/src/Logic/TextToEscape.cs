namespace Kernel.Logic
{
    /// <summary>
    /// A piece of text taken out of a source line before parsing (quoted text, extended ASCII
    /// characters) and put back at the same place afterwards (LogicalHelper.CleanQuotes /
    /// NormalizeQuotes).
    /// </summary>
    public class TextToEscape
    {
        public int lineIndex;

        public int charPositionInLine;

        public string text;
    }
}
