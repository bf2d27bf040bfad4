/*
 * Prepares a graphic document for HTML export. It walks graphic objects recursively to gather
 * their script objects into jsStructure and columnScripts, and turns logic code into named script
 * functions. It also formats screen navigation tags, copies symbol XAML into the web folder, and
 * warns when a saved page has a template's name. SaveHTML fills in defaults (the template list and
 * the default web folder) before calling the overload that takes a folder path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, Objects.ScriptObjects.IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Grouping and user-object children are visited before the item's own list is appended, so
        /// child entries land in jsStructure ahead of their container's. MultiTagViewer column
        /// objects go to columnScripts instead.
        /// </summary>
        private void CollectScriptObjects(IGraphicObject item)
        {
            var childList = item as GUserObject;
            if (item is MultiTagViewer)
            {
                var obj = item as MultiTagViewer;
                obj.VerifyColumnsFields();
                foreach (var col in obj.Config.ColumnsFields)
                {
                    if (col.GraphicObject != null)
                    {
                        // Columns without a graphic object are skipped.
                        columnScripts.AddRange(col.GraphicObject.CsToJsObjectsList);
                    }
                }
            }
            else if (item is GGrouping)
            {
                foreach (var graphicObject in ((GGrouping)item).Children)
                {
                    CollectScriptObjects(graphicObject);
                }
            }
            else if (childList != null)
            {
                foreach (var graphicObject in childList.Children)
                {
                    CollectScriptObjects(graphicObject);
                }
            }
            else if (item is GMenu)
            {
                ((GMenu)item).VerifyTreeViewItems();
            }

            // Every visited item, containers included, appends its own list after any children.
            jsStructure.AddRange(item.CsToJsObjectsList);
        }

        /// <summary>
        /// Returns an empty list when the logic has no code, otherwise exactly one void function
        /// entry.
        /// </summary>
        private IList<CsToJsObject> BuildCsToJsObjects(GLogic logic)
        {
            IList<CsToJsObject> result = new List<CsToJsObject>();

            if (!string.IsNullOrEmpty(logic.Code))
            {
                // A syntax error is logged and flags the document, but the code is still parsed
                // and added below, so export continues.
                if (logic.HasError)
                {
                    AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name, logic.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), this);
                    HasError = true;
                }

                string parseMessage;
                string script = Parse(logic.Code, out parseMessage, false, false);
                result.Add(new CsToJsObject($"{GenerateCsToJsFunctionName(logic.FunctionName)}", script, true, "void"));
            }
            return result;
        }

        public string GenerateCsToJsFunctionName(string sFunctionName)
        {
            // The document's relative name has backslashes turned into underscores and is used
            // twice. For example, a relative name "Screens\Main" and function "OnClick" give
            // "Screens_Main_Screens_Main_OnClick".
            string SA = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Path, base.Editor.Path, base.Editor.Extention).Replace("\\", "_");
            return $"{SA}_{SA}_{sFunctionName}";
        }

        /// <summary>
        /// using this function to formate tag for screen navigation
        /// </summary>
        public string FormatScreenTag(string screenTag)
        {
            // Splits at whichever of '.' or '[' comes first. The prefix is kept as is and the rest
            // is uppercased after a '#'. For example, "Area1.Tag[2].v" gives pivot 5 and
            // "Area1#.TAG[2].V", and "Main" gives "Main#". A null tag throws.
            string Add_Filter = "";
            int pivot1 = screenTag.IndexOf(".");
            int pivot2 = screenTag.IndexOf("[");
            int pivot = -1;
            string tag3 = "";
            if (pivot2 != -1)
            {
                if (pivot1 != -1)
                    pivot = Math.Min(pivot1, pivot2);
                else
                    pivot = pivot2;
            }
            else
                pivot = pivot1;

            if (pivot != -1)
            {
                tag3 = screenTag.Substring(pivot);
                Add_Filter = screenTag.Substring(0, pivot);
            }
            else
            {
                tag3 = "";
                Add_Filter = screenTag;
            }

            return Add_Filter + "#" + tag3.ToUpper();
        }

        private void ThrowIfCancellationRequested(CancellationTokenSource tokenSource)
        {
            // A null source means the operation cannot be cancelled. Otherwise it throws
            // OperationCanceledException once cancellation is requested.
            if (tokenSource != null)
            {
                CancellationToken token = tokenSource.Token;
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
            }
        }

        public void ExportFilesToRemoteHtml(string webPath)
        {
            if (Items == null)
            {
                return;
            }
            // Only GSymbol items are exported, iterating over a snapshot list.
            foreach (GSymbol graphObject in Items.Where(t => t is GSymbol).ToList())
            {
                if (graphObject != null)
                {
                    // Copy XAML files between symbol's folders in HTML folder 
                    GSymbol.CopyXAMLToHTMLFolder(graphObject.Config.SelectedSymbolCategory + "\\" + graphObject.Config.SelectedSymbolTitle, webPath);
                    graphObject.generatePicture(graphObject.Config, webPath); /* To Generate the xaml content */
                }
            }
        }

        public static List<string> FillTemplateWebList()
        {
            List<string> TemplatesList = new List<string>();
            // Searches subfolders too. Each entry is prefixed with "Templates" so it can be
            // compared with document names in WarnIfTemplateOverwritten.
            foreach (string file in Directory.GetFiles(Paths.TemplatesPath, "*.tplt", SearchOption.AllDirectories))
            {
                string relativeFileName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(file, Paths.TemplatesPath, "tplt");
                TemplatesList.Add(System.IO.Path.Combine(@"Templates", relativeFileName));
            }
            return TemplatesList;
        }

        private void WarnIfTemplateOverwritten(string webFolder, List<string> templates)
        {
            if (templates == null)
            {
                return;
            }

            // Relative to GraphicsPath, so a match only happens when the document sits where a
            // "Templates\..." entry points.
            var documentName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Path, Paths.GraphicsPath, base.Editor.Extention);

            // Only logs a warning. The save itself is not stopped.
            if (templates.Contains(documentName))
            {
                var htmlPath = System.IO.Path.Combine(webFolder, documentName + ".html");
                var message = string.Format(StringTable.SaveHtml_TemplateOverwritten, htmlPath);
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warn, message);
            }
        }

        public void SaveHTML(GTab parentTab = null, string templateDocFrameName = null, GUserObject templateObj = null, CancellationTokenSource tokenSource = null, bool isTemplate = false, List<string> templates = null)
        {
            // Without a supplied list the template folder is scanned on every call. Callers saving
            // many documents can pass one list instead.
            if (templates == null)
            {
                templates = FillTemplateWebList();
            }
            // Ensure that the default website directory is initialized
            if (string.IsNullOrEmpty(ProjectSettingsHandler.DefaultWebFolder))
                ProjectSettingsHandler.DefaultWebFolder = @"C:\inetpub\wwwroot\" + ProjectInfo.Info.ProjectName;

            SaveHTML(ProjectSettingsHandler.DefaultWebFolder, parentTab, templateDocFrameName, templateObj, tokenSource, isTemplate, templates);
        }
    }
}
