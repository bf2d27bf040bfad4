/*
 * Sets the visible axis ranges of a trend plot and keeps its StartDate, EndDate and Duration in
 * step with the X range. X values are OLE Automation dates, so each X setter converts them to
 * DateTime first and leaves the plot untouched when they are NaN, infinite or cannot be converted.
 * Y limits go to each pen's own Y axis, or to the left axis when the pen has none, while
 * IsScaleEnabled is set, and to the plot's default Y axis otherwise. After new X limits are
 * applied, SetLimitsX queues the date updates on the Dispatcher, while SetLimits runs a check on
 * the Dispatcher and waits for it before writing the dates.
 */
using System;
using System.Windows.Threading;
using ScottPlot;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject
    {
        #region Methods

        /// <summary>
        /// With scaling enabled, each pen that has both Min and Max gets those bounds on its axis,
        /// and a pen missing either bound keeps its current Y range. Without scaling, the stored
        /// axisMin and axisMax go to the default Y axis.
        /// </summary>
        public void SetLimitsY()
        {
            if (IsScaleEnabled)
            {
                using (var enumerator = pens.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        if (current.Min.HasValue && current.Max.HasValue)
                        {
                            IYAxis yAxis = current.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;
                            if (yAxis != null)
                            {
                                Trend.Plot.Axes.SetLimitsY(current.Min.Value, current.Max.Value, yAxis);
                            }
                        }
                    }
                }
                // Returning here keeps the shared axisMin and axisMax from being applied after the
                // per-pen limits.
                return;
            }
            Trend.Plot.Axes.SetLimitsY(axisMin, axisMax);
        }

        /// <summary>
        /// With scaling enabled and no pen given, no axis can be chosen, so the call does nothing.
        /// </summary>
        public void SetLimitsY(double bottom, double top, Pena pen = null)
        {
            if (IsScaleEnabled)
            {
                if (pen == null)
                {
                    return;
                }
                IYAxis origY = pen.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;
                if (origY != null)
                {
                    Trend.Plot.Axes.SetLimitsY(bottom, top, origY);
                }
                return;
            }
            Trend.Plot.Axes.SetLimitsY(bottom, top);
        }

        public void SetLimitsX(DateTime dtStartDate, DateTime dtEndDate)
        {
            // If ToOADate throws, the value stays NaN and the double overload rejects it, so the
            // plot keeps its current X range.
            double dbStartDate = double.NaN;
            double dbEndDate = double.NaN;
            try
            {
                dbStartDate = dtStartDate.ToOADate();
                dbEndDate = dtEndDate.ToOADate();
            }
            catch
            {
            }
            SetLimitsX(dbStartDate, dbEndDate);
        }

        public void SetLimitsX(double left, double right)
        {
            var range = new DateRange();
            range.Plot = this;
            // NaN and infinite limits are rejected before range or the plot is touched.
            if (double.IsInfinity(left) || double.IsNaN(left))
                return;
            if (double.IsInfinity(right) || double.IsNaN(right))
                return;
            try
            {
                // FromOADate throws for values outside the OA date range, and such limits are
                // dropped before the axes change.
                range.StartDate2 = DateTime.FromOADate(left);
                range.EndDate2 = DateTime.FromOADate(right);
            }
            catch
            {
                return;
            }
            Trend.Plot.Axes.SetLimitsX(left, right);
            // Duration is compared first so that "Duration" is raised only when the span really
            // changes.
            if (Duration2 != range.EndDate2 - range.StartDate2)
            {
                Duration2 = range.EndDate2 - range.StartDate2;
                RaisePropertyChanged("Duration");
            }
            if (StartDate != range.StartDate2)
            {
                var startUpdater = new RangeUpdateHelper();
                startUpdater.Range = range;
                startUpdater.HadFocus = false;
                Dispatcher startDispatcher = this.Dispatcher;
                if (startDispatcher != null)
                {
                    // BeginInvoke queues the update and does not wait, so StartDate may still hold
                    // the old value when this method returns.
                    startDispatcher.BeginInvoke(new Action(startUpdater.ApplyStartDateBox), Array.Empty<object>());
                }
            }
            if (EndDate != range.EndDate2)
            {
                var endUpdater = new EndDateUpdater();
                endUpdater.Range = range;
                endUpdater.HadFocus = false;
                Dispatcher endDispatcher = this.Dispatcher;
                if (endDispatcher != null)
                {
                    endDispatcher.BeginInvoke(new Action(endUpdater.ApplyEndDateBox), Array.Empty<object>());
                }
            }
        }

        public void SetLimits(double left, double right, double bottom, double top, int axisIndex = -1)
        {
            if (double.IsInfinity(left) || double.IsNaN(left))
                return;
            if (double.IsInfinity(right) || double.IsNaN(right))
                return;
            DateTime newStartDate;
            DateTime newEndDate;
            try
            {
                newStartDate = DateTime.FromOADate(left);
                newEndDate = DateTime.FromOADate(right);
            }
            catch
            {
                return;
            }
            // Both branches pass the same arguments, so axisIndex does not change which limits are
            // set.
            if (axisIndex > 0)
            {
                Trend.Plot.Axes.SetLimits(left, right, bottom, top);
            }
            else
            {
                Trend.Plot.Axes.SetLimits(left, right, bottom, top);
            }
            if (Duration2 != newEndDate - newStartDate)
            {
                Duration2 = newEndDate - newStartDate;
                RaisePropertyChanged("Duration");
            }
            if (StartDate != newStartDate)
            {
                var startHelper = new LimitsDispatchHelper();
                startHelper.Plot = this;
                startHelper.HadFocus = false;
                Dispatcher startDispatcher = this.Dispatcher;
                if (startDispatcher != null)
                {
                    // Invoke blocks until the check has run on the dispatcher thread, so HadFocus
                    // is read only after it has been set. With no Dispatcher, HadFocus stays false
                    // and the date is written.
                    startDispatcher.Invoke(new Action(startHelper.CheckStartDateFocus));
                }
                if (!startHelper.HadFocus)
                {
                    // The backing field is written and the change raised by name, so bound views
                    // update only when HadFocus is false.
                    startDate = newStartDate;
                    RaisePropertyChanged("StartDate");
                }
            }
            if (EndDate != newEndDate)
            {
                var endHelper = new DispatchHelper();
                endHelper.Plot = this;
                endHelper.HadFocus = false;
                Dispatcher endDispatcher = this.Dispatcher;
                if (endDispatcher != null)
                {
                    endDispatcher.Invoke(new Action(endHelper.CheckEndDateFocus));
                }
                // Same rule as for the start date: a true HadFocus leaves endDate as it was.
                if (!endHelper.HadFocus)
                {
                    endDate = newEndDate;
                    RaisePropertyChanged("EndDate");
                }
            }
        }
        #endregion
    }
}
