/*
 * Handles events sent to the scatter graph and applies them to the chart's series. Event id 1
 * resets the chart. Otherwise ev.Info is an object array whose second element chooses the path: a
 * nested dictionary (series → point → changed property names) with a tag value updates a batch of
 * points. The name "Category_Dynamic" rebuilds the series. A vector-index name with a
 * ChartVectorIndexItem updates one point or legend entry. Points go to numeric pairs when
 * categories are integers, or to labelled pairs otherwise, and min/max values are recomputed after
 * value updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using Kernel.Tag;
using Newtonsoft.Json;

using Editors.PropertyObjects;
using Editors;

using ConfigSuite.AttributeHelper;
using System.Windows.Media.Animation;
using ConfigSuite;
using System.Drawing.Printing;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        #region Metodi pubblici

        public override void ProcessEvent(IEvent ev)
        {
            // Event id 1 clears every series, drops the cached dataPointSeries and marks the graph
            // registered, then stops without touching any point.
            if (ev.Id == 1)
            {
                _chart.Series.Clear();
                dataPointSeries = null;
                isRegistered = true;
                return;
            }

            // Dynamic colours are refreshed for every other event, even one that the subscription
            // check below then ignores.
            UpdateDynamicColors();
            if (ev == null || !base.IsSubscribed)
                return;

            var info = ev.Info as object[];
            if (info == null)
                return;

            // The first element is discarded, but the cast still requires it to be a string or
            // null.
            _ = (string)info[0];
            object kind = info[1];

            // Get function response with all values.
            Dictionary<int, Dictionary<int, List<string>>> values = kind as Dictionary<int, Dictionary<int, List<string>>>;
            // Chooses the storage for the rest of the method: numeric KeyValuePair<double,double>
            // items when true, string-labelled items when false.
            var integercat = Config.IsCategoryInteger();
            if (values != null)
            {
                ITagProperty value = info[2] as ITagProperty;
                foreach (var serie in values)
                {
                    Int32 serieIndex = serie.Key;
                    if (serie.Value.Count <= 0)
                        continue;

                    // The chart is either the component itself or the content of its
                    // ContentControl; a series key at or beyond the chart's series count is
                    // skipped, so with 2 series the key 2 is ignored.
                    Chart graph = _component is Chart ? (Chart)_component : (Chart)((ContentControl)_component).Content;
                    if (graph.Series.Count <= serieIndex)
                        continue;

                    foreach (var tag in serie.Value)
                    {
                        Int32 pointIndex = tag.Key;

                        foreach (string property in tag.Value)
                        {
                            // Both collections are fetched for each property, but only the one
                            // matching integercat is used.
                            ObservableCollection<KeyValuePair<string, double>> labels = GetLabelSeriesItems(integercat, serieIndex);
                            ObservableCollection<KeyValuePair<Double, Double>> destination = GetNumericSeriesItems(integercat, serieIndex);

                            // "Category" changes a point's key and keeps its current value, while
                            // "Values" changes the value and keeps the key; for a point (5, 12), a
                            // category update passes 12 along as the value to keep.
                            if (property == "Category")
                            {
                                if (integercat)
                                {
                                    if (destination.Count > pointIndex)
                                        UpdateNumericPoint(value, serieIndex, pointIndex, destination, destination[pointIndex].Value);
                                }
                                else if (labels.Count > pointIndex)
                                    UpdateLabelPoint(value, serieIndex, pointIndex, labels, labels[pointIndex].Value);
                            }
                            else if (property == "Values")
                            {
                                if (integercat)
                                {
                                    if (destination.Count > pointIndex)
                                        UpdateLinePoint(value, serieIndex, pointIndex, destination, destination[pointIndex].Key);
                                }
                                else if (labels.Count > pointIndex)
                                    UpdateLineLabelPoint(value, serieIndex, pointIndex, labels, labels[pointIndex].Key);
                            }
                            else if (property == "Legend")
                            {
                                UpdateLegendItem(value, serieIndex, pointIndex);
                            }
                        }
                    }
                }
                // Min/max values are recomputed once, after the whole batch has been applied.
                UpdateSeriesMinMaxValues();
                return;
            }

            string kindName = kind.ToString();
            if (kindName == "Category_Dynamic")
            {
                // Subscriptions are turned off while the series are rebuilt, then turned back on
                // and the graph is marked registered.
                Config.Subscribe(engine, false, this);
                UpdateSeries();
                Config.Subscribe(engine, true, this);
                isRegistered = true;
                return;
            }

            if (kindName != "Vector_Index_Values" && kindName != "Vector_Index_Category" && kindName != "Vector_Index_Legend")
                return;

            // Recover serie and point from info.
            var runtimeItem = info[2] as ChartVectorIndexItem;
            if (runtimeItem == null)
                return;
            String TagName = runtimeItem.TagName;

            // Resolves placeholders that run from an '@' up to, but not including, the next ']'.
            // The search starts at index 1, so an '@' at position 0 is never resolved. For
            // "Tank[@Idx]" the placeholder is "@Idx"; if its tag reads "3", the name becomes
            // "Tank[3]". The loop stops when no '@' is left, no ']' follows or a placeholder has
            // no tag.
            int start = TagName.IndexOf('@', 1);
            while (start > 0)
            {
                int end = TagName.IndexOf(']', start);
                if (end < 0)
                    break;

                string placeholder = TagName.Substring(start, end - start);
                ITagProperty placeholderValue = getTagValue(placeholder);
                if (placeholderValue == null)
                    break;

                TagName = TagName.Replace(placeholder, placeholderValue.ValueString);
                start = TagName.IndexOf('@', 1);
            }

            Int32 serieNumber = runtimeItem.SerieNumber;
            Int32 index = runtimeItem.Index;

            ITagProperty tagValue = getTagValue(TagName);
            if (tagValue == null)
                return;

            // The runtime item is subscribed under the resolved name, not the name that still
            // holds placeholders.
            subscribeRuntimeItem(tagValue, TagName, runtimeItem);

            if (kindName == "Vector_Index_Legend")
            {
                UpdateLegendItem(tagValue, serieNumber, index);
                return;
            }

            if (kindName == "Vector_Index_Category")
            {
                // A category change writes the same point index into every configured series;
                // negative or out-of-range indexes are skipped for each series.
                for (int i = 0; i < Config.Series.Count; i++)
                {
                    if (integercat)
                    {
                        ObservableCollection<KeyValuePair<Double, Double>> destination = GetNumericSeriesItems(integercat, i);
                        if (index >= 0 && destination.Count > index)
                            UpdateNumericPoint(tagValue, i, index, destination, destination[index].Value);
                    }
                    else
                    {
                        ObservableCollection<KeyValuePair<string, double>> destination = GetLabelSeriesItems(integercat, i);
                        if (index >= 0 && destination.Count > index)
                            UpdateLabelPoint(tagValue, i, index, destination, destination[index].Value);
                    }
                }
                return;
            }

            // Only the "Vector_Index_Values" path reaches this point, and it is the only
            // vector-index path that recomputes min/max afterwards.
            if (serieNumber < 0 || serieNumber >= Config.Series.Count)
                return;
            ObservableCollection<KeyValuePair<string, double>> labelItems = GetLabelSeriesItems(integercat, serieNumber);
            ObservableCollection<KeyValuePair<Double, Double>> numericItems = GetNumericSeriesItems(integercat, serieNumber);
            if (integercat)
            {
                if (index >= 0 && numericItems.Count > index)
                    UpdateLinePoint(tagValue, serieNumber, index, numericItems, numericItems[index].Key);
            }
            else if (index >= 0 && labelItems.Count > index)
                UpdateLineLabelPoint(tagValue, serieNumber, index, labelItems, labelItems[index].Key);

            UpdateSeriesMinMaxValues();
        }
        #endregion
    }
}
