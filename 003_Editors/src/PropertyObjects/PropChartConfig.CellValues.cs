/*
 * Resolves chart cell contents from tags and records which tags and cells must be kept live, plus
 * a few chart helpers. GetCellValue registers a tag in m_dTagsToSubscribe, notes in
 * subscribedChartValues which column kinds read it at a given row and column, and returns the
 * tag's current value shaped for that kind. ReplaceIndexTags rewrites text by replacing tag-valued
 * indexes (those containing "@") with the indexed tag's current value. It resolves nested indexes
 * first and adds each resolved tag to the same subscription map. Clone builds an instance of the
 * runtime type and copies the chart settings into it, cloning the property objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WPFHelpers;
using WPFHelpers.Collections;
using Kernel.Helpers;
using Kernel;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WPFHelpers.Converters;
using ConfigSuite.Internationalization;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        /// <summary>
        /// With no tag, the caller's value passes through and nothing is registered. Otherwise the
        /// call records that cell (tagName, row, column) reads this tag under columnType, so
        /// repeated calls for one cell only add new column kinds. For example, tag "T1" at row 2,
        /// column 0 as a values column leaves subscribedChartValues["T1"][2][0] holding the values
        /// kind and returns T1's ValueReal.
        /// </summary>
        private object GetCellValue(int row, int column, object value, string tagName, ITagProperty tag, string columnType, int precision)
        {
            if (tag == null)
            {
                return value;
            }

            // Only the first tag object seen for a name is kept; later calls with the same name do
            // not replace it.
            if (!m_dTagsToSubscribe.ContainsKey(tagName))
            {
                m_dTagsToSubscribe.Add(tagName, tag);
            }

            // The three nested levels are created on demand so the indexer chain that follows
            // cannot throw KeyNotFoundException.
            if (!subscribedChartValues.ContainsKey(tagName))
            {
                subscribedChartValues.Add(tagName, new Dictionary<int, Dictionary<int, List<string>>>());
            }

            if (!subscribedChartValues[tagName].ContainsKey(row))
            {
                subscribedChartValues[tagName].Add(row, new Dictionary<int, List<string>>());
            }

            if (!subscribedChartValues[tagName][row].ContainsKey(column))
            {
                subscribedChartValues[tagName][row].Add(column, new List<string>());
            }

            List<string> columnTypes = subscribedChartValues[tagName][row][column];
            object converted;

            // Category cells yield text. Non-float tags return their string value, and float tags
            // are formatted to the requested precision.
            if (columnType == COLUMN_CATEGORY_TYPE)
            {
                if (!columnTypes.Contains(COLUMN_CATEGORY_TYPE))
                {
                    columnTypes.Add(COLUMN_CATEGORY_TYPE);
                }

                if (tag.Type != EnumTagType.Float)
                {
                    return tag.ValueString;
                }

                // The converter receives precision as its parameter and formats with the current
                // thread's culture. A null result falls back to the caller's original value.
                converted = new ExponentialToDoubleConverter().Convert(tag.ValueReal, typeof(double), precision, Thread.CurrentThread.CurrentCulture);
                if (converted == null)
                {
                    return value;
                }
                return converted.ToString();
            }

            // Values cells return the raw number from ValueReal, so precision and tag type play no
            // part here.
            if (columnType == COLUMN_VALUES_TYPE)
            {
                if (!columnTypes.Contains(COLUMN_VALUES_TYPE))
                {
                    columnTypes.Add(COLUMN_VALUES_TYPE);
                }
                return tag.ValueReal;
            }

            // Dynamic category cells are handled exactly like values cells and return the raw
            // ValueReal.
            if (columnType == COLUMN_CATEGORY_DYNAMIC_TYPE)
            {
                if (!columnTypes.Contains(COLUMN_CATEGORY_DYNAMIC_TYPE))
                {
                    columnTypes.Add(COLUMN_CATEGORY_DYNAMIC_TYPE);
                }
                return tag.ValueReal;
            }

            // Any columnType not matched above is treated as a legend column. Its formatting
            // matches the category branch, including keeping the original value when conversion
            // yields null.
            if (!columnTypes.Contains(COLUMN_LEGEND_TYPE))
            {
                columnTypes.Add(COLUMN_LEGEND_TYPE);
            }

            if (tag.Type != EnumTagType.Float)
            {
                return tag.ValueString;
            }

            converted = new ExponentialToDoubleConverter().Convert(tag.ValueReal, typeof(double), precision, Thread.CurrentThread.CurrentCulture);
            if (converted != null)
            {
                value = converted.ToString();
            }
            return value;
        }

        /// <summary>
        /// text is rewritten in place through ref. Entries without "@" are literal indexes and are
        /// skipped.
        /// </summary>
        private void ReplaceIndexTags(ref string text, string[] indexes)
        {
            for (int i = 0; i < indexes.Length; i++)
            {
                string indexName = indexes[i];
                string innerName = indexName;
                if (!indexName.Contains("@"))
                {
                    continue;
                }

                // With tags allowed inside indexes, an expression the enumerator cannot produce
                // leaves that index untouched.
                VectorTagEnumerator vectorEnumerator = new VectorTagEnumerator(indexName, null);
                vectorEnumerator.AllowTagInIndex = true;
                if (!vectorEnumerator.MoveNext())
                {
                    vectorEnumerator.Dispose();
                    continue;
                }

                GeneralTagEnumerator generalEnumerator = new GeneralTagEnumerator(indexName, null);
                // The manager owning the found tag is later used to look up the index tag by name.
                TagManager tagManager = ((ITypeString)(object)generalEnumerator.FindTag(vectorEnumerator.Current)).GetParent();

                if (vectorEnumerator.Current.IsValid)
                {
                    // Nested indexes are resolved first by recursing on innerName, so that by
                    // lookup time it names a single tag. For example, "@Idx[@J]" becomes "@Idx[2]"
                    // when J holds 2.
                    if (vectorEnumerator.Current.Indexes.Length != 0)
                    {
                        ReplaceIndexTags(ref innerName, vectorEnumerator.Current.Indexes);
                    }

                    if (vectorEnumerator.Current.Member != null && vectorEnumerator.Current.Member.Indexes.Length != 0)
                    {
                        ReplaceIndexTags(ref innerName, vectorEnumerator.Current.Member.Indexes);
                    }

                    // The "@" marker is stripped because the manager looks tags up by bare name.
                    if (innerName.StartsWith("@"))
                    {
                        innerName = innerName.Substring(1);
                    }

                    ITag tag = tagManager.GetTag(innerName, false);
                    if (tag == null)
                    {
                        // An index tag the manager cannot find leaves text unchanged for this
                        // entry.
                        continue;
                    }

                    // The name is normalised with TagKey.FormatTagName so it uses the same key
                    // form as the rest of the subscription map.
                    string key = TagKey.FormatTagName(tag.Name.ValueString);
                    if (!m_dTagsToSubscribe.ContainsKey(key))
                    {
                        m_dTagsToSubscribe.Add(key, tag.Value);
                    }

                    // Only the first occurrence is replaced. For example, text "Vec[@I]" with
                    // index "@I" and I = 3 becomes "Vec[3]".
                    int position = text.IndexOf(indexName);
                    if (position >= 0)
                    {
                        text = text.Remove(position, indexName.Length);
                        text = text.Insert(position, tag.Value.Value.ToString());
                    }
                }

                generalEnumerator.Dispose();
                vectorEnumerator.Dispose();
            }
        }

        /// <summary>
        /// In this class the method always returns null and ignores both arguments; it is virtual
        /// so subclasses can supply the lookup.
        /// </summary>
        public virtual string GetScreenTag(string sTemp, bool needHookEvent)
        {
            return null;
        }

        /// <summary>
        /// Picks the caption from the chart-type combo index. Index 3 gives the Y-axis label unless
        /// the subtype index is 1, which gives X. Index 1 gives an empty string, and any other
        /// index gives X.
        /// </summary>
        public string AxisName
        {
            get
            {
                if (_chartType.SelectedIndex == 3)
                {
                    if (getSubTypeIndex() != 1)
                    {
                        return ConfigSuite.Internationalization.StringTable.ChartConfig_AxisY;
                    }
                    return ConfigSuite.Internationalization.StringTable.ChartConfig_AxisX;
                }

                if (_chartType.SelectedIndex == 1)
                {
                    return string.Empty;
                }

                return ConfigSuite.Internationalization.StringTable.ChartConfig_AxisX;
            }
        }


        /// <summary>
        /// Appends the point as an (X, Y) pair at the end of the collection, so callers control the
        /// order of points.
        /// </summary>
        public void InsertNumericValue(ObservableCollection<KeyValuePair<double, double>> itemsSource, double dX, double dY)
        {
            KeyValuePair<double, double> val = new KeyValuePair<double, double>(dX, dY);
            itemsSource.Add(val);
        }

        /// <summary>
        /// Activator.CreateInstance(GetType()) makes the copy the same runtime type as the source,
        /// which needs a public parameterless constructor. The property objects and collections are
        /// cloned so that editing the copy does not change the source.
        /// </summary>
        public virtual object Clone()
        {
            object val;
            PropChartConfig propChartConfig;
            PHIObservableCollectionWpf<ChartValue> categories;
            PropCombo chartType;
            PropBool showMarkers;
            PropBool historicalData;
            PropEditInt initialPointsCount;
            PHIObservableCollectionWpf<Serie> series;
            int seriesIndex;
            Visibility showChartType;
            string strCategories;
            string error;
            PropBool showGridBorder;
            PropBool showVerticalLines;
            PropBool showHorizontalLines;
            PropBrush axisColor;
            PropBrush backgroundColor;
            PropBrush plotAreaColor;
            PropBrush titleColor;
            PropBrush legendColor;
            PropEditDateTime historicalDataDates;
            val = Activator.CreateInstance(GetType());
            propChartConfig = ((val as PropChartConfig));
            categories = this.Categories.Clone() as PHIObservableCollectionWpf<ChartValue>;
            propChartConfig.Categories = categories;
            chartType = (ChartType.Clone() as PropCombo);
            propChartConfig.ChartType = chartType;
            showMarkers = (this.showMarkers.Clone() as PropBool);
            propChartConfig.ShowMarkers = showMarkers;
            historicalData = (HistoricalData.Clone() as PropBool);
            propChartConfig.HistoricalData = historicalData;
            initialPointsCount = (InitialPointsCount.Clone() as PropEditInt);
            propChartConfig.InitialPointsCount = initialPointsCount;
            series = (Series.Clone() as PHIObservableCollectionWpf<Serie>);
            propChartConfig.Series = series;
            // SeriesIndex, ShowChartType and Error are value or string assignments, so they are
            // copied directly without cloning.
            seriesIndex = SeriesIndex;
            propChartConfig.SeriesIndex = seriesIndex;
            showChartType = ShowChartType;
            propChartConfig.ShowChartType = showChartType;
            // string.Clone returns the same instance, which is harmless because strings are
            // immutable.
            strCategories = (StrCategories.Clone() as string);
            propChartConfig.StrCategories = strCategories;
            error = Error;
            propChartConfig.Error = error;
            showGridBorder = (m_bShowGridBorder.Clone() as PropBool);
            propChartConfig.ShowGridBorder = showGridBorder;
            showVerticalLines = (m_bShowVerticalLines.Clone() as PropBool);
            propChartConfig.ShowVerticalLines = showVerticalLines;
            showHorizontalLines = (m_bShowHorizontalLines.Clone() as PropBool);
            propChartConfig.ShowHorizontalLines = showHorizontalLines;
            axisColor = (this.axisColor.Clone() as PropBrush);
            propChartConfig.AxisColor = axisColor;
            backgroundColor = (this.backgroundColor.Clone() as PropBrush);
            propChartConfig.BackgroundColor = backgroundColor;
            plotAreaColor = (this.plotAreaColor.Clone() as PropBrush);
            propChartConfig.PlotAreaColor = plotAreaColor;
            titleColor = (this.titleColor.Clone() as PropBrush);
            propChartConfig.TitleColor = titleColor;
            legendColor = (this.legendColor.Clone() as PropBrush);
            propChartConfig.LegendColor = legendColor;
            historicalDataDates = (_historicalDataDates.Clone() as PropEditDateTime);
            propChartConfig.HistoricalDataDates = historicalDataDates;
            return val;
        }
    }
}
