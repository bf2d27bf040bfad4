/*
 * Handles mouse movement over the Trend plot. When a cursor line exists and axisLine is a vertical
 * line, the pointer moves that line along the bottom axis and the handler stops there. Otherwise,
 * a held left button either syncs pen limits or flags a drag, and may reapply axis limits. With
 * tooltips on, the scaled pointer position is stored and the hover label is updated.
 */
using Graphics.Editors;
using Graphics.Globals;
using LicenseExpirationNameSpace;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.Statistics;
using ServiceCommonTypes;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl
    {
        private void AxeGpilibp(object sender, MouseEventArgs a)
        {
            try
            {
                if (cursorLine != null)
                {
                    var verticalLine = axisLine as VerticalLine;
                    if (verticalLine != null)
                    {
                        // Scaling by DisplayScale converts the position to the plot's pixel units,
                        // e.g. X 100 at scale 1.5 becomes 150.
                        var currentMousePosition = a.GetPosition(Trend);
                        if (Trend.DisplayScale != 1)
                        {
                            currentMousePosition.X *= Trend.DisplayScale;
                            currentMousePosition.Y *= Trend.DisplayScale;
                        }

                        // Turns the pixel point into a plot-coordinate rectangle of radius 10;
                        // only its horizontal center is used.
                        var coordinateRect = Trend.Plot.GetCoordinateRect((float)currentMousePosition.X,
                                                                          (float)currentMousePosition.Y,
                                                                          10,
                                                                          null,
                                                                          null);

                        // Strict comparisons keep the line inside the visible X range; a pointer
                        // on or past either edge leaves it in place, though the timestamp still
                        // updates.
                        var canInvalidate = Trend.Plot.Axes.Bottom.Max > coordinateRect.HorizontalCenter && Trend.Plot.Axes.Bottom.Min < coordinateRect.HorizontalCenter;
                        if (canInvalidate)
                        {
                            verticalLine.X = coordinateRect.HorizontalCenter;
                            Trend.Refresh();
                        }

                        UpdateCursorTimestamp(null);
                        // Returning here skips the drag and tooltip handling below.
                        return;
                    }
                }

                if (a.LeftButton == MouseButtonState.Pressed)
                {
                    if (yAxis != null)
                    {
                        SyncPenLimitsToAxes();
                    }
                    else
                    {
                        isDragActive = true;
                    }

                    var isYAxisLocked = !IsYAxisUnlocked;

                    // Limits are reapplied only when the Y axis is locked and isNearCursor is set.
                    if (isYAxisLocked && isNearCursor)
                    {
                        ApplyAxisLimits();
                    }
                }

                if (ShowTooltipInfo)
                {
                    var start = a.GetPosition(Trend);

                    if (Trend.DisplayScale != 1)
                    {
                        start.X *= Trend.DisplayScale;
                        start.Y *= Trend.DisplayScale;
                    }
                    LastMousePosition = start;

                    UpdateHoverLabel(start);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
