/*
 * Copies a directory tree, rewrites date-typed tag reads in generated script text, and builds and
 * queries the C#-to-JavaScript script structures of a graphic document. UpdateCsToJsStructure
 * discards and rebuilds the shared jsStructure (ordinary functions) and columnScripts (MTV item
 * scripts), then converts each. GetJsCodeByFunctionName looks a function up in one of them, picks
 * its JavaScript or C# text, prefixes user library calls and passes the result through
 * ThreatJsCode. The copy and date helpers share no state with the script members.
 */
using Graphics.Properties;
using System.Windows;
using System.Windows.Controls;
using ChartObjects;
using Graphics.Objects;
using Graphics.Objects.Resources;
using System;
using Graphics.Objects.ScriptObjects.LibraryObjects;
using Kernel.Tag;
using WPFHelpers.Compilers;
using System.IO;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using System.CodeDom;
using System.Reflection.Metadata;
using Graphics.Dialogs.Controls;
using Graphics.MyDebugger;
using PInvoke;
using System.Collections.Generic;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;
using System.Linq;

namespace Graphics
{
    public partial class GDocument
    {
        /// <summary>
        /// Copies every file and, recursively, every subdirectory of SourcePath into
        /// DestinationPath, creating the destination as needed and overwriting same-named files; a
        /// missing source throws before anything is written.
        /// </summary>
        void CopyDirectory(string SourcePath, string DestinationPath)
        {
            DirectoryInfo dir = new DirectoryInfo(SourcePath);

            if (dir.Exists == false)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + SourcePath);
            }

            // The subdirectory list is read before the destination is created, so a destination
            // newly made inside the source is not in this list.
            DirectoryInfo[] dirks = dir.GetDirectories();

            if (!Directory.Exists(DestinationPath))
            {
                Directory.CreateDirectory(DestinationPath);
            }

            FileInfo[]? files = dir.GetFiles();

            for (int i = 0; i < files.Length; i++)
            {
                FileInfo f = files[i];
                string d = Path.Combine(DestinationPath, f.Name);

                // After the overwriting copy, a read-only bit is cleared on the copy only, so a
                // later copy over it does not fail on that file.
                f.CopyTo(d, true);
                FileAttributes attributes = File.GetAttributes(d);

                //remove the read-only attribute
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes = attributes & ~FileAttributes.ReadOnly;
                    File.SetAttributes(d, attributes);
                }
            }

            for (int i = 0; i < dirks.Length; i++)
            {
                DirectoryInfo d = dirks[i];
                string target = System.IO.Path.Combine(DestinationPath, d.Name);
                CopyDirectory(d.FullName, target);
            }
        }

        /// <summary>
        /// Wraps one tag read in ReformatDate when the tag is DateTime; any other case returns the
        /// expression unchanged.
        /// </summary>
        public string CheckDateExpressions(string expression, string objName)
        {
            int indexColorExpr = expression.IndexOf("Expr_" + objName + "_Text");

            while (indexColorExpr >= 0)
            {
                int index1 = expression.IndexOf("= (ScriptTagValues[GetKey(\"", indexColorExpr);

                // Moves to the last occurrence of the search text after the marker; on exit index1
                // is that occurrence plus 3, which points just past "= (".
                while (index1 >= 0)
                {
                    index1 += 3;

                    int u;
                    if ((u = expression.IndexOf("= (ScriptTagValues[GetKey(\"", index1)) >= 0)
                    {
                        index1 = u;
                    }
                    else break;
                }

                // No tag read follows the marker, so nothing is rewritten.
                if (index1 < 0)
                    break;

                string tagName = "";

                // 27 is the length of the search text and index1 already sits 3 characters past its
                // start, so reading starts at the first character of the quoted tag name.
                for (int k = 27 - 3; index1 + k < expression.Length; ++k)
                {
                    char c = expression[index1 + k];

                    // Semicolons are skipped, and the name ends at the first ']' or quote, which
                    // is normally the closing quote.
                    if (c.ToString() == ";")
                        continue;

                    if (c.ToString() != "]" && c.ToString() != "\"")
                    {
                        tagName = tagName.Insert(tagName.Length, c.ToString());
                        continue;
                    }
                    else
                    {
                        // An unknown tag owner stops the scan and leaves the expression as it was.
                        TagManager manager = TagManager.GetManagerFromTagName(tagName);

                        if (manager == null)
                            return expression;

                        ITag tag = manager.GetTag(tagName, false) as ITag;

                        if (tag != null && tag.Type == EnumTagType.DateTime)
                        {
                            // For a DateTime tag T, "= (ScriptTagValues[GetKey(\"T\")])" becomes
                            // "= (ReformatDate(ScriptTagValues[GetKey(\"T\")], \"\"))": the call
                            // opens before ScriptTagValues, and ", \"\")" goes before the final
                            // ')' of ")])".
                            expression = expression.Insert(index1, "ReformatDate(");
                            index1 = expression.IndexOf(")])", index1) + 2;
                            expression = expression.Insert(index1, ", \"\")");
                            return expression;
                        }
                        else break;
                    }
                }

                // The outer loop returns on its first pass, so at most one tag read per call is
                // rewritten.
                return expression;
            }

            return expression;
        }
        public string GetJsCodeByFunctionName(string functionName, bool isMTVItem = false, Dictionary<string, string> TemplateChildrenWebNames = null)
        {
            CsToJsObject? jsObj = null;

            // MTV item scripts live in columnScripts and everything else in jsStructure, both
            // filled by UpdateCsToJsStructure.
            if (isMTVItem)
                jsObj = this.columnScripts[functionName];
            else
                jsObj = this.jsStructure[functionName];

            if (jsObj == null)
                return "";

            string codeJs = null;

            // With no JavaScript text, the C# text is used unchanged; with both present, increment
            // and decrement operators trigger CorrectCodeOperators using the C# source.
            if (string.IsNullOrEmpty(jsObj.JsCode) && !string.IsNullOrEmpty(jsObj.CsCode))
            {
                codeJs = jsObj.CsCode;
            }
            else if (jsObj.JsCode != null && jsObj.CsCode != null)
            {
                if (jsObj.CsCode.Contains("++") || jsObj.CsCode.Contains("--"))
                    codeJs = CsToJsObject.CorrectCodeOperators(jsObj.JsCode, jsObj.CsCode);
                else codeJs = jsObj.JsCode;

            }
            else codeJs = jsObj.JsCode;


            // Each configured library object and method is checked; an unprefixed call such as
            // "Lib.Foo(" becomes "SmartView.Lib.Foo(", but only if the code has no prefixed call
            // to it yet.
            foreach (string Lobject in ConfigSuite.Configuration.ConfigHelper.AutoCompleteUserFunctions.Keys)
            {
                ConfigSuite.Configuration.ConfigHelper.AutoCompleteUserFunctions.TryGetValue(Lobject, out List<string> methods);

                foreach (string method in methods)
                {
                    if (codeJs.Contains(Lobject + "." + method + "(") && !codeJs.Contains("SmartView." + Lobject + "." + method + "("))
                    {
                        codeJs = codeJs.Replace(Lobject + "." + method + "(", "SmartView." + Lobject + "." + method + "(");
                        // The library script parse runs again after every replacement, not once at
                        // the end.
                        codeJs = ParseUserFunctionLibraryScript(codeJs);
                    }
                }
            }

            string output = jsObj.ThreatJsCode(codeJs, TemplateChildrenWebNames, functionName);

            // For MTV items a leading "return val =" is shortened to "return "; Replace affects
            // every occurrence in the text.
            if (isMTVItem && output.Trim().StartsWith("return val ="))
                output = output.Replace("return val =", "return ");


            return output;
        }

        #region DocumentScripting
        #region AbstractDocumentMembers

        /// <summary>
        /// Rebuilds all script structures from scratch; GetJsCodeByFunctionName reads only what the
        /// latest rebuild left.
        /// </summary>
        public void UpdateCsToJsStructure()
        {
            logicalCompiler = CreateLogicalCompiler();

            // Old structures are disposed before replacement so their contents are not carried
            // over.
            if (this.jsStructure != null)
            {
                this.jsStructure.Dispose();
                this.jsStructure = null;
            }

            if (this.columnScripts != null)
            {
                this.columnScripts.Dispose();
                this.columnScripts = null;
            }

            this.jsStructure = new CsToJsStructure();
            this.columnScripts = new CsToJsStructure();


            // Only user objects add the on-change scripts of their screen tags, and only those
            // with a logical unit.
            if (IsUserObject == true)
            {
                foreach (ScreenTagItem item in this.ScreenTags.Items)
                {
                    if (item.OnChangeScript != null)
                    {
                        if (item.OnChangeScript.LogicalUnit != null)
                            jsStructure.AddRange(BuildCsToJsObjects(item.OnChangeScript));
                    }
                }
            }

            // Each item is passed to CollectScriptObjects before either structure is converted.
            foreach (IGraphicObject item in this.Items)
            {
                CollectScriptObjects(item);
            }

            // Both structures are replaced by their converted results, jsStructure through
            // ConvertScriptCsToJs and columnScripts through ConvertAndReplaceToken.
            this.jsStructure = ConvertScriptCsToJs(jsStructure);
            this.columnScripts = ConvertAndReplaceToken(this.columnScripts);
        }

        #endregion
        #endregion
    }
}
