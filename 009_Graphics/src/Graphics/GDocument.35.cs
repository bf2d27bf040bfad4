/*
 * Turns one graphic element into lines of JavaScript source that declare a script-side object for
 * it, configure it, and register it with the page. The method works in two passes over the
 * element's type. The first pass builds the constructor argument list; the second picks the
 * declaration statement and any setup calls that follow it. Groups and user objects recurse, so
 * each child's declaration appears before the parent's list that names it. Every element except
 * the view element also adds its name, under a type key, to the propertyValues dictionary, which
 * keeps its contents from one call to the next, and is pushed onto Window.listObjects; the Window
 * variable itself is declared only by the view element's branch.
 */
using Editors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Kernel.Tag;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Returns the concatenated script text, with every emitted line indented by three tabs and
        /// ending in a newline. The element name is used unchanged both as a JavaScript identifier
        /// and inside quoted literals.
        /// </summary>
        private string BuildScript(IGraphicObject igraphic)
        {
            string content = "";
            string indent = "\t\t\t";

            // The view element produces only the Window declaration. It returns before the
            // registration steps, so it never enters propertyValues and is not pushed onto the
            // object list.
            if (igraphic is GViewElement)
            {
                content += indent + string.Format("var {0} = new {1}();\n", "Window", "IGWindow");
                return content;
            }

            // The first constructor argument is always the element name as a single-quoted
            // literal, so an element named Tank1 starts with 'Tank1'. Each branch below appends
            // its own comma-separated values.
            string args = "'" + igraphic.Name.Text + "'";

            if (igraphic is GCheckBox)
            {
                // Boolean ToString gives "True" or "False", and ToLower turns that into a
                // JavaScript literal, so a three-state box adds ",true".
                args += "," + ((GCheckBox)igraphic).IsThreeState.Value.ToString().ToLower();
            }
            else if (igraphic is AbstractGObjectWithPoints || igraphic is GRectangle || igraphic is GEllipse)
            {
                // Point-based shapes, rectangles and ellipses are all read through the rotatable
                // base, and each passes translate, rotation centre and angle as three quoted HTML
                // strings.
                AbstractGObjectWithActionRotatable rotatable = (AbstractGObjectWithActionRotatable)igraphic;
                args += ",'" + rotatable.GetTranslateHTML() + "','" + rotatable.GetRotationCenterHTML() + "','" + rotatable.GetAngleHTML() + "'";

                // Rectangles stop after the transform strings. The other two kinds also pass Left
                // and Top in invariant culture, so 12.5 is written as 12.5 and not 12,5, which
                // would split into two JavaScript arguments.
                if (!(igraphic is GRectangle))
                {
                    args += "," + igraphic.Location._Left.ToString(CultureInfo.InvariantCulture) + "," + igraphic.Location._Top.ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (igraphic is GTab)
            {
                // Tab items become an array of 'path;enabled;visible' strings, for example
                // ['Page1;true;false','Page2;true;true']. The comma goes only before items after
                // the first, and an empty collection yields [].
                args += ",[";
                int tabIndex = 0;
                foreach (GTabItem col in ((GTab)igraphic).TabConfig.ColumnsFields)
                {
                    string enabled = col.IsEnabled.ExpressionBool ? "true" : "false";
                    string visible = col.IsVisible.ExpressionBool ? "true" : "false";
                    string tabItem = "'" + col.Path + ";" + enabled + ";" + visible + "'";
                    args += (tabIndex != 0) ? "," + tabItem : tabItem;
                    tabIndex++;
                }
                args += "]";
            }
            else if (igraphic is GGrouping)
            {
                // The recursive call adds each child's full declaration to content before the
                // group's own line, so the bare identifiers in this array already refer to
                // declared variables. The array is followed by ", true".
                args += ",[";
                int childIndex = 0;
                foreach (IGraphicObject element in ((GGrouping)igraphic).Children)
                {
                    content += BuildScript(element);
                    args += (childIndex != 0) ? "," + element.Name.Text : element.Name.Text;
                    childIndex++;
                }
                args += "], true";
            }
            else if (igraphic is MultiTagViewer)
            {
                // No comma is added here, so the parameter text returned for the viewer has to
                // begin with its own separator.
                args += ((MultiTagViewer)igraphic).GetHTMLParameters();
            }
            else if (igraphic is GMatrixGrid)
            {
                GMatrixGrid gmg = (GMatrixGrid)igraphic;
                // -1 is passed when the default number of decimals is used, and otherwise the
                // configured count.
                string decimals = gmg.NumberOfDecimals.UseDefault ? "-1" : gmg.NumberOfDecimals.Value.ToString();
                // The grid height is reduced by a fixed 59, so a 300-high grid passes 241. Nothing
                // clamps the result, so a height below 59 gives a negative value.
                double gridHeight = igraphic.Size.Height.Value.Value - 59d;
                string height = gridHeight.ToString(CultureInfo.InvariantCulture);

                // The font goes out as a four-string array: size with a px suffix, family, "bold"
                // or "normal", and "italic" or "normal". A null Bold or Italic counts as false
                // through GetValueOrDefault.
                args += ", " + gmg.ColumnWidth.Value.ToString() +
                    ", " + gmg.RowHeight.Value.ToString() +
                    ", " + height +
                    ", " + gmg.InputEnable.Value.ToString().ToLower() +
                    ", [\"" + gmg.Font.Size.ToString() + "px\", \"" + gmg.Font.Family + "\", \"" +
                    (gmg.Font.Bold.GetValueOrDefault() ? "bold" : "normal") + "\", \"" +
                    (gmg.Font.Italic.GetValueOrDefault() ? "italic" : "normal") + "\"], " +
                    gmg.CellAutoSize.Value.ToString().ToLower() +
                    ", " + decimals +
                    ", " + gmg.Esign.HasEsign.ToString().ToLower();
            }
            else if (igraphic is GTrend)
            {
                GTrend gt = (GTrend)igraphic;
                // This trend passes its initial duration in whole milliseconds, so one hour
                // becomes 3600000. The int cast drops any fraction.
                args += ", " + ((int)gt.TrendDefinitions.InitialDuration.TotalMilliseconds).ToString() +
                    ", " + gt.TrendDefinitions.ShowMultipleScales.ToString().ToLower() +
                    ", " + gt.NumberOfDecimals.Value.ToString() +
                    ", " + gt.TrendShownSettings.HtmlPenAreaParam;
            }
            else if (igraphic is GTrendScottPlot)
            {
                GTrendScottPlot trendScottPlot = (GTrendScottPlot)igraphic;
                double buckets = trendScottPlot.GetBucketsNumber();
                // The ScottPlot trend passes the same duration in whole seconds instead, so one
                // hour becomes 3600. It also adds axis lock, tooltip, position, two legend flags
                // and the bucket count.
                args += ", " + ((int)trendScottPlot.TrendDefinitions.InitialDuration.TotalSeconds).ToString()
                    + ", " + trendScottPlot.TrendDefinitions.ShowMultipleScales.ToString().ToLower()
                    + ", " + trendScottPlot.NumberOfDecimals.Value.ToString()
                    + ", " + trendScottPlot.TrendShownSettings.HtmlPenAreaParam
                    + ", " + trendScottPlot.TrendDefinitions.LockYAxis.ToString().ToLowerInvariant()
                    + ", " + trendScottPlot.TrendDefinitions.ShowTooltip.ToString().ToLowerInvariant()
                    + ", " + trendScottPlot.TrendDefinitions.ConvertTrendPositionHtml()
                    + ", " + trendScottPlot.TrendDefinitions.ShowCursorValueInLegend.ToString().ToLower()
                    + ", " + trendScottPlot.TrendDefinitions.ShowTagValueInLegend.ToString().ToLower()
                    + ", " + buckets.ToString();
            }

            // This second chain decides which statement is emitted. It is separate from the
            // argument chain above, so an element can take a branch in both chains.
            if (igraphic is GAbstractGraph)
            {
                GAbstractGraph gag = (GAbstractGraph)igraphic;
                string markers = "";
                string historical = "";

                // markers and historical stay empty for other graphs, so the format below gives
                // those graphs two fewer arguments.
                if (igraphic is GScatterGraph)
                {
                    GScatterGraph gsg = (GScatterGraph)igraphic;
                    bool showMarkers = gsg.Config.ShowMarkers.Value;
                    // When the scatter subtype index is 0, markers are always shown. Any other
                    // subtype uses the ShowMarkers setting.
                    markers = (gsg.Config.SubType.SelectedIndex != 0) ? showMarkers.ToString().ToLower() : "true";
                    historical = gsg.Config.HistoricalData.Value ? "true" : "false";
                    // The ", " prefix is added only here, so the optional arguments follow the
                    // legend height directly in the format below.
                    markers = ", " + markers;
                    historical = ", " + historical;
                }

                // Graphs use the CLR type name, not the script wrapper name. An example result is
                // var G1 = new GScatterGraph('G1', 1, 150, 80, true, false);
                content += indent + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}{6}{7});\n", igraphic.Name.Text, igraphic.GetType().Name, args, gag.Config.SubType.SelectedIndex, gag.LegendSize.Width.Value.Value, gag.LegendSize.Height.Value.Value, markers, historical);
            }
            else if (igraphic is GTrend || igraphic is GTrendScottPlot)
            {
                // Both trend kinds also use their CLR type name as the script constructor.
                content += indent + string.Format("var {0} = new {1}({2});\n", igraphic.Name.Text, igraphic.GetType().Name, args);
            }
            else if (igraphic is GNetControl)
            {
                GNetControl gnc = (GNetControl)igraphic;
                // A null ControlType emits no declaration, so the element is neither registered
                // nor pushed below.
                if (gnc.ControlType == null)
                {
                    return content;
                }
                else
                {
                    // An unsupported control gets a placeholder constructor named NetControl_ plus
                    // the short type name, and receives no arguments.
                    if (!gnc.IsSupported)
                    {
                        string type = "NetControl_" + gnc.ControlType.Name;
                        content += indent + string.Format("var {0} = new {1}();\n", igraphic.Name.Text, type);
                    }
                    else
                    {
                        // For a supported control, the System.Windows. prefix is removed and the
                        // remaining dots become underscores, so System.Windows.Controls.Button
                        // becomes Controls_Button.
                        string type = gnc.ControlType.FullName;
                        if (type.Contains("System.Windows."))
                        {
                            type = type.Replace("System.Windows.", "");
                        }
                        type = type.Replace(".", "_");

                        // The style attribute opener is removed and the rest is wrapped in double
                        // quotes. The first top and left declarations are then cut out, up to and
                        // including their semicolon, so top:10px;width:80px; leaves width:80px;.
                        // Replace removes every copy of the exact text that was found.
                        string style = "\"" + gnc.GetStyle.Replace("style=\"", "") + "\"";
                        if (style.Contains("top:"))
                        {
                            int top = style.IndexOf("top:");
                            style = style.Replace(style.Substring(top, style.IndexOf(";", top) - top + 1), "");
                        }
                        if (style.Contains("left:"))
                        {
                            int left = style.IndexOf("left:");
                            style = style.Replace(style.Substring(left, style.IndexOf(";", left) - left + 1), "");
                        }

                        content += indent + string.Format("var {0} = new {1}({2}, {3});\n", igraphic.Name.Text, type, args, style);
                    }
                }
            }
            else if (igraphic is GBitmap)
            {
                // The bitmap adds six values after args: dynamic source flag, GIF autoplay,
                // infinite-loop flag, duration flag, repeat count, and duration in milliseconds.
                GBitmap gb = (GBitmap)igraphic;
                content += indent + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}, {6}, {7}, {8});\n",
                    igraphic.Name.Text,
                    igraphic.getScriptWrapper().Name,
                    args,
                    gb.Source.IsDynamic.Value.ToString().ToLower(),
                    gb.GIFAutoPlay.Value.ToString().ToLower(),
                    gb.GIFRepeatBehavior.IsInfinityLoop.ToString().ToLower(),
                    gb.GIFRepeatBehavior.IsDuration.ToString().ToLower(),
                    gb.GIFRepeatBehavior.Count,
                    gb.GIFRepeatBehavior.TimeSpanDuration.TotalMilliseconds);
            }
            else if (igraphic is GCheckBox || igraphic is GRadioButton)
            {
                // If the element does not implement IScriptSetText, no declaration is emitted
                // here, but the element is still registered and pushed below.
                IScriptSetText igsds = igraphic as IScriptSetText;
                if (igsds != null)
                {
                    content += indent + string.Format("var {0} = new {1}({2},{3});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args, igsds.NeedCheckDecimals.ToString().ToLower());
                    // Each check box or radio button also gets its own IGrouping named Grp plus
                    // its name, containing only that element.
                    content += indent + string.Format("var Grp{0} = new IGrouping('Grp{0}',[{0}]);\n", igraphic.Name.Text);
                }
            }
            else if (igraphic is GButton)
            {
                GButton button = (GButton)igraphic;
                content += indent + string.Format("var {0} = new {1}({2},{3});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args, button.NeedCheckDecimals.ToString().ToLower());
                // Border thickness is written as CSS shorthand in top, right, bottom, left order,
                // and each side is truncated to an int. Sides of 1.5, 2, 1 and 0 give "1px 2px 1px
                // 0px".
                content += indent + igraphic.Name.Text + ".ChangeBorderThickness(\"" + (int)button.BorderThickness.Thickness.Top + "px " + (int)button.BorderThickness.Thickness.Right + "px " + (int)button.BorderThickness.Thickness.Bottom + "px " + (int)button.BorderThickness.Thickness.Left + "px\");\n";
                content += indent + igraphic.Name.Text + ".ChangeBorderThicknessPressed(\"" + (int)button.PressedBorderThickness.Thickness.Top + "px " + (int)button.PressedBorderThickness.Thickness.Right + "px " + (int)button.PressedBorderThickness.Thickness.Bottom + "px " + (int)button.PressedBorderThickness.Thickness.Left + "px\");\n";

                string htmlStyle = button.Background.GetHTML("", button.Size._Width, button.Size._Height, button.ParentDocument?.WebRelativePath, false, null);
                // A leading colon from GetHTML is removed so the value can be embedded as a plain
                // style string.
                if (htmlStyle.StartsWith(":"))
                {
                    htmlStyle = htmlStyle.Substring(1);
                }

                SolidColorBrush pressedSolid = button.PressedBrush.SelectedBrush as SolidColorBrush;
                string htmlStylePressed;
                // If the pressed brush is a fully transparent solid colour, the normal background
                // is reused. Without this, pressing would show no background at all.
                if (pressedSolid != null && pressedSolid.Color.A == 0)
                {
                    htmlStylePressed = htmlStyle;
                }
                else
                {
                    htmlStylePressed = button.PressedBrush.GetHTML("", button.Size._Width, button.Size._Height, button.ParentDocument?.WebRelativePath, false, null);
                }
                if (htmlStylePressed.StartsWith(":"))
                {
                    htmlStylePressed = htmlStylePressed.Substring(1);
                }

                content += indent + string.Format("{0}.SetCurrentBackground(\"{1}\");\n", button.Name.Text, htmlStyle);
                content += indent + string.Format("{0}.SetPressedBackground(\"{1}\");\n", button.Name.Text, htmlStylePressed);
            }
            else if (igraphic is GSlider)
            {
                content += indent + string.Format("var {0} = new {1}({2});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args);
            }
            else if (igraphic is GVideoPlayer)
            {
                GVideoPlayer gvp = (GVideoPlayer)igraphic;
                content += indent + string.Format("var {0} = new {1}({2},{3},{4});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args, (int)gvp.VideoType, gvp.Port.Value);
            }
            else if (igraphic is GBrowser)
            {
                content += indent + string.Format("var {0} = new {1}({2});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args);
            }
            else if (igraphic is GTab)
            {
                content += indent + string.Format("var {0} = new {1}({2});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args);
                // Each tab also gets a global holding its selected index, starting at 0, for
                // example Tab1SelectedIndex.
                content += indent + "var " + igraphic.Name.Text + "SelectedIndex = 0;\n";
            }
            else if (igraphic is GUserObject)
            {
                GUserObject guo = (GUserObject)igraphic;
                // args has no trailing comma, so the member list starts with ", [". As with
                // groups, each child is declared first and its name then goes into the array.
                string members = ", [";
                int memberIndex = 0;
                foreach (IGraphicObject element in guo.Children)
                {
                    content += BuildScript(element);
                    members += (memberIndex == 0) ? element.Name.Text : "," + element.Name.Text;
                    memberIndex++;
                }
                members += "]";

                string groupName = guo.Name.Text;
                // true when any of the six mouse events has code attached, and otherwise false.
                string hasMouseCode = (guo.MouseUp.HasCode || guo.MouseDown.HasCode || guo.MouseWhile.HasCode || guo.MouseRightUp.HasCode || guo.MouseRightDown.HasCode || guo.MouseDoubleClick.HasCode) ? "true" : "false";

                // Along with the grouping, the template frame variable named with a Frame suffix
                // is pushed onto LoadedTemplates.
                content += indent + $"var {groupName} = new IGrouping({args}{members}, true, {hasMouseCode}); LoadedTemplates.push({groupName}Frame);\n";
            }
            else if (igraphic is GDataGrid)
            {
                GDataGrid gdg = (GDataGrid)igraphic;
                // Single quotes in the filter are replaced by the SVQuotes token and line breaks
                // are removed, so the filter fits inside one single-quoted literal. In the sort
                // clause, line breaks become spaces.
                string filter = gdg.Config.Filter.Replace("'", "SVQuotes").Replace("\n", "").Replace("\r", "");
                string orderBy = "'" + gdg.Config.OrderBy.Replace('\n', ' ').Replace('\r', ' ') + "'";

                string startDate = "";
                // Index 0 means a fixed date, passed as DateTime ticks. Index 1 means a tag name,
                // which gets an @ prefix unless it already contains @ or #, so Start becomes
                // @Start. Any other case leaves the value empty.
                if (gdg.Config.FilterDates.IndexCBStart == 0 && gdg.Config.FilterDates.StartDate.HasValue)
                {
                    startDate = gdg.Config.FilterDates.StartDate.Value.Ticks.ToString();
                }
                else if (gdg.Config.FilterDates.IndexCBStart == 1 && !string.IsNullOrEmpty(gdg.Config.FilterDates.TagNameStartDate))
                {
                    string prefix = (gdg.Config.FilterDates.TagNameStartDate.Contains('@') || gdg.Config.FilterDates.TagNameStartDate.Contains('#')) ? "" : "@";
                    startDate = prefix + gdg.Config.FilterDates.TagNameStartDate;
                }

                string endDate = "";
                if (gdg.Config.FilterDates.IndexCBEnd == 0 && gdg.Config.FilterDates.EndDate.HasValue)
                {
                    endDate = gdg.Config.FilterDates.EndDate.Value.Ticks.ToString();
                }
                else if (gdg.Config.FilterDates.IndexCBEnd == 1 && !string.IsNullOrEmpty(gdg.Config.FilterDates.TagNameEndDate))
                {
                    string prefix = (gdg.Config.FilterDates.TagNameEndDate.Contains('@') || gdg.Config.FilterDates.TagNameEndDate.Contains('#')) ? "" : "@";
                    endDate = prefix + gdg.Config.FilterDates.TagNameEndDate;
                }

                string dateColumns = "";
                // Collects the zero-based indices of date-time columns. Columns 0 and 3 give "0,3"
                // once Trim removes the trailing comma.
                for (int column = 0; column < gdg.Config.Columns.Count; column++)
                {
                    if (gdg.Config.Columns[column].IsDateTime)
                    {
                        dateColumns += column.ToString() + ",";
                    }
                }
                dateColumns = dateColumns.Trim(',');

                // columnInfo and query use fixed variable names, so every data grid redeclares
                // them right before its own constructor reads them.
                content += indent + "var columnInfo = " + gdg.GetColumnsInfo() + ";\n";
                // Line breaks become spaces. Already-escaped quotes are protected by a placeholder
                // token, bare quotes are then escaped, and the token is restored to an escaped
                // quote. As a result, a "b" and a \"b\" both end up as a \"b\" inside the
                // double-quoted literal.
                content += indent + "var query = \"" + gdg.GetQuery().Replace("\r", " ").Replace("\n", " ").Replace("\\\"", "DONOTR3PL4C3").Replace("\"", "\\\"").Replace("DONOTR3PL4C3", "\\\"") + "\";\n";
                // The CSV path has its backslashes changed to forward slashes.
                content += indent + string.Format("var {0} = new IGDataGrid('{0}', '{1}', query, {2}, columnInfo, {3}, {4}, '{5}', '{6}', '{7}', '{8}', '{9}', {10}, '{11}', {12}, '{13}');\n",
                    igraphic.Name.Text,
                    gdg.GetConnItem(),
                    "'" + filter + "'",
                    gdg.Config.Type,
                    gdg.Config.HistoryOffset,
                    startDate,
                    endDate,
                    dateColumns,
                    gdg.Config.CsvConfig.Path.Replace("\\", "/"),
                    gdg.Config.CsvConfig.Separator,
                    gdg.Config.CsvConfig.IsReadOnly.ToString().ToLower(),
                    gdg.Config.TagError,
                    orderBy,
                    gdg.Config.CsvConfig.RelativePath.ToString().ToLower());
            }
            else if (igraphic is GAlarm)
            {
                GAlarm ga = (GAlarm)igraphic;
                content += indent + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10});\n",
                    igraphic.Name.Text,
                    igraphic.getScriptWrapper().Name,
                    args,
                    ga.Order.SelectedIndex,
                    ga.AlarmConfiguration.TypeFilter.ShowActivated.ToString().ToLower(),
                    ga.AlarmConfiguration.TypeFilter.ShowNormalized.ToString().ToLower(),
                    ga.AlarmConfiguration.TypeFilter.ShowAcked.ToString().ToLower(),
                    ga.AlarmConfiguration.GroupHistAlarms.Value.ToString().ToLower(),
                    ga.AlarmConfiguration.EnableCommentary.Value.ToString().ToLower(),
                    ga.AlarmConfiguration.AlarmType.SelectedIndex,
                    ga.Esign.HasEsign.ToString().ToLower());
            }
            else if (igraphic is GSmartMessage)
            {
                GSmartMessage gsm = (GSmartMessage)igraphic;
                // The expression and the encoded configuration are each passed inside single
                // quotes.
                content += indent + string.Format("var {0} = new {1}({2}, '{3}', '{4}');\n", gsm.Name.Text, gsm.getScriptWrapper().Name, args, gsm.Expression.Expression, gsm.GetEncodedConfigJson());
            }
            else if (igraphic is GTextBox)
            {
                GTextBox igt = (GTextBox)igraphic;
                // The value-limits text is inserted as-is after the decimals flag.
                content += indent + string.Format("var {0} = new {1}({2}, {3}, {4});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args, igt.NeedCheckDecimals.ToString().ToLower(), igt.HTMLValueLimits);
            }
            else if (igraphic is IScriptSetText)
            {
                // Any other text-settable element gets the generic declaration plus its decimals
                // flag.
                IScriptSetText setText = (IScriptSetText)igraphic;
                content += indent + string.Format("var {0} = new {1}({2},{3});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args, setText.NeedCheckDecimals.ToString().ToLower());
            }
            else
            {
                content += indent + string.Format("var {0} = new {1}({2});\n", igraphic.Name.Text, igraphic.getScriptWrapper().Name, args);
            }

            if (igraphic is GSymbol)
            {
                GSymbol gsy = (GSymbol)igraphic;
                // The call is emitted only when at least one of the two colours is static. A
                // dynamic colour is passed as "".
                if (!gsy.FillColor.IsDynamic || !gsy.BackgroundColor.IsDynamic)
                {
                    string fillColor = "\"" + (!gsy.FillColor.IsDynamic ? gsy.FillColor.SelectedBrush.ToString() : "") + "\"";
                    string backgroundColor = "\"" + (!gsy.BackgroundColor.IsDynamic ? gsy.BackgroundColor.SelectedBrush.ToString() : "") + "\"";
                    content += indent + igraphic.Name.Text + ".setInitialColors(" + fillColor + ", " + backgroundColor + ");\n";
                }
            }

            string key;
            // The registration key is the short type name for a supported .NET control,
            // "INetControl" for an unsupported one, and the script wrapper name for anything else.
            if (igraphic is GNetControl)
            {
                GNetControl registered = (GNetControl)igraphic;
                key = registered.IsSupported ? registered.ControlType.Name : "INetControl";
            }
            else
            {
                key = igraphic.getScriptWrapper().Name;
            }

            // Names that share a key are joined with |, so two labels under one wrapper key give
            // "Label1|Label2".
            if (!propertyValues.ContainsKey(key))
            {
                propertyValues.Add(key, igraphic.Name.Text);
            }
            else
            {
                propertyValues[key] = propertyValues[key] + "|" + igraphic.Name.Text;
            }

            string hasCode = "";
            // The hasCode flag is set only when the project setting allows events to fall through
            // objects, and only for elements that have action code or are labels with a URL.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.EventFallThroughObjects && igraphic is AbstractGObjectWithAction)
            {
                bool labelWithUrl = igraphic is GLabel && !string.IsNullOrEmpty(((GLabel)igraphic).Url.Expression);
                if (((AbstractGObjectWithAction)igraphic).hasCode() || labelWithUrl)
                {
                    hasCode = " " + igraphic.Name.Text + ".hasCode = true;";
                }
            }

            // Every element except the window is pushed here, including group children, but not a
            // .NET control without a type.
            content += indent + string.Format("Window.listObjects.push({0});{1}\n", igraphic.Name.Text, hasCode);

            return content;
        }
    }
}
