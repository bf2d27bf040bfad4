using ScottPlot;
using System;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using WPFHelpers.Controls;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Returns a zero span when there is no chart, when either bottom-axis limit is NaN or
        /// infinite, or when FromOADate rejects a limit as out of range.
        /// </summary>
        TimeSpan GetVisibleDuration()
        {
            if (Trend is null)
            {
                return new TimeSpan();
            }

            if (!double.IsFinite(Trend.Plot.Axes.Bottom.Min))
                return new TimeSpan();
            if (!double.IsFinite(Trend.Plot.Axes.Bottom.Max))
                return new TimeSpan();


            TimeSpan d = new TimeSpan();
            try
            {
                // The bottom axis holds OLE Automation dates, so one unit is one day and 0.5 is
                // twelve hours.
                var start = System.DateTime.FromOADate(Trend.Plot.Axes.Bottom.Min);
                d = System.DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max) - start;
            }
            catch
            {
                return new TimeSpan();
            }
            return d;
        }

#if false // repeat of TrendScottPlotObject.xaml.cs
        public bool ShowToolbar
        {
            get => showToolbar;
            set
            {
                if (showToolbar == value)
                    return;
                showToolbar = value;
                RaisePropertyChanged("ShowToolbar");
                // ToolbarVisibility is derived from ShowToolbar, so it is raised as well.
                RaisePropertyChanged("ToolbarVisibility");
            }
        }
#endif

        #region Functions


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
            Dispatcher.Invoke(new ClickState { SourceVisual = sender, Owner = this }.OpenPenDialog);
        }

        /// <summary>
        /// With separate scales, a pen's own limits apply only when both Min and Max are set,
        /// otherwise nothing changes. With one scale, the shared limits are recomputed from all
        /// pens.
        /// </summary>
        public void UpdateScaleAddedPen(Pena pen)
        {
            if (pen is null)
            {
                return;
            }

            if (isMultiScale)
            {
                double? min = pen.Min;
                if (min is not null)
                {
                    double? max = pen.Max;
                    if (max is not null)
                    {
                        double min2 = (double)min;
                        max = pen.Max;
                        SetLimitsY(min2, (double)max, pen);
                        return;
                    }
                }
                return;
            }

            InitMinMaxPen();
            SetLimitsY();
        }


        #region Scale control
        private void OnToggleScaleMode(object sender, RoutedEventArgs e)
        {
            // The layout switch follows the old mode, and the flag flips afterwards so the limits
            // are rebuilt for the new mode.
            if (isMultiScale)
            {
                ShowSingleScale();
            }
            else
            {
                ShowMultipleScales();
            }

            isMultiScale = !isMultiScale;

            InitMinMaxPen();
            SetLimitsY();

            if (isPaused)
                Trend.Refresh();
        }

        public void AutoScale_Click(object sender, RoutedEventArgs e)
        {
            ResetPenScales();
        }

        private void ResetPenScales()
        {
            isLegendVisible = true;
            foreach (Pena pen in Pens)
            {
                pen.Scale.Reset();
                pen.Min = null;
                pen.Max = null;
            }

            if (isMultiScale)
            {
                foreach (Pena pen in Pens)
                {
                    // Pens without a plot source keep null limits after the reset.
                    if (pen.ScottPlotSource is null)
                        continue;
                    // A pen with no axis of its own scales against the left axis.
                    IYAxis axis = pen.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;
                    Trend.Plot.Axes.AutoScaleY(axis);
                    pen.Min = axis.Min;
                    pen.Max = axis.Max;
                }
            }
            else
            {
                Trend.Plot.Axes.AutoScaleY();
                // In single-scale mode every pen gets the same left-axis limits.
                foreach (Pena pen in Pens)
                {
                    pen.Min = Trend.Plot.Axes.Left.Min;
                    pen.Max = Trend.Plot.Axes.Left.Max;
                }
            }

            isLegendVisible = false;
            if (isPaused)
                Trend.Refresh();
        }

        
        #endregion

        #region Date

        public void FitToNow_Click(object sender, RoutedEventArgs e)
        {
            RefreshXLimits();
        }


        #endregion


        #region Pen area
        private void OnTogglePenArea(object a, System.Windows.RoutedEventArgs b)
        {
            ShowPenArea = !ShowPenArea;
            gridPens.Visibility = ShowPenArea ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
        
        #endregion

        private void OnDurationDecrement(object sender, RoutedEventArgs e)
        {
            // A click that finds the chart lock already held is dropped rather than queued.
            if (!Monitor.TryEnter(Trend))
                return;

            TimeSpan duration = GetVisibleDuration();
            // With no tick interval the visible duration stays as it is.
            if (GetTickInterval() is TimeSpan ts)
            {
                duration = duration.Add(ts.Negate());
            }
            UpdateDuration(duration);
            Monitor.Exit(Trend);
        }
        private void OnDurationTick(object sender, RoutedEventArgs e)
        {
            if (!Monitor.TryEnter(Trend))
                return;

            TimeSpan duration = GetVisibleDuration();
            if (GetTickInterval() is TimeSpan dd)
            {
                duration = duration.Add(dd);
            }
            else
            {
                // With no tick interval the window widens by one second.
                duration = duration.Add(new TimeSpan(0, 0, 1));
            }
            UpdateDuration(duration);
            Monitor.Exit(Trend);
        }
    }
}
