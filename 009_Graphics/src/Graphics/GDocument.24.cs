/*
 * Turns script text into plain JavaScript for a single function and builds static string
 * declarations from the screen's tags. GetJSCode first strips namespace prefixes and "$$Type"
 * suffixes from constructor-style calls. It then cuts out the body of the requested function and
 * rewrites .NET-style calls into JavaScript forms. Text starting with "SmartView." goes to
 * ParseUserFunctionLibraryScript, and text starting with "theService." goes to ParseServiceScript
 * with this document's ServiceList. GenerateStaticDeclarations reads ScreenTags and emits one
 * declaration line per named tag.
 */
using Editors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Linq;
using Kernel;
using Kernel.Tag;
using System.Printing;
using System.Windows.Controls.Primitives;


using WPFHelpers;
using System.Security;
using ConfigSuite.Security;
using Graphics.Objects.Properties;
using DynamicExpresso;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.ScriptObjects;

using DynamicExpresso;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Returns an empty string when the script is null or empty, has no "{", or lacks the
        /// requested function header. Otherwise it returns the rewritten body of that function.
        /// </summary>
        public String GetJSCode(String jsClass, String functionName)
        {
            if (string.IsNullOrEmpty(jsClass))
                return "";

            // Every "ZentaDex.Libs." occurrence must be followed by "(", or Substring throws. Each
            // pass replaces the first occurrence, so the loop ends.
            while (jsClass.Contains("ZentaDex.Libs."))
            {
                // Takes the text after the first prefix, so the class name runs up to the next
                // "(".
                string classCall = jsClass.Substring(jsClass.IndexOf("ZentaDex.Libs.") + "ZentaDex.Libs.".Length);
                
                string className = classCall.Substring(0, classCall.IndexOf("("));
                
                string fullClassName = className;

                // The name may carry several type suffixes, and the cut is made at the earliest
                // one. For "Foo$$String$$Int32" the indexes are 3 and 11 (others -1), so "Foo" is
                // kept.
                if (className.Contains("$$String") || className.Contains("$$Int32") || className.Contains("$$IGroupScreen") || className.Contains("$$Dictionary"))
                {
                    List<int> indexOfPar = new List<int>() { className.IndexOf("$$String"), className.IndexOf("$$Int32"), className.IndexOf("$$IGroupScreen"), className.IndexOf("$$Dictionary") };

                    // aux ends as the smallest non-negative index in indexOfPar, and -1 counts as
                    // "not present".
                    int aux = -1;
                    int res = 0;
                    while (res < indexOfPar.Count)
                    {
                        if (indexOfPar[res] != -1 && (aux == -1 || indexOfPar[res] < aux))
                            aux = indexOfPar[res];
                        res++;
                    }

                    fullClassName = className.Substring(0, aux);
                }
                
                // Replace rewrites every occurrence of this exact prefixed call at once, not only
                // the first.
                jsClass = jsClass.Replace("ZentaDex.Libs." + className + "(", fullClassName + "(");
            }

            // Only the "$$String" suffix is stripped here. "Show$$String(" becomes "Show(", while
            // a name with no suffix just loses the prefix.
            while (jsClass.Contains("System.Windows.Forms."))
            {
                string classCall = jsClass.Substring(jsClass.IndexOf("System.Windows.Forms.") + "System.Windows.Forms.".Length);
                string className = classCall.Substring(0, classCall.IndexOf("("));
                string shortName = className;

                if (className.Contains("$$String"))
                    shortName = className.Substring(0, className.IndexOf("$$String"));

                jsClass = jsClass.Replace("System.Windows.Forms." + className + "(", shortName + "(");
            }

            #region Parse Script

            if (!jsClass.Contains("{"))
            {
                jsClass = "";
            }
            else
            {
                int startIndex = -1;
                int endIndex = -1;

                // Drops parameter types so the name matches the script's header. "Calc(int a,
                // string b)" splits into "int a" and " string b", keeps each last space-separated
                // token, and becomes "Calc(a, b)".
                if (functionName.Contains("(") && functionName.EndsWith(")"))
                {
                    startIndex = functionName.IndexOf("(") + 1;
                    endIndex = functionName.IndexOf(")");
                    String[] argSplit = functionName.Substring(startIndex, endIndex - startIndex).Split(',');

                    String[] argument;
                    for (int sp = 0; sp < argSplit.Length; ++sp)
                    {
                        argument = argSplit[sp].Split(' ');

                        argSplit[sp] = argument[argument.Length - 1].Trim();
                    }

                    functionName = String.Format("{0}({1})", functionName.Split('(')[0], String.Join(", ", argSplit));
                }

                // The header must match exactly, with CRLF line breaks and the opening brace on
                // its own line.
                String header;
                if (functionName.EndsWith(")"))
                    header = String.Format("function {0}\r\n{{\r\n", functionName);
                else
                    header = String.Format("function {0}()\r\n{{\r\n", functionName);

                startIndex = jsClass.IndexOf(header);
                if (startIndex < 0)
                    return "";
                startIndex += header.Length;

                // A "};" ends the function only if nothing but whitespace follows it, or the next
                // function starts there. Earlier "};" inside the body are skipped by the loop.
                endIndex = jsClass.IndexOf("};", startIndex);

                while (endIndex > -1)
                {
                    String rest = jsClass.Substring(endIndex + 2).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');

                    if (String.IsNullOrEmpty(rest) || rest.StartsWith("function"))
                        break;

                    endIndex = jsClass.IndexOf("};", endIndex + 1);
                }

                // When no closing "};" is found, endIndex is -1, so the body runs to the end of
                // the text.
                if (startIndex <= endIndex && startIndex > 0)
                    jsClass = jsClass.Substring(startIndex, endIndex - startIndex).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');
                else
                    jsClass = jsClass.Substring(startIndex).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');
            }

            #endregion

            if (jsClass.Contains("SmartView."))
                jsClass = ParseUserFunctionLibraryScript(jsClass);

            if (jsClass.Contains(".ToString()"))
                jsClass = jsClass.Replace(".ToString()", ".toString()");

            if (jsClass.Contains(".ToString$$String("))
                jsClass = jsClass.Replace(".ToString$$String(", ".toString(");

            if (jsClass.Contains("System.IO.File.Exists"))
                jsClass = jsClass.Replace("System.IO.File.Exists", "FileExitsJS");

            if (jsClass.Contains("System.IO.File.Create"))
                jsClass = jsClass.Replace("System.IO.File.Create", "FileCreateJS");

            if (jsClass.Contains("System.IO.File.AppendText"))
                jsClass = jsClass.Replace("System.IO.File.AppendText", "FileAppendTextJS");

            // These specific constructor rewrites must run before the general ".ctor" removal
            // below, or their patterns would no longer match.
            if (jsClass.Contains("new System.IO.DirectoryInfo.ctor("))
                jsClass = jsClass.Replace("new System.IO.DirectoryInfo.ctor(", "new JSDirectoryInfo(");

            if (jsClass.Contains("new OpenFileDialog.ctor();"))
                jsClass = jsClass.Replace("new OpenFileDialog.ctor()", "OpenFileDialogJS()");

            if (jsClass.Contains("new FolderBrowserDialog.ctor();"))
                jsClass = jsClass.Replace("new FolderBrowserDialog.ctor()", "FolderBrowserDialogJS()");

            if (jsClass.Contains("System.Math.Round$$Double$$Int32("))
                jsClass = jsClass.Replace("System.Math.Round$$Double$$Int32(", "svRoundDoubleJs(");

            // Once any ".ctor(" exists, every ".ctor" in the text is removed, including any
            // without a following "(".
            if (jsClass.Contains(".ctor("))
                jsClass = jsClass.Replace(".ctor", "");

            if (jsClass.Contains("System.Double.Parse$$String("))
                jsClass = jsClass.Replace("System.Double.Parse$$String(", "parseFloat(");

            if (jsClass.Contains("System.Int32.Parse$$String("))
                jsClass = jsClass.Replace("System.Int32.Parse$$String(", "parseInt(");

            if (jsClass.Contains("System.Double.IsNaN("))
                jsClass = jsClass.Replace("System.Double.IsNaN(", "Number.isNaN(");

            // This runs after the qualified form so that "System.Double.IsNaN(" becomes
            // "Number.isNaN(" and not "System.Number.isNaN(".
            if (jsClass.Contains("Double.IsNaN("))
                jsClass = jsClass.Replace("Double.IsNaN(", "Number.isNaN(");

            if (jsClass.Contains("theService."))
                jsClass = ParseServiceScript(jsClass, this.ServiceList);

            return jsClass;
        }

        /// <summary>
        /// Returns an empty string when there are no screen tags. Otherwise it returns one "static
        /// string Name;" line per tag, each ended with "\n".
        /// </summary>
        private string GenerateStaticDeclarations()
        {
            string content;

            if (ScreenTags.Items.Count == 0)
            {
                return "";
            }

            content = "";

            foreach (ScreenTagItem var in ScreenTags.Items)
            {
                // Tags with an empty name are skipped. Duplicate names are emitted once per tag.
                if (var.Name != "")
                    content = content + "static string " + var.Name + ";\n";
            }

            return content;
        }
    }

}
