using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Xaml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Web.WebView2.Core;

using WPFHelpers;

using ConfigSuite;
using System.Xml.Serialization;
using Editors;

using Kernel;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

using Security = ConfigSuite.Security;
using System.Xaml.Schema;
using Graphics.Dialogs.Controls;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, Security.IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        #region Properties

        #region Security
#if false // repeat of GDocument.8.2.cs
        /// <summary>
        /// Security setting for Edit PHI
        /// </summary>
        public Security.LocalSecurityConfig CanEditDoAction
        {
            get { return m_oCanEditDoActionPermissions; }
        }

        /// <summary>
        /// Security setting for Opening Graphic in the Appliation
        /// </summary>
        public Security.LocalSecurityConfig CanOpenThisGraphic
        {
            get { return m_oCanOpenThisGraphicPermissions; }
        }

        /// <summary>
        /// Security setting for Closing Graphic in the Appliation
        /// </summary>
        public Security.LocalSecurityConfig CanCloseThisGraphic
        {
            get { return m_oCanCloseThisGraphicPermissions; }
        }
#endif
        #endregion
        #endregion

        /// <summary>
        /// Creates the default script header for the PHI Document
        /// </summary>
        public static Kernel.Logic.ILogicalCompiler CreateLogicalCompiler()
        {
            Kernel.Logic.ILogicalCompiler oReturning = null;

            #region C# Script base
            oReturning = logicalFactory.CreateCompilerScript(true);
            oReturning.AdditionalHeaders = new string[] { "Graphics" };            
            oReturning.Interfaces = new string[] { "IDocumentLogic", "IDisposable" };

            // The Graphics assembly is added once, so repeated calls do not put duplicate
            // references into the import list.
            if (!oReturning.ImportList.Contains(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll")))
                lock (oReturning.ImportList)
                {
                    oReturning.ImportList.Add(Kernel.Helpers.Paths.AppendInstallPath("Graphics.dll"));
                }
            #endregion

            return oReturning;
        }


        #region PHI FUNCTION LIBRARY METHODS
#if false // repeat of GDocument.18.cs
        /// <summary>
        /// Parses the PHI Script for the PHI FUNCTION LIBRARY name spaces and adjusts it to include the proper code references
        /// </summary>
        protected string ParsePHIFunctionLibraryLine(string line)
        {
            int iPreviousPHI = 0;
            int iPHI = 0;
            int iPHIDot = 0;
            bool bIsDone = false;
            while (!bIsDone)
            {
                // The search is case-insensitive, and it resumes after the previous call's opening
                // parenthesis so a corrected call is not scanned again. With no further "PHI" the
                // loop ends.
                iPHI = line.ToUpper().IndexOf("PHI", iPreviousPHI);
                if (iPHI < 0)
                {
                    bIsDone = true;
                }
                // Found a PHI function but lets see if the user called it by the full name
                else if ((iPHIDot = line.IndexOf(".", iPHI)) < 0)
                {
                    bIsDone = true;
                }
                else
                {
                    // Correct the casing of the library names used in the line
                    foreach (String strKey in Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                    {
                        if (line.ToUpper().Contains(strKey.ToUpper()))
                        {
                            int iKey = line.ToUpper().IndexOf(strKey.ToUpper());
                            string strFound = line.Substring(iKey, strKey.Length);
                            // Replace rewrites every occurrence of that exact spelling in the
                            // line, not only the one at iKey.
                            line = line.Replace(strFound, strKey);
                        }
                    }

                    int iFuncStart = line.IndexOf("(", iPHIDot);
                    // Without an opening parenthesis after the dot there is no call to correct,
                    // and the loop stops.
                    if (iFuncStart < 0)
                    {
                        bIsDone = true;
                    }
                    else
                    {
                        // For example, in "x = PHIMath.abs(y)" with the match at 4, the dot at 11
                        // and the parenthesis at 15, strLibName is "PHIMath" and strFuncName is
                        // "abs".
                        string strLibName = line.Substring(iPHI, iPHIDot - iPHI);
                        string strFuncName = line.Substring(iPHIDot + 1, iFuncStart - iPHIDot - 1);
                        string strNewLibName = "";
                        iPreviousPHI = iFuncStart;

                        if (Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.ContainsKey(strLibName))
                        {
                            List<String> oFunctionList = Kernel.Helpers.PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary[strLibName];
                            // Run through the list of user added functions to see if there is a That corresponds with the Library Name passed in.
                            // If so then we will set the NewLibName var to the match in our library name
                            foreach (String strName in oFunctionList)
                            {
                                // Function names are compared case-insensitively. The first entry
                                // in the library's list that matches supplies the casing.
                                if (strName.ToUpper() == strFuncName.ToUpper())
                                {
                                    strNewLibName = strName;
                                    break;
                                }
                            }
                        }

                        // if the new lib name is not empty then we need to set the new correct library name for the this
                        // method call.  This is really important because most graphics functions are public only for use
                        // within the script and you get compilation errors if we do not get this right.
                        if (!string.IsNullOrEmpty(strNewLibName))
                        {
                            // Every occurrence of the typed function name in the line is replaced
                            // with the listed casing.
                            line = line.Replace(strFuncName, strNewLibName);
                        }
                    }
                }
            }
            return line;
        }
#endif
        private string StripIndexBrackets(string a,bool withBracket = false)
        {

            string b = a;
            int nesting = 0;
            // This collects brackets and every character that cannot belong to a dotted name, so
            // the scan below can track bracket depth.
            MatchCollection matches = new Regex(@"[\[\]]|[^@A-Za-z0-9_\.,]").Matches(a);
            
            Match m = new Regex(@"[\[]|[^@A-Za-z0-9_\.,]").Match(a);
            if(m.Success)
            {
                while (m.Success)
                {
                    // The loop body always breaks, so only the first match decides the result.
                    if (m.Groups[0].Value == "[")
                    {
                        // Characters inside brackets are kept. The name is cut at the first
                        // disallowed character outside all brackets. "arr[i+1].x y" gives
                        // "arr[i+1].x", because the "+" is at depth 1 and the space is at depth 0.
                        // If no such character exists, the whole input is returned.
                        foreach (Group h in matches)
                        {
                            if (h.Value == "[")
                            {
                                ++nesting;
                            }
                            else if (h.Value == "]")
                            {
                                --nesting;
                            }
                            else if (nesting == 0)
                            {
                                b = a.Substring(0, h.Index);
                                break;
                            }
                        }
                        
                        break;
                    }
                    else
                    {
                        // With no bracket first, the name ends at the first disallowed character,
                        // so "abc+d" gives "abc".
                        b = a.Substring(0, m.Groups[0].Index);
                        break;
                    }
                }
                return b;
            }
            else
                return a;
        }

        
        #endregion PHI FUNCTION LIBRARY METHODS
        
        #region HELPER METHODS

#if false // repeat of GDocument.18.cs
        /// <summary>
        /// Parses the Passed in PHI Line and its screen tag calls
        /// </summary>
        public virtual string ParseLine(string expr, int line, ref string tags,int nesting = 0, bool isIndexTag = false, bool isMTVModel = false)
        {
            // Callers of this overload do not get the names that could not be converted. The list
            // exists only to satisfy the ref parameter.
            List<string> unconvertedVariables = new List<string>();
            return ParseLineWithScreenTagCalls(expr, line, ref tags, ref unconvertedVariables, nesting, isIndexTag, isMTVModel, true);
        }
#endif

        #endregion HELPER METHODS
    }
}
