/*
 * Renders a tab control as absolutely positioned HTML: an outer div, a ul of tab headers, and a
 * content panel holding one empty div per tab, whose id matches that header link's href. The
 * HTMLBodyCode getter first derives unique ids from each item's Path. It then lays out the headers
 * in one of two ways: from stored per-tab sizes and locations when tabSizes fits the tab count, or
 * else by measuring the ids with GDI+ text metrics and dealing the tabs evenly into rows. Reading
 * the property has side effects: it replaces itemIds and headerTexts, and on the stored-size path
 * it may append to tabLocations and tabSizes. The padding chosen by the layout then places the
 * content panel beside or below the headers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        public override string HTMLBodyCode
        {
            get
            {
                string name = Name.Text;
                string tooltip = GetTooltipValue();
                // The outer div carries the control's position, size and font; when Format is
                // null, the font size and family come out empty.
                string c = "\t\t\t<div title='" + tooltip + "' id=\"" + name + "\" class=\"ui-tabs\" name=\"" + name +
                    "\" style=\"position:absolute; top:" + Math.Round(Location._Top) + "px; width:" +
                    Math.Round(Size._Width) + "px; height:" + Math.Round(Size._Height) + "px; left:" +
                    Math.Round(Location._Left) + "px; z-index:" + ZIndex +
                    "; background:transparent; border:1px !important; border-color:red; font-size:" +
                    Format?.Size + "px; font-family:'" + Format?.Family + "', sans; font-weight:" +
                    (Format?.Bold == true ? "bold" : "normal") + "; font-style:" +
                    (Format?.Italic == true ? "italic" : "normal") + "; padding:0px;\">\n";

                c += "\t\t\t\t<ul class=\"ui-tabs-nav\" style=\"background:transparent; border:0px !important;\">";

                // Both lists are rebuilt on every read. itemIds supplies the href and container
                // ids for both header loops and for the per-tab divs at the end, so its order must
                // follow TabConfig.ColumnsFields.
                itemIds = new List<string>();
                headerTexts = new List<string>();
                foreach (GTabItem item in TabConfig.ColumnsFields)
                {
                    // Backslashes in the path become hyphens, and a repeated id gets "1" appended
                    // until it is unique, so three items with path a\b give a-b, a-b1 and a-b11.
                    // headerTexts keeps each id before this suffixing.
                    string containerId = item.Path.Replace("\\", "-");
                    headerTexts.Add(containerId);
                    while (itemIds.Contains(containerId))
                    {
                        containerId += "1";
                    }

                    itemIds.Add(containerId);
                }

                var dicColLen = new Dictionary<string, int>();
                int linesNum = 0;
                double idx = 0;
                double maxWidth = 0;
                double maxHeight = 0;

                if (Format != null)
                {
                    // The 1x1 bitmap serves only as a GDI+ surface for measuring; the font is
                    // built in points from Format.
                    var font = new System.Drawing.Font(Format.Family, (float)Format.Size,
                        System.Drawing.GraphicsUnit.Point);
                    var g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
                    foreach (var str in itemIds)
                    {
                        var sizeCol = g.MeasureString(str, font);
                        if (idx + sizeCol.Width + 10 > Size._Width)
                        {
                            linesNum++;
                            idx = 0;
                        }

                        idx += sizeCol.Width + 10f;
                        // The keys are the deduplicated ids, so Add never meets an existing key
                        // here.
                        dicColLen.Add(str, linesNum);
                        if (sizeCol.Width > maxWidth)
                        {
                            maxWidth = sizeCol.Width;
                        }

                        if (sizeCol.Height > maxHeight)
                        {
                            maxHeight = sizeCol.Height;
                        }
                    }

                    // The widest and tallest ids, rounded and padded, become the uniform tab size
                    // used by the fallback layout.
                    maxWidth = Math.Round(maxWidth) + 10;
                    maxHeight = Math.Round(maxHeight) + 6;
                }

                // The greedy line count is kept, but the tabs are redealt evenly: perRow per row,
                // with rest left over. Example: 7 tabs over 2 lines gives perRow 3 and rest 1, so
                // the rows become 0,0,0,1,1,1,2 and the leftover lands on an extra row.
                int rest = TabConfig.ColumnsFields.Count % (linesNum + 1);
                int perRow = TabConfig.ColumnsFields.Count / (linesNum + 1);
                int column = 0;
                int row = 0;
                // The keys are copied to a list first, so the loop overwrites values without
                // enumerating the dictionary it writes to.
                foreach (var key in dicColLen.Keys.ToList())
                {
                    if (column == perRow)
                    {
                        row++;
                        column = 0;
                    }

                    dicColLen[key] = row;
                    column++;
                }

                double padTop = 0, padLeft = 0, padRight = 5.0, padBottom = 5.0;
                // Formatting with the invariant culture keeps a dot as the CSS decimal separator
                // in any locale; every ToString below does the same.
                string borderWidth = 1.5.ToString("0.##", CultureInfo.InvariantCulture);
                column = 0;

                // Stored sizes are used when there is one per tab, or in the vertical orientation
                // (index 1) when a single size can be repeated for every tab.
                bool useTabSizes = tabSizes != null &&
                    (tabSizes.Count == TabConfig.ColumnsFields.Count ||
                     (Orientation.SelectedIndex == 1 && tabSizes.Count == 1));

                if (useTabSizes)
                {
                    if (tabLocations == null)
                    {
                        tabLocations = new List<(double, double)>();
                    }

                    // Vertical single-size case: tabs stack at left 0 from top 0, each one height
                    // lower, and the size is copied until tabSizes has one entry per tab. Example:
                    // 3 tabs of (80, 25) get (0,0), (0,25) and (0,50). A later read with the same
                    // tab count then meets the per-tab condition instead.
                    if (Orientation.SelectedIndex == 1 && tabSizes.Count == 1)
                    {
                        var first = tabSizes.First();
                        var location = (0d, 0d);
                        tabLocations.Add(location);
                        for (int k = 1; k < TabConfig.ColumnsFields.Count; k++)
                        {
                            location.Item2 += first.Item2;
                            tabLocations.Add(location);
                            tabSizes.Add(first);
                        }
                    }
                    else if (tabLocations.Count == 0 && tabSizes.Count > 0)
                    {
                        // Locations are computed only when none are stored, so later reads reuse
                        // them. Each tab is recorded at the current position before the position
                        // advances.
                        var position = (0d, 0d);
                        for (int k = 0; k < TabConfig.ColumnsFields.Count; k++)
                        {
                            tabLocations.Add(position);
                            var tabSize = tabSizes[k];
                            if (Orientation.SelectedIndex == 0)
                            {
                                // When the tab just placed reaches the control width, the next tab
                                // starts a new row one tab-height lower. Example: width 240, tabs
                                // 80 wide and 25 high: tabs sit at left 0, 80 and 160; 160+80
                                // reaches 240, so the fourth goes to (0, 25).
                                if (position.Item1 + tabSize.Item1 >= Size._Width)
                                {
                                    position.Item1 = 0;
                                    position.Item2 += tabSize.Item2;
                                }
                                else
                                {
                                    position.Item1 += tabSize.Item1;
                                }
                            }
                            else
                            {
                                // Vertically, each tab only moves down by its own height.
                                position.Item2 += tabSize.Item2;
                            }
                        }
                    }

                    string background = Background.GetSelectedColorHexaWithOpacity();
                    string headerBackground = BackgroundHeader.GetSelectedColorHexaWithOpacity();
                    string foreColor = Foreground.GetSelectedColorHexaWithOpacity();
                    string fontWeight = Format?.Bold == true ? "bold" : "normal";
                    string borderRadius;
                    double widthOffset;
                    double heightOffset;
                    if (Orientation.SelectedIndex == 0)
                    {
                        borderRadius = $"{CornerSettings.CornerRadius}px {CornerSettings.CornerRadius}px 0px 0px";
                        // The panel starts below the lowest row: the first tab's height plus the
                        // largest top. Example: height 25 with rows at 0 and 25 gives 50. The
                        // spacing is taken off each tab's width, so neighbours keep a gap.
                        padTop = tabSizes.First().Item2 + tabLocations.Max(entry => entry.Item2);
                        padRight = 0.5;
                        widthOffset = Spacing2.CornerRadius;
                        heightOffset = 0;
                    }
                    else
                    {
                        borderRadius = CornerSettings.CornerRadius + "px 0px 0px " + CornerSettings.CornerRadius + "px";
                        // Vertically, the panel starts right of the tab column, which is the first
                        // tab's width wide, and the spacing is taken off each tab's height
                        // instead.
                        padLeft = tabSizes.First().Item1;
                        widthOffset = 0;
                        heightOffset = Spacing2.CornerRadius;
                    }

                    for (int j = 0; j < TabConfig.ColumnsFields.Count; j++)
                    {
                        GTabItem tmp = (GTabItem)TabConfig.ColumnsFields[j];
                        var location = tabLocations[j];
                        var tabSize = tabSizes[j];
                        // linkId drops the hyphens, but href, the span id and the content div keep
                        // them. href must equal "#" plus the id written in the per-tab div loop.
                        string linkId = "link" + name + itemIds[j].Replace("-", "");
                        string href = "#" + name + itemIds[j];
                        string spanId = "span" + name + itemIds[j];
                        string header = tmp.PHeader.Text;
                        string left = location.Item1.ToString("0.##", CultureInfo.InvariantCulture);
                        string top = location.Item2.ToString("0.##", CultureInfo.InvariantCulture);
                        // Width and height also subtract 1.5, the border width written into the
                        // style.
                        string width = (tabSize.Item1 - widthOffset - 1.5).ToString("0.##", CultureInfo.InvariantCulture);
                        string height = (tabSize.Item2 - heightOffset - 1.5).ToString("0.##", CultureInfo.InvariantCulture);
                        // Only the first tab uses the header background; the others use the normal
                        // background.
                        string tabBackground = j == 0 ? headerBackground : background;
                        string liStyle =
                            $"background: {tabBackground}; border-width: {borderWidth}px; border-radius: {borderRadius}; border-color: #808080; position: absolute; top: {top}px; left: {left}px; width: {width}px; height: {height}px; padding: 0px; margin: 0px; text-align: center;";
                        string linkStyle = "left: 0px; width: 100%; padding: 0px; outline: none; min-height: 20px; color: " + foreColor + ";";
                        string spanStyle = "line-height: 20px; vertical-align: middle; font-weight: " + fontWeight;
                        c += $"\n\t\t\t\t\t<li id=\"{linkId}\" style=\"{liStyle}\"><a href=\"{href}\" style=\"{linkStyle}\"><span id=\"{spanId}\" style=\"{spanStyle}\">{header}</span></a></li>";
                    }
                }
                else
                {
                    for (int j = 0; j < TabConfig.ColumnsFields.Count; j++)
                    {
                        GTabItem tmp = (GTabItem)TabConfig.ColumnsFields[j];
                        string liStyle = "";
                        string linkStyle = "";
                        string spanStyle = " style=\"";
                        // Absolute placement applies horizontally only when measuring produced
                        // more than one line. A single horizontal line, or a layout without
                        // Format, falls through to plain flow spaced by margin-right.
                        if (Orientation != null && Orientation.SelectedIndex == 0 && linesNum > 0)
                        {
                            string key = tmp.Path.Replace("\\", "-");
                            // Rows before the last split the width among perRow tabs; the last row
                            // splits it among rest when there are leftovers. Example: width 300,
                            // perRow 3, rest 1: tabs on rows 0 and 1 are 100px wide, and the lone
                            // tab on row 2 is 300px.
                            double tabWidth = Math.Floor(Size._Width /
                                (dicColLen[key] < dicColLen.Values.Last() || rest == 0 ? perRow : rest));
                            // Each row is maxHeight tall below a 5px margin; left adds the tab
                            // width plus the spacing for each earlier column. Example: tabWidth
                            // 100, spacing 4, column 2 gives 100*2+5+2*4 = 213.
                            liStyle = " position:absolute; top:" + (dicColLen[key] * maxHeight + 5) + "px; left:" +
                                      ((column == 0 ? 5 : tabWidth * column + 5) + column * Spacing2.CornerRadius) +
                                      "px; width:" + tabWidth + "px; height:" + maxHeight + "px; text-align:center;";
                            linkStyle = "width:" + (tabWidth - 15) + "px;";
                            spanStyle += "margin-left:-10px; ";
                            column++;
                            // column wraps at perRow, in step with the row dealing above.
                            if (column == perRow)
                            {
                                column = 0;
                            }
                        }
                        else if (Orientation != null && Orientation.SelectedIndex == 1 && maxWidth > 0)
                        {
                            // With a measured size, vertical tabs stack down from 5px, each
                            // maxHeight plus the spacing below the last. Example: maxHeight 26,
                            // spacing 4 and j 2 give 26*2+5+8 = 65.
                            liStyle = " position:absolute; top:" + ((j == 0 ? 5 : maxHeight * j + 5) + j * Spacing2.CornerRadius) +
                                      "px; left:5px; width:" + maxWidth + "px; height:" + maxHeight + "px;";
                            linkStyle = "left:0px; width:" + (maxWidth - 15) + "px; ";
                        }

                        // The span's style attribute is opened by spanStyle's initial value and
                        // closed here; the text colour is the foreground without opacity.
                        spanStyle += "line-height:20px; vertical-align:middle; font-weight:" +
                                     (Format?.Bold == true ? "bold" : "normal") + ";color: " +
                                     Foreground.GetSelectedColorHexaWithoutOpacity() + "\"";
                        linkStyle += " padding:0px 12px;";
                        // Top corners are rounded horizontally and left corners otherwise,
                        // including when Orientation is null.
                        string radius = Orientation == null || Orientation.SelectedIndex != 0
                            ? CornerSettings.CornerRadius + "px 0px 0px " + CornerSettings.CornerRadius + "px"
                            : CornerSettings.CornerRadius + "px " + CornerSettings.CornerRadius + "px 0px 0px";
                        // Backslashes in the header text are doubled. The right margin is read
                        // from orientationCombo rather than Orientation and adds the spacing plus
                        // 2px between flowing tabs.
                        c += "\n\t\t\t\t\t<li id=\"link" + name + itemIds[j].Replace("-", "") + "\" style=\"background:" +
                             Background.GetSelectedColorHexaWithOpacity() + "; border-width: " + borderWidth +
                             "px; border-radius:" + radius + "; border-color:#808080; margin-right:" +
                             (orientationCombo.SelectedIndex == 0 ? Spacing2.CornerRadius + 2 : 0) +
                             "px; margin-bottom:0px; margin-left:-2px;" + liStyle + "\"><a href=\"#" + name + itemIds[j] +
                             "\" style=\"" + linkStyle + "outline:none; min-height: 20px;\"><span id=\"span" + name +
                             itemIds[j] + "\"" + spanStyle + ">" + tmp.PHeader.Text.Replace("\\", "\\\\") +
                             "</span></a></li>";
                    }

                    // Example for the horizontal case: maxHeight 26 with a highest row of 2 gives
                    // 26*3-7 = 71.
                    if (Orientation == null || Orientation.SelectedIndex == 0)
                    {
                        // Horizontally, the panel starts below the last row the tabs were dealt
                        // to, including rows of leftover tabs, pulled up 7px so it overlaps the
                        // tab strip.
                        padTop = maxHeight * ((dicColLen.Count > 0 ? dicColLen.Values.Max() : linesNum) + 1) - 7;
                    }
                    else
                    {
                        padTop = 0;
                    }

                    // Horizontal layouts need no left offset; vertical ones move the panel past
                    // the maxWidth-wide tab column plus 1px.
                    padLeft = Orientation == null || Orientation.SelectedIndex == 0 ? 0 : maxWidth + 1;
                }

                c += "\n\t\t\t\t</ul>\n";
                // Each scroll flag maps to CSS overflow: auto when it is set, hidden otherwise.
                string overflowx = HorizontalScroll.Value ? "auto" : "hidden";
                string overflowy = VerticalScroll.Value ? "auto" : "hidden";

                // The content panel is inset by the pad values from the chosen layout and sits
                // behind the tabs at z-index -5. Its top-left corner stays square while the other
                // three use the corner radius.
                c += "\t\t\t\t<div id=\"" + ("div" + Name.Text) + "\" style=\"position:absolute; top: " +
                     padTop.ToString("0.##", CultureInfo.InvariantCulture) + "px; left: " +
                     padLeft.ToString("0.##", CultureInfo.InvariantCulture) + "px; bottom:" +
                     padBottom.ToString("0.##", CultureInfo.InvariantCulture) + "px; right:" +
                     padRight.ToString("0.##", CultureInfo.InvariantCulture) + "px; z-index:-5; border: " +
                     borderWidth + "px solid #808080; " +
                     $"border-radius:0px {CornerSettings.CornerRadius}px {CornerSettings.CornerRadius}px {CornerSettings.CornerRadius}px; overflow-x: " +
                     overflowx + "; overflow-y: " + overflowy + ";" +
                     Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) +
                     ";\">\n";

                // One empty container per tab, in itemIds order, is the target of each header
                // link.
                for (int j = 0; j < TabConfig.ColumnsFields.Count; j++)
                {
                    c += "\t\t\t\t\t<div id=\"" + name + itemIds[j] + "\"></div>\n";
                }

                // Closes the content panel and the outer div opened at the start.
                c += "\t\t\t\t</div>\n\t\t\t</div>\n";
                return c;
            }
        }
    }
}
