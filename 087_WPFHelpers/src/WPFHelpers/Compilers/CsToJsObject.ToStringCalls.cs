/*
 * Rewrites C#-style ToString calls in a source string into PersonalizedToString(expression,
 * format) calls, and leaves calls without a format argument as JavaScript toString calls.
 * ConvertToStringCalls runs three regex passes in order: general toString calls, toString on an
 * ExecuteUserFunction result, then toString on expressions starting with SV. Each pass matches
 * against source but writes into result, and the first two passes copy result back into source so
 * the next pass matches the already rewritten text. Replacements are by string value, so every
 * identical occurrence of a matched call is rewritten together.
 */
using System;
using System.Text.RegularExpressions;

namespace WPFHelpers.Compilers;

/// <summary>
/// <para>Provides an object that contains information about the javascript variables and methods that are needed for a piece of c# code to run client-side.</para>
/// </summary>
public partial class CsToJsObject : IDisposable
{
    /// <summary>
    /// Returns the rewritten text; calls whose format argument is blank, such as toString(), are
    /// left unchanged apart from the lowercase rename.
    /// </summary>
    private string ConvertToStringCalls(string source)
    {
        Regex userFunctionRgx, toStringRgx, executeFunctionRgx;
        Regex wordRgx = new Regex(@"^\w+$");
        // Lowercasing first lets every regex below look only for "toString", and any call left
        // untouched already has the JavaScript spelling.
        source = source.Replace(".ToString(", ".toString(");
        string result = source;
        #region toStringRgx
        // The leading dot matches any single character, so a match starts one character before
        // "toString", usually the dot. The greedy ".{0,}" can run on to the last ")" on the same
        // line, so a match may also cover later text.
        toStringRgx = new Regex(@".(toString){1}(\(\)|(\({1}""?\w*.{0,}[^\(\)]""?\){1}))");
        if (toStringRgx.Matches(source).Count > 0)
        {
            // These are declared outside the loop, so position keeps its last value from one match
            // to the next.
            int quoteCount = 0, depth = 0, position = 0;
            foreach (Match m in toStringRgx.Matches(source))
            {
                string content = m.Value;
                string varName, token;
                if (content.StartsWith("("))
                {
                    // When the match starts with "(", varName is the text between that "(" and the
                    // first ")".
                    varName = content.Split(')')[0].Substring(1, content.Split(')')[0].Length - 1).Trim();
                }
                else
                {
                    // For the usual match ".toString(...)", the text before "(" is ".toString",
                    // whose last dot is at index 0, so varName becomes empty and the walk-back
                    // below fills it in.
                    varName = content.Split('(')[0].Substring(0, content.Split('(')[0].LastIndexOf('.')).Trim();
                }
                if (varName.Substring(varName.IndexOf("(") + 1).Contains("("))
                {
                    varName += ")";
                }
                if (string.IsNullOrEmpty(varName))
                {
                    //walk back through the source to collect the expression the ".toString" belongs to
                    int inQuotes = 0, nesting = 0;
                    // Walking backwards, a ")" opens a level and a "(" closes it. For "x =
                    // Foo(a).toString(\"N2\")" the walk collects "Foo(a)", passes the space, and
                    // stops before "=", so varName becomes "Foo(a)".
                    int index = m.Index - 1;
                    while (index >= 0)
                    {
                        char current = source[index];
                        varName = varName.Insert(0, current.ToString());
                        // A quote preceded by a backslash is escaped, so it does not toggle the
                        // in-string state.
                        if (current == '"' && (index == 0 || source[index - 1] != '\\'))
                        {
                            inQuotes++;
                        }
                        else if (inQuotes % 2 == 0)
                        {
                            if (current == ')')
                            {
                                nesting++;
                            }
                            else if (current == '(')
                            {
                                nesting--;
                            }
                        }
                        // Outside parentheses and strings, the walk continues only while the
                        // preceding character is a word character, a dot, ")", a space or an
                        // arithmetic operator. As a result, "y = a + b.toString(...)" yields "a +
                        // b".
                        if (nesting == 0 && inQuotes % 2 == 0)
                        {
                            if (index - 1 < 0)
                            {
                                break;
                            }
                            char previous = source[index - 1];
                            if (current == '(' && !wordRgx.IsMatch(previous.ToString()))
                            {
                                break;
                            }
                            if (!wordRgx.IsMatch(previous.ToString()) && previous != '.' && previous != ')' && previous != ' '
                                && previous != '+' && previous != '-' && previous != '*' && previous != '/')
                            {
                                break;
                            }
                        }
                        index--;
                    }
                    varName = varName.Trim();
                    // Rebuilds content so it begins with the full expression rather than with the
                    // single character the regex captured.
                    content = varName + content.Substring(content.ToLower().IndexOf(".tostring(")).Trim();
                }
                else if (varName.EndsWith(")"))
                {
                    if (!varName.StartsWith("("))
                    {
                        //walk back to the opening parenthesis of the call
                        quoteCount = 0;
                        depth = 0;
                        position = m.Index - 1;
                        // Collects characters back to the unmatched "(" that encloses the call,
                        // skipping parentheses inside string literals.
                        while (position > 0)
                        {
                            char current = source[position];
                            varName = varName.Insert(0, current.ToString());
                            if (current == '(' && depth == 0 && quoteCount % 2 == 0)
                            {
                                break;
                            }
                            if (current == '"' && source[position - 1] != '\\')
                            {
                                quoteCount++;
                            }
                            else if (quoteCount % 2 == 0)
                            {
                                if (current == ')')
                                {
                                    depth++;
                                }
                                else if (current == '(')
                                {
                                    depth--;
                                }
                            }
                            position--;
                        }
                    }
                    if (varName.StartsWith("(") && varName.EndsWith(")"))
                    {
                        //prepend the name of the method or object in front of the parenthesis
                        position--;
                        // Prepends the identifier or dotted member path in front of that
                        // parenthesis, as in "obj.Method(...)".
                        while (position > 0 && (wordRgx.IsMatch(source[position].ToString()) || source[position] == '.'))
                        {
                            varName = varName.Insert(0, source[position].ToString());
                            position--;
                        }
                    }
                    varName = varName.Trim();
                    content = varName + content.Substring(content.ToLower().IndexOf(".tostring(")).Trim();
                }
                string prefix = varName.ToLower() + ".tostring(";
                if (content.ToLower().StartsWith(prefix))
                {
                    token = "";
                    int argQuotes = 0, openBrackets = 0;
                    // Because the regex can overrun, the arguments are cut at the first ")" that
                    // is balanced and outside quotes. For "Foo(a).toString(\"N2\") + y", token is
                    // "\"N2\"" and content is trimmed to "Foo(a).toString(\"N2\")".
                    string arguments = content.Substring(prefix.Length);
                    for (int i = 0; i < arguments.Length; i++)
                    {
                        char current = arguments[i];
                        if (current == '"' && (i == 0 || arguments[i - 1] != '\\'))
                        {
                            argQuotes++;
                        }
                        else if (argQuotes % 2 == 0)
                        {
                            if (current == '(')
                            {
                                openBrackets++;
                            }
                            else if (current == ')' && openBrackets > 0)
                            {
                                openBrackets--;
                            }
                        }
                        if (current == ')' && openBrackets == 0 && argQuotes % 2 == 0)
                        {
                            break;
                        }
                        token += current.ToString();
                    }
                    content = content.Substring(0, prefix.Length) + token + ")";
                }
                else if (content.StartsWith("("))
                {
                    // Fallback: the token is the text from the last "(" (or below, the first "(")
                    // with every parenthesis removed.
                    token = content.Substring(content.LastIndexOf('(')).Replace("(", "").Replace(")", "");
                }
                else
                {
                    token = content.Substring(content.IndexOf('(')).Replace("(", "").Replace(")", "");
                }
                // A blank token means the call had no format, so it is not replaced.
                if (!string.IsNullOrWhiteSpace(token))
                {
                    if (varName.StartsWith("Int32("))
                    {
                        // Unwraps "Int32(x)" to "x": 6 skips "Int32(" and 7 also drops the closing
                        // ")".
                        varName = varName.Substring(6, varName.Length - 7);
                    }
                    // String.Replace rewrites every identical occurrence in result, not only the
                    // one found at m.Index.
                    result = result.Replace(content, $"PersonalizedToString({varName}, {token})");
                }
            }
            // Later passes must see the rewritten text, or they would match calls this pass
            // already converted.
            source = result;
        }
        #endregion toStringRgx
        #region executeFunctionRgx
        // Matches an ExecuteUserFunction(...) call immediately followed by a toString call, using
        // the same greedy format part as before.
        executeFunctionRgx = new Regex(@"((ExecuteUserFunction)\((.*)\))(\.toString){1}(\(\)|(\({1}""?\w*.{0,}[^\(\)]""?\){1}))");
        if (executeFunctionRgx.Matches(source).Count > 0)
        {
            foreach (Match m in executeFunctionRgx.Matches(source))
            {
                //isolate the ".ToString()", since we're reducing the string parts which reduces the indexing of the highlighted piece away from the end
                string content = m.Value.Substring(0, m.Value.LastIndexOf(".toString"));
                int startIndex = content.IndexOf("(") + 1;
                string segment = content.Substring(startIndex).ToString();
                // With "ExecuteUserFunction(g(x).toString(\"N2\"))", the match ends before the
                // final ")", and content is "ExecuteUserFunction(g(x)". The extra "(" inside
                // triggers the appended ")", giving a balanced call.
                bool isNested = segment.Contains("(");
                if (isNested)
                {
                    content += ")";
                }
                string token;
                // The format is read from the last "(" of the match, with parentheses removed, so
                // "(\"N2\")" yields "\"N2\"".
                token = m.Value.Substring(m.Value.LastIndexOf('(')).Replace("(", "").Replace(")", "");
                if (string.IsNullOrWhiteSpace(token))
                {
                    // A blank token means the call had no format argument, so only this match is
                    // skipped and later matches in this pass are still rewritten.
                    continue;
                }
                // The form followed by ")" is replaced first, so the ")" that content gained above
                // consumes the one left after the match. The plain replace then handles
                // occurrences without it.
                result = result.Replace($"{m.Value})", $"PersonalizedToString({content}, {token})");
                result = result.Replace(m.Value, $"PersonalizedToString({content}, {token})");
            }
            source = result;
        }
        #endregion executeFunctionRgx
        #region userFunctionRgx
        // Matches expressions starting with "SV" whose call closes with "))" right before
        // toString, such as a property lookup on a user object.
        userFunctionRgx = new Regex(@"(SV)\w*.\w*\((.*)\)(\)\.toString){1}(\(\)|(\({1}""?\w*.{0,}[^\(\)]""?\){1}))");
        if (userFunctionRgx.Matches(source).Count > 0)
        {
            //SV.<user_object>.GetPropertyValue("key").ToString()
            foreach (Match m in userFunctionRgx.Matches(source))
            {
                string content = m.Value;
                //isolate the ".ToString()", since we're reducing the string parts which reduces the indexing of the highlighted piece away from the end
                content = content.Substring(0, content.LastIndexOf(".toString"));
                int startIndex = content.IndexOf("(") + 1;
                string segment = content.Substring(startIndex).ToString();
                bool isNested = segment.Contains("(");
                if (isNested)
                {
                    content += ")";
                }
                string token;
                // Same token rule as the previous pass; a blank token skips only this match.
                token = m.Value.Substring(m.Value.LastIndexOf('(')).Replace("(", "").Replace(")", "");
                if (string.IsNullOrWhiteSpace(token))
                {
                    continue;
                }
                result = result.Replace($"{m.Value})", $"PersonalizedToString({content}, {token})");
                result = result.Replace(m.Value, $"PersonalizedToString({content}, {token})");
            }
        }
        #endregion userFunctionRgx
        // The last pass is not copied back into source; its output is returned directly from
        // result.
        return result;
    }
}
