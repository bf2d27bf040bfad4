/*
 * Builds the HTML template for one table row of the tag viewer and returns it with placeholder
 * tokens such as {=INDEX=} still in it. It walks the configured columns and emits one styled cell
 * per column, whose body comes from that column's graphic object. Before the cells it may add a
 * header spacer cell, and between cells it may add gap cells. A dynamic background colour becomes
 * attributes that name a tag and an optional parsed expression.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using Kernel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        private string BuildTableHtml()
        {
            // The row list is created and tags are resolved only on the first call; later calls
            // reuse the existing rows.
            if (rows == null)
            {
                rows = new Containers.TagViewerRowList(config.ColumnsFields);
                ResolveTags();
            }

            var HTMLInstructions = "";

            HTMLInstructions += "<tr name=\"Line{=INDEX=}\">";

            // When the header is shown, a 5px light grey cell leads the row.
            HTMLInstructions += (ShowHeader.Value ? "<td width=\"5\" style=\"background-color: lightgrey; border: 0px; \"></td>" : "");

            var i = 0;

            using (var enumerator = config.ColumnsFields.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var itm = enumerator.Current;

                    var colorval = itm.Background.GetSelectedColorHexaWithOpacity(null, null, null);
                    var fontcolorval = itm.Foreground.GetSelectedColorHexaWithOpacity(null, null, null);

                    // Cell height is 90% of RowHeight, and a decimal comma becomes a dot for CSS,
                    // so a RowHeight of 25 gives "22.5".
                    var heightval = (RowHeight.Value * 0.9).ToString().Replace(',', '.');
                    var cssHeight = " height:" + heightval + "px; ";

                    var lstyleStart = "style=\" overflow: hidden; ";
                    var lstyle = " color:" + fontcolorval + ";";

                    // A non-transparent background replaces lstyle outright, so the font colour
                    // rule is not kept in that case.
                    if (!itm.Background.IsTransparentBrush)
                    {
                        if (itm.Background.SelectedBrush is System.Windows.Media.ImageBrush)
                        {
                            // Single quotes in the image value are backslash-escaped, and the
                            // image is sized to the column width and the cell height.
                            lstyle = " background:" + colorval.Replace("'", "\\'") + " no-repeat center;background-size: " + itm.Width.ToString().Replace(',', '.') + "px " + heightval + "px; ";
                        }
                        else
                        {
                            lstyle = " background-color:" + colorval + "; ";
                        }
                    }

                    var index = config.ColumnsFields.IndexOf(itm).ToString();

                    var sclass = "Column" + index;

                    // For column index 2 this yields the token {=COLUMN2=VAL=}.
                    var htmlcellvalue = "{=" + sclass.ToUpper() + "=VAL=}";

                    var lcolor = "";
                    var DynColorProvider = "";
                    var valDynColor = "";

                    if (itm.Background.IsDynamic && !string.IsNullOrEmpty(itm.Background.Expression.Expression))
                    {
                        // The exact expression "val" uses the cell's own value token as the colour
                        // tag; any other expression is parsed, and its double quotes become \' so
                        // it fits inside the expr attribute.
                        if (itm.Background.Expression.Expression != "val")
                        {
                            DynColorProvider = ParentDocument.Parse(itm.Background.Expression.Expression, out valDynColor, false, true).TrimEnd('\n');
                            DynColorProvider = DynColorProvider.Replace("\"", "\\'");
                        }
                        else
                        {
                            valDynColor = htmlcellvalue;
                        }

                        if (!string.IsNullOrEmpty(valDynColor))
                        {
                            var exprSection = string.IsNullOrEmpty(DynColorProvider) ? "" : $" expr= \"{DynColorProvider}\" ";
                            // Surrounding whitespace and trailing '$' characters are removed
                            // before the tag is written into the attribute.
                            valDynColor = valDynColor.Trim().TrimEnd('$');
                            lcolor = $" propName=\"DynColor\" tag=\"{valDynColor}\" {exprSection}";
                        }
                    }

                    var buttonBorder = "";
                    if (itm.ColumnType == "Button")
                    {
                        buttonBorder = "border: 1px solid rgba(0, 0, 0, 1);";
                    }

                    // fontStyleFlag is a shared field overwritten for every column, so after the
                    // loop it holds the last column's value.
                    fontStyleFlag = itm.ColumnType == "CheckBox";

                    string FontStyle2 = Font.GetHTMLFontStyle(itm.ColumnType == "CheckBox");

                    // Button and checkbox objects get a transparent background, and buttons also
                    // get a border, in the style passed to their body.
                    var cellStyle = FontStyle2 + lstyle + ((itm.GraphicObject is Graphics.Objects.ItemObjects.GItemButton || itm.GraphicObject is Graphics.Objects.ItemObjects.GItemCheckBox) ? "background-color:rgba(0, 0, 0, 0); " + buttonBorder : "");

                    // Gap cells go only between columns, never before the first one.
                    if (i > 0 && SpaceBetweenCells.Value > 0)
                    {
                        HTMLInstructions += @"<td width=""" + SpaceBetweenCells.Value.ToString() + @""" style=""background-color:transparent; border-style:none;" + buttonBorder + @"""></td>";
                    }

                    HTMLInstructions += "<td id=\"" + Name.Text + itm.InternalPath + "\"" + " name=\"" + itm.InternalPath + "\" class=\"" + sclass + "\" " + lcolor + lstyleStart + Font.GetHTMLFontStyle(fontStyleFlag) + lstyle + "\">";

                    // Newlines and tabs are stripped so the row's markup stays on one line.
                    HTMLInstructions += itm.GraphicObject.GetHTMLBody("1", index, htmlcellvalue, Name.Text, itm.InputEnabled, itm.Width, RowHeight.Value * 0.9, cssHeight, cellStyle, true).Replace("\n", "").Replace("\t", "");

                    HTMLInstructions += "</td>";

                    i = i + 1;
                }
            }

            HTMLInstructions += "</tr>";

            return HTMLInstructions;
        }

        /// <summary>
        /// Tooltips for this object are wrapped in a div element.
        /// </summary>
        public override string HTMLToolTipPrefix
        {
            get
            {
                return "div";
            }
        }
    }
}
