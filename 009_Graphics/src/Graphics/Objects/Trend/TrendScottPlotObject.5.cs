/*
 * Handles time-axis navigation and cursor readout for a ScottPlot trend chart. Mouse-wheel input
 * zooms only the horizontal axis around the pointer and restarts WheelTimer, while OnRefreshTick
 * reads the bottom axis range, stored as OLE Automation dates, and reloads history for that
 * window. The start, end and duration setters all funnel into UpdateTime, which stores the
 * prepared-pens tag and interval, loads history, sets the X limits and clamps the cursor line
 * inside them. The cursor readout methods return a pen's sample at or before the cursor line's X
 * position.
 */
using Graphics.Objects.Trend;
using LibVLCSharp.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScottPlot;
using ScottPlot.DataSources;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        private void OnRefreshTick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer != null)
            {
                // Stopping the sender means each Start yields a single tick, so one reload runs
                // per restart rather than repeating.
                timer.Stop();
            }

            // Pobierz aktualny zakres osi
            try
            {
                // FromOADate throws for out-of-range axis values; the empty catch then skips the
                // reload.
                DateTime min = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Min);
                DateTime max = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max);
                // The visible window is passed as end plus length, e.g. min 10:00 and max 10:30
                // give LoadHistory(10:30, 30 minutes).
                LoadHistory(max, max - min);
            }
            catch
            {

            }
        }

        private void OnPlotMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var position = e.GetPosition(Trend);
            var pixel = new Pixel(position.X, position.Y);

            MouseWheel(pixel, e.Delta);

            // ponowne uruchomienie timera
            if (WheelTimer != null)
            {
                // Stop followed by Start resets the countdown, so quick successive wheel notches
                // keep postponing the tick until scrolling pauses.
                WheelTimer.Stop();
                WheelTimer.Start();
            }

            // Marking the event handled keeps other wheel handling from acting on the same notch.
            e.Handled = true;
        }


        public void MouseWheel(Pixel pixel, float delta)
        {
            try
            {
                // Only X zooms; both Y factors stay 1, so the wheel never changes the vertical
                // scale. Each notch uses 1.15 inward or 1/1.15 outward, so a 60-minute view
                // shrinks to roughly 52 minutes after one notch in.
                bool allowZoomInXAxis = true;
                bool allowZoomInYAxis = false;
                bool allowZoomOutYAxis = false;

                if (delta > 0)
                {
                    // Zoom in
                    ScottPlot.Interactivity.MouseAxisManipulation.MouseWheelZoom(Trend.Plot, allowZoomInXAxis ? 1.15 : 1, allowZoomInYAxis ? 1.15 : 1, pixel, false);
                }
                else
                {
                    // Zoom out
                    ScottPlot.Interactivity.MouseAxisManipulation.MouseWheelZoom(Trend.Plot, allowZoomInXAxis ? 1 / 1.15 : 1, allowZoomOutYAxis ? 1 / 1.15 : 1, pixel, false);
                }

                // The axes changed, so pen limits are brought back in line with them.
                SyncPenLimitsToAxes();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Metoda wyszukuje linie osi pod kursorem myszy
        /// </summary>
        private AxisLine FindAxisLineUnderMouse(float pixelx, float pixely)
        {
            // Builds a hit-test rectangle 25 pixels around the pointer, in plot coordinates.
            var crdr = Trend.Plot.GetCoordinateRect((float)pixelx, (float)pixely, 25);
            // Reversed order checks the most recently added lines first, so that line wins where
            // lines overlap.
            foreach (AxisLine axisLine in Trend.Plot.GetPlottables<AxisLine>().Reverse())
            {
                if (axisLine.IsUnderMouse(crdr))
                {
                    return axisLine;
                }
            }
            return null;
        }

        /// <summary>
        /// zwraca wartość w punkcie kursora
        /// </summary>
        public double GetCursorValue(string tagName)
        {
            if (pens == null)
                return double.NaN;

            try
            {
                // An unknown tag gives a null pen, which the overload turns into NaN.
                var pen = pens.FirstOrDefault(a => a.SymbolName == tagName);

                return GetCursorValue(pen);
            }
            catch { return double.NaN; }
        }


        public DateTime GetCursorDateTime()
        {
            // A zero-tick DateTime signals that there is no cursor or that the conversion failed.
            DateTime dt = new DateTime(0);

            if (cursorLine == null)
                return dt;

            try
            {
                dt = DateTime.FromOADate(cursorLine.X);
            }
            catch 
            {
                dt = new DateTime(0);
            }

            return dt;
        }

        public double GetCursorValue(Pena p)
        {
            if (cursorLine == null || pens == null || disposed)
            {
                return double.NaN;
            }

            try
            {
                if (p == null || p.ScottPlotSource == null || p.ScottPlotSource.SignalXY == null)
                {
                    return double.NaN;
                }

                double time = cursorLine.X;


                double[] xValues = p.ScottPlotSource.xValues;
                double[] yValues = p.ScottPlotSource.yValues;


                // The scan assumes ascending X values, and an X of 0 marks unfilled samples. With
                // x = [1, 2, 3] and the cursor at 2.5, index 2 is the first greater value, so y[1]
                // is returned. A cursor before the first sample gets y[0], and one past every
                // sample falls through to NaN.
                for (int i = 0; i < xValues.Length; i++)
                {
                    if (xValues[i] == 0)
                    {
                        return double.NaN;
                    }
                    else
                    {
                        if (xValues[i] > time)
                        {
                            return (i == 0) ? yValues[i] : yValues[i - 1];
                        }
                    }
                }

            }
            catch
            {

            }

            return double.NaN;
        }


        public void UpdateStartDate(DateTime date)
        {
            // While paused, only the requested start is kept; nothing is reloaded.
            if (isPaused)
            {
                ViewStart = date;
                return;
            }

            // The current width is kept and the window is moved to end at date plus that width.
            TimeSpan timeSpan = GetVisibleTimeSpan();
            UpdateTime(date + timeSpan, timeSpan);
        }
        public void UpdateEndDate(DateTime date)
        {
            if (isPaused)
            {
                ViewEnd = date;
                return;
            }

            TimeSpan timeSpan;
            timeSpan = GetVisibleTimeSpan();

            UpdateTime(date, timeSpan);
        }

        /// <summary>
        /// aktualizuje zakres wyświetlania danych, dla określonej odległości 
        /// pomiędzy zakresem danych
        /// </summary>
        public void UpdateDuration(TimeSpan duration)
        {
            try
            {
                // uaktualnienie wyswietlanych zakresow danych
                var max = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max);
                // The right edge is kept and only the window length changes.
                UpdateTime(max, duration);
            }
            catch { }
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag = "", int interval = 2)
        {
            UpdateTime(date, duration, isPreparedPensTag, interval );
        }

        public void UpdateTime(DateTime endDate, TimeSpan duration, string isPreparedPensTag = "", int interval = 2)
        {
            this.PreparedPensTag = isPreparedPensTag;
            this.Interval = interval;

            LoadHistory(endDate, duration);

            // History is still loaded, but endDate - duration would fall below DateTime.MinValue,
            // so setting limits is skipped.
            if (endDate < DateTime.MinValue + duration)
                return;

            SetLimitsX(endDate - duration, endDate);

            if (cursorLine == null)
                return;

            // The cursor is clamped into the new X range so it stays visible.
            if (Trend.Plot.Axes.Bottom.Max < cursorLine.X)                  // kursor za koncem osi czasu
            {
                cursorLine.X = Trend.Plot.Axes.Bottom.Max;
            }
            else if (Trend.Plot.Axes.Bottom.Min > cursorLine.X)             // kursor przed poczatkiem osi czasu
            {
                cursorLine.X = Trend.Plot.Axes.Bottom.Min;
            }

        }

        public double GetSecondsDuration()
        {
            return this.Duration2.TotalSeconds;
        }


        public TimeSpan GetTimeSpanDuration()
        {
            return this.Duration2;
        }

        public DateTime GetStartDateTime()
        {
            return this.startDate;
        }
        public DateTime GetEndDateTime()
        {
            return this.endDate;
        }

    }
}
