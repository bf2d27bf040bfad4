using System;
using Kernel.Collector;
using Kernel.Configurator;
using Kernel.Configurator.Other;
using Kernel.Configurator.Device;
using Kernel.Configurator.Tag;
using Kernel.Configurator.CanView;
using ConfigSuite.Security;

namespace Graphics
{   
    public partial class GDocument : Editors.AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, Kernel.Tag.IEventHandler
    {     
#if false // repeat of GDocument.8.2.cs
        public ConfigSuite.Security.LocalSecurityConfig CanEditDoAction
        {
            get
            {
                return m_oCanEditDoActionPermissions;
            }
        }

        public ConfigSuite.Security.LocalSecurityConfig CanOpenThisGraphic
        {
            get
            {
                return m_oCanOpenThisGraphicPermissions;
            }
        }

        public ConfigSuite.Security.LocalSecurityConfig CanCloseThisGraphic
        {
            get
            {
                return m_oCanCloseThisGraphicPermissions;
            }
        }
#endif
        
        /// <summary>
        /// Builds a script compiler for document logic. It references Graphics.dll from the install
        /// folder, adds the "Graphics" header and makes compiled classes declare IDocumentLogic and
        /// IDisposable.
        /// </summary>
        static internal Kernel.Logic.ILogicalCompiler BuildCompilerScript()
        {                   
            string[] additionalHeaders = new string [] { "Graphics" };
            string[] interfaces = new string [] { "IDocumentLogic", "IDisposable" };
            bool lockTaken = false;
            System.Collections.Generic.List<string> importList;

            Kernel.Logic.ILogicalCompiler compilerScript = compilerScriptFactory.CreateCompilerScript(true);              

            // The path is added only when it is absent, so building again does not list
            // Graphics.dll twice.
            if (!compilerScript.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll")))
            {
                importList = compilerScript.ImportList;

                try
                {       
                    // The list itself is the lock object. The ref flag lets the finally block
                    // release the lock only if it was actually taken.
                    System.Threading.Monitor.Enter(importList, ref lockTaken);

                    compilerScript.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll"));
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(importList);
                    }
                }
            }

            compilerScript.AdditionalHeaders = additionalHeaders;

            compilerScript.Interfaces = interfaces;

            return compilerScript;
        }

        /// <summary>
        /// Restores the library's own letter case for library names and their function names. For
        /// example, if the dictionary held key "PHIMath" with "Abs", "phimath.abs(x)" would become
        /// "PHIMath.Abs(x)". The line is returned as soon as no further "PHI", dot or "(" is found.
        /// </summary>
        protected string ParsePHIFunctionLibraryLine(string line)
        {
            int searchFrom = 0;
            int temporaryItemInTag = -1;
            int dotIndex = 0;
            int lbrace = 0;
            string tagName;
            string theFunctionToReplace = "";
            int fromIndex;
            string temporaryItemInLine = "";
            string xfunction = "";

            while (true)
            {
                temporaryItemInTag = line.ToUpper().IndexOf("PHI", searchFrom);

                if (temporaryItemInTag < 0)
                {
                    return line;
                }

                dotIndex = line.IndexOf(".", temporaryItemInTag);

                if (dotIndex < 0)
                {
                    return line;
                }

                // Library names are fixed first, so that tagName, cut from the line afterwards,
                // carries the key's own spelling.
                foreach (string libraryName in Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                {
                    if (line.ToUpper().Contains(libraryName.ToUpper()))
                    {
                        fromIndex = line.ToUpper().IndexOf(libraryName.ToUpper());
                        temporaryItemInLine = line.Substring(fromIndex, libraryName.Length);
                        line = line.Replace(temporaryItemInLine, libraryName);
                    }
                }

                lbrace = line.IndexOf("(", dotIndex);

                if (lbrace < 0)
                {
                    return line;
                }

                tagName = line.Substring(temporaryItemInTag, dotIndex - temporaryItemInTag);
                theFunctionToReplace = line.Substring(dotIndex + 1, lbrace - dotIndex - 1);
                xfunction = "";
                // The next pass searches from the parenthesis, so each pass moves forward and the
                // loop ends.
                searchFrom = lbrace;

                if (Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.ContainsKey(tagName))
                {
                    foreach (string strToReplace in Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary[tagName])
                    {
                        if (strToReplace.ToUpper() == theFunctionToReplace.ToUpper())
                        {
                            xfunction = strToReplace;
                            break;
                        }
                    }
                }

                // Functions not listed for the library are left unchanged.
                if (!string.IsNullOrEmpty(xfunction))
                {
                    line = line.Replace(theFunctionToReplace, xfunction);
                }
            }
        }


        /// <summary>
        /// Returns the leading tag path: letters, digits, '@', '_', '.' and ',' plus any bracketed
        /// index. For example, "Motor.Speed * 2" gives "Motor.Speed".
        /// </summary>
        private string ExtractPathPrefix(string expression, bool reserved = false)
        {
            System.Text.RegularExpressions.Match firstMatch = null;
            string result = "";

            firstMatch = (new System.Text.RegularExpressions.Regex("[\\[]|[^@A-Za-z0-9_\\.,]")).Match(expression);

            if (firstMatch.Success)
            {
                // Inside brackets any character is kept. The cut falls at the first disallowed
                // character at depth zero, so "Tank[2 + i].Level > 5" gives "Tank[2 + i].Level".
                // With no such character the whole expression is kept.
                if (firstMatch.Groups[0].Value == "[")
                {
                    int depth = 0;

                    result = expression;

                    foreach (System.Text.RegularExpressions.Match delimiter in (new System.Text.RegularExpressions.Regex("[\\[\\]]|[^@A-Za-z0-9_\\.,]")).Matches(expression))
                    {
                        if (delimiter.Value == "[")
                        {
                            depth++;
                        }
                        else if (delimiter.Value == "]")
                        {
                            depth--;
                        }
                        else if (depth == 0)
                        {
                            result = expression.Substring(0, delimiter.Index);
                            break;
                        }
                    }
                }
                else
                {
                    result = expression.Substring(0, firstMatch.Groups[0].Index);
                }                
            }
            else
            {
                // With no delimiter at all, the whole expression is a path.
                result = expression;
            }

            return result;
        }


        public virtual string ParseLine(string expr, int line, ref string tags, int nesting = 0, bool isIndexTag = false, bool isMTVModel = false)
        {
            System.Collections.Generic.List<string> usedDictionaryKeys;

            // A fresh list per call keeps keys collected in one call out of the next.
            usedDictionaryKeys = new System.Collections.Generic.List<string>();
            
            return ParseLineWithScreenTagCalls(expr, line, ref tags, ref usedDictionaryKeys, nesting, isIndexTag, isMTVModel, true);
        }
    }
}
