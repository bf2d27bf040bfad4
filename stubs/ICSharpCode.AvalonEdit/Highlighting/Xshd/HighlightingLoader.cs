// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting.Xshd): reads a syntax definition
// from an .xshd file (the 2008 format: SyntaxDefinition with Color, RuleSet, Keywords, Rule and
// Span elements) into a highlighting definition.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>
        /// Reads the definition; colours and rule sets of other definitions ("Other/Name") are
        /// looked up through the resolver. A file that is not a syntax definition throws.
        /// </summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            XElement root = XDocument.Load(reader).Root;
            // Only the 2008 format is read here, its elements found by local name whatever their
            // namespace, and no schema check is made. AvalonEdit's loader picks the format by
            // namespace, reading any other as the older xshd format, and validates against the
            // schema.
            if (root == null || root.Name.LocalName != "SyntaxDefinition")
                throw new HighlightingDefinitionInvalidException("The file has no SyntaxDefinition element.");
            return new XshdDefinition(root, resolver);
        }

        private sealed class XshdDefinition : IHighlightingDefinition
        {
            private readonly IHighlightingDefinitionReferenceResolver resolver;
            private readonly Dictionary<string, HighlightingColor> colors = new Dictionary<string, HighlightingColor>();
            private readonly Dictionary<string, HighlightingRuleSet> ruleSets = new Dictionary<string, HighlightingRuleSet>();
            private readonly Dictionary<XElement, HighlightingRuleSet> ruleSetOfElement = new Dictionary<XElement, HighlightingRuleSet>();

            public XshdDefinition(XElement root, IHighlightingDefinitionReferenceResolver resolver)
            {
                this.resolver = resolver;
                Name = (string)root.Attribute("name");

                foreach (XElement color in root.Elements().Where(e => e.Name.LocalName == "Color"))
                {
                    HighlightingColor highlightingColor = ReadColor(color);
                    if (highlightingColor.Name != null)
                        colors[highlightingColor.Name] = highlightingColor;
                }

                // Rule sets are made first, then filled, so spans may name any of them.
                List<XElement> ruleSetElements = root.Descendants().Where(e => e.Name.LocalName == "RuleSet").ToList();
                foreach (XElement element in ruleSetElements)
                {
                    HighlightingRuleSet ruleSet = new HighlightingRuleSet { Name = (string)element.Attribute("name") };
                    ruleSetOfElement[element] = ruleSet;
                    if (ruleSet.Name != null)
                        ruleSets[ruleSet.Name] = ruleSet;
                    else if (element.Parent == root && MainRuleSet == null)
                        MainRuleSet = ruleSet;
                }
                foreach (XElement element in ruleSetElements)
                    FillRuleSet(ruleSetOfElement[element], element);

                if (MainRuleSet == null)
                    throw new HighlightingDefinitionInvalidException("The syntax definition has no main rule set.");
            }

            public string Name { get; }

            public HighlightingRuleSet MainRuleSet { get; }

            public IEnumerable<HighlightingColor> NamedHighlightingColors
            {
                get { return colors.Values; }
            }

            public HighlightingRuleSet GetNamedRuleSet(string name)
            {
                if (string.IsNullOrEmpty(name))
                    return MainRuleSet;
                HighlightingRuleSet ruleSet;
                return ruleSets.TryGetValue(name, out ruleSet) ? ruleSet : null;
            }

            public HighlightingColor GetNamedColor(string name)
            {
                HighlightingColor color;
                return name != null && colors.TryGetValue(name, out color) ? color : null;
            }

            private void FillRuleSet(HighlightingRuleSet ruleSet, XElement element)
            {
                RegexOptions options = (bool?)element.Attribute("ignoreCase") == true ? RegexOptions.IgnoreCase : RegexOptions.None;
                foreach (XElement child in element.Elements())
                {
                    // Other elements, Import among them, are passed over here; AvalonEdit adds the
                    // rules and spans of the imported rule set.
                    switch (child.Name.LocalName)
                    {
                        case "Keywords":
                            List<string> words = child.Elements().Where(e => e.Name.LocalName == "Word").Select(e => e.Value.Trim()).Where(w => w.Length > 0).ToList();
                            if (words.Count > 0)
                                ruleSet.Rules.Add(new HighlightingRule { Regex = CreateKeywordRegex(words, options), Color = ResolveColor(child) });
                            break;

                        case "Rule":
                            ruleSet.Rules.Add(new HighlightingRule { Regex = new Regex(child.Value.Trim(), options | RegexOptions.ExplicitCapture), Color = ResolveColor(child) });
                            break;

                        case "Span":
                            ruleSet.Spans.Add(ReadSpan(child, options));
                            break;
                    }
                }
            }

            private HighlightingSpan ReadSpan(XElement element, RegexOptions options)
            {
                string begin = (string)element.Attribute("begin") ?? (string)element.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin");
                string end = (string)element.Attribute("end") ?? (string)element.Elements().FirstOrDefault(e => e.Name.LocalName == "End");
                bool multiline = (bool?)element.Attribute("multiline") == true;

                HighlightingRuleSet nested;
                XElement nestedElement = element.Elements().FirstOrDefault(e => e.Name.LocalName == "RuleSet");
                if (nestedElement != null)
                    nested = ruleSetOfElement[nestedElement];
                else
                    nested = ResolveRuleSet((string)element.Attribute("ruleSet"));

                return new HighlightingSpan
                {
                    StartExpression = begin == null ? null : new Regex(begin, options | RegexOptions.ExplicitCapture),
                    // Without an end, a span ends with its line, unless it may go on over lines.
                    EndExpression = new Regex(end ?? (multiline ? "(?!)" : "$"), options | RegexOptions.ExplicitCapture),
                    SpanColor = ResolveColor(element),
                    RuleSet = nested
                };
            }

            private HighlightingColor ResolveColor(XElement element)
            {
                string name = (string)element.Attribute("color");
                if (name == null)
                {
                    // A colour may be written on the element itself instead of named.
                    return element.Attribute("foreground") != null || element.Attribute("fontWeight") != null || element.Attribute("fontStyle") != null
                        ? ReadColor(element)
                        : null;
                }
                int slash = name.LastIndexOf('/');
                if (slash < 0)
                {
                    HighlightingColor color = GetNamedColor(name);
                    if (color == null)
                        throw new HighlightingDefinitionInvalidException("Could not find color named '" + name + "'.");
                    return color;
                }
                IHighlightingDefinition other = resolver?.GetDefinition(name.Substring(0, slash));
                if (other == null)
                    throw new HighlightingDefinitionInvalidException("Could not find definition named '" + name.Substring(0, slash) + "'.");
                return other.GetNamedColor(name.Substring(slash + 1));
            }

            private HighlightingRuleSet ResolveRuleSet(string name)
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                int slash = name.LastIndexOf('/');
                if (slash < 0)
                {
                    HighlightingRuleSet ruleSet = GetNamedRuleSet(name);
                    if (ruleSet == null)
                        throw new HighlightingDefinitionInvalidException("Could not find rule set named '" + name + "'.");
                    return ruleSet;
                }
                IHighlightingDefinition other = resolver?.GetDefinition(name.Substring(0, slash));
                if (other == null)
                    throw new HighlightingDefinitionInvalidException("Could not find definition named '" + name.Substring(0, slash) + "'.");
                return other.GetNamedRuleSet(name.Substring(slash + 1));
            }

            private static HighlightingColor ReadColor(XElement element)
            {
                HighlightingColor color = new HighlightingColor { Name = (string)element.Attribute("name") };
                color.Foreground = ReadBrush((string)element.Attribute("foreground"));
                color.Background = ReadBrush((string)element.Attribute("background"));
                string weight = (string)element.Attribute("fontWeight");
                if (weight != null)
                    color.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(weight);
                string style = (string)element.Attribute("fontStyle");
                if (style != null)
                    color.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(style);
                return color;
            }

            private static Brush ReadBrush(string value)
            {
                if (string.IsNullOrEmpty(value))
                    return null;
                // Colours are read only as ColorConverter strings here; AvalonEdit also accepts
                // names that start with "SystemColors.".
                SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
                brush.Freeze();
                return brush;
            }

            /// <summary>
            /// One expression for a list of words: each word whole, longest first, so that no word
            /// hides a longer one that starts with it.
            /// </summary>
            private static Regex CreateKeywordRegex(List<string> words, RegexOptions options)
            {
                StringBuilder pattern = new StringBuilder();
                foreach (string word in words.OrderByDescending(w => w.Length))
                {
                    pattern.Append(pattern.Length == 0 ? "(?>" : "|");
                    pattern.Append(Regex.Escape(word));
                }
                pattern.Append(')');
                string expression = pattern.ToString();
                if (words.All(w => char.IsLetterOrDigit(w[0]) || w[0] == '_'))
                    expression = @"\b" + expression;
                if (words.All(w => char.IsLetterOrDigit(w[w.Length - 1]) || w[w.Length - 1] == '_'))
                    expression += @"\b";
                return new Regex(expression, options | RegexOptions.ExplicitCapture);
            }
        }
    }
}
