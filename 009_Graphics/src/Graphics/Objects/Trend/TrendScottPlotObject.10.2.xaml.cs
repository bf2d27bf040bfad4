using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.AppClient;
using Kernel.History;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using WPFHelpers;


namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        #region Private Methods
        public bool ShowToolbar
        {
            get
            {
                return showToolbar;
            }
            set
            {
                if (showToolbar != value)
                {
                    showToolbar = value;
                    RaisePropertyChanged("ShowToolbar");
                    RaisePropertyChanged("ToolbarVisibility");
                }

            }
        }

        /// <summary>
        /// Rebuilds every pen's series from stored history for the window ending at timeEnd, then
        /// merges in the points already received live. When no history comes back, the existing
        /// series are left untouched.
        /// </summary>
        private void LoadHistory(DateTime timeEnd, TimeSpan timeRange)
        {
            List<string> tagSelect;
            HistoryItem[] historyIndexArray;

            if (pens != null)
            {
                tagSelect = pens.Select((t) =>
                {
                    return t.Tag;
                }).ToList();

                // Subtracting timeRange from timeEnd would throw if the result fell before
                // DateTime.MinValue, so this guard keeps timeEnd - timeRange representable.
                if (tagSelect.Count > 0 && timeEnd >= DateTime.MinValue + timeRange)
                {
                    if (RuntimeConfiguration.Program.IsRuntime)
                    {
                        historyIndexArray = HistoryClientHelper.getTagsHistory(
                             tagSelect,
                             timeEnd - timeRange,
                             timeEnd,
                             1
                             );
                    }
                    else
                    {
                        // Outside runtime no history is requested, so the series stay as they are
                        // and only the refresh below runs.
                        historyIndexArray = null;
                    }

                    // The history connection is closed right after the one query, whether or not
                    // it returned anything.
                    HistoryClientHelper.Close();

                    if (historyIndexArray != null && historyIndexArray.Length > 0)
                    {
                        lock (Trend)
                        {
                            try
                            {
                                foreach (Pena pen in pens)
                                {
                                    if (pen.ScottPlotSource.SignalXY != null)
                                    {
                                        Trend.Plot.Remove(pen.ScottPlotSource.SignalXY);
                                        pen.ResetScottPlotSource();

                                        // Only the first pen is passed as first when its axis is
                                        // reset and its signal is recreated.
                                        bool isFirst = pens.First() == pen;
                                        ResetPenAxis(pen, isFirst);

                                        SignalXY signal = CreateSignalXY(pen.ScottPlotSource.xValues, pen.ScottPlotSource.yValues, pen, isFirst);
                                        pen.ScottPlotSource.SignalXY = signal;
                                    }

                                    // The combined result holds rows for every tag, so each pen
                                    // keeps only the rows whose Tag matches its own.
                                    HistoryItem[] penHistory = historyIndexArray.Where((item) =>
                                    {
                                        return item.TagName == pen.Tag;
                                    }).ToArray();

                                    pen.CheckScottPlotValuesLength(penHistory.Length);

                                    HistoryItem[] onlinePoints = pen.GetOnlinePoints();

                                    // History and live points are merged and sorted by timestamp,
                                    // so the x values passed on are in time order.
                                    HistoryItem[] allPoints = penHistory.Concat(onlinePoints).Where((item) =>
                                    {
                                        return double.TryParse(item.Value, out _);
                                    }).OrderBy((item) =>
                                    {
                                        return item.Timestamp;
                                    }).ToArray();

                                    if (allPoints.Length == 0)
                                    {
                                        // A pen with no numeric history or live points gets a single
                                        // placeholder point instead of an empty series.
                                        pen.AddFakePoint();
                                        continue;
                                    }

                                    double[] xValues = new double[allPoints.Length];
                                    double[] yValues = new double[allPoints.Length];

                                    for (int i = 0; i < allPoints.Length; i++)
                                    {
                                        HistoryItem item = allPoints[i];
                                        // Rows whose Value does not parse as a double were left
                                        // out of allPoints above, so the array lengths still
                                        // match allPoints.
                                        if (double.TryParse(item.Value, out double value))
                                        {
                                            try
                                            {
                                                // X values are OLE Automation dates, the same unit
                                                // GetVisibleTimeSpan reads back from the bottom
                                                // axis.
                                                xValues[i] = item.Timestamp.ToOADate();
                                                yValues[i] = value;
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }

                                    pen.AddRealPoints(xValues, yValues);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }

            Trend.Refresh();

            // When a prepared tag is set, loading continues through the asynchronous path after
            // this pass.
            if (!string.IsNullOrEmpty(PreparedPensTag))
            {
                LoadHistoryAsync();
            }
        }

        /// <summary>
        /// Returns the width of the bottom axis as a TimeSpan. It returns zero when there is no
        /// plot, when a limit is not finite, or when the conversion throws. For example, limits
        /// 45000.0 and 45000.5 give 12 hours.
        /// </summary>
        private TimeSpan GetVisibleTimeSpan()
        {
            TimeSpan timeRange = TimeSpan.Zero;
            if (Trend != null)
            {
                if (!double.IsFinite(Trend.Plot.Axes.Bottom.Min) || !double.IsFinite(Trend.Plot.Axes.Bottom.Max))
                {
                    return timeRange;
                }
                try
                {
                    DateTime timeStart = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Min);
                    timeRange = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max) - timeStart;
                }
                catch
                {

                }
            }

            return timeRange;
        }

        #region Click
#if false // repeat of TrendScottPlotObject.16.xaml.cs
        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            Play();
        }

        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            Pause();
        }

        public void Add_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                var selectedValue = sender;
            });
        }
#endif
        #endregion

#if false // repeat of TrendScottPlotObject.16.xaml.cs
        /// <summary>
        /// Prende un pedna/tag e aggiorna i min e i max dei grafici 
        /// </summary>
        /// <param name="pen"></param>
        public void UpdateScaleAddedPen(Pena pen)
        {
            if (pen == null)
            {
                return;
            }

            double minFromTag;
            double maxFromTag;

            // With separate scales, the pen's own Min and Max set its axis, and a pen missing
            // either one leaves the limits unchanged. With one shared scale, the limits are
            // recomputed across all pens.
            if (IsScaleEnabled)
            {
                if (!pen.Min.HasValue)
                {
                    return;
                }

                if (!pen.Max.HasValue)
                {
                    return;
                }

                minFromTag = pen.Min.Value;
                maxFromTag = pen.Max.Value;
                SetLimitsY(minFromTag, maxFromTag, pen);
            }
            else
            {
                InitMinMaxPen();
                SetLimitsY();
            }
        }
#endif
        #endregion



        #region Events

        private void OnScaleModeToggled(object sender, RoutedEventArgs e)
        {
            // The branch reads the mode before it flips, so the layout shown is the one being
            // switched to.
            if (IsScaleEnabled)
            {
                ShowSingleScale();
            }
            else
            {
                ShowMultipleScales();
            }

            IsScaleEnabled = !IsScaleEnabled;

            InitMinMaxPen();
            SetLimitsY();

            // A running trend redraws by itself, so an explicit refresh is needed only while
            // paused.
            if (isPaused)
            {
                Trend.Refresh();
            }
        }

#if false // repeat of TrendScottPlotObject.16.xaml.cs
        public void AutoScale_Click(object sender, RoutedEventArgs e)
        {
            UpdatePlot();
        }
#endif

        #endregion
    }
}
