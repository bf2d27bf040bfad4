using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Folding
{
    /// <summary>
    /// Folds the script editors' code at braces: each "{" and its matching "}" that are on
    /// different lines make one folding. Braces inside string or character literals and comments
    /// are not counted.
    /// </summary>
    public class PHIBraceFoldingStrategy : AbstractFoldingStrategy
    {
        public char OpeningBrace { get; set; } = '{';

        public char ClosingBrace { get; set; } = '}';

        public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            firstErrorOffset = -1;
            return CreateNewFoldings(document.Text);
        }

        /// <summary>
        /// The foldings of the text, sorted by their start offset.
        /// </summary>
        public List<NewFolding> CreateNewFoldings(string text)
        {
            var foldings = new List<NewFolding>();
            var openings = new Stack<int>();
            int lastNewLine = 0;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';
                if (c == '/' && next == '/')
                {
                    while (i < text.Length && text[i] != '\n')
                        i++;
                    continue;
                }
                if (c == '/' && next == '*')
                {
                    int end = text.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 2;
                    continue;
                }
                if (c == '"' || c == '\'')
                {
                    i++;
                    while (i < text.Length && text[i] != c && text[i] != '\n')
                        i += text[i] == '\\' ? 2 : 1;
                    i++;
                    continue;
                }
                if (c == '\n' || c == '\r')
                    lastNewLine = i;
                else if (c == OpeningBrace)
                    openings.Push(i);
                else if (c == ClosingBrace && openings.Count > 0)
                {
                    int start = openings.Pop();
                    // Only braces on different lines fold.
                    if (start < lastNewLine)
                        foldings.Add(new NewFolding(start, i + 1));
                }
                i++;
            }
            foldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            return foldings;
        }
    }
}
