// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): text that a regular expression
// matches is shown in a colour.
using System.Text.RegularExpressions;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingRule
    {
        public Regex Regex { get; set; }

        public HighlightingColor Color { get; set; }

        public override string ToString()
        {
            return "[HighlightingRule " + Regex + "]";
        }
    }
}
