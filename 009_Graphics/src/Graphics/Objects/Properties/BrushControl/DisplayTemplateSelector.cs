/*
 * Chooses one of three data templates for a content presenter by asking WPFHelper.GetVisualParent
 * for a BasicColorPicker above it and reading that picker's DisplayType.
 */
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Objects.Properties.BrushControl
{
    public class DisplayTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Any of these three that is never assigned stays null, and SelectTemplate then returns
        /// null for that case.
        /// </summary>
        public DataTemplate OnlyText { get; set; }
        public DataTemplate ColorAndText { get; set; }
        public DataTemplate OnlyColor { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is ContentPresenter cp)
            {
                // OnlyText is the fallback in every other case: no picker found, a
                // non-ContentPresenter container, or any DisplayType besides ColorAndText and
                // OnlyColor.
                if (WPFHelper.GetVisualParent<BasicColorPicker>(cp) is BasicColorPicker bcp)
                {
                    if (bcp.DisplayType == BasicColorPicker.DisplayTypes.ColorAndText)
                        return ColorAndText;
                    else if (bcp.DisplayType == BasicColorPicker.DisplayTypes.OnlyColor)
                        return OnlyColor;
                    else
                        return OnlyText;
                }
                else
                    return OnlyText;
            }
            else
                return OnlyText;
        }
    }
}
