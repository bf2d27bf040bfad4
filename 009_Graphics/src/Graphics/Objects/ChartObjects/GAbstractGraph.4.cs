using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Memento;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// Class GAbstractGraph.
    /// </summary>
    /// <seealso cref="AbstractGObjectWithoutAction" />
    /// <seealso cref="Kernel.Tag.IEventHandler" />
    /// <seealso cref="Graphics.Objects.Properties.INumberOfDecimals" />
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GAbstractGraph.4.2.cs (its updateBrushes fits the chart configuration's brushes)
        /// <summary>
        /// Updates the brushes.
        /// </summary>
        public void updateBrushes(bool loading = true)
        {
            // With loading true, only missing brush wrappers are created and existing ones are
            // left as they are; with false, existing wrappers are resynced from their colors. Both
            // modes end with the picture step for plot area and background below.
            if (loading)
            {
                // Background Color
                if (Config.BackgroundColor == null)
                    Config.BackgroundColor = new DynamicColorColumns(false);
                // Background and plot area colors get a default here so later code can read them;
                // TitleColor and AxisColor get no default and must already be set when loading.
                if (Config.BackgroundBrush == null)
                {
                    // An image brush with no PicturePath and a bitmap without UriSource cannot be
                    // reloaded from a path, so the color rebuilds its own image source before its
                    // brush is handed to the wrapper.
                    if (Config.BackgroundColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.BackgroundColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                        Config.BackgroundColor.UpdateImageSource();
                    GPropBrush backgroundBrush = new();
                    backgroundBrush.SelectedBrush = Config.BackgroundColor.SelectedBrush;
                    Config.BackgroundBrush = backgroundBrush;
                }

                // PlotArea Color
                if (Config.PlotAreaColor == null)
                    Config.PlotAreaColor = new DynamicColorColumns(false);
                if (Config.PlotAreaBrush == null)
                {
                    if (Config.PlotAreaColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.PlotAreaColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                        Config.PlotAreaColor.UpdateImageSource();
                    GPropBrush brush2 = new();
                    brush2.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                    Config.PlotAreaBrush = brush2;
                }

                // Title Color
                if (Config.TitleBrush == null)
                {
                    GPropBrush brushTitle = new();
                    brushTitle.SelectedBrush = Config.TitleColor.SelectedBrush;
                    Config.TitleBrush = brushTitle;
                }

                // Legend Color
                if ((Config.LegendBrush == null) && (Config.LegendColor != null))
                {
                    // Loading skips the legend when LegendColor is null, so LegendBrush can stay
                    // null afterwards.
                    GPropBrush brush = new();
                    brush.SelectedBrush = Config.LegendColor.SelectedBrush;
                    Config.LegendBrush = brush;
                }

                // Axis Color
                if (Config.AxisBrush == null)
                {
                    GPropBrush brush5 = new();
                    brush5.SelectedBrush = Config.AxisColor.SelectedBrush;
                    Config.AxisBrush = brush5;
                }
            }
            else
            {
                if (Config.BackgroundBrush != null)
                {
                    // Background Color
                    if (Config.BackgroundColor != null)
                    {
                        if (Config.BackgroundColor.SelectedBrush != null)
                        {
                            if (Config.BackgroundColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.BackgroundColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                                Config.BackgroundColor.UpdateImageSource();
                            Config.BackgroundBrush.SelectedBrush = Config.BackgroundColor.SelectedBrush;
                        }
                        // Expression and DynamicColors are passed to the wrapper only while the
                        // color is dynamic.
                        if (Config.BackgroundColor.IsDynamic)
                        {
                            Config.BackgroundBrush.IsDynamic = true;
                            if (Config.BackgroundBrush.Expression != null)
                                Config.BackgroundBrush.Expression.Expression = Config.BackgroundColor.Expression;
                            else
                                Config.BackgroundBrush.Expression = new GExpr() { Expression = Config.BackgroundColor.Expression };

                            // Each image entry is reloaded from its own PathPicture; entries with
                            // an empty path keep their current image, and entries that are not
                            // image brushes are untouched. new Uri(string) needs an absolute form:
                            // C:\pics\a.png becomes a file URI, while a relative path throws
                            // UriFormatException.
                            foreach (DynamicColorColumns item in Config.BackgroundColor.DynamicColors)
                            {
                                if (item.Color is ImageBrush tmp)
                                {
                                    if (string.IsNullOrEmpty(item.PathPicture))
                                        continue;
                                    tmp.ImageSource = new BitmapImage(new Uri(item.PathPicture));
                                    continue;
                                }
                            }
                            Config.BackgroundBrush.DynamicColors = Config.BackgroundColor.DynamicColors;
                        }
                    }
                }
                else
                {
                    // Background Color
                    if (Config.BackgroundColor != null)
                    {
                        // Without a BackgroundColor no wrapper is made, BackgroundBrush stays null
                        // and the background picture step at the end is skipped.
                        GPropBrush backgroundBrush = new();
                        backgroundBrush.SelectedBrush = Config.BackgroundColor.SelectedBrush;
                        if (Config.BackgroundColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.BackgroundColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                            Config.BackgroundColor.UpdateImageSource();
                        if (Config.BackgroundColor.IsDynamic)
                        {
                            backgroundBrush.IsDynamic = true;
                            if (backgroundBrush.Expression != null)
                                backgroundBrush.Expression.Expression = Config.BackgroundColor.Expression;
                            else
                                backgroundBrush.Expression = new GExpr() { Expression = Config.BackgroundColor.Expression };

                            foreach (DynamicColorColumns item in Config.BackgroundColor.DynamicColors)
                            {
                                if (item.Color is ImageBrush tmp)
                                {
                                    if (string.IsNullOrEmpty(item.PathPicture))
                                        continue;
                                    tmp.ImageSource = new BitmapImage(new Uri(item.PathPicture));
                                    continue;
                                }
                            }
                            backgroundBrush.DynamicColors = Config.BackgroundColor.DynamicColors;
                        }
                        Config.BackgroundBrush = backgroundBrush;
                    }
                }

                if (Config.PlotAreaBrush != null)
                {
                    // Plot Color
                    if (Config.PlotAreaColor != null)
                    {
                        if (Config.PlotAreaColor.SelectedBrush != null)
                        {
                            if (Config.PlotAreaColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.PlotAreaColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                                Config.PlotAreaColor.UpdateImageSource();
                            Config.PlotAreaBrush.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                        }
                        if (Config.PlotAreaColor.IsDynamic)
                        {
                            Config.PlotAreaBrush.IsDynamic = true;
                            if (Config.PlotAreaBrush.Expression != null)
                                Config.PlotAreaBrush.Expression.Expression = Config.PlotAreaColor.Expression;
                            else
                                Config.PlotAreaBrush.Expression = new GExpr() { Expression = Config.PlotAreaColor.Expression };

                            foreach (DynamicColorColumns item in Config.PlotAreaColor.DynamicColors)
                            {
                                if (item.Color is ImageBrush tmp)
                                {
                                    if (string.IsNullOrEmpty(item.PathPicture))
                                        continue;
                                    tmp.ImageSource = new BitmapImage(new Uri(item.PathPicture));
                                    continue;
                                }
                            }
                            Config.PlotAreaBrush.DynamicColors = Config.PlotAreaColor.DynamicColors;
                        }
                    }
                }
                else
                {
                    // Plot Color
                    if (Config.PlotAreaColor != null)
                    {
                        GPropBrush brush2 = new();
                        brush2.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                        if (Config.PlotAreaColor.SelectedBrush is ImageBrush img && string.IsNullOrEmpty(Config.PlotAreaColor.PicturePath) && img.ImageSource is BitmapImage bimg && bimg.UriSource == null)
                            Config.PlotAreaColor.UpdateImageSource();
                        if (Config.PlotAreaColor.IsDynamic)
                        {
                            brush2.IsDynamic = true;
                            if (brush2.Expression != null)
                                brush2.Expression.Expression = Config.PlotAreaColor.Expression;
                            else
                                brush2.Expression = new GExpr() { Expression = Config.PlotAreaColor.Expression };

                            foreach (DynamicColorColumns item in Config.PlotAreaColor.DynamicColors)
                            {
                                if (item.Color is ImageBrush tmp)
                                {
                                    if (string.IsNullOrEmpty(item.PathPicture))
                                        continue;
                                    tmp.ImageSource = new BitmapImage(new Uri(item.PathPicture));
                                    continue;
                                }
                            }
                            brush2.DynamicColors = Config.PlotAreaColor.DynamicColors;
                        }
                        Config.PlotAreaBrush = brush2;
                    }
                }

                // Brush has no == overload, so the comparison below is by reference and the same
                // instance is not assigned again.
                if (Config.TitleBrush != null)
                {
                    // Title Color
                    if (Config.TitleBrush.SelectedBrush != Config.TitleColor.SelectedBrush)
                        Config.TitleBrush.SelectedBrush = Config.TitleColor.SelectedBrush;
                }
                else
                {
                    // Title Color
                    GPropBrush brushTitle = new();
                    brushTitle.SelectedBrush = Config.TitleColor.SelectedBrush;
                    Config.TitleBrush = brushTitle;
                }

                // LegendColor is read without a null check in both branches, so it must be set
                // when loading is false.
                if (Config.LegendBrush != null)
                {
                    // Legend Color
                    if (Config.LegendBrush.SelectedBrush != Config.LegendColor.SelectedBrush)
                        Config.LegendBrush.SelectedBrush = Config.LegendColor.SelectedBrush;
                }
                else
                {
                    // Legend Color
                    GPropBrush brush = new();
                    brush.SelectedBrush = Config.LegendColor.SelectedBrush;
                    Config.LegendBrush = brush;
                }

                if (Config.AxisBrush != null)
                {
                    // Axis Color
                    if (Config.AxisBrush.SelectedBrush != Config.AxisColor.SelectedBrush)
                        Config.AxisBrush.SelectedBrush = Config.AxisColor.SelectedBrush;

                    // Unlike background and plot area, the axis mirrors IsDynamic both ways and
                    // always takes the color's expression and dynamic colors, dynamic or not.
                    Config.AxisBrush.IsDynamic = Config.AxisColor.IsDynamic;
                    if (Config.AxisBrush.Expression != null)
                        Config.AxisBrush.Expression.Expression = Config.AxisColor.Expression;
                    else
                        Config.AxisBrush.Expression = new GExpr() { Expression = Config.AxisColor.Expression };

                    Config.AxisBrush.DynamicColors = Config.AxisColor.DynamicColors;
                }
                else
                {
                    // Axis Color
                    GPropBrush brush5 = new();
                    brush5.SelectedBrush = Config.AxisColor.SelectedBrush;
                    Config.AxisBrush = brush5;
                }
            }

            // Runs in both modes. A plot area image is reloaded from PicturePath when one is set;
            // otherwise a bitmap without UriSource is handed to CreateGifBackground as an animated
            // picture.
            if ((Config.PlotAreaBrush != null) && (Config.PlotAreaBrush.SelectedBrush is ImageBrush))
            {
                if (!string.IsNullOrEmpty(Config.PlotAreaColor.PicturePath))
                    ((ImageBrush)Config.PlotAreaBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(Config.PlotAreaColor.PicturePath));
                else
                {
                    // The cast assumes the color's SelectedBrush is also an ImageBrush, as it is
                    // when the wrapper took it from the color; any other brush type throws
                    // InvalidCastException.
                    if ((((ImageBrush)Config.PlotAreaColor.SelectedBrush).ImageSource is BitmapImage imgSrc) && (imgSrc.UriSource == null))
                        CreateGifBackground(Config.Element, Config.PlotAreaBrush.SelectedBrush, Config.PlotAreaColor.PathPicture, Config.PlotAreaBrush.IsDynamic, Config.PlotAreaBrush.Expression?.Expression, Config.PlotAreaBrush.DynamicColors);
                }

                if (Config.PlotAreaBrush.Expression != null)
                    Config.PlotAreaBrush.Expression.Expression = Config.PlotAreaColor.Expression;
                else
                    Config.PlotAreaBrush.Expression = new GExpr() { Expression = Config.PlotAreaColor.Expression };

                Config.PlotAreaBrush.DynamicColors = Config.PlotAreaColor.DynamicColors;
            }

            if ((Config.BackgroundBrush != null) && (Config.BackgroundBrush.SelectedBrush != null))
            {
                if ((Config.BackgroundBrush.SelectedBrush is ImageBrush brush))
                {
                    // UriKind.Absolute makes a relative PicturePath throw UriFormatException
                    // instead of being resolved against a base.
                    if (!string.IsNullOrEmpty(Config.BackgroundColor.PicturePath))
                        ((ImageBrush)Config.BackgroundBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(Config.BackgroundColor.PicturePath, UriKind.Absolute));
                    else
                    {
                        if ((((ImageBrush)Config.BackgroundColor.SelectedBrush).ImageSource is BitmapImage imgSrc) && (imgSrc.UriSource == null))
                            CreateGifBackground(Config.Element, Config.BackgroundBrush.SelectedBrush, Config.BackgroundColor.PicturePath, Config.BackgroundBrush.IsDynamic, Config.BackgroundBrush.Expression?.Expression, Config.BackgroundBrush.DynamicColors);
                    }
                }
            }
        }
#endif

        /// <summary>
        /// Creates the GIF background.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="selectedBrush">The selected brush.</param>
        /// <param name="pathPicture">The path picture.</param>
        /// <param name="isDynamic">if set to <c>true</c> [is dynamic].</param>
        /// <param name="expression">The expression.</param>
        /// <param name="dynamicColors">The dynamic colors.</param>
        protected async void CreateGifBackground(FrameworkElement element, Brush selectedBrush, string pathPicture, bool isDynamic, string expression, PHIObservableCollectionWpf<DynamicColorColumns> dynamicColors)
        {
            // The method is async void with no await, so it runs to the end on the caller's
            // thread, and an exception from it goes to the current synchronization context instead
            // of back to updateBrushes. The stream is attached to the element before the image is
            // read from the element, so these two calls keep this order.
            XamlAnimatedGif.AnimationBehavior.SetSourceStream(element, (string.IsNullOrEmpty(pathPicture) || !System.IO.File.Exists(pathPicture) ? null : System.IO.File.OpenRead(pathPicture)));
            // The brush takes the element's animated image only when pathPicture is empty; with a
            // path set, only the element's stream changes.
            if ((selectedBrush is ImageBrush brush) && (string.IsNullOrEmpty(pathPicture)))
                brush.ImageSource = XamlAnimatedGif.AnimatedImage.GetImage(element);
        }

    }
}
