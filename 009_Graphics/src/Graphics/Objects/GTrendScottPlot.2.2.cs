using ConfigSuite;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.History;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Linq;
using WPFHelpers;
using System.Windows;
using System.Windows.Media;
using Kernel.AppClient;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GTrendScottPlot.2.cs
        public override void CleanContainer()
        {
            base.CleanContainer();
            backgroundBrush.Expression.Container = null;
            plotAreaBrush.Expression.Container = null;
            fontColorBrush.Expression.Container = null;
            gridColorBrush.Expression.Container = null;

        }
#endif

        /// <summary>
        /// Loads the chart only when a plot exists, the element is not disposed and the viability
        /// check passes. Outside runtime the signal data is updated and the plot is disabled as a
        /// preview.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (plotObject == null) return;
            if (disposed) return;

            if (CheckViability() == false) return;

            base.LoadComponentData();

            var duration = trendDefinitions.InitialDuration;

            plotObject.LoadInfos(trendDefinitions.ShowMultipleScales, TrendDefinitions.ShowToolbar, TrendDefinitions.ShowTimestampArea, TrendDefinitions.ShowPenArea);

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime == false)
            {
                UpdateSignalData(duration);
                plotObject.IsEnabled = false;
            }

            Background.UpdateImageSource();

            // When not subscribed, only default transparent brushes are applied and pen loading is
            // skipped entirely.
            if (IsSubscribed == false)
            {
                #region CAMPI VARI e OPZIONALI

                backgroundBrush ??= new GPropBrush { SelectedBrush = Brushes.Transparent };

                plotAreaBrush ??= new GPropBrush { SelectedBrush = Brushes.Transparent };

                #endregion

                plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                return;
            }

            plotObject.NumberOfDecimals = NumberOfDecimals.Value;

            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (var pen in TrendDefinitions.InitialPens)
                    pen.OriginalDescription = pen.Description;
            }

            plotObject.SpcThickness = TrendDefinitions.SpcThickness;
            plotObject.SpcLineIndex = TrendDefinitions.SpcIndexLineStyle;

            #region PENS

            // History is requested for the window ending now and starting InitialDuration earlier,
            // so a 10 minute duration covers the last 10 minutes.
            var end = DateTime.Now;
            var tags = TrendDefinitions.InitialPens.Select(p => p.OriginalTag).ToList();

            if (tags.Count > 0)
            {
                var items = HistoryClientHelper.getTagsHistory(tags, end - duration, end, 1L);
                // The history client is closed right after the single query, before any pen is
                // built.
                HistoryClientHelper.Close();
                // A null result becomes an empty array so AddPen still receives a collection and
                // pens are drawn without data.
                if (items == null) items = new HistoryItem[0];

                // Existing pens are cleared first so reloading does not add duplicates.
                plotObject.RemoveAllPens();

                var enumerator = TrendDefinitions.InitialPens.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var pen = enumerator.Current;
                        var valueType = ViewerTagManager.GetTagType(pen.OriginalTag);

                        switch (valueType)
                        {
                            // Boolean signals get a fixed range from -0.2 to 1.2, a margin of 0.2
                            // around 0 and 1 so both states stay visible off the axis edges.
                            case "Boolean":
                                pen.InitialMax = 1.2;
                                pen.InitialMin = -0.2;
                                break;
                            case "Integer":
                                // For numeric types the VMIN and VMAX tag properties set the range
                                // only when they parse as double; otherwise the pen keeps its
                                // previous limits. Other types leave the range unchanged.
                                if (double.TryParse(ViewerTagManager.GetTagProperty(pen.OriginalTag, (byte)PropArrayNames.MinValue, false).Value.ToString(), out var d4))
                                    pen.InitialMin = d4;
                                if (double.TryParse(ViewerTagManager.GetTagProperty(pen.OriginalTag, (byte)PropArrayNames.MaxValue, false).Value.ToString(), out var d3))
                                    pen.InitialMax = d3;
                                break;
                            case "Float":
                                if (double.TryParse(ViewerTagManager.GetTagProperty(pen.OriginalTag, (byte)PropArrayNames.MinValue, false).Value.ToString(), out var d2))
                                    pen.InitialMin = d2;
                                if (double.TryParse(ViewerTagManager.GetTagProperty(pen.OriginalTag, (byte)PropArrayNames.MaxValue, false).Value.ToString(), out var d1))
                                    pen.InitialMax = d1;
                                break;
                        }

                        plotObject.AddPen(pen, items);

                        pen.NumberOfDecimals = NumberOfDecimals.Value;
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
            else
                plotObject.UpdateBtnScale(plotObject.IsMultipleScales);

            #endregion

            if (trendDefinitions.StartCursor)
                plotObject.SetCursor(TrendDefinitions.InitialDuration.Divide(90));

            plotObject.Loaded += OnPlotLoaded;
            plotObject.SetMenuDefaultSaveImageFilename(Name.Text);
        }
    }
}
