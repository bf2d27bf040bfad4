/*
 * Builds the HTML and JavaScript fragments that draw a graph object as a jqPlot chart in a web
 * page. HTMLHeadCode emits the script and stylesheet tags for jqPlot and its plugins, and
 * HTMLBodyCode emits the container div. The get*Html helpers return JavaScript lines that set
 * options on a variable named after the object, so the div id and that variable both come from
 * Name.Text. The template properties are format patterns for tag subscription and tag lookup in
 * the generated script, and GetArrayTagLength finds an array tag's size by scanning the screen
 * tags.
 */
#region

using System;
using System.Windows.Media;
using System.Xml.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Classes.Document;
using Graphics.Objects.ChartObjects.ViewModels;
using Graphics.Objects.Function;
using Graphics.Objects.Interfaces;
using Graphics.Objects.Properties;
using Graphics.Script;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Script;
using Kernel.Tag;
using Kernel.Types;
using Kernel.Utilities;
using Newtonsoft.Json;
using Graphics.Objects.Alarms;

#endregion

namespace Graphics.Objects.ChartObjects
{
	#region GAbstractGraph

	public partial class GAbstractGraph : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
	{
        #region Properties

		#region Protected

		public override string HTMLHeadCode
		{
			get
			{
				// Each path is ParentDocument.WebRelativePath followed by Paths.WebApiJqPlotPath,
				// and the core jqPlot script is emitted before the plugins that build on it.
				string retVal =
					"\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
					"/jquery.jqplot.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.barRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.pointLabels.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.pieRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.dateAxisRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.canvasAxisTickRenderer.min.js\"></script>";

				retVal += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/plugins/jqplot.highlighter.js\"></script>";

				retVal += "\n\t\t<link rel=\"stylesheet\" type=\"text/css\" href=\"" + ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
				          "/jquery.jqplot.css\" />";

				return retVal;
			}
		}

		public override string HTMLBodyCode
		{
			get
			{
				string retVal = "";

				string gridBox = " ";
				// Without the border, gridBox stays a single space, which keeps a separator
				// between GetStyle and the declarations that follow.
				if (Config.ShowGridBorder.Value == true)
				{
					gridBox = " border:2px solid; border-color:black;";
				}

				string background = Config.BackgroundColor.GetSelectedColorHexaWithOpacity(Config.BackgroundColor.PicturePath);
				string bkg = "";
				// An image brush gives a picture reference from
				// GetSelectedColorHexaWithOpacity(PicturePath), so it is wrapped in url(). Any
				// other brush is written as a plain color value.
				if ((Config.BackgroundColor.SelectedBrush is ImageBrush))
				{
					bkg = " background:url('" + background + "');";
				}
				else
				{
					bkg = " background:" + background + ";";
				}


				string enableInteractivity = "";
				// The enableInteractivity declaration is added only when IsEnabled evaluates to
				// false.
				if (IsEnabled.ExpressionBool == false)
				{
					enableInteractivity = " enableInteractivity:false; ";
				}

				string axisColor = " color:" + Config.AxisColor.GetSelectedColorHexaWithOpacity() + ";";


				// The div id is Name.Text, the same name the script from the helpers below uses to
				// reach the chart and its options.
				retVal += "\n\t\t\t\t<div id=\"" + Name.Text + "\" title=\"" + GetTooltipValue() + "\"" + GetStyle + gridBox + bkg + enableInteractivity + axisColor +
				          "\" ></div>\n";
				return retVal;
			}
		}

		/// <summary>
		/// Placeholders {0} and {1} are filled by the caller. The result registers a JavaScript
		/// expression key of the form tagChanged_{0}${1}.
		/// </summary>
		protected string subscribeTemplate
		{
			get { return @"
				AddExpressionToList('tagChanged_{0}${1}');"; }
		}


		protected string getTagTemplate
		{
			// Doubled quotes in the verbatim string become single double quotes. This form appends
			// ";0" to the tag name, while getScreenTagTemplate passes the name unchanged.
			get { return @"ScriptTagValues[GetKey(""{0};0"")]"; }
		}

		protected string getScreenTagTemplate
		{
			get { return @"ScriptTagValues[GetKey(""{0}"")]"; }
		}

		protected string getScreenTagListTemplate
		{
			// This pattern is meant to be spliced inside a single-quoted JavaScript string. It
			// closes the literal, concatenates the result of GetTagFromScreenTag, and reopens the
			// literal with ";0$".
			get { return @"' +GetTagFromScreenTag('{0}') + ';0$"; }
		}

		#endregion
		#endregion

		/// <summary>
		/// Title textColor is taken from chartConfig.TitleColor, while color is taken from
		/// Config.TitleColor. Both are written, and font, size, weight, style and alignment come
		/// from TitleFormat and TitleHorizontalAlignment.
		/// </summary>
		protected string getTitleFormatHtml()
		{
			string tmp = Name.Text;
			string ident = "\t\t\t\t\t";
			string retVal = ident + "" + tmp + ".options.title.fontFamily = '" + TitleFormat.Family + "';\n";

			retVal += ident + "" + tmp + ".options.title.textColor = '" + chartConfig.TitleColor.GetSelectedColorHexaWithOpacity() + "';\n";
			retVal += ident + "" + tmp + ".options.title.fontSize = '" + TitleFormat.Size.ToString() + "px';\n";
			retVal += ident + "" + tmp + ".options.title.fontWeight = '" + (TitleFormat.Bold ? "bold" : "normal") + "';\n";
			retVal += ident + "" + tmp + ".options.title.fontStyle = '" + (TitleFormat.Italic ? "italic" : "normal") + "';\n";
			retVal += ident + "" + tmp + ".options.title.textAlign = '" + TitleHorizontalAlignment.SelectedValue.ToLower() + "';\n";
			retVal += ident + "" + tmp + ".options.title.color = '" + Config.TitleColor.GetSelectedColorHexaWithOpacity() + "';\n";

			return retVal;
		}

		protected string getLegendFormatHtml()
		{
			string tmp = Name.Text;
			string ident = "\t\t\t\t";
			// The selector looks for jqPlot's legend table inside the chart div. The null check
			// makes the block do nothing when no legend was drawn.
			string retVal = ident + "var divLegend = func('#" + tmp + "')[0].querySelector('table.jqplot-table-legend');\n";

			retVal += ident + "if(divLegend !== null)\n";
			retVal += ident + "{\n";
			retVal += ident + "	divLegend.style.fontFamily = '" + LegendFormat.Family + "';\n";
			retVal += ident + "	divLegend.style.fontSize = '" + LegendFormat.Size.ToString() + "px';\n";
			retVal += ident + "	divLegend.style.fontWeight = '" + (LegendFormat.Bold ? "bold" : "normal") + "';\n";
			retVal += ident + "	divLegend.style.fontStyle = '" + (LegendFormat.Italic ? "italic" : "normal") + "';\n";
			retVal += ident + "	divLegend.style.color = '" + Config.LegendColor.GetSelectedColorHexaWithOpacity() + "';\n";
			retVal += ident + "}\n";

			return retVal;
		}

        protected string getPlotAreaColorHtml(string ident = "\t\t\t\t\t")
        {
	        string plotAreaColor;
	        // An image brush is not carried to the web chart. The plot area falls back to white
	        // and a warning naming the object is logged, with GraphicObjectName set when the
	        // editor reference is a GraphicEditorReference.
	        if ((Config.PlotAreaColor.SelectedBrush is ImageBrush))
	        {
		        plotAreaColor = "#FFFFFF";
		        EditorReference r = GetEditorReference();
		        GraphicEditorReference gr = r as GraphicEditorReference;
		        if (gr != null)
		        {
			        gr.GraphicObjectName = Name.Text;
		        }
		        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, new MessageData(string.Format(StringTable.Chart_PlotArea_Image_web, Name.Text), (ParentSecurity as GDocument)?.Name ?? "", r));
            }
	        else
	        {
		        plotAreaColor = Config.PlotAreaColor.GetSelectedColorHexaWithOpacity();
	        }

	        // A dynamic brush calls the generated function named by
	        // GPropBrush.GetHTMLExpressionName(Name.Text, "plot"), so the color is worked out in
	        // the browser. Otherwise the fixed color is quoted as a literal, and the grid shadow
	        // is always turned off.
	        string s = ident + "var plotAreaBackground = " + (Config.PlotAreaColor.IsDynamic ? Graphics.Objects.Properties.GPropBrush.GetHTMLExpressionName(Name.Text, "plot") + "();\n" : "\"" + plotAreaColor + "\";\n");
	        s += ident + "" + Name.Text + ".options.grid = {backgroundColor: plotAreaBackground, shadow:false};\n";

	        return s;
        }
        protected string getPlotAreaGridPaddingHtml()
        {
            // Example: title size 12 and legend width 100 give top 20 and right 119, while legend
            // width 0 gives right 9. InvariantCulture keeps a dot as the decimal separator in the
            // emitted number.
            return "\t\t\t\t" + Name.Text +
                   ".options.gridPadding = {top:" + (8 +  (int)TitleFormat.Size ) + ", bottom:9, left:9, right:" + (LegendSize.Width.Value.Value + (LegendSize.Width.Value.Value>0?19:9 )).ToString(System.Globalization.CultureInfo.InvariantCulture) + "};\n";
        }

		protected string getTitleHorizontalAlignmentHtml()
		{
			string retVal = "";

			// The script queries the rendered DOM for jqPlot's title element, and the length check
			// skips the styling when no title element exists.
			retVal += "\t\t\t\tvar divTitle = document.getElementById('" + Name.Text + "').getElementsByClassName('jqplot-title');\n";
			retVal += "\t\t\t\tif(divTitle.length > 0)\n";
			retVal += "\t\t\t\t{\n";
			retVal += "\t\t\t\t\tdivTitle[0].style.fontWeight = '" + (TitleFormat.Bold ? "bold" : "normal") + "';\n";
			retVal += "\t\t\t\t\tdivTitle[0].style.fontStyle = '" + (TitleFormat.Italic ? "italic" : "normal") + "';\n";
			retVal += "\t\t\t\t\tdivTitle[0].style.marginTop = '6px';\n";
			// SelectedIndex 1 gets a left margin of 8px; every other index gets -8px.
			retVal += "\t\t\t\t\tdivTitle[0].style.marginLeft = '" + (TitleHorizontalAlignment.SelectedIndex == 1 ? "" : "-") + "8px';\n";

			// With an empty Title expression, the title text is made transparent rather than
			// removed, so it still takes up its space.
			if (string.IsNullOrEmpty(Title.Expression))
			{
				retVal += "\t\t\t\t\tdivTitle[0].style.color = 'transparent';\n";
			}

			retVal += "\t\t\t\t}\n";

			return retVal;
		}

		/// <summary>
		/// The enumerator walks the vector tag entries for tagName over the document's screen tags,
		/// and AllowTagInIndex includes tags used in indices. On the first entry whose Tag equals
		/// tagName exactly, it returns TagManager.GetTagSize(tagName, 0).
		/// </summary>
		protected int GetArrayTagLength(string tagName)
		{
			var enumerator = new VectorTagEnumerator(tagName, ParentDocument.ScreenTags.Dic);
			enumerator.AllowTagInIndex = true;
			while (true)
			{
				if (enumerator.MoveNext() == false)
				{
					break;
				}

				if (enumerator.Current.Tag == tagName)
				{
					return TagManager.GetTagSize(tagName, 0);
				}
			}

			// No matching entry yields -1, which callers must treat as "not an array tag here".
			return -1;
		}
	}

	#endregion
}
