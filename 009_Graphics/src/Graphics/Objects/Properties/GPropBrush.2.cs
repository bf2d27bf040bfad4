/*
 * Decides whether two WPF brushes describe the same paint by comparing their settings rather than
 * their object identity. Both brushes must have exactly the same runtime type. The method then
 * branches on linear gradient, radial gradient, solid color or image brush, and compares the
 * properties that kind exposes. Opacity is checked in every branch. Gradient branches first
 * compare their scalar settings and stop counts, and only then walk the stops pairwise by
 * position. Any other brush type yields false.
 */
using Editors;
using Kernel.Helpers;
using System;
using System.Windows.Media;
using Graphics.Common;
using Graphics.Objects.History;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Static, so it works on bare brushes without a GPropBrush instance. Both arguments must
        /// be non-null, because the GetType calls run first and throw NullReferenceException on a
        /// null brush.
        /// </summary>
        public static Boolean BrushesEquals(Brush aBrush1, Brush aBrush2)
        {
            Boolean vResult = true;
            Int32 vIndex = 0;
            int vIndex2 = 0;
            // This compares exact types with GetType rather than using "is", so a brush and an
            // instance of a subclass differ even when every compared property matches. Passing
            // this check also guarantees that the "as" casts on aBrush2 below succeed.
            if (aBrush1.GetType() != aBrush2.GetType())
                return false;
            //first define if gradient or solid brush
            if (aBrush1 is LinearGradientBrush)
            {
                vResult = true;
                //now check both gradients
                if (vResult)
                {
                    // Each check ANDs into vResult, so one mismatch sticks. For example, an
                    // EndPoint of (1,0) against (1,1) turns vResult false, and every later check
                    // keeps it false.
                    vResult = (aBrush1 as LinearGradientBrush).ColorInterpolationMode == (aBrush2 as LinearGradientBrush).ColorInterpolationMode && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).EndPoint == (aBrush2 as LinearGradientBrush).EndPoint && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).StartPoint == (aBrush2 as LinearGradientBrush).StartPoint && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).MappingMode == (aBrush2 as LinearGradientBrush).MappingMode && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).SpreadMethod == (aBrush2 as LinearGradientBrush).SpreadMethod && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).GradientStops.Count == (aBrush2 as LinearGradientBrush).GradientStops.Count && vResult;
                    vResult = (aBrush1 as LinearGradientBrush).Opacity == (aBrush2 as LinearGradientBrush).Opacity && vResult;
                    // The stop loop runs only when everything above matched, including the stop
                    // count, so indexing aBrush2's stops with the same index stays in range.
                    if (vResult)
                        for (vIndex = 0; vIndex < (aBrush1 as LinearGradientBrush).GradientStops.Count; vIndex++)
                        {
                            // Stops are matched by position, so stops {Red at 0, Blue at 1} and
                            // {Blue at 1, Red at 0} compare unequal because their order differs.
                            vResult = (aBrush1 as LinearGradientBrush).GradientStops[vIndex].Color == (aBrush2 as LinearGradientBrush).GradientStops[vIndex].Color && vResult;
                            vResult = (aBrush1 as LinearGradientBrush).GradientStops[vIndex].Offset == (aBrush2 as LinearGradientBrush).GradientStops[vIndex].Offset && vResult;
                        }
                }
                return vResult;
            }
            else if (aBrush1 is RadialGradientBrush)
            {
                vResult = true;
                //now check both gradients
                if (vResult)
                {
                    vResult = (aBrush1 as RadialGradientBrush).ColorInterpolationMode == (aBrush2 as RadialGradientBrush).ColorInterpolationMode && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).MappingMode == (aBrush2 as RadialGradientBrush).MappingMode && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).SpreadMethod == (aBrush2 as RadialGradientBrush).SpreadMethod && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).GradientStops.Count == (aBrush2 as RadialGradientBrush).GradientStops.Count && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).RadiusX == (aBrush2 as RadialGradientBrush).RadiusX && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).RadiusY == (aBrush2 as RadialGradientBrush).RadiusY && vResult;
                    // Both GradientOrigin and Center are compared, since a radial gradient's focal
                    // point can sit apart from its center.
                    vResult = (aBrush1 as RadialGradientBrush).GradientOrigin == (aBrush2 as RadialGradientBrush).GradientOrigin && vResult;
                    vResult = (aBrush1 as RadialGradientBrush).Center == (aBrush2 as RadialGradientBrush).Center && vResult;
                    // Opacity, like the offsets and radii, is a double compared with ==, so 0.5
                    // against 0.5000001 counts as different.
                    vResult = (aBrush1 as RadialGradientBrush).Opacity == (aBrush2 as RadialGradientBrush).Opacity && vResult;
                    if (vResult)
                        for (vIndex2 = 0; vIndex2 < (aBrush1 as RadialGradientBrush).GradientStops.Count; vIndex2++)
                        {
                            vResult = (aBrush1 as RadialGradientBrush).GradientStops[vIndex2].Color == (aBrush2 as RadialGradientBrush).GradientStops[vIndex2].Color && vResult;
                            vResult = (aBrush1 as RadialGradientBrush).GradientStops[vIndex2].Offset == (aBrush2 as RadialGradientBrush).GradientStops[vIndex2].Offset && vResult;
                        }
                }
                return vResult;
            }
            else if (aBrush1 is SolidColorBrush)
                //for solid brushes check the color and opacity
                return (aBrush1 as SolidColorBrush).Color == (aBrush2 as SolidColorBrush).Color &&
                   (aBrush1 as SolidColorBrush).Opacity == (aBrush2 as SolidColorBrush).Opacity;
            else if (aBrush1 is ImageBrush)
            {
                vResult = true;
                // The image is compared as an ImageSource object with ==. Alignment, stretch,
                // tiling, viewbox and viewport settings and their units must all match as well.
                vResult = (aBrush1 as ImageBrush).ImageSource == (aBrush2 as ImageBrush).ImageSource && vResult;
                vResult = (aBrush1 as ImageBrush).AlignmentX == (aBrush2 as ImageBrush).AlignmentX && vResult;
                vResult = (aBrush1 as ImageBrush).AlignmentY == (aBrush2 as ImageBrush).AlignmentY && vResult;
                vResult = (aBrush1 as ImageBrush).Stretch == (aBrush2 as ImageBrush).Stretch && vResult;
                vResult = (aBrush1 as ImageBrush).TileMode == (aBrush2 as ImageBrush).TileMode && vResult;
                vResult = (aBrush1 as ImageBrush).ViewboxUnits == (aBrush2 as ImageBrush).ViewboxUnits && vResult;
                vResult = (aBrush1 as ImageBrush).Viewport == (aBrush2 as ImageBrush).Viewport && vResult;
                vResult = (aBrush1 as ImageBrush).ViewportUnits == (aBrush2 as ImageBrush).ViewportUnits && vResult;
                vResult = (aBrush1 as ImageBrush).Viewbox == (aBrush2 as ImageBrush).Viewbox && vResult;
                vResult = (aBrush1 as ImageBrush).Opacity == (aBrush2 as ImageBrush).Opacity && vResult;

                // This returns the accumulated result. Transform and RelativeTransform are not
                // consulted in any branch, so two brushes that differ only in those count as
                // equal.
                return vResult;
            }
            else
                return false;
        }
    }
}
