/*
 * Part of a WPF control around a ScottPlot trend: these methods redraw the plot, set its axis
 * limits and then keep the control's Duration, StartDate and EndDate in step with the X range. Y
 * limits go either to the plot's default axes using limitBottom and limitTop, or, when
 * isMultiScale is set, to each pen's own Y axis, falling back to the left axis. X limits are OLE
 * Automation date numbers, so the DateTime overload converts and then hands off to the double
 * overload. After the axes change, the start and end dates are updated through helper objects on
 * the control's Dispatcher: queued with BeginInvoke in SetLimitsX, run synchronously with Invoke
 * in SetLimits.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Graphics.Objects;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.TickGenerators;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
{
    #region Methods

    public void Refresh()
    {
        // Does nothing when no plot is attached.
        if (Trend is not null)
            Trend.Refresh();
    }
    
    public void SetLimitsY()
    {
        if (isMultiScale)
        {
            // Pens that lack either Min or Max are skipped and keep their current Y range.
            foreach (Pena pena in pens)
            {
                if (pena.Min is not null && pena.Max is not null)
                {
                    IYAxis axis;

                    // A pen with no axis of its own is scaled on the plot's left axis.
                    if (pena.ScottPlotSource.YAxis is null)
                        axis = Trend.Plot.Axes.Left;
                    else
                        axis = pena.ScottPlotSource.YAxis; 

                    if (axis is not null)
                        Trend.Plot.Axes.SetLimitsY(pena.Min.Value, pena.Max.Value, axis);
                }
            }
        }
        else
            Trend.Plot.Axes.SetLimitsY(limitBottom, limitTop);
    }

    public void SetLimitsY(double bottom, double top, Pena? pen = null)
    {
        // In single-scale mode the range applies to the plot as a whole and any pen argument is
        // ignored.
        if (!isMultiScale)
        {
            Trend.Plot.Axes.SetLimitsY(bottom, top);
            return;
        }

        // In multi-scale mode, a call without a pen changes nothing.
        if (pen is null) return;
        
        IYAxis? yaxis;
        
        if (pen.ScottPlotSource.YAxis is null)            
            yaxis = Trend.Plot.Axes.Left;
        else
            yaxis = pen.ScottPlotSource.YAxis;
        
        if (yaxis is not null)
            Trend.Plot.Axes.SetLimitsY(bottom, top, yaxis);
    }
    
    /// <summary>
    /// Масштабирование оси времени
    /// </summary>
    public void SetLimitsX(DateTime dtStartDate, DateTime dtEndDate)
    {
        // If either conversion throws, the NaN values make the double overload return at its first
        // checks, so nothing changes.
        double startDate = double.NaN;
        double endDate = double.NaN;

        try
        {
            startDate = dtStartDate.ToOADate();
            endDate = dtEndDate.ToOADate();
        }
        catch
        {
        }

        SetLimitsX(startDate, endDate);
    }
    
    /// <summary>
    /// Масштабирование оси времени
    /// </summary>
    public void SetLimitsX(double left, double right)
    {
        // The holder carries this control and both dates to the callbacks that are queued later.
        DateRangeHolder dates = new ();
        dates.Trend3 = this;

        // NaN and infinite bounds are rejected before FromOADate. Finite values it cannot convert
        // throw, and the method returns at the catch without touching the axis.
        if (double.IsNaN(left)) return;
        if (double.IsInfinity(left)) return;
        if (double.IsNaN(right)) return;
        if (double.IsInfinity(right)) return;

        try
        {
            dates.StartDate2 = System.DateTime.FromOADate(left);
            dates.EndDate2 = System.DateTime.FromOADate(right);
        }
        catch
        {
            return;
        }
        
        Trend.Plot.Axes.SetLimitsX(left, right);

        // Duration is raised only when the span changes. For example, left 45000.0 and right
        // 45000.5 give a duration of 12 hours.
        if (duration != dates.EndDate2 - dates.StartDate2)
        {
            duration = dates.EndDate2 - dates.StartDate2;
            RaisePropertyChanged("Duration");
        }

        // BeginInvoke only queues the update, so StartDate may still hold the old value when this
        // method returns.
        if (StartDate != dates.StartDate2)
        {
            RangeApplyState applyState = new ();
            applyState.Dates = dates;
            applyState.StartFocused = false;

            Dispatcher uiDispatcher = Dispatcher;
            if (uiDispatcher is not null)
                uiDispatcher.BeginInvoke(new Action(applyState.UpdateStartDate));
        }

        if (EndDate != dates.EndDate2)
        {
            EndDatePickerBinder binder = new ();
            binder.Dates = dates;
            binder.EndFocused = false;

            Dispatcher dispatcher = Dispatcher;
            if (dispatcher is not null)
                dispatcher.BeginInvoke(new Action(binder.BindEndDatePicker));
        }
    }

    public void SetLimits(double left, double right, double bottom, double top, int axisIndex = -1)
    {
        if (double.IsNaN(left)) return;
        if (double.IsInfinity(left)) return;
        if (double.IsNaN(right)) return;
        if (double.IsInfinity(right)) return;

        DateTime newStartDate;
        DateTime newEndDate;

        try
        {
            newStartDate = System.DateTime.FromOADate(left);
            newEndDate = System.DateTime.FromOADate(right);
        }
        catch
        {
            return;
        }

        // Both branches make the same call, so axisIndex does not change which axes are set.
        if (axisIndex > 0)
            Trend.Plot.Axes.SetLimits(left, right, bottom, top);
        else
            Trend.Plot.Axes.SetLimits(left, right, bottom, top);

        if (duration != newEndDate - newStartDate)
        {
            duration = newEndDate - newStartDate;
            RaisePropertyChanged("Duration");
        }

        if (StartDate != newStartDate)
        {
            StartDateTextBoxLocator startLocator = new ();
            startLocator.Trend4 = this;
            startLocator.StartFocused = false;

            Dispatcher uiDispatcher = Dispatcher;
            // Invoke runs the locator before this method goes on, so StartFocused is already set
            // when the next line reads it.
            if (uiDispatcher is not null)
                uiDispatcher.Invoke(new Action(startLocator.LocateStartTextBox));

            // The start date field is written and announced only when the locator left
            // StartFocused false.
            if (!startLocator.StartFocused)
            {
                startDate = newStartDate;
                RaisePropertyChanged("StartDate");
            }
        }

        if (EndDate != newEndDate)
        {
            DateUpdateState endLocator = new ();
            endLocator.Trend5 = this;
            endLocator.EndFocused = false;

            Dispatcher dispatcher = Dispatcher;
            if (dispatcher is not null)
                dispatcher.Invoke(new Action(endLocator.LocateEndTextBox));

            // Same rule as for the start date: the end date is written only when the locator left
            // EndFocused false.
            if (!endLocator.EndFocused)
            {
                currentEndDate = newEndDate;
                RaisePropertyChanged("EndDate");
            }
        }
    }

    #endregion
}
