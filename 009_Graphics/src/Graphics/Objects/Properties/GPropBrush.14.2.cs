/*
 * Replaces the static ImageBrush on a WPF control, panel or shape with an animated GIF brush. It
 * takes the picture path from the existing brush and, unless the trimmed expression starts with
 * '@' or '#', may swap it for the picture of a dynamic color column whose value matches the
 * expression. It continues only if the final path ends in ".gif". It then disposes any previous
 * animator, creates one that loops forever, copies layout settings from the old brush and starts
 * playback.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

using Editors;
using Editors.Generators;

using MementoModel;
using MementoModel.Interfaces;

using Helpers;
using Kernel;
using Kernel.Graphics;
using Kernel.Helpers;
using Kernel.Interfaces;

using Graphics.Analog.IndicatorCircular;
using Graphics.Const;
using Graphics.Objects.CommonProperties;
using Graphics.Templates;
using Graphics.ThingGraphicsDescription;
using Graphics.XAML;
using GraphPropertyLibrary;

using PropertyChanged;

using WPFHelpers.Controls;

using XamlAnimatedGif;

#endregion

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Returns true only when a GIF animator was created, assigned and started. It returns
        /// false when the element carries no ImageBrush or the chosen path is not a .gif.
        /// </summary>
        private async Task<bool> ChangeAnimate(FrameworkElement element)
        {
            ImageBrush sourceBrush = null;
            if (element is Control control)
                sourceBrush = control.Background as ImageBrush;
            else if (element is Panel panel)
                sourceBrush = panel.Background as ImageBrush;
            else if (element is Shape shape)
                sourceBrush = shape.Fill as ImageBrush;

            if (sourceBrush == null)
                return false;

            string pathPicture = sourceBrush.ImageSource.ToString().Replace("file:///", "");
            if (!string.IsNullOrEmpty(pathPicture))
            {
                string expression = _expression.Expression.Trim();
                // Expressions starting with '@' or '#' skip column matching and keep the brush's
                // own picture.
                if (!expression.StartsWith('@'.ToString()) && !expression.StartsWith('#'.ToString()))
                {
                    // Matching ignores case. If several columns match, the last matching column's
                    // picture wins.
                    foreach (DynamicColorColumns column in dynamicColorColumns)
                    {
                        if (column.Color is ImageBrush && column.Value.Trim().ToLower() == expression.ToLower())
                            pathPicture = column.PathPicture;
                    }
                }
            }

            // A matched column's PathPicture may be null, so it is tested here before the
            // case-insensitive extension check.
            if (pathPicture == null || !pathPicture.Trim().ToLower().EndsWith(".gif"))
                return false;

            // The old animator is disposed before the shared brushAnimator field is overwritten.
            DisposeBrushAnimator();
            // Uri with UriKind.Absolute throws UriFormatException if the path is relative.
            BrushAnimator value = await BrushAnimator.CreateAsync(new Uri(pathPicture, UriKind.Absolute), RepeatBehavior.Forever);
            brushAnimator = value;

            if (element is Control animatedControl)
            {
                animatedControl.Background = brushAnimator.Brush;
                // Copying alignment, stretch, tiling and viewport keeps the animated image laid
                // out like the static one it replaces.
                if (animatedControl.Background is ImageBrush controlBrush)
                {
                    controlBrush.AlignmentX = sourceBrush.AlignmentX;
                    controlBrush.AlignmentY = sourceBrush.AlignmentY;
                    controlBrush.Stretch = sourceBrush.Stretch;
                    controlBrush.TileMode = sourceBrush.TileMode;
                    controlBrush.Viewport = sourceBrush.Viewport;
                }
            }
            else if (element is Panel animatedPanel)
            {
                animatedPanel.Background = brushAnimator.Brush;
                if (animatedPanel.Background is ImageBrush panelBrush)
                {
                    panelBrush.AlignmentX = sourceBrush.AlignmentX;
                    panelBrush.AlignmentY = sourceBrush.AlignmentY;
                    panelBrush.Stretch = sourceBrush.Stretch;
                    panelBrush.TileMode = sourceBrush.TileMode;
                    panelBrush.Viewport = sourceBrush.Viewport;
                }
            }
            else if (element is Shape animatedShape)
            {
                animatedShape.Fill = brushAnimator.Brush;
                if (animatedShape.Fill is ImageBrush shapeBrush)
                {
                    shapeBrush.AlignmentX = sourceBrush.AlignmentX;
                    shapeBrush.AlignmentY = sourceBrush.AlignmentY;
                    shapeBrush.Stretch = sourceBrush.Stretch;
                    shapeBrush.TileMode = sourceBrush.TileMode;
                    shapeBrush.Viewport = sourceBrush.Viewport;
                }
            }

            // Playback starts only after the new brush is assigned and configured.
            brushAnimator.Play();
            return true;
        }
    }
}
