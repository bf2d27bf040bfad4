/*
 * Replaces a control's or panel's static picture background with an animated GIF brush at runtime.
 * LoadBackgroundBrush picks the picture file in order: the path of the current ImageBrush if that
 * file exists, then a dynamic color entry whose value matches the expression, then the fallback
 * pathPicture. Only .gif files go on: the old animator is disposed and a new one is created, given
 * the old brush's layout settings and played. The isUpdating field blocks overlapping runs while
 * the load is awaited.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using XamlAnimatedGif;
using Panel = System.Windows.Controls.Panel;

namespace Graphics.Objects.ChartObjects;

public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler,
    INumberOfDecimals
{
    private async void LoadBackgroundBrush(FrameworkElement element, bool isDynamic, 
        string expression,
        PHIObservableCollectionWpf<DynamicColorColumns> dynamicColors, string pathPicture,
        Brush selectedBrush)
    {
        // The flag is set before the await, so a call made while a GIF is still loading returns
        // here instead of creating a second animator.
        if (isUpdating)
            return;

        // Outside runtime mode the static background is left unchanged.
        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            return;

        if (!(element is Control) && !(element is Panel))
            return;

        isUpdating = true;
        try
        {
            ImageBrush brushPicture = null;

            if (element is Control control1)
            {
                brushPicture = (control1.Background as ImageBrush);
            }
            else if (element is Panel panel1)
            {
                brushPicture = (panel1.Background as ImageBrush);
            }

            // The as casts yield null for solid or gradient backgrounds, so only image backgrounds
            // are replaced.
            if (brushPicture == null)
                return;

            string result2 = brushPicture.ImageSource.ToString().Replace("file:///", "");
            if (!System.IO.File.Exists(result2))
            {
                if (isDynamic && !string.IsNullOrEmpty(expression))
                {
                    string key = expression.Trim();
                    if (key.StartsWith("@"))
                    {
                        key = key.Substring(1);
                    }
                    key = TagKey.FormatTagName(key);

                    // The color list is searched only for a plain value, meaning not an @ or #
                    // reference and not a name the tag manager resolves. Matching trims and
                    // ignores case, and if several entries match, the last one wins.
                    if (ViewerTagManager.GetTagProperty(key, 0, true) == null
                        && !expression.Trim().StartsWith("@")
                        && !expression.Trim().StartsWith("#"))
                    {
                        foreach (var item in dynamicColors)
                        {
                            if (!(item.Color is ImageBrush))
                            {
                                continue;
                            }

                            if (item.Value.Trim().ToLower() == expression.Trim().ToLower())
                            {
                                result2 = item.PathPicture;
                            }
                        }
                    }
                }

                // pathPicture is used only when the selected brush is an image brush; otherwise
                // result2 becomes null and the method ends.
                if (!System.IO.File.Exists(result2))
                {
                    if (System.IO.File.Exists(pathPicture) && selectedBrush is ImageBrush)
                    {
                        result2 = pathPicture;
                    }
                    else
                    {
                        result2 = null;
                    }
                }
            }

            if (result2 == null)
                return;

            // Non-GIF pictures keep their static brush.
            if (!result2.Trim().ToLower().EndsWith(".gif")) //if the file is a gif => animation
                return;

            // Releases the previous animator before brushAnimator is reassigned, so only one
            // animation stays alive.
            DisposeAnimator();
            try
            {
                brushAnimator = await XamlAnimatedGif.BrushAnimator.CreateAsync(new Uri(result2, UriKind.Absolute), RepeatBehavior.Forever, null);
            }
            catch (Exception)
            {
                // A file that cannot be read as a GIF leaves the current background as it is.
                return;
            }

            var border = (element as Control);
            if (border != null)
            {
                border.Background = brushAnimator.Brush;
                // Copies alignment, stretch, tiling and viewport so the animation is laid out like
                // the static picture it replaces.
                if (border.Background is ImageBrush brush)
                {
                    brush.AlignmentX = brushPicture.AlignmentX;
                    brush.AlignmentY = brushPicture.AlignmentY;
                    brush.Stretch = brushPicture.Stretch;
                    brush.TileMode = brushPicture.TileMode;
                    brush.Viewport = brushPicture.Viewport;
                }
            }
            else
            {
                var panel = (element as Panel);
                if (panel != null)
                {
                    panel.Background = brushAnimator.Brush;
                    if (panel.Background is ImageBrush brush)
                    {
                        brush.AlignmentX = brushPicture.AlignmentX;
                        brush.AlignmentY = brushPicture.AlignmentY;
                        brush.Stretch = brushPicture.Stretch;
                        brush.TileMode = brushPicture.TileMode;
                        brush.Viewport = brushPicture.Viewport;
                    }
                }
            }

            brushAnimator.Play();
        }
        finally
        {
            // Clears the guard on every exit, including the early returns, so later calls can run.
            isUpdating = false;
        }
    }
}
