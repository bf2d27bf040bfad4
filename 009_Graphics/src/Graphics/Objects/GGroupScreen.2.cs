/*
 * Generates the HTML and JavaScript for a screen-group object, an iframe named after the object
 * that shows another graphic screen. HTMLHeadCode emits one head script per page. It fills a Sizes
 * table with each known screen's window size and defines SetScreen and ClearScreen, which switch
 * or hide the frame. HTMLLogics emits per-object code that loads the initial screen through
 * SetScreen, sets the tooltip, and applies the scroll settings to the loaded page. The logic code
 * relies on SetScreen, so the page must include the head script for it to run.
 */
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    public partial class GGroupScreen : AbstractGObjectWithoutAction, ICloneable
    {
        #region Methods

        /// <summary>
        /// Builds the script text step by step. The scroll helpers come first, and everything else
        /// runs inside a jQuery ready callback.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string code = string.Empty;

                #region Scrolls

                // Each axis maps to the CSS overflow value that is written later into the framed
                // page's body.
                string scrollX = HorizontalScroll.Value ? "auto" : "hidden";
                string scrollY = VerticalScroll.Value ? "auto" : "hidden";

                // The framed body can be null until its document loads. The emitted helper
                // therefore retries every 50 ms until hideScreenScroll finds a body and returns
                // true.
                if (HorizontalScroll.Value || VerticalScroll.Value)
                {
                    code += $"\t\tsetTimeout({Name.Text}tryHideScreenScroll, 50);\n";

                    code += $"\t\tfunction {Name.Text}tryHideScreenScroll()\n";
                    code += "\t\t{\n";

                    code += $"\t\t\tvar canFinalize = {Name.Text}hideScreenScroll();\n";

                    code += "\t\t\tif(!canFinalize)\n";
                    code += "\t\t\t{\n";

                    code += $"\t\t\t\tsetTimeout({Name.Text}tryHideScreenScroll, 50);\n";
                    code += "\t\t\t}\n";

                    code += "\t\t}\n";

                    // Returns false while the iframe body is not available yet, which makes
                    // tryHideScreenScroll schedule another attempt.
                    code += $"\t\tfunction {Name.Text}hideScreenScroll(){{\n";
                    code += $"\t\t\tif($('#{Name.Text}Frame')[0].contentDocument.body != null)\n";
                    code += "\t\t\t{\n";
                    code += $"\t\t\t\t$('#{Name.Text}Frame')[0].contentDocument.body.style.overflowX = '{scrollX}';\n";
                    code += $"\t\t\t\t$('#{Name.Text}Frame')[0].contentDocument.body.style.overflowY = '{scrollY}';\n";
                    code += "\t\t\t\treturn true;\n";
                    code += "\t\t\t}\n";

                    code += "\t\t\treturn false;\n";
                    code += "\t\t}\n";
                }

                #endregion

                string selected = InitialScreenList.SelectedValue;
                // Index 0 of the list means no initial screen. The empty string then suppresses
                // the SetScreen call below.
                if (InitialScreenList.SelectedIndex == 0)
                {
                    selected = "";
                }
                else
                {
                    // For example, a value "Area\Main" becomes "Area/Main.html".
                    selected = selected.Replace("\\", "/") + ".html";
                }

                code += "\t\t$(document).ready(function() {\n";
                code += "\t\t\t$(function()\n";
                code += "\t\t\t{\n";

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // Only a tooltip with a parsed logical expression and no error is turned into
                    // script through ParentDocument.Parse. Otherwise the raw expression text is
                    // used as it is.
                    string tooltip = Tooltip.LogicalExpr != null && !Tooltip.HasError ? ParentDocument.Parse(Tooltip.Expression, out _, false, false).TrimEnd(new char[] { '\n' }) : Tooltip.Expression;
                    // Escapes backslashes and double quotes so the tooltip fits inside the
                    // double-quoted JavaScript string below.
                    tooltip = tooltip.Replace("\\", "\\\\").Replace("\"", "\\\"");

                    // The title is set on each frame load event, because loading a new screen
                    // replaces the frame's body.
                    code += "\t\t\t\tvar oWindow = $(\"#" + Name.Text + "Frame\")[0].contentWindow";
                    code += "\r\n\t\t\t\t$('#" + Name.Text + "Frame').on(\"load\", function () {";
                    code += "\r\n\t\t\t\t\toWindow.document.body.title = \"" + tooltip + "\";";
                    code += "\r\n\t\t\t\t});";
                }

                // ParentDocument.WebRelativePath is prefixed to the page file name to build the
                // frame URL.
                if (!string.IsNullOrEmpty(selected))
                {
                    code += "\r\n\t\t\t\tSetScreen('" + Name.Text + "', '" + ParentDocument.WebRelativePath + selected + "', '');\n";
                    // This call passes the selected value with forward slashes but without the
                    // ".html" suffix that SetScreen received.
                    code += "\t\t\t\t" + Name.Text + ".SetInitialScreen('" + InitialScreenList.SelectedValue.Replace("\\", "/") + "');\n";
                }

                if (HorizontalScroll.Value || VerticalScroll.Value)
                {
                    // Every 100 ms the emitted code checks the object's NeedToUpdateScroll flag.
                    // When the flag is set, it reapplies the overflow styles and clears the flag.
                    code += "\t\t\t\tsetInterval(function(){\n";
                    code += $"\t\t\t\t\tif({Name.Text}.NeedToUpdateScroll)\n";
                    code += "\t\t\t\t\t{\n";
                    code += $"\t\t\t\t\t\tsetTimeout({Name.Text}tryHideScreenScroll, 50);\n";
                    code += $"\t\t\t\t\t\t{Name.Text}.NeedToUpdateScroll = false;\n";
                    code += "\t\t\t\t\t}\n";
                    code += "\t\t\t\t}, 100);\n";
                }

                code += "\t\t\t})\n";
                code += "\t\t});\n";

                return code;
            }
        }

        public override string HTMLHeadCode
        {
            get
            {
                // The relative URI from the document to the graphics folder is used to build the
                // keys of the Sizes table.
                Uri gp = new Uri(Paths.GraphicsPath);
                Uri pp = new Uri(ParentDocument.Path);
                Uri relative = pp.MakeRelativeUri(gp);

                string code = "<script>\n\t\t\tvar Sizes = new Object();";

                // The screen list is loaded lazily on first use.
                if (screens == null)
                    LoadScreensExpression();

                foreach (string screen in screens)
                {
                    try
                    {
                        // Each screen is loaded as a document only to read its window size. A
                        // screen that fails to load is logged and skipped, so the other screens
                        // still get entries.
                        GDocument document = new GEditor().CreateDocument(screen) as GDocument;
                        if (document != null)
                        {
                            // Keys are upper-cased and have every "../" removed. For example,
                            // "Graphics/" plus "Sub\Main" gives "GRAPHICS/SUB/MAIN.HTML", which is
                            // then prefixed at runtime with apiLocation.toUpperCase().
                            code += string.Format("\n\t\t\tSizes[apiLocation.toUpperCase() + '{0}'] = [{1}, {2}];", ((relative.OriginalString + screen).Replace("\\", "/") + ".html").Replace("../", "").ToUpper(), document.WindowSize._Width, document.WindowSize._Height);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, exc);
                    }
                }

                string tagCode = "";

                // Tag-driven screens only: the code below lets SetScreen write the shown graphic
                // back to the tag that selects it.
                if (this.selectedScreen != null && this.selectedScreen.LogicalExpr != null)
                {
                    #region From Tag

                    string tag = this.selectedScreen.Expression;
                    ITag tagObject = TagManager.GetITag(tag);
                    if (tagObject != null)
                    {
                        tag = tagObject.Name.ValueString;
                        // For a name such as "a/b", only the segment after the first slash, "b",
                        // is used as the tag name.
                        if (tag.Contains('/'))
                            tag = tag.Split('/')[1];
                    }

                    // Wrapping the expression in an assignment lets the parser translate it. The
                    // right-hand side is then cut back out below.
                    string tagScreensOnlyCode = "var a = " + this.selectedScreen.Expression + ";";
                    {
                        List<string> urlCalls;
                        tagScreensOnlyCode = ParentDocument.ParseWithScreenTagCalls(tagScreensOnlyCode, out string unparsedExpr, out urlCalls, false, false, true).TrimEnd(new char[] { '\n' });

                        if (unparsedExpr != "")
                        {
                            // Keeps the text after the first '=' and strips trailing semicolons.
                            // For example, "var a = f(x);" gives "f(x)".
                            tagScreensOnlyCode = tagScreensOnlyCode.Substring(tagScreensOnlyCode.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                            tagCode += "\n";
                            tagCode += $"\t\t\t\t\tif (obj == '{Name.Text}') {{\n";
                            tagCode += $"\t\t\t\t\t\tlet tagValue = {tagScreensOnlyCode};\n";
                            // Graphic names are compared in backslash form, so forward slashes are
                            // converted before the comparison with the tag value.
                            tagCode += $"\t\t\t\t\t\tlet currentGraphic = graphicName.replaceAll('/', '\\\\');\n";
                            tagCode += $"\t\t\t\t\t\tif (tagValue !== currentGraphic)\n";
                            tagCode += $"\t\t\t\t\t\t\tDirectWriteTag(\"{tag}\", 0, currentGraphic);\n";
                            tagCode += $"\t\t\t\t\t}}\n";
                        }
                    }

                    #endregion
                }

                // SetScreen normalizes separators in href, then derives graphicName by removing a
                // trailing ".html" and a leading apiLocation.
                code += "\r\n                function SetScreen(obj, href, screenTags) {\r\n                    if (href != undefined)\r\n\t\t\t\t\t\thref = href.replace(/(\\\\\\\\|\\/\\/|\\\\)/g, folderSeparator);\r\n                    let graphicName = href;\r\n                    if (graphicName.endsWith('.html'))\r\n                        graphicName = graphicName.slice(0, -5);\r\n                    if (apiLocation && graphicName.startsWith(apiLocation))\r\n                        graphicName = graphicName.slice(apiLocation.length);\r\n                    ";
                // The tag write-back is spliced in here because it uses obj and graphicName, which
                // are defined only after that point.
                code += tagCode;
                // SetScreen returns early when the frame already shows href. When canOpenGraphic
                // denies access, it shows a message instead and stops the frame's timers.
                // Otherwise it loads href, resets the initialScreenTag cookie, and on load applies
                // the screen-tag pairs from elements 1 and 2 of screenTags.
                code += "\r\n                    let screenObject = $('#' + obj + 'Frame'); \r\n                    if (screenObject.attr('src') === href) return;\r\n\r\n                    let screenWindow = screenObject[0].contentWindow;\r\n                    let screenDocument = screenWindow.document;\r\n                    let canOpen = canOpenGraphic(graphicName, true);\r\n                    if (canOpen !== undefined && !canOpen) {\r\n                        screenDocument.body.innerHTML = document.getElementById('css-default').outerHTML;\r\n                        screenDocument.body.innerHTML += '<div id=\"div_without_permissions\" style=\"background-color: black; color: #555555; opacity: 0.8;\"><label class=\"blockMessage\">The current user doesn&apos;t have permission to access this page.</label></div>';\r\n                        screenDocument.body.style = 'justify-content: center; display: flex; align-items: center;';\r\n                        screenObject.show();\r\n                        screenWindow.connectionStatus = ConnectionStatus.Failed;\r\n                        if (screenWindow.stopRuntimeUpdateTimers) screenWindow.stopRuntimeUpdateTimers();\r\n                        return;\r\n                    }\r\n\r\n                    screenObject.show();\r\n\t\t\t\t    screenObject.attr('src', href);\r\n\t\t\t\t\tscreenWindow.document.cookie = 'initialScreenTag=;expires=Thu, 01 Jan 1970 00:00:01 GMT';\r\n\t\t\t\t\tscreenWindow.document.cookie = 'initialScreenTag=' + screenTags;\r\n                    screenWindow.onload = function() {\r\n                        var arr = screenTags.split(screenTagSeparator);\r\n                        if (arr !== undefined && arr !== null && arr.length > 0)\r\n                        {\r\n                            var arrScreen = arr[1].toString().split('|');\r\n                            var arrTags = arr[2].toString().split('|');\r\n                            for (i = 0; i < arrTags.length; i++)\r\n                            {\r\n                                var screenTag = arrScreen[i];\r\n                                var tagName = arrTags[i];\r\n                                screenWindow['SetScreenTag'](screenTag, tagName, true, false);\r\n                            }\r\n                        }\r\n                    };\r\n                }\r\n\r\n                function ClearScreen(obj) {\r\n                    let screenObject = $('#' + obj +'Frame');\r\n\t\t\t\t    screenObject.hide();\r\n\t\t\t    }";

                // Closes the script element that was opened at the start of the head code.
                code += "\n\t\t\t</script>\n";

                return code;
            }
        }

        #endregion
    }
}
