/*
 * Turns the document's C# script methods into JavaScript and builds the C# text those scripts
 * need. ConvertCsToJs joins every method into one module with the usings and static declarations,
 * compiles it once, then cuts out each object's function by name and rewrites it in a fixed series
 * of passes. ExtractDictionaryDeclaration rewrites Dictionary declarations and uses in script
 * text. BuildStaticDeclarations declares a static field for a graphic object and, recursively, for
 * every object inside a grouping.
 */
using System;
using System.Linq;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Text;
using System.Collections.Generic;
using WPFHelpers.Compilers;
using System.Text.RegularExpressions;
using DynamicExpresso;
using Kernel.Logic;
using Editors;
using Kernel.Tag;
using ConfigSuite.Security;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region Methods

        /// <summary>
        /// Each pass takes the name between the last '&gt;' and the '=' or ';'. For
        /// "Dictionary&lt;int, string&gt; d = new Dictionary&lt;int, string&gt;();" that is "d". It
        /// deletes every statement the pattern matches and puts BuildVariableDeclaration(name,
        /// true) at the front of the text.
        /// </summary>
        private string ExtractDictionaryDeclaration(string str)
        {
            var cs = str;
            int ind = cs.IndexOf("Dictionary");

            while (ind > -1)
            {
                // The declaration runs from "Dictionary" to the first ';' after it.
                var declaration = cs.Substring(ind, cs.IndexOf(";", ind) - ind + 1);
                var name = "";
                int start = declaration.IndexOf(">") + 1;
                int end = 0;

                if (declaration.Contains("="))
                {
                    end = declaration.IndexOf("=");
                }
                else
                {
                    end = declaration.IndexOf(";");
                }

                // Searching back from end finds the '>' that closes the type arguments, so nested
                // generics such as Dictionary<int, List<string>> still give the right name.
                start = declaration.LastIndexOf(">", end) + 1;
                name = declaration.Substring(start, end - start).Trim();

                // The alternatives are a declaration assigned a new Dictionary or null, a bare
                // declaration, and any statement that uses the name through '.', '=' or '['.
                var regex = new Regex(string.Format(@"Dictionary( )*<.*>( )*{0}( )*=( )*(new( )+Dictionary( )*<.*>( )*(.*)( )*|null);|Dictionary( )*<.*>( )*{0}( )*;|\b{0}(\.|( )*=|\[).*;", name));
                MatchCollection matches = regex.Matches(cs);
                // An occurrence in a form the pattern does not match (a parameter, an inline
                // constructor call) is left as it is, and the search goes on after it.
                if (matches.Count == 0)
                {
                    ind = cs.IndexOf("Dictionary", ind + "Dictionary".Length);
                    continue;
                }

                while (matches.Count > 0)
                {
                    var m = matches[0];
                    cs = cs.Remove(m.Index, m.Length);
                    // The matches are searched again after each removal, because earlier match
                    // positions no longer fit the shortened text.
                    matches = regex.Matches(cs);
                }

                // Leading newlines are removed so the new declaration starts the text.
                while (cs.StartsWith("\r\n") || cs.StartsWith("\n"))
                {
                    if (cs.StartsWith("\r\n"))
                        cs = cs.Remove(0, "\r\n".Length);
                    else
                        cs = cs.Remove(0, "\n".Length);
                }

                cs = string.Concat(BuildVariableDeclaration(name, true), cs);
                // Searches from the start again, so a pass that matched must have removed the
                // occurrence it found.
                ind = cs.IndexOf("Dictionary");
            }

            return cs;
        }

        public CsToJsStructure ConvertCsToJs(CsToJsStructure csToJsStructure, string ident = "")
        {
            if (csToJsStructure.Count == 0)
                return csToJsStructure;

            if (csToJsCompiler == null)
                csToJsCompiler = new CsToJs();

            StringBuilder sb = new StringBuilder();
            string allMethods;

            for (int i = 0; i < csToJsStructure.CsToJsObjects.Count; i++)
            {
                sb.AppendLine(csToJsStructure.CsToJsObjects[i].GetCsMethod());
            }

            allMethods = sb.ToString();

            // Compiling one module lets the methods call each other and see the static object
            // fields.
            string csModule = string.Format(CsToJs.csModuleTemplate, GetUserFunctionUsing(), GenerateStaticDeclarations(), allMethods);
            SkcResult result = csToJsCompiler.ConvertCsToJs(csModule, Path.Replace(Paths.GraphicsPath, ""));

            for (int i = 0; i < csToJsStructure.CsToJsObjects.Count; i++)
            {
                CsToJsObject cs2js = csToJsStructure.CsToJsObjects[i];

                // If the compiler returned no JavaScript, every object keeps its earlier JsCode.
                if (!string.IsNullOrEmpty(result.JsCode))
                {
                    cs2js.JsCode = GetJSCode(result.JsCode, cs2js.FunctionName).Trim();

                    // This matches for example "new Array(a, b);" or "new Array;".
                    if (new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;").IsMatch(cs2js.JsCode))
                    { 
                        cs2js.JsCode = ParseDictionariesArraysOrLists(cs2js.JsCode, allMethods, EnumJSStructureTypes.Array);
                    }

                    // The check runs on all methods together, so one method using Dictionary sends
                    // every function through the Dictionary pass.
                    if (allMethods.Contains("Dictionary"))
                    {
                        cs2js.JsCode = ParseDictionariesArraysOrLists(cs2js.JsCode, allMethods,EnumJSStructureTypes.Dictionary);
                    }

                    if (allMethods.Contains("List"))
                    {
                        cs2js.JsCode = ParseDictionariesArraysOrLists(cs2js.JsCode, allMethods, EnumJSStructureTypes.List);
                    }

                    if (cs2js.JsCode.Contains("Cast("))
                        cs2js.JsCode = StripCastCalls(cs2js.JsCode);

                    if (cs2js.JsCode.Contains("System.IO.File."))
                        cs2js.JsCode = ParseFileFunctions(cs2js.JsCode);

                    // Brace injection runs after all the rewrites above, just before the
                    // tag-update code.
                    cs2js.JsCode = InjectBracesCode(cs2js.JsCode);

                    if (cs2js.CanAssingValueToTag)
                    {
                        cs2js.JsCode = InjectUpdateTagCode(cs2js.JsCode, ident);
                    }
                }
            }

            return csToJsStructure;
        }

        private string BuildStaticDeclarations(IGraphicObject obj)
        {
            StringBuilder sb = new StringBuilder();

            // For a grouping, the children's lines come first and the grouping's own line follows,
            // so group G holding A and B gives A, B, then G.
            if (obj is GGrouping)
            {
                foreach (var item in (obj as GGrouping).Children)
                {
                    sb.AppendLine(BuildStaticDeclarations(item));
                }
            }

            if (obj is GNetControl)
            {
                sb.AppendLine(String.Format("static {0} {1};", (obj as GNetControl).ControlType.FullName, obj.Name.Text));
            }
            else
            {
                // An object that is not a GNetControl is typed by the Name of its script wrapper.
                sb.AppendLine(String.Format("static {0} {1};", obj.getScriptWrapper().Name, obj.Name.Text));
            }

            return sb.ToString();
        }

        #endregion
    }
}
