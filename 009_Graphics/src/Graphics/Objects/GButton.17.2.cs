/*
 * Builds the inline CSS style attribute for a button exported to HTML, from its content style,
 * alignment, wrapping, geometry, colors, font, border and toggle settings. The getter first turns
 * selection indices into CSS alignment words. Wrapping and horizontal justification are joined
 * straight into the template, and every other value is filled positionally into numbered
 * placeholders.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ScriptDescription;
using ConfigSuite.Secutity;
using Graphics.Objects.Properties;
using Graphics.Pages.Components;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ScriptEditor;
using ScriptEditor.Form;
using System;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GButton :
        AbstractGObjectWithActionRotatable,
        INumberOfDecimals,
        IEventHandler,
        IExpandProperty,
        IScriptSetText
    {
        #region GetStyle

        /// <summary>
        /// Builds the inline style attribute for the exported HTML element. Placeholders {0} to
        /// {20} are filled by position from ARG, so both must change together.
        /// </summary>
        public override string GetStyle
        {
            get
            {
                string VerticalAlignment;
                // Content style indices 3 and 5 put the content at the top. Every other index,
                // including an unselected one, uses middle.
                switch (buttonContentStyle.ContentStyle.SelectedIndex)
                {
                    case 3:
                    case 5:
                        VerticalAlignment = "top";
                        break;
                    default:
                        VerticalAlignment = "middle";
                        break;
                }

                string textAlgnment;
                // Indices 2 and 4 left-align the text and all other indices center it. The result
                // lands right after the fixed padding text in the template.
                switch (buttonContentStyle.ContentStyle.SelectedIndex)
                {
                    case 2:
                    case 4:
                        textAlgnment = " text-align:left;";
                        break;
                    default:
                        textAlgnment = "text-align:center;";
                        break;
                }

                string horizontal_align;
                // Index 0 maps to flex-start and index 2 to flex-end. Any other index, including 1
                // or an unselected -1, falls back to center.
                if (textHorizontalAlign.SelectedIndex == 0)
                    horizontal_align = "flex-start";
                else if (textHorizontalAlign.SelectedIndex == 2)
                    horizontal_align = "flex-end";
                else
                    horizontal_align = "center";

                // White-space is nowrap only when the wrapping selection equals the no-wrap table
                // entry. Any other value, null included, gives normal.
                string STYLE =
                    "style=\"display: flex; justify-content: " + horizontal_align + "; overflow:hidden; text-overflow:ellipsis; white-space:" + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + "; position:absolute; outline:none; left:{0}px; top:{1}px; width:{2}px; height:{3}px; Color:{4}; {5}; font-size:{6}px; font-family:'{7}', sans; font-weight:{8}; font-style:{9}; vertical-align:{10}; z-index:{11};{12}{13} box-sizing: border-box; border-radius:{14}px; border-style:solid; border-width:{15}px {16}px {17}px {18}px; {19}{20}\"";
                // Left and top are cast, so fractions are cut off (10.9 becomes 10), while width
                // and height are rounded (99.6 becomes 100). The last entry adds top padding only
                // for a toggle button with content style 0. For example, height 40 and font size
                // 12 give 40 / 2 - 12 * 0.75 = 11, so " padding-top:11px;" is added. In every
                // other case it is empty.
                var ARG =
                    new object[]
                    {
                        (int)Location.Left.Value,
                        (int)Location.Top.Value,
                        (int)Math.Round(Size.Width.Value.Value),
                        (int)Math.Round(Size.Height.Value.Value),
                        Foreground.GetSelectedColorHexaWithOpacity(),
                        Background.GetHTML("background",Size._Width, Size._Height, ParentDocument?.WebRelativePath, false),
                        Format.Size,
                        Format.Family,
                        Format.Bold == true ? "bold" : "normal",
                        Format.Italic == true ? "italic" : "normal",
                        VerticalAlignment,
                        ZIndex,
                        "padding: 1px !important;",
                        textAlgnment,
                        (int)CornerRadius.CornerRadius,
                        (int)BorderThickness._Top,
                        (int)BorderThickness._Right,
                        (int)BorderThickness._Bottom,
                        (int)BorderThickness._Left,
                        BorderBrush.GetHTML("border-image", 0d, 0d, ParentDocument?.WebRelativePath, true),
                        ButtonToggleButton.ToggleButton.Value && buttonContentStyle.ContentStyle.SelectedIndex == 0 ?
                            (" padding-top:" + (Size._Height / 2 - Format.Size * 0.75).ToString(CultureInfo.InvariantCulture) + "px;") : ""
                    };

                // Values are formatted with the invariant culture, so font size always uses a
                // dot as decimal separator.
                return String.Format(CultureInfo.InvariantCulture, STYLE, ARG);
            }
        }

        #endregion
    }
}
