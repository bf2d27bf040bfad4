/*
 * Finds out whether the grid's bound tag is a dynamic vector and writes the grid's HTML page
 * markup and CSS. CheckHTMLTag puts a leading "@" on DataSource.Tag and looks it up through a tag
 * enumerator over the parent document's screen tags. If that lookup fails it falls back to
 * ResolveTagName, and at the end it sets hasDynamicVector. HTMLHeadCode writes a style block whose
 * selectors all start with "#div" plus the object name. HTMLBodyCode writes elements with ids
 * built the same way, so a change to one naming scheme must be made in the other as well.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Text;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region IEventHandler Members

        /// <summary>
        /// An empty tag, or any exception during the lookup or inside ResolveTagName, makes the
        /// method return early, and hasDynamicVector then keeps its earlier value.
        /// </summary>
        public void CheckHTMLTag()
        {
            // Both lookup results stay null unless the enumerator's first result has no error.
            String data = DataSource.Tag;
            Object tagObject = null;
            ITypeString tagTypeString = null;

            if (string.IsNullOrEmpty(data))
                return;

            try
            {
                // Adds the "@" only when it is missing, so "Tank1" and "@Tank1" both become
                // "@Tank1".
                String mainTag = data;
                if (!data.StartsWith("@"))
                    mainTag = "@" + data;

                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(mainTag, ParentDocument.ScreenTags.Dic);

                // Only the first item the enumerator yields is checked, and only when its error
                // code is NoError.
                if (enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    // TagsMap is read with the upper-cased main tag, so the lookup ignores case;
                    // any exception here falls to the catch below.
                    tagObject = TagManager.TagsMap[enumerator.Current.MainTag.ToUpper()];
                    tagTypeString = enumerator.FindTag(enumerator.Current);
                }
                enumerator.Dispose();
                enumerator = null;
            }
            catch
            {
                return;
            }

            // If either result is missing, the trimmed name goes to ResolveTagName. When that call
            // succeeds, the method goes on with tagTypeString as the enumerator left it.
            if (tagObject == null || tagTypeString == null)
            {
                try
                {
                    ResolveTagName(data.Trim(), false);
                }
                catch (Exception)
                {
                    return;
                }
            }

            // "is" gives false for null, so an unresolved tag type clears hasDynamicVector.
            hasDynamicVector = (tagTypeString is Kernel.Tag.DynamicVector);
        }

        /// <summary>
        /// HTML head code.
        /// </summary>
        public override String HTMLHeadCode
        {
            get
            {
                // The header row height is the rounded font size plus 6. For example, 12.4 rounds
                // to 12 and gives 18px. Math.Round rounds halves to even, so 12.5 also gives 12.
                int topHeader = (int)Math.Round(Font.Size, 0) + 6;

                StringBuilder str = new StringBuilder(base.HTMLHeadCode);

                str.Append($"\t\t<style type='text/css'>\n");
                // Each selector starts with "#div" plus the name, which matches the id of the
                // inner div written in HTMLBodyCode, so these styles reach only this grid.
                str.Append($"\t\t#div{Name.Text} .bDiv {{\n");
                // The background declaration is built for the object's full size, with
                // ParentDocument's web relative path, or null when there is no parent document.
                str.AppendFormat("\t\t\t{0};\n", Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath, false));
                str.Append($"\t\t}}\n\n");

                str.Append($"\t\t#div{Name.Text} {{\n");
                str.Append($"\t\t\tborder: 1px solid #39F;\n");
                str.Append($"\t\t\toverflow: hidden;\n");
                str.Append($"\t\t}}\n\n");

                str.Append($"\t\t#div{Name.Text} table thead tr th {{\n");
                str.AppendFormat("\t\t\t{0};\n", ColumnHeaderBgd.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath, false));
                str.AppendFormat("\t\t\tcolor: {0};\n", ColumnHeaderFgd.GetSelectedColorHexaWithOpacity());
                str.AppendFormat("\t\t\theight: {0}px !important;\n", topHeader);
                str.Append($"\t\t}}\n\n");

                // Ordinary body cells and their text inputs share the line color. Rows with class
                // erow use the alternate color, and cells with class highlight override both with
                // !important.
                str.Append($"\t\t#div{Name.Text} table tbody tr td,\n");
                str.Append($"\t\t#div{Name.Text} table tbody tr td div input[type=text] {{\n");
                str.AppendFormat("\t\t\tbackground: {0};\n", LineColor.GetSelectedColorHexaWithOpacity());
                str.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                str.Append($"\t\t}}\n\n");

                str.Append($"\t\t#div{Name.Text} table tbody tr.erow td,\n");
                str.Append($"\t\t#div{Name.Text} table tbody tr.erow td div input[type=text] {{\n");
                str.AppendFormat("\t\t\tbackground: {0};\n", AltLineColor.GetSelectedColorHexaWithOpacity());
                str.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                str.Append($"\t\t}}\n\n");

                str.Append($"\t\t#div{Name.Text} table tbody tr td.highlight,\n");
                str.Append($"\t\t#div{Name.Text} table tbody tr td.highlight div input[type=text] {{\n");
                str.AppendFormat("\t\t\tbackground: {0} !important;\n", SelectedLine.GetSelectedColorHexaWithOpacity());
                str.AppendFormat("\t\t\tcolor: {0};\n", Foreground.GetSelectedColorHexaWithOpacity());
                str.Append($"\t\t}}\n\n");

                // Removes the default border from the text inputs inside cells in every row state.
                str.Append($"\t\t#div{Name.Text} table tbody tr td div input[type=text],\n");
                str.Append($"\t\t#div{Name.Text} table tbody tr.erow td div input[type=text],\n");
                str.Append($"\t\t#div{Name.Text} table tbody tr.highlight td div input[type=text] {{\n");
                str.Append($"\t\t\tborder: 0;\n");
                str.Append($"\t\t}}\n\n");

                str.Append($"\t\t#div{Name.Text} table tbody tr td.highlightInput div input[type=text] {{\n");
                str.Append($"\t\t\tbackground: #FFF !important;\n");
                str.Append($"\t\t}}\n\n");

                // Cells with class "first" get the row header colors with !important, so they win
                // over the row and alternate line backgrounds set above.
                str.Append($"\t\t#div{Name.Text} table tbody tr td.first {{\n");
                str.AppendFormat("\t\t\tbackground: {0} !important;\n", RowHeaderBgd.GetSelectedColorHexaWithOpacity());
                str.AppendFormat("\t\t\tcolor: {0} !important;\n", RowHeaderFgd.GetSelectedColorHexaWithOpacity());
                str.Append($"\t\t}}\n");

                // Elements with class columnHeader inside the grid are hidden.
                str.Append($"\t\t#div{Name.Text} .columnHeader {{\n");
                str.Append($"\t\t\tdisplay: none;\n");
                str.Append($"\t\t}}\n");

                // With grid lines on, every body cell except the first in its row gets a black
                // border, and header cells get a transparent 1px border.
                if (ShowGridLines.Value)
                {
                    str.Append($"\t\t#div{Name.Text} .bDiv td:not(:first-child) {{\r\n");
                    str.Append("\t\t\tborder: 1px solid black;\n");
                    str.Append($"\t\t}}\n");

                    str.Append($"\t\t#div{Name.Text} .hDiv th {{\r\n");
                    str.Append($"\t\t\tborder: 1px solid transparent;\n");
                    str.Append($"\t\t}}\n");
                }

                str.Append("\t\t</style>\n");

                return str.ToString();
            }
        }

        /// <summary>
        /// HTML head script.
        /// </summary>
        public override string HTMLHeadScript
        {
            get
            {
                // Adds nothing to the base script.
                return base.HTMLHeadScript;
            }
        }

        /// <summary>
        ///  HTML body code.
        /// </summary>
        public override String HTMLBodyCode
        {
            get
            {
                // The same background value is set inline on the inner div.
                String background = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath, false);
                String tooltip = GetTooltipValue();

                // The outer div is placed absolutely at the object's truncated top and left, using
                // the object's ZIndex.
                String Proc = "\t\t\t<div id=\"mainDiv" + this.Name.Text + "\" name=\"mainDiv" + this.Name.Text + "\" style=\"position:absolute; background-color:transparent; top:" + ((int)Location._Top).ToString() + "px; left:" + ((int)Location._Left).ToString() + "px; z-index:" + ZIndex.ToString() + ";\">\n";
                // The inner div is 37px shorter than the object's rounded height. For example, a
                // height of 237.6 gives 238 - 37 = 201px. It uses the rounded width and the
                // object's font settings.
                Proc += $"\t\t\t\t<div id=\"div" + this.Name.Text + "\" title=\"" + tooltip + "\" style=\"" + background + "; height:" + ((int)Math.Round(Size._Height, 0) - 37).ToString() + "px; width:" + ((int)Math.Round(Size._Width, 0)).ToString() + "px; font-size:" + Font.Size.ToString() + "px; font-family:'" + Font.Family + "', sans; font-weight:" + (Font.Bold == true ? "bold" : "normal") + "; font-style:" + (Font.Italic == true ? "italic" : "normal") + "; z-index:-1;\">\n";
                Proc += "\t\t\t\t\t<table id=\"tbl" + this.Name.Text + "\" style=\"font-size:" + Font.Size.ToString() + "px; font-family:'" + Font.Family + "', sans; font-weight:" + (Font.Bold == true ? "bold" : "normal") + "; font-style:" + (Font.Italic == true ? "italic" : "normal") + ";\">\n";

                // The thead and tbody are written empty; this markup puts no rows in them.
                Proc += "\t\t\t\t\t\t<thead>\n";
                Proc += "\t\t\t\t\t\t</thead>\n";

                Proc += "\t\t\t\t\t\t<tbody>\n";
                Proc += "\t\t\t\t\t\t</tbody>\n";

                Proc += "\t\t\t\t\t</table>\n";

                Proc += $"\t\t\t\t</div>\n";

                // The navigation bar starts hidden. It holds begin/back buttons, an index box that
                // starts at "0", and forward/end buttons.
                Proc += $"\t\t\t\t<div id=\"control" + this.Name.Text + "\" style=\"display:none; text-align:center; margin-top:5px;\">\n";
                Proc += "\t\t\t\t\t<button name=\"begin\" style=\"overflow:hidden; outline:none; top:0px; width:30px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px;vertical-align:middle;\">|<<</button>\n";
                Proc += "\t\t\t\t\t<button name=\"back\" style=\"overflow:hidden; outline:none; top:0px; width:25px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px; margin-left:-2px;vertical-align:middle;\"><</button>\n";
                // On mouse down the index box calls VirtualKeyboardToPopups, and its return value
                // goes to ChangeDepth on the script object named after the grid.
                Proc += "\t\t\t\t\t<input name=\"index\" id=\"" + Name.Text + "_ControlInput\" type=\"text\" value=\"0\" onmousedown=\"VirtualKeyboardToPopups(" + Name.Text + "_ControlInput, function (returnValue) { " + Name.Text + ".ChangeDepth(returnValue); })\" style=\"overflow:hidden; outline:none; top:1px; width:35px; height:22px; text-align:center; margin-left:-2px; margin-right:-2px;vertical-align:middle;\"></input>\n";
                Proc += "\t\t\t\t\t<button name=\"foward\" style=\"overflow:hidden; outline:none; top:0px; width:25px; height:22px; font-size:11px; text-align:center; border-width:1px; margin-right:-2px;\"vertical-align:middle;>></button>\n";
                Proc += "\t\t\t\t\t<button name=\"end\" style=\"overflow:hidden; outline:none; top:0px; width:30px; height:22px; font-size:11px; text-align:center; border-radius:0; border-width:1px;vertical-align:middle;\">>>|</button>\n";
                Proc += "\t\t\t\t</div>\n";

                Proc += $"\t\t\t</div>\n\n";

                return Proc;
            }
        }

        /// <summary>
        /// "div" matches the prefix of the inner div's id, and that div carries the tooltip in its
        /// title attribute.
        /// </summary>
        public override string HTMLToolTipPrefix
        {
            get
            {
                return "div";
            }
        }

        #endregion
    }
}
