/*
 * Generates the web markup and scripts for a tag grid shown with the flexigrid jQuery plugin. The
 * body code writes an absolutely positioned div named "div" plus the object name, holding an empty
 * table named "tbl" plus the object name. The head script selects those same ids to turn the table
 * into a grid, style it and hide columns. The reload code re-subscribes the grid to its data
 * source when the object is dynamic or enabled.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Linq;
using System.Text;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe de MultiTagViewer (Objeto de Visualização de Tags com grid em modo tabular.)
    /// </summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// página web da classe
        /// </summary>
        public override string HTMLHeadScript
        {
            get
            {
                string retStr = base.HTMLHeadScript;
                double height;
                if (ShowHeader.Value)
                {
                    // With a header, the font size is taken off the grid height, e.g. Size.Height
                    // 200 and font size 12 give 189; without a header, 200 gives 201.
                    height = Size.Height - font.Size + 1;
                }
                else
                {
                    height = Size.Height + 1;
                }
                // Clamps the grid height to at least 35 pixels, so a small or negative result
                // still yields a usable grid.
                height = Math.Max(35, height);
                // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so
                // 188.5 becomes 188.
                string valHighString = Convert.ToInt32(height).ToString().Replace(",", ".");
                string headScript = "", columnsHide = "";
                headScript += string.Format("\n\t\t\t$('#tbl{0}').flexigrid({{height:'{1}', width:'100%', singleSelect: true, resizable: false, showToggleBtn: false, colMove: false}});", Name.Text, valHighString);
                // Removes the inline style the plugin puts on the wrapper, so the grid is sized by
                // the enclosing div.
                headScript += string.Format("\n\t\t\t$('#div{0}').find('.flexigrid').removeAttr('style');", Name.Text);
                headScript += string.Format("\n\t\t\t$('#div{0}').find('.bDiv').css('overflow', 'auto');\n", Name.Text);
                foreach (MultiTagViewerItem item in Config.ColumnsFields)
                {
                    // The column number is the item's position in ColumnsFields, counting from
                    // zero.
                    int index = config.ColumnsFields.IndexOf(item);
                    string colID = index.ToString();
                    // Only an IsVisible expression that is literally "false", in any letter case,
                    // hides a column here; any other expression leaves it shown.
                    if (item.IsVisible.Expression.ToUpper() == "FALSE")
                    {
                        columnsHide = string.Format("\t\t\t{0}.HideColumn({1});\n", Name.Text, colID);
                        headScript += columnsHide;
                    }
                }
                retStr += headScript;

                return retStr;

            }
        }

        /// <summary>
        /// página web da classe
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                StringBuilder str = new StringBuilder();
                // The background is computed for the object's full size and resolved against the
                // parent document's web path, if there is one.
                string background = Background.GetHTML("background", Size.Width, Size.Height, ParentDocument?.WebRelativePath, false, null);
                string tooltip = this.GetTooltipValue();

                string valWidthString = Convert.ToInt32(Size.Width).ToString().Replace(",", ".");
                int valHight = Convert.ToInt32(Size.Height);
                string valHighString = valHight.ToString().Replace(",", ".");

                int location = (int)Location.Left;
                string valLeftString = location.ToString();
                location = (int)Location.Top;
                string valTopString = location.ToString();

                // The outer div's id matches the selectors used in HTMLHeadScript, so renaming
                // either side breaks the grid setup.
                str.AppendFormat("\t\t\t<div id=\"div{0}\" name=\"div{0}\" title=\"{1}\" style=\"position:absolute; background: {2}; top: {3}px; left: {4}px; width: {5}px; height: {6}px; z-index: {7};\">\n", Name.Text, tooltip, background, valTopString, valLeftString, valWidthString, valHighString, ZIndex);

                StringBuilder headerRow = new StringBuilder();
                int index = 0;
                // When the header is shown, a 5-pixel grey cell is put first in the header row.
                headerRow.Append(ShowHeader.Value ? "\t\t\t\t\t\t\t<th width=\"5\" style=\"background-color:lightgrey; border-right:1px solid lightgrey;\"></th>\n" : "");
                string classID;
                string widthString;
                string overflowHiddenStyle = "";
                foreach (MultiTagViewerItem multiTag in Config.ColumnsFields)
                {
                    overflowHiddenStyle = "overflow:hidden; ";
                    // Spacer cells go only between columns. For example, three columns with
                    // spacing 4 give two spacers, so five header cells, plus one more if the
                    // header is shown.
                    if (index > 0 && SpaceBetweenCells.Value > 0)
                    {
                        headerRow.Append("\t\t\t\t\t\t\t<th width=\"" + SpaceBetweenCells.Value + "\" style=\"background-color:transparent;\"></th>\n");
                    }

                    // Each header cell gets an id built from the object name and the item's
                    // internal path.
                    classID = "th_" + Name.Text + "_" + multiTag.InternalPath;
                    widthString = Math.Round(multiTag.Width).ToString();
                    // The axis value counts only data columns, so spacer and leading cells do not
                    // shift it. The name attribute carries the internal path.
                    headerRow.AppendFormat("\t\t\t\t\t\t\t<th id=\"{8}\" name=\"{0}\" axis=\"col{7}\" width=\"{1}\" style=\"{2} {3} {4} {5}\">{6}</th>\n", multiTag.InternalPath, widthString, overflowHiddenStyle, Font.GetHTMLFontStyle(applyFontStyleToHeader), HeaderAlignStyle(multiTag.HeaderAlign), HeaderShowStyle(), multiTag.Header, index, classID);
                    index++;
                }

                str.AppendFormat("\t\t\t\t<table id=\"tbl{0}\">\n", Name.Text);

                str.Append("\t\t\t\t\t<thead>\n");
                str.Append("\t\t\t\t\t\t<tr>\n");
                str.Append(headerRow.ToString());

                str.Append("\t\t\t\t\t\t</tr>\n");
                str.Append("\t\t\t\t\t</thead>\n");
                // The table body is left empty; no rows are written into the markup here.
                str.Append("\t\t\t\t\t<tbody>\n");
                str.Append("\t\t\t\t\t</tbody>\n");
                str.Append("\t\t\t\t</table>\n");
                str.Append("\t\t\t</div>\n\n");
                return str.ToString();
            }
        }

        /// <summary>
        /// Propriedade de código de reload da página web (atualiza valores de propriedades de conversação com o java.)
        /// </summary>
        public override string HTMLReloadCode
        {
            get
            {
                StringBuilder str = new StringBuilder(base.HTMLReloadCode);
                // When the object is neither a dynamic vector nor enabled, only the base reload
                // code is returned.
                if (isDynamicVector || isEnabled)
                {
                    str.AppendFormat("\t\t\t\t{0}.Unsubscribe();\n", Name.Text);
                    string screenTagBase;
                    // A leading "#" is stripped from the data source before it is formatted as a
                    // screen tag.
                    if (config.DataSource.StartsWith("#"))
                        screenTagBase = config.DataSource.Substring(1);
                    else
                        screenTagBase = config.DataSource;
                    // If the object is only a dynamic vector, the tag id stays empty and the
                    // parameterless Reload call is emitted instead.
                    string idTag = isEnabled ? "GetTagFromScreenTag('" + FormatScreenTag(screenTagBase) + "')" : "";
                    if (!string.IsNullOrEmpty(idTag))
                    {
                        str.AppendFormat("\t\t\t\t{0}.Reload({1}, true);\n", Name.Text, idTag);
                    }
                    else
                    {
                        str.AppendFormat("\t\t\t\t{0}.Reload();\n", Name.Text);
                    }
                }
                return str.ToString();
            }
        }
    }
}
