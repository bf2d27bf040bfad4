/*
 * Builds a JavaScript snippet for the list box's HTML output that, when language support is
 * enabled, sets the element's tooltip title and each item's option text from language expressions.
 * The result is an empty string when nothing applies.
 */
using System;
using Graphics.Objects.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Kernel.General;
using System.Windows.Media;
using Application = System.Windows.Application;
using Image = System.Drawing.Image;
using PathFigure = System.Windows.Media.PathFigure;
using Polygon = System.Windows.Shapes.Polygon;
using Size = System.Windows.Size;
using Color = System.Windows.Media.Color;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Kernel.Tag;
using Graphics.Objects.Properties;
using System.Windows.Shapes;
using Newtonsoft.Json.Linq;
using Graphics.Objects.Base;
using System.Printing;

namespace Graphics.Objects
{
	internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
	{
		public override string HTMLLanguageCode
		{
			get
			{
				var result = "";

				// The control's name is the HTML element id in both the title lookup and the
				// option ids.
				var id = Name.Text;

				if (Tooltip != null)
				{
					if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
					{
						if (!string.IsNullOrEmpty(Tooltip.Expression))
						{
							result += "\t\t\t\tdocument.getElementById('" + id + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
						}
						else
						{
							// With no expression text, a tag-based logical expression can still
							// supply one once UpdateLanguageExpression has run on it.
							if (Tooltip.LogicalExpr != null)
							{
								if (Tooltip.LogicalExpr.HasTagExpression)
								{
									Tooltip.UpdateLanguageExpression(Tooltip.Expression);
									result += "\t\t\t\tdocument.getElementById('" + id + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
								}
							}
						}
					}
				}

				// ii counts every item, including skipped ones, so option ids stay positional: the
				// third item of list "lb1" targets "#opt2lb1".
				var ii = 0;
				foreach (var item in LBItems)
				{
					var textExpression = item.Text.Expression;

					if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
					{
						if (!string.IsNullOrEmpty(textExpression))
							result += "\t\t\t\t$('#opt" + ii + id + "').text(" + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(textExpression, false) + ");\n";
					}
					ii++;
				}

				return result;
			}
		}
	}
}
