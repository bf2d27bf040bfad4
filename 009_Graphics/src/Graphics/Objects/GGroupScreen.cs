/*
 * Generates the browser-side script for a group screen, an iframe with the id Name.Text + "Frame"
 * that shows another graphic inside this page. HTMLHeadCode writes one script block. It fills a
 * Sizes table with each listed screen's window width and height, and it defines SetScreen and
 * ClearScreen. HTMLLogics writes the page-ready code, which calls SetScreen to load the initial
 * screen. It can also set a tooltip and keep the embedded page's scrollbars set. Both getters
 * share the screens list and the selectedScreen expression held by the object.
 */
#nullable enable

using ConfigSuite;
using Kernel.Helpers;
using Kernel.Tag;
using System;

namespace Graphics.Objects;

public partial class GGroupScreen : AbstractGObjectWithoutAction, ICloneable
{
    /// <summary>
    ///     Gets the HTML code for this object to be executed after page init.
    /// </summary>
    public override string HTMLLogics
    {
        get
        {
            var html = string.Empty;
            // The helper functions are prefixed with Name.Text, so that several group screens on
            // one page each get their own copies.
            if (HorizontalScroll.Value || VerticalScroll.Value)
            {
                // A true flag gives "auto" and a false one "hidden"; for example, horizontal
                // scrolling alone yields overflowX auto and overflowY hidden.
                var overflowX = HorizontalScroll.Value ? "auto" : "hidden";
                var overflowY = VerticalScroll.Value ? "auto" : "hidden";

                // hideScreenScroll returns false while the iframe body is still null, so
                // tryHideScreenScroll reschedules itself every 50 ms until the body exists and the
                // styles are applied.
                html += "\t\tsetTimeout(" + Name.Text + "tryHideScreenScroll, 50);\n";
                html += "\t\tfunction " + Name.Text + "tryHideScreenScroll()\n";
                html += "\t\t{\n";
                html += "\t\t\tvar canFinalize = " + Name.Text + "hideScreenScroll();\n";
                html += "\t\t\tif(!canFinalize)\n";
                html += "\t\t\t{\n";
                html += "\t\t\t\tsetTimeout(" + Name.Text + "tryHideScreenScroll, 50);\n";
                html += "\t\t\t}\n";
                html += "\t\t}\n";
                html += "\t\tfunction " + Name.Text + "hideScreenScroll(){\n";
                html += "\t\t\tif($('#" + Name.Text + "Frame')[0].contentDocument.body != null)\n";
                html += "\t\t\t{\n";
                html += "\t\t\t\t$('#" + Name.Text + "Frame')[0].contentDocument.body.style.overflowX = '" +
                        overflowX + "';\n";
                html += "\t\t\t\t$('#" + Name.Text + "Frame')[0].contentDocument.body.style.overflowY = '" +
                        overflowY + "';\n";
                html += "\t\t\t\treturn true;\n";
                html += "\t\t\t}\n";
                html += "\t\t\treturn false;\n";
                html += "\t\t}\n";
            }

            var screen = InitialScreenList.SelectedValue;
            // Index 0 means no initial screen; any other choice turns backslashes into slashes and
            // appends ".html", so "Main\Pump" becomes "Main/Pump.html".
            if (InitialScreenList.SelectedIndex == 0)
            {
                screen = "";
            }
            else
            {
                screen = screen.Replace("\\", "/") + ".html";
            }

            html += "\t\t$(document).ready(function() {\n";
            html += "\t\t\t$(function()\n";
            html += "\t\t\t{\n";

            if (string.IsNullOrEmpty(Tooltip.Expression) == false)
            {
                string tempTooltip;
                // The tooltip goes through ParentDocument.Parse only when it has a logical
                // expression without errors; otherwise the raw text is used.
                if (Tooltip.LogicalExpr != null && !Tooltip.HasError)
                {
                    tempTooltip = ParentDocument.Parse(Tooltip.Expression, out _, false, false).TrimEnd('\n');
                }
                else
                {
                    tempTooltip = Tooltip.Expression;
                }

                // Backslashes are escaped before quotes; in the reverse order, the backslashes
                // added for quotes would be doubled again.
                tempTooltip = tempTooltip.Replace("\\", "\\\\").Replace("\"", "\\\"");

                // The title is set again on every iframe load, because each new page brings a new
                // body.
                html += "\t\t\t\tvar oWindow = $(\"#" + Name.Text + "Frame\")[0].contentWindow";
                html += "\r\n\t\t\t\t$('#" + Name.Text + "Frame').on(\"load\", function () {";
                html += "\r\n\t\t\t\t\toWindow.document.body.title = \"" + tempTooltip + "\";";
                html += "\r\n\t\t\t\t});";
            }

            if (string.IsNullOrEmpty(screen) == false)
            {
                // SetScreen gets the path prefixed with WebRelativePath and empty screen tags,
                // while SetInitialScreen gets the selected value with slashes and without ".html".
                html += "\r\n\t\t\t\tSetScreen('" + Name.Text + "', '" + ParentDocument.WebRelativePath + screen +
                        "', '');\n";
                html += "\t\t\t\t" + Name.Text + ".SetInitialScreen('" +
                        InitialScreenList.SelectedValue.Replace("\\", "/") + "');\n";
            }

            if (HorizontalScroll.Value || VerticalScroll.Value)
            {
                // Every 100 ms this checks the NeedToUpdateScroll flag on the Name.Text object,
                // reruns the overflow routine once and clears the flag.
                html += "\t\t\t\tsetInterval(function(){\n";
                html += "\t\t\t\t\tif(" + Name.Text + ".NeedToUpdateScroll)\n";
                html += "\t\t\t\t\t{\n";
                html += "\t\t\t\t\t\tsetTimeout(" + Name.Text + "tryHideScreenScroll, 50);\n";
                html += "\t\t\t\t\t\t" + Name.Text + ".NeedToUpdateScroll = false;\n";
                html += "\t\t\t\t\t}\n";
                html += "\t\t\t\t}, 100);\n";
            }

            html += "\t\t\t})\n";
            html += "\t\t});\n";

            return html;
        }
    }

    public override string HTMLHeadCode
    {
        get
        {
            // relativePath leads from the document's path to Paths.GraphicsPath and forms the
            // start of each Sizes key.
            var uri = new Uri(Paths.GraphicsPath);
            var relativePath = new Uri(ParentDocument.Path).MakeRelativeUri(uri);

            var html = "<script>\n\t\t\tvar Sizes = new Object();";

            // The screen list is loaded on first use and reused on later calls.
            if (screens == null)
            {
                LoadScreensExpression();
            }

            foreach (var screen in screens)
            {
                try
                {
                    // A screen that does not load as a GDocument is skipped; if loading throws,
                    // the error is logged and the loop goes on, so only that screen's Sizes entry
                    // is missing.
                    var graphic = new GEditor().CreateDocument(screen) as GDocument;

                    if (graphic != null)
                    {
                        // The key is built from relativePath, the screen name and ".html", with
                        // backslashes turned to slashes, "../" removed and the result upper-cased;
                        // for example "../Graphics/" plus "Main\Pump" gives
                        // "GRAPHICS/MAIN/PUMP.HTML", which the script prefixes with the
                        // upper-cased apiLocation.
                        html += string.Format(
                            "\n\t\t\tSizes[apiLocation.toUpperCase() + '{0}'] = [{1}, {2}];",
                            (relativePath.OriginalString + screen + ".html").Replace("\\", "/").Replace("../", "")
                            .ToUpper(), graphic.WindowSize._Width, graphic.WindowSize._Height);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                }
            }

            var groupFunction = "";

            // With a bound selectedScreen expression, SetScreen also writes the newly chosen
            // graphic back to that tag.
            if (selectedScreen != null && selectedScreen.LogicalExpr != null)
            {
                var tagName = selectedScreen.Expression;
                var tag = TagManager.GetITag(tagName);

                if (tag != null)
                {
                    tagName = tag.Name.ValueString;
                    // A resolved tag name containing '/' keeps only its second segment, so
                    // "Area/Screen" becomes "Screen".
                    if (tagName.Contains('/'))
                    {
                        tagName = tagName.Split('/')[1];
                    }
                }

                // The expression is wrapped in an assignment for the parser; afterwards the text
                // after the first '=' is kept and the trailing semicolon removed, which leaves
                // only the script expression.
                var expression = "var a = " + selectedScreen.Expression + ";";
                expression = ParentDocument
                    .ParseWithScreenTagCalls(expression, out var parseOutput, out _, false, false, true)
                    .TrimEnd('\n');

                // The write-back block is emitted only when the parser reports non-empty output.
                if (parseOutput != "")
                {
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(';');

                    groupFunction += "\n";
                    groupFunction += "\t\t\t\t\tif (obj == '" + Name.Text + "') {\n";
                    groupFunction += "\t\t\t\t\t\tlet tagValue = " + expression + ";\n";
                    groupFunction += "\t\t\t\t\t\tlet currentGraphic = graphicName.replaceAll('/', '\\\\');\n";
                    // The tag value is compared with the graphic name in backslash form, and the
                    // tag is written only when the two differ.
                    groupFunction += "\t\t\t\t\t\tif (tagValue !== currentGraphic)\n";
                    groupFunction += "\t\t\t\t\t\t\tDirectWriteTag(\"" + tagName + "\", 0, currentGraphic);\n";
                    groupFunction += "\t\t\t\t\t}\n";
                }
            }

            // SetScreen normalises the separators in href and derives graphicName by removing
            // ".html" and the apiLocation prefix. It returns early when the frame already shows
            // href. If canOpenGraphic refuses, it shows a permission message in the frame and
            // stops its timers. Otherwise it loads href, stores the screen tags in a cookie, and
            // on load pairs the pipe-separated screens in field 1 with the tags in field 2 by
            // index.
            html += @"
                function SetScreen(obj, href, screenTags) {
                    if (href != undefined)
						href = href.replace(/(\\\\|\/\/|\\)/g, folderSeparator);
                    let graphicName = href;
                    if (graphicName.endsWith('.html'))
                        graphicName = graphicName.slice(0, -5);
                    if (apiLocation && graphicName.startsWith(apiLocation))
                        graphicName = graphicName.slice(apiLocation.length);
                    " + groupFunction + @"
                    let screenObject = $('#' + obj + 'Frame'); 
                    if (screenObject.attr('src') === href) return;

                    let screenWindow = screenObject[0].contentWindow;
                    let screenDocument = screenWindow.document;
                    let canOpen = canOpenGraphic(graphicName, true);
                    if (canOpen !== undefined && !canOpen) {
                        screenDocument.body.innerHTML = document.getElementById('css-default').outerHTML;
                        screenDocument.body.innerHTML += '<div id=""div_without_permissions"" style=""background-color: black; color: #555555; opacity: 0.8;""><label class=""blockMessage"">The current user doesn&apos;t have permission to access this page.</label></div>';
                        screenDocument.body.style = 'justify-content: center; display: flex; align-items: center;';
                        screenObject.show();
                        screenWindow.connectionStatus = ConnectionStatus.Failed;
                        if (screenWindow.stopRuntimeUpdateTimers) screenWindow.stopRuntimeUpdateTimers();
                        return;
                    }

                    screenObject.show();
				    screenObject.attr('src', href);
					screenWindow.document.cookie = 'initialScreenTag=;expires=Thu, 01 Jan 1970 00:00:01 GMT';
					screenWindow.document.cookie = 'initialScreenTag=' + screenTags;
                    screenWindow.onload = function() {
                        var arr = screenTags.split(screenTagSeparator);
                        if (arr !== undefined && arr !== null && arr.length > 0)
                        {
                            var arrScreen = arr[1].toString().split('|');
                            var arrTags = arr[2].toString().split('|');
                            for (i = 0; i < arrTags.length; i++)
                            {
                                var screenTag = arrScreen[i];
                                var tagName = arrTags[i];
                                screenWindow['SetScreenTag'](screenTag, tagName, true, false);
                            }
                        }
                    };
                }

                function ClearScreen(obj) {
                    let screenObject = $('#' + obj +'Frame');
				    screenObject.hide();
			    }";
            // Closes the script block opened at the start of this getter.
            html += "\n\t\t\t</script>\n";

            return html;
        }
    }
}
