/*
 * Loads the trend component's data into its plot control once the guards pass. It first pushes
 * display options from the trend definitions into the plot. In design mode it draws preview
 * signals over the initial duration and disables the plot. When subscribed, it reads history for
 * every initial pen over a window ending now, sets each pen's initial Y range from its tag type,
 * and re-adds the pens with that history. When not subscribed, it only applies the background,
 * plot, grid and font brushes. The legend brushes are applied in both cases.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Classe que contém as informações básicas do componente de Tendência.
    /// </summary>
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        protected override void LoadComponentData()
        {
            // Each guard returns before base.LoadComponentData runs, so nothing is loaded while
            // the plot is missing, the object is disposed or CheckViability fails.
            if (this.trendPlot == null)
                return;

            if (disposed)
                return;

            if (!CheckViability())
                return;

            base.LoadComponentData();

            // The same duration sets both the design-time preview span and the runtime history
            // window.
            TimeSpan timeSpan = this.trendDefinitions.InitialDuration;

            this.trendPlot.LoadInfos(
                showMultipleScales: trendDefinitions.ShowMultipleScales,
                showToolBar: this.TrendDefinitions.ShowToolbar,
                showTimestampArea: this.TrendDefinitions.ShowTimestampArea,
                showPenArea: this.TrendDefinitions.ShowPenArea,
                lockYAxis: this.TrendDefinitions.LockYAxis,
                tooltip: this.TrendDefinitions.ShowTooltip,
                legendPosition: this.TrendDefinitions.LegendPosition);

            // Outside runtime, the plot only shows preview signals and is left disabled.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                RebuildPreviewSignals(timeSpan);
                this.trendPlot.IsEnabled = false;
            }

            Background.UpdateImageSource();

            if (IsSubscribed)
            {
                // The decimals are copied here to the plot and again to each pen as it is added.
                this.trendPlot.NumberOfDecimals = this.NumberOfDecimals.Value;

                if (LanguageHelper.IsLanguageEnabled)
                {
                    // Copies each initial pen's Description into OriginalDescription, but only
                    // when language support is enabled.
                    foreach (var pen in this.TrendDefinitions.InitialPens)
                        pen.OriginalDescription = pen.Description;
                }

                //Definições do gráfico
                this.trendPlot.SpcThickness = this.TrendDefinitions.SpcThickness;
                this.trendPlot.SpcLineIndex = this.TrendDefinitions.SpcIndexLineStyle;

                // Now is read once, so the window is [now - timeSpan, now]. For example, a
                // one-hour duration read at 10:00 gives 09:00 to 10:00.
                DateTime now = DateTime.Now;

                List<string> tags = this.TrendDefinitions.InitialPens.Select(pen => pen.OriginalTag).ToList();

                if (tags.Count > 0)
                {
                    // A single query fetches history for all pen tags together, and the history
                    // client is closed straight afterwards.
                    HistoryItem[] source = HistoryClientHelper.getTagsHistory(tags, now - timeSpan, now, 1,
                        GetBucketsNumber());
                    HistoryClientHelper.Close();

                    // A null result is replaced with an empty array, so AddPen always receives a
                    // non-null source.
                    if (source == null)
                        source = Array.Empty<HistoryItem>();

                    // Existing pens are cleared first, so a repeated load does not add the same
                    // pens twice.
                    this.trendPlot.RemoveAllPens();

                    foreach (var pen in this.TrendDefinitions.InitialPens)
                    {
                        string tagType = ViewerTagManager.GetTagType(pen.OriginalTag);

                        // Numeric tags take their range from LowerRange and UpperRange; if a value
                        // does not parse, the pen keeps its current InitialMin or InitialMax.
                        if (tagType == "Integer")
                        {
                            if (double.TryParse(ViewerTagManager
                                    .GetTagProperty(pen.OriginalTag, TagProperty.LowerRange, false).Value
                                    .ToString(), out double min))
                                pen.InitialMin = min;
                            if (double.TryParse(ViewerTagManager
                                    .GetTagProperty(pen.OriginalTag, TagProperty.UpperRange, false).Value
                                    .ToString(), out double max))
                                pen.InitialMax = max;
                        }
                        else if (tagType == "Float")
                        {
                            if (double.TryParse(ViewerTagManager
                                    .GetTagProperty(pen.OriginalTag, TagProperty.LowerRange, false).Value
                                    .ToString(), out double min))
                                pen.InitialMin = min;
                            if (double.TryParse(ViewerTagManager
                                    .GetTagProperty(pen.OriginalTag, TagProperty.UpperRange, false).Value
                                    .ToString(), out double max))
                                pen.InitialMax = max;
                        }
                        else if (tagType == "Boolean")
                        {
                            // Boolean values of 0 and 1 get a 0.2 margin on each side of the axis.
                            pen.InitialMin = -0.2;
                            pen.InitialMax = 1.2;
                        }

                        // Every pen receives the whole history array for all tags.
                        this.trendPlot.AddPen(pen, source);
                        pen.NumberOfDecimals = this.NumberOfDecimals.Value;
                    }
                }
                else
                {
                    // With no pens, only the scale button is refreshed to match the current
                    // multiple-scales state.
                    this.trendPlot.UpdateBtnScale(this.trendPlot.IsMultipleScales);
                }

                if (this.trendDefinitions.StartCursor)
                    this.trendPlot.SetCursor(this.TrendDefinitions.InitialDuration.Divide(90));

                this.trendPlot.Loaded += OnLoaded;
                this.trendPlot.SetMenuDefaultSaveImageFilename(this.Name.Text);
            }
            else
            {
                // Unset background and plot-area brushes default to transparent before they are
                // passed to the plot.
                if (backgroundBrush == null)
                {
                    backgroundBrush = new GPropBrush();
                    backgroundBrush.SelectedBrush = Brushes.Transparent;
                }

                if (plotAreaBrush == null)
                {
                    plotAreaBrush = new GPropBrush();
                    plotAreaBrush.SelectedBrush = Brushes.Transparent;
                }

                // The as casts yield null for any selected brush that is not a SolidColorBrush.
                this.trendPlot.UpdateBrushes(
                    this.backgroundBrush.SelectedBrush,
                    this.plotAreaBrush.SelectedBrush as SolidColorBrush,
                    this.gridColorBrush.SelectedBrush as SolidColorBrush,
                    this.fontColorBrush.SelectedBrush as SolidColorBrush
                );
            }

            // The legend brushes are applied whether or not the component is subscribed.
            this.trendPlot.UpdateLegendBrush(
                this.legendBackgroundBrush.SelectedBrush as SolidColorBrush,
                this.legendBorderColor.SelectedBrush as SolidColorBrush
            );
        }
    }
}
