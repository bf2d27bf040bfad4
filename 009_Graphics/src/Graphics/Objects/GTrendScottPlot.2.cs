using Graphics.Objects.Trend;
using System.Collections.Generic;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
#if false // repeat of GTrendScottPlot.21.cs
        protected override FrameworkElement CreateComponent()
        {
            if (disposed == false)
            {
                // The chart is built once; later calls return the same instance, and after
                // disposal whatever instance already exists.
                if (trendPlot == null)
                {
                    List<string> additionalPens = null;
                    // Only when pens are limited is a list built; otherwise null goes to the chart
                    // constructor.
                    if(trendDefinitions?.LimitAdditionalPens == true)
                    {
                        additionalPens = trendDefinitions.CloneAdditionalPens();
                        foreach (Pena pena in trendDefinitions.InitialPens)
                        {
                            // The '@' is stripped before comparing, so an initial pen whose tag
                            // differs only by '@' is not added twice.
                            if (!additionalPens.Contains(pena.Tag.Replace('@'.ToString(), "")))
                            {
                                additionalPens.Add(pena.Tag.Replace('@'.ToString(), ""));
                            }
                        }                        
                    }
                    trendPlot = new TrendScottPlotObject(additionalPens);
                    trendPlot.CustomizeTrend(TrendDefinitions?.ShowPenArea ?? false, TrendShownSettings.ShowPlay.Value, TrendShownSettings.ShowPause.Value,
                        TrendShownSettings.ShowAddPen.Value, TrendShownSettings.ShowSingleMultiScale.Value, TrendShownSettings.ShowAdjustScale.Value, TrendShownSettings.ShowPensDatagrid.Value,
                        TrendShownSettings.ShowZoomPositive.Value, TrendShownSettings.ShowZoomNegative.Value, TrendShownSettings.ShowCursorColor.Value,
                        TrendShownSettings.ShowTag.Value, TrendShownSettings.ShowDescription.Value, TrendShownSettings.ShowSample.Value, TrendShownSettings.ShowLineStyle.Value, TrendShownSettings.ShowThickness.Value, TrendShownSettings.ShowPenColor.Value,
                        TrendShownSettings.ShowInterpolated.Value, TrendShownSettings.ShowMin.Value, TrendShownSettings.ShowCursorValue.Value, TrendShownSettings.ShowMax.Value, TrendShownSettings.ShowReset.Value,
                        TrendShownSettings.ShowMarker.Value, TrendShownSettings.ShowShowLegend.Value, TrendShownSettings.ShowHide.Value, TrendShownSettings.ShowSPC.Value, TrendShownSettings.ShowRemove.Value, TrendShownSettings.ShowTagValue.Value, TrendShownSettings.ShowTooltipButton.Value,
                        TrendShownSettings.ShowLockYAxis.Value, TrendShownSettings.ShowFitToNow.Value, TrendShownSettings.ShowExportToCsv.Value,
                        TrendDefinitions.LegendPosition, TrendDefinitions.ShowCursorValueInLegend, TrendDefinitions.ShowTagValueInLegend, TrendDefinitions.ZoomMouseWheelType
                        );

                    if (trendDefinitions != null)
                    {
                        // Downsampling is set up from the element's width at build time.
                        trendPlot.SetDownsamplingInfo(trendDefinitions.UseDownsampling, trendDefinitions.SamplingFactor, Size._Width);
                        if (trendDefinitions.StartPaused)
                        {
                            // Pausing comes after all setup, so a chart configured to start paused
                            // shows no live updates.
                            trendPlot.Pause();
                        }
                    }
                }
            }
            return trendPlot;
        }

        public override void LoadContainer()
        {
            // A thread named "SaveHTMLThread" marks an HTML export; in that case the base load is
            // skipped and no colour expressions are attached.
            bool inMemory = System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread";
            if (inMemory)
            {
                return;
            }
            base.LoadContainer();
            // Each colour expression gets this element as its container; CleanContainer resets all
            // six to null.
            plotAreaBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
            fontColorBrush.Expression.Container = this;
            gridColorBrush.Expression.Container = this;
            legendBackgroundBrush.Expression.Container = this;
            legendBorderColor.Expression.Container = this;
        }
#endif

        public override void CleanContainer()
        {
            base.CleanContainer();
            plotAreaBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
            fontColorBrush.Expression.Container = null;
            gridColorBrush.Expression.Container = null;
            legendBackgroundBrush.Expression.Container = null;
            legendBorderColor.Expression.Container = null;
        }


    }
}
