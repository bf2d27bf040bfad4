/*
 * Builds the browser-side JavaScript that declares the script wrapper for one graphic object and,
 * for groupings and user objects, for their children first. GenerateScript first builds a
 * parameter list: the quoted object name plus values that depend on the type. It then picks a
 * constructor form by type and may add follow-up setup calls. For every object that reaches the
 * end, it adds the name under a class key in the shared scriptObjectNames dictionary and pushes
 * the variable into Window.listObjects. Because children are generated by recursion before their
 * parent's line is added, child variables are declared and pushed before the parent that refers to
 * them.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Graphics
{
    partial class GDocument
    {
        /// <summary>
        /// Returns text only and writes nothing to the page itself; each emitted line begins with
        /// three tabs and ends with a newline, and the caller concatenates results across objects.
        /// </summary>
        private string GenerateScript(IGraphicObject a)
        {
            string sHTML = "";
            string tab = "\t\t\t";

            // The view element only declares the global Window object; it returns before
            // registration and before being pushed, since the list it would be pushed into belongs
            // to that object.
            if (a is GViewElement)
            {
                sHTML += tab + string.Format("var {0} = new {1}();\n", "Window", "IGWindow");
                return sHTML;
            }

            // Every later branch appends to this list with its own leading comma, so the name is
            // always the first constructor argument; e.g. Name "Btn1" gives "'Btn1'".
            string parameters = "'" + a.Name.Text + "'";
            int count;

            if (a is GCheckBox)
            {
                // C# prints booleans as "True"/"False", so ToLower makes them JavaScript literals;
                // this pattern repeats throughout the method.
                parameters += "," + ((GCheckBox)a).IsThreeState.Value.ToString().ToLower();
            }
            else if (a is AbstractGObjectWithPoints || a is GRectangle || a is GEllipse)
            {
                // The cast relies on points objects, rectangles and ellipses all deriving from the
                // rotatable base; translate, rotation centre and angle are passed as single-quoted
                // strings.
                var rotatable = (AbstractGObjectWithActionRotatable)a;
                parameters += ",'" + rotatable.GetTranslateHTML() + "','" + rotatable.GetRotationCenterHTML() + "','" + rotatable.GetAngleHTML() + "'";
                if (!(a is GRectangle))
                {
                    // Invariant culture keeps '.' as the decimal separator so the JavaScript
                    // parses it, e.g. 12.5 stays "12.5" rather than "12,5" under some locales.
                    parameters += "," + a.Location._Left.ToString(CultureInfo.InvariantCulture) + "," + a.Location._Top.ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (a is GTab)
            {
                // Each column becomes one 'path;enabled;visible' string, e.g. path "A.B" enabled
                // and hidden gives 'A.B;true;false'; count keeps the comma off the first entry.
                parameters += ",[";
                count = 0;
                foreach (var g in ((GTab)a).TabConfig.ColumnsFields)
                {
                    string enabled = g.IsEnabled.ExpressionBool ? "true" : "false";
                    string visible = g.IsVisible.ExpressionBool ? "true" : "false";
                    string column = "'" + g.Path + ";" + enabled + ";" + visible + "'";
                    parameters += (count == 0) ? column : "," + column;
                    count++;
                }
                parameters += "]";
            }
            else if (a is GGrouping)
            {
                parameters += ",[";
                count = 0;
                // Child scripts are added to sHTML before this grouping's line, and child names go
                // into the array unquoted, so they must already exist as JavaScript variables.
                foreach (IGraphicObject g in ((GGrouping)a).Children)
                {
                    sHTML += GenerateScript(g);
                    parameters += (count == 0) ? g.Name.Text : "," + g.Name.Text;
                    count++;
                }
                parameters += "], true";
            }
            else if (a is MultiTagViewer)
            {
                // No comma is added here, so the returned text has to carry its own leading
                // separator.
                parameters += ((MultiTagViewer)a).GetHTMLParameters();
            }
            else if (a is GMatrixGrid)
            {
                var grid = (GMatrixGrid)a;
                // -1 stands for "use the default number of decimals" on the script side.
                string decimals = grid.NumberOfDecimals.UseDefault ? "-1" : grid.NumberOfDecimals.Value.ToString();
                // Subtracts a fixed 59 from the object's height, e.g. a height of 300 becomes 241.
                double height = a.Size.Height.Value.Value - 59d;
                // The font becomes an array of size, family, weight and style, e.g. ["12px",
                // "Arial", "bold", "normal"].
                parameters += ", " + grid.ColumnWidth.Value + ", " + grid.RowHeight.Value + ", " + height.ToString(CultureInfo.InvariantCulture) + ", " +
                    grid.InputEnable.Value.ToString().ToLower() + ", [\"" + grid.Font.Size + "px\", \"" + grid.Font.Family + "\", \"" +
                    (grid.Font.Bold.GetValueOrDefault() ? "bold" : "normal") + "\", \"" +
                    (grid.Font.Italic.GetValueOrDefault() ? "italic" : "normal") + "\"], " +
                    grid.CellAutoSize.Value.ToString().ToLower() + ", " + decimals + ", " + grid.Esign.HasEsign.ToString().ToLower();
            }
            else if (a is GTrend)
            {
                var temp = (GTrend)a;
                // The initial duration is passed in whole milliseconds, truncated by the cast:
                // five minutes gives 300000.
                parameters += ", " + (int)temp.TrendDefinitions.InitialDuration.TotalMilliseconds + ", " + temp.TrendDefinitions.ShowMultipleScales.ToString().ToLower() + ", " + temp.NumberOfDecimals.Value + ", " + temp.TrendShownSettings.HtmlPenAreaParam;
            }
            else if (a is GTrendScottPlot)
            {
                var temp = (GTrendScottPlot)a;
                // Unlike GTrend, this variant passes whole seconds, so five minutes gives 300.
                parameters += ", " + (int)temp.TrendDefinitions.InitialDuration.TotalSeconds + ", " + temp.TrendDefinitions.ShowMultipleScales.ToString().ToLower() + ", " + temp.NumberOfDecimals.Value + ", " + temp.TrendShownSettings.HtmlPenAreaParam;
            }

            // Second chain: now that parameters are complete, choose the declaration form. Graphs
            // are tested first and take this branch ahead of any later test they might also match.
            if (a is GAbstractGraph)
            {
                var temp = (GAbstractGraph)a;
                string showMarkers = "";
                string historicalData = "";
                var scatter = a as GScatterGraph;
                if (scatter != null)
                {
                    bool markers = scatter.Config.ShowMarkers.Value;
                    // Sub-type index 0 forces markers on whatever ShowMarkers says; non-scatter
                    // graphs leave both extras empty and get no trailing arguments.
                    showMarkers = ", " + (scatter.Config.SubType.SelectedIndex == 0 ? "true" : markers.ToString().ToLower());
                    historicalData = ", " + (scatter.Config.HistoricalData.Value ? "true" : "false");
                }

                // Arguments are name, parameters, sub-type index and legend width and height, e.g.
                // "var G1 = new GLineGraph('G1', 0, 120, 40);" for a non-scatter graph.
                sHTML += tab + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}{6}{7});\n", a.Name.Text, a.GetType().Name, parameters,
                    temp.Config.SubType.SelectedIndex, temp.LegendSize.Width.Value.Value.ToString(CultureInfo.InvariantCulture), temp.LegendSize.Height.Value.Value.ToString(CultureInfo.InvariantCulture), showMarkers, historicalData);
            }
            else if (a is GTrend || a is GTrendScottPlot)
            {
                sHTML += tab + string.Format("var {0} = new {1}({2});\n", a.Name.Text, a.GetType().Name, parameters);
            }
            else if (a is GNetControl)
            {
                var netControl = (GNetControl)a;
                // Without a control type nothing is declared, and the early return also skips
                // class-key registration and the push into Window.listObjects.
                if (netControl.ControlType != null)
                {
                    if (netControl.IsSupported)
                    {
                        string classID = netControl.ControlType.FullName;
                        // "System.Windows.Controls.Button" loses its prefix and becomes
                        // "Controls_Button".
                        if (classID.Contains("System.Windows."))
                        {
                            classID = classID.Replace("System.Windows.", "").Replace(".", "_");
                        }
                        // Any remaining dots become underscores so the name is a valid identifier,
                        // e.g. "My.Ns.Ctrl" gives "My_Ns_Ctrl".
                        classID = classID.Replace(".", "_");

                        // The style attribute prefix is stripped and the rest is wrapped in double
                        // quotes to form a JavaScript string argument.
                        string style = "\"" + netControl.GetStyle.Replace("style=\"", "") + "\"";
                        if (style.Contains("top:"))
                        {
                            // Removes the "top:...;" declaration up to and including its
                            // semicolon, e.g. "\"top:10px;width:5px;\"" becomes "\"width:5px;\"";
                            // left is removed the same way below.
                            int start = style.IndexOf("top:");
                            style = style.Replace(style.Substring(start, style.IndexOf(";", start) - start + 1), "");
                        }
                        if (style.Contains("left:"))
                        {
                            int start = style.IndexOf("left:");
                            style = style.Replace(style.Substring(start, style.IndexOf(";", start) - start + 1), "");
                        }

                        sHTML += tab + string.Format("var {0} = new {1}({2}, {3});\n", a.Name.Text, classID, parameters, style);
                    }
                    else
                    {
                        // Unsupported controls get an argument-less constructor named
                        // "NetControl_" plus the type's short name.
                        sHTML += tab + string.Format("var {0} = new {1}();\n", a.Name.Text, "NetControl_" + netControl.ControlType.Name);
                    }
                }
                else
                {
                    return sHTML;
                }
            }
            else if (a is GBitmap)
            {
                var temp = (GBitmap)a;
                // After the parameters come dynamic-source, auto-play, infinite-loop and duration
                // flags, the repeat count and the duration in milliseconds.
                sHTML += tab + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}, {6}, {7}, {8});\n", a.Name.Text, a.getScriptWrapper().Name, parameters,
                    temp.Source.IsDynamic.Value.ToString().ToLower(), temp.GIFAutoPlay.Value.ToString().ToLower(),
                    temp.GIFRepeatBehavior.IsInfinityLoop.ToString().ToLower(), temp.GIFRepeatBehavior.IsDuration.ToString().ToLower(),
                    temp.GIFRepeatBehavior.Count, temp.GIFRepeatBehavior.TimeSpanDuration.TotalMilliseconds);
            }
            else if (a is GCheckBox || a is GRadioButton)
            {
                // Check boxes and radio buttons also get a one-member grouping named "Grp" plus
                // their name, e.g. "var GrpChk1 = new IGrouping('GrpChk1',[Chk1]);".
                var setText = a as IScriptSetText;
                if (setText != null)
                {
                    sHTML += tab + string.Format("var {0} = new {1}({2},{3});\n", a.Name.Text, a.getScriptWrapper().Name, parameters, setText.NeedCheckDecimals.ToString().ToLower());
                    sHTML += tab + string.Format("var Grp{0} = new IGrouping('Grp{0}',[{0}]);\n", a.Name.Text);
                }
            }
            else if (a is GButton)
            {
                var h = (GButton)a;
                sHTML += tab + string.Format("var {0} = new {1}({2},{3});\n", a.Name.Text, a.getScriptWrapper().Name, parameters, h.NeedCheckDecimals.ToString().ToLower());

                Thickness border = h.BorderThickness.Thickness;
                // Thicknesses are truncated to whole pixels in CSS top-right-bottom-left order,
                // e.g. 1.7,2,1,0 gives "1px 2px 1px 0px".
                sHTML += tab + a.Name.Text + ".ChangeBorderThickness(\"" + (int)border.Top + "px " + (int)border.Right + "px " + (int)border.Bottom + "px " + (int)border.Left + "px\");\n";

                Thickness pressedBorder = h.PressedBorderThickness.Thickness;
                sHTML += tab + a.Name.Text + ".ChangeBorderThicknessPressed(\"" + (int)pressedBorder.Top + "px " + (int)pressedBorder.Right + "px " + (int)pressedBorder.Bottom + "px " + (int)pressedBorder.Left + "px\");\n";

                string srcC = h.Background.GetHTML("", h.Size._Width, h.Size._Height, h.ParentDocument?.WebRelativePath, false, null);
                // A leading ':' from GetHTML is removed before the value is embedded in the setter
                // call.
                if (srcC.StartsWith(":"))
                {
                    srcC = srcC.Substring(1);
                }

                var pressedBrush = h.PressedBrush.SelectedBrush as SolidColorBrush;
                // A fully transparent solid pressed brush reuses the normal background, so the
                // button does not turn invisible while pressed.
                string srcP = (pressedBrush != null && pressedBrush.Color.A == 0)
                    ? srcC
                    : h.PressedBrush.GetHTML("", h.Size._Width, h.Size._Height, h.ParentDocument?.WebRelativePath, false, null);
                if (srcP.StartsWith(":"))
                {
                    srcP = srcP.Substring(1);
                }

                sHTML += tab + string.Format("{0}.SetCurrentBackground(\"{1}\");\n", h.Name.Text, srcC);
                sHTML += tab + string.Format("{0}.SetPressedBackground(\"{1}\");\n", h.Name.Text, srcP);
            }
            else if (a is GSlider)
            {
                sHTML += tab + string.Format("var {0} = new {1}({2});\n", a.Name.Text, a.getScriptWrapper().Name, parameters);
            }
            else if (a is GVideoPlayer)
            {
                var temp = (GVideoPlayer)a;
                sHTML += tab + string.Format("var {0} = new {1}({2},{3},{4});\n", a.Name.Text, a.getScriptWrapper().Name, parameters, (int)temp.VideoType, temp.Port.Value);
            }
            else if (a is GBrowser)
            {
                sHTML += tab + string.Format("var {0} = new {1}({2});\n", a.Name.Text, a.getScriptWrapper().Name, parameters);
            }
            else if (a is GTab)
            {
                sHTML += tab + string.Format("var {0} = new {1}({2});\n", a.Name.Text, a.getScriptWrapper().Name, parameters);
                // Each tab gets a companion "<name>SelectedIndex" variable that starts at 0.
                sHTML += tab + "var " + a.Name.Text + "SelectedIndex = 0;\n";
            }
            else if (a is GUserObject)
            {
                var userObject = (GUserObject)a;
                // Children start with ", [" because parameters has no trailing comma; as with
                // groupings, child scripts are emitted first.
                string children = ", [";
                count = 0;
                foreach (IGraphicObject g in userObject.Children)
                {
                    sHTML += GenerateScript(g);
                    children += (count == 0) ? g.Name.Text : "," + g.Name.Text;
                    count++;
                }
                children += "]";

                string name = userObject.Name.Text;
                // The flag is true if any one of the six mouse handlers has code.
                bool hasMouseCode = userObject.MouseUp.HasCode || userObject.MouseDown.HasCode || userObject.MouseWhile.HasCode ||
                    userObject.MouseRightUp.HasCode || userObject.MouseRightDown.HasCode || userObject.MouseDoubleClick.HasCode;
                string hasMouseEvents = hasMouseCode ? "true" : "false";

                // Besides the grouping, the user object's "<name>Frame" variable is pushed into
                // LoadedTemplates.
                sHTML += tab + $"var {name} = new IGrouping({parameters}{children}, true, {hasMouseEvents}); LoadedTemplates.push({name}Frame);\n";
            }
            else if (a is GDataGrid)
            {
                GDataGrid gDataGrid = (GDataGrid)a;
                // Single quotes become the token "SVQuotes" and line breaks are removed so the
                // filter fits in one quoted literal.
                string tag = gDataGrid.Config.Filter.Replace("'", "SVQuotes").Replace("\n", "").Replace("\r", "");
                if (tag.Contains('@'))
                    tag = "ScriptTagValues[GetKey(\"" + tag + ";0\")]";
                string filter = tag.Contains("ScriptTagValues[GetKey(") ? tag : "'" + tag + "'";
                string orderBy = "'" + gDataGrid.Config.OrderBy.Replace('\n', ' ').Replace('\r', ' ') + "'";

                var filterDates = gDataGrid.Config.FilterDates;
                string startDate = "";
                // Index 0 passes a fixed date as its Ticks count. Index 1 passes a tag name with
                // '@' prepended unless it already has '@' or '#', e.g. "Start" gives "@Start". Any
                // other case leaves the value empty.
                if (filterDates.IndexCBStart == 0 && filterDates.StartDate.HasValue)
                {
                    startDate = filterDates.StartDate.Value.Ticks.ToString();
                }
                else if (filterDates.IndexCBStart == 1 && !string.IsNullOrEmpty(filterDates.TagNameStartDate))
                {
                    string prefix = (filterDates.TagNameStartDate.Contains('@') || filterDates.TagNameStartDate.Contains('#')) ? "" : "@";
                    startDate = prefix + filterDates.TagNameStartDate;
                }

                string endDate = "";
                if (filterDates.IndexCBEnd == 0 && filterDates.EndDate.HasValue)
                {
                    endDate = filterDates.EndDate.Value.Ticks.ToString();
                }
                else if (filterDates.IndexCBEnd == 1 && !string.IsNullOrEmpty(filterDates.TagNameEndDate))
                {
                    string prefix = (filterDates.TagNameEndDate.Contains('@') || filterDates.TagNameEndDate.Contains('#')) ? "" : "@";
                    endDate = prefix + filterDates.TagNameEndDate;
                }

                string dateColumns = "";
                // Collects the indices of date/time columns, e.g. columns 0 and 2 give "0,2" once
                // Trim drops the trailing comma.
                for (int i = 0; i < gDataGrid.Config.Columns.Count; i++)
                {
                    if (gDataGrid.Config.Columns[i].IsDateTime)
                    {
                        dateColumns += i + ",";
                    }
                }
                dateColumns = dateColumns.Trim(',');

                string query = gDataGrid.GetQuery();
                // Line breaks become spaces, and bare double quotes are escaped while already
                // escaped ones are kept through a placeholder: a"b\"c becomes a\"b\"c.
                query = query.Replace("\r", " ").Replace("\n", " ").Replace("\\\"", "DONOTR3PL4C3").Replace("\"", "\\\"").Replace("DONOTR3PL4C3", "\\\"");

                // columnInfo and query are plain variable names that every data grid redeclares;
                // each is used at once by the constructor on the following line.
                sHTML += tab + "var columnInfo = " + gDataGrid.GetColumnsInfo() + ";\n";
                sHTML += tab + "var query = \"" + query + "\";\n";
                // The CSV path's backslashes become forward slashes; string values are wrapped in
                // single quotes, while numbers and booleans are not.
                sHTML += tab + string.Format("var {0} = new IGDataGrid('{0}', '{1}', query, {2}, columnInfo, {3}, {4}, '{5}', '{6}', '{7}', '{8}', '{9}', {10}, '{11}', {12}, '{13}');\n",
                    a.Name.Text, gDataGrid.GetConnItem(), filter, gDataGrid.Config.Type, gDataGrid.Config.HistoryOffset,
                    startDate, endDate, dateColumns, gDataGrid.Config.CsvConfig.Path.Replace("\\", "/"),
                    gDataGrid.Config.CsvConfig.Separator, gDataGrid.Config.CsvConfig.IsReadOnly.ToString().ToLower(),
                    gDataGrid.Config.TagError, orderBy, gDataGrid.Config.CsvConfig.RelativePath.ToString().ToLower());
            }
            else if (a is GAlarm)
            {
                var temp = (GAlarm)a;
                // After the parameters come the order index, the activated, normalized and acked
                // filters, grouping of historical alarms, commentary, alarm type index and the
                // e-sign flag.
                sHTML += tab + string.Format("var {0} = new {1}({2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10});\n",
                    a.Name.Text, a.getScriptWrapper().Name, parameters, temp.Order.SelectedIndex,
                    temp.AlarmConfiguration.TypeFilter.ShowActivated.ToString().ToLower(),
                    temp.AlarmConfiguration.TypeFilter.ShowNormalized.ToString().ToLower(),
                    temp.AlarmConfiguration.TypeFilter.ShowAcked.ToString().ToLower(),
                    temp.AlarmConfiguration.GroupHistAlarms.Value.ToString().ToLower(),
                    temp.AlarmConfiguration.EnableCommentary.Value.ToString().ToLower(),
                    temp.AlarmConfiguration.AlarmType.SelectedIndex,
                    temp.Esign.HasEsign.ToString().ToLower());
            }
            else if (a is GSmartMessage)
            {
                var temp = (GSmartMessage)a;
                // The expression and the encoded configuration JSON are passed as single-quoted
                // strings.
                sHTML += tab + string.Format("var {0} = new {1}({2}, '{3}', '{4}');\n", temp.Name.Text, temp.getScriptWrapper().Name, parameters, temp.Expression.Expression, temp.GetEncodedConfigJson());
            }
            else if (a is GTextBox)
            {
                var temp = (GTextBox)a;
                // Text boxes also pass their value-limits text as it is given.
                sHTML += tab + string.Format("var {0} = new {1}({2}, {3}, {4});\n", a.Name.Text, a.getScriptWrapper().Name, parameters, temp.NeedCheckDecimals.ToString().ToLower(), temp.HTMLValueLimits);
            }
            else if (a is IScriptSetText)
            {
                // Reached only by IScriptSetText types that none of the earlier type tests caught.
                var setText = (IScriptSetText)a;
                sHTML += tab + string.Format("var {0} = new {1}({2},{3});\n", a.Name.Text, a.getScriptWrapper().Name, parameters, setText.NeedCheckDecimals.ToString().ToLower());
            }
            else
            {
                sHTML += tab + string.Format("var {0} = new {1}({2});\n", a.Name.Text, a.getScriptWrapper().Name, parameters);
            }

            if (a is GSymbol)
            {
                var symbol = (GSymbol)a;
                // Emitted only when at least one colour is static; a dynamic colour is passed as
                // an empty string, so the script side receives it as "".
                if (!symbol.FillColor.IsDynamic || !symbol.BackgroundColor.IsDynamic)
                {
                    string fillBrush = "\"" + (symbol.FillColor.IsDynamic ? "" : symbol.FillColor.SelectedBrush.ToString()) + "\"";
                    string backgroundBrush = "\"" + (symbol.BackgroundColor.IsDynamic ? "" : symbol.BackgroundColor.SelectedBrush.ToString()) + "\"";
                    sHTML += tab + a.Name.Text + ".setInitialColors(" + fillBrush + ", " + backgroundBrush + ");\n";
                }
            }

            string classKey;
            if (a is GNetControl)
            {
                var netControl = (GNetControl)a;
                // A supported control registers under its type's short name and any other under
                // "INetControl"; a null ControlType never gets this far because of the earlier
                // return.
                classKey = netControl.IsSupported ? netControl.ControlType.Name : "INetControl";
            }
            else
            {
                classKey = a.getScriptWrapper().Name;
            }

            // Names are grouped per class key and joined with '|', e.g. adding "B2" to a key
            // holding "B1" gives "B1|B2".
            if (scriptObjectNames.ContainsKey(classKey))
            {
                scriptObjectNames[classKey] = scriptObjectNames[classKey] + "|" + a.Name.Text;
            }
            else
            {
                scriptObjectNames.Add(classKey, a.Name.Text);
            }

            string hasCodeScript = "";
            // The hasCode flag is emitted only when the EventFallThroughObjects project setting is
            // on and the object has action code, or is a label with a non-empty Url expression.
            if (ProjectSettingsHandler.EventFallThroughObjects && a is AbstractGObjectWithAction)
            {
                bool hasUrl = a is GLabel && !string.IsNullOrEmpty(((GLabel)a).Url.Expression);
                if (((AbstractGObjectWithAction)a).hasCode() || hasUrl)
                {
                    hasCodeScript = " " + a.Name.Text + ".hasCode = true;";
                }
            }

            // Because of the recursion above, children reach Window.listObjects before their
            // parent.
            sHTML += tab + string.Format("Window.listObjects.push({0});{1}\n", a.Name.Text, hasCodeScript);

            return sHTML;
        }
    }
}
