using System;

namespace WPFHelpers.Compilers
{
    public partial class CsToJsObject : IDisposable
    {
        /// <summary>
        /// Both arguments are cast to string, so a non-string argument throws InvalidCastException,
        /// and a null or empty source or search returns false. A quote character toggles the quoted
        /// state and clears any partial match, so a match never spans a quote.
        /// </summary>
        private static bool ContainsOutsideQuotes(object text, object search)
        {
            string source = (string)text;
            string value = (string)search;

            if (string.IsNullOrEmpty(source))
                return false;
            if (string.IsNullOrEmpty(value))
                return false;

            bool insideQuotes = false;
            int matched = 0;

            for (int index = 0; index < source.Length; index++)
            {
                char current = source[index];

                if (current == '"')
                {
                    insideQuotes = !insideQuotes;
                    matched = 0;
                    continue;
                }

                if (insideQuotes)
                {
                    matched = 0;
                    continue;
                }

                if (current != value[matched])
                {
                    // On a mismatch the match restarts, with this character counted as the first
                    // one when it equals value[0]. For example, searching "ab" in "aab" counts 1,
                    // 1, then 2, and returns true.
                    matched = current == value[0] ? 1 : 0;
                    continue;
                }

                matched++;
                if (matched == value.Length)
                    return true;
            }

            return false;
        }

        public string JSCodeDateToStringTreatment(string codeToTreat)
        {
            string code = codeToTreat;
            int newDateLength = "new Date".Length;
            int toStringLength = ".toString(".Length;
            int formatDateLength = "FormatDate".Length;

            // Each iteration either rewrites or masks the first remaining plain "new Date", so
            // their count drops by one every time and the loop ends.
            while (code.IndexOf("new Date") >= 0)
            {
                int start = code.IndexOf("new Date");
                int end = 0;
                int depth = 0;
                bool foundParenthesis = false;

                // Sets end to the index of the parenthesis that closes the first group after
                // start. If no group closes, end stays 0.
                for (int offset = 0; offset < code.Length - start; offset++)
                {
                    char current = code[start + offset];
                    if (current.ToString() == "(")
                    {
                        depth++;
                        foundParenthesis = true;
                    }
                    if (current.ToString() == ")")
                    {
                        depth--;
                        foundParenthesis = true;
                    }
                    if (depth == 0 & foundParenthesis)
                    {
                        end = start + offset;
                        break;
                    }
                }

                if (code.Substring(end + 1).StartsWith(".toString"))
                {
                    // For new Date(x).toString("d"), start is 0, end is 10 and argumentsStart is
                    // 8. The middle piece is "(x", and the tail starts at 21, just past
                    // ".toString(", which yields FormatDate(x, "d").
                    int argumentsStart = start + newDateLength;
                    code = string.Concat(new string[] { code.Substring(0, start), "FormatDate", code.Substring(argumentsStart, end - argumentsStart), ", ", code.Substring(end + toStringLength + 1) });
                }
                else
                {
                    // "new\u0001Date" hides this occurrence from IndexOf until it is restored below.
                    code = string.Concat(code.Substring(0, start), "new\u0001Date", code.Substring(start + newDateLength));
                }
            }

            // Restored only after the loop, because restoring inside it would let IndexOf find the
            // masked occurrences again.
            code = code.Replace("new\u0001Date", "new Date");

            // This pass also handles FormatDate calls that were already in the input, not only
            // those produced above.
            while (code.IndexOf("FormatDate") >= 0)
            {
                int start = code.IndexOf("FormatDate");
                int end = 0;
                int depth = 0;
                bool foundParenthesis = false;

                for (int offset = 0; offset < code.Length - start; offset++)
                {
                    char current = code[start + offset];
                    if (current.ToString() == "(")
                    {
                        depth++;
                        foundParenthesis = true;
                    }
                    if (current.ToString() == ")")
                    {
                        depth--;
                        foundParenthesis = true;
                    }
                    if (depth == 0 & foundParenthesis)
                    {
                        end = start + offset;
                        break;
                    }
                }

                if (!code.Substring(end + 1).StartsWith(".toString"))
                {
                    // "Format\u0001Date" is a placeholder that stops the loop from matching the
                    // same call again, and it is restored below.
                    code = string.Concat(code.Substring(0, start), "Format\u0001Date", code.Substring(start + formatDateLength));
                }
                else
                {
                    // For FormatDate(x, "d").toString(y), the arguments "(x, \"d\"" are kept and y
                    // is appended, which yields FormatDate(x, "d", y) under the masked name.
                    int argumentsStart = start + formatDateLength;
                    code = string.Concat(new string[] { code.Substring(0, start), "Format\u0001Date", code.Substring(argumentsStart, end - argumentsStart), ", ", code.Substring(end + toStringLength + 1) });
                }
            }

            code = code.Replace("Format\u0001Date", "FormatDate");
            return code;
        }
    }
}
