/*
 * Replaces a static image brush on a WPF element with an animated GIF brush.
 * LoadAnimatedBrushAsync reads the ImageBrush from a Control or Panel background or a Shape fill
 * and takes the GIF path from that brush's image source or from a matching dynamic color column.
 * It then calls DisposeAnimator, creates a BrushAnimator that repeats forever, writes its brush
 * back to the same property, copies layout settings from the old brush and starts playback. It
 * returns false without touching the element when no image brush or no .gif path is found.
 */
using DynamicExpresso;
using Editors;
using Kernel.Helpers;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using WPFHelpers.Controls;
using XamlAnimatedGif;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, System.IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        public async Task<bool> LoadAnimatedBrushAsync(FrameworkElement element)
        {
            ImageBrush imageBrush = null;
            // Only these three element kinds are checked; any other FrameworkElement leaves
            // imageBrush null and returns false.
            if (element is Control)
            {
                Control c = element as Control;
                imageBrush = (c.Background as ImageBrush);
            }
            else if (element is Panel)
            {
                Panel p = element as Panel;
                imageBrush = (p.Background as ImageBrush);
            }
            else if (element is Shape)
            {
                Shape s = element as Shape;
                imageBrush = (s.Fill as ImageBrush);
            }
            if (imageBrush == null)
            {
                return false;
            }
            string source = imageBrush.ImageSource.ToString().Replace("file:///", "");
            if (!string.IsNullOrEmpty(source))
            {
                string text = _expression.Expression.Trim();
                // Expressions starting with "@" or "#" keep the brush's own source. Otherwise each
                // ImageBrush column whose value matches the expression, ignoring case, overrides
                // the path. The loop does not break, so the last match wins.
                if (!text.StartsWith("@") && !text.StartsWith("#"))
                {
                    foreach (DynamicColorColumns con in dynamicColorColumns)
                    {
                        if (con.Color is ImageBrush && con.Value.Trim().ToLower() == text.ToLower())
                        {
                            source = con.PathPicture;
                        }
                    }
                }
            }
            // The extension test ignores case and surrounding spaces, so "A.GIF " passes.
            if (source == null || !source.Trim().ToLower().EndsWith(".gif"))
            {
                return false;
            }
            // The previous animator is released before the brushAnimator field is reassigned.
            DisposeAnimator();
            brushAnimator = await BrushAnimator.CreateAsync(new Uri(source, UriKind.Absolute), RepeatBehavior.Forever);
            if (element is Control)
            {
                Control b2 = element as Control;
                b2.Background = brushAnimator.Brush;
                // Copying alignment, stretch, tiling and viewport lays out the animated image like
                // the static one. The cast check skips this if the animator's brush is not an
                // ImageBrush.
                ImageBrush ib = b2.Background as ImageBrush;
                if (ib != null)
                {
                    ib.AlignmentX = imageBrush.AlignmentX;
                    ib.AlignmentY = imageBrush.AlignmentY;
                    ib.Stretch = imageBrush.Stretch;
                    ib.TileMode = imageBrush.TileMode;
                    ib.Viewport = imageBrush.Viewport;
                }
            }
            else if (element is Panel)
            {
                Panel p = element as Panel;
                p.Background = brushAnimator.Brush;
                ImageBrush ib = p.Background as ImageBrush;
                if (ib != null)
                {
                    ib.AlignmentX = imageBrush.AlignmentX;
                    ib.AlignmentY = imageBrush.AlignmentY;
                    ib.Stretch = imageBrush.Stretch;
                    ib.TileMode = imageBrush.TileMode;
                    ib.Viewport = imageBrush.Viewport;
                }
            }
            else if (element is Shape)
            {
                Shape s = element as Shape;
                s.Fill = brushAnimator.Brush;
                ImageBrush ib = s.Fill as ImageBrush;
                if (ib != null)
                {
                    ib.AlignmentX = imageBrush.AlignmentX;
                    ib.AlignmentY = imageBrush.AlignmentY;
                    ib.Stretch = imageBrush.Stretch;
                    ib.TileMode = imageBrush.TileMode;
                    ib.Viewport = imageBrush.Viewport;
                }
            }
            // Playback starts only after the new brush is attached to the element.
            brushAnimator.Play();
            return true;
        }
    }
}
