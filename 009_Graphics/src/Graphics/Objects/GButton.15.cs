/*
 * Builds the inline HTML `style="..."` attribute for a button as one string. Values from the
 * content-style, horizontal-align and wrapping selectors pick the alignment keywords. Position,
 * size, colors, font, border and z-index are then filled into one format template. The template is
 * formatted with the invariant culture, so numbers always use a dot as the decimal separator.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Globalization;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
	public partial class GButton : AbstractGObjectWithActionRotatable, IEventHandler, IExpandProperty, INumberOfDecimals, IScriptSetText
	{

		#region Public Methods

		public override string GetStyle
		{
			get
			{
                string css_vertical_align = "";
				string css_middle = "";
				// Content-style indices 3 and 5 align the content to the top; every other index,
				// including ones outside this set, falls back to middle.
				if (this.buttonContentStyle.ContentStyle.SelectedIndex == 3 || this.buttonContentStyle.ContentStyle.SelectedIndex == 5)
				{
					css_vertical_align = "top";
				}
				else
				{
					css_vertical_align = "middle";
				}

				// Indices 2 and 4 give left-aligned text, and all others are centered. The result
				// lands right after the padding rule at {12}{13}.
				if (this.buttonContentStyle.ContentStyle.SelectedIndex == 2  || this.buttonContentStyle.ContentStyle.SelectedIndex == 4)
				{
					css_middle = " text-align:left;";
				}
				else
				{
					css_middle = "text-align:center;";
				}

                string _justify_content;

                // Index 0 maps to flex-start and 2 to flex-end; 1 or any other value centers the
                // content.
                if (textHorizontalAlign.SelectedIndex == 0)
                {
                    _justify_content = "flex-start";
                }
                else if (textHorizontalAlign.SelectedIndex == 2)
                {
                    _justify_content = "flex-end";
                }
                else
                {
                    _justify_content = "center";
                }

                // White-space is inserted by concatenation before formatting, while placeholders
                // {0} to {20} match the 21 arguments below in order. Any literal brace added to
                // this CSS must be doubled, or string.Format throws.
                string _style =
                "style=\"display: flex; justify-content: " + _justify_content + "; overflow:hidden; text-overflow:ellipsis; white-space:" + ((this.textWrapping.SelectedValue == StringTable.TextWrappingNoWrap) ? "nowrap" : "normal") + "; position:absolute; outline:none; left:{0}px; top:{1}px; width:{2}px; height:{3}px; Color:{4}; {5}; font-size:{6}px; font-family:'{7}', sans; font-weight:{8}; font-style:{9}; vertical-align:{10}; z-index:{11};" +
                "{12}{13} box-sizing: border-box; border-radius:{14}px; border-style:solid; border-width:{15}px {16}px {17}px {18}px; {19}{20}\"";
                // Left and top are truncated, but width and height are rounded: a width of 99.6
                // gives 100. The last argument only applies to toggle buttons with content style
                // 0. It is height/2 minus 0.75 times the font size, so height 40 with size 16
                // gives " padding-top:8px;".
                return string.Format(CultureInfo.InvariantCulture, _style,
		                                (int)Location.Left.Value,
                                        (int)Location.Top.Value,
                                        (int)Math.Round(Size.Width.Value.Value),
                                        (int)Math.Round(Size.Height.Value.Value),
                                        Foreground.GetSelectedColorHexaWithOpacity(),
                                        Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath),
                                        this.Format.Size,
		                                this.Format.Family,
                                        this.Format.Bold.GetValueOrDefault() ? "bold" : "normal",
                                        this.Format.Italic.GetValueOrDefault() ? "italic" : "normal",
                                        css_vertical_align,
                                        ZIndex,
                                        "padding: 1px !important;",
                                        css_middle,
                                        (int)this.CornerRadius.CornerRadius,
                                        (int)this.BorderThickness._Top,
                                        (int)this.BorderThickness._Right,
                                        (int)this.BorderThickness._Bottom,
                                        (int)this.BorderThickness._Left,
                                        BorderBrush.GetHTML("border-image", 0,0, ParentDocument?.WebRelativePath, true),
                                        (ButtonToggleButton.ToggleButton.Value && buttonContentStyle.ContentStyle.SelectedIndex == 0) ? " padding-top:" + System.Convert.ToString(this.Size._Height / 2.0 - (this.Format.Size * 0.75), CultureInfo.InvariantCulture) + "px;" : "");
            }
        }
        #endregion Public Methods
    }
}
