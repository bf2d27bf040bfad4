/*
 * Rewrites script source text for the scripting region of the document. Two methods swap
 * references to the .NET random-number and file classes for the script-side names JSRandom and
 * PHIFile. A third finds calls that set a selected array index on a named MultiTagViewer from
 * Items and inserts a generated JavaScript snippet after each such statement. The methods share no
 * state, and each returns a new string.
 */
using ConfigSuite.Security;
using ConfigSuite;
using Graphics.Objects.Properties;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic.Filtering;
using Kernel.Logic;
using Kernel.Measures;
using Kernel.Tag;
using Kernel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using Editors;
using System.Printing;
using System.Windows.Automation;
using System.Security.Cryptography;
using Kernel.Logic.Types;


namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        # region Scripting

        public string ParseRandom(string js)
        {
            string str = js;
            // The dots in the pattern are unescaped, so they match any character, not only a
            // literal dot.
            var matches = new Regex(@"new System.Random").Matches(str);
            int i = 0;

            // The pattern always matches at least one character, so i stays 0. Each pass replaces
            // the first match and searches again. The loop ends because "new JSRandom" does not
            // match the pattern.
            while (matches.Count > 0)
            {
                var item = matches[i];

                if (!string.IsNullOrEmpty(item.ToString()))
                {
                    var regex = new Regex(@"new System.Random");
                    str = str.Remove(item.Index, item.ToString().Length);
                    str = str.Insert(item.Index, "new JSRandom");
                    matches = regex.Matches(str);
                }
                else
                    i++;
            }

            return str;
        }

        public string ParseFileFunctions(string js)
        {
            string str = js;
            // The trailing dot matches any one character, so that character is removed along with
            // the prefix and replaced by the literal dot in "PHIFile.".
            var matches = new Regex(@"System.IO.File.").Matches(str);
            int i = 0;

            while (matches.Count > 0)
            {
                var item = matches[i];

                if (!string.IsNullOrEmpty(item.ToString()))
                {
                    var regex = new Regex(@"System.IO.File.");
                    str = str.Remove(item.Index, item.ToString().Length);
                    str = str.Insert(item.Index, "PHIFile.");
                    matches = regex.Matches(str);
                }
                else
                    i++;
            }

            return str;
        }

        public string ParseSetSelectedArrayIndex(string code)
        {
            string result = code;
            // ".*" is greedy and stops at a line break, so a match runs to the last ")" on its
            // line. The leading dot consumes the character just before "set_", normally the
            // member-access dot.
            var regex = new Regex(@".set_SelectedArrayIndex\(.*\)");
            var matches = regex.Matches(result);
            char[] chars = new char[] { ' ', '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!' };
            // Matches come from the original text, so offset adds the length of every script
            // inserted so far to map match positions into result.
            int offset = 0;
            string str;

            if (matches.Count > 0)
            {
                foreach (Match match in matches)
                {
                    if (string.IsNullOrEmpty(match.ToString()))
                        continue;

                    str = result.Substring(0, match.Index + offset);

                    // Each pass cuts after the last occurrence of one separator, so the final str
                    // contains none of them. For example, "  x = grid1" before the match becomes
                    // "grid1", the receiver name.
                    for (int h = 0; h < chars.Length; h++)
                    {
                        if (!str.Contains(chars[h]))
                            continue;

                        str = str.Substring(str.LastIndexOf(chars[h]) + 1);
                    }

                    if (!(Items.FirstOrDefault(o => o.Name.Text == str) is MultiTagViewer gMultiTag))
                        continue;

                    // The script goes right after the first ";" that follows the match, which is
                    // the end of the setter statement.
                    var index = result.IndexOf(";", match.Index + offset + match.ToString().Length) + 1;
                    var script = string.Empty;

                    // When the selected index is bound to a tag expression, the parsed expression
                    // is assigned the viewer's selectedArrayIndex, guarded against undefined.
                    if (gMultiTag.SelectedIndex.LogicalExpr is ILogicalUnit logicalUnit && logicalUnit.HasTagExpression)
                    {
                        var expression = gMultiTag.ParentDocument.Parse(gMultiTag.SelectedIndex.Expression, out _, false, false).TrimEnd('\n');

                        script += "\nif(" + expression + " != undefined)\n";
                        script += "{\n\t\t\t" + expression + " = " + str + ".selectedArrayIndex;\n}\n";
                    }
                    else
                    {
                        var name = gMultiTag.Name.Text;

                        // Without a binding, the snippet clears and then re-applies the
                        // "highlight" class on the row of table "tbl"+name whose position equals
                        // selectedArrayIndex. When cellspacing is nonzero, even rows are skipped
                        // and the row position is halved, so rows 1, 3, 5 map to 0, 1, 2.
                        script += "\n\t\t$(\"#tbl" + name + " .highlight\").removeClass(\"highlight\");\n";
                        script += "\t\tlet cellSpacing = " + name + ".cellspacing != 0;\n";
                        script += "\t\tlet index = 0;\n";
                        script += "\t\t$('#tbl" + name + " > tbody').find('tr').each(function () {\n";
                        script += "\t\t\tvar line = $(this);\n";
                        script += "\t\t\tif(cellSpacing && line.index() % 2 == 0)\n";
                        script += "\t\t\t\treturn\n";
                        script += "\t\t\tif(cellSpacing)\n";
                        script += "\t\t\t\t\tindex = parseInt(line.index() / 2);\n";
                        script += "\t\t\telse\n";
                        script += "\t\t\t\tindex = line.index();\n";
                        script += "\t\t\tif(index.toString() == " + name + ".selectedArrayIndex) {\n";
                        script += "\t\t\t\tline.addClass(\"highlight\");\n";
                        script += "\t\t\t\treturn;\n";
                        script += "\t\t}\n";
                        script += "\t});";
                    }

                    result = result.Insert(index, script);
                    offset += script.Length;
                }
            }

            return result;
        }

        #endregion
    }
}
