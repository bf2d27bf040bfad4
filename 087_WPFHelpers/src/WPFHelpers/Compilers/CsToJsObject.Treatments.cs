using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WPFHelpers.Compilers
{
    /// <summary>
    /// The date and file rules of ThreatJsCode (a gap of 087: JSCodeDateTreatment and
    /// JSCodeSystemIOTreatment were called and declared nowhere). Each applies its table
    /// (GetDateReplacements, GetFileSystemReplacements) key by key, in the order written, to every
    /// match of the key outside string literals; a key that ends in a letter or digit matches a
    /// whole member name only (".Day" leaves ".DayOfWeek" to its own entry). The markers of the
    /// replacement values:
    /// [R] (leading): the value replaces the expression the key is read on as well, and [TDV]
    /// takes that expression, unwrapped from ReformatDate(..., "");
    /// {0}: the name the expression is assigned to ("; {0} = {0}" is dropped without one);
    /// [P], [Pn]: the n-th argument of the call the key opens (the first for [P]);
    /// [R)], [R)+]: the rest of that call's arguments are dropped, with its closing parenthesis
    /// kept only when the value left one of its own open;
    /// [M]: the month argument (the second) of the date the call builds is made zero-based, as
    /// JavaScript's Date counts months;
    /// [F)]: a closing parenthesis is put at the end of the expression that follows (the first
    /// ";" or unmatched ")"); [F]: nothing is added.
    /// </summary>
    public partial class CsToJsObject : IDisposable
    {
        public string JSCodeDateTreatment(string codeToTreat)
        {
            if (string.IsNullOrEmpty(codeToTreat)) return codeToTreat;
            return ApplyReplacementTable(codeToTreat, GetDateReplacements());
        }

        public string JSCodeSystemIOTreatment(string codeToTreat)
        {
            if (string.IsNullOrEmpty(codeToTreat)) return codeToTreat;
            return ApplyReplacementTable(codeToTreat, GetFileSystemReplacements());
        }

        private string ApplyReplacementTable(string code, Dictionary<string, string> table)
        {
            foreach (KeyValuePair<string, string> rule in table)
            {
                int index = FindRuleKey(code, rule.Key, 0);
                while (index >= 0)
                {
                    int resume;
                    code = ApplyRule(code, index, rule.Key, rule.Value, out resume);
                    index = FindRuleKey(code, rule.Key, resume);
                }
            }
            return code;
        }

        /// <summary>
        /// The next match of key at or after start that stands outside string literals and, when
        /// the key ends in a word character, is not followed by one.
        /// </summary>
        private static int FindRuleKey(string code, string key, int start)
        {
            bool wordEnd = char.IsLetterOrDigit(key[key.Length - 1]) || key[key.Length - 1] == '_';
            int index = start <= code.Length ? code.IndexOf(key, start, StringComparison.Ordinal) : -1;
            while (index >= 0)
            {
                int next = index + key.Length;
                bool cut = wordEnd && next < code.Length && (char.IsLetterOrDigit(code[next]) || code[next] == '_');
                if (!cut && !IsInsideQuotes(code, index)) return index;
                index = code.IndexOf(key, index + 1, StringComparison.Ordinal);
            }
            return -1;
        }

        private static bool IsInsideQuotes(string code, int position)
        {
            int quotes = 0;
            for (int i = 0; i < position; i++)
            {
                if (code[i] == '"' && (i == 0 || code[i - 1] != '\\')) quotes++;
            }
            return quotes % 2 == 1;
        }

        private string ApplyRule(string code, int index, string key, string value, out int resume)
        {
            string before = code.Substring(0, index);
            string after = code.Substring(index + key.Length);
            string text = value;

            if (text.Contains("{0}"))
            {
                string name = GetAssignedName(code, index);
                if (name == "") text = text.Replace("; {0} = {0}", "");
                text = text.Replace("{0}", name);
            }

            if (text.StartsWith("[R]"))
            {
                text = text.Substring(3);
                string dummy;
                string instance = ParseFormulaBackwards(code, index, out dummy).TrimStart();
                if (instance.Length > before.Length || !before.EndsWith(instance, StringComparison.Ordinal)) instance = "";
                before = before.Substring(0, before.Length - instance.Length);
                text = text.Replace("[TDV]", StripReformatDateWrapper(instance, 0));
            }

            // The arguments of the call the key opens.
            List<string> arguments = new List<string>();
            int closing = key.EndsWith("(") ? ReadCallArguments(after, arguments) : -1;

            text = Regex.Replace(text, @"\[P(\d*)\]", m =>
            {
                int position = m.Groups[1].Value == "" ? 0 : int.Parse(m.Groups[1].Value);
                return position < arguments.Count ? arguments[position].Trim() : "";
            });

            if (text.Contains("[M]"))
            {
                text = text.Replace("[M]", "");
                if (closing >= 0 && arguments.Count >= 2)
                {
                    string month = arguments[1].Trim();
                    int number;
                    arguments[1] = int.TryParse(month, out number) ? (number - 1).ToString() : "(" + month + ") - 1";
                    List<string> trimmed = arguments.ConvertAll(a => a.Trim());
                    string joined = string.Join(", ", trimmed);
                    after = joined + after.Substring(closing);
                    closing = joined.Length;
                }
            }

            int restMarker = text.IndexOf("[R)");
            if (restMarker >= 0)
            {
                int markerEnd = text.IndexOf(']', restMarker);
                string head = text.Substring(0, restMarker);
                text = head + text.Substring(markerEnd + 1);
                if (closing >= 0)
                {
                    after = HasOpenParenthesis(head) ? after.Substring(closing) : after.Substring(closing + 1);
                }
            }

            text = text.Replace("[F]", "");

            int closeMarker = text.IndexOf("[F)]");
            text = text.Replace("[F)]", "");
            code = before + text + after;
            resume = before.Length + text.Length;

            if (closeMarker >= 0)
            {
                int end = FindExpressionEnd(code, before.Length + closeMarker);
                if (end >= 0)
                {
                    code = code.Insert(end, ")");
                    if (end < resume) resume++;
                }
            }
            return code;
        }

        /// <summary>
        /// The name the expression at index is assigned to ("d" in "d = new DateTime()..."), or "".
        /// </summary>
        private string GetAssignedName(string code, int index)
        {
            string assigned;
            string found = ParseFormulaBackwards(code, index, out assigned);
            if (!string.IsNullOrEmpty(assigned)) return assigned;
            if (index >= 3 && code.Substring(index - 3, 3) == " = ") return found;
            return "";
        }

        /// <summary>
        /// Splits the arguments of a call whose "(" was just read, at the commas outside nested
        /// parentheses and string literals, and gives the position of its closing ")" (-1 when it
        /// is missing).
        /// </summary>
        private static int ReadCallArguments(string text, List<string> arguments)
        {
            int depth = 0;
            bool inQuotes = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"' && (i == 0 || text[i - 1] != '\\')) inQuotes = !inQuotes;
                if (inQuotes) continue;
                if (c == '(') depth++;
                else if (c == ')')
                {
                    if (depth == 0)
                    {
                        if (i > start || arguments.Count > 0) arguments.Add(text.Substring(start, i - start));
                        return i;
                    }
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    arguments.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            arguments.Clear();
            return -1;
        }

        private static bool HasOpenParenthesis(string text)
        {
            int depth = 0;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"' && (i == 0 || text[i - 1] != '\\')) inQuotes = !inQuotes;
                else if (!inQuotes && text[i] == '(') depth++;
                else if (!inQuotes && text[i] == ')') depth--;
            }
            return depth > 0;
        }

        /// <summary>
        /// The position of the first ";" or unmatched ")" at or after start, outside string
        /// literals (-1 when there is none).
        /// </summary>
        private static int FindExpressionEnd(string code, int start)
        {
            int depth = 0;
            bool inQuotes = false;
            for (int i = start; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '"' && (i == 0 || code[i - 1] != '\\')) inQuotes = !inQuotes;
                if (inQuotes) continue;
                if (c == '(') depth++;
                else if (c == ')')
                {
                    if (depth == 0) return i;
                    depth--;
                }
                else if (c == ';' && depth == 0) return i;
            }
            return -1;
        }
    }
}
