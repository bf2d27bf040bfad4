using Kernel;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ScottPlot.Plottables;
using System.Linq;
using System.Windows.Controls;
using ConfigSuite;
using System.Runtime.CompilerServices;
using System.Drawing;
using Kernel.History;
using Kernel.AppClient;
using System.Xml.Linq;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Methods

#if false // repeat of TrendScottPlotObject.5.cs
        /// <summary>
        /// Updates the start date of the Trend.
        /// </summary>
        /// <param name="date">DateTime value for the property to be set</param>
        public void UpdateStartDate(DateTime date)
        {
            TimeSpan duration = new TimeSpan();
            // While paused, only the requested start is stored, and the visible window stays where
            // it is.
            if (this.isPaused)
                this.pendingStartDate = date;
            else
            {
                // The window keeps its current visible length. A start of 10:00 with 15 minutes
                // visible shows 10:00 to 10:15.
                duration = this.GetVisibleDuration();
                this.UpdateTime(date + duration, duration);
            }
        }

        /// <summary>
        /// Updates the end date of the Trend.
        /// </summary>
        /// <param name="date">DateTime value for the property to be set</param>
        public void UpdateEndDate(DateTime date)
        {
            TimeSpan duration = new TimeSpan();
            // While paused, only the end time is stored, and the plot is not reloaded.
            if (this.isPaused)
                this.endTime = date;
            else
            {
                duration = this.GetVisibleDuration();
                this.UpdateTime(date, duration);
            }
        }

        /// <summary>
        /// Updates the duration of the Trend
        /// </summary>
        /// <param name="duration">Desired duration</param>
        public void UpdateDuration(TimeSpan duration)
        {
            try
            {
                // The current right edge of the axis stays as the end, so only the start moves. If
                // the axis maximum is not a valid OLE date, FromOADate throws and the call changes
                // nothing.
                DateTime now = DateTime.FromOADate(this.Trend.Plot.Axes.Bottom.Max);
                this.UpdateTime(now, duration);
            }
            catch { }
        }

        /// <summary>
        /// Updates the duration of the Trend
        /// </summary>
        /// <param name="duration">Desired duration</param>
        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag = "", int interval = 2)
        {
            this.UpdateTime(date, duration, isPreparedPensTag, interval);
        }

        /// <summary>
        /// Updates the X and Y values of the Pens with the related History
        /// </summary>
        /// <param name="endDate">Desired End Date</param>
        /// <param name="duration">Time span of the history to be shown in the trend</param>
        public void UpdateTime(DateTime endDate, TimeSpan duration, string isPreparedPensTag = "", int interval = 2)
        {
            // Both fields must be set before loading, because LoadHistoryPlots reads
            // preparedPensTag at its end.
            this.preparedPensTag = isPreparedPensTag;
            this.bucketsNumber = interval;

            this.LoadHistoryPlots(endDate, duration);

            // Subtracting the duration from an end date closer than that to DateTime.MinValue
            // would throw, so limits and cursor are left as they are.
            if (endDate >= DateTime.MinValue + duration)
            {
                this.SetLimitsX(endDate - duration, endDate);

                // The limits are applied first, so the cursor is clamped to the new axis range and
                // stays visible.
                if (this.cursorLine != null)
                {
                    if (this.Trend.Plot.Axes.Bottom.Max < this.cursorLine.X)
                        this.cursorLine.X = this.Trend.Plot.Axes.Bottom.Max;
                    else if (this.Trend.Plot.Axes.Bottom.Min > this.cursorLine.X)
                        this.cursorLine.X = this.Trend.Plot.Axes.Bottom.Min;
                }
            }
        }
#endif

        /// <summary>
        /// Updates the Trend Points Shown
        /// </summary>
        private void LoadHistoryPlots(DateTime endDate, TimeSpan duration)
        {
            if (this.pens != null)
            {
                List<string> tagNames = this.pens.Select(x => x.TagName).ToList();

                if (tagNames.Count > 0 && endDate >= DateTime.MinValue + duration)
                {
                    HistoryItem[] historyItems = null;

                    // History is queried only at runtime. Otherwise historyItems stays null and no
                    // pen is redrawn.
                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        historyItems = HistoryClientHelper.getTagsHistory(tagNames, endDate - duration, endDate, 1, this.GetBucketsNumber());
                    }

                    HistoryClientHelper.Close();

                    HistoryItem[] online;

                    // With no history returned, online points are not merged either, but the chart
                    // is still refreshed below.
                    if (historyItems != null && historyItems.Length != 0)
                    {
                        // Plot changes are serialized with any other code that locks on the same
                        // Trend instance.
                        lock (Trend)
                        {
                            // An exception from any pen stops the loop, so the remaining pens keep
                            // their previous data.
                            try
                            {
                                foreach (Pena pen in this.pens)
                                {
                                    if (pen.ScottPlotSource.SignalXY != null)
                                    {
                                        Trend.Plot.Remove(pen.ScottPlotSource.SignalXY);

                                        pen.ResetScottPlotSource();
                                        // Only the first pen in the list is passed as oldest.
                                        bool oldest = this.pens.First() == pen;

                                        this.ApplyPenAxis(pen, oldest);
                                        var SignalXY = this.CreateSignalXY(pen.ScottPlotSource.xValues, pen.ScottPlotSource.yValues, pen, oldest);
                                        pen.ScottPlotSource.SignalXY = SignalXY;
                                    }

                                    int i;

                                    HistoryItem[] items;
                                    if (historyItems != null)
                                        items = historyItems.Where(x => x.TagName.Equals(pen.Tag)).ToArray();
                                    else
                                        items = new HistoryItem[] { };

                                    pen.CheckScottPlotValuesLength(items.Length);

                                    online = pen.GetOnlinePoints();

                                    // History and online points are merged and sorted by
                                    // timestamp, so x values ascend.
                                    HistoryItem[] final = items.Concat(online).OrderBy(x => x.Timestamp).ToArray();

                                    // A pen with no points at all gets a placeholder point instead
                                    // of empty arrays.
                                    if (final.Length == 0)
                                    {
                                        pen.AddFakePoint();
                                        continue;
                                    }

                                    double[] HistXVal = new double[final.Length];
                                    double[] HistYVal = new double[final.Length];
                                    i = 0;
                                    foreach (var item in final)
                                    {
                                        double value = 0;
                                        // A value that does not parse is skipped, because i only
                                        // advances for stored points. For ["1", "abc", "3"], two
                                        // points are kept.
                                        if (double.TryParse(item.Value, out value))
                                        {
                                            try
                                            {
                                                HistXVal[i] = item.Timestamp.ToOADate();
                                                HistYVal[i] = value;
                                                i++;
                                            }
                                            catch { }
                                        }
                                    }
                                    if (i == 0)
                                    {
                                        pen.AddFakePoint();
                                        continue;
                                    }
                                    Array.Resize(ref HistXVal, i);
                                    Array.Resize(ref HistYVal, i);
                                    pen.AddRealPoints(HistXVal, HistYVal);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            // The refresh runs even when nothing was loaded.
            this.Trend.Refresh();

            if (!string.IsNullOrEmpty(this.preparedPensTag))
            {
                // The extra asynchronous reload runs only when a prepared pens tag was passed to
                // UpdateTime.
                this.RefreshHistoryAsync();
            }
        }

        #region Auxiliar

#if false // repeat of TrendScottPlotObject.5.cs
        /// <summary>
        /// Returns the value of the duration property in Seconds 
        /// </summary>
        /// <returns>double value according to Duration</returns>
        public double GetSecondsDuration()
        {
            // This returns the stored duration field, not the span currently visible on the axis.
            return duration.TotalSeconds;
        }

        /// <summary>
        /// Returns the value of the duration property in TimeSpan 
        /// </summary>
        /// <returns>TimeSpan value according to Duration</returns>
        public TimeSpan GetTimeSpanDuration()
        {
            return duration;
        }

        /// <summary>
        /// Returns the value of the StartDateTime property
        /// </summary>
        /// <returns>DateTime value that represents the StartTime of the Trend</returns>
        public DateTime GetStartDateTime()
        {
            return startDate;
        }

        /// <summary>
        /// Returns the value of the EndDateTime property
        /// </summary>
        /// <returns>DateTime value that represents the EndTime of the Trend</returns>
        public DateTime GetEndDateTime()
        {
            return currentEndDate;
        }
#endif
        #endregion

        #endregion
    }
}
