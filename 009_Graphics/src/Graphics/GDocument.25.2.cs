/*
 * Converts the C# script methods of graphic objects into JavaScript and rewrites the output, with
 * helpers for static declarations, item-browser labels and indentation. ConvertCsToJs joins each
 * object's C# method and any additional sources and wraps them in a module template with using
 * directives and static declarations. It compiles that module once, then cuts each object's
 * function out of the shared output and runs a fixed chain of text rewrites on it. The compiler is
 * created on first use and kept in a field for later calls.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Text;
using System.Text.RegularExpressions;
using WPFHelpers.Compilers;

#pragma warning disable CS1591

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region Compilers
        /// <summary>
        /// Fills in JsCode on each object of the given structure and returns that same structure.
        /// An empty structure is returned at once, before any compiler is created.
        /// </summary>
        public CsToJsStructure ConvertCsToJs(CsToJsStructure csToJsStructure, string ident = "")
        {
            StringBuilder csCode = null;
            string jsCode = null;
            SkcResult result = null;

            if (csToJsStructure.Count == 0)
                return csToJsStructure;

            if (csToJsCompiler == null)
            {
                csToJsCompiler = new CsToJs();
            }

            csCode = new StringBuilder();

            //JUNTAR LOS MÉTODOS
            for (int i = 0; i < csToJsStructure.CsToJsObjects.Count; i++)
            {
                csCode.AppendLine(csToJsStructure.CsToJsObjects[i].GetCsMethod());
            }

            //SE AÑADEN OTRAS CLASES AL CÓDIGO FUENTE
            if (logicalCompiler.AdditionalSourceCode.Count > 0)
            {
                // Every additional source is appended, each on its own line.
                for (int i = 0; i < logicalCompiler.AdditionalSourceCode.Count; i++)
                {
                    csCode.AppendFormat("\n{0}", logicalCompiler.AdditionalSourceCode[i]);
                }
            }

            // At this point jsCode holds the joined C# source, not JavaScript. It is later passed
            // to the rewrite helpers and searched for "Dictionary" and "List".
            jsCode = csCode.ToString();

            //PRIMER MODULO
            csCode = new StringBuilder();
            // The template takes three arguments: using directives, static declarations and the
            // joined methods.
            csCode.Append(string.Format(CsToJs.csModuleTemplate, BuildUsingDirective(), BuildStaticDeclarations(), jsCode));

            //EJECUTAR COMPILACION
            result = csToJsCompiler.ConvertCsToJs(csCode.ToString(), Path.Replace(Paths.GraphicsPath, ""));

            for (int i = 0; i < csToJsStructure.CsToJsObjects.Count; i++)
            {
                // If the compiler produced no JavaScript, every object keeps its previous JsCode.
                if (string.IsNullOrEmpty(result.JsCode))
                    continue;

                CsToJsObject o = csToJsStructure.CsToJsObjects[i];

                // GetJSCode picks this object's function by name out of the whole compiled module.
                o.JsCode = GetJSCode(result.JsCode, o.FunctionName).Trim();

                // Matches allocations such as "new Array(3);" or "new Int32Array(a, b);", with the
                // argument list optional.
                if (new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;").IsMatch(o.JsCode))
                {
                    o.JsCode = ParseDictionariesArraysOrLists(o.JsCode, jsCode, EnumJSStructureTypes.Array);
                }

                // This tests the whole C# source, not this function. A Dictionary used in any
                // method triggers the rewrite for every object.
                if (jsCode.Contains("Dictionary"))
                {
                    o.JsCode = ParseDictionariesArraysOrLists(o.JsCode, jsCode, EnumJSStructureTypes.Dictionary);
                }
                if (jsCode.Contains("List"))
                {
                    o.JsCode = ParseDictionariesArraysOrLists(o.JsCode, jsCode, EnumJSStructureTypes.List);
                }

                //INYECTAR BRACES
                if (o.JsCode.Contains("Cast("))
                {
                    o.JsCode = StripCastCalls(o.JsCode);
                }
                if (o.JsCode.Contains("System.IO.File."))
                {
                    o.JsCode = ParseFileFunctions(o.JsCode);
                }
                // Braces are injected only after the cast and file rewrites, and tag-update code
                // is added last.
                o.JsCode = InjectBracesCode(o.JsCode);

                if (o.CanAssingValueToTag)
                {
                    o.JsCode = InjectUpdateTagCode(o.JsCode, ident);
                }
            }
            return csToJsStructure;
        }
        #endregion Compilers
        #region Tag Events
        /// <summary>
        /// Recurses into groups, so children are declared before their group. Each child's text
        /// already ends in a newline and AppendLine adds another, leaving blank lines between
        /// declarations. Net controls use the full CLR type name, and other objects use their
        /// script wrapper's name.
        /// </summary>
        private string BuildStaticDeclarations(IGraphicObject gc)
        {
            StringBuilder sb = new StringBuilder();
            if (gc is GGrouping trc)
            {
                foreach (var c in trc.Children)
                {
                    sb.AppendLine(BuildStaticDeclarations(c));
                }
            }

            if (gc is GNetControl nc)
            {
                sb.AppendLine(string.Format("static {0} {1};", nc.ControlType.FullName, gc.Name.Text));
            }
            else
            {
                sb.AppendLine(string.Format("static {0} {1};", gc.getScriptWrapper().Name, gc.Name.Text));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds a label argument to every ItemBrowser call, matched without regard to case.
        /// </summary>
        private string AddItemBrowserLabel(string jsCode)
        {
            // count tracks parenthesis depth, so the label goes just before the ")" that closes
            // the call. In "priteVex.ItemBrowser(a, f(b))" it lands before the last ")", not after
            // "b".
            string r = "(";
            string d = ", \"itemBrowserLabel\"";
            int index;
            int count = 0;
            int lastIndex = jsCode.ToUpper().IndexOf("PRITEVEX.ITEMBROWSER");

            // count returns to zero after each balanced call, so it carries over correctly to the
            // next one. If no closing parenthesis is found, the loop stops.
            while (lastIndex != -1)
            {
                index = -1;
                foreach (Match m in new Regex(@"[()]").Matches(jsCode, lastIndex))
                {
                    if (m.Value == r)
                    {
                        count++;
                        continue;
                    }

                    count--;
                    if (count != 0)
                    {
                        continue;
                    }

                    index = m.Index;
                    break;
                }

                if (index != -1)
                {
                    jsCode = jsCode.Insert(index, d);
                }
                else
                {
                    break;
                }

                // The search resumes at the insertion point, which lies after the current call's
                // name, so the next match is a later call.
                lastIndex = jsCode.ToUpper().IndexOf("PRITEVEX.ITEMBROWSER", index);
            }

            return jsCode;
        }
        #endregion Tag Events
        #region Ident Code
        /// <summary>
        /// Drops leading and trailing blank lines, strips leading tabs (not spaces) and prefixes
        /// ident. Lines made only of spaces become empty lines. For example, "\r\n\t\tx = 1;\r\n"
        /// becomes "\t\t\tx = 1;" followed by a newline.
        /// </summary>
        public string MakeLeftIdentation(string code, string ident = "\t\t\t")
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            string[] lines = code.Split('\n');
            int count = 0;
            int max = lines.Length - 1;
            string l;

            // If every line is blank, count passes max and the result is an empty string.
            while (count <= max && (lines[count] == "\r" || lines[count] == ""))
            {
                count++;
            }

            while (max >= count && (lines[max] == "\r" || lines[max] == ""))
            {
                max--;
            }

            for (int i = count; i <= max; i++)
            {
                l = lines[i].Replace("\r", "");
                // A line holding only tabs is not treated as blank. Once its tabs are stripped, it
                // becomes ident alone.
                if (!string.IsNullOrEmpty(l.Replace(" ", "")))
                {
                    while (l.StartsWith("\t"))
                    {
                        l = l.Remove(0, 1);
                    }
                    sb.AppendLine(ident + l);
                }
                else
                {
                    sb.AppendLine("");
                }
            }
            return sb.ToString();
        }
        #endregion Ident Code
    }
}
