/*
 * Lets scripts fill, refill and clear the data series of a scatter chart and change its line
 * style, by working directly on the collection bound as each series' ItemsSource.
 * Config.IsCategoryInteger picks the data shape. When it is true, points are (double, double)
 * pairs handed to Config.InsertNumericValue. Otherwise each point is a string key with an int or
 * double value, and the code replaces the first entry with a matching key or appends a new one.
 * The series number indexes the chart's Series collection, and UpdateSeriesMinMaxValues is called
 * after inserting. The three data methods swallow every exception, so a bad index, value or series
 * type leaves the series partly or wholly unchanged without telling the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.DataVisualization.Charting;
using Graphics.Objects.ChartObjects;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGScatterGraph : ScriptGridChart, IScatterGraph
    {
        /// <summary>
        /// Holds the same object passed to the base constructor, kept under its concrete type so
        /// these methods can reach its Config, Component and UpdateSeriesMinMaxValues.
        /// </summary>
        readonly GScatterGraph _GScatterGraph;

        public ScriptGScatterGraph(GScatterGraph gObject)
        : base(gObject)
        {
            _GScatterGraph = gObject;
        }
        /// <summary>
        /// Sets one point in series serieNumber. Unlike InsertItems and ClearItems, there is no
        /// check against Series.Count. An out-of-range number throws inside the try, and the call
        /// then does nothing.
        /// </summary>
        public void InsertItem(int serieNumber, object x, object y)
        {
            double valueX, valueY;
            string keyValue, valueTempY = string.Empty;
            int valueIntY;
            bool isUpdated = false;
            int i;
            try
            {
                if (_GScatterGraph.Config.IsCategoryInteger() == true)
                {
                    // The as-cast gives null when the series is bound to another collection type,
                    // and that null is passed on to InsertNumericValue as is.
                    System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>> mDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>>;
                    valueX = Convert.ToDouble(x);
                    valueY = Convert.ToDouble(y);
                    _GScatterGraph.Config.InsertNumericValue(mDataPoints, valueX, valueY);
                }
                else
                {
                    // Both casts are tried on the same ItemsSource, and at most one can succeed,
                    // which selects the int or double branch below. If neither matches, no point
                    // is stored, but min/max values are still updated.
                    System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>> mIntDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>>;
                    System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>> mDoubleDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>>;

                    // x serves only as a text key, so the int 3 and the string "3" name the same
                    // point. A null x throws here and is swallowed.
                    keyValue = x.ToString();
                    valueTempY = y.ToString();

                    // Only y is normalised, to the separator the current culture expects. With ','
                    // as the separator, "2.5" becomes "2,5" and parses to 2.5. Cultures with any
                    // other separator leave the text untouched.
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                    {
                        if (valueTempY.Contains(','))
                        {
                            valueTempY = valueTempY.Replace(",", ".");
                        }
                    }
                    else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                    {
                        if (valueTempY.Contains('.'))
                        {
                            valueTempY = valueTempY.Replace(".", ",");
                        }
                    }

                    valueY = Convert.ToDouble(valueTempY);
                    // The cast truncates toward zero, so 2.9 is stored as 2 and -2.9 as -2 in an
                    // int-valued series.
                    valueIntY = (int)valueY;

                    if (mIntDataPoints != null)
                    {
                        isUpdated = false;
                        // This is a linear search for the first entry with the same key. Assigning
                        // by index keeps the point's position and raises a Replace change on the
                        // observable collection, rather than a remove and an add.
                        for (i = 0; i < mIntDataPoints.Count; i++)
                        {
                            KeyValuePair<string, int> item = mIntDataPoints[i];

                            if (item.Key == keyValue)
                            {
                                mIntDataPoints[i] = new KeyValuePair<string, int>(keyValue, valueIntY);
                                isUpdated = true;
                                break;
                            }
                        }

                        // When no key matched, the point is appended at the end, so entries stay
                        // in the order their keys were first inserted.
                        if (!isUpdated)
                        {
                            mIntDataPoints.Add(new KeyValuePair<string, int>(keyValue, valueIntY));
                        }
                    }
                    else if (mDoubleDataPoints != null)
                    {
                        // This is the same update-or-append as the int branch, but it keeps the
                        // full double value of y.
                        isUpdated = false;
                        for (i = 0; i < mDoubleDataPoints.Count; i++)
                        {
                            KeyValuePair<string, double> item = mDoubleDataPoints[i];

                            if (item.Key == keyValue)
                            {
                                mDoubleDataPoints[i] = new KeyValuePair<string, double>(keyValue, valueY);
                                isUpdated = true;
                                break;
                            }
                        }

                        if (!isUpdated)
                        {
                            mDoubleDataPoints.Add(new KeyValuePair<string, double>(keyValue, valueY));
                        }
                    }
                }
                // This runs after either branch, including when neither collection type matched.
                _GScatterGraph.UpdateSeriesMinMaxValues();
            }
            catch
            {
                { }
            }
        }

        /// <summary>
        /// Bulk version of InsertItem. Pairs are taken by index up to the shorter list, so with 5 x
        /// values and 3 y values only the first 3 pairs are used.
        /// </summary>
        public void InsertItems(int serieNumber, List<object> listX, List<object> listY)
        {
            try
            {
                // serieNumber is checked only against the upper bound. A negative value passes,
                // throws at the indexer, and the catch absorbs it.
                if (((Chart)_GScatterGraph.Component).Series.Count > serieNumber)
                {
                    if (_GScatterGraph.Config.IsCategoryInteger() == true)
                    {
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>> mDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>>;

                        int iterations = Math.Min(listX.Count, listY.Count);
                        for (int i = 0; i < iterations; i++)
                        {
                            // Each ',' is replaced by '.' before parsing with the invariant culture,
                            // whatever the current culture's separator is. A pair is skipped when either
                            // value fails TryParse, and the remaining pairs are still inserted.
                            if (double.TryParse(listX[i].ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double tempValueX)
                                && double.TryParse(listY[i].ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double tempValueY))
                            {
                                _GScatterGraph.Config.InsertNumericValue(mDataPoints, tempValueX, tempValueY);
                            }
                        }
                    }
                    else
                    {
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>> mIntDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>>;
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>> mDoubleDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>>;

                        int iterations = Math.Min(listX.Count, listY.Count);
                        int i;

                        // Each pair goes through the same key lookup as InsertItem, so the whole
                        // collection is scanned once per pair, and a later duplicate key in listX
                        // overwrites the value from an earlier one.
                        for (i = 0; i < iterations; i++)
                        {
                            // A null element throws here. The catch then stops the loop, keeping
                            // the pairs already stored and skipping UpdateSeriesMinMaxValues.
                            string keyValue = listX[i].ToString();
                            string valueY = listY[i].ToString();

                            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                            {
                                if (valueY.Contains(','))
                                {
                                    valueY = valueY.Replace(",", ".");
                                }
                            }
                            else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                            {
                                if (valueY.Contains('.'))
                                {
                                    valueY = valueY.Replace(".", ",");
                                }
                            }
                            // Unlike the numeric branch, a failed parse does not skip the pair.
                            // valueDoubleY is left at 0, so the key is stored with value 0. This
                            // TryParse uses the current culture, which matches the separator
                            // switch above.
                            double.TryParse(valueY, out double valueDoubleY);
                            int valueIntY = (int)valueDoubleY;

                            if (mIntDataPoints != null)
                            {
                                bool isUpdated = false;
                                for (int j = 0; j < mIntDataPoints.Count; j++)
                                {
                                    KeyValuePair<string, int> item = mIntDataPoints[j];

                                    if (item.Key == keyValue)
                                    {
                                        mIntDataPoints[j] = new KeyValuePair<string, int>(keyValue, valueIntY);
                                        isUpdated = true;
                                        break;
                                    }
                                }

                                if (!isUpdated)
                                {
                                    mIntDataPoints.Add(new KeyValuePair<string, int>(keyValue, valueIntY));
                                }
                            }
                            else if (mDoubleDataPoints != null)
                            {
                                bool isUpdated = false;
                                for (int j = 0; j < mDoubleDataPoints.Count; j++)
                                {
                                    KeyValuePair<string, double> item = mDoubleDataPoints[j];

                                    if (item.Key == keyValue)
                                    {
                                        mDoubleDataPoints[j] = new KeyValuePair<string, double>(keyValue, valueDoubleY);
                                        isUpdated = true;
                                        break;
                                    }
                                }

                                if (!isUpdated)
                                {
                                    mDoubleDataPoints.Add(new KeyValuePair<string, double>(keyValue, valueDoubleY));
                                }
                            }
                        }
                    }
                    // This runs once after the whole batch rather than once per pair.
                    _GScatterGraph.UpdateSeriesMinMaxValues();
                }
            }
            catch
            {
                { }
            }
        }
        /// <summary>
        /// Empties the bound collection of one series in place, so the series stays bound to the
        /// same collection object. Series min/max values are not recomputed here, unlike after an
        /// insert.
        /// </summary>
        public void ClearItems(int serieNumber)
        {
            try
            {
                if (((Chart)_GScatterGraph.Component).Series.Count > serieNumber)
                {
                    if (_GScatterGraph.Config.IsCategoryInteger() == true)
                    {
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>> mDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<double, double>>;

                        if (mDataPoints != null)
                        {
                            mDataPoints.Clear();
                        }
                    }
                    else
                    {
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>> mIntDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>>;
                        System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>> mDoubleDataPoints = ((DataPointSeries)((Chart)_GScatterGraph.Component).Series[serieNumber]).ItemsSource as System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, double>>;

                        // As in the insert methods, the int-valued collection is checked first. A
                        // collection of any other element type is left as it is.
                        if (mIntDataPoints != null)
                        {
                            mIntDataPoints.Clear();
                        }
                        else if (mDoubleDataPoints != null)
                        {
                            mDoubleDataPoints.Clear();
                        }
                    }
                }
            }
            catch
            {
                { }
            }
        }
        /// <summary>
        /// These style methods forward to the wrapped graph unchanged. They have no try/catch, so
        /// any exception reaches the script caller.
        /// </summary>
        public void ChangeLineType(int serieNumber, int type)
        {
            _GScatterGraph.ChangeLineType(serieNumber, type);
        }
        public void ChangeSerieThickness(int serieNumber, double thickness)
        {
            _GScatterGraph.ChangeSerieThickness(serieNumber, thickness);
        }
        /// <summary>
        /// This makes the same call as ChangeSerieThickness, so both names act on the one series
        /// given.
        /// </summary>
        public void ChangeSeriesThickness(int serieNumber, double thickness)
        {
            _GScatterGraph.ChangeSerieThickness(serieNumber, thickness);
        }
        /// <summary>
        /// This overload takes no series number and forwards to the graph's ChangeSeriesThickness.
        /// </summary>
        public void ChangeSeriesThickness(double thickness)
        {
            _GScatterGraph.ChangeSeriesThickness(thickness);
        }
    }
}
