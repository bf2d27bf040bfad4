#nullable disable

using Graphics.Objects.Trend;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
{
#if false // repeat of TrendScottPlotObject.9.2.xaml.cs
    private void OnPlotMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
    {
        try
        {
            var mousePos = e.GetPosition(Trend);
            var pixel = new Pixel(mousePos.X, mousePos.Y);

            if (cursorLine is not null)
            {
                var line = FindAxisLineAt((float)mousePos.X, (float)mousePos.Y);
                if (line is not null)
                {
                    axisLine = line;
                    // Turning off built-in interaction keeps the drag on the grabbed line from
                    // also panning the plot. Mouse-up turns it back on.
                    Trend.Interaction.Disable();
                    interactionSuspended = true;
                }
            }

            // A null axis means the press missed every axis, so a later left-drag counts as a pan
            // instead of an axis rescale.
            yAxis = Trend.Plot.GetAxis(pixel);

            if (e.RightButton == MouseButtonState.Pressed)
                Trend.Tag = mousePos;
            else
                Trend.Tag = null;

            if (IsYAxisUnlocked)
                return;

            var pos = e.GetPosition(Trend);
            isCursorPlaced = PlaceCursor(pos);

            // These limits are restored on each left-drag move, so the view stays put while the
            // cursor is placed.
            if (isCursorPlaced)
                CaptureAxisLimits();
        }
        catch
        {
            // ignored
        }
    }

    private void OnPlotMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
    {
        try
        {
            if (cursorLine is not null)
            {
                axisLine = null;
                Trend.Interaction.Enable();

                if (!isPaused)
                    Trend.Refresh();
            }

            interactionSuspended = false;

            if (!isPanning)
                return;

            // The duration is read before the pens take the new limits.
            var duration = GetVisibleDuration();

            try
            {
                ApplyAxisLimitsToPens();

                UpdateDurationEnd(duration,
                    DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max), "", 2);

                if (isMultiScale)
                {
                    foreach (var pen in pens)
                    {
                        // Pens without both bounds keep their current Y scale.
                        if (!pen.Min.HasValue || !pen.Max.HasValue)
                            continue;

                        SetLimitsY(pen.Min.Value, pen.Max.Value, pen);
                    }
                }
            }
            catch
            {
                // ignored
            }

            isPanning = false;
        }
        catch
        {
            // ignored
        }
    }
#endif

    private void OnPlotMouseMove(object sender, MouseEventArgs e)
    {
        try
        {
            if (cursorLine is not null && axisLine is VerticalLine verticalLine)
            {
                var mousePos = e.GetPosition(Trend);
                if (Trend.DisplayScale != 1d)
                {
                    mousePos.X *= Trend.DisplayScale;
                    mousePos.Y *= Trend.DisplayScale;
                }

                var coords = Trend.Plot.GetCoordinateRect(
                    (float)mousePos.X, (float)mousePos.Y, 10f);

                // The line moves only while the time is strictly inside the visible range. The
                // timestamp still updates either way.
                if (Trend.Plot.Axes.Bottom.Max > coords.HorizontalCenter
                    && Trend.Plot.Axes.Bottom.Min < coords.HorizontalCenter)
                {
                    verticalLine.X = coords.HorizontalCenter;
                    Trend.Refresh();
                }

                UpdateCursorTimestamp(null);
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (yAxis is null)
                    isPanning = true;
                else
                    ApplyAxisLimitsToPens();

                if (!IsYAxisUnlocked && isCursorPlaced)
                    RestoreAxisLimits();
            }

            if (!ShowTooltipInfo)
                return;

            var pos = e.GetPosition(Trend);
            // The position is kept in scaled pixels. At scale 1.5, X of 100 becomes 150.
            if (Trend.DisplayScale != 1d)
            {
                pos.X *= Trend.DisplayScale;
                pos.Y *= Trend.DisplayScale;
            }

            lastMousePosition = pos;
            ShowTooltip(pos);
        }
        catch
        {
            // ignored
        }
    }
}
