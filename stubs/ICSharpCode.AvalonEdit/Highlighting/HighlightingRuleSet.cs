// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): the rules and spans that apply
// together.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingRuleSet
    {
        public string Name { get; set; }

        public IList<HighlightingSpan> Spans { get; } = new List<HighlightingSpan>();

        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();

        public override string ToString()
        {
            return "[HighlightingRuleSet " + Name + "]";
        }
    }
}
