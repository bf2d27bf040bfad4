/*
 * Rewrites one script expression so that tag references become ScriptTagValues[GetKey(...)]
 * lookups and assignments to screen tags become SetScreenTag(...) calls, returning the rewritten
 * text. It works in three passes over the same expr string: tags found by VectorTagEnumerator are
 * replaced in place, then "Name = value" assignments to named screen tags are rewritten, then each
 * "#Name..." reference is replaced. Along the way it appends every referenced key to the caller's
 * tags string and collects distinct lookup keys in screenTagCalls. Index expressions that are not
 * literals go back through the method with nesting + 1, which controls how many backslashes
 * precede the quotes it emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using ConfigSuite.Security;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IEventHandler, IGraphicSecurity
    {
        /// <summary>
        /// Neither tags nor screenTagCalls is cleared here; entries are appended, so callers
        /// accumulate across lines. When floatToString is false, Float screen-tag values are left
        /// unwrapped.
        /// </summary>
        public virtual string ParseLineWithScreenTagCalls(string expr, int line, ref string tags, ref List<string> screenTagCalls, int nesting = 0, bool isIndexTag = false, bool isMTVModel = false, bool floatToString = true)
        {
            expr = ParserHelper.ParseInvalidsCharacter(Name, expr);

            // The check ignores case, so "phi" also triggers the PHI library rewrite.
            if (expr.ToUpper().Contains("PHI"))
                expr = ParsePHIFunctionLibraryLine(expr);

            VectorTagEnumerator enumerator = new VectorTagEnumerator(expr, ScreenTags.Dic);
            // AllowTagInIndex lets tags that appear inside brackets be enumerated as well.
            enumerator.AllowTagInIndex = true;

            // Item positions refer to the original text, so acum tracks how much earlier
            // replacements changed the length; after a 2-character tag is replaced by 30
            // characters, later positions shift by 28.
            int acum = 0;
            StringBuilder name = new StringBuilder();
            name.EnsureCapacity(expr.Length * 2);

            // Holds one backslash per nesting level, so at nesting 1 the emitted quotes read \"
            // and stay valid inside the enclosing string literal.
            string escape = "";
            for (int n = 0; n < nesting; n++)
                escape += "\\";

            while (enumerator.MoveNext())
            {
                ITagItem item = enumerator.Current;
                ITagItem tmp = item;

                // Items with no tag manager are left as written and do not change acum.
                if (TagManager.GetManagerFromTagName(enumerator.Current.MainTag) == null)
                    continue;

                int position = item.Position + acum;
                name.Append(string.Format(string.Concat("ScriptTagValues[GetKey(", escape, "\"{0}"), item.MainTag.ToUpper()));
                string parsed = item.MainTag;

                // Walks the member chain, so a reference like Tank[2].Level adds its brackets,
                // then ".LEVEL", then continues with the member's own indexes.
                while (true)
                {
                    string[] indexes = tmp.Indexes;
                    if (indexes.Length != 0)
                    {
                        name.Append("[");
                        parsed += "[";

                        for (int s = 0; s < indexes.Length; s++)
                        {
                            string index = indexes[s];

                            // A non-literal index is spliced into the key string as concatenated
                            // code. Recursive results have their backslashes removed because they
                            // sit in that concatenation rather than inside a nested literal.
                            if (!IndexLiteralRegex.IsMatch(index))
                            {
                                if (isMTVModel)
                                    index = string.Concat("\" + Number(", ParseLineWithScreenTagCalls(index, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true).Replace("\\", ""), ") + \"");
                                else if (index.TrimStart().StartsWith("@") || index.TrimStart().StartsWith("#"))
                                    index = string.Concat("\" + (", ParseLineWithScreenTagCalls(index, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true).Replace("\\", ""), ") + \"");
                                else
                                    index = string.Concat("\"+ (", index, ").ToString()+ \"");
                            }

                            // Only the first index goes in without a leading comma.
                            if (s < 1)
                            {
                                name.Append(index);
                                parsed += index;
                            }
                            else
                            {
                                name.Append(string.Format(",{0}", index));
                                parsed += string.Format(",{0}", index);
                            }
                        }

                        name.Append("]");
                        parsed += "]";
                    }

                    if (tmp.Member == null)
                        break;

                    name.Append(string.Concat(".", tmp.Member.MainTag.ToUpper()));
                    parsed = string.Concat(parsed, ".", tmp.Member.MainTag);
                    tmp = tmp.Member;
                }

                // Closes the key with the final item's PropIndex; for Tank[2].Level with PropIndex
                // 0 at nesting 0, and "2" taken as a literal, this gives
                // ScriptTagValues[GetKey("TANK[2].LEVEL;0")].
                name.Append(string.Concat(";", tmp.PropIndex.ToString(), escape, "\")]"));

                // tags keeps the original casing. When the path contains '/', only the segment
                // after the first '/' is recorded.
                if (!parsed.Contains('/'))
                    tags = string.Concat(tags, parsed);
                else
                    tags = string.Concat(tags, parsed.Split('/')[1]);

                tags = string.Concat(tags, ";", tmp.PropIndex.ToString());

                _ = tmp.Prop;

                string replace = name.ToString();
                // Measured before the text is spliced, using the item's TagFull length as the span
                // being replaced.
                acum += replace.Length - item.TagFull.Length;

                expr = expr.Remove(position, item.TagFull.Length);
                expr = expr.Insert(position, replace);

                // The builder is reused for the next item, so it is emptied here.
                name.Remove(0, name.Length);
            }

            // Builds a regex alternation of the named screen tags, such as (A|B); unnamed items
            // are skipped.
            string names = "(";
            foreach (ScreenTagItem screenTag in ScreenTags.Items)
            {
                if (screenTag.Name != "")
                    names = string.Concat(names, screenTag.Name, "|");
            }

            // With no named screen tags, the assignment and '#' passes are skipped entirely.
            if (names == "(")
                return expr;

            names = string.Concat(names.Substring(0, names.Length - 1), ")");

            // Group 1 is the screen-tag alternation and group 2 is the quoted tag name, as in Name
            // = "Tank.Level". The property is taken from group 1, so spacing around '=' does not
            // change it.
            Regex regexParse = new Regex(string.Concat(names, " *= *\"([_A-Za-z][_A-Za-z0-9\\[\\],.]*)\""));
            MatchCollection findRegex = regexParse.Matches(expr);

            if (findRegex.Count > 0)
            {
                foreach (Match z in findRegex)
                {
                    string property = z.Groups[1].Value;
                    string value = z.Groups[2].Value;
                    string tagName = "";

                    // A value that is already a managed tag name is passed through unchanged.
                    if (TagManager.GetManagerFromTagName(value) != null)
                    {
                        tagName = value;
                    }
                    else
                    {
                        // Otherwise the value is parsed as an '@' tag and turned into a dotted
                        // path built from atomic names.
                        string possibleTag = value.StartsWith("@") ? value : string.Concat("@", value);

                        Dictionary<string, string> noAliases = null;
                        GeneralTagEnumerator findPseudoTagClient = new GeneralTagEnumerator(possibleTag, noAliases);

                        if (findPseudoTagClient.MoveNext() && findPseudoTagClient.Current.ErrorCode.Key == default(EnumTagStringErrors))
                        {
                            _ = TagManager.TagsMap[findPseudoTagClient.Current.MainTag.ToUpper()];

                            ITypeString tagITypeString = findPseudoTagClient.FindTag(findPseudoTagClient.Current);
                            tagName = tagITypeString.AtomicName;
                            var parent = tagITypeString.GetParent();

                            // The topmost ancestor is left out: for Root > Area > Tank the result
                            // is Area.Tank.
                            while (parent.GetParent() != null)
                            {
                                tagName = string.Format("{0}.{1}", parent.AtomicName, tagName);
                                parent = parent.GetParent();
                            }
                        }

                        // If parsing fails or reports an error, tagName stays empty and
                        // SetScreenTag receives an empty name.
                        findPseudoTagClient.Dispose();
                    }

                    // Replace rewrites every occurrence of the matched text, not only this match.
                    expr = expr.Replace(z.Value, string.Concat("SetScreenTag(", escape, "\"", property, escape, "\", ", escape, "\"", tagName, escape, "\", true, false)"));
                }
            }
            else
            {
                // Runs only when no quoted assignment matched. The value is inserted unquoted, so
                // it is evaluated as an expression, and the whole pass is skipped if expr contains
                // '#'.
                regexParse = new Regex(string.Concat(names, " *= *([_A-Za-z][_A-Za-z0-9\\[\\],.\\\"]*)"));
                findRegex = regexParse.Matches(expr);

                if (findRegex.Count > 0 && !expr.Contains('#'))
                {
                    foreach (Match z in findRegex)
                    {
                        string property = z.Groups[1].Value;
                        string value = z.Groups[2].Value;

                        expr = expr.Replace(z.Value, string.Concat("SetScreenTag(", escape, "\"", property, escape, "\", ", escape, value, escape, ", true, false)"));
                    }
                }
            }

            // Matches '#' directly followed by a whole screen-tag name, for example #Level but not
            // #LevelX.
            Regex methodRegex = new Regex(string.Concat("#\\b", names, "\\b"));
            int start = 0;

            bool found = methodRegex.IsMatch(expr, start);
            while (found)
            {
                string index = "";
                string parsedIndex = "";

                Match xv = methodRegex.Match(expr, start);
                string screenTag = xv.Value;
                // The token runs from the '#' to the end found by FindTokenEnd. Any text after the
                // name is treated as the property path.
                int length = FindTokenEnd(expr.Substring(xv.Index));
                string token = expr.Substring(xv.Index, length);
                string property = "";

                if (screenTag.Length != token.Length)
                {
                    property = token.Substring(screenTag.Length);

                    List<TextToEscape> escapes = new List<TextToEscape>();
                    int removedLength = property.Length;

                    // Quoted text is cleaned first so that '=' or ';' inside quotes is not taken
                    // as the end of the path; removedLength records how much was taken out.
                    if (property.Contains("\""))
                    {
                        property = LogicalHelper.CleanQuotes(property, ref escapes);
                        removedLength -= property.Length;
                    }

                    if (property.Contains('=') || property.Contains('.'))
                    {
                        int equalIndex = property.IndexOf('=');
                        if (property.Contains("\"") && equalIndex > property.IndexOf("\""))
                            equalIndex += removedLength;

                        int semicolonIndex = property.IndexOf(';');
                        if (property.Contains("\"") && semicolonIndex > property.IndexOf("\""))
                            semicolonIndex += removedLength;

                        // The path ends at whichever of '=' or ';' comes first; for ".MaxValue=5"
                        // end is 9 and the path becomes ".MaxValue".
                        int end;
                        if (equalIndex == -1)
                            end = semicolonIndex;
                        else if (semicolonIndex == -1)
                            end = equalIndex;
                        else
                            end = Math.Min(equalIndex, semicolonIndex);

                        // An end of 0 or -1 leaves the property uncut.
                        if (end > 0)
                        {
                            if (escapes.Count > 0)
                                property = LogicalHelper.NormalizeQuotes(property, escapes);

                            property = property.Substring(0, end).Trim();
                        }
                    }

                    property = StripIndexBrackets(property, false);
                    property = property.TrimEnd(',', ' ');

                    // The index is the text between the first '[' and the last ']'.
                    if (property.Contains('[') || property.Contains(']'))
                    {
                        int open = property.IndexOf('[');
                        int close = property.LastIndexOf(']');
                        index = property.Substring(open + 1, close - open - 1);

                        if (!IndexLiteralRegex.IsMatch(index))
                        {
                            if (isMTVModel || index.StartsWith("@") || index.StartsWith("#"))
                            {
                                parsedIndex = ParseLineWithScreenTagCalls(index, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true);
                            }
                            else if (!index.Contains(","))
                            {
                                parsedIndex = string.Concat("\"+(", index, ").ToString()+\"");
                            }
                            else
                            {
                                // Comma-separated indexes are joined back together with ", "
                                // between parts.
                                string[] parts = index.Split(',');
                                parsedIndex = string.Format("{0}", parts[0]);
                                for (int k = 1; k < parts.Length; k++)
                                    parsedIndex += string.Format(", {0}", parts[k]);
                            }
                        }
                    }
                }

                string propertyPath;
                int number;
                // A non-integer index is replaced inside the path by its parsed form; integer
                // indexes stay as written.
                if (!string.IsNullOrEmpty(index) && !int.TryParse(index, out number))
                    propertyPath = property.Replace(index, parsedIndex);
                else
                    propertyPath = property;

                // Drops the leading '#' so that the key starts with the bare screen-tag name.
                screenTag = screenTag.Substring(1);

                // scriptKey uses single quotes and serves only as the de-duplication entry in
                // screenTagCalls. tg, with escaped double quotes, is what gets written into expr.
                string scriptKey = string.Concat("ScriptTagValues[GetKey('", screenTag, "#", propertyPath, "')]");
                if (scriptKey.IndexOf("tostring", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    scriptKey = Regex.Replace(scriptKey, "tostring", "ToString", RegexOptions.IgnoreCase);

                string tg = string.Concat("ScriptTagValues[GetKey(", escape, "\"", screenTag, "#", propertyPath, escape, "\")]");

                // The value and the MinValue, MaxValue and InitialValue of a Float screen tag are
                // wrapped so that they are parsed as numbers and their decimals are checked.
                if (floatToString)
                {
                    foreach (ScreenTagItem screenTagItem in ScreenTags.Items)
                    {
                        if (screenTagItem.Name == screenTag && screenTagItem.Type == "Float" &&
                            (propertyPath == ".MinValue" || propertyPath == ".MaxValue" || propertyPath == ".InitialValue" || propertyPath == ""))
                        {
                            tg = string.Concat("CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(", tg, "))))");
                        }
                    }
                }

                // Restores "ToString" casing in case an index expression spelled it differently.
                if (tg.IndexOf("tostring", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    tg = Regex.Replace(tg, "tostring", "ToString", RegexOptions.IgnoreCase);

                // Splices tg over the original token.
                expr = string.Concat(expr.Substring(0, xv.Index), tg, expr.Substring(xv.Index + length));

                if (!screenTagCalls.Contains(scriptKey))
                    screenTagCalls.Add(scriptKey);

                // tags entries from this pass take the form Name#PATH$, with the path upper-cased.
                tags = string.Concat(tags, screenTag, "#", propertyPath.ToUpper(), "$");

                // The next search starts at the match index plus the original token length.
                start = xv.Index + length;
                found = start < expr.Length && methodRegex.IsMatch(expr, start);
            }

            return expr;
        }
    }
}
