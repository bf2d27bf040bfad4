using System.Windows;
using WPFHelpers;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;

using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers.Controls;
using WPFHelpers.Collections;
using System.Threading;
using XamlAnimatedGif;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// GAbstractGraph class
    /// </summary>
	public partial class GAbstractGraph: AbstractGObjectWithoutAction, IEventHandler,INumberOfDecimals
    {
        #region Private methods

#if false // repeat of GAbstractGraph.14.cs
        protected override void Dispose(bool disposing)
        {

            // Dispose may be called more than once; the flag makes later calls do nothing,
            // including the base call.
            if (disposed) return;

            if (disposing)
            {
                /* SERIES */
                if (chartConfig != null)
                {
                    // Each handler is unregistered before the object is disposed, so a change
                    // raised during its own disposal cannot call back into this graph.
                    chartConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    chartConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    chartConfig.UnregisterGetScreenTag(GetScreenTags);
                    chartConfig.UnregisterScreenTagChangedEvent(Config_ScreenTagChangedEvent);
                    chartConfig.Dispose();
                    chartConfig = null;
                }

                /* TITLE */
                if (titleExpression != null)
                {
                    titleExpression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleExpression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleExpression.Dispose();
                    titleExpression = null;
                }

                if (titleFormat != null)
                {
                    titleFormat.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleFormat.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleFormat.Dispose();
                    titleFormat = null;
                }

                if (titleAlignment != null)
                {
                    titleAlignment.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleAlignment.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleAlignment.Dispose();
                    titleAlignment = null;
                }

                /* LEGEND */
                if (legendFont != null)
                {
                    legendFont.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    legendFont.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    legendFont.Dispose();
                    legendFont = null;
                }

                if (legendSize != null)
                {
                    legendSize.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    legendSize.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    legendSize.Dispose();
                    legendSize = null;
                }

                /* Number Of Decimals */
                if (numberOfDecimals != null)
                {
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }

                if (_chart != null)
                {
                    // Detach the load handler so a chart that loads again after disposal does not
                    // recalculate the background of a released graph.
                    _chart.Loaded -= BackgroundReaclculator;
                    _chart = null;
                }

                ReleaseGifAnimator();
            }

            // The base class is disposed after this class releases its own members, and the flag
            // is set only once the base has finished.
            base.Dispose(disposing);
            disposed = true;
        }
#endif

        private void ApplyBackground()
        {
            CreateGifBackground(_chart, Config.BackgroundColor.SelectedBrush, Config.BackgroundColor.PicturePath, Config.BackgroundColor.IsDynamic, Config.BackgroundColor.Expression, Config.BackgroundColor.DynamicColors);
        }

        private void RefreshChartLayout()
        {
            try
            {
                bool ready = false;
                while (!ready)
                {
                    // Checked on every pass because pumping events can run Dispose, which clears
                    // the chart while this loop is still waiting.
                    if (_chart == null)
                        return;

                    // A chart that is not shown never generates its axes, so the refresh waits
                    // until the chart is shown.
                    if (!_chart.IsVisible)
                    {
                        _chart.IsVisibleChanged -= RefreshChartLayoutWhenShown;
                        _chart.IsVisibleChanged += RefreshChartLayoutWhenShown;
                        return;
                    }

                    // Ready once the chart has no series to lay out or the toolkit has generated
                    // its axes; rounding and grid lines both act on the axes, so they must exist
                    // first.
                    ready = _chart.Series.Count == 0 || _chart.ActualAxes.Count > 0;
                    if (!ready)
                    {
                        // The wait runs on the UI thread, so pending dispatcher work is pumped
                        // here to let the chart build its axes; sleeping alone would block that
                        // work and loop forever.
                        WPFHelper.DoEvents();
                        Thread.Sleep(100);
                    }
                }
                updateRoundValues();
                updateGridLinesVisibility();
            }
            catch
            {
            }
        }

        private void RefreshChartLayoutWhenShown(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            ((UIElement)sender).IsVisibleChanged -= RefreshChartLayoutWhenShown;
            ((UIElement)sender).Dispatcher.BeginInvoke(new System.Action(RefreshChartLayout));
        }

        private void ApplyBackgroundOnLoad()
        {
            CreateGifBackground(_chart, Config.BackgroundColor.SelectedBrush, Config.BackgroundColor.PicturePath, Config.BackgroundColor.IsDynamic, Config.BackgroundColor.Expression, Config.BackgroundColor.DynamicColors);
        }

        private void ApplyLegendStyles()
        {
            // Legend restyling can be queued after disposal; it stops here instead of reading a
            // chart that has been cleared.
            if (disposed) return;

            foreach (LegendItem li in _chart.LegendItems)
            {
                // The style is looked up from application resources each time, so a missing
                // "LegendItemStyle" key raises an exception here.
                li.Style = (Style)Application.Current.FindResource("LegendItemStyle");
            }
        }

        #endregion
    }
}
