// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): a syntax definition (its main
// rule set, named rule sets and named colours), and what resolves one definition's references to
// another by name.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }

        HighlightingRuleSet MainRuleSet { get; }

        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }

        HighlightingRuleSet GetNamedRuleSet(string name);

        HighlightingColor GetNamedColor(string name);
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }
}
