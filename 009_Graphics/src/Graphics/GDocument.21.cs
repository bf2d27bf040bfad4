/*
 * Prepares script text for the document's parser: it strips line and block comments line by line,
 * then hands each remaining line to ParseLineWithScreenTagCalls, which fills a tags string and a
 * list of screen-tag calls passed by reference. Parse and ParseExpression are thinner entry points
 * into that path, and ParseExpression returns only the collected tags. Other helpers rewrite
 * message-box results to OK or Cancel, build a guard that tests screen-tag calls against
 * undefined, and unwrap Cast calls.
 */
using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using Editors;
using System.Collections.Concurrent;
using System.Linq;
using ConfigSuite;
using ConfigSuite.Security;
using System.Text;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using Graphics.Objects.ChartObjects;

namespace Graphics
{
    public partial class  GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Builds a guard from the calls, e.g. ["a","b"] with ident "  " gives "  if(a != undefined
        /// &amp;&amp; b != undefined)\n". The caller's array is modified in place, since each
        /// element gets the suffix appended.
        /// </summary>
        public string VerifyHTMLScreenTags(string[] screenTagCalls, string ident)
        {
            string res = "";
            // With no calls, the result is an empty string rather than an if with nothing inside
            // it.
            if (screenTagCalls.Length == 0 || screenTagCalls.Length == 0)
                return res;
            for (int i = 0; i < screenTagCalls.Length; i++)
                screenTagCalls[i] += " != undefined";
            res = string.Format("{1}if({0})\n", string.Join(" && ", screenTagCalls), ident);
            return res;
        }

        /// <summary>
        /// The screen-tag call list is gathered and then discarded; only the parsed code and the
        /// tags reach the caller.
        /// </summary>
        public virtual string Parse(string code, out string tags,
            bool isTag = false, bool isMTVModel = false)
        {
            List<string> screenTagCalls;
            return ParseWithScreenTagCalls(code, out tags, out screenTagCalls,
                isTag, isMTVModel);
        }

        // Parser helpers
        public void ParseMessageBoxReturn(ref string code)
        {
            string o;

            // Every Yes result becomes OK, and every other non-OK result below becomes Cancel. The
            // short name is replaced before the qualified one, so
            // "System.Windows.Forms.DialogResult.Yes" is already rewritten by the first call and
            // the second finds nothing.
            o = "DialogResult.OK";
            ReplaceIfContained(ref code, "DialogResult.Yes", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.Yes", o);

            o = "MessageBoxResult.OK";
            ReplaceIfContained(ref code, "MessageBoxResult.Yes", o);
            ReplaceIfContained(ref code, "System.Windows.MessageBoxResult.Yes", o);

            o = "DialogResult.Cancel";
            // None must be replaced before No, because "DialogResult.No" is a prefix of
            // "DialogResult.None"; in the other order "DialogResult.None" would become
            // "DialogResult.Cancele".
            ReplaceIfContained(ref code, "DialogResult.None", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.None", o);
            ReplaceIfContained(ref code, "DialogResult.Abort", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.Abort", o);
            ReplaceIfContained(ref code, "DialogResult.Retry", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.Retry", o);
            ReplaceIfContained(ref code, "DialogResult.Ignore", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.Ignore", o);
            ReplaceIfContained(ref code, "DialogResult.No", o);
            ReplaceIfContained(ref code, "System.Windows.Forms.DialogResult.No", o);

            o = "MessageBoxResult.Cancel";
            // The same None-before-No order applies to MessageBoxResult.
            ReplaceIfContained(ref code, "MessageBoxResult.None", o);
            ReplaceIfContained(ref code, "System.Windows.MessageBoxResult.None", o);
            ReplaceIfContained(ref code, "MessageBoxResult.No", o);
            ReplaceIfContained(ref code, "System.Windows.MessageBoxResult.No", o);
        }

        /// <summary>
        /// Replaces every occurrence and leaves the string untouched when the value is absent.
        /// </summary>
        private void ReplaceIfContained(ref string str, string value, string newValue)
        {
            if (str.Contains(value))
                str = str.Replace(value, newValue);
        }

        public string ParseExpression(string expression)
        {
            // Wraps the expression as a declaration statement so it parses as a full line of code;
            // the value returned is the tags output, not the parsed text.
            expression = @"var a = " + expression + ";";
            string res;
            expression = Parse(expression, out res).TrimEnd('\n');
            return res;
        }

        /// <summary>
        /// Filtra linee di codice commemnto al fine di estrap[olarle in tags
        /// </summary>
        public virtual string ParseWithScreenTagCalls(string code, out string tags,
            out List<string> screenTagCalls, bool isTag = false, bool isMTVModel = false,
            bool floatToString = true)
        {
            // When isTag is set, the code is marked with a leading '@' unless it already starts
            // with one.
            if (isTag)
            {
                if (!code.StartsWith("@"))
                    code = '@' + code;
            }

            tags = "";
            screenTagCalls = new List<string>();

            StringBuilder sbCode = new StringBuilder();
            string lineComment = "//";
            // Null or empty code yields no lines, so the result is just the "\n" from the single
            // empty line of the second pass.
            string[] lines = !string.IsNullOrEmpty(code) ? code.Split('\n') : new string[0];

            bool inside = false;
            string line;

            for (int i = 0; i < lines.Length; i++)
            {
                line = lines[i];

                if (inside)
                {
                    if (line.Contains("*/"))
                    {
                        sbCode.Append(line.Substring(line.IndexOf("*/") + 2,
                            line.Length - line.IndexOf("*/") - 2) + "\n");
                        inside = false;
                    }
                    continue;
                }

                int commentIndex = LogicalHelper.GetCommentIndex(line, lineComment);

                if (commentIndex != -1)
                {
                    sbCode.Append(line.Substring(0, commentIndex) + "\n");
                }
                else if (line.Contains("/*"))
                {
                    int closeIndex = line.IndexOf("*/", line.IndexOf("/*") + 2);
                    if (closeIndex != -1)
                        sbCode.Append(line.Substring(0, line.IndexOf("/*")) + " " + line.Substring(closeIndex + 2) + "\n");
                    else
                    {
                        sbCode.Append(line.Substring(0, line.IndexOf("/*")) + "\n");
                        inside = true;
                    }
                }
                else
                {
                    sbCode.Append(line + "\n");
                }
            }

            code = sbCode.ToString();
            // Because the stripped code ends with "\n", the split gives an empty final element,
            // and that element is also parsed and followed by a newline.
            lines = code.Split('\n');
            StringBuilder sb = new StringBuilder();
            string localValue = "";
            bool multiLineComments = false;

            for (int j = 0; j < lines.Length; j++)
            {
                // The multi-line comment state carries across lines in this second pass as well.
                localValue = LogicalUnit.ProcessLineComments(lines[j], ref multiLineComments);
                sb.Append(ParseLineWithScreenTagCalls(localValue, j, ref tags, ref screenTagCalls,
                    0, false, isMTVModel, floatToString) + "\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces each Cast(value, type) with its value, e.g. "y = Cast(a, T) + 1" becomes "y = a
        /// + 1". The value ends at the first comma after "Cast(", and the call ends at the first
        /// ")" after that comma.
        /// </summary>
        private string StripCastCalls(string code)
        {
            string castToken = "Cast(";
            string result = code;

            while (result.Contains(castToken))
            {
                int start = result.IndexOf(castToken) + castToken.Length;
                int comma = result.IndexOf(",", start);
                int end = result.IndexOf(")", comma) + 1;
                string value = result.Substring(start, comma - start);
                result = result.Substring(0, start - castToken.Length) + value + result.Substring(end);
            }

            return result;
        }
	}
}
