/*
 * Handles runtime events for a bar chart by updating its series, points and legend, then rescaling
 * the axes. A start event (Id 1) clears the chart's series, flags a reload and rescales. Other
 * events first refresh dynamic colors and are ignored unless the graph is subscribed. Their Info
 * array carries either a batch map of series and points with changed property names, a
 * dynamic-category notice that rebuilds all series, or a single vector-index item whose tag name
 * is resolved before that one point or legend entry is updated.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Tag;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects
{
    [DataContract(
        Name = "GBarGraph",
        Namespace = "Graphics.Objects.ChartObjects"
        )]
	[AttributeDisplayName("DisplayName_GBarGraph")]
	public partial class GBarGraph : GAbstractGraph
    {
        public override void ProcessEvent(IEvent ev)
        {
            // run time start
            if (ev.Id == 1)
            {
                // Clearing the series and nulling dataSeries, together with reloadPending, leaves
                // the chart to be rebuilt from scratch rather than reusing earlier data.
                _chart.Series.Clear();
                dataSeries = null;
                reloadPending = true;
                // Subtype index 0 rescales the axes through ScaleChartAxes, and any other subtype
                // only updates the axis ranges; every update path below ends with the same choice.
                if (Config.SubType.SelectedIndex == 0)
                    ScaleChartAxes();
                else
                    UpdateAxisRanges();
                return;
            }

            UpdateDynamicColors();
            if (!IsSubscribed) return;

            // Info must be an object array; element 1 holds either a batch map or a property-name
            // string, and element 2 holds the changed tag or a vector-index item.
            object[] info = ev.Info as object[];
            if (info == null) return;
            _ = (string)info[0];
            object property = info[1];
            Dictionary<int, Dictionary<int, List<string>>> items = property as Dictionary<int, Dictionary<int, List<string>>>;

            Chart chart;
            // The component is either the Chart itself or a ContentControl that wraps it.
            if (_component is Chart)
            {
                chart = (Chart)_component;
            }
            else
            {
                chart = (Chart)((ContentControl)_component).Content;
            }

            // The batch map is keyed by series index, then point index, and lists the property
            // names that changed for that point.
            if (items != null)
            {
                ITagProperty changedTag = info[2] as ITagProperty;
                foreach (KeyValuePair<int, Dictionary<int, List<string>>> serieEntry in items)
                {
                    int serieIndex = serieEntry.Key;
                    // Empty entries and series indices outside the chart's current series are
                    // skipped rather than raising an error.
                    if (serieEntry.Value.Count <= 0 || serieIndex < 0 || serieIndex >= chart.Series.Count)
                        continue;
                    // A series' ItemsSource has one of two shapes, and each `as` cast yields null
                    // for the other, so only one of these is used per series.
                    ObservableCollection<KeyValuePair<string, double>> seriePoints = ((DataPointSeries)chart.Series[serieIndex]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
                    List<KeyValuePair<object, object>> seriePairs = ((DataPointSeries)chart.Series[serieIndex]).ItemsSource as List<KeyValuePair<object, object>>;
                    foreach (KeyValuePair<int, List<string>> pointEntry in serieEntry.Value)
                    {
                        int pointIndex = pointEntry.Key;
                        foreach (string propertyName in pointEntry.Value)
                        {
                            // For a "Category" entry the point's current numeric value is passed
                            // to UpdatePointValue, and for "Values" its current key goes to
                            // UpdatePointCategory.
                            if (propertyName == "Category")
                            {
                                if (seriePoints != null && pointIndex < seriePoints.Count)
                                {
                                    UpdatePointValue(changedTag, serieIndex, pointIndex, seriePoints[pointIndex].Value);
                                }
                                else if (seriePairs != null && pointIndex < seriePairs.Count)
                                {
                                    double pointValue;
                                    // Pair values are stored as objects, so they are parsed as
                                    // text; a value that does not parse as a double leaves that
                                    // point unchanged.
                                    if (double.TryParse(seriePairs[pointIndex].Value.ToString(), out pointValue))
                                        UpdatePointValue(changedTag, serieIndex, pointIndex, pointValue);
                                }
                            }
                            else if (propertyName == "Values")
                            {
                                if (seriePoints != null && pointIndex < seriePoints.Count)
                                {
                                    UpdatePointCategory(changedTag, serieIndex, pointIndex, seriePoints[pointIndex].Key.ToString());
                                }
                                else if (seriePairs != null && pointIndex < seriePairs.Count)
                                {
                                    UpdatePointCategory(changedTag, serieIndex, pointIndex, seriePairs[pointIndex].Key.ToString());
                                }
                            }
                            else if (propertyName == "Legend")
                            {
                                UpdateLegendItem(changedTag, serieIndex, pointIndex);
                            }
                        }
                    }
                }
                // Axes are rescaled once, after the whole batch has been applied.
                if (Config.SubType.SelectedIndex == 0)
                    ScaleChartAxes();
                else
                    UpdateAxisRanges();
                return;
            }

            if (property.ToString() == "Category_Dynamic")
            {
                // Subscription is turned off around UpdateSeries and back on afterwards, so the
                // series rebuild runs while no subscription is active.
                Config.Subscribe(engine, false, this);
                UpdateSeries();
                Config.Subscribe(engine, true, this);
                reloadPending = true;
                return;
            }

            // Past this point only the three vector-index property names are handled; any other
            // string ends processing.
            if (property.ToString() != "Vector_Index_Values"
                && property.ToString() != "Vector_Index_Category"
                && property.ToString() != "Vector_Index_Legend")
                return;

            ChartVectorIndexItem item = info[2] as ChartVectorIndexItem;
            if (item == null) return;

            // resolve nested tag references in the tag name
            string tagString = item.TagName;
            // The search starts at index 1, so an '@' at the start of the name is never treated as
            // a nested reference. Example: "Tank[@Sel]" gives ac=5 and ec=9, innerTag "@Sel"; if
            // that tag's ValueString is "2" the name becomes "Tank[2]". The loop stops when no
            // further '@' or closing ']' is found, or when the inner tag cannot be resolved.
            int ac = tagString.IndexOf('@', 1);
            while (ac > 0)
            {
                int ec = tagString.IndexOf(']', ac);
                if (ec < 0) break;
                string innerTag = tagString.Substring(ac, ec - ac);
                ITagProperty et = getTagValue(innerTag);
                if (et == null) break;
                tagString = tagString.Replace(innerTag, et.ValueString);
                ac = tagString.IndexOf('@', 1);
            }

            int set = item.SerieNumber;
            int index = item.Index;
            ITagProperty prop2 = getTagValue(tagString);
            if (prop2 == null) return;
            // The resolved tag is registered for this item before its value is applied to the
            // chart.
            subscribeRuntimeItem(prop2, tagString, item);

            if (property.ToString() == "Vector_Index_Legend")
            {
                UpdateLegendItem(prop2, set, index);
                return;
            }

            // Points and pairs are the same two ItemsSource shapes as in the batch path, read from
            // the series given by the item's SerieNumber.
            ObservableCollection<KeyValuePair<string, double>> points = ((DataPointSingleSeriesWithAxes)chart.Series[set]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
            List<KeyValuePair<object, object>> pairs = ((DataPointSeries)chart.Series[set]).ItemsSource as List<KeyValuePair<object, object>>;

            if (property.ToString() == "Vector_Index_Category")
            {
                if (points != null && index < points.Count)
                {
                    UpdatePointValue(prop2, set, index, points[index].Value);
                }
                else if (pairs != null && index < pairs.Count)
                {
                    double val;
                    if (double.TryParse(pairs[index].Value.ToString(), out val))
                        UpdatePointValue(prop2, set, index, val);
                }
            }
            else if (property.ToString() == "Vector_Index_Values")
            {
                if (points != null && index < points.Count)
                {
                    UpdatePointCategory(prop2, set, index, points[index].Key.ToString());
                }
                else if (pairs != null && index < pairs.Count)
                {
                    UpdatePointCategory(prop2, set, index, pairs[index].Key.ToString());
                }
            }

            // Rescaling also runs for both point updates; the legend path has already returned
            // above.
            if (Config.SubType.SelectedIndex == 0)
                ScaleChartAxes();
            else
                UpdateAxisRanges();
        }
	}
}
