/*
 * Brings the chart's runtime brushes in Config in line with the color settings for five parts:
 * background, plot area, axis, legend and title. Each part follows the same pattern: make sure a
 * GPropBrush exists, and replace it with a fresh one whose SelectedBrush is the color's brush when
 * the two differ. For background, plot area and axis it then copies the dynamic-color flag,
 * expression and color columns onto the brush. Background and plot area handle a static ImageBrush
 * separately, only reloading its image when it has no source URI. The sections run in the order
 * written, and an early return in the background or plot-area section ends the whole method,
 * leaving the later parts unsynchronized.
 */
using Kernel.Tag;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        // Обновляем кисти
        public void updateBrushes(bool loading = true)
        {
            // Фон
            if (Config.BackgroundColor != null)
            {
                // Если Фон - не статичное изображение
                if ((Config.BackgroundColor.SelectedBrush as ImageBrush) == null)
                {
                    // Если кисти нет
                    if (Config.BackgroundBrush == null)
                    {
                        // Создаем новую
                        Config.BackgroundBrush = new Properties.GPropBrush();
                        // The loading flag only matters when the brush is created here; on a later
                        // refresh with an existing brush the image reload is skipped.
                        if (loading)
                        {
                            // Unlike the plot area, the background reloads its image source on
                            // creation only when PicturePath is empty.
                            if (string.IsNullOrEmpty(Config.BackgroundColor.PicturePath))
                            {
                                Config.BackgroundColor.UpdateImageSource();
                            }
                        }
                    }
                    // Если цвет был загружен из конфига и отличается от кисти
                    if (Config.BackgroundBrush.SelectedBrush != Config.BackgroundColor.SelectedBrush)
                    {
                        // The replacement brush carries only SelectedBrush, so IsDynamic,
                        // Expression and DynamicColors of the old brush are lost, and the dynamic
                        // block below sets them again when the color is dynamic. Example: a color
                        // holding a new SolidColorBrush, against a brush holding the previous one,
                        // yields a fresh GPropBrush; if the color's IsDynamic is set, that brush
                        // then gets IsDynamic true and the color's expression.
                        Properties.GPropBrush ChartBackgroundBrush = new Properties.GPropBrush();
                        ChartBackgroundBrush.SelectedBrush = Config.BackgroundColor.SelectedBrush;
                        Config.BackgroundBrush = ChartBackgroundBrush;
                    }
                    if (Config.BackgroundColor.IsDynamic)
                    {
                        Config.BackgroundBrush.IsDynamic = true;
                        // An existing GExpr object is reused and only its Expression text is
                        // overwritten, so anything else holding that object sees the new text.
                        if (Config.BackgroundBrush.Expression == null)
                        {
                            Config.BackgroundBrush.Expression = new GExpr() { Expression = Config.BackgroundColor.Expression };
                        }
                        else
                        {
                            Config.BackgroundBrush.Expression.Expression = Config.BackgroundColor.Expression;
                        }
                        // DynamicColors is assigned from the color before the image columns are
                        // loaded, so the loop below works on the collection the color holds.
                        Config.BackgroundBrush.DynamicColors = Config.BackgroundColor.DynamicColors;
                        // Each column whose color is an ImageBrush with a non-empty PathPicture
                        // gets a newly loaded BitmapImage; columns with other brushes or with no
                        // path keep their current image.
                        foreach (WPFHelpers.Controls.DynamicColorColumns column in Config.BackgroundColor.DynamicColors)
                        {
                            if (column.Color is ImageBrush)
                            {
                                // new Uri(string) rejects relative strings, so PathPicture must
                                // hold an absolute path or URI.
                                if (!string.IsNullOrEmpty(column.PathPicture))
                                {
                                    ((ImageBrush)(column.Color)).ImageSource = new BitmapImage(new Uri(column.PathPicture));
                                }
                            }
                        }
                    }
                    // Returning here leaves the method, so the plot area, axis, legend and title
                    // sections are not run.
                    if (Config.BackgroundBrush == null)
                    {
                        return;
                    }
                    // A background brush with no SelectedBrush stops the whole update at this
                    // point, again skipping every later section.
                    if (Config.BackgroundBrush.SelectedBrush == null)
                    {
                        return;
                    }
                    // Final sync so the brush ends up holding the same SelectedBrush as the color.
                    if (Config.BackgroundBrush.SelectedBrush != Config.BackgroundColor.SelectedBrush)
                    {
                        Config.BackgroundBrush.SelectedBrush = Config.BackgroundColor.SelectedBrush;
                    }
                }
                else
                {
                    // Assumes the image brush's ImageSource is a BitmapImage; a null UriSource
                    // means the image was not loaded from a path, so UpdateImageSource is asked to
                    // set it.
                    if (((BitmapImage)(((ImageBrush)Config.BackgroundColor.SelectedBrush).ImageSource)).UriSource == null)
                    {
                        Config.BackgroundColor.UpdateImageSource();
                    }
                }
            }

            // Область построения
            if (Config.PlotAreaColor != null)
            {

                // Если Область построения - не статичное изображение
                if (((Config.PlotAreaColor.SelectedBrush as ImageBrush) == null))
                {
                    // Если кисти нет
                    if (Config.PlotAreaBrush == null)
                    {
                        // Создаем новую
                        Config.PlotAreaBrush = new Properties.GPropBrush();
                        // Here the image source is reloaded on creation whenever loading is true,
                        // without the PicturePath check used for the background.
                        if (loading)
                        {
                            Config.PlotAreaColor.UpdateImageSource();
                        }
                    }
                    // Если цвет был загружен из конфига и отличается от кисти
                    if (Config.PlotAreaBrush.SelectedBrush != Config.PlotAreaColor.SelectedBrush)
                    {
                        // Same replacement as for the background: settings from the dropped brush
                        // come back only through the dynamic block that follows.
                        Properties.GPropBrush ChartBackgroundBrush = new Properties.GPropBrush();
                        ChartBackgroundBrush.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                        Config.PlotAreaBrush = ChartBackgroundBrush;
                    }
                    if (Config.PlotAreaColor.IsDynamic)
                    {
                        Config.PlotAreaBrush.IsDynamic = true;
                        if (Config.PlotAreaBrush.Expression == null)
                        {
                            Config.PlotAreaBrush.Expression = new GExpr() { Expression = Config.PlotAreaColor.Expression };
                        }
                        else
                        {
                            Config.PlotAreaBrush.Expression.Expression = Config.PlotAreaColor.Expression;
                        }
                        Config.PlotAreaBrush.DynamicColors = Config.PlotAreaColor.DynamicColors;
                        foreach (WPFHelpers.Controls.DynamicColorColumns column in Config.PlotAreaColor.DynamicColors)
                        {

                            if (column.Color is ImageBrush)
                            {
                                if (!string.IsNullOrEmpty(column.PathPicture))
                                {
                                    ((ImageBrush)(column.Color)).ImageSource = new BitmapImage(new Uri(column.PathPicture));
                                }
                            }

                        }
                    }
                    if (Config.PlotAreaBrush == null)
                    {
                        return;
                    }
                    // Unlike the background, a missing SelectedBrush is filled from the color
                    // before returning; the return still skips the axis, legend and title
                    // sections.
                    if (Config.PlotAreaBrush.SelectedBrush == null)
                    {
                        Config.PlotAreaBrush.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                        return;
                    }
                    if (Config.PlotAreaBrush.SelectedBrush != Config.PlotAreaColor.SelectedBrush)
                    {
                        Config.PlotAreaBrush.SelectedBrush = Config.PlotAreaColor.SelectedBrush;
                    }
                }
                else
                {
                    // Same BitmapImage assumption as in the background image branch.
                    if (((BitmapImage)(((ImageBrush)Config.PlotAreaColor.SelectedBrush).ImageSource)).UriSource == null)
                    {
                        Config.PlotAreaColor.UpdateImageSource();
                    }
                }
            }

            // Ось
            if (Config.AxisColor != null)
            {
                // Если кисти нет
                if (Config.AxisBrush == null)
                {
                    // Создаем новую
                    Config.AxisBrush = new Properties.GPropBrush();
                }
                // Если цвет отличается от кисти
                if (Config.AxisBrush.SelectedBrush != Config.AxisColor.SelectedBrush)
                {
                    // The axis has no image branch, so an ImageBrush color is synced like any
                    // other brush, and no UpdateImageSource call is made.
                    Properties.GPropBrush ChartAxisBrush = new Properties.GPropBrush();
                    ChartAxisBrush.SelectedBrush = Config.AxisColor.SelectedBrush;
                    Config.AxisBrush = ChartAxisBrush;
                }
                if (Config.AxisColor.IsDynamic)
                {
                    Config.AxisBrush.IsDynamic = true;
                    if (Config.AxisBrush.Expression == null)
                    {
                        Config.AxisBrush.Expression = new GExpr() { Expression = Config.AxisColor.Expression };
                    }
                    else
                    {
                        Config.AxisBrush.Expression.Expression = Config.AxisColor.Expression;
                    }
                    Config.AxisBrush.DynamicColors = Config.AxisColor.DynamicColors;
                    // Column images are loaded the same way as for background and plot area.
                    foreach (WPFHelpers.Controls.DynamicColorColumns column in Config.AxisColor.DynamicColors)
                    {

                        if (column.Color is ImageBrush)
                        {
                            if (!string.IsNullOrEmpty(column.PathPicture))
                            {
                                ((ImageBrush)(column.Color)).ImageSource = new BitmapImage(new Uri(column.PathPicture));
                            }
                        }

                    }
                }
            }

            // Легенда
            if (Config.LegendColor != null)
            {
                // Если кисти нет
                if (Config.LegendBrush == null)
                {
                    // Создаем новую
                    Config.LegendBrush = new Properties.GPropBrush();
                }
                // Если цвет отличается от кисти
                if (Config.LegendBrush.SelectedBrush != Config.LegendColor.SelectedBrush)
                {
                    // Legend and title sync only SelectedBrush; dynamic settings on their colors
                    // are not copied.
                    Properties.GPropBrush ChartLegendBrush = new Properties.GPropBrush();
                    ChartLegendBrush.SelectedBrush = Config.LegendColor.SelectedBrush;
                    Config.LegendBrush = ChartLegendBrush;
                }
            }

            // Заголовок
            if (Config.TitleColor != null)
            {
                // Если кисти нет
                if (Config.TitleBrush == null)
                {
                    // Создаем новую
                    Config.TitleBrush = new Properties.GPropBrush();
                }
                // Если цвет отличается от кисти
                if (Config.TitleBrush.SelectedBrush != Config.TitleColor.SelectedBrush)
                {
                    // Replacing the brush object rather than setting SelectedBrush on it means
                    // code still holding the old TitleBrush keeps the previous brush.
                    Properties.GPropBrush ChartTitleBrush = new Properties.GPropBrush();
                    ChartTitleBrush.SelectedBrush = Config.TitleColor.SelectedBrush;
                    Config.TitleBrush = ChartTitleBrush;
                }
            }
        }
    }    
}
