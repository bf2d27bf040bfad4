// Stands in for DynamicDataDisplay (the vendor's fork): the data source of a trend pen, its timed points
// (live and history) plus the virtual points that carry the line to the edges of the time window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class ObservableTimeWindowedDatePointDataSource : ObservableDataSource<ITimedDataPoint>
    {
        private volatile bool addingHistory;

        /// <summary>
        /// A source for the window of the given length that ends at the given date.
        /// </summary>
        public ObservableTimeWindowedDatePointDataSource(TimeSpan duration, DateTime date)
        {
            Duration = duration;
            Date = date;
        }

        public TimeSpan Duration { get; }

        public DateTime Date { get; }

        /// <summary>
        /// False while history points are being added.
        /// </summary>
        public bool CanHandleMouseAction
        {
            get { return !addingHistory; }
        }

        /// <summary>
        /// Adds history points (older values fetched for the window) to the live ones.
        /// </summary>
        public void AddHistory(List<ITimedDataPoint> points)
        {
            addingHistory = true;
            try
            {
                foreach (ITimedDataPoint point in points.OrderBy(p => p.Timestamp))
                    Collection.Add(point);
            }
            finally
            {
                addingHistory = false;
            }
        }

        /// <summary>
        /// Replaces the virtual points by one at the start of the window and, when given, one at its end;
        /// they take the value of the nearest real point.
        /// </summary>
        public void InitializeVirtualPoints(DateTime start, DateTime? end = null)
        {
            foreach (VirtualDatePoint point in Collection.OfType<VirtualDatePoint>().ToList())
                Collection.Remove(point);
            Collection.Add(new VirtualDatePoint { Timestamp = start });
            if (end.HasValue)
                Collection.Add(new VirtualDatePoint { Timestamp = end.Value });
            UpdateVirtualPoints();
        }

        /// <summary>
        /// Gives the virtual points the values of the real points nearest to them (on the dispatcher's
        /// thread, which owns the collection's views).
        /// </summary>
        public void UpdateFirstVirtualPoint(Dispatcher dispatcher)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
                UpdateVirtualPoints();
            else
                dispatcher.BeginInvoke(new Action(UpdateVirtualPoints));
        }

        private void UpdateVirtualPoints()
        {
            List<ITimedDataPoint> real = Collection.Where(p => !(p is VirtualDatePoint)).OrderBy(p => p.Timestamp).ToList();
            if (real.Count == 0)
                return;
            foreach (VirtualDatePoint point in Collection.OfType<VirtualDatePoint>().ToList())
            {
                ITimedDataPoint nearest = point.Timestamp <= real[0].Timestamp ? real[0]
                    : real.LastOrDefault(p => p.Timestamp <= point.Timestamp) ?? real[real.Count - 1];
                if (!point.Value.Equals(nearest.Value))
                {
                    // Replaced, not changed in place, so the collection tells its graph.
                    int index = Collection.IndexOf(point);
                    Collection[index] = new VirtualDatePoint { Timestamp = point.Timestamp, Value = nearest.Value };
                }
            }
        }
    }
}
