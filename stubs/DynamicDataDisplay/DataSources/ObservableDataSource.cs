// Stands in for DynamicDataDisplay (the vendor's fork): a data source over an observable collection. The
// mappings turn an item into its place on the chart (x, y); a line graph draws the mapped items.
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class ObservableDataSource<T>
    {
        private Func<T, Point> xyMapping;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public ObservableDataSource()
        {
            Collection = new ObservableCollection<T>();
        }

        public ObservableCollection<T> Collection { get; }

        public void SetXYMapping(Func<T, Point> mapping)
        {
            xyMapping = mapping;
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
        }

        /// <summary>
        /// The items' places, in x order (a copy taken now). Without mappings no item has a place.
        /// </summary>
        internal List<Point> GetPoints()
        {
            T[] items = new T[Collection.Count];
            Collection.CopyTo(items, 0);
            List<Point> points = new List<Point>(items.Length);
            foreach (T item in items)
            {
                if (item == null)
                    continue;
                if (xyMapping != null)
                    points.Add(xyMapping(item));
                else if (xMapping != null && yMapping != null)
                    points.Add(new Point(xMapping(item), yMapping(item)));
            }
            points.Sort((a, b) => a.X.CompareTo(b.X));
            return points;
        }
    }
}
