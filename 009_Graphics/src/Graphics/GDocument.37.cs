using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Add array of script to a function
        /// </summary>
        /// <param name="a"></param>
        private void CollectCsToJsObjects(IGraphicObject a)
        {
            // Children are collected before the object's own list is added, so nested scripts come
            // before their container's scripts.
            if (a is GUserObject)
            {
                foreach (IGraphicObject oChilds in ((GUserObject)a).Children)
                {
                    CollectCsToJsObjects(oChilds);
                }
            }

            //event column fields of MultiTagViewer
            if (a is MultiTagViewer)
            {
                ((MultiTagViewer)a).VerifyColumnsFields();
                // Column field scripts go to a separate list from the screen's objects and are
                // read only after the columns have been verified.
                foreach (MultiTagViewerItem item in ((MultiTagViewer)a).Config.ColumnsFields)
                {
                    if (item.GraphicObject != null)
                    {
                        this.csToJsColumnObjects.AddRange(item.GraphicObject.CsToJsObjectsList);
                    }
                }
            }

            //event grouping
            if (a is GGrouping)
            {
                foreach (IGraphicObject oChilds in ((GGrouping)a).Children)
                {
                    CollectCsToJsObjects(oChilds);
                }
            }

            if (a is GMenu)
            {
                ((GMenu)a).VerifyTreeViewItems();
            }

            // Every object adds its own scripts here, including containers whose children were
            // added above.
            csToJsObjects.AddRange(a.CsToJsObjectsList);
        }

        /// <summary>
        /// Generate a method containing the CSL
        /// </summary>
        /// <param name="lsCSLEvent"></param>
        /// <returns>The list of generated objects.</returns>
        private IList<CsToJsObject> CreateLogicObjects(GLogic lsCSLEvent)
        {
            IList<CsToJsObject> jsObjects = new List<CsToJsObject>();

            // Empty or null code yields an empty list, so no function is generated.
            if (!string.IsNullOrEmpty(lsCSLEvent.Code))
            {
                // A script error is logged and flagged, but the function is still generated.
                if (lsCSLEvent.HasError)
                {
                    AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name, lsCSLEvent.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), this);
                    HasError = true;
                }

                string error;
                // Parse failures are not caught here and reach the caller.
                string strCodeParse = Parse(lsCSLEvent.Code, out error, false, false); // don't use try catch bloc, exception caught outside

                CsToJsObject jsObject = new CsToJsObject(GenerateCsToJsFunctionName(lsCSLEvent.FunctionName), strCodeParse, true, "void");
                jsObjects.Add(jsObject);
            }
            return jsObjects;
        }

#if false // repeat of GDocument.33.2.cs
        /// <summary>
        /// Generates the full javascript logic function name.
        /// </summary>
        /// <param name="sFunctionName">Base name of the function.</param>
        /// <returns>The full script logic function name.</returns>
        public string GenerateCsToJsFunctionName(string sFunctionName)
        {
            // Backslashes become underscores so a document inside a subfolder still yields a
            // single identifier.
            string documentFullName = Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention).Replace("\\", "_");

            // The document name appears twice, so "Folder\Main" with "Click" gives
            // "Folder_Main_Folder_Main_Click".
            return string.Format("{0}_{1}_{2}", documentFullName, documentFullName, sFunctionName);
        }

        /// <summary>
        /// Splits a screen tag into the screen name and the tag part.
        /// </summary>
        /// <param name="screenTag">The screen tag.</param>
        /// <returns>The formated screen name.</returns>
        public string FormatScreenTag(string screenTag)
        {
            string screenName = "";
            string tagName = "";
            int dotIndex = screenTag.IndexOf(".");
            int bracketIndex = screenTag.IndexOf("[");
            int splitIndex = -1;
            if (dotIndex != -1 && bracketIndex != -1)
            {
                // When both separators occur, the split is at whichever comes first, so "A[1].b"
                // splits at the bracket.
                splitIndex = Math.Min(dotIndex, bracketIndex);
            }
            else if (dotIndex != -1)
            {
                splitIndex = dotIndex;
            }
            else if (bracketIndex != -1)
            {
                splitIndex = bracketIndex;
            }
            else
            {
                screenName = screenTag;
            }

            if (splitIndex != -1)
            {
                screenName = screenTag.Substring(0, splitIndex);
                tagName = screenTag.Substring(splitIndex);
            }

            // Only the tag part is upper-cased and the screen name keeps its case:
            // "Screen1.Tag[2]" gives "Screen1#.TAG[2]", "Screen1" gives "Screen1#", and an empty
            // string gives "#".
            return screenName + "#" + tagName.ToUpper();
        }
#endif

        /// <summary>
        /// Verify cancelaltion and raise an exception if needed.
        /// </summary>
        /// <param name="c">CancellationTokenSource or null to disable cancelation verification.</param>
        private void ObserveCancellation(CancellationTokenSource c)
        {
            // A null source disables the check, and cancellation then surfaces as an
            // OperationCanceledException.
            if (c == null)
            {
                return;
            }

            CancellationToken cToken = c.Token;
            if (cToken.IsCancellationRequested)
            {
                cToken = c.Token;
                cToken.ThrowIfCancellationRequested();
            }
        }

#if false // repeat of GDocument.33.2.cs
        /// <summary>
        /// Copies the files of the symbols to the web folder.
        /// </summary>
        /// <param name="webPath">The web path.</param>
        public void ExportFilesToRemoteHtml(string webPath)
        {
            if (Items != null)
            {
                // The snapshot list keeps the loop independent of later changes to Items.
                foreach (IGraphicObject a in Items.Where(o => o is GSymbol).ToList())
                {
                    GSymbol symbol = a as GSymbol;
                    if (symbol != null)
                    {
                        GSymbol.CopyXAMLToHTMLFolder(symbol.Config.SelectedSymbolCategory + "\\" + symbol.Config.SelectedSymbolTitle, webPath);
                        symbol.generatePicture(symbol.Config, webPath);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the template web list.
        /// </summary>
        /// <returns></returns>
        public static List<string> FillTemplateWebList()
        {
            List<string> templateWebCollection = new List<string>();
            foreach (string templatePath in Directory.GetFiles(Paths.TemplatesPath, "*.tplt", SearchOption.AllDirectories))
            {
                string templateName = Paths.GetDocumentFullNameFromPath(templatePath, Paths.TemplatesPath, "tplt");
                // Entries take the form "Templates\name", so they match only documents whose path
                // relative to the graphics folder starts with that folder.
                templateWebCollection.Add(System.IO.Path.Combine("Templates", templateName));
            }

            return templateWebCollection;
        }
#endif

        private void LogTemplateOverwrite(string remoteHtmlFolder, List<string> templateWebCollection)
        {
            // A null list turns the check off.
            if (templateWebCollection == null)
            {
                return;
            }

            string templateName = Paths.GetDocumentFullNameFromPath(Path, Paths.GraphicsPath, Editor.Extention);

            if (templateWebCollection.Contains(templateName))
            {
                string remoteCloudTemplateToCheck = System.IO.Path.Combine(remoteHtmlFolder, templateName + ".html");
                string errMessage = string.Format(StringTable.SaveHtml_TemplateOverwritten, remoteCloudTemplateToCheck);
                // This only warns and does not prevent the overwrite.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, errMessage);
            }
        }
    }
}
