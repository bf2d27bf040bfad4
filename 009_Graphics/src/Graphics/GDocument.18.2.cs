/*
 * Turns GScript source into C#-ready text and builds guard expressions for screen tags.
 * ParseWithScreenTagCalls is the core: it strips comments in one pass, then hands each remaining
 * line to the per-line parser, which adds to a shared tags string and screen-tag list. Parse and
 * ParseExpression are thin wrappers over it. ParseMessageBoxReturn and RemoveCastCalls rewrite
 * code text with plain string replacement.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using ConfigSuite;
using ConfigSuite.Security;

// ReSharper disable CheckNamespace

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {

        /// <summary>
        /// Tranforms the script tags into valid script calls to tag elements.
        /// </summary>
        public string VerifyHTMLScreenTags(string[] screenTagCalls, string ident)
        {
            // Writes into the caller's array. For example, ["a","b"] with ident "  " gives "  if(a
            // != undefined && b != undefined)\n", and an empty array gives "".
            string html = "";
            if (screenTagCalls.Length > 0)
            {
                for (int x = 0; x < screenTagCalls.Length; x++)
                    screenTagCalls[x] += " != undefined";
                html = string.Format("{1}if({0})\n", string.Join(" && ", screenTagCalls), ident);
            }
            return html;
        }

        public virtual string Parse( string code, out string tags, bool isTag = false, bool isMTVModel = false )
        {
            // The screen-tag list is discarded; floatToString keeps its default of true.
            List<string> terms;
            return ParseWithScreenTagCalls( code, out tags, out terms, isTag, isMTVModel );
        }

        /// <summary>
        /// Converts the popUpWindow dialogResult to a valid type.
        /// </summary>
        /// <param name="code">the code block containing the expression.</param>
        public void ParseMessageBoxReturn(ref string code)
        {
            // Yes results become OK and every other listed result becomes Cancel. Order matters
            // because short names are substrings of qualified ones. "DialogResult.Yes" is replaced
            // first, so "System.Windows.Forms.DialogResult.Yes" becomes
            // "System.Windows.Forms.DialogResult.OK" and the qualified call then finds nothing.
            string result = "DialogResult.OK";
            ReplaceResultText(ref code, "DialogResult.Yes", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.Yes", result);
            result = "MessageBoxResult.OK";
            ReplaceResultText(ref code, "MessageBoxResult.Yes", result);
            ReplaceResultText(ref code, "System.Windows.MessageBoxResult.Yes", result);
            result = "DialogResult.Cancel";
            ReplaceResultText(ref code, "DialogResult.None", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.None", result);
            ReplaceResultText(ref code, "DialogResult.Abort", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.Abort", result);
            ReplaceResultText(ref code, "DialogResult.Retry", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.Retry", result);
            ReplaceResultText(ref code, "DialogResult.Ignore", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.Ignore", result);
            // "No" must run after "None". Otherwise "DialogResult.None" would become
            // "DialogResult.Cancelne".
            ReplaceResultText(ref code, "DialogResult.No", result);
            ReplaceResultText(ref code, "System.Windows.Forms.DialogResult.No", result);
            result = "MessageBoxResult.Cancel";
            ReplaceResultText(ref code, "MessageBoxResult.None", result);
            ReplaceResultText(ref code, "System.Windows.MessageBoxResult.None", result);
            ReplaceResultText(ref code, "MessageBoxResult.No", result);
            ReplaceResultText(ref code, "System.Windows.MessageBoxResult.No", result);
        }
        /// <summary>
        /// Replaces a match in the code block with the given result.
        /// </summary>
        /// <param name="code">The code block to parse.</param>
        /// <param name="match">The match to replace.</param>
        /// <param name="result">The result to set.</param>
        void ReplaceResultText(ref string code, string match, string result)
        {
            // string.Replace is ordinal and replaces every occurrence, so the Contains check only
            // skips building a new string.
            if (code.Contains(match))
            {
                code = code.Replace(match, result);
            }
        }
        public string ParseExpression(string expression)
        {
            string output;
            string code;

            // Wrapping the expression as a statement lets the full transpiler handle it.
            code = $"var a = {expression};";
            code = Parse(code, out output).TrimEnd('\n');

            // The result is the tags text collected while parsing the expression, not the
            // transpiled statement.
            return output;
        }
        /// <summary>
        /// Transpiles GScript into c# code.
        /// </summary>
        /// <param name="code"> the code block to parse.</param>
        /// <param name="tags"> The list of tags generated by the action.</param>
        /// <param name="screenTagCalls"> List of missing tags.</param>
        /// <param name="isTag"> Value states if the code block is a tag.</param>
        /// <param name="floatToString"> Value states if the float will be converted to a string.</param>
        public virtual string ParseWithScreenTagCalls(string code, out string tags, out List<string> screenTagCalls,
            bool isTag = false, bool isMTVModel = false, bool floatToString = true)
        {
            // Tag code is forced to start with "@".
            if (isTag && !code.StartsWith("@"))
                code = "@" + code;
            tags = "";
            screenTagCalls = new List<string>();
            StringBuilder cleaned = new StringBuilder();
            string lineComment = "//";
            string[] all;
            if (!string.IsNullOrEmpty(code))
                all = code.Split(new char[] { '\n' }, StringSplitOptions.None);
            else
                all = new string[] { };
            bool blockComment = false;
            foreach (var line in all)
            {
                if (!blockComment)
                {
                    int commentIndex = Kernel.Logic.LogicalHelper.GetCommentIndex(line, lineComment);
                    if (commentIndex != -1)
                        cleaned.Append(line.Substring(0, commentIndex) + "\n");
                    else if (line.Contains("/*"))
                    {
                        int closeIndex = line.IndexOf("*/", line.IndexOf("/*") + 2);
                        if (closeIndex != -1)
                            cleaned.Append(line.Substring(0, line.IndexOf("/*")) + " " + line.Substring(closeIndex + 2) + "\n");
                        else
                        {
                            cleaned.Append(line.Substring(0, line.IndexOf("/*")) + "\n");
                            blockComment = true;
                        }
                    }
                    else
                        cleaned.Append(line + "\n");
                }
                else if (line.Contains("*/"))
                {
                    cleaned.Append(line.Substring(line.IndexOf("*/") + 2) + "\n");
                    blockComment = false;
                }
            }
            // Every kept line ends with "\n", so the split leaves a trailing empty element. For
            // example, "a\nb" yields lines ["a","b",""], and empty input still yields one empty
            // line.
            code = cleaned.ToString();
            string[] lines = code.Split(new char[] { '\n' }, StringSplitOptions.None);
            StringBuilder result = new StringBuilder();
            string newLine;
            bool commentContext = false;
            for (int x = 0; x < lines.Length; x++)
            {
                // commentContext carries comment state from one line to the next, so lines must be
                // processed in order.
                newLine = Kernel.Logic.LogicalUnit.ProcessLineComments(lines[x], ref commentContext);
                // x counts cleaned lines, not source lines, because lines inside block comments
                // were removed. tags and screenTagCalls accumulate across all lines.
                result.Append(ParseLineWithScreenTagCalls(newLine, x, ref tags, ref screenTagCalls, 0, false, isMTVModel, floatToString) + "\n");
            }
            // Finish
            return result.ToString();

        }

        /// <summary>
        /// Replaces each Cast(value, type) call with its value.
        /// </summary>
        /// <param name="code">The code block to correct.</param>
        private string RemoveCastCalls(string code)
        {
            string ret;
            int s, comma, e;
            string s1;
            string getType = "Cast(";
            ret = code;
            while (ret.Contains(getType))
            {
                // Removes calls one at a time until none remain. The value is the text between
                // "Cast(" and the first comma, and the call ends at the first ")" after that
                // comma. For example, "x = Cast(y, int) + 1" becomes "x = y + 1".
                s = ret.IndexOf(getType) + getType.Length;
                comma = ret.IndexOf(",", s);
                e = ret.IndexOf(")", comma) + 1;
                s1 = ret.Substring(s, comma - s);
                ret = ret.Substring(0, s - getType.Length) + s1 + ret.Substring(e);
            }
            return ret;
        }
    }
}
