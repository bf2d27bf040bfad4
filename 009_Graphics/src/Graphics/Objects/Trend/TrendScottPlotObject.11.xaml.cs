using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ScottPlot;
using ScottPlot.Plottables;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        private void ApplyPenAxis(Pena pen, bool visible)
        {
            if (pen == null) return;

            if (visible)
            {
                Trend.Plot.Axes.Left.Label.Text = "";

                var left = Trend.Plot.Axes.Left as ScottPlot.AxisPanels.LeftAxis;
                if (left != null)
                    left.Color(axisColor);
            }
            else if (pen.ScottPlotSource != null && pen.ScottPlotSource.YAxis != null)
            {
                Trend.Plot.Axes.Remove(pen.ScottPlotSource.YAxis);
            }

            // The pen's signal is moved onto the shared left axis in both branches, so every pen
            // uses one value scale after this call.
            if (pen.ScottPlotSource != null && pen.ScottPlotSource.SignalXY != null)
                pen.ScottPlotSource.SignalXY.Axes.YAxis = Trend.Plot.Axes.Left;

            // SPC series follow their pen onto the same axis; any series without a signal is
            // skipped.
            if (pen.HasSpc)
                foreach (var spc in GetSpcsFromPen(pen))
                    if (spc.ScottPlotSource != null && spc.ScottPlotSource.SignalXY != null)
                        spc.ScottPlotSource.SignalXY.Axes.YAxis = Trend.Plot.Axes.Left;
        }

#if false // repeat of TrendScottPlotObject.8.2.xaml.cs
        public void Pause()
        {
            if (isPaused) return;

            // Playing resumes the window that was visible at pause time; pausing twice keeps the
            // first saved window.
            pendingStartDate = startDate;
            endTime = currentEndDate;
            isPaused = true;
        }
#endif
        public void Play()
        {
            if (isPaused == false) return;
            isPaused = false;
            StartDate = pendingStartDate;
            EndDate = endTime;
        }
        public void PlayNow()
        {
            Play();
            if (Trend != null)
                RefreshXLimits();
        }

        void RefreshXLimits()
        {
            DateTime Start = DateTime.Now;
            TimeSpan Duration = GetVisibleDuration();
            // A zero visible span falls back to the stored duration, then to 5 s.
            if (Duration == TimeSpan.Zero)
                Duration = duration != TimeSpan.Zero ? duration : new TimeSpan(0, 0, 5);

            try
            {
                SetLimitsX(Start - Duration, Start);
            }
            catch
            {
                Duration = new TimeSpan(0, 0, 5);
                SetLimitsX(Start - Duration, Start);
            }
        }

        public void SetCursor(TimeSpan duration)
        {
            double x;
            try
            {
                x = (DateTime.Now - duration).ToOADate();
            }
            catch
            {
                return;
            }

            CreateCursor(x);

            CursorTimestampVisibility = Visibility.Visible;
            RaisePropertyChanged("IsEnabledCursorButton");
        }


        #region Controllo cursore

        void UpdateCursorFromMouse(ScottPlot.WPF.WpfPlot s)
        {
            // Tag must hold the last mouse position in pixels; otherwise nothing happens.
            if (!(s.Tag is Point p)) return;

            var pos = new Pixel(p.X, p.Y);
            Coordinates coords = s.Plot.GetCoordinates(pos);

            // The existing line is moved rather than recreated, so dragging keeps the same line.
            if (cursorLine != null)
                cursorLine.X = coords.X;
            else
                CreateCursor(coords.X);

            UpdateCursorTimestamp();
            Trend.Refresh();
        }
        void UpdateCursorTimestamp(Visibility? visibility = null)
        {
            if (cursorLine != null)
            {
                try
                {
                    CursorTimestamp = DateTime.FromOADate(cursorLine.X);
                }
                catch
                {
                }
            }

            if (visibility.HasValue)
                CursorTimestampVisibility = visibility.Value;
        }
        public void CreateCursor(double x)
        {
            // Only one cursor exists; this also restores every legend text.
            RemoveCursor();

            cursorLine = Trend.Plot.Add.VerticalLine(x, 5, SelectedColor);

            cursorLine.IsDraggable = true;
            UpdateCursorTimestamp(Visibility.Visible);
        }
        public void RemoveCursor()
        {
            if (cursorLine != null)
            {
                if (Trend != null)
                    Trend.Plot.Remove(cursorLine);

                cursorLine = null;
            }

            CursorTimestampVisibility = Visibility.Collapsed;

            foreach (var legendObj in pens)
            {
                legendObj.CursorValueString = "";

                if (legendObj.ScottPlotSource == null) continue;
                if (legendObj.ScottPlotSource.SignalXY == null) continue;

                // The description is shown, or the tag when the description is empty.
                var content = string.IsNullOrEmpty(legendObj.Description) ? legendObj.Tag : legendObj.Description;
                legendObj.ScottPlotSource.SignalXY.LegendText = content;
            }

            Trend.Refresh();
        }


        #endregion
    }
}
