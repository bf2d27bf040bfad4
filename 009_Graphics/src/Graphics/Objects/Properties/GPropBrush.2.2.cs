/*
 * Decides whether two WPF brushes paint the same way by comparing their settings rather than their
 * object identity. It is a static helper on the partial GPropBrush class and uses none of that
 * class's state. The brushes must have the same runtime type. The method then compares a fixed set
 * of properties for each supported brush kind. Any other brush kind, such as VisualBrush or
 * DrawingBrush, always yields false, even when both arguments are the same instance.
 */
using Editors;
using Kernel;
using Kernel.Helpers;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Both arguments must be non-null, because GetType is called on each. Transform and
        /// RelativeTransform are not compared in any branch.
        /// </summary>
        public static bool BrushesEquals(Brush aBrush1, Brush aBrush2)
        {
            bool lEqual = false;
            int i;
            // Matching types here allow each branch below to cast aBrush2 to the same type as
            // aBrush1 without further checks.
            if ((aBrush1.GetType() != aBrush2.GetType()))
                return false;

            // Solid brushes are equal when their Color and Opacity match exactly; Opacity is a
            // double compared with ==.
            if (aBrush1 is SolidColorBrush)
                return (aBrush1 as SolidColorBrush).Color == (aBrush2 as SolidColorBrush).Color && (aBrush1 as SolidColorBrush).Opacity == (aBrush2 as SolidColorBrush).Opacity;
            else if (aBrush1 is LinearGradientBrush)
            {
                // This first assignment ignores the false initial value, so the later "&& lEqual"
                // chain begins from the StartPoint result.
                lEqual = (aBrush1 as LinearGradientBrush).StartPoint == (aBrush2 as LinearGradientBrush).StartPoint;
                lEqual = (aBrush1 as LinearGradientBrush).EndPoint == (aBrush2 as LinearGradientBrush).EndPoint && lEqual;
                lEqual = (aBrush1 as LinearGradientBrush).Opacity == (aBrush2 as LinearGradientBrush).Opacity && lEqual;

                lEqual = (aBrush1 as LinearGradientBrush).ColorInterpolationMode == (aBrush2 as LinearGradientBrush).ColorInterpolationMode && lEqual;
                lEqual = (aBrush1 as LinearGradientBrush).MappingMode == (aBrush2 as LinearGradientBrush).MappingMode && lEqual;
                lEqual = (aBrush1 as LinearGradientBrush).SpreadMethod == (aBrush2 as LinearGradientBrush).SpreadMethod && lEqual;

                // The stop counts must match before the loop below, since it indexes aBrush2's
                // stops by aBrush1's count.
                lEqual = (aBrush1 as LinearGradientBrush).GradientStops.Count == (aBrush2 as LinearGradientBrush).GradientStops.Count && lEqual;

                if (!lEqual)
                    return false;
                // Stops are paired by index, so their order matters. For example, stops (Red, 0)
                // and (Blue, 1) do not equal (Blue, 1) and (Red, 0). Only Color and Offset of each
                // stop are checked, and once lEqual is false the chain keeps it false.
                for (int i2 = 0; i2 < (aBrush1 as LinearGradientBrush).GradientStops.Count; i2++)
                {
                    lEqual = (aBrush1 as LinearGradientBrush).GradientStops[i2].Color == (aBrush2 as LinearGradientBrush).GradientStops[i2].Color && lEqual;
                    lEqual = (aBrush1 as LinearGradientBrush).GradientStops[i2].Offset == (aBrush2 as LinearGradientBrush).GradientStops[i2].Offset && lEqual;
                }
            }
            else if (aBrush1 is RadialGradientBrush)
            {
                // Unlike the linear branch, every check here chains onto this initial true.
                lEqual = true;
                lEqual = (aBrush1 as RadialGradientBrush).RadiusX == (aBrush2 as RadialGradientBrush).RadiusX && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).RadiusY == (aBrush2 as RadialGradientBrush).RadiusY && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).GradientOrigin == (aBrush2 as RadialGradientBrush).GradientOrigin && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).Center == (aBrush2 as RadialGradientBrush).Center && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).Opacity == (aBrush2 as RadialGradientBrush).Opacity && lEqual;

                lEqual = (aBrush1 as RadialGradientBrush).ColorInterpolationMode == (aBrush2 as RadialGradientBrush).ColorInterpolationMode && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).MappingMode == (aBrush2 as RadialGradientBrush).MappingMode && lEqual;
                lEqual = (aBrush1 as RadialGradientBrush).SpreadMethod == (aBrush2 as RadialGradientBrush).SpreadMethod && lEqual;

                lEqual = (aBrush1 as RadialGradientBrush).GradientStops.Count == (aBrush2 as RadialGradientBrush).GradientStops.Count && lEqual;
                if (!lEqual)
                    return false;
                // The same index-wise stop comparison as the linear branch is used, reusing the
                // outer variable i.
                for (i = 0; i < (aBrush1 as RadialGradientBrush).GradientStops.Count; i++)
                {
                    lEqual = (aBrush1 as RadialGradientBrush).GradientStops[i].Color == (aBrush2 as RadialGradientBrush).GradientStops[i].Color && lEqual;
                    lEqual = (aBrush1 as RadialGradientBrush).GradientStops[i].Offset == (aBrush2 as RadialGradientBrush).GradientStops[i].Offset && lEqual;
                }
            }
            else if (aBrush1 is ImageBrush)
            {
                lEqual = true;
                // ImageSource has no == overload, so this compares references. Two separately
                // loaded copies of one picture therefore count as different.
                lEqual = (aBrush1 as ImageBrush).ImageSource == (aBrush2 as ImageBrush).ImageSource && lEqual;
                lEqual = (aBrush1 as ImageBrush).AlignmentX == (aBrush2 as ImageBrush).AlignmentX && lEqual;
                lEqual = (aBrush1 as ImageBrush).AlignmentY == (aBrush2 as ImageBrush).AlignmentY && lEqual;
                lEqual = (aBrush1 as ImageBrush).Stretch == (aBrush2 as ImageBrush).Stretch && lEqual;
                lEqual = (aBrush1 as ImageBrush).TileMode == (aBrush2 as ImageBrush).TileMode && lEqual;

                lEqual = (aBrush1 as ImageBrush).Viewport == (aBrush2 as ImageBrush).Viewport && lEqual;
                lEqual = (aBrush1 as ImageBrush).ViewportUnits == (aBrush2 as ImageBrush).ViewportUnits && lEqual;
                lEqual = (aBrush1 as ImageBrush).Viewbox == (aBrush2 as ImageBrush).Viewbox && lEqual;
                lEqual = (aBrush1 as ImageBrush).ViewboxUnits == (aBrush2 as ImageBrush).ViewboxUnits && lEqual;

                lEqual = (aBrush1 as ImageBrush).Opacity == (aBrush2 as ImageBrush).Opacity && lEqual;
            }

            // Only the gradient and image branches reach this line. The unsupported brush types
            // also reach it, with lEqual still false.
            return lEqual;
        }
    }
}
