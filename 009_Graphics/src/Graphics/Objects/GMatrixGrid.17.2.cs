/*
 * Builds the HTML that a matrix grid widget adds to a generated web page: a CSS block for the page
 * head and a body skeleton of nested divs, an empty table and a hidden paging bar. The head and
 * the body both build element ids from Name.Text with the prefixes "mainDiv", "div", "tbl" and
 * "control", so the head's selectors only match the body when both come from the same name. No
 * rows or header cells are written here: thead and tbody stay empty, and the classes styled in the
 * head (erow, highlight, highlightInput, first) have to be added to the markup elsewhere.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Text;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region PROPERTIES
        public override string HTMLHeadCode
        {
            get
            {
                // Header row height in pixels is the rounded font size plus 6; a size of 11.6
                // rounds to 12 and gives 18px. Math.Round with no mode rounds halves to even, so
                // 12.5 gives 12.
                int textSize = (int)Math.Round(Font.Size, 0) + 6;

                // Starts from the base class head code, so the inherited markup is kept and this
                // style block follows it.
                StringBuilder hTMLHeadCode = new StringBuilder(base.HTMLHeadCode);
                hTMLHeadCode.Append("\t\t<style type='text/css'>\n");
                // Doubled braces in the format strings come out as literal CSS braces, and {0}
                // takes the widget name.
                hTMLHeadCode.AppendFormat("\t\t#div{0} .bDiv {{\n", Name.Text);
                // The null-conditional passes a null web path when the widget has no parent
                // document.
                hTMLHeadCode.AppendFormat("\t\t\t{0};\n", Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath));
                hTMLHeadCode.Append("\t\t}\n\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} {{\n", Name.Text);
                hTMLHeadCode.Append("\t\t\tborder: 1px solid #39F;\n");
                hTMLHeadCode.Append("\t\t\toverflow: hidden;\n");
                hTMLHeadCode.Append("\t\t}\n\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} table thead tr th {{\n", Name.Text);
                // Column header cells get their own background, sized from the whole widget, and a
                // colour that includes opacity.
                hTMLHeadCode.AppendFormat("\t\t\t{0};\n", ColumnHeaderBgd.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath));
                hTMLHeadCode.AppendFormat("\t\t\tcolor: {0};\n", ColumnHeaderFgd.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.AppendFormat("\t\t\theight: {0}px !important;\n", textSize);
                hTMLHeadCode.Append("\t\t}\n\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td,\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text] {{\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t\tbackground: {0};\n", LineColor.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.Append("\t\t}\n\n");
                // Rows with the erow class, and the text inputs inside them, use AltLineColor, so
                // they alternate with the LineColor rows above.
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr.erow td,\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text] {{\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t\tbackground: {0};\n", AltLineColor.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.Append("\t\t}\n\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td.highlight,\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td.highlight div input[type=text] {{\n", Name.Text);
                // The !important lets the selected-cell colour override the line and
                // alternate-line backgrounds set above.
                hTMLHeadCode.Append("\t\t\tbackground: " + SelectedLine.GetSelectedColorHexaWithOpacity() + " !important;\n");
                hTMLHeadCode.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                hTMLHeadCode.Append("\t\t}\n\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td div input[type=text],\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr.erow td div input[type=text],\n", Name.Text);
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr.highlight td div input[type=text] {{\n", Name.Text);
                hTMLHeadCode.Append("\t\t\tborder: 0;\n");
                hTMLHeadCode.Append("\t\t}\n\n");
                // An input inside a cell marked highlightInput gets a white background, which
                // overrides the highlight colour through !important.
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td.highlightInput div input[type=text] {{\n", Name.Text);
                hTMLHeadCode.Append("\t\t\tbackground: #FFF !important;\n");
                hTMLHeadCode.Append("\t\t}\n\n");
                // Cells with the first class take the row header colours, forced with !important
                // over every row rule.
                hTMLHeadCode.AppendFormat("\t\t#div{0} table tbody tr td.first {{\n", Name.Text);
                hTMLHeadCode.Append("\t\t\tbackground: " + RowHeaderBgd.GetSelectedColorHexaWithOpacity() + " !important;\n");
                hTMLHeadCode.Append("\t\t\tcolor: " + RowHeaderFgd.GetSelectedColorHexaWithOpacity() + " !important;\n");
                hTMLHeadCode.Append("\t\t}\n");
                hTMLHeadCode.AppendFormat("\t\t#div{0} .columnHeader {{\n", Name.Text);
                hTMLHeadCode.Append("\t\t\tdisplay: none;\n");
                hTMLHeadCode.Append("\t\t}\n");
                // Grid lines are emitted only when ShowGridLines is set. The first body column is
                // left out through :not(:first-child), and header cells get a transparent 1px
                // border of the same width.
                if (ShowGridLines.Value)
                {
                    hTMLHeadCode.AppendFormat("\t\t#div{0} .bDiv td:not(:first-child) {{\r\n", Name.Text);
                    hTMLHeadCode.Append("\t\t\tborder: 1px solid black;\n");
                    hTMLHeadCode.Append("\t\t}\n");
                    hTMLHeadCode.AppendFormat("\t\t#div{0} .hDiv th {{\r\n", Name.Text);
                    hTMLHeadCode.Append("\t\t\tborder: 1px solid transparent;\n");
                    hTMLHeadCode.Append("\t\t}\n");
                }
                hTMLHeadCode.Append("\t\t</style>\n");
                return hTMLHeadCode.ToString();
            }
        }

        /// <summary>
        /// Adds no script of its own and returns the base class script unchanged.
        /// </summary>
        public override string HTMLHeadScript => base.HTMLHeadScript;

        public override string HTMLBodyCode
        {
            get
            {
                // The same background string as the .bDiv rule in the head, here applied inline on
                // the inner div.
                var widgetBackground = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath);

                string sTooltip = GetTooltipValue();
                // The outer div is absolutely placed at Location, with top and left cut to whole
                // pixels, and stacked by ZIndex.
                string sResponse = "\t\t\t<div id=\"mainDiv" + Name.Text + "\" name=\"mainDiv" + Name.Text + "\" style=\"position:absolute; background-color:transparent; top:" + ((int)Location._Top) + "px; left:" + ((int)Location._Left) + "px; z-index:" + ZIndex + ";\">\n";
                // The inner div is the widget height, rounded, minus 37px; a height of 237 gives
                // 200px, and the control div follows it. A null or false Font.Bold or Font.Italic
                // gives "normal".
                sResponse += "\t\t\t\t<div id=\"div" + this.Name.Text + "\" title=\"" + sTooltip + "\" style=\"" + widgetBackground + "; height:" + ((int)Math.Round(Size._Height, 0) - 37) + "px; width:" + ((int)Math.Round(Size._Width, 0)) + "px; font-size:" + this.Font.Size + "px; font-family:'" + this.Font.Family + "', sans; font-weight:" + (Font.Bold == true ? "bold" : "normal") + "; font-style:" + (Font.Italic == true ? "italic" : "normal") + "; z-index:-1;\">\n";
                sResponse += "\t\t\t\t\t<table id=\"tbl" + this.Name.Text + "\" style=\"font-size:" + this.Font.Size + "px; font-family:'" + this.Font.Family + "', sans; font-weight:" + (Font.Bold == true ? "bold" : "normal") + "; font-style:" + (Font.Italic == true ? "italic" : "normal") + ";\">\n";
                // Header and body are left empty here.
                sResponse += "\t\t\t\t\t\t<thead>\n";
                sResponse += "\t\t\t\t\t\t</thead>\n";
                sResponse += "\t\t\t\t\t\t<tbody>\n";
                sResponse += "\t\t\t\t\t\t</tbody>\n";
                sResponse += "\t\t\t\t\t</table>\n";
                sResponse += "\t\t\t\t</div>\n";
                // The paging bar starts with display:none. It holds begin and back buttons, an
                // index box that starts at 0, and foward and end buttons.
                sResponse = sResponse + "\t\t\t\t<div id=\"control" + this.Name.Text + "\" style=\"display:none; text-align:center; margin-top:5px;\">\n";
                sResponse += "\t\t\t\t\t<button name=\"begin\" style=\"overflow:hidden; outline:none; top:0px; width:30px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px;vertical-align:middle;\">|<<</button>\n";
                sResponse += "\t\t\t\t\t<button name=\"back\" style=\"overflow:hidden; outline:none; top:0px; width:25px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px; margin-left:-2px;vertical-align:middle;\"><</button>\n";
                // On mousedown the input's id goes unquoted to VirtualKeyboardToPopups, so the
                // page script resolves it as a global name. The callback hands the entered value
                // to ChangeDepth on the script object named after the widget.
                sResponse += "\t\t\t\t\t<input name=\"index\" id=\"" + Name.Text + "_ControlInput\" type=\"text\" value=\"0\" onmousedown=\"VirtualKeyboardToPopups(" + this.Name.Text + "_ControlInput, function (returnValue) { " + this.Name.Text + ".ChangeDepth(returnValue); })\" style=\"overflow:hidden; outline:none; top:1px; width:35px; height:22px; text-align:center; margin-left:-2px; margin-right:-2px;vertical-align:middle;\"></input>\n";
                sResponse += "\t\t\t\t\t<button name=\"foward\" style=\"overflow:hidden; outline:none; top:0px; width:25px; height:22px; font-size:11px; text-align:center; border-width:1px; margin-right:-2px;vertical-align:middle;\">></button>\n";
                sResponse += "\t\t\t\t\t<button name=\"end\" style=\"overflow:hidden; outline:none; top:0px; width:30px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px;vertical-align:middle;\">>>|</button>\n";
                sResponse += "\t\t\t\t</div>\n";
                sResponse += "\t\t\t</div>\n\n";

                return sResponse;
            }
        }

        /// <summary>
        /// "div" matches the inner div id ("div" plus the name), which is the element that carries
        /// the tooltip title.
        /// </summary>
        public override string HTMLToolTipPrefix => "div";
        #endregion
    }
}
