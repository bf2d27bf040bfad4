/*
 * Rewrites script source text into JavaScript-oriented form, each method taking a string and
 * returning a new one. ParseRandom and ParseFileFunctions swap .NET-style expressions for
 * script-side names. ParseSetSelectedArrayIndex inserts generated code after
 * set_SelectedArrayIndex calls on MultiTagViewer items, reading the document's Items and using its
 * Parse method. ExtractDictionaryDeclarations strips Dictionary declarations and the statements
 * that use them, then prepends a declaration built by BuildVariableDeclaration.
 */
using Graphics.Dialogs;
using Editors;
using ConfigSuite;
using System.Reflection.Emit;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows;
using System.Collections.Generic;
using Kernel.Tag;
using Kernel.Logic;
using Graphics.Objects.Properties;
using Graphics.Dialogs.Controls;
using System.Linq.Expressions;
using Graphics.Objects;
using System.Runtime.CompilerServices;
using System;
using System.Security;
using System.Linq;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, IEventHandler
    {
        #region Methods 
        /// <summary>
        /// Replaces each "new System.Random" with "new JSRandom". After every replacement the
        /// matches are recomputed on the edited string and the scan restarts at 0, because removing
        /// and inserting text moves every later match index. The replacement text does not match
        /// the pattern, so the loop ends. The dots in the pattern are unescaped, so any character
        /// matches in those places.
        /// </summary>
        public string ParseRandom(string js)
        {
            string parsedJs = js;
            MatchCollection matches = new Regex(@"new System.Random").Matches(parsedJs);
            int i = 0;
            Match match = null;
            while (i < matches.Count)
            {
                match = matches[i];
                // A match of this pattern is never empty, so this branch runs for every match.
                if (!String.IsNullOrEmpty(match.ToString()))
                {
                    parsedJs = parsedJs.Remove(match.Index, match.ToString().Length);
                    parsedJs = parsedJs.Insert(match.Index, "new JSRandom");
                    match = null;
                    new System.Random().Next();
                    Regex rx = new Regex(@"new System.Random");
                    matches = rx.Matches(parsedJs);
                    i = 0;
                    continue;
                }
                i++;
            }
            return parsedJs;
        }
        /// <summary>
        /// Uses the same restart-after-each-replacement scheme as ParseRandom to turn
        /// "System.IO.File." into "PHIFile.". For example, "System.IO.File.Exists(p)" becomes
        /// "PHIFile.Exists(p)".
        /// </summary>
        public string ParseFileFunctions(string js)
        {
            string parsedJs = js;
            MatchCollection matches = new Regex(@"System.IO.File.").Matches(parsedJs);
            int i = 0;
            Match match = null;
            while (i < matches.Count)
            {
                match = matches[i];
                if (!String.IsNullOrEmpty(match.ToString()))
                {
                    Regex rx = new Regex(@"System.IO.File.");
                    parsedJs = parsedJs.Remove(match.Index, match.ToString().Length);
                    parsedJs = parsedJs.Insert(match.Index, "PHIFile.");
                    match = null;
                    matches = rx.Matches(parsedJs);
                    i = 0;
                    continue;
                }
                i++;
            }
            return parsedJs;
        }
        /// <summary>
        /// After each set_SelectedArrayIndex call on a named MultiTagViewer, inserts script after
        /// that call's statement. Matches are taken from the original text, so shift adds the
        /// lengths already inserted to map each match onto the growing parsedCode.
        /// </summary>
        public string ParseSetSelectedArrayIndex(string code)
        {
            var parsedCode = code;
            char[] glyphs = { ' ', '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!' };
            // The leading dot matches any character, and the greedy .* runs to the last ')' on the
            // same line, since '.' does not cross newlines.
            Regex re = new Regex(@".set_SelectedArrayIndex\(.*\)");

            MatchCollection matches = re.Matches(parsedCode);

            int npi = 0;
            int shift = 0;

            while (npi < matches.Count)
            {
                var m = matches[npi];
                if (!string.IsNullOrEmpty(m.ToString()))
                {
                    // The text before the match is cut after the last occurrence of any glyph,
                    // repeatedly, until no glyph remains. This leaves the receiver name: "x =
                    // grid1" becomes "grid1".
                    string name = parsedCode.Substring(0, m.Index + shift);
                    bool trimmed = true;
                    while (trimmed)
                    {
                        trimmed = false;
                        for (int j = 0; j < glyphs.Length; j++)
                        {
                            if (name.Contains(glyphs[j]))
                            {
                                name = name.Substring(name.LastIndexOf(glyphs[j]) + 1);
                                trimmed = true;
                                break;
                            }
                        }
                    }

                    // A name that does not resolve to a MultiTagViewer in Items leaves the code
                    // unchanged.
                    var graphicObject = Items.FirstOrDefault(g => g.Name.Text == name) as MultiTagViewer;
                    if (graphicObject != null)
                    {
                        // The insertion point is just after the first ';' following the call. If
                        // no ';' follows, IndexOf gives -1 and the snippet goes at position 0.
                        var ii = parsedCode.IndexOf(";", m.Index + shift + m.ToString().Length) + 1;
                        var newStr = "";
                        // When the selected index is bound to a tag expression, the generated code
                        // writes selectedArrayIndex back into the parsed expression if that
                        // expression is defined.
                        if (graphicObject.SelectedIndex.LogicalExpr != null && graphicObject.SelectedIndex.LogicalExpr.HasTagExpression)
                        {
                            var pa = graphicObject.ParentDocument.Parse(graphicObject.SelectedIndex.Expression, out string lib, false, false).TrimEnd('\n');

                            newStr = $"\nif({pa} != undefined)\n" +
                                "{\n\t\t\t" +
                                $"{pa} = {name}.selectedArrayIndex;\n" +
                                "}\n";
                        }
                        else
                        {
                            // Otherwise the generated code re-highlights the matching table row.
                            // With nonzero cellspacing, even-positioned rows are skipped and the
                            // position is halved, so row 5 maps to index 2.
                            newStr = $"\n\t\t$(\"#tbl{graphicObject.Name.Text} .highlight\").removeClass(\"highlight\");\n" +
                                $"\t\tlet cellSpacing = {graphicObject.Name.Text}.cellspacing != 0;\n" +
                                "\t\tlet index = 0;\n" +
                                $"\t\t$('#tbl{graphicObject.Name.Text} > tbody').find('tr').each(function () {{\n" +
                                $"\t\t\tvar line = $(this);\n" +
                                $"\t\t\tif(cellSpacing && line.index() % 2 == 0)\n" +
                                $"\t\t\t\treturn\n" +
                                "\t\t\tif(cellSpacing)\n" +
                                $"\t\t\t\t\tindex = parseInt(line.index() / 2);\n" +
                                $"\t\t\telse\n" +
                                "\t\t\t\tindex = line.index();\n" +
                                $"\t\t\tif(index.toString() == {graphicObject.Name.Text}.selectedArrayIndex) {{\n" +
                                $"\t\t\t\tline.addClass(\"highlight\");\n" +
                                $"\t\t\t\treturn;\n" +
                                $"\t\t}}\n" +
                                $"\t}});";
                        }
                        parsedCode = parsedCode.Substring(0, ii) + newStr + parsedCode.Substring(ii);
                        shift += newStr.Length;
                    }
                }
                npi++;
            }

            return parsedCode;
        }
        #endregion

        /// <summary>
        /// Returns the input unchanged when "Dictionary" does not occur. Otherwise, for each
        /// declaration it removes every statement the pattern matches and prepends
        /// BuildVariableDeclaration(vdc, true).
        /// </summary>
        private string ExtractDictionaryDeclarations(string code)
        {
            string js = code;
            string result = js;
            int start;
            string vdc,inst;
            int startIndex, len;
            start = result.IndexOf("Dictionary");
            if (start <= -1)
                return result;
            result = "";
            while (start > -1)
            {
                // The statement runs from "Dictionary" through the next ';'. The name lies between
                // the first '>' and the '=' or ';', so "Dictionary<string,int> map = new
                // Dictionary<string,int>();" yields "map".
                inst = js.Substring(start, js.IndexOf(";", start) - start + 1);
                startIndex = inst.IndexOf(">") + 1;
                if (inst.Contains("="))
                    len = inst.IndexOf("=");
                else
                    len = inst.IndexOf(";");
                vdc = inst.Substring(startIndex, len - startIndex).Trim();
                // The pattern has three alternatives: a declaration with a new or null
                // initializer, a bare declaration, or a statement starting with the name followed
                // by '.', '=' or '[' up to a ';'.
                Regex rgInst = new Regex($@"Dictionary( )*<.*>( )*{vdc}( )*=( )*(new( )+Dictionary( )*<.*>( )*(.*)( )*|null);|Dictionary( )*<.*>( )*{vdc}( )*;|\b{vdc}(\.|( )*=|\[).*;");
                MatchCollection mc = rgInst.Matches(js);
                // With no match, the search moves past this occurrence so the loop advances.
                if (mc.Count == 0)
                {
                    start = js.IndexOf("Dictionary", start + "Dictionary".Length);
                    continue;
                }
                // Matches are removed one at a time and re-matched each time, because each removal
                // shifts the later indexes.
                while (mc.Count > 0)
                {
                    Match m = mc[0];
                    js = js.Remove(m.Index, m.Length);
                    mc = rgInst.Matches(js);
                }
                // Leading line breaks left by the removals are stripped, so the prepended
                // declaration sits directly before the remaining code.
                while(js.StartsWith("\r\n") || js.StartsWith("\n")){
                    while (js.StartsWith("\n"))
                    {
                        js = js.Remove(0, "\n".Length);
                    }
                    while (js.StartsWith("\r\n"))
                    {
                        js = js.Remove(0, "\r\n".Length);
                    }
                }
                js = BuildVariableDeclaration(vdc,true) + js;
                // The search restarts from the beginning of the rewritten text, because the
                // handled declaration has already been removed.
                start = js.IndexOf("Dictionary");
            }
            result = js;
            return result;
        }
    }
}
