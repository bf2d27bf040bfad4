// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): a stretch of text from a start
// expression to an end expression (a comment, a string), shown in a colour, with its own rules.
using System.Text.RegularExpressions;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingSpan
    {
        public Regex StartExpression { get; set; }

        public Regex EndExpression { get; set; }

        public HighlightingColor SpanColor { get; set; }

        public HighlightingRuleSet RuleSet { get; set; }

        public override string ToString()
        {
            return "[HighlightingSpan " + StartExpression + " " + EndExpression + "]";
        }
    }
}
