/*
 * Rewrites script text for a graphic object in two ways. First, calls to user library functions
 * listed in the configured auto-complete table are prefixed with "SmartView.", newlines are
 * removed from their argument list, and the parent document processes the script again. Second, a
 * script function is built that writes a property value back into the tag behind an expression.
 * ParseUserFuntion uses StripNewlinesInRange to join the arguments, while BuildPropertyWriteScript
 * stands on its own. ParseUserFuntion returns an empty string when there is no parent document.
 */
using System;
using System.Collections.Generic;
using ConfigSuite.Configuration;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObject : Editors.AbstractPropertyContainer, IGraphicObject, Editors.ISelectable
    {
        // Parse user functions in a script, such as
        // SmartView.MainDoc.get_Bool(obj) and
        // SmartView.MainDoc.set_Bool(md, true),
        // each call is qualified with "SmartView." and its arguments are joined onto one line
        protected string ParseUserFuntion(string code, ref bool found)
        {
            if (string.IsNullOrEmpty(code))
                return "";

            if (ParentDocument == null)
                return "";

            foreach (var func in ConfigHelper.AutoCompleteUserFunctions.Keys)
            {
                if (!ConfigHelper.AutoCompleteUserFunctions.TryGetValue(func, out List<string>? names))
                    continue;

                foreach (var name in names)
                {
                    if (!code.Contains(func + "." + name + "("))
                        continue;

                    // If any call already has the prefix, the script counts as processed and the
                    // whole name is skipped, so the Replace below never prefixes a call twice.
                    if (code.Contains("SmartView." + func + "." + name + "("))
                        continue;

                    found = true;
                    // Replace prefixes every occurrence, but only the first occurrence gets its
                    // arguments joined below.
                    code = code.Replace(func + "." + name + "(", "SmartView." + func + "." + name + "(");

                    var index = code.IndexOf("SmartView." + func + "." + name + "(");
                    var from = index + ("SmartView." + func + "." + name + "(").Length;
                    // The scan starts just after the opening bracket and counts nested brackets in
                    // left until it meets a closing bracket at depth zero. For "f(a(b)\n)", the
                    // inner ')' lowers left back to 0 and the outer ')' ends the call. If no
                    // bracket is found, the index stays -1, StripNewlinesInRange sees an invalid
                    // range, and the code is left unchanged.
                    var firstRightBracketIndex = -1;
                    var left = 0;
                    for (int i = from; i < code.Length; i++)
                    {
                        if (code[i] == ')')
                        {
                            if (left == 0)
                            {
                                firstRightBracketIndex = i;
                                break;
                            }

                            left--;
                            firstRightBracketIndex = i;
                            continue;
                        }

                        if (code[i] == '(')
                        {
                            left++;
                            continue;
                        }
                    }

                    code = StripNewlinesInRange(code, index, firstRightBracketIndex);
                    // The parent document reprocesses the script after each rewritten name, so
                    // later names are matched against its output.
                    code = ParentDocument.ParseUserFunctionLibraryScript(code);
                }
            }

            return code;
        }

        private string StripNewlinesInRange(string text, int start, int end)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }

            // Bounds that are out of range return the text untouched, so Substring below never
            // gets an invalid range.
            if (start < 0 || start > end)
            {
                return text;
            }

            if (end >= text.Length)
            {
                return text;
            }

            var s1 = text.Substring(0, start);
            // The range includes both ends, so the closing bracket at end stays. Only '\n' is
            // removed, so a '\r' from CRLF text remains.
            var si = text.Substring(start, end - start + 1);
            var s2 = text.Substring(end + 1);
            si = si.Replace("\n", "");
            return string.Concat(s1, si, s2);
        }

        // Builds a script function that writes the property value back to the tag
        // read by the expression, applying the inverse of its arithmetic operation
        private string BuildPropertyWriteScript(string expression, string propertyName)
        {
            var parsed = ParentDocument.Parse(expression, out var tags, false, false).TrimEnd('\n');
            if (string.IsNullOrEmpty(tags))
                return "";

            // Tags come back joined by '$' and only the last one is used. It must end with ';' and
            // an integer index, so "Tank1;3" gives tag "Tank1" and index 3.
            var tagParts = tags.TrimEnd('$').Split('$', StringSplitOptions.None);
            var tag = tagParts[tagParts.Length - 1];
            var indexText = tag.Substring(tag.LastIndexOf(";") + 1);
            var script = string.Empty;
            if (!int.TryParse(indexText, out int tagIndex))
                return script;

            tag = tag.Substring(0, tag.LastIndexOf(";"));
            script = "\n\t\t\t" + Name.Text + ".writeScriptTagExprSizeLocation = function() {\n";

            var operation = "";
            var prefix = "";
            string? inverseOperator = null;
            // The first operator found, in the order +, -, *, /, decides the inverse. An
            // expression with no operator leaves the operation empty and writes the property value
            // as it is.
            if (parsed.Contains("+"))
                inverseOperator = "-";
            else if (parsed.Contains("-"))
                inverseOperator = "+";
            else if (parsed.Contains("*"))
                inverseOperator = "/";
            else if (parsed.Contains("/"))
                inverseOperator = "*";

            if (!string.IsNullOrEmpty(inverseOperator))
            {
                var operands = parsed.Split(new[] { '+', '-', '*', '/' }, StringSplitOptions.TrimEntries);
                foreach (var operand in operands)
                {
                    if (double.TryParse(operand, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double constant))
                    {
                        // Only the first numeric operand is used. When the constant comes first
                        // and the original operator was - or /, the operation inverts to itself:
                        // "10 - Tag" writes 10 - value and "100 / Tag" writes 100 / value.
                        // Otherwise "Tag * 2" writes value / 2.
                        if (operand == operands[0] && (inverseOperator == "+" || inverseOperator == "*"))
                            prefix = constant.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (inverseOperator == "+" ? "-" : "/") + " ";
                        else
                            operation = " " + inverseOperator + " " + constant.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }
                }
            }

            // For a property Width on an object named Obj with "Tag * 2", this produces "var
            // newValue = Obj.get_Width() / 2;".
            script += "\t\t\t\tvar newValue = " + prefix + Name.Text + ".get_" + propertyName + "()" + operation + ";\n";
            script += "\t\t\t\tDirectWriteTag(\"" + tag + "\", " + tagIndex.ToString() + ", newValue);\n";
            script += "\t\t\t}\n";
            return script;
        }
    }
}
