/*
 * Renders a list box graphic as an HTML select element and recolors items in its WPF counterpart.
 * Inline CSS is assembled from location, size, background, corner radius, alignment and font
 * settings. GetLegendStyle yields a complete style attribute, and GetStyle and GetHtmlInputEnabled
 * cut out the text between its first quote and its last character to splice those declarations
 * into a larger style. HTMLHeadCode adds a rule coloring the checked option. HTMLBodyCode emits
 * one option per item and hands '@'-prefixed expressions to GetHtmlItemsTags along with the
 * running option index.
 */
namespace Graphics.Objects;

#region Using

#region System

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
#endregion

#region Graphics
using Graphics.Objects.Properties;
using Kernel.Tag;
#endregion

#endregion

/// <summary>
/// Class that permit to create ListBox with active element highlighted.
/// </summary>
internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
{
	#region Public methods

	/// <summary>
	/// Does nothing when m_oListBox is null. Each item is cast to Control, so every item must be
	/// one. All items get the background brush and the selection is cleared before lbi alone gets
	/// the highlight brush.
	/// </summary>
	public void UpdateGListBoxHighlightColor(ListBoxItem lbi)
	{
		if (m_oListBox != null)
		{
			for (int i = 0; i < ((ItemCollection)((ItemsControl)m_oListBox).Items).Count; i++)
			{
				((Control)((ItemsControl)m_oListBox).Items[i]).Background = _background.SelectedBrush;
			}

			((Selector)m_oListBox).SelectedItem = null;

			((Control)lbi).Background = _highlightItem.SelectedBrush;
		}
	}

	#endregion

	#region Private methods

	private string GetHtmlInputEnabled()
	{
		string listBoxY = "";

		// Index 0 gives Center, 1 gives Flex-end and 2 gives Start; any other index leaves the
		// value empty, producing "align-items:;".
		switch (ItemsList.SelectedIndexVertical)
		{
			case 0:
				listBoxY = "Center";
				break;

			case 1:
				listBoxY = "Flex-end";
				break;

			case 2:
				listBoxY = "Start";
				break;
		}

		string listBoxX = "";

		switch (ItemsList.SelectedIndexHorizontal)
		{
			case 0:
				listBoxX = "Left";
				break;

			case 1:
				listBoxX = "Center";
				break;

			case 2:
				listBoxX = "Right";
				break;
		}

		string vertProp = "align-items:" + listBoxY + "; Text-align-last:" + listBoxX + ";";
		string borderRadius = "border-radius:" + (CornerRadius?.CornerRadius ?? 0).ToString() + "px; ";
		borderRadius += "border-color:black; ";
		borderRadius += "color:" + Foreground.GetSelectedColorHexaWithOpacity() + "; ";
		borderRadius += "outline:none;";

		// idx is the number of characters between the first quote and the last character. For
		// 'style="color: red;"' (length 19, first quote at 6), idx = 19 - 6 - 2 = 11, and
		// Substring(7, 11) returns 'color: red;' without the closing quote.
		int idx = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;
		// Top and left are moved in by 1 px while width shrinks by 21 and height by 2; the
		// background is generated for the same reduced size.
		return " style=\"" + "position:absolute; " +
			"top:" + ((int)Location.Top.Value + 1).ToString() + "px; " +
			"left:" + ((int)Location.Left.Value + 1).ToString() + "px; " +
			"width:" + (System.Math.Round((decimal)Size._Width, 0) - 21).ToString() + "px; " +
			"height:" + (System.Math.Round((decimal)Size._Height, 0) - 2).ToString() + "px; " +
			"z-index: " + ZIndex + ";" +
			Background.GetHTML("background", Size._Width - 21, Size._Height - 2, ParentDocument?.WebRelativePath) + ";" +
			borderRadius +
			vertProp +
			GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, idx);
	}
	#endregion

	#region Private and protected properties
	/// <summary>
	/// Uses the same index-to-alignment mapping as GetHtmlInputEnabled but appends to
	/// base.GetStyle, keeps the full size, uses a grey border and adds overflow:auto.
	/// </summary>
	public override string GetStyle
	{
		get
		{
			string alignItemsListBox = "", textAlignLastListBox = "";
			string style = "";

			switch (ItemsList.SelectedIndexVertical)
			{
				case 0:
					alignItemsListBox = "Center";
					break;

				case 1:
					alignItemsListBox = "Flex-end";
					break;

				case 2:
					alignItemsListBox = "Start";
					break;
			}

			switch (ItemsList.SelectedIndexHorizontal)
			{
				case 0:
					textAlignLastListBox = "Left";
					break;

				case 1:
					textAlignLastListBox = "Center";
					break;

				case 2:
					textAlignLastListBox = "Right";
					break;
			}

			style = "align-items:" + alignItemsListBox + "; Text-align-last:" + textAlignLastListBox + ";";

			string vertProp = "border-radius:" + (CornerRadius?.CornerRadius ?? 0).ToString() +
								"px; border-color: #ABADB3; color:" + Foreground.GetSelectedColorHexaWithOpacity() +
								"; outline:none; overflow:auto;";
			return base.GetStyle + Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + ";" + vertProp + style + GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2);
		}
	}

	[Browsable(false)]
	public string GetLegendStyle
	{
		// Bold and italic are added only when true. The value always opens with 'style="' and ends
		// with a closing quote, which the substring logic in the callers depends on.
		get // Params de police
		{
			string value = "style=\"color: " + Foreground.GetSelectedColorHexaWithOpacity();

			if (ItemsList.Font.Bold == true)
			{
				value += "; font-weight: bold ";
			}
			if (ItemsList.Font.Italic == true)
			{
				value += "; font-style: italic ";
			}

			value += "; font-family: " + ItemsList.Font.Family + ", sans";

			return value + "; font-size: " + ItemsList.Font.Size.ToString() + "px;\"";
		}
	}

	public override string HTMLHeadCode
	{
		get
		{
			string contentToGenerate = base.HTMLHeadCode;

			contentToGenerate += "\t\t<style type='text/css'>\n";
			contentToGenerate += "\t\t\tselect option:checked {\n";
			// The checked option's color uses the highlight color without opacity.
			contentToGenerate += "\t\t\t\tbackground-color:" + HighlightItem.GetSelectedColorHexaWithoutOpacity() + ";\n";
			contentToGenerate += "\t\t\t}\n";
			contentToGenerate += "\t\t</style>\n";
			return contentToGenerate;
		}
	}

	public override string HTMLBodyCode
	{
		get
		{
			string msg = "", content = "", elementClass = "", style = "", id = "", unit = "", name = "", tooltip = "";

			// A size above 1 makes the browser draw a list instead of a drop-down.
			content += "\n\t\t\t<select size='2'";

			name = Name.Text;
			tooltip = GetTooltipValue();

			//Class="CLASS" Id="ID"
			unit = content;
			elementClass = !string.IsNullOrEmpty(HTMLActionClass()) ? " class=\"" + HTMLActionClass() + "\" " : "";
			content = unit + "name =\"" + System.Net.WebUtility.HtmlEncode(name) + "\" " + elementClass + "id =\"" + System.Net.WebUtility.HtmlEncode(name) + "\" title =\"" + System.Net.WebUtility.HtmlEncode(tooltip) + "\"";

			// style
			unit = content;
			// The disabled attribute is written only when the enabled expression is false.
			style = IsEnabled.ExpressionBool ? "" : "disabled ";
			content = unit + style + " " + GetStyle + "\"> \n";

			// font formating
			unit = content;
			string styleItems = "";
			// Right alignment (index 2) also adds rtl direction to each plain option's style.
			if (ItemsList.SelectedIndexHorizontal is 2)
			{
				styleItems = "direction: rtl;";
			}
			style = styleItems;
			// A hidden empty option comes first.
			content = unit + "\t\t\t\t<option style=\"display:none\"></option>\n";

			id = name;
			int index = 0;

			foreach (GText title in LBItems)
			{
				string value = "";

				// Items starting with '@' go to GetHtmlItemsTags with the index passed by
				// reference; other items lose their surrounding double quotes and are
				// HTML-encoded.
				if (title.Text.Expression.Trim().StartsWith("@") == true)
				{
					content += GetHtmlItemsTags(title.Text.Expression.Trim(), id, ref index);
				}
				else
				{
					value = title.Text.Expression.Trim('"');

					msg = System.Net.WebUtility.HtmlEncode(value);
					// Drops the legend style's closing quote, appends the direction rule and
					// closes it again.
					string itemStyle = GetLegendStyle.Substring(0, GetLegendStyle.Length - 1) + style + "\"";

					// Option ids combine "opt", the index and the name, so the third plain item of
					// "Box1" becomes "opt2Box1".
					content += "\t\t\t\t<option id=\"opt" + index + System.Net.WebUtility.HtmlEncode(id) + "\" " +
							  itemStyle + " value='" + System.Net.WebUtility.HtmlEncode(value) + "'" + ">" + msg + "</option>";
					index++;
				}
			}

			//fermeture
			content += "\t\t\t</select>\n";

			return content;
		}
	}
	#endregion
}
