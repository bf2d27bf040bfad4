/*
 * Builds one HTML table-row template for the multi-column viewer, leaving {=INDEX=} and
 * {=COLUMNn=VAL=} placeholders to be filled in later. On first use it creates the row list and
 * refreshes the tag bindings. It then walks the configured columns in order, turning each one's
 * brushes, dynamic color expression and font into inline styles and attributes. The item's graphic
 * object supplies each cell's inner markup.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using TagViewerBinding;

namespace Graphics.Objects
{
	public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{
		#region IMultiTagViewer members
		public override string HTMLToolTipPrefix => "div";
		#endregion

		private string BuildTableHtml()
		{
			// The row list is created only once, and bindings are refreshed after it exists.
			if (rows == null)
			{
				rows = new TagViewerRowList(config.ColumnsFields);
				RefreshTagBindings();
			}

			string bodyTable = "";
			MultiTagViewerItem multiTagItem;
			string color;
			string widths;
			string height;
			string heightStyle;
			string style;
			string bodyRow, colorStyle;
			string inputEnable, expression, tag, exprAttribute;
			string widthAndHeight, indexCol, buttonStyle;
			int nb = 0;

			bodyTable += "<tr name=\"Line{=INDEX=}\">";
			// When headers are shown, a 5-pixel grey cell leads the row.
			bodyTable += ShowHeader.Value ? "<td width=\"5\" style=\"background-color: lightgrey; border: 0px; \"></td>" : "";

			using (IEnumerator<MultiTagViewerItem> e = config.ColumnsFields.GetEnumerator())
			{
				while (e.MoveNext())
				{
					multiTagItem = e.Current;
					color = multiTagItem.Background.GetSelectedColorHexaWithOpacity();
					// Although named widths, this holds the foreground color, which becomes the
					// CSS text color.
					widths = multiTagItem.Foreground.GetSelectedColorHexaWithOpacity();
					// For example, a RowHeight of 30 gives "27". The comma swap turns a
					// culture-formatted "27,5" into a valid CSS "27.5".
					height = (RowHeight.Value * 0.9).ToString().Replace(',', '.');
					heightStyle = " height:" + height + "px; ";
					style = "style=\" overflow: hidden; ";
					colorStyle = " color:" + widths + ";";

					if (!multiTagItem.Background.IsTransparentBrush)
					{
						if (multiTagItem.Background.SelectedBrush is ImageBrush)
						{
							// Single quotes in the image value are backslash-escaped, and the
							// image is sized to the column width by the cell height.
							colorStyle = " background:" + color.Replace("'", "\\'") + " no-repeat center;background-size: "
								+ multiTagItem.Width.ToString().Replace(',', '.') + "px " + height + "px; ";
						}
						else
						{
							colorStyle = " background-color:" + color + "; ";
						}
					}

					// IndexOf returns the first match, so a duplicated item would reuse that
					// index.
					indexCol = config.ColumnsFields.IndexOf(multiTagItem).ToString();
					string curCell = "Column" + indexCol;

					widthAndHeight = "{=" + curCell.ToUpper() + "=VAL=}";

					inputEnable = "";
					expression = "";
					tag = "";
					if (multiTagItem.Background.IsDynamic && !string.IsNullOrEmpty(multiTagItem.Background.Expression.Expression))
					{
						// "val" refers to the column's own value, so the placeholder becomes the
						// tag and no expr attribute is written.
						if (multiTagItem.Background.Expression.Expression != "val")
						{
							expression = ParentDocument.Parse(multiTagItem.Background.Expression.Expression, out tag, false, true).TrimEnd('\n');
							expression = expression.Replace("\"", "\\'");
						}
						else
						{
							tag = widthAndHeight;
						}

						if (!string.IsNullOrEmpty(tag))
						{
							exprAttribute = string.IsNullOrEmpty(expression) ? "" : " expr= \"" + expression + "\" ";
							tag = tag.Trim().TrimEnd('$');
							inputEnable = " propName=\"DynColor\" tag=\"" + tag + "\" " + exprAttribute;
						}
					}

					buttonStyle = multiTagItem.ColumnType == "Button" ? "border: 1px solid rgba(0, 0, 0, 1);" : "";
					applyFontStyleToHeader = multiTagItem.ColumnType == "CheckBox";

					bodyRow = Font.GetHTMLFontStyle(multiTagItem.ColumnType == "CheckBox") + colorStyle + (multiTagItem.GraphicObject is GItemButton || multiTagItem.GraphicObject is GItemCheckBox ? "background-color:rgba(0, 0, 0, 0); " + buttonStyle : "");

					// nb counts the emitted columns, so no spacer appears before the first one.
					if (nb > 0 && SpaceBetweenCells.Value > 0)
					{
						bodyTable += "<td width=\"" + SpaceBetweenCells.Value + "\" style=\"background-color:transparent; border-style:none;" + buttonStyle + "\"></td>";
					}

					bodyTable += "<td id=\"" + Name.Text + multiTagItem.InternalPath + "\" name=\"" + multiTagItem.InternalPath + "\" class=\"" + curCell + "\" " + inputEnable + style + Font.GetHTMLFontStyle(applyFontStyleToHeader) + colorStyle + "\">";

					// Newlines and tabs are stripped so the row markup stays on one line.
					bodyTable += multiTagItem.GraphicObject.GetHTMLBody("1", indexCol, widthAndHeight, Name.Text, multiTagItem.InputEnabled, multiTagItem.Width, RowHeight.Value * 0.9, heightStyle, bodyRow, true).Replace("\n", "").Replace("\t", "");
					bodyTable += "</td>";
					nb++;
				}
			}

			bodyTable += "</tr>";

			return bodyTable;
		}
	}
}
