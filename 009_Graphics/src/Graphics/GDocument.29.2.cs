/*
 * Turns the C# scripts of a graphic document's objects into JavaScript. ConvertObjectCsToJs joins
 * every object's C# method into one module with static declarations for the window and the items.
 * It runs that module through the CsToJs compiler, cuts each object's function out of the output
 * and passes it through a chain of text rewrites. UnwrapScriptTagConversions and
 * ParseServiceScript rewrite call sites by locating matching parentheses, the former through
 * FindMatchingCloseBrace. ChangeFunctionName renames SVString.Equals calls in the C# module before
 * compilation, and the CsToJs compiler is created on first use and kept for later calls.
 */
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ConfigSuite.Security;
using Kernel.Logic;
using Kernel.Tag;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using WPFHelpers.Compilers;
using System.Text.Json;
using Kernel.Helpers;
using Graphics.Objects.ChartObjects;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Replaces each call that starts with one of the keys with ExecuteService("Name") and
        /// drops its arguments; keys without "theService." are ignored. The scan starts with one
        /// bracket already open, so a key is expected to end with its "(". Example: key
        /// "theService.Run(" in "x = theService.Run(a(b));" gives "x = ExecuteService(\"Run\");".
        /// </summary>
        public string ParseServiceScript(string code, List<string> list)
        {
            foreach (string csKey in list)
            {
                if (csKey.Contains("theService."))
                {
                    int index = code.IndexOf(csKey);
                    // After each replacement the search restarts at the start of the rewritten
                    // code. The loop stops when the key no longer occurs, or when a call has no
                    // closing parenthesis, which leaves that call unchanged.
                    while (index >= 0)
                    {
                        string beforeCode = code.Substring(0, index);
                        string afterCode = code.Substring(index + csKey.Length);
                        int indexOfCloseBrace1 = -1;
                        // Starts at 1 because the key's own "(" is already passed; the ")" that
                        // brings the count to zero closes the call.
                        int openedBraceCount = 1;
                        for (int i = 0; i < afterCode.Length; i++)
                        {
                            if (afterCode[i] == ')')
                            {
                                openedBraceCount--;
                                if (openedBraceCount == 0)
                                {
                                    // Converts the offset within afterCode back to an index in
                                    // code.
                                    indexOfCloseBrace1 = index + csKey.Length + i;
                                    break;
                                }
                                else
                                    continue;
                            }
                            if (afterCode[i] == '(')
                            {
                                openedBraceCount++;
                            }

                        }
                        if (indexOfCloseBrace1 >= 0)
                        {
                            string restAfterCode = code.Substring(indexOfCloseBrace1 + 1);
                            int prefix = "theService.".Length;
                            // The method name is the text between "theService." and the key's
                            // first "(", e.g. "Run".
                            string methodName = csKey.Substring(prefix, csKey.IndexOf("(") - prefix);
                            code = beforeCode + "ExecuteService(\"" + methodName + "\")" + restAfterCode;
                            index = code.IndexOf(csKey);
                            continue;
                        }
                        break;
                    }
                }
            }
            return code;
        }
        public CsToJsStructure ConvertObjectCsToJs(CsToJsStructure csToJsStructure, string ident = "")
        {
            StringBuilder csObjectJoin;
            StringBuilder csObjectDeclarationJoin;
            string csObjectsCode;
            string csModuleCode;
            SkcResult jsCode;
            // An empty structure is returned as it is, without creating the compiler.
            if (csToJsStructure.Count == 0)
                return csToJsStructure;

            if (csToJsCompiler == null)
            {
                csToJsCompiler = new CsToJs();
            }

            #region Declarations

            csObjectDeclarationJoin = new StringBuilder();
            // Declares the document as a static IGWindow named Window, which the Replace below
            // redirects document references to.
            csObjectDeclarationJoin.AppendLine(string.Format("static {0} {1};", nameof(IGWindow), nameof(Window)));
            foreach (IGraphicObject item in Items)
            {
                csObjectDeclarationJoin.AppendLine(BuildStaticDeclarations(item));
            }

            #endregion

            #region ObjectsCode

            csObjectJoin = new StringBuilder();
            for (int j = 0; j < csToJsStructure.Count; j++)
            {
                csObjectJoin.AppendLine(csToJsStructure.CsToJsObjects[j].GetCsMethod());
            }
            // References written as the document's Name followed by a dot become member accesses
            // on the static Window declared above.
            csObjectJoin.Replace(Name + ".", "Window.");
            csObjectsCode = csObjectJoin.ToString();
            #endregion

            #region ObjectsConvert

            // The template receives, in order, the using directives, the window and item
            // declarations, the name "theService", the document's own static declarations and the
            // joined object methods.
            csModuleCode = string.Format(CsToJs.csModuleTemplateObject, BuildUsingDirective(), csObjectDeclarationJoin.ToString(),
                "theService", BuildStaticDeclarations(), csObjectsCode);

            // Every additional source is appended, each on its own line.
            foreach (string source in logicalCompiler.AdditionalSourceCode)
            {
                csModuleCode = string.Format("{0}\n{1}", csModuleCode, source);
            }

            jsCode = new SkcResult();
            // Must run before compilation, since it edits the C# module text.
            csModuleCode = ChangeFunctionName(csModuleCode);

            if (csToJsCompiler != null)
            {
                // The compiler receives the document's path with the graphics root removed, so the
                // name is relative to that root.
                string name = Path.Replace(Kernel.Helpers.Paths.GraphicsPath, "");
                jsCode = csToJsCompiler.ConvertCsToJs(csModuleCode, name);
            }

            // Each object's JsCode is overwritten in place, so the returned structure is the same
            // instance that was passed in. When compilation gives no result or empty JavaScript,
            // the objects keep their previous JsCode.
            for (int i = 0; i < csToJsStructure.Count; i++)
            {
                CsToJsObject obj = csToJsStructure.CsToJsObjects[i];

                if (jsCode == null)
                    continue;

                if (string.IsNullOrEmpty(jsCode.JsCode))
                    continue;

                // Cuts this object's function out of the whole compiled module by its
                // FunctionName.
                obj.JsCode = GetJSCode(jsCode.JsCode, obj.FunctionName).Trim();
                // Matches statements such as "new Array;" or "new Array(a, b);": "new", then a
                // word ending in "Array", then an optional list of identifiers and a semicolon.
                if (new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;").IsMatch(obj.JsCode))
                {
                    obj.JsCode = ParseDictionariesArraysOrLists(obj.JsCode, csObjectsCode, EnumJSStructureTypes.Array);
                }
                // This test and the List test below check the C# source of all objects, not this
                // object's JavaScript. Once any object uses a Dictionary or List, every object
                // gets that pass.
                if (csObjectsCode.Contains("Dictionary"))
                {
                    obj.JsCode = ParseDictionariesArraysOrLists(obj.JsCode, csObjectsCode, EnumJSStructureTypes.Dictionary);
                }
                if (csObjectsCode.Contains("List"))
                {
                    obj.JsCode = ParseDictionariesArraysOrLists(obj.JsCode, csObjectsCode, EnumJSStructureTypes.List);
                }
                if (obj.JsCode.Contains("Random"))
                {
                    obj.JsCode = ParseRandom(obj.JsCode);
                }
                if (obj.JsCode.Contains("PriteVex.ItemBrowser"))
                {
                    obj.JsCode = AddItemBrowserLabel(obj.JsCode);
                }
                if (obj.JsCode.Contains("ScriptTagWrapper"))
                {
                    obj.JsCode = UnwrapScriptTagConversions(obj.JsCode);
                }
                if (obj.JsCode.Contains("Cast("))
                {
                    obj.JsCode = StripCastCalls(obj.JsCode);
                }
                if (obj.JsCode.Contains("System.IO.File."))
                {
                    obj.JsCode = ParseFileFunctions(obj.JsCode);
                }
                if (obj.JsCode.Contains("set_SelectedArrayIndex"))
                {
                    obj.JsCode = ParseSetSelectedArrayIndex(obj.JsCode);
                }
                // Runs for every object after all conditional rewrites; tag update code is added
                // last, and only for objects allowed to assign tag values.
                obj.JsCode = InjectBracesCode(obj.JsCode);
                if (obj.CanAssingValueToTag)
                {
                    obj.JsCode = InjectUpdateTagCode(obj.JsCode, ident);
                }
            }
            #endregion
            return csToJsStructure;
        }

        /// <summary>
        /// Removes the ScriptTagWrapper constructor call or implicit conversion around an
        /// expression and keeps only the argument text. Example:
        /// "Kernel.Tag.ScriptTagWrapper.op_Implicit(t.Value(1))" becomes "t.Value(1)". Constructor
        /// calls are handled first. Each form is rewritten until none remains or a call lacks
        /// balanced parentheses, which leaves that and later occurrences as they are.
        /// </summary>
        private string UnwrapScriptTagConversions(string jsCode)
        {
            string newCode = jsCode;

            if (newCode.Contains("new Kernel.Tag.ScriptTagWrapper.ctor"))
            {
                while (newCode.Contains("new Kernel.Tag.ScriptTagWrapper.ctor"))
                {
                    int index = newCode.IndexOf("new Kernel.Tag.ScriptTagWrapper.ctor");
                    if (index < 0)
                        break;
                    // The first "(" after the match start is the one that follows the wrapper
                    // name.
                    int indexOfStartBrace = newCode.IndexOf("(", index);
                    if (indexOfStartBrace < 0)
                        break;
                    // The end is the ")" that matches the opening parenthesis, so the kept argument
                    // is the text up to that character.
                    int indexOfEndBrace = FindMatchingCloseBrace(newCode, indexOfStartBrace);
                    if (indexOfEndBrace < 0)
                        break;
                    newCode = newCode.Substring(0, index) + newCode.Substring(indexOfStartBrace + 1, indexOfEndBrace - indexOfStartBrace - 1) +
                        newCode.Substring(indexOfEndBrace + 1);
                }
            }
            if (newCode.Contains("Kernel.Tag.ScriptTagWrapper.op_Implicit"))
            {
                while (newCode.Contains("Kernel.Tag.ScriptTagWrapper.op_Implicit"))
                {
                    int index = newCode.IndexOf("Kernel.Tag.ScriptTagWrapper.op_Implicit");
                    if (index < 0)
                        break;
                    int indexOfStartBrace = newCode.IndexOf("(", index);
                    if (indexOfStartBrace < 0)
                        break;
                    int indexOfEndBrace = FindMatchingCloseBrace(newCode, indexOfStartBrace);
                    if (indexOfEndBrace < 0)
                        break;
                    newCode = newCode.Substring(0, index) + newCode.Substring(indexOfStartBrace + 1, indexOfEndBrace - indexOfStartBrace - 1) +
                        newCode.Substring(indexOfEndBrace + 1);
                }
            }

            return newCode;
        }

        /// <summary>
        /// Returns the index of the ")" that closes the "(" at indexOfStartBrace, counting nested
        /// pairs, or -1 when the text ends first. Example: in "f(a(b))" starting at index 1, depth
        /// goes 1, 2, 1, 0 and the result is 6.
        /// </summary>
        private static int FindMatchingCloseBrace(string code, int indexOfStartBrace)
        {
            int depth = 0;
            for (int i = indexOfStartBrace; i < code.Length; i++)
            {
                if (code[i] == '(')
                    depth++;
                else if (code[i] == ')')
                {
                    depth--;
                    if (depth == 0)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Renames every "SVString.Equals(" call in the C# module to "SVString.Equals1(". The new
        /// text does not contain the searched text, so the loop stops after the first pass.
        /// </summary>
        public string ChangeFunctionName(string csCode)
        {
            while (csCode.Contains("SVString.Equals("))
            {
                csCode = csCode.Replace("SVString.Equals(", "SVString.Equals1(");
            }
            return csCode;
        }

    }
}
