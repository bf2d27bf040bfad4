using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, Kernel.Tag.IEventHandler, IScriptSetText
    {
#if false // repeat of GCheckBox.3.2.cs
	    public override string HTMLHeadCode
	    {
	    	get
	    	{
	    		string script = $"\n\t\t<style>\n";
					script += $"\t\t\t.{Name.Text} " + @"{
				display: block;
				position: relative;
				padding-left: 30px;
				margin-bottom: 5px;
				cursor: pointer;
				font-size: 16px;
			}
";
					// The native input is hidden and the _indicator div draws the box. Every
					// "input ~ _indicator" rule relies on the input coming before the indicator
					// inside the same label in HTMLBodyCode.
					script += $"\t\t\t\t.{Name.Text} input {{\n\t\t\t\t\tposition: absolute;\n\t\t\t\t\tz-index: -1;\n\t\t\t\t\topacity: 0;\n\t\t\t\t}}\n ";
					script += $@"			.{Name.Text}_indicator {{
				position: absolute;
				top: 2px;
				left: 0;
				height: 11px;
				width: 11px;
				{SelectionBorder.GetHTML("background", 12, 12, ParentDocument?.WebRelativePath)};
				border: 1px solid #000000;
				border-radius: 3px;
				margin-top: 3px;
				margin-bottom: 3px;
				margin-left: 4px;
				margin-right: 3px;
				top: 0px;
			}}
";
				script +=		$"\t\t\t.{Name.Text}:hover input ~ .{Name.Text}_indicator"+ $@"{{
				 background: #ffffff;
				border: 1px solid #337aff;
				border-radius: 3px;
			}}
";
					script += $"\t\t\t.{Name.Text} input:checked ~ .{Name.Text}_indicator {{\n\t\t\t\t{SelectionBorder.GetHTML("background", 12, 12, ParentDocument?.WebRelativePath)};\n\t\t\t}}\n";
					script +=	    $"\t\t\t.{Name.Text}:hover input:not([disabled]):checked ~ .{Name.Text}_indicator"+ $@"{{
				background: #0e6647d;
				background: #ffffff;
			}}
 ";
					script +=      $"\t\t\t.{Name.Text} input:disabled ~ .{Name.Text}_indicator"+ @" {
				background: #e6e6e6;
				opacity: 1;
				pointer-events: none;
			}
 ";
					script += $"\t\t\t.{Name.Text}_indicator:after" + @" {
				box-sizing: unset;
				content: '';
				position: absolute;
				display: none;
			}
 ";
					script += $"\t\t\t.{Name.Text} input:checked ~ .{Name.Text}_indicator:after" + @" {
				display: block;
			}
 ";
					// The tick is the :after element: an L of two borders rotated 45 degrees. It
					// applies only under the "-checkbox" class that the label carries.
					script += $"\t\t\t.{Name.Text}-checkbox .{Name.Text}_indicator:after" + $@" {{
				left: 3px;
				top: 0px;
				width: 3px;
				height: 6px;
				border: solid #000000;
				border-width: 0 2px 2px 0;
				transform: rotate(45deg);
			}}
 ";
						script += $"\t\t\t.{Name.Text}-checkbox input:disabled ~ .{Name.Text}_indicator:after" + $@" {{
				border-color: #7b7b7b;
			}}
";
					// This has no underscore before "indicatorIndeterminate", which matches the
					// class of the div written in HTMLBodyCode. Both names must change together.
					script += $"\t\t\t.{Name.Text}-checkbox input:indeterminate ~ .{Name.Text}indicatorIndeterminate" + $@" {{
				position: absolute;
				top: 6px;
				left: 7px;
				width: 7px;
				height: 7px;
				background:#000000;
				border-radius:1px;
			}}
";
				script += $@"		</style>
	";
					
		        return script;
	    	}
	    }
#endif

	    public override string HTMLHeadScript
	    {
		    get
		    {
			    var script = "";
			    var command2 = ParentDocument.ParseExpression(GAngle.Angle.Tag);
			    var command = "0";
			    // An empty parse means no angle expression, so only the static angle is used.
			    if (command2 != "")
			    {
				    command = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(GAngle.Angle.LogicalExpr.FunctionName));
				    // Keeps only the text after the first '=' and drops a trailing semicolon, so
				    // "a = Tag1 * 2;" becomes "Tag1 * 2". With no '=', IndexOf gives -1 and the
				    // whole text is kept.
				    command = command.Substring(command.IndexOf('=') + 1).Trim().TrimEnd(';');
			    }
			    if (!CenterMarker.PositionCenter)
			    {
				    script += $"\n\t\t\tGrp{Name.Text}.set_CenterMarker({System.Convert.ToInt32(CenterMarker.Left.Value)},{System.Convert.ToInt32(CenterMarker.Top.Value)});";
			    }
					// The inner element stays at 0 and the rotation goes on the Grp div, so the
					// label and the box turn together.
					script += $"\n\t\t\t\t{Name.Text}.set_Angle(0 + 0);";
					script += $"\n\t\t\t\tGrp{Name.Text}.set_Angle({command} + {GAngle.DoubleAngle.ToString(System.Globalization.CultureInfo.InvariantCulture)});";

					return script;
		    }

	    }

	    [System.ComponentModel.Browsable(false)]
        public override string HTMLBodyCode
        {
            get
            {
					var description = GetTooltipValue();
					// A null Bold or Italic counts as off. Italic wraps the bold text.
					var TemplateHTMLModifier = Expression.Expression;
					// bold
					if (Format.Bold != null)
					{
						if (Format.Bold.Value)
							TemplateHTMLModifier = $"<b>{TemplateHTMLModifier}</b>";
					}

					// style italic
					if (Format.Italic != null)
					{
						if (Format.Italic.Value == true)
							TemplateHTMLModifier = $"<i>{TemplateHTMLModifier}</i>";
					}

					string sActionClass;

					if (!string.IsNullOrEmpty(HTMLActionClass()))
					{
						sActionClass = $" class=\"{HTMLActionClass()}\" ";
					}
					else
					{
						sActionClass = "";
					}

	                // Start the html checkbox
					var script = new StringBuilder();
					// GetGroupStyle leaves its style attribute open; the quote in this format
					// string closes it. The same holds for GetStyle on the input line below, so
					// both getters must keep returning an unterminated attribute.
					script.AppendFormat("\n\t\t\t<div id='Grp{0}' {1}\">", Name.Text, GetGroupStyle);
					script.AppendFormat("\n\t\t\t\t<label class=\"" + Name.Text + " " + Name.Text + "-checkbox\" {0}id='lbl{1}' for='{1}' {2} title='{3}'>{4}\n",
						sActionClass, Name.Text, GetStyleText, description, TemplateHTMLModifier);
					// The input is the rounded size minus 3, so 20.4 x 18 gives 17 x 15.
					script.AppendFormat("\n\t\t\t\t<input {0}type='checkbox' onchange='" + Name.Text + "_Checked()' {1} width:{2}px; height:{3}px; \" ",
						sActionClass, GetStyle, System.Math.Round((decimal)Size._Width, 0) - 3, System.Math.Round((decimal)Size._Height, 0) - 3);
					script.AppendFormat(" name='{0}' id ='{0}'>\n", Name.Text);
					script.Append($"\t\t\t\t<div class=\"{Name.Text}_indicator\" ></div>\n");
					script.Append($"\t\t\t\t<div class={Name.Text}indicatorIndeterminate ></div>");
					script.Append("\t\t\t\t</label>\n");
					script.Append("\t\t\t</div>\n");
			    
	            return script.ToString();
            }
        }



	    public override string GetStyle
	    {
		    get
		    { return string.Format(" style=\"position:absolute; top: 0px; left: 0px; z-index: {2};", 
				    ((int) Location.Top.Value.Value).ToString(),
				    ((int) Location.Left.Value.Value).ToString(), ZIndex + 1); }
	    }

	    [System.ComponentModel.Browsable(false)]
	    public string GetGroupStyle
	    {
		       get
		    { return string.Format(" style=\"position:absolute; top: {0}px; left: {1}px; width: {2}px; height: {3}px;z-index: {4};", 
				    ((int) Location.Top.Value.Value).ToString(),
				    ((int)(Location.Left.Value.Value)).ToString(),  ((int)System.Math.Round((decimal)Size.Width.Value.Value,0)).ToString(),((int)System.Math.Round((decimal)Size.Height.Value.Value,0)).ToString(), ZIndex + 1); }
	    }

	    [System.ComponentModel.Browsable(false)]
	    public string GetStyleText
	    {
		    get
		    {
			    int gradientAngle = 20;
			    var hairline = "";
			    // A transparent background writes no background rule.
			    if (!Background.IsTransparentBrush) hairline = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + ";";

			    // Width is reduced by gradientAngle and padding-left is set to the same amount, so
			    // the overall width stays Size. For example, 120 gives 100px plus 20px padding.
			    return string.Format(" style=\"position:absolute; top: 0px; left: 0px; width: {2}px; height: {3}px; z-index: {4}; padding-left: {5}px; color: {6}; {7} {8} text-align: left;" + TemplateHTMLModifier + "\"",
					    ((int) Location.Top.Value.Value).ToString().Replace(',', '.'),
					    ((int) Location.Left.Value.Value).ToString().Replace(',', '.'), ((int)System.Math.Round((decimal)Size.Width.Value.Value, 0) - gradientAngle).ToString().Replace(',', '.'),
					    ((int)System.Math.Round((decimal)Size.Height.Value.Value, 0)).ToString().Replace(',', '.'), ZIndex, gradientAngle, Foreground.GetSelectedColorHexaWithOpacity(),
					    hairline,
					    Format.CSSFontCode);
		    }
	    }

	}
}
