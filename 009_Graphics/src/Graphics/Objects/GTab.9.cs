/*
 * Builds the HTML markup for a tab control: an absolutely positioned outer div, a nav list with
 * one link per configured tab item, and a content div holding one empty panel per item. Each
 * item's path is made into a unique name that is reused for the link id, the anchor target and the
 * panel id, so each link points at its own panel. When stored tab sizes fit the items, those sizes
 * and their computed locations place the tabs; otherwise tabs are laid out from text measured with
 * the control's font. Reading the property also rebuilds the backgroundNames and foregroundNames
 * fields and may fill tabLocations and extend tabSizes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Graphics.Objects;

/// <summary>
/// Represents a GTab
/// </summary>
public partial class GTab : AbstractGObjectWithoutAction, ICloneable
{
	/// <summary>
	/// Returns the HTML code of the GTab
	/// </summary>
	public override string HTMLBodyCode
	{
		get
		{
			string gIdDiv = Name.Text;
			string tooltip = GetTooltipValue();
			// Position and size are rounded to whole pixels. With no Format, the null-conditional
			// access leaves the font size and family empty.
			string html = "\t\t\t<div title='" + tooltip + "' id=\"" + gIdDiv + "\" class=\"ui-tabs\" name=\"" + gIdDiv + "\" style=\"position:absolute; top:" + Math.Round(Location._Top) + "px; width:" + Math.Round(Size._Width) + "px; height:" + Math.Round(Size._Height) + "px; left:" + Math.Round(Location._Left) + "px; z-index:" + ZIndex + "; background:transparent; border:1px !important; border-color:red; font-size:" + Format?.Size + "px; font-family:'" + Format?.Family + "', sans; font-weight:" + (Format?.Bold == true ? "bold" : "normal") + "; font-style:" + (Format?.Italic == true ? "italic" : "normal") + "; padding:0px;\">\n";
			html += "\t\t\t\t<ul class=\"ui-tabs-nav\" style=\"background:transparent; border:0px !important;\">";

			// Both lists are rebuilt on every read. foregroundNames keeps each path with its
			// backslashes turned into hyphens, while backgroundNames appends '1' until the name is
			// unique, so three items with path a\b become a-b, a-b1 and a-b11.
			backgroundNames = new List<string>();
			foregroundNames = new List<string>();
			foreach (GTabItem item in TabConfig.ColumnsFields)
			{
				string itemName = item.Path.Replace("\\", "-");
				foregroundNames.Add(itemName);
				while (backgroundNames.Contains(itemName))
				{
					itemName += "1";
				}
				backgroundNames.Add(itemName);
			}

			List<double> tabWidths = new List<double>();
			List<double> tabHeights = new List<double>();
			Dictionary<string, int> tabRows = new Dictionary<string, int>();
			int lastRow = 0;
			double rowWidth = 0;
			double maxWidth = 0;
			double maxHeight = 0;
			// Tabs are measured only when there is a Format, and the measured text is the unique
			// name, not the header. Each tab takes its text width plus 10 and its height plus 6. A
			// tab that would push the running row width past the control's width starts a new row.
			// Without a Format, lastRow stays 0 and tabRows stays empty.
			if (Format != null)
			{
				System.Drawing.Font font = new System.Drawing.Font(Format.Family, (float)Format.Size, System.Drawing.GraphicsUnit.Point);
				System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
				foreach (string tabName in backgroundNames)
				{
					System.Drawing.SizeF textSize = graphics.MeasureString(tabName, font);
					if (rowWidth + textSize.Width + 10 > Size._Width)
					{
						lastRow++;
						rowWidth = 0;
					}
					rowWidth += textSize.Width + 10f;
					tabRows.Add(tabName, lastRow);
					tabWidths.Add(textSize.Width + 10f);
					tabHeights.Add(textSize.Height + 6f);
					if (textSize.Width > maxWidth)
					{
						maxWidth = textSize.Width;
					}
					if (textSize.Height > maxHeight)
					{
						maxHeight = textSize.Height;
					}
				}
				// The maxima get the same 10 and 6 padding after rounding; the fallback layout
				// gives every tab this single size.
				maxWidth = Math.Round(maxWidth) + 10;
				maxHeight = Math.Round(maxHeight) + 6;
			}

			// Wrapping only fixes the row count. Tabs are then spread in the dictionary's
			// enumeration order so that each run of perRow tabs shares a row. For 7 tabs over 2
			// rows, perRow is 3 and remainder is 1, which gives rows 0,0,0,1,1,1,2, so the
			// leftover tab gets a row of its own.
			int remainder = TabConfig.ColumnsFields.Count % (lastRow + 1);
			int perRow = TabConfig.ColumnsFields.Count / (lastRow + 1);
			int column = 0;
			double row = 0;
			foreach (string key in tabRows.Keys)
			{
				if (column == perRow)
				{
					row++;
					column = 0;
				}
				tabRows[key] = (int)row;
				column++;
			}

			double top = 0;
			double left = 0;
			double right = 5;
			double bottom = 5;
			// The invariant culture makes the CSS value read 1.5 and not use a comma as the
			// decimal mark.
			string borderWidth = 1.5.ToString("0.##", CultureInfo.InvariantCulture);
			column = 0;

			// Stored sizes are used when there is one per item or, for vertical orientation, a
			// single size that is then copied to every item.
			if (tabSizes != null && (tabSizes.Count == TabConfig.ColumnsFields.Count || (Orientation.SelectedIndex == 1 && tabSizes.Count == 1)))
			{
				if (tabLocations == null)
				{
					tabLocations = new List<(double, double)>();
				}
				// Each copy sits one tab height below the previous one. tabSizes grows to the item
				// count, so later reads meet the one-per-item condition.
				if (Orientation.SelectedIndex == 1 && tabSizes.Count == 1)
				{
					(double, double) firstSize = tabSizes.First();
					(double, double) location = (0, 0);
					tabLocations.Add(location);
					for (int index = 1; index < TabConfig.ColumnsFields.Count; index++)
					{
						location.Item2 += firstSize.Item2;
						tabLocations.Add(location);
						tabSizes.Add(firstSize);
					}
				}
				else if (tabLocations.Count == 0 && tabSizes.Count > 0)
				{
					(double, double) location = (0, 0);
					// Locations are computed only when none exist yet. Horizontally, each tab is
					// placed first and the check then decides where the next one goes: with a
					// 300px control and 120px tabs, the third tab sits at x=240 and the fourth
					// starts a new row at x=0, one tab height lower.
					for (int index = 0; index < TabConfig.ColumnsFields.Count; index++)
					{
						tabLocations.Add(location);
						(double, double) tabSize = tabSizes[index];
						if (Orientation.SelectedIndex == 0)
						{
							if (location.Item1 + tabSize.Item1 >= Size._Width)
							{
								location.Item1 = 0;
								location.Item2 += tabSize.Item2;
							}
							else
							{
								location.Item1 += tabSize.Item1;
							}
						}
						else
						{
							location.Item2 += tabSize.Item2;
						}
					}
				}

				string background = Background.GetSelectedColorHexaWithOpacity(null, null, null);
				string headerBackground = BackgroundHeader.GetSelectedColorHexaWithOpacity(null, null, null);
				string foreground = Foreground.GetSelectedColorHexaWithOpacity(null, null, null);
				string fontWeight = Format?.Bold == true ? "bold" : "normal";
				string borderRadius;
				double widthOffset;
				double heightOffset;
				// Horizontal tabs round their top corners, and the content starts below the lowest
				// row. Vertical tabs round their left corners, and the content starts to the right
				// of the first tab's width. The spacing value is taken off each tab's width or
				// height to leave a gap.
				if (Orientation.SelectedIndex == 0)
				{
					borderRadius = $"{cornerRadius.CornerRadius}px {cornerRadius.CornerRadius}px 0px 0px";
					top = tabSizes.First().Item2 + tabLocations.Max(location => location.Item2);
					right = 0.5;
					widthOffset = spacing.CornerRadius;
					heightOffset = 0;
				}
				else
				{
					borderRadius = cornerRadius.CornerRadius + "px 0px 0px " + cornerRadius.CornerRadius + "px";
					left = tabSizes.First().Item1;
					widthOffset = 0;
					heightOffset = spacing.CornerRadius;
				}

				for (int index = 0; index < TabConfig.ColumnsFields.Count; index++)
				{
					GTabItem item = TabConfig.ColumnsFields[index];
					(double, double) location = tabLocations[index];
					(double, double) tabSize = tabSizes[index];
					// The link id drops the hyphens, while the href and span id keep the full
					// name, so the href matches the panel id written at the end.
					string linkId = "link" + gIdDiv + backgroundNames[index].Replace("-", "");
					string href = "#" + gIdDiv + backgroundNames[index];
					string spanId = "span" + gIdDiv + backgroundNames[index];
					string header = item.PHeader.Text;
					string x = location.Item1.ToString("0.##", CultureInfo.InvariantCulture);
					string y = location.Item2.ToString("0.##", CultureInfo.InvariantCulture);
					// The extra 1.5 is the border width, so a stored width of 100 with spacing 4
					// gives 94.5.
					string width = (tabSize.Item1 - widthOffset - 1.5).ToString("0.##", CultureInfo.InvariantCulture);
					string height = (tabSize.Item2 - heightOffset - 1.5).ToString("0.##", CultureInfo.InvariantCulture);
					// Only the first tab gets the header background colour.
					string tabBackground = index == 0 ? headerBackground : background;
					string itemStyle = $"background: {tabBackground}; border-width: {borderWidth}px; border-radius: {borderRadius}; border-color: #808080; position: absolute; top: {y}px; left: {x}px; width: {width}px; height: {height}px; padding: 0px; margin: 0px; text-align: center;";
					string linkStyle = "left: 0px; width: 100%; padding: 0px; outline: none; min-height: 20px; color: " + foreground + ";";
					string spanStyle = "line-height: 20px; vertical-align: middle; font-weight: " + fontWeight;
					html += $"\n\t\t\t\t\t<li id=\"{linkId}\" style=\"{itemStyle}\"><a href=\"{href}\" style=\"{linkStyle}\"><span id=\"{spanId}\" style=\"{spanStyle}\">{header}</span></a></li>";
				}
			}
			else
			{
				for (int index = 0; index < TabConfig.ColumnsFields.Count; index++)
				{
					GTabItem item = TabConfig.ColumnsFields[index];
					string itemStyle = "";
					string linkStyle = "";
					string spanStyle = " style=\"";
					// Absolute placement applies only to horizontal tabs that wrapped onto more
					// than one row. Horizontal tabs on a single row get no position style and
					// follow the list's own flow.
					if (Orientation != null && Orientation.SelectedIndex == 0 && lastRow > 0)
					{
						string rowKey = item.Path.Replace("\\", "-");
						// Tabs on rows before the last share the width evenly by perRow, and the
						// last row divides it by remainder when there is one. With width 300,
						// perRow 3 and remainder 1, the earlier tabs are 100px and the last is
						// 300px, each placed at left 5 + column × (tabWidth + spacing).
						double tabWidth = Math.Floor(Size._Width / ((tabRows[rowKey] < tabRows.Values.Last() || remainder == 0) ? perRow : remainder));
						itemStyle = " position:absolute; top:" + (tabRows[rowKey] * maxHeight + 5) + "px; left:" + ((column == 0 ? 5 : tabWidth * column + 5) + column * spacing.CornerRadius) + "px; width:" + tabWidth + "px; height:" + maxHeight + "px; text-align:center;";
						linkStyle = "width:" + (tabWidth - 15) + "px;";
						spanStyle += "margin-left:-10px; ";
						column++;
						if (column == perRow)
						{
							column = 0;
						}
					}
					else if (Orientation != null && Orientation.SelectedIndex == 1 && maxWidth > 0)
					{
						// Vertical tabs stack at 5 + index × (maxHeight + spacing), all at the
						// widest measured width; maxWidth above zero shows that measuring ran.
						itemStyle = " position:absolute; top:" + ((index == 0 ? 5 : maxHeight * index + 5) + index * spacing.CornerRadius) + "px; left:5px; width:" + maxWidth + "px; height:" + maxHeight + "px;";
						linkStyle = "left:0px; width:" + (maxWidth - 15) + "px; ";
					}
					spanStyle += "line-height:20px; vertical-align:middle; font-weight:" + (Format?.Bold == true ? "bold" : "normal") + ";color: " + Foreground.GetSelectedColorHexaWithoutOpacity() + "\"";
					linkStyle += " padding:0px 12px;";
					string tabRadius;
					if (Orientation != null && Orientation.SelectedIndex == 0)
					{
						tabRadius = cornerRadius.CornerRadius + "px " + cornerRadius.CornerRadius + "px 0px 0px";
					}
					else
					{
						tabRadius = cornerRadius.CornerRadius + "px 0px 0px " + cornerRadius.CornerRadius + "px";
					}
					// In this branch, backslashes in the header are doubled before the header is
					// written.
					html += "\n\t\t\t\t\t<li id=\"link" + gIdDiv + backgroundNames[index].Replace("-", "") + "\" style=\"background:" + Background.GetSelectedColorHexaWithOpacity(null, null, null) + "; border-width: " + borderWidth + "px; border-radius:" + tabRadius + "; border-color:#808080; margin-right:" + (orientationCombo.SelectedIndex == 0 ? spacing.CornerRadius + 2 : 0) + "px; margin-bottom:0px; margin-left:-2px;" + itemStyle + "\"><a href=\"#" + gIdDiv + backgroundNames[index] + "\" style=\"" + linkStyle + "outline:none; min-height: 20px;\"><span id=\"span" + gIdDiv + backgroundNames[index] + "\"" + spanStyle + ">" + item.PHeader.Text.Replace("\\", "\\\\") + "</span></a></li>";
				}
				bool horizontal = Orientation == null || Orientation.SelectedIndex == 0;
				// The content sits just under the assigned rows and overlaps them by 7px. A height
				// of 26 over 2 rows gives 45.
				top = horizontal ? maxHeight * ((tabRows.Count > 0 ? tabRows.Values.Max() : lastRow) + 1) - 7 : 0;
				// Vertical tabs leave the content one pixel to the right of the widest tab.
				left = horizontal ? 0 : maxWidth + 1;
			}

			html += "\n\t\t\t\t</ul>\n";
			string overflowX = HorizontalScroll.Value ? "auto" : "hidden";
			string overflowY = VerticalScroll.Value ? "auto" : "hidden";
			// The content panel sits behind the tabs at z-index -5, with a square top-left corner.
			// Bottom and right keep their 5px defaults, except that stored horizontal tabs set
			// right to 0.5.
			html += $"\t\t\t\t<div id=\"div{Name.Text}\" style=\"position:absolute; top: {top.ToString("0.##", CultureInfo.InvariantCulture)}px; left: {left.ToString("0.##", CultureInfo.InvariantCulture)}px; bottom:{bottom.ToString("0.##", CultureInfo.InvariantCulture)}px; right:{right.ToString("0.##", CultureInfo.InvariantCulture)}px; z-index:-5; border: {borderWidth}px solid #808080; " + $"border-radius:0px {cornerRadius.CornerRadius}px {cornerRadius.CornerRadius}px {cornerRadius.CornerRadius}px; overflow-x: {overflowX}; overflow-y: {overflowY};" + Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath, false, null) + ";\">\n";
			// One empty panel is written per item, each with an id that matches its link's href
			// target.
			for (int index = 0; index < TabConfig.ColumnsFields.Count; index++)
			{
				html += "\t\t\t\t\t<div id=\"" + gIdDiv + backgroundNames[index] + "\"></div>\n";
			}
			html += "\t\t\t\t</div>\n\t\t\t</div>\n";
			return html;
		}
	}
}
