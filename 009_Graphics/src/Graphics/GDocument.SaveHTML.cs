/*
 * Builds one browser page from this document's graphic objects and writes it, with its support
 * files, into the web folder. Fields reset at the start (body form, head load calls, constructors,
 * object name map) collect text while each object adds its head code, body markup, load calls,
 * logic functions and expressions to separate buffers. These are then joined in a fixed order into
 * the page. Templates used by user objects are saved first by a recursive call into a "Templates"
 * subfolder. A tab wrapper page is written when a parent tab is given. The static editor flag for
 * HTML generation is set for the whole run and put back in a finally block, so nested and failing
 * runs restore it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Newtonsoft.Json;
using WPFHelpers.Controls;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        #region HTML

        /// <summary>
        /// Generates the web page of this document and writes it to the web folder.
        /// </summary>
        public void SaveHTML(string webPath, GTab parentTab = null, string templateDocFrameName = null, GUserObject templateObj = null, CancellationTokenSource tokenSource = null, bool isTemplate = false, List<string> templates = null)
        {
            if (webPath == null)
                webPath = ProjectSettingsHandler.DefaultWebFolder;

            // Cancellation is checked at many points along the way; a cancelled run leaves through
            // the finally block, which restores the generation flag.
            ThrowIfCancellationRequested(tokenSource);
            // The previous value is kept rather than reset to false, because a template save
            // nested inside another save must hand the flag back as still set.
            bool wasGeneratingHTML = GEditor.IsGeneratingHTML;
            GEditor.IsGeneratingHTML = true;
            try
            {
            // Clears the name of the object being processed; it is set again for each object in
            // the main loop.
            SetProcessingObjectName("");
            PrepareHTMLGeneration();
            UpdateCsToJsStructure();
            WarnIfTemplateOverwritten(webPath, templates);

            // Net controls are first gathered into a separate list and only then registered with
            // the script compiler, so that step does not run while Items is being enumerated.
            List<IGraphicObject> netControls = new List<IGraphicObject>();
            foreach (IGraphicObject item in Items)
            {
                if (item is GNetControl)
                    netControls.Add(item);
            }

            foreach (IGraphicObject netControl in netControls)
                addSourceNetControl(netControl, (LogicalCompilerScript)this.logicalCompiler);

            ProjectSettingsHandler.GenerateWebInfoJson(webPath);

            // The install's web server folder is copied into this folder next, so the directory
            // must exist first.
            if (!Directory.Exists(webPath))
                Directory.CreateDirectory(webPath);

            ThrowIfCancellationRequested(tokenSource);
            CopyDirectory(Paths.InstallPath + "\\QUAMELINSmartViewWebServer", webPath);

            // The document's name relative to the editor folder, with forward slashes, is used
            // both for the output path and as the page's docName variable.
            string docName = Paths.GetDocumentFullNameFromPath(Path, base.Editor.Path, base.Editor.Extention).Replace("\\", "/");
            // With webPath "C:\Web" and docName "Folder/Main" this gives "C:/Web/Folder/Main", or
            // "C:/Web/Templates/Folder/Main" for a template; ".html" is added when writing.
            string htmlFilePath = webPath.Replace("\\", "/") + (isTemplate ? "/Templates" : "") + "/" + docName;
            string apiLocation = WebRelativePath;
            // Separate buffers keep each part of the page apart until the final join: head, title,
            // body, library tags, head code, dynamic code, load script, logics and expressions.
            string html = "<!DOCTYPE html>\n<html>\n";
            string tabHtml = "";
            string headCode = "";
            string body = "";
            string dynamicCode = "";
            string reloadCode = "";
            string libraries = "";
            string reloadMethodName = "ReloadGraphicObjects";

            ThrowIfCancellationRequested(tokenSource);
            // These fields are filled by the object loop and by GenerateScript, so they must be
            // cleared before each run or text from an earlier save would repeat.
            this.bodyFormString = "";
            this.headObjectsToLoad = "";
            this.headObjectsConstructors = "";
            string popups = "";
            // Logics opens a script tag that is only closed after the expressions, so logics and
            // expressions end up in one script block.
            string logics = "\n\t\t<script>\n";
            string expressions = "\n";

            string head = "\t<head>\n";
            head += "\t\t<meta charset=\"UTF-8\"/>\n";
            head += "\t\t<link rel=\"stylesheet\" href=\"" + apiLocation + "fonts/Segoe UI/segoeui.css\"/>\n";
            head += "\t\t<link rel=\"shortcut icon\" href=\"" + apiLocation + "favicon.ico\"/>\n";
            head += "\t\t<link id=\"css-default\" rel=\"stylesheet\" href=\"" + apiLocation + "API/default.css\"/>\n";
            head += "\t\t<script src=\"" + apiLocation + "SVConfig.js\"></script>\n";

            // Library tags are placed inside the body after the markup, so they load after the
            // page elements exist.
            libraries += "\t\t<link rel='stylesheet' type='text/css' href='" + apiLocation + "API/DynaTree/skin/ui.dynatree.css'>\n";
            libraries += "\t\t<link rel=\"stylesheet\" href=\"" + apiLocation + Paths.WebApiJqueryUIPath + "/themes/smoothness/jquery-ui-1.10.3.custom.min.css\"/>\n";
            libraries += "\t\t<link rel=\"stylesheet\" href=\"" + apiLocation + "API/flexigrid.pack.css\"/>\n";
            libraries += "\t\t<link rel='stylesheet' type='text/css' media='screen' href='" + apiLocation + "API/contextMenu.css'>\n";
            libraries += "\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + apiLocation + "API/jquery.min.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + Paths.WebApiJqueryUIPath + "/jquery-ui.min.js\"></script>\n";
            libraries += "\t\t<script src='" + apiLocation + "API/jquery.cookie.js' type='text/javascript'></script>\n";
            libraries += "\t\t<script src='" + apiLocation + "API/DynaTree/jquery.dynatree.min.js' type='text/javascript'></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/date.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/flexigrid.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/moment.min.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/regular-table/regular-table.js\"></script>\n";
            libraries += "\t\t<link rel=\"stylesheet\" type='text/css' href=\"" + apiLocation + "API/regular-table/material.css\"></link>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/jquery.scoped.js\"></script>\n";
            libraries += "\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + apiLocation + "API/jqueryrotate.min.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "OperationInvoke.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "FunctionLibrary.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "GraphicObjects.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "Language.js\"></script>\n";

            // A per-document net control script is linked only when a net control is present;
            // "Folder\Main" gives "NetControlFolder_Main.js".
            if (this.graphicObjects != null && this.graphicObjects.Any(graphicObject => graphicObject is GNetControl))
                libraries += "\t\t<script src=\"" + apiLocation + "NetControl" + FullNameDocument.Replace("\\", "_") + ".js\"></script>\n";

            // The project guid plus the current time, formatted with the current culture's
            // separators and AM/PM designator, becomes the JS projectId and is also passed to
            // WriteHTMLFile.
            string projectId = ProjectSettingsHandler.Guid + "&" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            libraries += "\t\t<script>\n\t\t\tthis.projectId = '" + projectId + "';\n";
            libraries += "\t\t\tthis.docName = '" + docName + "';\n";
            // A template frame name given by the caller replaces docName as the page's id, so each
            // embedding of a template can be told apart.
            libraries += "\t\t\tthis.docNameId = '" + (templateDocFrameName ?? docName) + "';\n";
            // Booleans are lowered because bool.ToString gives "True"/"False", which are not JS
            // literals.
            libraries += "\t\t\tthis.isTemplate = " + isTemplate.ToString().ToLower() + ";\n";
            libraries += "\t\t\tshowVirtualKeyboard = " + ProjectSettingsHandler.KioskMode.ToString().ToLower() + ";\n";
            libraries += "\t\t\trefreshRate = " + ProjectSettingsHandler.RefreshRateWeb.ToString() + ";\n";
            // Init() runs as soon as this inline block is parsed, after the settings above have
            // been assigned.
            libraries += "\t\t\tapiLocation = '" + apiLocation + "';\n\t\tInit();\n\t\t</script>\n";
            libraries += "\t\t<script>InitFunctionLib();</script>\n";
            libraries += "\t\t<script>IsRunningWeb = true;</script>\n";
            libraries += "\t\t<script type=\"text/javascript\" src=\"" + apiLocation + "API/contextMenu.js\"></script>\n";
            libraries += "\t\t<script src=\"" + apiLocation + "API/html2canvas.js\"></script>\n";
            libraries += "\t\t<script type=\"text/javascript\" src=\"" + apiLocation + "API/jquery.shortcuts.js\"></script>\n";
            libraries += "\t\t<style> .ui-dialog > .ui-widget-header { font-size: 12px; Color: black; background: transparent; border-color: transparent; padding-bottom: 0px; } </style>\n";
            libraries += "\t\t<style> .ui-dialog > .ui-dialog-content { padding-bottom: 0px } </style>\n";
            libraries += "\t\t<style> .ui-dialog > .ui-dialog-buttonpane { padding: 0px 7px 5px 7px; border: none; font-size: 13px; } </style>\n";
            libraries += "\t\t<style> .action-object { cursor: pointer; } </style>\n";
            libraries += "\t\t<link rel='stylesheet' type='text/css' href='" + apiLocation + "SV.css'>\n";

            // The map of HTML object names is rebuilt for every generation.
            this.htmlObjectNames = new Dictionary<string, string>();
            ThrowIfCancellationRequested(tokenSource);

            // The view element must be the first object of the list
            if (!(this.graphicObjects[0] is GViewElement))
            {
                for (int index = 1; index < this.graphicObjects.Count; index++)
                {
                    if (this.graphicObjects[index] is GViewElement viewElementObject)
                    {
                        this.graphicObjects.RemoveAt(index);
                        this.graphicObjects.Insert(0, viewElementObject);
                        break;
                    }
                }
            }

            // The list is walked backwards so RemoveAt does not shift items that have not been
            // visited yet. View elements are always kept; other objects stay only if their PGName
            // is in RuntimeViewObjectsOrder.
            for (int index = this.graphicObjects.Count - 1; index >= 0; index--)
            {
                IGraphicObject graphicObject = this.graphicObjects[index];
                if (!(graphicObject is GViewElement) && !RuntimeViewObjectsOrder.Contains(graphicObject.PGName))
                    this.graphicObjects.RemoveAt(index);
            }

            // Constructors are produced for each remaining object in list order, view element
            // first. They are appended after the window load handler at the end of the load
            // script.
            foreach (IGraphicObject graphicObject in this.graphicObjects)
            {
                this.headObjectsConstructors += GenerateScript(graphicObject);
                ThrowIfCancellationRequested(tokenSource);
            }

            string loadScript = "\t\t<script type='text/javascript'>\n";
            // User object pages start with templateLoaded false; it turns true only at the end of
            // the load handler, and the screen tag change functions check it.
            if (IsUserObject)
            {
                loadScript += "\t\t\tvar templateLoaded = false;\n";
                // When the document has screen tags, their key to value map is written as a JSON
                // object named ScreenTagType.
                if (this.screenTags.Dic.Count != 0)
                {
                    Dictionary<string, string> screenTagTypes = this.screenTags.Dic.ToDictionary(pair => pair.Key, pair => pair.Value);
                    loadScript += "\t\t\tvar ScreenTagType = " + JsonConvert.SerializeObject(screenTagTypes) + ";\n";
                }
            }
            // The load handler is left open here; graph head scripts, head load calls and closing
            // lines are added later before it is closed.
            loadScript += "\t\t\t$(window).load(function(){\n";
            loadScript += "\t\t\t\tGetViewerIP();\n";
            loadScript += "\t\t\t\tupdateDisabledObjects();\n";
            loadScript += "\t\t\t\tOPCDaBrowser_Create();\n";

            string title = "\n\t\t<title>" + Name + "</title>\n";
            this.bodyFormString += "\n\t\t<form>\n";

            // These flags make shared head code, the trend pen popup and the dialogs appear at
            // most once per page, however many objects of a kind there are.
            bool hasChartLib = false;
            bool hasTabHead = false;
            bool hasGroupScreenHead = false;
            bool hasReloadCode = false;
            bool hasTrendPopup = false;
            bool hasGroupboxHead = false;
            bool hasTextBoxHead = false;
            bool hasAlarmCommentary = false;
            List<GTab> tabs = new List<GTab>();
            ThrowIfCancellationRequested(tokenSource);

            string backgroundStyle;
            // User objects get a transparent background so the host page shows through.
            if (IsUserObject)
            {
                backgroundStyle = "transparent;";
            }
            else if (Background is ImageBrush)
            {
                // A missing picture file falls back to a transparent color instead of linking to a
                // missing image.
                if (File.Exists(PathBackgroundPicture))
                {
                    // Characters other than letters, digits, dot, underscore, space, parentheses
                    // and hyphen are removed from the picture name, so "my#pic!.png" becomes
                    // "mypic.png". The size matches the window size so the image stretches to it.
                    Regex invalidChars = new Regex("[^a-zA-Z0-9._ ()-]");
                    backgroundStyle = string.Format("background:url('" + apiLocation + "Images/{0}'); background-size: {1}px {2}px;background-repeat: no-repeat;", invalidChars.Replace(BackgroundPictureUri, ""), WindowSize._Width, WindowSize._Height);
                }
                else
                {
                    backgroundStyle = "background-color:transparent;";
                }
            }
            else if (Background is GradientBrush gradientBrush)
            {
                // Only the first two gradient stops are used, so extra stops are dropped in the
                // browser.
                string firstColor = ToRgba(gradientBrush.GradientStops[0].Color);
                string secondColor = ToRgba(gradientBrush.GradientStops[1].Color);

                if (gradientBrush is LinearGradientBrush linearBrush)
                {
                    string direction = "to right";
                    // The gradient runs top to bottom only when EndPoint.X truncates to 0 and Y is
                    // exactly 1; EndPoint (0.4, 1) gives "to bottom", while (1, 1) gives "to
                    // right".
                    if ((int)linearBrush.EndPoint.X == 0 && linearBrush.EndPoint.Y == 1d)
                        direction = "to bottom";

                    backgroundStyle = string.Format("background:linear-gradient({0}, {1}, {2}); background-attachment: fixed;", direction, firstColor, secondColor);
                }
                else
                {
                    backgroundStyle = string.Format("background:radial-gradient({0}, {1}); background-attachment: fixed;", firstColor, secondColor);
                }
            }
            else
            {
                // A solid brush prints as "#AARRGGBB", and Substring(3) drops "#" and the alpha
                // byte, so "#FF336699" becomes "#336699" and transparency is lost.
                backgroundStyle = string.Format("background-color:#{0};", Background.ToString().Substring(3));
            }

            // The parent tab's tooltip becomes the body's title attribute only when it has a
            // value.
            string tooltip = parentTab != null && !string.IsNullOrEmpty(parentTab.GetTooltipValue()) ? "title='" + parentTab.GetTooltipValue() + "' " : "";
            // The body string begins by closing the head, because it is joined right after head
            // and title. Scrolling is hidden on any axis whose scroll option is off.
            body += "\t</head>\n\t<body " + tooltip + "style=\"" + backgroundStyle + (HorizontalScroll ? "" : " overflow-x:hidden;") + (VerticalScroll ? "" : " overflow-y:hidden;") + "\" oncontextmenu=\"return false;\">";

            // A template saved without its background is cropped to its objects. The objects are
            // shifted so the bounding box starts at 0,0, and the window takes the box's size.
            if (isTemplate && !IncludeBackground)
            {
                (double minX, double minY, double maxX, double maxY) = GUserObject.GetObjectsBoundingBox(Items);
                // Index 0 is skipped and view elements are never moved, so only ordinary objects
                // are shifted.
                for (int index = 1; index < Items.Count; index++)
                {
                    IGraphicObject item = Items[index];
                    if (!(item is GViewElement))
                        GUserObject.UpdateObjectLocation(item, minX, minY);
                }
                WindowSize._Width = maxX - minX;
                WindowSize._Height = maxY - minY;
            }

            // Invariant "F2" keeps a dot decimal in CSS: a width of 800 becomes "800.00".
            string windowWidth = WindowSize._Width.ToString("F2", CultureInfo.InvariantCulture);
            string windowHeight = WindowSize._Height.ToString("F2", CultureInfo.InvariantCulture);
            // Main_Window is opened here and closed after the loop; every object's body markup
            // lands inside it.
            this.bodyFormString += "\t\t\t<div id='Main_Window' style=\"position:absolute; top:0px; left:0px; width:" + windowWidth + "px; height:" + windowHeight + "px; z-index:-999;display: none;\">\n";

            Dictionary<string, string> usedItems = new Dictionary<string, string>();
            bool titleGenerated = false;
            List<string> savedTemplates = new List<string>();
            // Object 0 (the view element after the reordering above) is processed last. Its
            // logics, added to expressions, therefore follow every other object's output.
            List<IGraphicObject> orderedObjects = this.graphicObjects.Skip(1).ToList();
            orderedObjects.Add(this.graphicObjects[0]);
            string languageCode = "";
            string screenTagChanged = "";
            string screenTagExpressions = "";
            // Net control scripts are keyed by control type name; the first object of each type
            // supplies the script text.
            Dictionary<string, string> netControlScripts = new Dictionary<string, string>();

            foreach (IGraphicObject graphicObject in orderedObjects)
            {
                ThrowIfCancellationRequested(tokenSource);
                try
                {
                    if (graphicObject is GUserObject userObject)
                    {
                        // A user object's template is made into its own page before the object's
                        // own HTML is added.
                        GDocument templateDocument = userObject.TemplateDocument;
                        if (templateDocument != null)
                        {
                            // The recursive save reads Editor.Path to build the template's name,
                            // so an editor is created when the template has none.
                            if (templateDocument.Editor == null)
                                templateDocument.Editor = new GEditor(templateDocument.IsUserObject);

                            double? widthOffset = null;
                            double? heightOffset = null;
                            double leftOffset = 0d;
                            double topOffset = 0d;
                            // The offsets from the user object's size and location are applied to
                            // every template child except view elements, so the template page
                            // matches the object's placement.
                            userObject.GetSizeLocationOffsets(ref widthOffset, ref heightOffset, ref leftOffset, ref topOffset);

                            foreach (IGraphicObject child in templateDocument.Items)
                            {
                                if (!(child is GViewElement))
                                    userObject.UpdateLocation(child, widthOffset, heightOffset, leftOffset, topOffset);
                            }
                            userObject.UpdateChildrenFontSizeInHTML();

                            // Each template full name is saved once per run. A second user object
                            // using the same template still moves the children, but reuses the
                            // page saved for the first.
                            if (!savedTemplates.Contains(templateDocument.FullName))
                            {
                                // "Folder\Pump" used by object "Pump1" gives frame name
                                // "Folder/Pump_Pump1Frame"; a document without a full name uses
                                // its plain name.
                                string frameName = templateDocument.FullNameDocument == null
                                    ? templateDocument.Name
                                    : templateDocument.FullNameDocument.Replace("\\", "/");
                                frameName += "_" + userObject.Name.Text + "Frame";

                                // This recursive call passes isTemplate true, so the page goes
                                // under "Templates", and it uses this object as the template
                                // object.
                                templateDocument.SaveHTML(webPath, null, frameName, userObject, tokenSource, true, null);
                                savedTemplates.Add(templateDocument.FullName);
                            }
                        }
                    }

                    SetProcessingObjectName(graphicObject.Name.Text);

                    // Graphs share the chart library flag with trends. Their head script goes
                    // straight into the load handler instead of the head load calls. Doubled "@@"
                    // in logics is reduced to "@" for every object kind.
                    if (graphicObject is GAbstractGraph)
                    {
                        if (!hasChartLib)
                        {
                            headCode += graphicObject.HTMLHeadCode;
                            hasChartLib = true;
                        }
                        loadScript += graphicObject.HTMLHeadScript;
                        this.bodyFormString += graphicObject.HTMLBodyCode;
                        logics += graphicObject.HTMLLogics.Replace("@@", "@") + "\n\t\t\t";
                        expressions += (graphicObject as AbstractGObject).HTMLExpressions;
                    }
                    else if (graphicObject is GTab tab)
                    {
                        // The used-items dictionary is handed to each tab and read back
                        // afterwards, so every tab sees items already claimed by earlier tabs.
                        tab.UsedItems = usedItems;
                        tabs.Add(tab);
                        this.usesTabs = true;
                        if (!hasTabHead)
                        {
                            headCode += graphicObject.HTMLHeadCode;
                            hasTabHead = true;
                        }
                        this.headObjectsToLoad += graphicObject.HTMLHeadScript;
                        this.bodyFormString += graphicObject.HTMLBodyCode;
                        logics += graphicObject.HTMLLogics.Replace("@@", "@");
                        expressions += (graphicObject as AbstractGObject).HTMLExpressions;
                        // GenHeadScript runs after the tab's code is collected; the tab's
                        // HeadObjectsToLoadFromDocs is gathered after the loop.
                        tab.GenHeadScript(webPath);
                        usedItems = tab.UsedItems;
                    }
                    else if (graphicObject is GGroupScreen)
                    {
                        if (!hasGroupScreenHead)
                        {
                            headCode += graphicObject.HTMLHeadCode;
                            hasGroupScreenHead = true;
                        }
                        this.headObjectsToLoad += graphicObject.HTMLHeadScript;
                        this.bodyFormString += graphicObject.HTMLBodyCode;
                        logics += graphicObject.HTMLLogics.Replace("@@", "@");
                        expressions += (graphicObject as AbstractGObject).HTMLExpressions;
                    }
                    else if (graphicObject is GTrend trend)
                    {
                        // Trends add the chart library once, but add their own head code for every
                        // trend.
                        if (!hasChartLib)
                        {
                            headCode += trend.HTMLChartLib;
                            hasChartLib = true;
                        }
                        headCode += trend.HTMLHeadCode;
                        this.headObjectsToLoad += trend.HTMLHeadScript;
                        this.bodyFormString += trend.HTMLBodyCode;
                        // Only the first trend or ScottPlot trend adds the add-pen popup;
                        // hasTrendPopup is shared by both kinds.
                        if (!hasTrendPopup)
                            popups += trend.HTMLAddPenaPopUp;
                        logics += trend.HTMLLogics.Replace("@@", "@");
                        expressions += trend.HTMLExpressions;
                        hasTrendPopup = true;
                    }
                    else if (graphicObject is GTrendScottPlot scottPlotTrend)
                    {
                        if (!hasChartLib)
                        {
                            headCode += scottPlotTrend.HTMLChartLib;
                            hasChartLib = true;
                        }
                        headCode += scottPlotTrend.HTMLHeadCode;
                        this.headObjectsToLoad += scottPlotTrend.HTMLHeadScript;
                        this.bodyFormString += scottPlotTrend.HTMLBodyCode;
                        if (!hasTrendPopup)
                            popups += scottPlotTrend.HTMLAddPenaPopUp;
                        logics += scottPlotTrend.HTMLLogics.Replace("@@", "@");
                        expressions += scottPlotTrend.HTMLExpressions;
                        hasTrendPopup = true;
                    }
                    else if (graphicObject is MultiTagViewer multiTagViewer)
                    {
                        this.headObjectsToLoad += multiTagViewer.HTMLHeadScript;
                        this.bodyFormString += multiTagViewer.HTMLBodyCode;
                        logics += multiTagViewer.HTMLLogics.Replace("@@", "@");
                        expressions += multiTagViewer.HTMLExpressions;
                        headCode += multiTagViewer.HTMLHeadCode;
                        // Reload code is gathered into one function that is written later only if
                        // some object supplied any.
                        if (!string.IsNullOrEmpty(multiTagViewer.HTMLReloadCode))
                        {
                            hasReloadCode = true;
                            reloadCode += multiTagViewer.HTMLReloadCode;
                        }
                    }
                    else if (graphicObject is GMatrixGrid matrixGrid)
                    {
                        // CheckHTMLTag runs before any of the grid's HTML properties are read.
                        matrixGrid.CheckHTMLTag();
                        this.headObjectsToLoad += matrixGrid.HTMLHeadScript;
                        this.bodyFormString += matrixGrid.HTMLBodyCode;
                        logics += matrixGrid.HTMLLogics.Replace("@@", "@");
                        expressions += matrixGrid.HTMLExpressions;
                        headCode += matrixGrid.HTMLHeadCode;
                        if (!string.IsNullOrEmpty(matrixGrid.HTMLReloadCode))
                        {
                            hasReloadCode = true;
                            reloadCode += matrixGrid.HTMLReloadCode;
                        }
                    }
                    else if (graphicObject is GGroupbox)
                    {
                        dynamicCode += graphicObject.HTMLHeadDyn;
                        this.headObjectsToLoad += graphicObject.HTMLHeadScript;
                        if (!hasGroupboxHead)
                        {
                            headCode += graphicObject.HTMLHeadCode;
                            hasGroupboxHead = true;
                        }
                        this.bodyFormString += graphicObject.HTMLBodyCode;
                        logics += graphicObject.HTMLLogics.Replace("@@", "@");
                        expressions += graphicObject.HTMLExpressions;
                    }
                    else
                    {
                        GSymbol symbol = graphicObject as GSymbol;

                        // Symbols build their dynamic code, body and expressions from webPath;
                        // other objects use their plain HTML properties.
                        dynamicCode += symbol != null ? symbol.GetHTMLDyn(webPath) : graphicObject.HTMLHeadDyn;
                        this.headObjectsToLoad += graphicObject.HTMLHeadScript;

                        // A user object's head code is skipped once the page's head code already
                        // contains "InitTemplate", so a template's head code is added once; text
                        // boxes add theirs once too.
                        if (!(graphicObject is GUserObject) || !headCode.Contains("InitTemplate"))
                        {
                            bool includeHeadCode = true;
                            if (graphicObject is GTextBox)
                            {
                                if (hasTextBoxHead)
                                    includeHeadCode = false;
                                else
                                    hasTextBoxHead = true;
                            }

                            if (includeHeadCode)
                                headCode += graphicObject.HTMLHeadCode;
                        }

                        if (symbol != null)
                            this.bodyFormString += symbol.GetHTMLBodyCode(webPath);
                        else if (graphicObject is GVideoPlayer videoPlayer)
                            this.bodyFormString += videoPlayer.GetHTMLBodyCode(webPath);
                        else
                            this.bodyFormString += graphicObject.HTMLBodyCode;

                        // An error from one object's logics is logged and the object is still
                        // processed. Errors elsewhere in the loop are rethrown below and stop the
                        // save.
                        try
                        {
                            // A view element's logics go into expressions instead of logics.
                            if (graphicObject is GViewElement)
                                expressions += graphicObject.HTMLLogics.Replace("@@", "@");
                            else
                                logics += graphicObject.HTMLLogics.Replace("@@", "@");
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format(StringTable.HTMLFileObjectError, FullNameDocument, ex.Message, graphicObject.Name.Text);
                            EditorReference reference = GetEditorReference();
                            (reference as GraphicEditorReference).GraphicObjectName = graphicObject.Name.Text;
                            Logger.Log(MessageSeverity.Error, new MessageData(message, FullNameDocument, null, Path, ex, reference));
                        }

                        string titleScript = "";
                        // The window title script is built only once, by the first object that
                        // reaches this branch; titleGenerated is set even when no script is
                        // produced.
                        if (!titleGenerated)
                        {
                            // The title expression is wrapped as a JS assignment so the parser can
                            // return its tag and the screen tags it uses; an empty tag means no
                            // title script.
                            ParseWithScreenTagCalls("var a = " + Title.Expression + ";", out string titleTag, out List<string> titleScreenTags, false, false, true);
                            if (titleTag != string.Empty)
                            {
                                string indent = "";
                                if (Title.LogicalExpr == null)
                                    Title.Container = this.viewElement;

                                // A title error is logged, and HasError makes the page call
                                // LogPageError on load; HasError is cleared again after that
                                // script is added.
                                if (Title.HasError)
                                {
                                    AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, Name, Title.PropertyName, Title.Error)), this);
                                    HasError = true;
                                }
                                else if (Title.LogicalExpr != null)
                                {
                                    // For a document named "Main" this gives Expr_Main_Text, which
                                    // sets document.title from ScriptTagValues and is registered
                                    // with AddExpressionToList under "Expr_Main_Text$" plus the
                                    // tag.
                                    string functionName = "Expr_" + Name + "_Text";
                                    string function = "\tfunction " + functionName + "()\n\t{\n";
                                    function += VerifyHTMLScreenTags(titleScreenTags.ToArray(), "\t\t");
                                    // With screen tags the verification code wraps the assignment,
                                    // so it is indented one more level.
                                    if (titleScreenTags.Count > 0)
                                        indent = "\t";
                                    function += indent + "\t\tdocument.title = (ScriptTagValues[GetKey(\"" + ParseAddExpressionTags(titleTag).ToUpper() + "\")]);\n";
                                    function += "\t}\n\tAddExpressionToList('" + ParseAddExpressionTags(functionName + "$" + titleTag) + "');\n";
                                    titleScript += function;
                                }
                            }
                            titleGenerated = true;
                        }
                        logics += titleScript;

                        expressions += symbol != null ? symbol.GetHTMLExpressions(webPath) : graphicObject.HTMLExpressions;

                        if (!string.IsNullOrEmpty(graphicObject.HTMLReloadCode))
                        {
                            hasReloadCode = true;
                            reloadCode += graphicObject.HTMLReloadCode;
                        }

                        // Alarms with commentary enabled make the page include the commentary
                        // dialog once.
                        if (graphicObject is GAlarm alarm
                            && alarm.AlarmConfiguration != null
                            && alarm.AlarmConfiguration.EnableCommentary != null
                            && alarm.AlarmConfiguration.EnableCommentary.Value)
                            hasAlarmCommentary = true;

                        if (graphicObject is GNetControl netControl && netControl.ControlType != null)
                        {
                            string scriptKey = "NetControl_" + netControl.ControlType.Name;
                            if (!netControlScripts.ContainsKey(scriptKey))
                                netControlScripts.Add(scriptKey, netControl.HTMLScript);
                        }
                    }

                    // Browsable GBrushes properties are scanned for gradient brushes, either the
                    // selected brush or a dynamic color. One warning is logged per object at the
                    // first gradient found; the page is still made.
                    bool hasGradient = false;
                    IEnumerable<PropertyDescriptor> brushProperties = TypeDescriptor.GetProperties(graphicObject.GetType(), new Attribute[] { BrowsableAttribute.Yes })
                        .Cast<PropertyDescriptor>()
                        .Where(descriptor => descriptor.GetValue(graphicObject) is GBrushes);
                    foreach (PropertyDescriptor descriptor in brushProperties)
                    {
                        foreach (GPropBrush brush in (descriptor.GetValue(graphicObject) as GBrushes).Brushes.Values)
                        {
                            if (brush.SelectedBrush is GradientBrush)
                            {
                                hasGradient = true;
                            }
                            else if (brush.IsDynamic)
                            {
                                foreach (DynamicColorColumns dynamicColor in brush.DynamicColors)
                                {
                                    if (dynamicColor.Color is GradientBrush)
                                        hasGradient = true;
                                }
                            }

                            if (hasGradient)
                                break;
                        }

                        if (hasGradient)
                        {
                            EditorReference reference = GetEditorReference();
                            (reference as GraphicEditorReference).GraphicObjectName = graphicObject.Name.Text;
                            Logger.Log(MessageSeverity.Warning, new MessageData(string.Format(StringTable.SaveHTML_GradientWarning, graphicObject.Name.Text), FullNameDocument, null, Path, reference));
                            break;
                        }
                    }

                    // Language, screen tag change and screen tag expression code are gathered from
                    // every object, whatever branch handled it.
                    languageCode += graphicObject.HTMLLanguageCode;
                    screenTagChanged += graphicObject.HTMLScreenTagChanged;
                    screenTagExpressions += graphicObject.HTMLScreenTagExpressions;
                }
                catch (Exception ex)
                {
                    string message = string.Format(StringTable.HTMLFileObjectError, FullNameDocument, ex.Message, graphicObject.Name.Text);
                    EditorReference reference = GetEditorReference();
                    (reference as GraphicEditorReference).GraphicObjectName = graphicObject.Name.Text;
                    Logger.Log(MessageSeverity.Error, new MessageData(message, FullNameDocument, null, Path, ex, reference));
                    throw;
                }
            }

            if (HasError)
            {
                logics += "\n\t\t\t$(document).ready(function() {\n";
                logics += "\t\t\t\tLogPageError();\n";
                logics += "\t\t\t});\n";
                HasError = false;
            }

            ThrowIfCancellationRequested(tokenSource);
            // Viewer tag references are replaced in logics, expressions and reload code only; the
            // load script and head code are left as generated.
            logics = ReplaceViewerTagsReferences(logics);
            expressions = ReplaceViewerTagsReferences(expressions);
            reloadCode = ReplaceViewerTagsReferences(reloadCode);

            // Tabs add the head load calls from their own documents after every object has added
            // its own.
            if (hasTabHead)
            {
                foreach (GTab tab in tabs)
                {
                    ThrowIfCancellationRequested(tokenSource);
                    this.headObjectsToLoad += tab.HeadObjectsToLoadFromDocs;
                }
            }

            // The load handler starts the intervals after one second. It sets changingAngleByTag
            // around the head load calls and then closes; constructors follow outside the handler,
            // in the same script block.
            loadScript += "\t\t\t\tsetTimeout(InitIntervals, 1000);\n";
            loadScript += "\t\t\t\tchangingAngleByTag = true;\n";
            loadScript += this.headObjectsToLoad + "\n\t\t\t\tchangingAngleByTag = false;\n";
            if (IsUserObject)
                loadScript += "\t\t\t\ttemplateLoaded = true;\n";
            loadScript += "\t\t\t});\n";
            loadScript += this.headObjectsConstructors + "\n\t\t</script>";

            logics += "\n\t\t$.Shortcuts.start();\n";

            // ScreenTagChanged is written only when some object supplied code for it; the screen
            // tag expressions follow it.
            if (!string.IsNullOrEmpty(screenTagChanged))
            {
                logics += "\n\t\tfunction ScreenTagChanged(screenTag, tag) {\n";
                logics += screenTagChanged;
                logics += "\t\t}\n";
                logics += screenTagExpressions + "\n";
            }

            // The language change function is named after the document, so "Main" gives
            // Main_LanguageChanged.
            if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(languageCode))
            {
                logics += "\t\t\tfunction " + Name + "_LanguageChanged() {\n";
                logics += languageCode;
                logics += "\t\t\t}\n";
            }

            // When any reload code exists it is wrapped in ReloadGraphicObjects, and the JS
            // variable reloadMethodName is set to that name; otherwise reloadCode stays empty.
            if (hasReloadCode)
                reloadCode = "\t\t\tfunction " + reloadMethodName + "() {\n" + reloadCode + "\t\t\t}\n\t\t\treloadMethodName = '" + reloadMethodName + "';";
            logics += reloadCode;

            // User object pages get one JS function per screen tag with an on-change script. Each
            // is called from a load handler and registered as an expression.
            if (IsUserObject)
            {
                string initCalls = string.Empty;

                // The load handler is written even when no screen tag has an on-change script; it
                // is then empty.
                logics += "\t$(window).load(function() {\n";
                foreach (ScreenTagItem screenTag in ScreenTags.Items)
                {
                    if (screenTag.OnChangeScript != null && screenTag.OnChangeScript.LogicalUnit != null)
                        logics += "\t\tExpr_" + Name + "_" + screenTag.Name + "_OnTagChanged();\n";
                }
                logics += "\t});\n";

                foreach (ScreenTagItem screenTag in ScreenTags.Items)
                {
                    if (screenTag.OnChangeScript == null || screenTag.OnChangeScript.LogicalUnit == null)
                        continue;

                    string indent = "\t\t";
                    // The tag's C# on-change function is looked up as generated JS. When a live
                    // view element exists, its polymorphism and object calls are rewritten.
                    string script = GetJsCodeByFunctionName(GenerateCsToJsFunctionName(screenTag.OnChangeScript.FunctionName), false, null);
                    if (this.viewElement != null && !this.viewElement.Disposed)
                    {
                        script = this.viewElement.RemovePHIFunctionPolymorphism(script);
                        script = this.viewElement.FixObjectCalls(script, RegexObjects);
                    }

                    string functionName = "Expr_" + Name + "_" + screenTag.Name + "_OnTagChanged";
                    // The expression key joins the function name and the parsed "#TagName"
                    // reference with "$", so the function is tied to that screen tag.
                    string expressionKey = functionName + "$" + ParseExpression("#" + screenTag.Name);

                    logics += indent + "function " + functionName + "() {\n";
                    // The generated function returns until the template and its screen tags have
                    // finished loading, so early tag changes are ignored.
                    logics += indent + "\tif (!templateLoaded || this.screenTagsLoaded == undefined || this.screenTagsLoaded == null || !this.screenTagsLoaded) {\n";
                    logics += indent + "\t\treturn;\n";
                    logics += indent + "\t}\n";
                    logics += indent + "\t" + script + "\n";
                    logics += indent + "}\n";
                    logics += indent + "AddExpressionToList('" + ParseAddExpressionTags(expressionKey) + "', true);\n";
                    initCalls += indent + functionName + "();\n";
                }

                // RunInitOnTagChanged is written only when at least one screen tag produced a
                // function; it calls each of them.
                if (!string.IsNullOrEmpty(initCalls))
                {
                    string indent = "\t\t\t";
                    logics += indent + "function RunInitOnTagChanged() { \n" + initCalls + indent + "}\n";
                }
            }

            // This closes the script tag opened at the start of logics.
            expressions += "\t\t</script>\n";

            // Tab pages define J as jQuery, because the "$" rewrite below changes jQuery calls to
            // J.
            if (this.usesTabs)
                libraries += "\n\t\t<script>\n\t\t\tvar J = jQuery;\n\t\t</script>\n";

            ThrowIfCancellationRequested(tokenSource);

            string loginDialog = string.Empty;
            string allScripts = logics + expressions;
            // The login and change-password dialogs are added only when the scripts open the login
            // form or call ShowEsignWindow. This is found by plain substring search.
            if (allScripts.Contains("$(\"#login-form\").dialog(\"open\")") || allScripts.Contains("ShowEsignWindow"))
            {
                bool kioskMode = ProjectSettingsHandler.KioskMode;

                loginDialog += "\t\t<style> .ui-dialog-titlebar .ui-button-icon-only { display: none; }</style>\n";
                loginDialog += "\t\t<div id=\"login-form\" title=\"" + StringTable.LoginDialog_Title + "\" style=\"overflow:visible; display:none; border-radius:0px;\">\n";
                loginDialog += "\t\t\t<input id=\"domainUser\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<input id=\"domainPassword\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<input id=\"esignParams\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<input id=\"numberOfTries\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<input id=\"esignCallback\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<table border=\"0\" cellspacing=\"4\">\n";
                loginDialog += "\t\t\t\t<tr>\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\"><label for=\"login\" style=\"font-size:12px;\">" + StringTable.LoginDialog_Login + "</label></td>\n";
                loginDialog += "\t\t\t\t\t<td align=\"right\"><input id=\"login\" [CLASS] type=\"text\" name=\"login\" onchange=\"LoginVisibility()\"" + (kioskMode ? " onmousedown=\"VirtualKeyboardToPopups(login)\"" : "") + " style=\"text-indent:4px; width:206px; height:25px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t\t<tr>\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\"><label for=\"password\" style=\"font-size:12px;\">" + StringTable.Password + ":</label></td>\n";
                loginDialog += "\t\t\t\t\t<td align=\"right\"><input id=\"password\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (kioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password)\"" : "") + " style=\"width:200px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t\t<tr id=\"trComment\">\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\"><label for=\"comment\" style=\"font-size:12px;\">" + StringTable.LoginDialog_Comment + "</label></td>\n";
                loginDialog += "\t\t\t\t\t<td align=\"right\"><input id=\"comment\" [CLASS] type=\"text\" name=\"comment\"" + (kioskMode ? " onmousedown=\"VirtualKeyboardToPopups(comment)\"" : "") + " style=\"text-indent:4px; width:206px; height:25px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t\t<tr id=\"domainRow\">\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\" colspan=\"2\"><input id=\"isDomain\" type=\"checkbox\" onclick=\"UserDomainVisibility()\" style=\"top:5px; margin-bottom:-5px; margin-left:0px;\"></input><label style=\"font-size:12px; margin-right:10px; margin-bottom:10px;\">" + StringTable.LoginDialog_Domain + "  </label>\n";
                loginDialog += "\t\t\t\t\t<select id=\"domain\" align=\"right\" disabled style=\"width:175px; height:25px; outline:none; align-items:Center; Text-align-last:Left; font-size:12px; border-radius:0px; border-color:darkgray;\"><option value=\"" + ProjectSettingsHandler.UsersDomain + "\">" + ProjectSettingsHandler.UsersDomain + "<option/></select></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t</table>\n\t\t</div>\n";
                loginDialog += "\t\t<div id=\"change-password-form\" title=\"" + StringTable.Expired_Password + "\" style=\"overflow:visible; display:none; border-radius:0px; white-space:nowrap\">\n";
                loginDialog += "\t\t\t<input id=\"changePasswordUser\" type=\"hidden\" value=\"\"/>\n";
                loginDialog += "\t\t\t<table border=\"0\" cellspacing=\"8\" style=\"margin-bottom:15px\">\n";
                loginDialog += "\t\t\t\t<tr>\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\"><label for=\"password1\" style=\"font-size:12px;\">" + StringTable.ChangePassword_NewPassword + "</label></td>\n";
                loginDialog += "\t\t\t\t\t<td align=\"right\"><input id=\"password1\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (kioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password1)\"" : "") + " style=\"width:203px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t\t<tr>\n";
                loginDialog += "\t\t\t\t\t<td align=\"left\"><label for=\"password2\" style=\"font-size:12px;\">" + StringTable.ConfirmPasswordLabel + "</label></td>\n";
                loginDialog += "\t\t\t\t\t<td align=\"right\"><input id=\"password2\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (kioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password2)\"" : "") + " style=\"width:203px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
                loginDialog += "\t\t\t\t</tr>\n";
                loginDialog += "\t\t\t</table>\n\t\t</div>\n";
                // The [CLASS] placeholders in the inputs are removed, leaving no class attribute.
                loginDialog = loginDialog.Replace("[CLASS]", "");
            }

            string commentaryDialog = string.Empty;
            if (hasAlarmCommentary)
            {
                // The style that hides the dialog close button is added here only when the login
                // dialog has not added it already.
                if (string.IsNullOrEmpty(loginDialog))
                    commentaryDialog += "\t\t<style> .ui-dialog-titlebar .ui-button-icon-only { display: none; }</style>\n";

                commentaryDialog += "\t\t<div id=\"alarm-commentary-dialog\" title=\"" + StringTable.DisplayName_IAlarm_Commentary + "\" style=\"overflow:visible; display:none; border-radius:0px;\">\n";
                commentaryDialog += "\t\t\t<input id=\"acCallback\" type=\"hidden\" value=\"\"/>\n";
                commentaryDialog += "\t\t\t<table border=\"0\" cellspacing=\"4\">\n";
                commentaryDialog += "\t\t\t\t<tr>\n";
                commentaryDialog += "\t\t\t\t\t<td align=\"left\" valign=\"top\"><label for=\"commentary\" style=\"font-size:12px;\">" + StringTable.DisplayName_IAlarm_Commentary + ":</label></td>\n";
                commentaryDialog += "\t\t\t\t\t<td align=\"right\"><textarea id=\"commentary\" [CLASS] type=\"text\" name=\"commentary\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(commentary)\"" : "") + " style =\"text-indent:4px; width:250px; height:42px; font-size:12px; word-wrap:break-word; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden; resize:none;\"></textarea></td>\n";
                commentaryDialog += "\t\t\t\t</tr>\n";
                commentaryDialog += "\t\t\t</table>\n\t\t</div>\n";
                commentaryDialog = commentaryDialog.Replace("[CLASS]", "");
            }

            // Main_Window is closed, then the form, the dialogs, the popups and the permission
            // overlay, which starts with the label "Loading...".
            this.bodyFormString += "\n\t\t\t</div>\n";
            this.bodyFormString += "\t\t</form>\n" + loginDialog + commentaryDialog + popups;
            this.bodyFormString += "\t\t\t<div id='div_without_permissions' style='background-color: Black; filter: alpha(opacity=60); opacity: 0.6; -moz-opacity: 0.8;'>\n";
            this.bodyFormString += "\t\t\t\t<label id='lblPermission' class='blockMessage'>Loading...</label>\n";
            this.bodyFormString += "\t\t\t</div>";
            body += this.bodyFormString;

            string popupBackground = "\n\t\t<div id=\"divBackgroundPopupOpened\" style=\"position: fixed; z-index: 999; height: 100%; width: 100%; top: 0; left:0; background-color: Black; filter: alpha(opacity=60); opacity: 0.6; -moz-opacity: 0.8;display:none\" />";
            // The body is followed by the popup backdrop, libraries, head code, dynamic code, load
            // script and the logics/expressions block, so all scripts run after the markup.
            html += head + title + body + popupBackground + libraries + headCode + dynamicCode + loadScript + logics + expressions;
            html += "\n\t</body>\n</html>";

            // Inside tabs jQuery is referenced as J instead of $
            if (hasTabHead)
            {
                // Each "$" found after the first character is checked. Its statement runs from the
                // preceding newline to the next ";". Statements containing "rgb.match" or
                // "AddExpressionToList" are left alone.
                for (int dollarIndex = html.IndexOf("$"); dollarIndex > 0 && dollarIndex < html.Length; dollarIndex = html.IndexOf("$", dollarIndex + 1))
                {
                    int lineStart = html.Substring(0, dollarIndex).LastIndexOf("\n");
                    int statementEnd = html.IndexOf(";", dollarIndex);
                    // A "$" with no ";" after it is left as it is.
                    if (statementEnd < 0)
                        continue;

                    string statement = html.Substring(lineStart, statementEnd - lineStart);
                    if (statement.Contains("rgb.match") || statement.Contains("AddExpressionToList"))
                        continue;

                    // Quotes are counted up to the statement's first "$". An even count means that
                    // "$" is outside a double-quoted string. In '$("#x").show();' the count is 0,
                    // so the "$" at dollarIndex becomes J; in 'x = "$";' the count is 1 and
                    // nothing changes.
                    bool outsideQuotes = false;
                    int quoteCount = 0;
                    foreach (char character in statement.Substring(0, statement.IndexOf("$") + 1))
                    {
                        if (character == '"')
                            quoteCount++;
                        else if (character == '$' && quoteCount % 2 == 0)
                            outsideQuotes = true;
                    }

                    if (outsideQuotes)
                    {
                        // Replacing a single character keeps the length, so dollarIndex and later
                        // indexes stay valid for the search.
                        StringBuilder builder = new StringBuilder(html);
                        builder[dollarIndex] = 'J';
                        html = builder.ToString();
                    }
                }
            }

            // For a page shown inside a tab, a small wrapper page is built with an iframe sized to
            // the tab's content area.
            if (parentTab != null)
            {
                List<string> tabNames = new List<string>();
                // Tab names come from item paths with "\" turned into "-". Duplicates get "1"
                // added until unique: "A-B", then "A-B1", then "A-B11".
                foreach (GTabItem tabItem in parentTab.TabConfig.ColumnsFields)
                {
                    string tabName = tabItem.Path.Replace("\\", "-");
                    while (tabNames.Contains(tabName))
                        tabName += "1";
                    tabNames.Add(tabName);
                }

                double headerWidth = 0d;
                double headerHeight = 0d;

                // Header size is measured only when the tab has a format; otherwise the header
                // counts as 0 by 0.
                if (parentTab.Format != null)
                {
                    using System.Drawing.Font font = new System.Drawing.Font(parentTab.Format.Family, (float)parentTab.Format.Size, System.Drawing.GraphicsUnit.Point);
                    using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1);
                    using System.Drawing.Graphics measureGraphics = System.Drawing.Graphics.FromImage(bitmap);

                    if (parentTab.TabSizes != null && parentTab.TabSizes.Count > 0)
                    {
                        // With orientation index 1 the first stored size is used. Otherwise the
                        // largest width and height over all tabs are used, and the width is
                        // rounded plus 14.
                        if (parentTab.Orientation != null && parentTab.Orientation.SelectedIndex == 1)
                        {
                            headerWidth = parentTab.TabSizes[0].Item1;
                            headerHeight = parentTab.TabSizes[0].Item2;
                        }
                        else
                        {
                            headerWidth = parentTab.TabSizes.Max(size => size.Item1);
                            headerHeight = parentTab.TabSizes.Max(size => size.Item2);
                        }
                        headerWidth = Math.Round(headerWidth) + 14d;
                    }
                    else
                    {
                        // Without stored sizes each name is measured with the tab font. A widest
                        // text of 53.4 by 17.8 gives a header of 63 by 24 (rounded plus 10 and
                        // plus 6).
                        foreach (string tabName in tabNames)
                        {
                            System.Drawing.SizeF textSize = measureGraphics.MeasureString(tabName, font);
                            if (textSize.Width > headerWidth)
                                headerWidth = textSize.Width;
                            if (textSize.Height > headerHeight)
                                headerHeight = textSize.Height;
                        }
                        headerWidth = Math.Round(headerWidth) + 10d;
                        headerHeight = Math.Round(headerHeight) + 6d;
                    }
                }

                // Orientation 0 takes the header height from the tab height; other orientations
                // take the header width from the tab width.
                double availableWidth = parentTab.Orientation.SelectedIndex == 0 ? parentTab.Size._Width : parentTab.Size._Width - headerWidth;
                double availableHeight = parentTab.Orientation.SelectedIndex == 0 ? parentTab.Size._Height - headerHeight : parentTab.Size._Height;
                // A frame is cut to the available size only on an axis where the tab does not
                // scroll. A 400 by 300 tab with orientation 0 and a 24 header, showing a 500 by
                // 200 page with no scrolling, gives a 400 by 200 frame at top 0, left 0.
                double frameHeight = !parentTab.VerticalScroll.Value && this.windowSize._Height > availableHeight ? availableHeight : this.windowSize._Height;
                double frameWidth = !parentTab.HorizontalScroll.Value && this.windowSize._Width > availableWidth ? availableWidth : this.windowSize._Width;
                // Orientation 0 pins the frame to the top; other orientations center it
                // vertically. It is always centered horizontally.
                double frameTop = parentTab.Orientation != null && parentTab.Orientation.SelectedIndex == 0 ? 0d : availableHeight / 2d - frameHeight / 2d;
                double frameLeft = availableWidth / 2d - frameWidth / 2d;

                // Clamping keeps the frame at a non-negative position and at least 1 pixel in each
                // direction when the page is larger than the tab or a size is 0.
                frameTop = Math.Max(frameTop, 0d);
                frameLeft = Math.Max(frameLeft, 0d);
                frameWidth = Math.Max(frameWidth, 1d);
                frameHeight = Math.Max(frameHeight, 1d);

                // All slashes are removed, so "Folder\Main" becomes "FolderMain". This forms the
                // iframe id and the page name loaded into it.
                string tabDocName = Paths.GetDocumentFullNameFromPath(Path, base.Editor.Path, base.Editor.Extention).Replace("\\", "/").Replace("/", "");

                tabHtml = "<html>\n";
                tabHtml += "\t<body>\n";
                // Invariant formatting keeps dot decimals in the CSS pixel values whatever the
                // current culture.
                tabHtml += FormattableString.Invariant($"\t\t<iframe id='tab{tabDocName}' src='' onclose='' style='position:absolute; top: {frameTop}px; left: {frameLeft}px; width: {frameWidth}px; height: {frameHeight}px;' seamless='seamless' frameBorder='0'></iframe>\n");
                tabHtml += "\t</body>\n";
                // The iframe source is set by script from apiLocation, so it resolves against the
                // page's runtime API location.
                tabHtml += $"\t\t<script>document.getElementById('tab{tabDocName}').setAttribute('src', apiLocation + '{tabDocName}.html');</script>\n";
                tabHtml += "</html>";
            }

            ThrowIfCancellationRequested(tokenSource);
            // Combo boxes and list boxes get their markup adjusted by name in the finished HTML,
            // after the "$" rewrite.
            foreach (IGraphicObject item in Items)
            {
                if (item is GComboBox || item is GListBox)
                    html = FixListControlHtml(html, item.Name.Text);
            }

            // The main page is written to "<path>.html" and the tab wrapper, when built, to
            // "<path>__tab__.html".
            WriteHTMLFile(html, htmlFilePath + ".html", projectId, webPath);
            if (!string.IsNullOrEmpty(tabHtml))
                WriteHTMLFile(tabHtml, htmlFilePath + "__tab__.html", projectId, webPath);

            ThrowIfCancellationRequested(tokenSource);

            // The JS structure and column scripts are disposed and set to null once the pages are
            // written, so no later step reuses them.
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

            // The language script, the collected net control scripts and the config script are
            // written last, after the page files.
            WriteLanguageScript(webPath);
            WriteNetControlScript(webPath, netControlScripts);
            ProjectSettingsHandler.SaveConfigJs(webPath);
            }
            finally
            {
                // Runs on success, on exceptions and on cancellation, putting back the value saved
                // at the start.
                GEditor.IsGeneratingHTML = wasGeneratingHTML;
            }
        }

        /// <summary>
        /// Converts a color to a CSS rgba() value.
        /// </summary>
        private static string ToRgba(Color color)
        {
            // The alpha byte is scaled from 0..255 to 0..1 and rounded to four places: A = 128
            // gives 0.502, and A = 255 gives 1. Commas are replaced with dots so cultures with
            // comma decimals still produce valid CSS.
            double alpha = Math.Round(0.00392156862745098 * color.A, 4);
            return "rgba(" + color.R.ToString() + ", " + color.G.ToString() + ", " + color.B.ToString() + ", " + alpha.ToString().Replace(",", ".") + ")";
        }

        #endregion
    }
}
