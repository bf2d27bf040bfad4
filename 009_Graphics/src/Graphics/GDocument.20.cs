/*
 * Rewrites one script expression so that tag references become reads from ScriptTagValues keyed
 * through GetKey, and assignments to screen tags become SetScreenTag calls.
 * ParseLineWithScreenTagCalls makes three passes. The first replaces tags found by
 * VectorTagEnumerator that have a TagManager, recursing into non-literal indexes. The second
 * rewrites assignments to screen tags. The third replaces "#Name" screen-tag references. The tags
 * string and the screenTagCalls list are caller-owned accumulators filled by every pass and by the
 * recursive calls. nesting sets how many backslashes go before each generated quote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Graphics.Dialogs.Controls;
using Graphics.Objects.ScriptObjects;
using System.Windows;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// The result is the rewritten expression. Each manager tag appends its path plus
        /// ";PropIndex" to tags with no separator, while each screen reference appends
        /// "name#MODIFIER$".
        /// </summary>
        public virtual string ParseLineWithScreenTagCalls(string expr, int line, ref string tags, ref List<string> screenTagCalls, int nesting = 0, bool isIndexTag = false, bool isMTVModel = false, bool floatToString = true)
        {
            expr = ParserHelper.ParseInvalidsCharacter(Name, expr);

            // The check ignores case, so "phi" or "Phi" also sends the line through the PHI
            // library parser first.
            if (expr.ToUpper().Contains("PHI"))
                expr = ParsePHIFunctionLibraryLine(expr);

            var tagsEnumerator = new VectorTagEnumerator(expr, ScreenTags.Dic) { AllowTagInIndex = true };
            // Enumerator positions refer to the unmodified text, so deltaPos holds the total
            // growth from earlier replacements. For example, a 6-character tag replaced by 40
            // characters adds 34 to every later position.
            int deltaPos = 0;
            var sb = new StringBuilder();
            sb.EnsureCapacity(expr.Length * 2);

            // With nesting 2 this is two backslashes, written before each generated double quote
            // so the key literal survives inside enclosing string literals.
            string quotes = "";
            for (int n = 0; n < nesting; n++)
                quotes += "\\";

            while (tagsEnumerator.MoveNext())
            {
                Kernel.Tag.ITagItem mt = tagsEnumerator.Current;
                var mtc = mt;

                if (TagManager.GetManagerFromTagName(tagsEnumerator.Current.MainTag) == null)
                    continue;

                int pos = mt.Position + deltaPos;
                // For main tag "Tank", index "3", member "Level" and PropIndex 2, the loop below
                // yields ScriptTagValues[GetKey("TANK[3].LEVEL;2")]. Names are upper-cased, but
                // index text is not.
                sb.Append(string.Format(string.Concat("ScriptTagValues[GetKey(", quotes, "\"{0}"), mt.MainTag.ToUpper()));
                string ptags = mt.MainTag;

                // Walks the member chain, and each level contributes its bracketed index list and
                // then ".MEMBER". When it ends, mtc is the last member, whose PropIndex closes the
                // key.
                while (true)
                {
                    string[] indexes = mtc.Indexes;

                    if (indexes.Length != 0)
                    {
                        sb.Append("[");
                        ptags += "[";
                    }

                    for (int nint = 0; nint < indexes.Length; nint++)
                    {
                        string value = indexes[nint];

                        // A non-literal index is spliced into the key by closing and reopening the
                        // string. In the MTV model it is parsed recursively and wrapped in
                        // Number(). Text starting with @ or # is also parsed recursively. Any
                        // other expression is converted with ToString(). Backslashes are stripped
                        // from recursive results because the splice sits outside the quoted key.
                        if (!IndexLiteralRegex.IsMatch(value))
                        {
                            if (isMTVModel)
                            {
                                value = string.Concat("\" + Number(", ParseLineWithScreenTagCalls(value, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true).Replace("\\", ""), ") + \"");
                            }
                            else if (value.TrimStart().StartsWith("@") || value.TrimStart().StartsWith("#"))
                            {
                                value = string.Concat("\" + (", ParseLineWithScreenTagCalls(value, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true).Replace("\\", ""), ") + \"");
                            }
                            else
                            {
                                value = string.Concat("\"+ (", value, ").ToString()+ \"");
                            }
                        }

                        // Only the first index is written without a leading comma, giving lists
                        // such as [1,2].
                        if (nint < 1)
                        {
                            sb.Append(value);
                            ptags += value;
                        }
                        else
                        {
                            sb.Append(string.Format(",{0}", value));
                            ptags += string.Format(",{0}", value);
                        }
                    }

                    if (indexes.Length != 0)
                    {
                        sb.Append("]");
                        ptags += "]";
                    }

                    if (mtc.Member == null)
                        break;

                    sb.Append(string.Concat(".", mtc.Member.MainTag.ToUpper()));
                    ptags = string.Concat(ptags, ".", mtc.Member.MainTag);
                    mtc = mtc.Member;
                }

                // Closes the key with ";PropIndex", the escaped closing quote and the indexer
                // bracket.
                sb.Append(string.Concat(";", mtc.PropIndex.ToString(), quotes, "\")]"));

                // For a path containing '/', only the text after the first '/' is recorded. For
                // example, "Area/Tank[1]" adds "Tank[1]".
                if (ptags.Contains('/'))
                    tags = string.Concat(tags, ptags.Split('/')[1]);
                else
                    tags = string.Concat(tags, ptags);

                tags = string.Concat(tags, ";", mtc.PropIndex.ToString());

                _ = mtc.Prop;

                string replacement = sb.ToString();
                deltaPos += replacement.Length - mt.TagFull.Length;
                expr = expr.Remove(pos, mt.TagFull.Length);
                expr = expr.Insert(pos, replacement);
                // Clears the builder so the next tag starts from an empty replacement.
                sb.Remove(0, sb.Length);
            }

            // Builds an alternation such as "(Level|Speed)" from non-empty screen-tag names. With
            // no names, the expression is returned after the first pass only.
            string names = "(";
            foreach (ScreenTagItem item in ScreenTags.Items)
            {
                if (item.Name != "")
                    names = string.Concat(names, item.Name, "|");
            }

            if (names == "(")
                return expr;

            names = string.Concat(names.Substring(0, names.Length - 1), ")");

            // Group 1 is the screen-tag name and group 2 is the quoted path. For example, Level =
            // "Tank.Value" becomes SetScreenTag("Level", "<resolved>", true, false).
            Regex reg = new Regex(string.Concat(names, " *= *\"([_A-Za-z][_A-Za-z0-9\\[\\],.]*)\""));
            MatchCollection matches = reg.Matches(expr);

            if (matches.Count > 0)
            {
                foreach (Match m in matches)
                {
                    string tagValueStr = m.Groups[1].Value;
                    string tagPath = m.Groups[2].Value;
                    string var = "";

                    // A path that names a manager is used as it is. Otherwise it is prefixed with
                    // @ and resolved to its atomic name, with ancestor names prepended. The loop
                    // stops at the ancestor that has no parent, so a chain Root, Area, Tank yields
                    // "Area.Tank". On an error or no match, var stays empty.
                    if (TagManager.GetManagerFromTagName(tagPath) != null)
                    {
                        var = tagPath;
                    }
                    else
                    {
                        string tagsPath = tagPath.StartsWith("@") ? tagPath : string.Concat("@", tagPath);

                        var subTagEnum = new GeneralTagEnumerator(tagsPath, null);
                        if (subTagEnum.MoveNext())
                        {
                            KeyValuePair<EnumTagStringErrors, string> error = subTagEnum.Current.ErrorCode;

                            if (error.Key == EnumTagStringErrors.NoError)
                            {
                                _ = TagManager.TagsMap[subTagEnum.Current.MainTag.ToUpper()];

                                ITypeString tagStrA = subTagEnum.FindTag(subTagEnum.Current);
                                var = tagStrA.AtomicName;
                                TagManager parent = tagStrA.GetParent();

                                while (parent.GetParent() != null)
                                {
                                    var = string.Format("{0}.{1}", parent.AtomicName, var);
                                    parent = parent.GetParent();
                                }
                            }
                        }
                        // Disposed whether or not the lookup matched.
                        subTagEnum.Dispose();
                    }

                    expr = expr.Replace(m.Value, string.Concat("SetScreenTag(", quotes, "\"", tagValueStr, quotes, "\", ", quotes, "\"", var, quotes, "\", true, false)"));
                }
            }
            else
            {
                // The unquoted form is tried only when no quoted assignment matched. It is skipped
                // entirely if the expression contains '#'. The captured right side, which may
                // include quote characters, is copied into the call unchanged.
                reg = new Regex(string.Concat(names, " *= *([_A-Za-z][_A-Za-z0-9\\[\\],.\\\"]*)"));
                matches = reg.Matches(expr);

                if (matches.Count > 0 && !expr.Contains('#'))
                {
                    foreach (Match m in matches)
                    {
                        string var = m.Groups[1].Value;
                        var range = m.Groups[2].Value;

                        expr = expr.Replace(m.Value, string.Concat("SetScreenTag(", quotes, "\"", var, quotes, "\", ", quotes, range, quotes, ", true, false)"));
                    }
                }
            }

            // Word boundaries keep "#Level" from matching inside "#Level2". Matching restarts at
            // nextPos after each splice.
            reg = new Regex(string.Concat("#\\b", names, "\\b"));
            int nextPos = 0;
            string index = "";
            string newIndex = "";
            bool contextChanged = reg.IsMatch(expr, nextPos);

            while (contextChanged)
            {
                Match xo = reg.Match(expr, nextPos);
                string tagName = xo.Value;
                // The token runs from '#' to the end reported by FindTokenEnd. Whatever follows
                // the name is the property part examined below.
                int length = FindTokenEnd(expr.Substring(xo.Index));
                string token = expr.Substring(xo.Index, length);
                string propr = "";
                index = "";
                newIndex = "";

                if (tagName.Length != token.Length)
                {
                    propr = token.Substring(tagName.Length);
                    var textsToEscape = new List<TextToEscape>();
                    int lengthDelta = propr.Length;

                    // CleanQuotes removes quoted text, and lengthDelta counts the removed
                    // characters. Positions found after a quote are shifted by that amount so they
                    // index the text returned by NormalizeQuotes.
                    if (propr.Contains("\""))
                    {
                        propr = LogicalHelper.CleanQuotes(propr, ref textsToEscape);
                        lengthDelta -= propr.Length;
                    }

                    if (propr.Contains('=') || propr.Contains('.'))
                    {
                        int eqPos = propr.IndexOf('=');
                        if (propr.Contains("\"") && eqPos > propr.IndexOf("\""))
                            eqPos += lengthDelta;

                        int semiPos = propr.IndexOf(';');
                        if (propr.Contains("\"") && semiPos > propr.IndexOf("\""))
                            semiPos += lengthDelta;

                        // Cuts at the earlier of '=' and ';'. For ".Value = 5", eqPos is 7, which
                        // gives ".Value". A cut of 0 or -1 leaves the property part untouched.
                        int cut;
                        if (eqPos != -1)
                            cut = semiPos != -1 ? Math.Min(eqPos, semiPos) : eqPos;
                        else
                            cut = semiPos;

                        if (cut > 0)
                        {
                            if (textsToEscape.Count > 0)
                                propr = LogicalHelper.NormalizeQuotes(propr, textsToEscape);

                            propr = propr.Substring(0, cut).Trim();
                        }
                    }

                    propr = ExtractPathPrefix(propr, false);
                    propr = propr.TrimEnd(',', ' ');

                    // The index is the text between the first '[' and the last ']', so ".Items[i]"
                    // gives "i". Literal indexes are left as they are. A comma list is rejoined
                    // with ", ". A plain expression becomes "+(i).ToString()+" inside the key.
                    if (propr.Contains('[') || propr.Contains(']'))
                    {
                        int open = propr.IndexOf('[');
                        int close = propr.LastIndexOf(']');
                        index = propr.Substring(open + 1, close - open - 1);

                        if (!IndexLiteralRegex.IsMatch(index))
                        {
                            if (isMTVModel || index.StartsWith("@") || index.StartsWith("#"))
                            {
                                newIndex = ParseLineWithScreenTagCalls(index, line, ref tags, ref screenTagCalls, nesting + 1, true, false, true);
                            }
                            else if (index.Contains(","))
                            {
                                string[] parts = index.Split(',');
                                newIndex = string.Format("{0}", parts[0]);
                                for (int k = 1; k < parts.Length; k++)
                                    newIndex += string.Format(", {0}", parts[k]);
                            }
                            else
                            {
                                newIndex = string.Concat("\"+(", index, ").ToString()+\"");
                            }
                        }
                    }
                }

                string modTag;
                // When the index is empty, an integer or a literal, the reference is kept as it is.
                // Otherwise every occurrence of the index text is replaced with its rewritten form.
                if (string.IsNullOrEmpty(index) || int.TryParse(index, out _) || string.IsNullOrEmpty(newIndex))
                    modTag = propr;
                else
                    modTag = propr.Replace(index, newIndex);

                // Removes the leading '#' so the key starts with the bare screen-tag name.
                tagName = tagName.Substring(1);

                // Registered calls use single quotes and ignore nesting. The inline value uses
                // escaped double quotes. Both have "tostring" normalized to "ToString".
                string tagCall = string.Concat("ScriptTagValues[GetKey('", tagName, "#", modTag, "')]");
                if (tagCall.IndexOf("tostring", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    tagCall = Regex.Replace(tagCall, "tostring", "ToString", RegexOptions.IgnoreCase);

                string value = string.Concat("ScriptTagValues[GetKey(", quotes, "\"", tagName, "#", modTag, quotes, "\")]");

                // Only Float screen tags read bare, or through MinValue, MaxValue or InitialValue,
                // are wrapped in the float parsing and decimal-formatting chain.
                if (floatToString)
                {
                    foreach (ScreenTagItem item in ScreenTags.Items)
                    {
                        if (item.Name == tagName && item.Type == "Float"
                            && (modTag == ".MinValue" || modTag == ".MaxValue" || modTag == ".InitialValue" || modTag == ""))
                        {
                            value = string.Concat("CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(", value, "))))");
                        }
                    }
                }

                if (value.IndexOf("tostring", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    value = Regex.Replace(value, "tostring", "ToString", RegexOptions.IgnoreCase);

                var ko = expr.Substring(0, xo.Index);
                var ki = expr.Substring(xo.Index + length);
                expr = ko + value + ki;

                // screenTagCalls keeps each distinct call once, even when a reference repeats.
                if (!screenTagCalls.Contains(tagCall))
                    screenTagCalls.Add(tagCall);

                // Each occurrence is appended with its modifier upper-cased, for example
                // "Level#.VALUE$". Duplicates are not removed here.
                tags = string.Concat(tags, tagName, "#", modTag.ToUpper(), "$");

                nextPos = xo.Index + length;
                // The bound check matters because Regex.IsMatch throws when the start offset lies
                // past the end of the string.
                contextChanged = nextPos < expr.Length && reg.IsMatch(expr, nextPos);
            }

            return expr;
        }
    }
}
