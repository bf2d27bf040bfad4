/*
 * Converts the C# script of each CsToJsObject into JavaScript. Each tag access that the script
 * writes to is first swapped for a numbered toReplace placeholder, and its text is kept in the
 * shared replaces map. The placeholder is then declared with a type taken from the tag, and the
 * code goes through the class's other converters. A second loop puts the original access text back
 * into JsCode and applies the final text fixes. The first loop must finish for every element
 * before the batch converters and the second loop run, because both loops read the same replaces
 * entries.
 */
namespace Graphics
{
    #region Usings

    using System.Collections.Generic;
    using System.Linq;

    using Kernel.Tag;

    using WPFHelpers.Compilers;

    #endregion

    public partial class GDocument
    {
        #region Scripts

        /// <summary>
        /// Elements are changed in place through CsCode and JsCode. The returned list is the one
        /// produced by the last batch converter.
        /// </summary>
        public CsToJsStructure ConvertScriptCsToJs(CsToJsStructure csToJsObjects)
        {
            const string tagAccess = "ScriptTagValues[GetKey(";
            // Used to decide whether a placeholder in JsCode is directly followed by an operator,
            // in which case every occurrence of its name is swapped back.
            char[] operatorChars = new char[] { '=', '+', '-', '/', '*', '%' };
            // Spellings that a placeholder declaration may take in JsCode; for each placeholder
            // the first spelling found is deleted.
            string[] declarationTypes = new string[]
            {
                "System.Object.ctor()", "object()", "System.Int32.ctor()", "System.Boolean.ctor()", "System.Single.ctor()",
                "System.Object()", "System.Int32()", "System.Boolean()", "System.Single()", "System.Double()"
            };
            // Operators that count as a write when the placeholder's type is chosen; "==" is
            // included, so a comparison also selects a tag-based type.
            List<string> operators = new List<string>() { "==", "++", "--", "+=", "-=", "*=", "/=", "%=" };
            // Maps each element to its placeholders: key n is the number in toReplace{n}, and the
            // value is the exact tag-access text it replaced. Keys run from 0 in the order
            // accesses were found.
            Dictionary<CsToJsObject, Dictionary<int, string>> replaces = new Dictionary<CsToJsObject, Dictionary<int, string>>();

            for (int index = 0; index < csToJsObjects.Count; index++)
            {
                CsToJsObject element = csToJsObjects[index];
                // Strips the float-parsing wrapper around tag reads so the scanners below see the
                // bare ScriptTagValues[GetKey(...)] access. Only the "))))" closing each wrapper
                // is removed.
                string csString = StripFloatWrapper(element.CsCode);
                int i, j, k = 0;

                // Tag accesses followed on their line by balanced parentheses and written to
                while (k < csString.Length)
                {
                    i = csString.IndexOf(tagAccess, k);
                    if (i == -1)
                    {
                        break;
                    }
                    // When ")]" is missing, IndexOf gives -1, so j is 1; the next check uses that
                    // to stop scanning.
                    j = csString.IndexOf(")]", i) + 2;
                    if (j == 1)
                    {
                        break;
                    }

                    // Only the rest of the current line, up to "\r", is checked for balanced
                    // parentheses. With no "\r" the rest of the script is used.
                    int lineEnd = csString.IndexOf("\r", j);
                    string rest = lineEnd >= 0 ? csString.Substring(j, lineEnd - j) : csString.Substring(j);
                    bool balanced = rest.Count(DelegateCache.CharTests.IsClosingParenthesis) == rest.Count(DelegateCache.CharTests.IsOpeningParenthesis);

                    // The four IsAfterParenthesis checks reject accesses compared with >, !=, < or
                    // == before the next ")", which are reads inside a condition. IsModified then
                    // requires a write before the next ";".
                    if (balanced && IsAfterParenthesis(csString, ">", j) && IsAfterParenthesis(csString, "!=", j)
                        && IsAfterParenthesis(csString, "<", j) && IsAfterParenthesis(csString, "==", j) && IsModified(csString, j))
                    {
                        // ReplaceTagAccess sets k just past the inserted placeholder, so scanning
                        // continues after it.
                        csString = ReplaceTagAccess(element, csString, i, j, out k);
                    }
                    else
                    {
                        // The access is left as it is and the scan moves past its ")]".
                        k = j;
                    }
                }

                // Tag accesses outside of a call and written to
                k = 0;
                // Accesses already replaced in the first pass no longer match tagAccess, so this
                // pass only sees the ones that pass skipped.
                while (k < csString.Length)
                {
                    i = csString.IndexOf(tagAccess, k);
                    if (i == -1)
                    {
                        break;
                    }
                    j = csString.IndexOf(")]", i) + 2;
                    if (j == 1)
                    {
                        break;
                    }

                    int closeIndex = csString.IndexOf(")", j);
                    // A ")" that first appears after the line break means the access is not inside
                    // a call. If no "\r" follows, IndexOf gives -1 and outsideCall is always true.
                    bool outsideCall = closeIndex == -1 || closeIndex > csString.IndexOf("\r", j);

                    if (outsideCall && IsAfterParenthesis(csString, ">", j) && IsAfterParenthesis(csString, "!=", j)
                        && IsAfterParenthesis(csString, "<", j) && IsAfterParenthesis(csString, "==", j) && IsModified(csString, j))
                    {
                        csString = ReplaceTagAccess(element, csString, i, j, out k);
                    }
                    else
                    {
                        k = j;
                    }
                }

                if (replaces.ContainsKey(element))
                {
                    Dictionary<int, string> elementReplaces = replaces[element];

                    // Goes from the highest index down. Each declaration is put at the front, so
                    // toReplace0 ends up first.
                    for (int n = elementReplaces.Count - 1; n >= 0; n--)
                    {
                        string declaration = string.Concat("var toReplace", n, " ");
                        string variable = declaration.TrimEnd();

                        int position = csString.IndexOf(variable);
                        bool located = false;
                        while (!located)
                        {
                            if (position < 0)
                            {
                                located = true;
                            }
                            // Skips matches such as "var toReplace1" inside "var toReplace12" by
                            // looking for a digit right after the match.
                            if (csString.Length > position + variable.Length && char.IsNumber(csString[position + variable.Length]))
                            {
                                position = csString.IndexOf(variable, position + 1);
                            }
                            else
                            {
                                located = true;
                            }
                        }

                        if (position < 0)
                        {
                            continue;
                        }

                        int nameIndex = csString.IndexOf(string.Concat("toReplace", n), position);
                        if (nameIndex < 0)
                        {
                            continue;
                        }
                        // Cuts out the text between the match and the bare name, which is the "var
                        // " prefix. The placeholder becomes a plain use, and a declaration is
                        // added at the top.
                        csString = string.Concat(csString.Substring(0, position), csString.Substring(nameIndex));

                        string original = elementReplaces[n];
                        ITypeString tag = null;
                        // The +1 skips one character after "GetKey(", and keyEnd - keyStart - 1
                        // drops the one before ")]". So GetKey("#A.b")] gives #A.b, then A.b after
                        // '#' is removed, with screen name A.
                        int keyStart = original.IndexOf("GetKey(") + "GetKey(".Length + 1;
                        int keyEnd = original.IndexOf(")]", keyStart);

                        if (original.Contains("GetKey"))
                        {
                            string tagName = original.Substring(keyStart, keyEnd - keyStart - 1).Replace("#", "");
                            string screenName = tagName.Contains('.') ? tagName.Substring(0, tagName.IndexOf('.')) : tagName;

                            // Uses the tag only when that screen has an entry and the enumerator
                            // yields at least one item for the full name.
                            if (screenTags.Dic.ContainsKey(screenName))
                            {
                                ScreenTagEnumerator enumerator = new ScreenTagEnumerator(string.Concat("#", tagName), screenTags.Dic[screenName], false);
                                if (enumerator.MoveNext())
                                {
                                    tag = ScreenTagEnumerator.GetMember(tagName, screenTags.Dic);
                                }
                                enumerator.Dispose();
                            }
                        }

                        // Falls back to the runtime tag lookup, keeping any '#' in the name.
                        if (tag == null)
                        {
                            string tagName = original.Substring(keyStart, keyEnd - keyStart - 1);
                            // Replaces the text from just before the first '+' to just after the
                            // second with "0". For example, "a + i.ToString() + b" becomes "a0b",
                            // so a built index becomes a fixed 0.
                            if (tagName.Contains("ToString()"))
                            {
                                int firstPlus = tagName.IndexOf("+");
                                int secondPlus = tagName.IndexOf("+", firstPlus + 1);
                                tagName = string.Concat(tagName.Substring(0, firstPlus - 1), "0", tagName.Substring(secondPlus + 2));
                            }
                            if (tagName.Contains(";"))
                            {
                                tagName = tagName.Substring(0, tagName.IndexOf(";"));
                            }
                            tag = TagManager.GetRuntimeTagFromTagName(tagName);
                        }

                        // An unresolved tag still gets a declaration, always as object.
                        if (tag == null)
                        {
                            csString = string.Concat(declaration.TrimEnd(), " = new object();\n", csString);
                            continue;
                        }

                        // Finds the first occurrence of Replace{n}, which is part of the
                        // toReplace{n} name. Operators are looked for from there.
                        int usage = csString.IndexOf(string.Concat("Replace", n));
                        bool modified = false;
                        foreach (string op in operators)
                        {
                            if (!csString.Contains(op))
                            {
                                continue;
                            }
                            int opIndex = csString.IndexOf(op, usage);
                            if (opIndex < 0)
                            {
                                continue;
                            }
                            int semicolon = csString.IndexOf(";", usage);
                            // An operator counts only if it comes before the next ";" after that
                            // use, or if no ";" follows.
                            if (semicolon < 0 || opIndex < semicolon)
                            {
                                modified = true;
                                break;
                            }
                        }

                        declaration = declaration.Trim();
                        string type;
                        if (modified)
                        {
                            if (tag.StringType == EnumTagType.Int.ToString())
                            {
                                type = "int";
                            }
                            else if (tag.StringType == EnumTagType.Bool.ToString())
                            {
                                type = "bool";
                            }
                            else if (tag.StringType == EnumTagType.Double.ToString())
                            {
                                type = "double";
                            }
                            else
                            {
                                type = "object";
                            }
                        }
                        else if (csString.Contains(string.Concat("(toReplace", n, ")")) || csString.Contains(string.Concat("(!toReplace", n, ")")))
                        {
                            type = "bool";
                        }
                        else
                        {
                            type = "object";
                        }
                        csString = string.Concat(declaration, " = new ", type, "();\n", csString);
                    }
                }

                // These converters run per element on the code that has placeholders. Their result
                // becomes the element's CsCode for the batch steps below.
                csString = CheckServices(csString, ServiceList);
                csString = parseGraphicsFunctions(csString);
                csString = parseSetScreenWithTags(csString);
                element.CsCode = parseSetScreenFunction(csString);
            }

            // These four run over the whole list after every element has been through the first
            // loop.
            csToJsObjects = parseOperationsEqualCsToJs(csToJsObjects);
            csToJsObjects = ConvertObjectCsToJs(csToJsObjects, "");
            csToJsObjects = ConvertAndReplaceInt(csToJsObjects);
            csToJsObjects = ConvertAndReplaceObjectsProperties(csToJsObjects);

            for (int index = 0; index < csToJsObjects.Count; index++)
            {
                CsToJsObject element = csToJsObjects[index];

                // An element with no JS output yet falls back to its converted C# text.
                if (string.IsNullOrEmpty(element.JsCode) && !string.IsNullOrEmpty(element.CsCode))
                {
                    element.JsCode = element.CsCode;
                }

                if (ServiceList.Count > 0)
                {
                    element.JsCode = ParseServiceScript(element.JsCode, ServiceList);
                }

                if (replaces.ContainsKey(element))
                {
                    Dictionary<int, string> elementReplaces = replaces[element];

                    for (int n = elementReplaces.Count - 1; n >= 0; n--)
                    {
                        foreach (string declarationType in declarationTypes)
                        {
                            // Deletes the declaration that was put at the front, so no placeholder
                            // variable reaches JsCode.
                            string declaration = string.Concat("var toReplace", n, " = new ", declarationType, ";");
                            if (element.JsCode.Contains(declaration))
                            {
                                element.JsCode = element.JsCode.Replace(declaration, "");
                                break;
                            }
                        }

                        string csString = string.Concat("toReplace", n, " ");
                        string name = csString.TrimEnd();

                        // Skips a placeholder whose name no longer appears, for example after a
                        // converter rewrote it.
                        if (!elementReplaces.ContainsKey(n) || !element.JsCode.Contains(name))
                        {
                            continue;
                        }

                        // Only the first occurrence's next character is checked; when it is an
                        // operator, every occurrence of the name is replaced.
                        if (element.JsCode.Substring(element.JsCode.IndexOf(name)).Substring(name.Length).IndexOfAny(operatorChars) == 0)
                        {
                            // Plain Replace also matches longer indexes, so placeholders are handled
                            // from the highest index down and longer names are already gone.
                            element.JsCode = element.JsCode.Replace(name, elementReplaces[n]);
                        }
                        else
                        {
                            // Otherwise only the name followed by a space, "=", "<" or ">", or
                            // wrapped as (x) or (!x), is swapped back.
                            element.JsCode = element.JsCode.Replace(csString, elementReplaces[n]);
                            element.JsCode = element.JsCode.Replace(string.Concat("toReplace", n, "="), string.Concat(elementReplaces[n], "="));
                            element.JsCode = element.JsCode.Replace(string.Concat("toReplace", n, "<"), string.Concat(elementReplaces[n], "<"));
                            element.JsCode = element.JsCode.Replace(string.Concat("toReplace", n, ">"), string.Concat(elementReplaces[n], ">"));
                            element.JsCode = element.JsCode.Replace(string.Concat("(toReplace", n, ")"), string.Concat("(", elementReplaces[n], ")"));
                            element.JsCode = element.JsCode.Replace(string.Concat("(!toReplace", n, ")"), string.Concat("(!", elementReplaces[n], ")"));
                        }
                    }
                }

                element.JsCode = element.JsCode.TrimStart();

                if (element.JsCode.Contains(".ToString()"))
                {
                    element.JsCode = element.JsCode.Replace(".ToString()", ".toString()");
                }

                // This must run after the placeholders are restored. If it ran first, toReplace
                // names would become toreplace and no longer match. ReplaceTagsFromRecipe is then
                // set back to its capital form.
                if (element.JsCode.Contains("Replace"))
                {
                    element.JsCode = element.JsCode.Replace("Replace", "replace");
                    if (element.JsCode.Contains("replaceTagsFromRecipe"))
                    {
                        element.JsCode = element.JsCode.Replace("replaceTagsFromRecipe", "ReplaceTagsFromRecipe");
                    }
                }

                element.JsCode = ParseSplit(element.JsCode);

                // Adds the tag-update code, indented with four tabs, only for elements flagged as
                // able to assign tag values.
                if (element.CanAssingValueToTag)
                {
                    element.JsCode = InjectUpdateTagCode(element.JsCode, "\t\t\t\t");
                }
            }

            return csToJsObjects;

            // Removes the float-parsing wrapper prefix and its four closing parentheses and keeps
            // the inner argument. For example,
            // CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(x)))) becomes x.
            string StripFloatWrapper(string code)
            {
                const string wrapper = "CheckNumberOfDecimals(ParseTagFloat(GetTagNumber(parseFloat(";
                int start = code.IndexOf(wrapper);
                while (start >= 0)
                {
                    int pos = start + wrapper.Length;
                    int depth = 0;
                    // Counts nested parentheses to find the ")" that closes the parseFloat
                    // argument at depth 0.
                    for (; pos < code.Length; pos++)
                    {
                        if (code[pos] == '(')
                        {
                            depth++;
                        }
                        else if (code[pos] == ')')
                        {
                            if (depth == 0)
                            {
                                break;
                            }
                            depth--;
                        }
                    }
                    // If the closer is not followed by "))))" or the text ends, all further
                    // stripping stops, not just this wrapper.
                    if (pos + 4 > code.Length || string.CompareOrdinal(code, pos, "))))", 0, 4) != 0)
                    {
                        break;
                    }
                    code = string.Concat(code.Substring(0, start), code.Substring(start + wrapper.Length, pos - start - wrapper.Length), code.Substring(pos + 4));
                    // Searches again from the same start, so a wrapper that was inside the removed
                    // argument is also stripped.
                    start = code.IndexOf(wrapper, start);
                }
                return code;
            }

            bool IsAfterParenthesis(string code, string token, int from)
            {
                int tokenIndex = code.IndexOf(token, from);
                // True when the token does not follow, or comes after the first ")". If no ")"
                // follows, IndexOf gives -1 and any token that is found counts as after.
                return tokenIndex == -1 || tokenIndex > code.IndexOf(")", from);
            }

            bool IsModified(string code, int from)
            {
                int semicolon = code.IndexOf(";", from);
                int assign = code.IndexOf("=", from);
                int increment = code.IndexOf("++", from);
                int decrement = code.IndexOf("--", from);
                // If no ";" follows, the semicolon index is -1 and this returns false. "=" also
                // matches inside "==", "!=", "<=" and ">=".
                return (assign >= 0 && assign < semicolon)
                    || (increment >= 0 && increment < semicolon)
                    || (decrement >= 0 && decrement < semicolon);
            }

            string ReplaceTagAccess(CsToJsObject owner, string code, int start, int end, out int next)
            {
                if (!replaces.ContainsKey(owner))
                {
                    replaces.Add(owner, new Dictionary<int, string>());
                }
                // The placeholder number is the map's current count, so numbers are consecutive
                // from 0 for each element.
                string variable = string.Concat("var toReplace", replaces[owner].Count);
                replaces[owner].Add(replaces[owner].Count, code.Substring(start, end - start));
                code = string.Concat(code.Substring(0, start), variable, code.Substring(end));
                // Returns the position just past the inserted placeholder so the caller's scan
                // does not match it again.
                next = code.IndexOf(variable, start) + variable.Length;
                return code;
            }
        }

        #endregion
    }
}
