using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.AppClient;
using Kernel.History;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Expression = System.CodeDom.CodeExpression;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GTrend.6.2.cs
        /// <summary>
        /// Returns NaN for an empty name, for a tag no pen shows, or for a pen without a cursor
        /// value.
        /// </summary>
        public double GetCursorValue(string tagName)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return double.NaN;
            }
            IPena pena = this.suiteTrend.trendObject.Penas.FirstOrDefault(p => !string.IsNullOrEmpty(tagName) ? p.Tag == tagName : true);
            if (pena != null)
            {
                var value = pena.CursorValue;
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return double.NaN;
        }

        private void RefreshPenHistory(DateTime begin, DateTime end, bool fromStart)
        {
            // The fetch runs while holding the Penas lock, so ClearPenData and
            // GetOnlineHistoryValues, which lock the same collection, wait for the history request
            // to finish.
            lock (this.suiteTrend.trendObject.Penas)
            {
                try
                {
                    var tags = new List<string>();
                    foreach (Pena pena in this.suiteTrend.trendObject.Penas)
                    {
                        // Tags starting with '#' are left out of the history request, but
                        // FetchTagHistory still passes every pen its share of the results, which
                        // for these pens is an empty array.
                        if (pena.Tag.StartsWith('#')) continue;
                        tags.Add(pena.Tag);
                    }
                    this.FetchTagHistory(tags, begin, end, this.suiteTrend.trendObject.Interval);
                    // A failing fetch is caught below, so LastHistoryEndDate and needUpdatePens
                    // change only after a successful fetch.
                    this.suiteTrend.trendObject.LastHistoryEndDate = end;
                    this.suiteTrend.trendObject.needUpdatePens = true;
                }
                catch (Exception ex)
                {

                    return;
                }
            }
        }
#endif

#if false // repeat of GTrend.6.2.cs (LoadPenHistory)
        private void FetchTagHistory(List<string> names, DateTime begin, DateTime end, long interval)
        {
            var items = HistoryClientHelper.getTagsHistory(names, begin, end, interval, 0d);
            HistoryClientHelper.Close();
            if (items != null)
            {
                foreach (Pena pen in this.suiteTrend.trendObject.Penas)
                {
                    var currItems = items.Where(item => item.TagName == pen.Tag).ToArray();
                    pen.AddHistory(currItems, interval, this.suiteTrend.trendObject.Dispatcher);
                }
            }
            if (!string.IsNullOrEmpty(legendText))
            {
                LoadPreviewAsync();
            }
        }
#endif

        private void ClearPenData()
        {
            lock (this.suiteTrend.trendObject.Penas)
            {
                foreach (Pena pen in this.suiteTrend.trendObject.Penas)
                {
                    pen.Source.Collection.Clear();
                }
            }
        }

        public void GetOnlineHistoryValues(DateTime start, DateTime end)
        {
            lock (this.suiteTrend.trendObject.Penas)
            {
                foreach (Pena pena in this.suiteTrend.trendObject.Penas)
                {
                    // Unlike the history path, online values are requested for every pen,
                    // including those with '#' tags.
                    List<ITimedDataPoint> points = this.suiteTrend.GetTagOnlineValues(pena.Tag, start, end);
                    pena.SetPoints(points, this.suiteTrend.trendObject.Interval, this.suiteTrend.trendObject.Dispatcher);
                }
            }
        }

        private void ScheduleHistoryUpdate(DateTime windowStart, DateTime windowEnd)
        {
            if (windowStart == windowEnd)
            {
                return;
            }
            // The flag is read when the refresh is queued, not when it runs, so clearing
            // CanUpdateHistory afterwards does not stop a refresh that is already queued.
            bool canUpdate = this.suiteTrend.trendObject.CanUpdateHistory;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
               {
                   if (!canUpdate) return;
                   try
                   {
                       this.RefreshPenHistory(windowStart, windowEnd, false);
                   }
                   catch (Exception ex)
                   {
                   }
               }));
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The preview is built at most once, only in the editor and only while the chart is
            // unsubscribed.
            if (this.IsSubscribed || this.isReady) return;
            if (RuntimeConfiguration.Program.IsRuntime) return;
            this.UpdatePreview();
            this.isReady = true;
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsSubscribed)
            {
                return;
            }
            e.Handled = true;
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Unsubscribed charts consume every wheel event, whatever the timing check below
            // decides.
            if (!this.IsSubscribed)
            {
                e.Handled = true;
            }
            if (this.suiteTrend != null)
            {
                // For two seconds after lastMouseActionTime the wheel is always consumed. After
                // that it passes through only when CanHandleMouseAction is set.
                if (!(this.lastMouseActionTime.AddSeconds(2) > DateTime.Now))
                {
                    if (this.suiteTrend.trendObject.CanHandleMouseAction)
                    {
                        return;
                    }
                }
                e.Handled = true;
            }
        }
    }
}
