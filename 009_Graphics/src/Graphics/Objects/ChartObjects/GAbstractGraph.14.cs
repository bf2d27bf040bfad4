/*
 * Releases a chart graph's property objects and chart control, and handles its gif background,
 * legend item style and the wait for chart axes. Dispose unhooks each property object's change
 * handlers before disposing and clearing it, then detaches the chart's Loaded handler and the
 * animator before the base class cleans up. WaitForChartReady blocks while pumping UI events until
 * the chart has axes, then updates round values and grid line visibility. Both gif background
 * methods hand the same Config background settings to CreateGifBackground.
 */
using Editors;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Newtonsoft.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Xml.Serialization;
using WPFHelpers;
using XamlAnimatedGif;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls return at once, so handlers are not
            // unregistered twice and base.Dispose runs only once.
            if (disposed)
                return;
            // Member objects are released only on an explicit dispose; with disposing false only
            // the base class is called.
            if (disposing)
            {
                if (titleExpression != null)
                {
                    // Handlers are removed before Dispose so the property object no longer holds
                    // or calls back into this graph; the field is then nulled so later checks see
                    // it as gone.
                    titleExpression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleExpression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleExpression.Dispose();
                    titleExpression = null;
                }
                if (titleAlignment != null)
                {
                    titleAlignment.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleAlignment.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleAlignment.Dispose();
                    titleAlignment = null;
                }
                if (titleFont != null)
                {
                    titleFont.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    titleFont.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    titleFont.Dispose();
                    titleFont = null;
                }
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
                if (chartConfig != null)
                {
                    chartConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    chartConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // The chart configuration also raises screen tag events, so those two handlers
                    // are removed along with the property change handlers.
                    chartConfig.UnregisterGetScreenTag(Config_GetScreenTagEvent);
                    chartConfig.UnregisterScreenTagChangedEvent(Config_ScreenTagChangedEvent);
                    chartConfig.Dispose();
                    chartConfig = null;
                }
                if (numberOfDecimals != null)
                {
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }
                if (_chart != null)
                {
                    // Only the Loaded handler is detached and the reference dropped; the chart
                    // control itself is not disposed here.
                    _chart.Loaded -= OnChartLoaded;
                    _chart = null;
                }
                DisposeAnimator();
            }
            // The flag is set only after base.Dispose returns, so if the base throws, the object
            // is not marked disposed.
            base.Dispose(disposing);
            disposed = true;
        }


        /// <summary>
        /// Создание гиф-фона
        /// </summary>
        private void ApplyGifBackground()
        {
            CreateGifBackground(_chart, Config.BackgroundColor.SelectedBrush, Config.BackgroundColor.PicturePath, Config.BackgroundColor.IsDynamic, 
                Config.BackgroundColor.Expression, Config.BackgroundColor.DynamicColors);
        }


        /// <summary>
        /// Ожидание готовности диаграммы
        /// </summary>
        private void WaitForChartReady()
        {
            // Any exception ends the wait silently and also skips the round value and grid line
            // updates.
            try
            {
                bool ready = false;
                while (!ready)
                {
                    // Checked on every pass because the pumped events can run Dispose and clear
                    // _chart; returning then skips the updates.
                    if (_chart == null)
                        return;
                    // Ready when there are no series or at least one axis exists; for example 2
                    // series with 0 axes keeps looping.
                    ready = (_chart.Series.Count == 0) || (_chart.ActualAxes.Count > 0);
                    if (!ready)
                    {
                        // Pumping pending UI work lets the chart build its axes while this method
                        // blocks; each retry waits 100 ms.
                        WPFHelper.DoEvents();
                        Thread.Sleep(100);
                    }
                }
                updateRoundValues();
                updateGridLinesVisibility();
            }
            catch { }
        }


        /// <summary>
        /// Обновление гиф-фона
        /// </summary>
        private void RefreshGifBackground()
        {
            CreateGifBackground(_chart, Config.BackgroundColor.SelectedBrush, Config.BackgroundColor.PicturePath, Config.BackgroundColor.IsDynamic, 
                Config.BackgroundColor.Expression, Config.BackgroundColor.DynamicColors);
        }


        /// <summary>
        /// Создание стиля легенды
        /// </summary>
        private void ApplyLegendItemStyles()
        {
            if (disposed)
                return;
            foreach (LegendItem item in _chart.LegendItems)
            {
                // The style is looked up by key in application resources for each legend item;
                // FindResource throws if the key is not found.
                item.Style = (Style)Application.Current.FindResource("LegendItemStyle");
            }
        }
    }
}
