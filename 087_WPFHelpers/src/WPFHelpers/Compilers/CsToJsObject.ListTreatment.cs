/*
 * Rewrites C#-shaped code text into JavaScript by string surgery in one method. It first turns "=
 * [ ... ]" literals into "new Array(...)" calls. It then applies each entry of the table from
 * GetGeneralReplacements: templates may hold a {0} slot for the receiver name and bracket markers
 * ([P, [R, [F)]), which are expanded by scanning parentheses and double quotes in the nearby text,
 * while ".Add(" is swapped only for single-argument calls. Last, enumerator loops (a "var ...
 * .GetEnumerator();" line plus a "while ($...MoveNext())" block) become index-based for loops.
 * Each pass works on the output of the one before.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
#nullable enable

namespace WPFHelpers.Compilers
{
    public partial class CsToJsObject : IDisposable
    {
        /// <summary>
        /// Returns null or empty input unchanged; otherwise returns the rewritten text after all
        /// passes have run on a single working string.
        /// </summary>
        public string JSCodeListTreatment(string codeToTreat)
        {
            string stringCode = null;
            if (string.IsNullOrEmpty(codeToTreat)) return codeToTreat;
            stringCode = codeToTreat;
            int index = -1;
            // Each pass rewrites the first remaining "= [" so the loop ends once none is left,
            // e.g. "x = [1, 2];" becomes "x = new Array(1, 2);".
            while (stringCode.Contains("= ["))
            {
                string connectorInstance = "= [";
                string closingInstance = "]";
                int openingIndex = stringCode.IndexOf(connectorInstance);
                // The list ends at the first "]" after the opener, so the content is everything
                // between "= [" and that bracket.
                int closingIndex = stringCode.IndexOf(closingInstance, openingIndex);
                string listContent = stringCode.Substring(openingIndex + connectorInstance.Length, closingIndex - openingIndex - connectorInstance.Length);
                stringCode = stringCode.Remove(closingIndex, closingInstance.Length);
                stringCode = stringCode.Remove(openingIndex + connectorInstance.Length, listContent.Length);
                stringCode = stringCode.Remove(openingIndex, connectorInstance.Length);
                // The old "= [content]" span has been removed, so inserting at openingIndex puts
                // the constructor in its place.
                string constructor = "= new Array(" + listContent + ")";
                stringCode = stringCode.Insert(openingIndex, constructor);
            }
            // Matches one word character; used to read identifiers one character at a time, both
            // backward and forward.
            Regex numericRegexCheck = new Regex(@"^\w+$");
            // Keys are handled in the table's enumeration order, and each rewrite is visible to
            // later keys.
            foreach (string currentPair in GetGeneralReplacements().Keys)
            {
                string replacement = "";
                index = stringCode.IndexOf(currentPair);
                GetGeneralReplacements().TryGetValue(currentPair, out replacement);
                // Templates with a format slot or any bracket marker need the receiver name and
                // call arguments worked out before substitution.
                if (replacement.Contains("{0}") || replacement.Contains("[P") || replacement.Contains("[R") || replacement.Contains("[F)]"))
                {
                    // A templated key not present in the text is skipped entirely.
                    if (index < 0) continue;
                    string instanceName = "";
                    bool withoutParenthesis = false;
                    int depth = 0;
                    int quoteCount = 0;
                    List<string> arguments = new List<string>();
                    int nameCharIndex = 1;
                    // Reads the identifier directly before the match, e.g. "list" in
                    // "list.Remove(".
                    while (index - nameCharIndex >= 0 && numericRegexCheck.IsMatch(stringCode[index - nameCharIndex].ToString()))
                    {
                        instanceName = instanceName.Insert(0, stringCode[index - nameCharIndex].ToString());
                        nameCharIndex++;
                    }
                    if (instanceName == "")
                    {
                        // With no identifier before the match but a " = " before it, the variable
                        // on the left of the assignment is used as the name.
                        if (index >= 3 && stringCode.Substring(index - 3, 3) == " = ")
                        {
                            index -= 3;
                            int assignedCharIndex = 1;
                            while (index - assignedCharIndex >= 0 && numericRegexCheck.IsMatch(stringCode[index - assignedCharIndex].ToString()))
                            {
                                instanceName = instanceName.Insert(0, stringCode[index - assignedCharIndex].ToString());
                                assignedCharIndex++;
                            }
                        }
                        else if (index > 0 && stringCode[index - 1] == ')')
                        {
                            // When the match follows ")", walks back to the matching "(" and takes
                            // the whole parenthesised text as the name; parentheses inside
                            // double-quoted strings are not counted.
                            int previousCharIndex = 1;
                            while (index - previousCharIndex - 1 >= 0)
                            {
                                char previousChar = stringCode[index - previousCharIndex];
                                instanceName = instanceName.Insert(0, previousChar.ToString());
                                if (previousChar == '"' && stringCode[index - previousCharIndex - 1] != '\\') quoteCount++;
                                else if (previousChar == ')' && quoteCount % 2 == 0) depth++;
                                else if (previousChar == '(' && quoteCount % 2 == 0) depth--;
                                if (previousChar == '(' && depth == 0 && quoteCount % 2 == 0) break;
                                previousCharIndex++;
                            }
                            index = index - instanceName.Length - 3;
                        }
                    }
                    quoteCount = 0;
                    depth = 0;
                    // The scan for arguments restarts at the first "(" after the first occurrence
                    // of the key.
                    index = stringCode.IndexOf(currentPair);
                    index = stringCode.IndexOf("(", index);
                    string currentArgument = "";
                    // Arguments are split only when the template uses [P markers; all occurrences
                    // of the key add to one shared list.
                    if (replacement.Contains("[P"))
                    {
                        int argumentCharIndex = 0;
                        while (index + argumentCharIndex < stringCode.Length)
                        {
                            char currentChar = stringCode[index + argumentCharIndex];
                            currentArgument += currentChar.ToString();
                            if (currentArgument == "(") currentArgument = "";
                            // A quote preceded by a backslash is treated as escaped and does not
                            // flip the in-string state.
                            if (currentChar == '"' && stringCode[index + argumentCharIndex - 1] != '\\') quoteCount++;
                            else if (currentChar == '(' && quoteCount % 2 == 0) depth++;
                            else if (currentChar == ')' && quoteCount % 2 == 0) depth--;
                            // Only commas at depth 1 (directly inside the call's own parentheses)
                            // separate arguments; the trailing comma is dropped.
                            if (currentChar == ',' && depth == 1 && quoteCount % 2 == 0)
                            {
                                arguments.Add(currentArgument.Remove(currentArgument.Length - 1));
                                currentArgument = "";
                            }
                            // The closing ")" of the call ends the last argument, e.g. "(a, f(b,
                            // c))" gives "a" and " f(b, c)" with the leading space kept.
                            if (currentChar == ')' && depth == 0 && quoteCount % 2 == 0)
                            {
                                if (currentArgument != "") arguments.Add(currentArgument.Remove(currentArgument.Length - 1));
                                index = stringCode.IndexOf(currentPair, index);
                                if (index <= 0) break;
                                currentArgument = "";
                                // Sets index one before the next call's "(" so that, after the
                                // increment below, the scan resumes on that "(".
                                index = stringCode.IndexOf("(", index) - 1;
                                argumentCharIndex = 0;
                            }
                            argumentCharIndex++;
                        }
                    }
                    // Every occurrence is replaced with the same text, so {0} gets the name found
                    // at the first occurrence.
                    stringCode = stringCode.Replace(currentPair, string.Format(replacement, instanceName));
                    int argumentPosition = 0;
                    // Markers are filled in order of appearance: the n-th [P marker gets the n-th
                    // collected argument, whatever text follows "[P".
                    while (stringCode.IndexOf("[P") >= 0)
                    {
                        depth = 0;
                        quoteCount = 0;
                        index = stringCode.IndexOf("[P");
                        string parameterIndex = "";
                        // A ")" inside the marker, as in "[P0)]", clears this flag, making the
                        // marker one character longer; the final value is also read by the [R
                        // pass.
                        withoutParenthesis = true;
                        int parameterCharIndex = 2;
                        while (index + parameterCharIndex < stringCode.Length && stringCode[index + parameterCharIndex] != ']')
                        {
                            if (stringCode[index + parameterCharIndex] == ')') withoutParenthesis = false;
                            else parameterIndex += stringCode[index + parameterCharIndex].ToString();
                            parameterCharIndex++;
                        }
                        // Removes "[P", the marker text, the closing "]" and the optional ")",
                        // e.g. 4 characters for "[P0]" and 5 for "[P0)]".
                        stringCode = stringCode.Remove(index, 3 + parameterIndex.Length + (!withoutParenthesis ? 1 : 0));
                        // Markers whose text starts with "I" still use up a position but insert
                        // nothing; missing arguments also leave nothing.
                        if (!parameterIndex.StartsWith("I") && arguments.Count > argumentPosition) stringCode = stringCode.Insert(index, arguments[argumentPosition]);
                        argumentPosition++;
                    }
                    string closureContent = "";
                    // [R markers are handled from the last to the first so that earlier positions
                    // are not shifted by the removals.
                    while (stringCode.IndexOf("[R") >= 0)
                    {
                        closureContent = "";
                        int removedLength = 0;
                        depth = 0;
                        quoteCount = 0;
                        index = stringCode.LastIndexOf("[R");
                        // The marker is four characters: "[R", the character that ends the
                        // removal, then "+" to also remove the character after it.
                        char endingChar = stringCode[index + 2];
                        bool includeNextChar = stringCode[index + 3] == '+';
                        int scanIndex = 4;
                        while (index + scanIndex < stringCode.Length)
                        {
                            char currentChar = stringCode[index + scanIndex];
                            // A "{" at top level starts collecting closure text, prefixed with
                            // "[", which is later moved in front of the marker.
                            if (currentChar == '{' && depth == 0 && quoteCount % 2 == 0) closureContent += "[";
                            if (closureContent.StartsWith("[") && currentChar != '{') closureContent += currentChar.ToString();
                            removedLength++;
                            if (currentChar == '"' && stringCode[index + scanIndex - 1] != '\\') quoteCount++;
                            if (currentChar == '(' && quoteCount % 2 == 0)
                            {
                                depth++;
                            }
                            else if (currentChar == ')' && depth > 0 && quoteCount % 2 == 0)
                            {
                                depth--;
                            }
                            else if ((currentChar == endingChar || currentChar == ';') && depth == 0 && quoteCount % 2 == 0)
                            {
                                // A ";" stops the scan but is kept in the text, while a matching
                                // ending character is removed with the span.
                                if (currentChar == ';') removedLength--;
                                break;
                            }
                            scanIndex++;
                        }
                        if (includeNextChar) removedLength++;
                        // When the last [P marker had no ")" and the ending character is ")", one
                        // character less is removed so that ")" remains.
                        stringCode = stringCode.Remove(index + 4, removedLength - (endingChar == ')' && withoutParenthesis ? 1 : 0));
                        // When closure text was collected, the two characters before the marker
                        // are removed as well and the closure text takes their place.
                        stringCode = stringCode.Remove(index - (closureContent.Length > 2 ? 2 : 0), 4 + (closureContent.Length > 2 ? 2 : 0));
                        if (closureContent.Length > 2) stringCode = stringCode.Insert(index - 2, closureContent);
                    }
                    // Each [F)] marker adds a ")" where the following expression ends at top
                    // level, i.e. at the first ";" or unmatched ")" outside quotes.
                    while (stringCode.IndexOf("[F)]") >= 0)
                    {
                        depth = 0;
                        quoteCount = 0;
                        index = stringCode.IndexOf("[F)]");
                        int functionCharIndex = 4;
                        while (index + functionCharIndex < stringCode.Length)
                        {
                            char currentChar = stringCode[index + functionCharIndex];
                            if (currentChar == '"' && stringCode[index + functionCharIndex - 1] != '\\') quoteCount++;
                            if (currentChar == '(' && quoteCount % 2 == 0)
                            {
                                depth++;
                            }
                            else if (currentChar == ')' && depth > 0 && quoteCount % 2 == 0)
                            {
                                depth--;
                            }
                            else if ((currentChar == ';' || currentChar == ')') && depth == 0 && quoteCount % 2 == 0)
                            {
                                // A "#" right before the marker adds an extra empty-string
                                // argument before the closing parenthesis.
                                if (stringCode[index - 1] == '#') stringCode = stringCode.Insert(index + functionCharIndex, ", \"\")");
                                else stringCode = stringCode.Insert(index + functionCharIndex, ")");
                                break;
                            }
                            functionCharIndex++;
                        }
                        stringCode = stringCode.Remove(index, 4);
                    }
                }
                else if (currentPair == ".Add(")
                {
                    // Each ".Add(" is checked on its own, with the text up to the next ")"
                    // deciding whether it has one argument.
                    int addIndex = stringCode.IndexOf(currentPair);
                    while (addIndex >= 0 && addIndex < stringCode.Length)
                    {
                        int closingIndex = stringCode.IndexOf(")", addIndex);
                        if (closingIndex <= 0) break;
                        // No comma before the first ")" means a single argument, e.g. "x.Add(y)";
                        // calls such as "x.Add(k, v)" are left unchanged.
                        if (stringCode.Substring(addIndex, closingIndex - addIndex).Split(",", StringSplitOptions.None).Length == 1)
                        {
                            stringCode = stringCode.Substring(0, addIndex) + replacement + stringCode.Substring(addIndex + currentPair.Length);
                            closingIndex = stringCode.IndexOf(")", addIndex);
                        }
                        // The search resumes after that ")" so the same call is not looked at
                        // again.
                        addIndex = stringCode.IndexOf(currentPair, closingIndex + 1);
                    }
                }
                else
                {
                    // Keys without template markers are replaced literally everywhere.
                    stringCode = stringCode.Replace(currentPair, replacement);
                }
            }
            // Enumerator loops are rewritten from the last to the first so that text edits do not
            // shift positions still to be processed.
            index = stringCode.LastIndexOf(".GetEnumerator();\r\n");
            while (index >= 0)
            {
                string collectionName = "";
                int nameIndex = index - 1;
                // Walks back from ".GetEnumerator" and collects characters until a space, which
                // yields the collection expression; the walk stops at " var ", whose "var" marks
                // the start of the line to remove.
                while (nameIndex >= 0)
                {
                    if (!collectionName.StartsWith(" ")) collectionName = collectionName.Insert(0, stringCode[nameIndex].ToString());
                    if (stringCode.Substring(nameIndex).StartsWith(" var "))
                    {
                        collectionName = collectionName.Trim();
                        index = nameIndex + 1;
                        break;
                    }
                    nameIndex--;
                }
                // Removes from "var" through the end of the GetEnumerator line, including its
                // "\r\n".
                stringCode = stringCode.Remove(index, stringCode.LastIndexOf(".GetEnumerator();\r\n") - index + ".GetEnumerator();\r\n".Length);
                string indentation = "";
                int currentIndex = index;
                bool hasLoopStart = stringCode.IndexOf("while ($", currentIndex) >= 0;
                // Removes the text up to "while ($" while keeping a copy, so only the indentation
                // of the while line is left as the prefix of the loop header below.
                while (hasLoopStart && currentIndex < stringCode.Length)
                {
                    indentation += stringCode[currentIndex].ToString();
                    if (indentation.EndsWith("while ($")) break;
                    stringCode = stringCode.Remove(currentIndex, 1);
                }
                indentation = indentation.Replace("while ($", "");
                // The expected loop opening; the item variable is declared on the first line
                // inside its braces.
                string loopHeader = ".MoveNext())\r\n" + indentation + "{\r\n" + indentation + "    var ";
                int itemIndex = stringCode.IndexOf(loopHeader, index);
                if (itemIndex >= 0)
                {
                    string itemName = "";
                    itemIndex += loopHeader.Length;
                    int itemNameIndex = itemIndex;
                    // The item name is the text between that "var " and the following " = ".
                    while (itemNameIndex < stringCode.Length && !stringCode.Substring(itemNameIndex).StartsWith(" = "))
                    {
                        itemName += stringCode[itemNameIndex].ToString();
                        itemNameIndex++;
                    }
                    itemIndex = stringCode.IndexOf("\r\n", itemIndex);
                    // Removes from the "$" through the end of the item line, so the while header,
                    // its "{" and the item declaration are all replaced.
                    stringCode = stringCode.Remove(index, itemIndex - index);
                    string indexName = "";
                    // The index variable name is the collection expression with non-word
                    // characters dropped, e.g. "this.items" gives "thisitems", so the counter
                    // becomes "thisitemsChildrenIndex".
                    for (int currentCharIndex = 0; currentCharIndex < collectionName.Length; currentCharIndex++)
                    {
                        indexName += numericRegexCheck.IsMatch(collectionName[currentCharIndex].ToString()) ? collectionName[currentCharIndex].ToString() : "";
                    }
                    // Picks each element by runtime type: get_Item for JSList, a JSKeyValuePair
                    // built from matching keys and values for JSDictionary, and plain indexing for
                    // anything else.
                    string itemDeclaration = "var " + itemName + " = " + collectionName + " instanceof JSList ? " + collectionName + ".get_Item(" + indexName + "ChildrenIndex) : " + collectionName + " instanceof JSDictionary ? new JSKeyValuePair(" + collectionName + ".get_Keys()[" + indexName + "ChildrenIndex], " + collectionName + ".get_Values()[" + indexName + "ChildrenIndex]) : " + collectionName + "[" + indexName + "ChildrenIndex];";
                    stringCode = stringCode.Insert(index, "for (var " + indexName + "ChildrenIndex = 0; " + indexName + "ChildrenIndex < " + collectionName + ".length; " + indexName + "ChildrenIndex++) {\n\r" + itemDeclaration);
                }
                // Looks for the next enumerator line, which lies earlier in the text because this
                // one has been removed.
                index = stringCode.LastIndexOf(".GetEnumerator();\r\n");
            }
            return stringCode;
        }

    }
}
