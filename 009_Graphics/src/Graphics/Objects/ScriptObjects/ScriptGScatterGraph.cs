/*
 * Lets scripts edit the data of a scatter chart held by a GScatterGraph: add or replace points in
 * one series, clear a series, and change line type and thickness. Points are written straight into
 * the ItemsSource of the DataPointSeries at the given index. The collection's element type depends
 * on Config.IsCategoryInteger(): when true, points are double/double pairs passed to
 * Config.InsertNumericValue; otherwise they are string-keyed pairs with int or double values,
 * replaced in place when the key already exists. After inserting, UpdateSeriesMinMaxValues is
 * called. Exceptions in insert and clear are caught and discarded, so any changes already applied
 * stay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Graphics.Objects.ChartObjects;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Adds point editing to the grid chart script object; styling calls go straight to the wrapped
    /// graph.
    /// </summary>
    public class ScriptGScatterGraph : ScriptGridChart, IScatterGraph
    {
        /// <summary>
        /// The same graph handed to the base constructor, kept typed as GScatterGraph for its
        /// scatter-specific config and methods.
        /// </summary>
        private readonly GScatterGraph _gObject = null;
        public ScriptGScatterGraph(GScatterGraph gObject) : base(gObject)
        {
            _gObject = gObject;
        }

        /// <summary>
        /// Adds or replaces a single point in series serieNumber; any failure, such as a bad index
        /// or an unconvertible value, is swallowed.
        /// </summary>
        public void InsertItem(int serieNumber, object x, object y)
        {
            try
            {
                // Numeric category axis: both x and y are numbers and the config decides how the
                // pair is placed.
                if (_gObject.Config.IsCategoryInteger())
                {
                    // The 'as' cast yields null if the series holds another element type; that
                    // null is still passed to InsertNumericValue.
                    var itemSource = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<double, double>>;

                    double dX = Convert.ToDouble(x);
                    double dY = Convert.ToDouble(y);

                    this._gObject.Config.InsertNumericValue(itemSource, dX, dY);
                    this._gObject.UpdateSeriesMinMaxValues();
                    return;
                }

                // Only the collection whose element type matches the series can be non-null, so at
                // most one of these two branches runs below.
                var itemSourceInt = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
                var itemSourceDouble = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;


                String category = x.ToString();

                String strDouble = y.ToString();


                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                {
                    if (strDouble.Contains(','))
                        strDouble = strDouble.Replace(",", ".");
                }
                else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    if (strDouble.Contains('.'))
                        strDouble = strDouble.Replace(".", ",");
                }


                double iValueDouble = Convert.ToDouble(strDouble);
                // The cast truncates toward zero: 3.9 gives 3 and -2.7 gives -2; this value is
                // used only for int-valued series.
                int iValueInt = (int)iValueDouble;

                if (itemSourceInt != null)
                {
                    int i = 0;
                    bool exists = false;
                    // Linear search by category; the first matching key is overwritten, so
                    // repeated inserts for one category keep a single entry holding the latest
                    // value.
                    for (i = 0; i < itemSourceInt.Count; i++)
                    {
                        if (itemSourceInt[i].Key == category)
                        {
                            itemSourceInt[i] = new KeyValuePair<string, int>(category, iValueInt);
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        itemSourceInt.Add(new KeyValuePair<string, int>(category, iValueInt));
                    }
                }
                else if (itemSourceDouble != null)
                {
                    int i = 0;
                    bool exists = false;
                    for (i = 0; i < itemSourceDouble.Count; i++)
                    {
                        if (itemSourceDouble[i].Key == category)
                        {
                            itemSourceDouble[i] = new KeyValuePair<string, double>(category, iValueDouble);
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        itemSourceDouble.Add(new KeyValuePair<string, double>(category, iValueDouble));
                    }
                }

                // Refreshes the stored min/max after the series changed; skipped if an exception
                // was thrown earlier.
                this._gObject.UpdateSeriesMinMaxValues();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Batch form of InsertItem: pairs listX[i] with listY[i] up to the shorter list's length,
        /// so extra items in the longer list are ignored.
        /// </summary>
        public void InsertItems(int serieNumber, List<object> listX, List<object> listY)
        {
            try
            {
                // Only an index at or past the end is filtered here; a negative index reaches the
                // indexer and its exception is caught.
                if (((Chart)this._gObject.Component).Series.Count > serieNumber)
                {
                    if (_gObject.Config.IsCategoryInteger())
                    {

                        var itemSource = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<double, double>>;

                        int iMinCount = Math.Min(listX.Count, listY.Count);

                        for (int i = 0; i < iMinCount; i++)
                        {
                            // Any "." is replaced with the current separator before parsing, e.g.
                            // "2.5" becomes "2,5" under a "," culture; a pair where either value
                            // fails to parse is skipped.
                            if (double.TryParse(listX[i].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out double dX) && double.TryParse(listY[i].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out double dY))
                            {
                                this._gObject.Config.InsertNumericValue(itemSource, dX, dY);
                            }
                        }
                    }
                    else
                    {
                        var itemSourceInt = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
                        var itemSourceDouble = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;

                        int iMinCount = Math.Min(listX.Count, listY.Count);

                        for (int i = 0; i < iMinCount; i++)
                        {
                            string category = listX[i].ToString();
                            string strDouble = listY[i].ToString();

                            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                            {
                                if (strDouble.Contains(','))
                                    strDouble = strDouble.Replace(",", ".");
                            }
                            else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                            {
                                if (strDouble.Contains('.'))
                                    strDouble = strDouble.Replace(".", ",");
                            }


                            // The parse result is not checked; on failure dYvalue is 0, so the
                            // category is still added or updated with the value 0.
                            Double.TryParse(strDouble, out double dYvalue);
                            // Truncated toward zero for int-valued series, as in InsertItem.
                            int iYvalue = (int)dYvalue;


                            if (itemSourceInt != null)
                            {
                                bool exists = false;
                                // Same replace-or-append by category as in InsertItem, run once
                                // per pair, so a category repeated in listX ends with its last
                                // value.
                                for (int j = 0; j < itemSourceInt.Count; j++)
                                {
                                    if (itemSourceInt[j].Key == category)
                                    {
                                        itemSourceInt[j] = new KeyValuePair<string, int>(category, iYvalue);
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists)
                                {
                                    itemSourceInt.Add(new KeyValuePair<string, int>(category, iYvalue));
                                }

                            }
                            else if (itemSourceDouble != null)
                            {
                                bool exists = false;
                                for (int j = 0; j < itemSourceDouble.Count; j++)
                                {
                                    if (itemSourceDouble[j].Key == category)
                                    {
                                        itemSourceDouble[j] = new KeyValuePair<string, double>(category, dYvalue);
                                        exists = true;
                                        break;
                                    }
                                }
                                if (!exists)
                                {
                                    itemSourceDouble.Add(new KeyValuePair<string, double>(category, dYvalue));
                                }
                            }
                        }
                    }

                    // Min/max is recomputed once for the whole batch, not per point.
                    this._gObject.UpdateSeriesMinMaxValues();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Empties series serieNumber; out-of-range indexes above the count do nothing.
        /// </summary>
        public void ClearItems(int serieNumber)
        {
            try
            {
                if (((Chart)this._gObject.Component).Series.Count > serieNumber)
                {
                    if (_gObject.Config.IsCategoryInteger())
                    {
                        // In numeric mode a series whose source is not a double/double collection
                        // gives null here; the Clear call then throws and is caught.
                        var itemSource = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<double, double>>;

                        itemSource.Clear();
                        return;
                    }


                    // Both casts are tried and each non-null collection is cleared.
                    var itemSourceInt = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, int>>;
                    var itemSourceDouble = ((DataPointSeries)((Chart)this._gObject.Component).Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
                    
                    if (itemSourceInt != null)
                    {
                        itemSourceInt.Clear();
                    }
                    if (itemSourceDouble != null)
                    {
                        itemSourceDouble.Clear();
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Forwarded to the graph as is; the meaning of type is decided there.
        /// </summary>
        public void ChangeLineType(int serieNumber, int type)
        {

            this._gObject.ChangeLineType(serieNumber, type);
        }

        public void ChangeSerieThickness(int serieNumber, double thickness)
        {
            this._gObject.ChangeSerieThickness(serieNumber, thickness);
        }

        /// <summary>
        /// Both single-series thickness methods call the same GScatterGraph method with the same
        /// arguments.
        /// </summary>
        public void ChangeSeriesThickness(int serieNumber, double thickness)
        {
            this._gObject.ChangeSerieThickness(serieNumber, thickness);
        }

        /// <summary>
        /// Applies one thickness through the graph's all-series method, which takes no index.
        /// </summary>
        public void ChangeSeriesThickness(double thickness)
        {
            this._gObject.ChangeSeriesThickness(thickness);
        }
    }
}
