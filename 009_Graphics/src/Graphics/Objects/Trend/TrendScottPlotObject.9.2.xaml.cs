using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Windows;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl
    {
#if false // repeat of TrendScottPlotObject.11.xaml.cs
        public void Play()
        {
            if (isPaused)
            {
                // Resuming copies the paused view back into the live range, so scrolling continues
                // from what the user was looking at.
                StartDate = ViewStart;
                EndDate = ViewEnd;

                isPaused = false;
            }
        }

        public void PlayNow()
        {
            Play();
            if (Trend != null)
            {
                ScrollTimeWindow();
            }
        }
#endif

        private void ScrollTimeWindow()
        {
            var endTemp = DateTime.Now;
            TimeSpan duration = GetVisibleTimeSpan();

            try
            {
                SetLimitsX(endTemp - duration, endTemp);
            }
            catch
            {
                // If the visible span gives an unusable range, a fixed five-second window ending
                // now is used instead.
                duration = new TimeSpan(0, 0, 5);
                SetLimitsX(endTemp - duration, endTemp);

            }
        }

#if false // repeat of TrendScottPlotObject.11.xaml.cs
        public void SetCursor(TimeSpan duration)
        {
            double cursorTimeStamp = 0;

            try
            {
                // Subtracting too large a duration throws before a cursor is created, so an
                // out-of-range duration leaves the current cursor unchanged.
                DateTime temporario = DateTime.Now - duration;

                cursorTimeStamp = temporario.ToOADate();
            }
            catch
            {
                return;
            }

            CreateCursor(cursorTimeStamp);

            CursorTimestampVisibility = Visibility.Visible;
            RaisePropertyChanged("IsEnabledCursorButton");
        }
#endif

        #region [Events]

        private void UpdateCursorFromTag(WpfPlot plot)
        {
            // The press handler stores the right-button position in Tag and clears it otherwise,
            // so this only moves the cursor after a right-click.
            if (!(plot.Tag is System.Windows.Point mousePos))
            {
                return;
            }

            Pixel XY = new Pixel(mousePos.X, mousePos.Y);
            Coordinates coordinates = plot.Plot.GetCoordinates(XY);

            if (cursorLine == null)
            {
                CreateCursor(coordinates.X);
            }
            else
            {
                cursorLine.X = coordinates.X;
                UpdateCursorTimestamp();
            }

            Trend.Refresh();
        }

#if false // repeat of TrendScottPlotObject.11.xaml.cs
        private void UpdateCursorTimestamp(System.Windows.Visibility? ShowPopup = null)
        {
            if (cursorLine != null)
            {
                try
                {
                    // FromOADate throws for values outside the supported OLE date range, for
                    // example after the line is dragged far off the data; the previous timestamp
                    // is then kept.
                    CursorTimestamp = DateTime.FromOADate(cursorLine.X);
                }
                catch
                {
                }
            }

            if (ShowPopup != null)
            {
                CursorTimestampVisibility = ShowPopup.Value;
            }
        }

        public void CreateCursor(double x)
        {
            RemoveCursor();

            // Any existing cursor line is removed first, so the plot never holds more than one
            // cursor line.
            cursorLine = Trend.Plot.Add.VerticalLine(x, 5f, cursorColor, LinePattern.Solid);

            cursorLine.IsDraggable = true;

            UpdateCursorTimestamp(Visibility.Visible);
        }

        public void RemoveCursor()
        {
            if (cursorLine != null)
            {
                if (Trend != null)
                {
                    Trend.Plot.Remove(cursorLine);
                }

                cursorLine = null;
            }

            CursorTimestampVisibility = Visibility.Collapsed;

            // Refresh is called even when no cursor existed, so Trend must not be null here,
            // although the removal above allows for a null Trend.
            Trend.Refresh();
        }
#endif

        private void OnPlotMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                Pixel XY;

                System.Windows.Point mousePos = e.GetPosition(Trend);

                XY = new Pixel(mousePos.X, mousePos.Y);

                if (cursorLine != null)
                {
                    // Axis lines are only searched when a cursor exists; while one is grabbed,
                    // plot pan and zoom are disabled so the drag moves the line instead of the
                    // view.
                    AxisLine temporario = FindAxisLineUnderMouse((float)mousePos.X, (float)mousePos.Y);

                    if (temporario != null)
                    {
                        axisLine = temporario;

                        Trend.UserInputProcessor.Disable();

                        IsCursorVisible = true;
                    }
                }

                yAxis = Trend.Plot.GetAxis(XY);

                if (e.RightButton == MouseButtonState.Pressed)
                {
                    Trend.Tag = mousePos;
                }
                else
                {
                    Trend.Tag = null;
                }

                // With the Y axis unlocked, the press ends here and visible axes are not
                // collected.
                if (IsYAxisUnlocked)
                {
                    return;
                }

                System.Windows.Point position = e.GetPosition(Trend);
                isNearCursor = IsPointInDataRect(position);

                if (isNearCursor)
                {
                    CollectVisibleAxes();
                }
            }
            catch
            {
            }
        }

        private void OnPlotMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (cursorLine != null)
                {
                    axisLine = null;
                    // Interaction is re-enabled on every release while a cursor exists, undoing
                    // the disable from the press.
                    Trend.UserInputProcessor.Enable();
                }

                IsCursorVisible = false;

                // Pen limits and the time range are only synced after a drag; a plain click stops
                // here.
                if (!isDragActive)
                {
                    return;
                }

                TimeSpan duration = GetVisibleTimeSpan();

                try
                {
                    SyncPenLimitsToAxes();

                    // The duration is read before the pen limits are synced, and the new end is
                    // taken from the bottom axis maximum.
                    UpdateDurationEnd(duration, DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max), "", 2);

                    if (IsScaleEnabled)
                    {
                        double MinValue = 0;
                        double MaxValue = 100;

                        foreach (Pena item in pens)
                        {
                            // Pens without both Min and Max keep their current Y limits.
                            if (!item.Min.HasValue || !item.Max.HasValue)
                            {
                                continue;
                            }

                            MinValue = item.Min.Value;

                            MaxValue = item.Max.Value;

                            SetLimitsY(MinValue, MaxValue, item);
                        }
                    }
                }
                catch
                {
                }

                isDragActive = false;
            }
            catch
            {
            }
        }
        #endregion
    }
}
