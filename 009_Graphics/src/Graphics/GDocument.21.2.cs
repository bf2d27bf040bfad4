/*
 * Extracts the body of one named function from a generated JavaScript script and rewrites
 * .NET-style calls in it into JavaScript forms. GetJSCode first strips library and Windows Forms
 * namespace prefixes, with their overload suffixes, from the whole script. It then reduces the
 * requested signature to parameter names, finds the matching "function" header and scans forward
 * for the closing "};" of that function. The extracted body goes through fixed text replacements,
 * and through ParseUserFunctionLibraryScript or ParseServiceScript with ServiceList when it
 * mentions SmartView or theService.
 */
using Editors;
using ConfigSuite.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;
using Graphics.Objects.ScriptObjects;

namespace Graphics
{
    //================================================================================
    //GDocument Class
    //================================================================================

    #region GDocument class
    /// <summary>
    /// Provides main functionalities for graphics document.
    /// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Returns the JS code for schripts
        /// </summary>
        /// <param name="jsClass">The javascript of the class</param>
        /// <param name="functionName">The name of the function</param>
        /// <returns>The JS code for the function</returns>
        public string GetJSCode(string jsClass, string functionName)
        {
            string r = null;
            string rnm = null;
            var index = -1;
            var indexEnd = -1;
            if (!string.IsNullOrEmpty(jsClass))
            {
                #region Remove library prefixes
                // Each pass reads the name after the first prefix up to the next "(" and replaces
                // every "prefix+name(" with the shortened name. Because that first occurrence is
                // always among those replaced, each pass removes at least one prefix and the loop
                // ends.
                while (jsClass.Contains("PHIFunctionLibrary.Libs."))
                {
                    var libraryCall = jsClass.Substring(jsClass.IndexOf("PHIFunctionLibrary.Libs.") + "PHIFunctionLibrary.Libs.".Length);
                    var libraryName = libraryCall.Substring(0, libraryCall.IndexOf("("));
                    var jsName = libraryName;
                    if (libraryName.Contains("$$String") || libraryName.Contains("$$Int32") || libraryName.Contains("$$IGroupScreen") || libraryName.Contains("$$Dictionary"))
                    {
                        // IndexOf gives -1 for absent type markers, and the loop below keeps the
                        // smallest non-negative index. For example, "Foo$$Int32$$String" gives
                        // [10, 3, -1, -1], so the name is cut at 3 to "Foo".
                        var parametersToReplace = new List<int>() { libraryName.IndexOf("$$String"), libraryName.IndexOf("$$Int32"), libraryName.IndexOf("$$IGroupScreen"), libraryName.IndexOf("$$Dictionary") };

                        var indexForParameterToreplace = -1;

                        for (int z = 0; z < parametersToReplace.Count; z++)
                        {
                            if (parametersToReplace[z] == -1)
                                continue;
                            if (indexForParameterToreplace == -1)
                            {
                                indexForParameterToreplace = parametersToReplace[z];
                                continue;
                            }
                            if (indexForParameterToreplace > parametersToReplace[z])
                            {
                                indexForParameterToreplace = parametersToReplace[z];
                                continue;
                            }
                        }

                        jsName = libraryName.Substring(0, indexForParameterToreplace);
                    }
                    jsClass = jsClass.Replace("PHIFunctionLibrary.Libs." + libraryName + "(", jsName + "(");
                }

                // Same stripping as above, but only a "$$String" suffix is cut from Windows Forms
                // names.
                while (jsClass.Contains("System.Windows.Forms."))
                {
                    var formsCall = jsClass.Substring(jsClass.IndexOf("System.Windows.Forms.") + "System.Windows.Forms.".Length);
                    var formsName = formsCall.Substring(0, formsCall.IndexOf("("));
                    var jsName = formsName;
                    if (formsName.Contains("$$String"))
                    {
                        jsName = formsName.Substring(0, formsName.IndexOf("$$String"));
                    }
                    jsClass = jsClass.Replace("System.Windows.Forms." + formsName + "(", jsName + "(");
                }
                #endregion

                // A script without "{" cannot hold a function body, so the result is empty.
                if (jsClass.Contains("{"))
                {
                    // Turns "Name(int a, string b)" into "Name(a, b)" by keeping the last
                    // space-separated word of each parameter, so the signature matches the
                    // JavaScript header. "Name()" stays "Name()".
                    if (functionName.Contains("("))
                    {
                        if (functionName.EndsWith(")"))
                        {
                            //Parameters
                            var pArray = functionName.Substring(functionName.IndexOf("(") + 1, functionName.IndexOf(")") - functionName.IndexOf("(") - 1).Split(',');
                            for (int i = 0; i < pArray.Length; i++)
                            {
                                var q = pArray[i].Split(new[] { ' ' });
                                pArray[i] = q[q.Length - 1].Trim();
                            }
                            functionName = string.Format("{0}({1})", functionName.Split(new[] { '(' })[0], String.Join(", ", pArray));
                        }
                    }

                    // A bare name without parentheses is looked up as a parameterless function by
                    // adding "()" to the header.
                    if (functionName.EndsWith(")"))
                    {
                        // When the header is not found index stays -1; otherwise it points just
                        // past the header.
                        var header = string.Format("function {0}\r\n{{\r\n", functionName);
                        index = jsClass.IndexOf(header);
                        if (index > -1) index += header.Length;
                    }
                    else
                    {
                        var header = string.Format("function {0}()\r\n{{\r\n", functionName);
                        index = jsClass.IndexOf(header);
                        if (index > -1) index += header.Length;
                    }

                    // The search for "};" starts inside the body, so an earlier function's end is
                    // never taken.
                    indexEnd = index > -1 ? jsClass.IndexOf("};", index) : -1;
                    // A "};" counts as the end only when the text after it, trimmed, is empty or
                    // starts with "function". Otherwise the next "};" is tried, which skips
                    // closing braces of nested blocks inside the body. If none qualifies, IndexOf
                    // yields -1 and the loop stops.
                    while (indexEnd > -1 && indexEnd < jsClass.Length)
                    {
                        rnm = jsClass.Substring(indexEnd + 2).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');

                        if (string.IsNullOrEmpty(rnm) || rnm.StartsWith("function"))
                        {
                            break;
                        }
                        indexEnd = jsClass.IndexOf("};", indexEnd + 1);
                    }

                    // If no valid end was found (indexEnd is -1), the rest of the text from index
                    // is taken as the body; a missing header gives an empty result.
                    if (index <= indexEnd && index > 0)
                    {
                        r = jsClass.Substring(index, indexEnd - index).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');
                    }
                    else if (index > -1)
                    {
                        r = jsClass.Substring(index).TrimEnd('\r', '\n', ' ').TrimStart('\r', '\n', ' ');
                    }
                    else
                    {
                        r = "";
                    }
                }
                else
                {
                    r = "";
                }
            }
            else
            {
                // Empty or null input returns at once and skips every replacement below.
                return "";
            }

            // Only text that mentions "SmartView." is passed to ParseUserFunctionLibraryScript.
            if (r.Contains("SmartView."))
            {
                r = ParseUserFunctionLibraryScript(r);
            }

            #region Replace Double.ToString() with Double.toString()
            // Each Contains check only guards the call. Replace changes every occurrence, not just
            // the first.
            if (r.Contains(".ToString()"))
            {
                r = r.Replace(".ToString()", ".toString()");
            }

            if (r.Contains(".ToString$$String("))
            {
                r = r.Replace(".ToString$$String(", ".toString(");
            }
            #endregion

            #region Replace functions of FileDialogs
            // File and dialog calls are mapped to JavaScript helper functions with the names
            // shown, which the page script must provide.
            if (r.Contains("System.IO.File.Exists"))
            {
                r = r.Replace("System.IO.File.Exists", "FileExitsJS");
            }
            if (r.Contains("System.IO.File.Create"))
            {
                r = r.Replace("System.IO.File.Create", "FileCreateJS");
            }
            if (r.Contains("System.IO.File.AppendText"))
            {
                r = r.Replace("System.IO.File.AppendText", "FileAppendTextJS");
            }
            if (r.Contains("new System.IO.DirectoryInfo.ctor("))
            {
                r = r.Replace("new System.IO.DirectoryInfo.ctor(", "new JSDirectoryInfo(");
            }
            // The guard requires a trailing ";", but once it matches, every "new
            // OpenFileDialog.ctor()" is replaced, with or without one.
            if (r.Contains("new OpenFileDialog.ctor();"))
            {
                r = r.Replace("new OpenFileDialog.ctor()", "OpenFileDialogJS()");
            }
            if (r.Contains("new FolderBrowserDialog.ctor();"))
            {
                r = r.Replace("new FolderBrowserDialog.ctor()", "FolderBrowserDialogJS()");
            }

            if (r.Contains("System.Math.Round$$Double$$Int32("))
            {
                r = r.Replace("System.Math.Round$$Double$$Int32(", "svRoundDoubleJs(");
            }
            // This must run after the DirectoryInfo and dialog replacements, because removing
            // ".ctor" first would leave their patterns unmatched. For example, "new Foo.ctor(1)"
            // becomes "new Foo(1)".
            if (r.Contains(".ctor("))
            {
                r = r.Replace(".ctor", "");
            }
            #endregion

            if (r.Contains("System.Double.Parse$$String("))
            {
                r = r.Replace("System.Double.Parse$$String(", "parseFloat(");
            }
            if (r.Contains("System.Int32.Parse$$String("))
            {
                r = r.Replace("System.Int32.Parse$$String(", "parseInt(");
            }
            // The qualified form is replaced first. If the shorter pattern ran first,
            // "System.Double.IsNaN(" would become "System.Number.isNaN(".
            if (r.Contains("System.Double.IsNaN("))
            {
                r = r.Replace("System.Double.IsNaN(", "Number.isNaN(");
            }
            if (r.Contains("Double.IsNaN("))
            {
                r = r.Replace("Double.IsNaN(", "Number.isNaN(");
            }

            // Service calls are rewritten last, using the document's ServiceList, after all other
            // replacements have been applied.
            if (r.Contains("theService."))
            {
                r = ParseServiceScript(r, ServiceList);
            }

            return r;
        }
    }
    #endregion
}
