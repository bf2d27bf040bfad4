/*
 * Builds the browser-side markup and script for a multi-column tag viewer, rendered as a flexigrid
 * table. The head script sizes the grid from the object height and hides columns that are
 * statically invisible. The body code writes the positioned container and a header row with one
 * cell per configured column, plus optional spacer cells. The reload code re-binds the viewer to
 * its data source only when the source is dynamic or uses the default state.
 */
using System;
using System.Drawing;
using System.Text;
using System.Linq;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
	public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{
		public override string HTMLHeadScript
		{
			get
			{
				string strHTML = base.HTMLHeadScript;

				double headerHeight = font.Size;

				// Grid height leaves room for the header row, e.g. height 200 and font size 12
				// with header shown gives 200 - 12 + 1 = 189; anything below 35 is raised to 35.
				double intTblH;
				if (!ShowHeader.Value)
					intTblH = Size._Height + 1;
				else
					intTblH = Size._Height - headerHeight + 1;
				intTblH = Math.Max(35, intTblH);

				int h = Convert.ToInt32(intTblH);

				string tblH = h.ToString().Replace(",", ".");

				string strScript = "\n\t\t\t$('#tbl" + Name.Text + "').flexigrid({height:'" + tblH + "', width:'100%', singleSelect: true, resizable: false, showToggleBtn: false, colMove: false});";

				strScript += "\n\t\t\t$('#div" + Name.Text + "').find('.flexigrid').removeAttr('style');";
				strScript += "\n\t\t\t$('#div" + Name.Text + "').find('.bDiv').css('overflow', 'auto');\n";

				string strCode;
				foreach (MultiTagViewerItem objItem in Config.ColumnsFields)
				{
					// The column position in ColumnsFields is the index handed to HideColumn.
					strCode = config.ColumnsFields.IndexOf(objItem).ToString();
					// Only a literal FALSE expression, in any letter case, hides a column here;
					// any other expression leaves it visible.
					if (objItem.IsVisible.Expression.ToUpper() == "FALSE")
						strScript += "\t\t\t" + Name.Text + ".HideColumn(" + strCode + ");\n";
				}

				return strHTML + strScript;
			}
		}

		public override string HTMLBodyCode
		{
			get
			{
				StringBuilder objSB = new StringBuilder();

				string strTooltip = GetTooltipValue();

                string strBackground = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath);

				// Width and height are rounded to whole pixels before being written into the
				// style.
				string strDivWidth = Convert.ToInt32(double.Parse(Size._Width.ToString())).ToString().Replace(",", ".");
				string strDivHeight = Convert.ToInt32(double.Parse(Size._Height.ToString())).ToString().Replace(",", ".");

				objSB.AppendFormat("\t\t\t<div id=\"div{0}\" name=\"div{0}\" title=\"{1}\" style=\"position:absolute; background: {2}; top: {3}px; left: {4}px; width: {5}px; height: {6}px; z-index: {7};\">\n",
					Name.Text, strTooltip, strBackground, ((int)Location._Top).ToString(), ((int)Location._Left).ToString(), strDivWidth, strDivHeight, ZIndex);

				objSB.AppendFormat("\t\t\t\t<table id=\"tbl{0}\">\n", Name.Text);

				objSB.Append("\t\t\t\t\t<thead>\n");

				objSB.Append("\t\t\t\t\t\t<tr>\n");
				StringBuilder objSBTmp = new StringBuilder();
				string strHeaderStyle, strWidth, strCellName;
				int intColumnIndex = 0;
				string strHeaderShow = "";

				// With the header shown, a 5-pixel grey cell leads the header row ahead of the
				// column cells.
				if (ShowHeader.Value)
					strHeaderShow = "\t\t\t\t\t\t\t<th width=\"5\" style=\"background-color:lightgrey; border-right:1px solid lightgrey;\"></th>\n";
				
				objSBTmp.Append(strHeaderShow);
				
				foreach (MultiTagViewerItem objItem in Config.ColumnsFields)
				{
					strWidth = Math.Round(objItem.Width).ToString();

					strHeaderStyle = "overflow:hidden; ";
					// Spacer cells go only between columns, never before the first, so three
					// columns with spacing 4 add two spacers.
					if (intColumnIndex > 0 && SpaceBetweenCells.Value > 0)
						objSBTmp.Append("\t\t\t\t\t\t\t<th width=\"" + SpaceBetweenCells.Value.ToString() + "\" style=\"background-color:transparent;\"></th>\n");

					strCellName = "th_" + Name.Text + "_" + objItem.InternalPath;

					objSBTmp.AppendFormat("\t\t\t\t\t\t\t<th id=\"{8}\" name=\"{0}\" axis=\"col{7}\" width=\"{1}\" style=\"{2} {3} {4} {5}\">{6}</th>\n"
						, objItem.InternalPath, strWidth, strHeaderStyle, Font.GetHTMLFontStyle(fontStyleFlag), HeaderAlignStyle(objItem.HeaderAlign), HeaderShowStyle(), objItem.Header, intColumnIndex, strCellName);

					intColumnIndex++;
				}

				objSB.Append(objSBTmp.ToString());

				objSB.Append("\t\t\t\t\t\t</tr>\n");

				objSB.Append("\t\t\t\t\t</thead>\n");

				objSB.Append("\t\t\t\t\t<tbody>\n");

				objSB.Append("\t\t\t\t\t</tbody>\n");

				objSB.Append("\t\t\t\t</table>\n");
				objSB.Append("\t\t\t</div>\n\n");

                return objSB.ToString();
			}
		}

		public override string HTMLReloadCode
		{
			get
			{
				string strAlarm, strReturn;
				bool reload = false;

				// Without a dynamic vector or default state the base reload code is returned
				// unchanged.
				if (isDynamicVector || isDefaultState)
					reload = true;
				
				if (!reload)
					return base.HTMLReloadCode;

				StringBuilder objSB = new StringBuilder(base.HTMLReloadCode);

				// The viewer unsubscribes before reloading so the new binding starts from a clean
				// subscription.
				objSB.AppendFormat("\t\t\t\t{0}.Unsubscribe();\n", Name.Text);

				// A leading '#' on the data source is dropped before the tag name is used.
				if (config.DataSource.StartsWith("#"))
					strAlarm = config.DataSource.Substring(1);
				else
					strAlarm = config.DataSource;

				// Only the default state resolves a screen tag and passes it to Reload with true;
				// a dynamic vector alone calls Reload with no arguments.
				if (isDefaultState)
					strReturn = "GetTagFromScreenTag('" + FormatScreenTag(strAlarm) + "')";
				else
					strReturn = "";

				if (string.IsNullOrEmpty(strReturn))
					objSB.AppendFormat("\t\t\t\t{0}.Reload();\n", Name.Text);
				else
					objSB.AppendFormat("\t\t\t\t{0}.Reload({1}, true);\n", Name.Text, strReturn);

				return objSB.ToString();
			}
		}
	}
}
