/*
 * Builds a browser page for one graphic document and writes it, with its support files, into a web
 * folder. The steps are: copy the web server assets, put the view element first and drop objects
 * that are not in the runtime order, then ask each object for its HTML fragments (head code, body
 * markup, logic and expression scripts, reload and language code). These fragments are joined into
 * one page. The instance fields bodyFormString, headObjectsToLoad and headObjectsConstructors are
 * cleared at the start and filled during the save. A user object that has a template document
 * saves that template as its own page through a nested SaveHTML call. When a parent tab is given,
 * an iframe wrapper page is also written. Cancellation is checked between stages, and
 * GEditor.IsGeneratingHTML stays set until the save returns or throws.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Newtonsoft.Json;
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

#nullable enable
namespace Graphics
{
  public partial class GDocument : AbstractDocument, IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, Kernel.Tag.IEventHandler
  {
    /// <summary>
    /// Writes "&lt;docName&gt;.html" under webPath, or under webPath/Templates when isTemplate is
    /// true. When parentTab is set, it also writes "&lt;docName&gt;__tab__.html".
    /// templateDocFrameName becomes the page's docNameId, and templates is passed to
    /// LogTemplateOverwrite. Any exception from an object's generation is logged and rethrown, so
    /// no page is written for that save.
    /// </summary>
    public void SaveHTML(
      string? webPath,
      GTab parentTab = null,
      string templateDocFrameName = null,
      GUserObject templateObj = null,
      CancellationTokenSource? tokenSource = null,
      bool isTemplate = false,
      List<string> templates = null)
    {
      // A null webPath falls back to the project's default web folder. Every path built below
      // comes from this value.
      if (webPath == null)
        webPath = ProjectSettingsHandler.DefaultWebFolder;
      // First cancellation checkpoint, before any files are touched. Later checkpoints sit between
      // the expensive stages and inside the per-object loops.
      this.ObserveCancellation(tokenSource);
      // Marks the editor as generating HTML for the whole save. Its previous value is restored when
      // the save ends, also when the save fails.
      bool wasGeneratingHTML = GEditor.IsGeneratingHTML;
      GEditor.IsGeneratingHTML = true;
      try
      {
      // Cleared here. The object loop later sets it to each object's name in turn, before that
      // object's fragments are read.
      this.SetCurrentObjectName("");
      this.PrepareLanguageTagsHTML();
      // The C#-to-JS structures must exist before GetJsCodeByFunctionName is called for the title
      // and the screen-tag scripts. They are disposed and set to null once the page is written.
      this.UpdateCsToJsStructure();
      this.LogTemplateOverwrite(webPath, templates);
      // Net controls are gathered into their own list first, and only then passed one by one to
      // addSourceNetControl with the logical compiler.
      List<IGraphicObject> netControls = new List<IGraphicObject>();
      foreach (IGraphicObject igraphicObject in this.Items)
      {
        if (igraphicObject is GNetControl)
          netControls.Add(igraphicObject);
      }
      foreach (IGraphicObject source in netControls)
        this.addSourceNetControl(source, this.logicalCompiler);
      // Writes the web info JSON for this folder. The folder is created right after this if it
      // does not exist yet.
      ProjectSettingsHandler.GenerateWebInfoJson(webPath);
      if (!Directory.Exists(webPath))
        Directory.CreateDirectory(webPath);
      this.ObserveCancellation(tokenSource);
      // Copies the bundled web server files from the install folder into webPath. Every page
      // refers to these files through webRelativePath.
      this.CopyDirectory(Paths.InstallPath + "\\QUAMELINSmartViewWebServer", webPath);
      // Backslashes become forward slashes so the name works in URLs and in the output path. For
      // example, a document at "Area\Main" gives docName "Area/Main". With webPath "C:\Web" the
      // page goes to "C:/Web/Area/Main.html", or to "C:/Web/Templates/Area/Main.html" for a
      // template.
      string docName = Paths.GetDocumentFullNameFromPath(this.Path, this.Editor.Path, this.Editor.Extention).Replace("\\", "/");
      string htmlFilePath = webPath.Replace("\\", "/");
      htmlFilePath = htmlFilePath + (isTemplate ? "/Templates" : "") + "/" + docName;
      string webRelativePath = this.WebRelativePath;
      // Separate accumulators for each region of the page. They are joined in a fixed order at the
      // end: headStart, title, body, popup background, includes, head code, dynamic head code,
      // load script, logics and expressions.
      string html = "<!DOCTYPE html>\n<html>\n";
      string tabHtml = "";
      string headStart = "";
      string headCode = "";
      string body = "";
      string headDyn = "";
      string loadScript = "";
      string reloadCode = "";
      string headIncludes = "";
      string reloadMethodName = "ReloadGraphicObjects";
      this.ObserveCancellation(tokenSource);
      // These instance fields are filled by BuildScript and by the object loop. They are reset
      // here so that text from an earlier save is not carried over.
      this.bodyFormString = "";
      this.headObjectsToLoad = "";
      this.headObjectsConstructors = "";
      string trendPopups = "";
      // logicsScript opens a script element and expressionsScript closes it later. Because the two
      // are joined one after the other, they form a single script block in the page.
      string logicsScript = "\n\t\t<script>\n";
      string expressionsScript = "\n";
      // The head itself holds only the charset, fonts, icon, default stylesheet and SVConfig.js.
      // The library includes are placed after the body markup.
      headStart += "\t<head>\n";
      headStart += "\t\t<meta charset=\"UTF-8\"/>\n";
      headStart = headStart + "\t\t<link rel=\"stylesheet\" href=\"" + webRelativePath + "fonts/Segoe UI/segoeui.css\"/>\n";
      headStart = headStart + "\t\t<link rel=\"shortcut icon\" href=\"" + webRelativePath + "favicon.ico\"/>\n";
      headStart = headStart + "\t\t<link id=\"css-default\" rel=\"stylesheet\" href=\"" + webRelativePath + "API/default.css\"/>\n";
      headStart = headStart + "\t\t<script src=\"" + webRelativePath + "SVConfig.js\"></script>\n";
      // Script order matters here. jQuery is loaded before jQuery UI and the jQuery plugins, and
      // the product's own scripts come before the inline block that calls Init().
      headIncludes = headIncludes + "\t\t<link rel='stylesheet' type='text/css' href='" + webRelativePath + "API/DynaTree/skin/ui.dynatree.css'>\n";
      headIncludes = headIncludes + "\t\t<link rel=\"stylesheet\" href=\"" + webRelativePath + Paths.WebApiJqueryUIPath + "/themes/smoothness/jquery-ui-1.10.3.custom.min.css\"/>\n";
      headIncludes = headIncludes + "\t\t<link rel=\"stylesheet\" href=\"" + webRelativePath + "API/flexigrid.pack.css\"/>\n";
      headIncludes = headIncludes + "\t\t<link rel='stylesheet' type='text/css' media='screen' href='" + webRelativePath + "API/contextMenu.css'>\n";
      headIncludes = headIncludes + "\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + webRelativePath + "API/jquery.min.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + Paths.WebApiJqueryUIPath + "/jquery-ui.min.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src='" + webRelativePath + "API/jquery.cookie.js' type='text/javascript'></script>\n";
      headIncludes = headIncludes + "\t\t<script src='" + webRelativePath + "API/DynaTree/jquery.dynatree.min.js' type='text/javascript'></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/date.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/flexigrid.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/moment.min.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/regular-table/regular-table.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<link rel=\"stylesheet\" type='text/css' href=\"" + webRelativePath + "API/regular-table/material.css\"></link>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/jquery.scoped.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + webRelativePath + "API/jqueryrotate.min.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "OperationInvoke.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "FunctionLibrary.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "GraphicObjects.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "Language.js\"></script>\n";
      // A per-document net control script is included only when at least one GNetControl is
      // present. Its file name is "NetControl" followed by FullNameDocument with backslashes
      // replaced by underscores: "Area\Main" gives "NetControlArea_Main.js".
      if (this.graphicObjects != null && this.graphicObjects.FirstOrDefault<IGraphicObject>(tag => tag is GNetControl) != null)
        headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "NetControl" + this.FullNameDocument.Replace("\\", "_") + ".js\"></script>\n";
      // The project Guid is joined with "&" to the current local time, written with a 12-hour
      // clock and an AM/PM designator. The same projectId is passed to every WriteHTMLFile call in
      // this save.
      string projectId = ProjectSettingsHandler.Guid + "&" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
      headIncludes = headIncludes + "\t\t<script>\n\t\t\tthis.projectId = '" + projectId + "';\n";
      headIncludes = headIncludes + "\t\t\tthis.docName = '" + docName + "';\n";
      // A template page identifies itself by its frame name. A normal page uses its own docName.
      headIncludes = headIncludes + "\t\t\tthis.docNameId = '" + (templateDocFrameName ?? docName) + "';\n";
      // bool.ToString gives "True" or "False", so ToLower is needed to produce the JavaScript
      // literals true and false.
      headIncludes = headIncludes + "\t\t\tthis.isTemplate = " + isTemplate.ToString().ToLower() + ";\n";
      headIncludes = headIncludes + "\t\t\tshowVirtualKeyboard = " + ProjectSettingsHandler.KioskMode.ToString().ToLower() + ";\n";
      headIncludes = headIncludes + "\t\t\trefreshRate = " + ProjectSettingsHandler.RefreshRateWeb.ToString() + ";\n";
      // Init() runs inline only after projectId, docName, the kiosk flag, refreshRate and
      // apiLocation have been assigned just above. InitFunctionLib runs in the next script
      // element.
      headIncludes = headIncludes + "\t\t\tapiLocation = '" + webRelativePath + "';\n\t\tInit();\n\t\t</script>\n";
      headIncludes += "\t\t<script>InitFunctionLib();</script>\n";
      headIncludes += "\t\t<script>IsRunningWeb = true;</script>\n";
      headIncludes = headIncludes + "\t\t<script type=\"text/javascript\" src=\"" + webRelativePath + "API/contextMenu.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script src=\"" + webRelativePath + "API/html2canvas.js\"></script>\n";
      headIncludes = headIncludes + "\t\t<script type=\"text/javascript\" src=\"" + webRelativePath + "API/jquery.shortcuts.js\"></script>\n";
      // These overrides restyle the jQuery UI dialogs used by the login, password and commentary
      // forms added further down.
      headIncludes += "\t\t<style> .ui-dialog > .ui-widget-header { font-size: 12px; Color: black; background: transparent; border-color: transparent; padding-bottom: 0px; } </style>\n";
      headIncludes += "\t\t<style> .ui-dialog > .ui-dialog-content { padding-bottom: 0px } </style>\n";
      headIncludes += "\t\t<style> .ui-dialog > .ui-dialog-buttonpane { padding: 0px 7px 5px 7px; border: none; font-size: 13px; } </style>\n";
      headIncludes += "\t\t<style> .action-object { cursor: pointer; } </style>\n";
      headIncludes = headIncludes + "\t\t<link rel='stylesheet' type='text/css' href='" + webRelativePath + "SV.css'>\n";
      this.propertyValues = new Dictionary<string, string>();
      this.ObserveCancellation(tokenSource);
      // Makes sure a GViewElement sits at index 0 by moving the first one found later in the list
      // to the front. If no object is a GViewElement, the order stays as it is. The code reads
      // graphicObjects[0], so the list must not be empty.
      if (!(this.graphicObjects[0] is GViewElement))
      {
        for (int index = 1; index < this.graphicObjects.Count; ++index)
        {
          if (this.graphicObjects[index] is GViewElement gviewElement)
          {
            this.graphicObjects.RemoveAt(index);
            this.graphicObjects.Insert(0, gviewElement);
            break;
          }
        }
      }
      // Runs backwards so that RemoveAt does not shift items that are still to be visited. Any
      // object that is not a view element and whose PGName is not in RuntimeViewObjectsOrder is
      // removed from the document's own list, not from a copy.
      for (int index = this.graphicObjects.Count - 1; index >= 0; --index)
      {
        IGraphicObject graphicObject = this.graphicObjects[index];
        if (!(graphicObject is GViewElement) && !this.RuntimeViewObjectsOrder.Contains(graphicObject.PGName))
          this.graphicObjects.RemoveAt(index);
      }
      // Each object's constructor script is added to headObjectsConstructors. That text is emitted
      // after the window load handler, so it runs when the script is parsed, before load fires.
      foreach (IGraphicObject graphicObject in this.graphicObjects)
      {
        this.headObjectsConstructors += this.BuildScript(graphicObject);
        this.ObserveCancellation(tokenSource);
      }
      loadScript = "\t\t<script type='text/javascript'>\n";
      // A user object page declares templateLoaded as false; the load handler sets it to true at
      // the end. When screen tags exist, they are serialized into a ScreenTagType JavaScript
      // object literal.
      if (this.IsUserObject)
      {
        loadScript += "\t\t\tvar templateLoaded = false;\n";
        if (this.screenTags.Dic.Count != 0)
        {
          Dictionary<string, string> dictionary = this.screenTags.Dic.ToDictionary(kv => kv.Key, kv => kv.Value);
          loadScript = loadScript + "\t\t\tvar ScreenTagType = " + JsonConvert.SerializeObject((object) dictionary) + ";\n";
        }
      }
      // This opens the $(window).load handler. It stays open while head scripts are collected and
      // is closed after headObjectsToLoad is added.
      loadScript += "\t\t\t$(window).load(function(){\n";
      loadScript += "\t\t\t\tGetViewerIP();\n";
      loadScript += "\t\t\t\tupdateDisabledObjects();\n";
      loadScript += "\t\t\t\tOPCDaBrowser_Create();\n";
      string titleTag = "\n\t\t<title>" + this.Name + "</title>\n";
      this.bodyFormString += "\n\t\t<form>\n";
      // Once-only flags. chartLibAdded is shared by GAbstractGraph, GTrend and GTrendScottPlot, so
      // only the first chart-type object in the loop adds its library code.
      bool chartLibAdded = false;
      bool hasTabs = false;
      bool groupScreenHeadAdded = false;
      bool hasReloadCode = false;
      bool trendPopupAdded = false;
      bool groupboxHeadAdded = false;
      bool textBoxHeadAdded = false;
      bool hasAlarmCommentary = false;
      List<object> tabObjects = new List<object>();
      this.ObserveCancellation(tokenSource);
      string backgroundStyle;
      // User object pages are always transparent. Otherwise the style follows the brush type: an
      // image file, a two-stop gradient, or a solid colour. A missing image file falls back to
      // transparent.
      if (this.IsUserObject)
        backgroundStyle = "transparent;";
      else if (this.Background is ImageBrush)
      {
        if (File.Exists(this.PathBackgroundPicture))
        {
          // Removes every character except letters, digits, dot, underscore, space, parentheses
          // and hyphen from the image name. For example, "pump #2.png" becomes "pump 2.png". The
          // image is sized to the window and does not repeat.
          Regex regex = new Regex("[^a-zA-Z0-9._ ()-]");
          backgroundStyle = string.Format("background:url('" + webRelativePath + "Images/{0}'); background-size: {1}px {2}px;background-repeat: no-repeat;", (object) regex.Replace(this.BackgroundPictureUri, ""), (object) this.WindowSize._Width, (object) this.WindowSize._Height);
        }
        else
          backgroundStyle = "background-color:transparent;";
      }
      else if (this.Background is GradientBrush)
      {
        // Only the first two gradient stops are read, and any further stops are ignored. The brush
        // must therefore have at least two stops.
        Color color1 = this.Background is LinearGradientBrush ? ((LinearGradientBrush) this.Background).GradientStops[0].Color : ((RadialGradientBrush) this.Background).GradientStops[0].Color;
        // The constant is 1/255, which turns the 0–255 alpha byte into a CSS opacity from 0 to 1.
        // For example, A = 128 gives 0.50196…, which rounds to 0.502. Replacing "," with "." keeps
        // the number valid CSS under cultures that use a decimal comma.
        double alpha1 = 0.00392156862745098 * (double) color1.A;
        alpha1 = Math.Round(alpha1, 4);
        string rgba1 = "rgba(" + color1.R.ToString() + ", " + color1.G.ToString() + ", " + color1.B.ToString() + ", " + alpha1.ToString().Replace(",", ".") + ")";
        Color color2 = this.Background is LinearGradientBrush ? ((LinearGradientBrush) this.Background).GradientStops[1].Color : ((RadialGradientBrush) this.Background).GradientStops[1].Color;
        double alpha2 = 0.00392156862745098 * (double) color2.A;
        alpha2 = Math.Round(alpha2, 4);
        string rgba2 = "rgba(" + color2.R.ToString() + ", " + color2.G.ToString() + ", " + color2.B.ToString() + ", " + alpha2.ToString().Replace(",", ".") + ")";
        if (this.Background is LinearGradientBrush)
        {
          string direction = "to right";
          // "to bottom" is chosen only when EndPoint.X truncates to 0 and EndPoint.Y is exactly 1.
          // An end point of (0.4, 1) gives "to bottom". Any other end point, such as (1, 1), gives
          // "to right".
          if ((int) ((LinearGradientBrush) this.Background).EndPoint.X == 0 && ((LinearGradientBrush) this.Background).EndPoint.Y == 1.0)
            direction = "to bottom";
          backgroundStyle = string.Format("background:linear-gradient({0}, {1}, {2}); background-attachment: fixed;", (object) direction, (object) rgba1, (object) rgba2);
        }
        else
          backgroundStyle = string.Format("background:radial-gradient({0}, {1}); background-attachment: fixed;", (object) rgba1, (object) rgba2);
      }
      else
        backgroundStyle = string.Format("background-color:#{0};", (object) this.Background.ToString().Substring(3));
      // The parent tab's tooltip, when it has one, becomes a title attribute on the body.
      string tooltipAttribute = parentTab != null && !string.IsNullOrEmpty(parentTab.GetTooltipValue()) ? "title='" + parentTab.GetTooltipValue() + "' " : "";
      // body starts by closing the head, so everything added after it, including the includes and
      // scripts, lands in the body. Scrolling in each direction is hidden unless that scroll flag
      // is on, and the right-click menu is turned off.
      body = body + "\t</head>\n\t<body " + tooltipAttribute + "style=\"" + backgroundStyle + (this.HorizontalScroll ? "" : " overflow-x:hidden;") + (this.VerticalScroll ? "" : " overflow-y:hidden;") + "\" oncontextmenu=\"return false;\">";
      // A template without background is cropped to its objects. Every non-view item is shifted so
      // the bounding box starts at (0, 0), and the window takes the box's size. For example, a box
      // from (100, 50) to (400, 250) gives a 300 × 200 window. Index 0 is skipped.
      if (isTemplate && !this.IncludeBackground)
      {
        ValueTuple<double, double, double, double> objectsBoundingBox = GUserObject.GetObjectsBoundingBox(this.Items);
        double minX = objectsBoundingBox.Item1;
        double minY = objectsBoundingBox.Item2;
        double maxX = objectsBoundingBox.Item3;
        double maxY = objectsBoundingBox.Item4;
        for (int index = 1; index < this.Items.Count; ++index)
        {
          IGraphicObject obj = this.Items[index];
          if (!(obj is GViewElement))
            GUserObject.UpdateObjectLocation(obj, minX, minY);
        }
        this.WindowSize._Width = maxX - minX;
        this.WindowSize._Height = maxY - minY;
      }
      // Invariant culture with "F2" always gives a dot and two decimals, so 300 becomes "300.00"
      // in every locale.
      string windowWidth = this.WindowSize._Width.ToString("F2", (IFormatProvider) CultureInfo.InvariantCulture);
      string windowHeight = this.WindowSize._Height.ToString("F2", (IFormatProvider) CultureInfo.InvariantCulture);
      // Main_Window is the hidden container for all object markup. It is closed after the loop,
      // just before the form ends.
      this.bodyFormString = this.bodyFormString + "\t\t\t<div id='Main_Window' style=\"position:absolute; top:0px; left:0px; width:" + windowWidth + "px; height:" + windowHeight + "px; z-index:-999;display: none;\">\n";
      // One dictionary is shared by all tabs. Each GTab gets it before generating and hands back
      // its possibly updated copy, which the next tab then receives.
      Dictionary<string, string> usedItems = new Dictionary<string, string>();
      bool titleProcessed = false;
      List<string> savedTemplates = new List<string>();
      // The element at index 0 (the view element after the reordering above) is moved to the end,
      // so it is processed after every other object.
      List<IGraphicObject> orderedObjects = this.graphicObjects.Skip<IGraphicObject>(1).ToList<IGraphicObject>();
      orderedObjects.Add(this.graphicObjects[0]);
      string languageCode = "";
      string screenTagChanged = "";
      string screenTagExpressions = "";
      // Keyed by "NetControl_" plus the control type name. The first control of each type supplies
      // the script, and later controls of the same type are ignored.
      Dictionary<string, string> registeredNetControlOperationGroup = new Dictionary<string, string>();
      foreach (IGraphicObject o in orderedObjects)
      {
        this.ObserveCancellation(tokenSource);
        // Any failure for an object is logged with the object's name and then rethrown. This stops
        // the whole save, although the finally block still restores the editor flag.
        try
        {
          GUserObject userObject = o as GUserObject;
          // For a user object with a template, the template's non-view items are moved to the
          // instance's size and location offsets, and child font sizes are updated. The template
          // page itself is saved only for the first instance of each template FullName in this
          // save.
          if (userObject != null && userObject.TemplateDocument != null)
          {
            GDocument templateDocument = userObject.TemplateDocument;
            if (templateDocument.Editor == null)
              templateDocument.Editor = (IEditor) new GEditor(templateDocument.IsUserObject);
            double? deltax = new double?();
            double? deltay = new double?();
            double offsetX = 0.0;
            double offsetY = 0.0;
            userObject.GetSizeLocationOffsets(ref deltax, ref deltay, ref offsetX, ref offsetY);
            foreach (IGraphicObject obj in templateDocument.Items)
            {
              if (!(obj is GViewElement))
                userObject.UpdateLocation(obj, deltax, deltay, offsetX, offsetY);
            }
            userObject.UpdateChildrenFontSizeInHTML();
            if (!savedTemplates.Contains(templateDocument.FullName))
            {
              // Frame names have the form "<template path>_<instance name>Frame". For example,
              // template "Lib\Pump" with instance "Pump1" gives "Lib/Pump_Pump1Frame". This name
              // becomes the template page's docNameId.
              string frameName = templateDocument.FullNameDocument == null ? templateDocument.Name : templateDocument.FullNameDocument.Replace("\\", "/");
              frameName = frameName + "_" + userObject.Name.Text + "Frame";
              // Nested save with isTemplate set to true and no parent tab. It writes into
              // webPath/Templates and sets and restores the editor flag itself.
              templateDocument.SaveHTML(webPath, (GTab) null, frameName, userObject, tokenSource, true, (List<string>) null);
              savedTemplates.Add(templateDocument.FullName);
            }
          }
          this.SetCurrentObjectName(o.Name.Text);
          // Graphs send their head script straight into the load handler, not into
          // headObjectsToLoad. In every branch, "@@" in the logics is reduced to "@" before it is
          // added.
          if (o is GAbstractGraph)
          {
            if (!chartLibAdded)
            {
              headCode += o.HTMLHeadCode;
              chartLibAdded = true;
            }
            loadScript += o.HTMLHeadScript;
            this.bodyFormString += o.HTMLBodyCode;
            logicsScript = logicsScript + o.HTMLLogics.Replace("@@", "@") + "\n\t\t\t";
            expressionsScript += (o as AbstractGObject).HTMLExpressions;
          }
          else if (o is GTab)
          {
            (o as GTab).UsedItems = usedItems;
            tabObjects.Add((object) o);
            this.HandleTabsScripts = true;
            if (!hasTabs)
            {
              headCode += o.HTMLHeadCode;
              hasTabs = true;
            }
            this.headObjectsToLoad += o.HTMLHeadScript;
            this.bodyFormString += o.HTMLBodyCode;
            logicsScript += o.HTMLLogics.Replace("@@", "@");
            expressionsScript += (o as AbstractGObject).HTMLExpressions;
            (o as GTab).GenHeadScript(webPath);
            usedItems = (o as GTab).UsedItems;
          }
          else if (o is GGroupScreen)
          {
            if (!groupScreenHeadAdded)
            {
              headCode += o.HTMLHeadCode;
              groupScreenHeadAdded = true;
            }
            this.headObjectsToLoad += o.HTMLHeadScript;
            this.bodyFormString += o.HTMLBodyCode;
            logicsScript += o.HTMLLogics.Replace("@@", "@");
            expressionsScript += (o as AbstractGObject).HTMLExpressions;
          }
          else if (o is GTrend gtrend)
          {
            if (!chartLibAdded)
            {
              headCode += gtrend.HTMLChartLib;
              chartLibAdded = true;
            }
            headCode += gtrend.HTMLHeadCode;
            this.headObjectsToLoad += gtrend.HTMLHeadScript;
            this.bodyFormString += gtrend.HTMLBodyCode;
            if (!trendPopupAdded)
              trendPopups += gtrend.HTMLAddPenaPopUp;
            logicsScript += gtrend.HTMLLogics.Replace("@@", "@");
            expressionsScript += gtrend.HTMLExpressions;
            trendPopupAdded = true;
          }
          else if (o is GTrendScottPlot gtrendScottPlot)
          {
            if (!chartLibAdded)
            {
              headCode += gtrendScottPlot.HTMLChartLib;
              chartLibAdded = true;
            }
            headCode += gtrendScottPlot.HTMLHeadCode;
            this.headObjectsToLoad += gtrendScottPlot.HTMLHeadScript;
            this.bodyFormString += gtrendScottPlot.HTMLBodyCode;
            if (!trendPopupAdded)
              trendPopups += gtrendScottPlot.HTMLAddPenaPopUp;
            logicsScript += gtrendScottPlot.HTMLLogics.Replace("@@", "@");
            expressionsScript += gtrendScottPlot.HTMLExpressions;
            trendPopupAdded = true;
          }
          else if (o is MultiTagViewer multiTagViewer)
          {
            this.headObjectsToLoad += multiTagViewer.HTMLHeadScript;
            this.bodyFormString += multiTagViewer.HTMLBodyCode;
            logicsScript += multiTagViewer.HTMLLogics.Replace("@@", "@");
            expressionsScript += multiTagViewer.HTMLExpressions;
            headCode += multiTagViewer.HTMLHeadCode;
            if (!string.IsNullOrEmpty(multiTagViewer.HTMLReloadCode))
            {
              hasReloadCode = true;
              reloadCode += multiTagViewer.HTMLReloadCode;
            }
          }
          else if (o is GMatrixGrid gmatrixGrid)
          {
            // CheckHTMLTag is called before any of the grid's HTML properties are read.
            gmatrixGrid.CheckHTMLTag();
            this.headObjectsToLoad += gmatrixGrid.HTMLHeadScript;
            this.bodyFormString += gmatrixGrid.HTMLBodyCode;
            logicsScript += gmatrixGrid.HTMLLogics.Replace("@@", "@");
            expressionsScript += gmatrixGrid.HTMLExpressions;
            headCode += gmatrixGrid.HTMLHeadCode;
            if (!string.IsNullOrEmpty(gmatrixGrid.HTMLReloadCode))
            {
              hasReloadCode = true;
              reloadCode += gmatrixGrid.HTMLReloadCode;
            }
          }
          else if (o is GGroupbox)
          {
            // Group boxes add dynamic head code for every instance, but their head code only once.
            headDyn += o.HTMLHeadDyn;
            this.headObjectsToLoad += o.HTMLHeadScript;
            if (!groupboxHeadAdded)
            {
              headCode += o.HTMLHeadCode;
              groupboxHeadAdded = true;
            }
            this.bodyFormString += o.HTMLBodyCode;
            logicsScript += o.HTMLLogics.Replace("@@", "@");
            expressionsScript += o.HTMLExpressions;
          }
          else
          {
            // Symbols build their dynamic head code, body and expressions through methods that
            // take webPath. Every other object uses its properties.
            if (o is GSymbol gsymbol)
              headDyn += gsymbol.GetHTMLDyn(webPath);
            else
              headDyn += o.HTMLHeadDyn;
            this.headObjectsToLoad += o.HTMLHeadScript;
            // A user object's head code is skipped once headCode already contains "InitTemplate".
            // Text boxes add head code only for the first text box.
            if (!(o is GUserObject) || !headCode.Contains("InitTemplate"))
            {
              bool addHeadCode = true;
              if (o is GTextBox)
              {
                if (textBoxHeadAdded)
                  addHeadCode = false;
                else
                  textBoxHeadAdded = true;
              }
              if (addHeadCode)
                headCode += o.HTMLHeadCode;
            }
            if (o is GSymbol bodySymbol)
              this.bodyFormString += bodySymbol.GetHTMLBodyCode(webPath);
            else if (o is GVideoPlayer gvideoPlayer)
              this.bodyFormString += gvideoPlayer.GetHTMLBodyCode(webPath);
            else
              this.bodyFormString += o.HTMLBodyCode;
            // Here a failure while reading logics is logged and the loop goes on, unlike the outer
            // catch. The view element's logics go into the expressions script and all others go
            // into the logics script.
            try
            {
              if (o is GViewElement)
                expressionsScript += o.HTMLLogics.Replace("@@", "@");
              else
                logicsScript += o.HTMLLogics.Replace("@@", "@");
            }
            catch (Exception ex)
            {
              string message = string.Format(StringTable.HTMLFileObjectError, (object) this.FullNameDocument, (object) ex.Message, (object) o.Name.Text);
              EditorReference editorReference = this.GetEditorReference();
              (editorReference as GraphicEditorReference).GraphicObjectName = o.Name.Text;
              Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(message, this.FullNameDocument, (string) null, this.Path, ex, editorReference));
            }
            string strInit = "";
            // The title is handled once, at the first object that reaches this generic branch.
            // Because the view element comes last, that is the view element only when no earlier
            // object reaches this branch.
            if (!titleProcessed)
            {
              // The title expression is wrapped as "var a = …;" so it can be parsed as a
              // statement. The parsed expression and the screen tags it uses come back through out
              // parameters.
              this.ParseWithScreenTagCalls("var a = " + this.Title.Expression + ";", out string titleExpression, out List<string> titleTags, false, false, true);
              if (titleExpression != string.Empty)
              {
                string indent = "";
                if (this.Title.LogicalExpr == null)
                  this.Title.Container = this.viewElement;
                // A title error is logged and HasError is set. After the loop, HasError makes the
                // page call LogPageError when the document is ready, and the flag is then cleared.
                if (this.Title.HasError)
                {
                  AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, (object) this.Name, (object) this.Title.PropertyName, (object) this.Title.Error)), this);
                  this.HasError = true;
                }
                else if (this.Title.LogicalExpr != null)
                {
                  this.GetJsCodeByFunctionName(this.GenerateCsToJsFunctionName(((ILogicalUnit) this.Title.LogicalExpr).FunctionName), false, null);
                  // For a document named "Main", this emits Expr_Main_Text(). It sets
                  // document.title from ScriptTagValues, keyed by the uppercased expression. It is
                  // registered through AddExpressionToList as "Expr_Main_Text$<expression>".
                  string functionName = "Expr_" + this.Name + "_Text";
                  string titleFunction = "\tfunction " + functionName + "()\n\t{\n";
                  titleFunction += this.VerifyHTMLScreenTags(titleTags.ToArray(), "\t\t");
                  // When the title uses screen tags, the document.title line is indented one more
                  // level after the VerifyHTMLScreenTags output.
                  if (titleTags.Count > 0)
                    indent = "\t";
                  titleFunction = titleFunction + indent + "\t\tdocument.title = (ScriptTagValues[GetKey(\"" + this.ParseAddExpressionTags(titleExpression).ToUpper() + "\")]);\n";
                  string expressionToRealTimeList = functionName + "$" + titleExpression;
                  titleFunction = titleFunction + "\t}\n\tAddExpressionToList('" + this.ParseAddExpressionTags(expressionToRealTimeList) + "');\n";
                  strInit += titleFunction;
                }
              }
              titleProcessed = true;
            }
            logicsScript += strInit;
            if (o is GSymbol expressionSymbol)
              expressionsScript += expressionSymbol.GetHTMLExpressions(webPath);
            else
              expressionsScript += o.HTMLExpressions;
            // Any object with reload code adds it to the single ReloadGraphicObjects function that
            // is built after the loop.
            if (!string.IsNullOrEmpty(o.HTMLReloadCode))
            {
              hasReloadCode = true;
              reloadCode += o.HTMLReloadCode;
            }
            // Any alarm with commentary turned on makes the page include the alarm commentary
            // dialog markup.
            if (o is GAlarm galarm && galarm.AlarmConfiguration != null && galarm.AlarmConfiguration.EnableCommentary != null && galarm.AlarmConfiguration.EnableCommentary.Value)
              hasAlarmCommentary = true;
            if (o is GNetControl gnetControl && gnetControl.ControlType != (Type) null)
            {
              string key = "NetControl_" + gnetControl.ControlType.Name;
              if (!registeredNetControlOperationGroup.ContainsKey(key))
                registeredNetControlOperationGroup.Add(key, gnetControl.HTMLScript);
            }
          }
          // Checks each browsable property that holds GBrushes for a gradient, either as the
          // selected brush or as a dynamic colour. A match logs one warning for the object and
          // exits the property loop.
          bool hasGradient = false;
          foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(o.GetType(), new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Where<PropertyDescriptor>(p => p.GetValue(o) is GBrushes))
          {
            foreach (GPropBrush gpropBrush in (property.GetValue(o) as GBrushes).Brushes.Values)
            {
              if (gpropBrush.SelectedBrush is GradientBrush)
              {
                hasGradient = true;
              }
              else if (gpropBrush.IsDynamic)
              {
                foreach (WPFHelpers.Controls.DynamicColorColumns dynamicColor in gpropBrush.DynamicColors)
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
              EditorReference editorReference = this.GetEditorReference();
              (editorReference as GraphicEditorReference).GraphicObjectName = o.Name.Text;
              Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(string.Format(StringTable.SaveHTML_GradientWarning, (object) o.Name.Text), this.FullNameDocument, (string) null, this.Path, editorReference));
              break;
            }
          }
          // These three fragments are gathered from every object, whatever branch it took. They
          // feed ScreenTagChanged and the language-changed function.
          languageCode += o.HTMLLanguageCode;
          screenTagChanged += o.HTMLScreenTagChanged;
          screenTagExpressions += o.HTMLScreenTagExpressions;
        }
        catch (Exception ex)
        {
          string message = string.Format(StringTable.HTMLFileObjectError, (object) this.FullNameDocument, (object) ex.Message, (object) o.Name.Text);
          EditorReference editorReference = this.GetEditorReference();
          (editorReference as GraphicEditorReference).GraphicObjectName = o.Name.Text;
          Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(message, this.FullNameDocument, (string) null, this.Path, ex, editorReference));
          throw;
        }
      }
      // If the document was marked with an error, the page reports it with LogPageError when the
      // DOM is ready. The flag is then reset so the next save starts clean.
      if (this.HasError)
      {
        logicsScript += "\n\t\t\t$(document).ready(function() {\n";
        logicsScript += "\t\t\t\tLogPageError();\n";
        logicsScript += "\t\t\t});\n";
        this.HasError = false;
      }
      this.ObserveCancellation(tokenSource);
      // Viewer tag references are rewritten only in the logics, expressions and reload code. Body
      // markup and head code are not touched.
      logicsScript = this.ReplaceViewerTagsReferences(logicsScript);
      expressionsScript = this.ReplaceViewerTagsReferences(expressionsScript);
      reloadCode = this.ReplaceViewerTagsReferences(reloadCode);
      // Tabs add their documents' load scripts only after all objects are done, so these run at
      // the end of the load handler.
      if (hasTabs)
      {
        foreach (object obj in tabObjects)
        {
          if (obj is GTab gtab)
          {
            this.ObserveCancellation(tokenSource);
            this.headObjectsToLoad += gtab.HeadObjectsToLoadFromDocs;
          }
        }
      }
      // InitIntervals starts one second after load. changingAngleByTag is true only while the
      // collected head-load scripts run.
      loadScript += "\t\t\t\tsetTimeout(InitIntervals, 1000);\n";
      loadScript += "\t\t\t\tchangingAngleByTag = true;\n";
      loadScript = loadScript + this.headObjectsToLoad + "\n\t\t\t\tchangingAngleByTag = false;\n";
      if (this.IsUserObject)
        loadScript += "\t\t\t\ttemplateLoaded = true;\n";
      loadScript += "\t\t\t});\n";
      // Closes the load handler, then adds the constructors so they run at parse time, before
      // load.
      loadScript = loadScript + this.headObjectsConstructors + "\n\t\t</script>";
      logicsScript += "\n\t\t$.Shortcuts.start();\n";
      // ScreenTagChanged(screenTag, tag) is defined only if some object added code for it. The
      // screen tag expressions are added with it.
      if (!string.IsNullOrEmpty(screenTagChanged))
      {
        logicsScript += "\n\t\tfunction ScreenTagChanged(screenTag, tag) {\n";
        logicsScript += screenTagChanged;
        logicsScript += "\t\t}\n";
        logicsScript = logicsScript + screenTagExpressions + "\n";
      }
      // For a document named "Main", this defines Main_LanguageChanged(). It is emitted only when
      // languages are enabled and some object added language code.
      if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(languageCode))
      {
        logicsScript = logicsScript + "\t\t\tfunction " + this.Name + "_LanguageChanged() {\n";
        logicsScript += languageCode;
        logicsScript += "\t\t\t}\n";
      }
      // Wraps the gathered reload code in ReloadGraphicObjects() and stores its name in
      // reloadMethodName.
      if (hasReloadCode)
        reloadCode = "\t\t\tfunction " + reloadMethodName + "() {\n" + reloadCode + "\t\t\t}\n\t\t\treloadMethodName = '" + reloadMethodName + "';";
      logicsScript += reloadCode;
      // For user objects, every screen tag with a compiled OnChange script gets a handler named
      // Expr_<Name>_<Tag>_OnTagChanged. For example, tag "Level" in "Pump" gives
      // Expr_Pump_Level_OnTagChanged. The load handler calls these functions before they appear in
      // the text; this works because JavaScript hoists function declarations.
      if (this.IsUserObject)
      {
        string initCalls = string.Empty;
        logicsScript += "\t$(window).load(function() {\n";
        foreach (ScreenTagItem screenTag in this.ScreenTags.Items)
        {
          if (screenTag.OnChangeScript != null && screenTag.OnChangeScript.LogicalUnit != null)
            logicsScript = logicsScript + "\t\tExpr_" + this.Name + "_" + screenTag.Name + "_OnTagChanged();\n";
        }
        logicsScript += "\t});\n";
        foreach (ScreenTagItem screenTag in this.ScreenTags.Items)
        {
          if (screenTag.OnChangeScript != null && screenTag.OnChangeScript.LogicalUnit != null)
          {
            string indent = "\t\t";
            string jsCode = this.GetJsCodeByFunctionName(this.GenerateCsToJsFunctionName(screenTag.OnChangeScript.FunctionName), false, null);
            // The JavaScript is post-processed only when a view element exists and has not been
            // disposed. Otherwise it is used as returned.
            if (this.viewElement != null && !this.viewElement.Disposed)
            {
              jsCode = this.viewElement.RemovePHIFunctionPolymorphism(jsCode);
              jsCode = this.viewElement.FixObjectCalls(jsCode, this.RegexObjects);
            }
            string functionName = "Expr_" + this.Name + "_" + screenTag.Name + "_OnTagChanged";
            string expression = this.ParseExpression("#" + screenTag.Name);
            string expressionToRealTimeList = functionName + "$" + expression;
            logicsScript = logicsScript + indent + "function " + functionName + "() {\n";
            // Each handler returns at once until the template has loaded and screenTagsLoaded is
            // true. It is registered with AddExpressionToList using the "name$expression" form and
            // true as the second argument.
            logicsScript = logicsScript + indent + "\tif (!templateLoaded || this.screenTagsLoaded == undefined || this.screenTagsLoaded == null || !this.screenTagsLoaded) {\n";
            logicsScript = logicsScript + indent + "\t\treturn;\n";
            logicsScript = logicsScript + indent + "\t}\n";
            logicsScript = logicsScript + indent + "\t" + jsCode + "\n";
            logicsScript = logicsScript + indent + "}\n";
            logicsScript = logicsScript + indent + "AddExpressionToList('" + this.ParseAddExpressionTags(expressionToRealTimeList) + "', true);\n";
            initCalls = initCalls + indent + functionName + "();\n";
          }
        }
        // RunInitOnTagChanged() calls every handler in order. It is emitted only if at least one
        // handler exists.
        if (!string.IsNullOrEmpty(initCalls))
        {
          string indent = "\t\t\t";
          string initFunction = indent + "function RunInitOnTagChanged() { \n";
          initFunction += initCalls;
          initFunction = initFunction + indent + "}\n";
          logicsScript += initFunction;
        }
      }
      // Closes the script element that logicsScript opened.
      expressionsScript += "\t\t</script>\n";
      // Defines J as an alias for jQuery. The "$" rewrite below depends on this alias.
      if (this.HandleTabsScripts)
        headIncludes += "\n\t\t<script>\n\t\t\tvar J = jQuery;\n\t\t</script>\n";
      this.ObserveCancellation(tokenSource);
      string loginForms = string.Empty;
      // The login and change-password dialogs are added only when the scripts open the login form
      // or call ShowEsignWindow. The [CLASS] placeholders are cleared at the end of this block.
      // Kiosk mode adds virtual-keyboard handlers to each input.
      if ((logicsScript + expressionsScript).Contains("$(\"#login-form\").dialog(\"open\")") || (logicsScript + expressionsScript).Contains("ShowEsignWindow"))
      {
        loginForms += "\t\t<style> .ui-dialog-titlebar .ui-button-icon-only { display: none; }</style>\n";
        loginForms = loginForms + "\t\t<div id=\"login-form\" title=\"" + StringTable.LoginDialog_Title + "\" style=\"overflow:visible; display:none; border-radius:0px;\">\n";
        loginForms += "\t\t\t<input id=\"domainUser\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<input id=\"domainPassword\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<input id=\"esignParams\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<input id=\"numberOfTries\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<input id=\"esignCallback\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<table border=\"0\" cellspacing=\"4\">\n";
        loginForms += "\t\t\t\t<tr>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\"><label for=\"login\" style=\"font-size:12px;\">" + StringTable.LoginDialog_Login + "</label></td>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"right\"><input id=\"login\" [CLASS] type=\"text\" name=\"login\" onchange=\"LoginVisibility()\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(login)\"" : "") + " style=\"text-indent:4px; width:206px; height:25px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t\t<tr>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\"><label for=\"password\" style=\"font-size:12px;\">" + StringTable.Password + ":</label></td>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"right\"><input id=\"password\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password)\"" : "") + " style=\"width:200px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t\t<tr id=\"trComment\">\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\"><label for=\"comment\" style=\"font-size:12px;\">" + StringTable.LoginDialog_Comment + "</label></td>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"right\"><input id=\"comment\" [CLASS] type=\"text\" name=\"comment\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(comment)\"" : "") + " style=\"text-indent:4px; width:206px; height:25px; font-size:12px; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t\t<tr id=\"domainRow\">\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\" colspan=\"2\"><input id=\"isDomain\" type=\"checkbox\" onclick=\"UserDomainVisibility()\" style=\"top:5px; margin-bottom:-5px; margin-left:0px;\"></input><label style=\"font-size:12px; margin-right:10px; margin-bottom:10px;\">" + StringTable.LoginDialog_Domain + "  </label>\n";
        loginForms = loginForms + "\t\t\t\t\t<select id=\"domain\" align=\"right\" disabled style=\"width:175px; height:25px; outline:none; align-items:Center; Text-align-last:Left; font-size:12px; border-radius:0px; border-color:darkgray;\"><option value=\"" + ProjectSettingsHandler.UsersDomain + "\">" + ProjectSettingsHandler.UsersDomain + "<option/></select></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t</table>\n\t\t</div>\n";
        loginForms = loginForms + "\t\t<div id=\"change-password-form\" title=\"" + StringTable.Expired_Password + "\" style=\"overflow:visible; display:none; border-radius:0px; white-space:nowrap\">\n";
        loginForms += "\t\t\t<input id=\"changePasswordUser\" type=\"hidden\" value=\"\"/>\n";
        loginForms += "\t\t\t<table border=\"0\" cellspacing=\"8\" style=\"margin-bottom:15px\">\n";
        loginForms += "\t\t\t\t<tr>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\"><label for=\"password1\" style=\"font-size:12px;\">" + StringTable.ChangePassword_NewPassword + "</label></td>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"right\"><input id=\"password1\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password1)\"" : "") + " style=\"width:203px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t\t<tr>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"left\"><label for=\"password2\" style=\"font-size:12px;\">" + StringTable.ConfirmPasswordLabel + "</label></td>\n";
        loginForms = loginForms + "\t\t\t\t\t<td align=\"right\"><input id=\"password2\" [CLASS] type=\"password\" name=\"password\" id=\"password\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(password2)\"" : "") + " style=\"width:203px; height:21px; font-size:12px; background-color:#FFFFFF; border-width:1px; border-color:darkgray; outline:none; overflow:hidden;\"/></td>\n";
        loginForms += "\t\t\t\t</tr>\n";
        loginForms += "\t\t\t</table>\n\t\t</div>\n";
        loginForms = loginForms.Replace("[CLASS]", "");
      }
      string alarmCommentaryForm = string.Empty;
      // The titlebar style rule is added here only when the login forms did not already add it.
      if (hasAlarmCommentary)
      {
        if (string.IsNullOrEmpty(loginForms))
          alarmCommentaryForm += "\t\t<style> .ui-dialog-titlebar .ui-button-icon-only { display: none; }</style>\n";
        alarmCommentaryForm = alarmCommentaryForm + "\t\t<div id=\"alarm-commentary-dialog\" title=\"" + StringTable.DisplayName_IAlarm_Commentary + "\" style=\"overflow:visible; display:none; border-radius:0px;\">\n";
        alarmCommentaryForm += "\t\t\t<input id=\"acCallback\" type=\"hidden\" value=\"\"/>\n";
        alarmCommentaryForm += "\t\t\t<table border=\"0\" cellspacing=\"4\">\n";
        alarmCommentaryForm += "\t\t\t\t<tr>\n";
        alarmCommentaryForm = alarmCommentaryForm + "\t\t\t\t\t<td align=\"left\" valign=\"top\"><label for=\"commentary\" style=\"font-size:12px;\">" + StringTable.DisplayName_IAlarm_Commentary + ":</label></td>\n";
        alarmCommentaryForm = alarmCommentaryForm + "\t\t\t\t\t<td align=\"right\"><textarea id=\"commentary\" [CLASS] type=\"text\" name=\"commentary\"" + (ProjectSettingsHandler.KioskMode ? " onmousedown=\"VirtualKeyboardToPopups(commentary)\"" : "") + " style =\"text-indent:4px; width:250px; height:42px; font-size:12px; word-wrap:break-word; background-color:#FFFFFF; border-color:darkgray; outline:none; overflow:hidden; resize:none;\"></textarea></td>\n";
        alarmCommentaryForm += "\t\t\t\t</tr>\n";
        alarmCommentaryForm += "\t\t\t</table>\n\t\t</div>\n";
      }
      // Closes Main_Window and the form. The dialogs, trend popups and the "Loading..."
      // permissions overlay follow, outside the form.
      this.bodyFormString += "\n\t\t\t</div>\n";
      this.bodyFormString = this.bodyFormString + "\t\t</form>\n" + loginForms + alarmCommentaryForm + trendPopups;
      this.bodyFormString += "\t\t\t<div id='div_without_permissions' style='background-color: Black; filter: alpha(opacity=60); opacity: 0.6; -moz-opacity: 0.8;'>\n";
      this.bodyFormString += "\t\t\t\t<label id='lblPermission' class='blockMessage'>Loading...</label>\n";
      this.bodyFormString += "\t\t\t</div>";
      body += this.bodyFormString;
      string popupBackground = "\n\t\t<div id=\"divBackgroundPopupOpened\" style=\"position: fixed; z-index: 999; height: 100%; width: 100%; top: 0; left:0; background-color: Black; filter: alpha(opacity=60); opacity: 0.6; -moz-opacity: 0.8;display:none\" />";
      // Joins all the regions in their final order. The includes and scripts come after the body
      // markup and the popup background div.
      html = html + headStart + titleTag + body + popupBackground + headIncludes + headCode + headDyn + loadScript + logicsScript + expressionsScript;
      html += "\n\t</body>\n</html>";
      // When tabs exist, each "$" that starts outside double quotes is changed to "J", counting
      // quotes from the start of its line. For example, "$("#x").show();" becomes
      // "J("#x").show();". Statements that contain "rgb.match" or "AddExpressionToList" are left
      // as they are, as is any "$" with no ";" after it. Single quotes are not counted.
      if (hasTabs)
      {
        for (int index = html.IndexOf("$"); index > 0 && index < html.Length; index = html.IndexOf("$", index + 1))
        {
          int lineStart = html.Substring(0, index).LastIndexOf("\n");
          int statementEnd = html.IndexOf(";", index);
          if (statementEnd >= 0)
          {
            string statement = html.Substring(lineStart, statementEnd - lineStart);
            if (!statement.Contains("rgb.match") && !statement.Contains("AddExpressionToList"))
            {
              bool outsideQuotes = false;
              char[] array = statement.ToCharArray(0, statement.IndexOf("$") + 1);
              int quoteCount = 0;
              foreach (char ch in array)
              {
                if (ch == '"')
                  ++quoteCount;
                else if (ch == '$' && quoteCount % 2 == 0)
                  outsideQuotes = true;
              }
              if (outsideQuotes)
              {
                StringBuilder stringBuilder = new StringBuilder(html);
                stringBuilder[index] = 'J';
                html = stringBuilder.ToString();
              }
            }
          }
        }
      }
      // Builds the iframe wrapper used when this page is shown inside a tab. Tab names are taken
      // from the config paths with "\" replaced by "-". Duplicates get "1" appended until they are
      // unique, so a repeated "A-B" becomes "A-B1".
      if (parentTab != null)
      {
        List<string> tabNames = new List<string>();
        foreach (GTabItem columnsField in parentTab.TabConfig.ColumnsFields)
        {
          string tabName = columnsField.Path.Replace("\\", "-");
          while (tabNames.Contains(tabName))
            tabName += "1";
          tabNames.Add(tabName);
        }
        double tabWidth = 0.0;
        double tabHeight = 0.0;
        // With no tab format, the header size stays 0 × 0. Stored tab sizes take priority:
        // vertical orientation (index 1) uses the first entry, and any other orientation uses the
        // largest. Width then gets 14 extra pixels.
        if (parentTab.Format != null)
        {
          System.Drawing.Font font = new System.Drawing.Font(parentTab.Format.Family, (float) parentTab.Format.Size, System.Drawing.GraphicsUnit.Point);
          System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
          if (parentTab.TabSizes != null && parentTab.TabSizes.Count > 0)
          {
            if (parentTab.Orientation != null && parentTab.Orientation.SelectedIndex == 1)
            {
              tabWidth = parentTab.TabSizes[0].Item1;
              tabHeight = parentTab.TabSizes[0].Item2;
            }
            else
            {
              tabWidth = parentTab.TabSizes.Max<ValueTuple<double, double>>(v => v.Item1);
              tabHeight = parentTab.TabSizes.Max<ValueTuple<double, double>>(v => v.Item2);
            }
            tabWidth = Math.Round(tabWidth) + 14.0;
          }
          else
          {
            // Without stored sizes, each tab name is measured with GDI+ in the tab font, and the
            // widest and tallest results are kept. The width gets 10 px of padding and the height
            // gets 6 px.
            foreach (string tabName in tabNames)
            {
              System.Drawing.SizeF sizeF = graphics.MeasureString(tabName, font);
              if ((double) sizeF.Width > tabWidth)
                tabWidth = (double) sizeF.Width;
              if ((double) sizeF.Height > tabHeight)
                tabHeight = (double) sizeF.Height;
            }
            tabWidth = Math.Round(tabWidth) + 10.0;
            tabHeight = Math.Round(tabHeight) + 6.0;
          }
        }
        // Orientation 0 puts headers along the top, so their height is taken from the content
        // area. Other orientations take the header width instead. For example, an 800 × 600 tab
        // with 30 px headers leaves 800 × 570.
        double contentWidth = parentTab.Orientation.SelectedIndex == 0 ? parentTab.Size._Width : parentTab.Size._Width - tabWidth;
        double contentHeight = parentTab.Orientation.SelectedIndex == 0 ? parentTab.Size._Height - tabHeight : parentTab.Size._Height;
        // The frame shrinks to the content area only in a direction where that scroll is off. In
        // the 800 × 570 example, a 1000 × 500 window gives a frame of 800 × 500.
        double frameHeight = !parentTab.VerticalScroll.Value && this.windowSize._Height > contentHeight ? contentHeight : this.windowSize._Height;
        double frameWidth = !parentTab.HorizontalScroll.Value && this.windowSize._Width > contentWidth ? contentWidth : this.windowSize._Width;
        // The frame is centred horizontally. It is centred vertically unless the orientation is 0,
        // where it sits at the top. Offsets are never negative, and the frame is at least 1 × 1.
        double top = parentTab.Orientation != null && parentTab.Orientation.SelectedIndex == 0 ? 0.0 : contentHeight / 2.0 - frameHeight / 2.0;
        double left = contentWidth / 2.0 - frameWidth / 2.0;
        top = Math.Max(top, 0.0);
        left = Math.Max(left, 0.0);
        frameWidth = Math.Max(frameWidth, 1.0);
        frameHeight = Math.Max(frameHeight, 1.0);
        string tabDocName = Paths.GetDocumentFullNameFromPath(this.Path, this.Editor.Path, this.Editor.Extention).Replace("\\", "/");
        // The iframe id is "tab" plus the document name with its slashes removed. The src is set
        // by script from apiLocation, so it resolves against the API folder at runtime.
        string tabId = tabDocName.Replace("/", "");
        tabHtml = "<html>\n";
        tabHtml += "\t<body>\n";
        tabHtml += $"\t\t<iframe id='tab{tabId}' src='' onclose='' style='position:absolute; top: {top}px; left: {left}px; width: {frameWidth}px; height: {frameHeight}px;' seamless='seamless' frameBorder='0'></iframe>\n";
        tabHtml += "\t</body>\n";
        tabHtml += $"\t\t<script>document.getElementById('tab{tabId}').setAttribute('src', apiLocation + '{tabDocName}.html');</script>\n";
        tabHtml += "</html>";
      }
      this.ObserveCancellation(tokenSource);
      // Runs ReplaceScriptTag on the finished page for each combo box and list box, by object
      // name.
      foreach (IGraphicObject igraphicObject in this.Items)
      {
        if (igraphicObject is GComboBox || igraphicObject is GListBox)
          html = this.ReplaceScriptTag(html, igraphicObject.Name.Text);
      }
      // The main page is always written. The tab wrapper is written only when a parent tab
      // produced one, as a sibling file ending in "__tab__.html".
      this.WriteHTMLFile(html, htmlFilePath + ".html", projectId, webPath);
      if (!string.IsNullOrEmpty(tabHtml))
        this.WriteHTMLFile(tabHtml, htmlFilePath + "__tab__.html", projectId, webPath);
      this.ObserveCancellation(tokenSource);
      // Both C#-to-JS object sets are disposed and set to null. The next save rebuilds them
      // through UpdateCsToJsStructure.
      if (this.csToJsObjects != null)
      {
        this.csToJsObjects.Dispose();
        this.csToJsObjects = null;
      }
      if (this.csToJsColumnObjects != null)
      {
        this.csToJsColumnObjects.Dispose();
        this.csToJsColumnObjects = null;
      }
      this.WriteLanguageScript(webPath);
      // The net control scripts are written from the per-type script map built in the object loop.
      this.WriteNetControlScript(webPath, registeredNetControlOperationGroup);
      ProjectSettingsHandler.SaveConfigJs(webPath);
      }
      finally
      {
        // Restores the value saved before the try. Because this runs in a finally block, a nested
        // template save inside a running save puts the flag back to true, not false.
        GEditor.IsGeneratingHTML = wasGeneratingHTML;
      }
    }
  }
}
#nullable restore
