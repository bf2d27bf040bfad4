/*
 * Part of GDocument that copies folder trees and reworks generated script code for JavaScript
 * output. CheckDateExpressions rewrites an object's text expression so that a DateTime tag value
 * is passed through ReformatDate. UpdateCsToJsStructure rebuilds the two CsToJsStructure caches:
 * csToJsObjects for regular scripts and csToJsColumnObjects for column scripts.
 * GetJsCodeByFunctionName reads those caches, so it needs a prior rebuild; while the fields are
 * null its lookups fail.
 */
using Editors;
using ConfigSuite.Configuration;
using ConfigSuite.Security;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using WPFHelpers.Compilers;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Copies a folder with its files and subfolders.
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        private void CopyDirectory(string sourceDirName, string destDirName)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }
            // Every file is copied with overwrite, and the read-only flag is cleared on each copy
            // so later runs can overwrite it again.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string tempPath = System.IO.Path.Combine(destDirName, file.Name);
                file.CopyTo(tempPath, true);
                FileAttributes attributes = File.GetAttributes(tempPath);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes &= ~FileAttributes.ReadOnly;
                    File.SetAttributes(tempPath, attributes);
                }
            }
            // Recursion uses the subfolder list read at the top, so folders created in the
            // destination during the copy are not revisited.
            foreach (DirectoryInfo subdir in dirs)
            {
                string tempPath = System.IO.Path.Combine(destDirName, subdir.Name);
                CopyDirectory(subdir.FullName, tempPath);
            }
        }

        public string CheckDateExpressions(string expression, string objName)
        {
            // Only the first occurrence of this object's text expression is considered; any other
            // match is left unchanged.
            int a = expression.IndexOf("Expr_" + objName + "_Text");
            if (a < 0)
                return expression;
            if (expression.IndexOf("= (ScriptTagValues[GetKey(\"", a) < 0)
                return expression;
            string b = "";
            a = expression.IndexOf("= (ScriptTagValues[GetKey(\"", a);
            if (a < 0)
                return expression;
            // 27 is the length of the prefix = (ScriptTagValues[GetKey(" so the scan starts on the
            // first character of the tag name and gathers characters until the one before the
            // closing quote.
            int e = 27;
            while (a + e < expression.Length)
            {
                char f = expression[a + e];
                b = b.Insert(b.Length, f.ToString());
                f = expression[a + e + 1];
                if (f.ToString() == "\"")
                {
                    // a still points at the "=" of the prefix, so adding 3 moves it past "= ("
                    // onto ScriptTagValues, where ReformatDate( is inserted.
                    a += 3;
                    break;
                }
                e++;
            }
            TagManager c = TagManager.GetManagerFromTagName(b);
            if (c == null)
                return expression;
            object d = c.GetTag(b, false);
            if (d == null)
                return expression;
            if (!(d is ITag))
                return expression;
            // Expressions for tags that are missing, not ITag or not DateTime come back untouched.
            if (((ITag)d).Type != EnumTagType.DateTime)
                return expression;
            expression = expression.Insert(a, "ReformatDate(");
            // The match )]) covers the GetKey closing paren, the indexer bracket and the outer
            // paren; adding 2 lands before the outer paren. Example: =
            // (ScriptTagValues[GetKey("T1")]) becomes =
            // (ReformatDate(ScriptTagValues[GetKey("T1")], "")).
            a = expression.IndexOf(")])", a) + 2;
            expression = expression.Insert(a, ", \"\")");
            return expression;
        }

        public string GetJsCodeByFunctionName(string functionName, bool isMTVItem = false, Dictionary<string, string> TemplateChildrenWebNames = null)
        {
            CsToJsObject a = null;
            if (isMTVItem)
            {
                a = csToJsColumnObjects[functionName];
            }
            else
            {
                a = csToJsObjects[functionName];
            }
            // A function with no cached entry yields an empty string.
            if (a == null)
            {
                return "";
            }
            string b = null;
            // With no JS translation, the C# source is used as is; when both exist and the C# uses
            // ++ or --, CorrectCodeOperators reconciles those operators in the JS.
            if (string.IsNullOrEmpty(a.JsCode) && !string.IsNullOrEmpty(a.CsCode))
            {
                b = a.CsCode;
            }
            else if (a.JsCode != null && a.CsCode != null && (a.CsCode.Contains("++") || a.CsCode.Contains("--")))
            {
                b = CsToJsObject.CorrectCodeOperators(a.JsCode, a.CsCode);
            }
            else
            {
                b = a.JsCode;
            }
            foreach (string l in ConfigSuite.Configuration.ConfigHelper.AutoCompleteUserFunctions.Keys)
            {
                List<string> m;
                ConfigSuite.Configuration.ConfigHelper.AutoCompleteUserFunctions.TryGetValue(l, out m);
                foreach (string n in m)
                {
                    // User library calls get the SmartView. prefix, but a function is skipped
                    // entirely if any of its calls already carry the prefix. The script is parsed
                    // again after each replacement.
                    if (b.Contains(l + "." + n + "(") && !b.Contains("SmartView." + l + "." + n + "("))
                    {
                        b = b.Replace(l + "." + n + "(", "SmartView." + l + "." + n + "(");
                        b = ParseUserFunctionLibraryScript(b);
                    }
                }
            }
            string o = a.ThreatJsCode(b, TemplateChildrenWebNames, functionName);
            // Column scripts return their value directly, so an assignment to val becomes a plain
            // return.
            if (isMTVItem && o.Trim().StartsWith("return val ="))
                o = o.Replace("return val =", "return ");
            return o;
        }

        public void UpdateCsToJsStructure()
        {
            // The compiler script is rebuilt first, and the old caches are disposed before new
            // ones replace them.
            logicalCompiler = BuildCompilerScript();
            if (csToJsObjects != null)
            {
                csToJsObjects.Dispose();
                csToJsObjects = null;
            }
            if (csToJsColumnObjects != null)
            {
                csToJsColumnObjects.Dispose();
                csToJsColumnObjects = null;
            }
            csToJsObjects = new CsToJsStructure();
            csToJsColumnObjects = new CsToJsStructure();
            // Only user objects add the OnChange scripts of their screen tags, and only scripts
            // with a logical unit are added.
            if (IsUserObject)
            {
                foreach (ScreenTagItem item in ScreenTags.Items)
                {
                    if (item.OnChangeScript == null)
                        continue;
                    if (item.OnChangeScript.LogicalUnit == null)
                        continue;
                    csToJsObjects.AddRange(CreateLogicObjects(item.OnChangeScript));
                }
            }
            foreach (IGraphicObject graphicObject in Items)
            {
                CollectCsToJsObjects(graphicObject);
            }
            // Regular and column caches go through different conversions: ConvertScriptCsToJs and
            // ConvertAndReplaceToken respectively.
            csToJsObjects = ConvertScriptCsToJs(csToJsObjects);
            csToJsColumnObjects = ConvertAndReplaceToken(csToJsColumnObjects);
        }
    }
}
