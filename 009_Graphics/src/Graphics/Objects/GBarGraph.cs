/*
 * Pushes changed tag data into the series of an existing chart. An event with Id 1 empties the
 * chart and marks a reload. Otherwise the event's Info array carries a source name, a change
 * payload and a tag or index item. A nested map payload names, per series and point index, which
 * fields to refresh from the series' items source. A property-name payload either rebuilds dynamic
 * categories or resolves one vector-indexed tag and updates one point. Point updates end with a
 * bar layout or axis range recalculation, chosen by the configured subtype.
 */
#pragma warning disable 1591

namespace Graphics.Objects
{
  namespace ChartObjects
  {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using ConfigSuite;
    using Kernel.Tag;
    using Editors;
    using Editors.PropertyObjects;
    using System.Xml.Serialization;

    public partial class GBarGraph : GAbstractGraph
    {

      public override void ProcessEvent(IEvent ev)
        
      {
        System.Windows.Controls.DataVisualization.Charting.Chart bc = null;

        if (ev.Id == 1)
        {
          _chart.Series.Clear();

          seriesList = null;

          // The cached series list is dropped along with the points, and nothing else in this
          // event is processed.
          isReloading = true;

          return;
        }

        // Dynamic colors are refreshed for every event except Id 1, before the subscription and
        // payload checks.
        UpdateDynamicColors();

        if (ev == null) return;

        if (!IsSubscribed) return;

        // Info is read as: index 0 the source name, index 1 a change map or property name, index 2
        // a tag or ChartVectorIndexItem.
        object[] info = ev.Info as object[];

        if (info == null) return;

        string source = (string)info[0];

        object changed = info[1];

        Dictionary<int, Dictionary<int, List<string>>> i = null;

        if (changed is Dictionary<int, Dictionary<int, List<string>>>)
        {
          i = changed as Dictionary<int, Dictionary<int, List<string>>>;
        }

        // The component is either the chart itself or a ContentControl whose Content is the chart;
        // the cast below throws if it is neither.
        bc = _component as System.Windows.Controls.DataVisualization.Charting.Chart;

        if (bc == null)
        {
          bc = (System.Windows.Controls.DataVisualization.Charting.Chart)((System.Windows.Controls.ContentControl)_component).Content;
        }

        if (i != null)
        {
          ITagProperty tag = info[2] as ITagProperty;

          // Example: {0: {3: ["Values", "Legend"]}} refreshes the key of point 3 in series 0 and
          // then its legend entry.
          foreach (KeyValuePair<int, Dictionary<int, List<string>>> item1 in i)
          {
            int serie = item1.Key;

            if (item1.Value.Count <= 0) continue;

            if (serie < 0) continue;

            // Empty inner maps and series numbers outside 0 to Count-1 are skipped.
            if (serie >= bc.Series.Count) continue;

            // At most one of kvc and logkvc is non-null, depending on whether the series is bound
            // to string/double pairs or to a list of object pairs.
            ObservableCollection<KeyValuePair<string, double>> kvc =
              (((System.Windows.Controls.DataVisualization.Charting.DataPointSeries)bc.Series[serie]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>);

            List<KeyValuePair<object, object>> logkvc =
              (((System.Windows.Controls.DataVisualization.Charting.DataPointSeries)bc.Series[serie]).ItemsSource as List<KeyValuePair<object, object>>);

            foreach (KeyValuePair<int, List<string>> item2 in item1.Value)
            {
              int k = item2.Key;

              foreach (string item3 in item2.Value)
              {
                if(item3 == "Category")
                {
                  if (kvc != null)
                  {
                    // This continue moves on to the next field name for the same index, skipping
                    // the rest of this field.
                    if (k >= kvc.Count) continue;

                    KeyValuePair<string, double> val = kvc[k];

                    UpdateSeriesValues(tag, serie, k, val.Value);
                  }

                  if (logkvc != null)
                  {
                    if (k >= logkvc.Count) continue;

                    KeyValuePair<object, object> val = logkvc[k];

                    double d;

                    // Values of the object list are parsed from their string form; a value that
                    // does not parse leaves the point unchanged.
                    if (double.TryParse(val.Value.ToString(), out d))
                    {
                      UpdateSeriesValues(tag, serie, k, d);
                    }
                  }
                }

                if (item3 == "Values")
                {
                  if (kvc != null)
                  {
                    if (k >= kvc.Count) continue;

                    KeyValuePair<string, double> val = kvc[k];

                    SetSeriesPoint(tag, serie, k, val.Key.ToString());
                  }

                  if (logkvc != null)
                  {
                    if (k >= logkvc.Count) continue;

                    KeyValuePair<object, object> val = logkvc[k];

                    SetSeriesPoint(tag, serie, k, val.Key.ToString());
                  }
                }

                if (item3 == "Legend")
                {
                  UpdateLegendItem(tag, serie, k);
                }
              }
            }
          }

          // SelectedIndex 0 recalculates the bar layout; any other subtype rescales the axis
          // instead.
          if (Config.SubType.SelectedIndex == 0)
          {
            UpdateBarSeriesLayout();
          }
          else
          {
            UpdateAxisRange();
          }

          return;
        }

        string propertyName = changed.ToString();

        if (propertyName == "Category_Dynamic")
        {
          // Subscription is switched off while UpdateSeries rebuilds the series, then restored.
          Config.Subscribe(engine, false, this);

          UpdateSeries();

          Config.Subscribe(engine, true, this);

          isReloading = true;

          return;
        }

        if (propertyName != "Vector_Index_Values" &&
            propertyName != "Vector_Index_Category" &&
            propertyName != "Vector_Index_Legend")
          return;

        ChartVectorIndexItem item = info[2] as ChartVectorIndexItem;

        if (item == null) return;

        string str2 = item.TagName;

        // Every substring from an '@' up to, not including, the next ']' is looked up as a tag and
        // replaced by its string value, rescanning from position 1 each time. For example, "A[@B]"
        // with tag "@B" valued "2" becomes "A[2]". The loop stops when no '@' remains, a ']' is
        // missing or a lookup fails.
        int iniIndex = str2.IndexOf('@', 1);

        while (iniIndex > 0)
        {
          int endIndex = str2.IndexOf(']', iniIndex);

          if (endIndex < 0) break;

          string str1 = str2.Substring(iniIndex, endIndex - iniIndex);

          ITagProperty t = getTagValue(str1);

          if (t == null) break;

          str2 = str2.Replace(str1, t.ValueString);

          iniIndex = str2.IndexOf('@', 1);
        }

        int serieNumber = item.SerieNumber;

        int index = item.Index;

        // The fully substituted name identifies the tag that feeds the point; it is subscribed
        // before any update.
        ITagProperty logTag = getTagValue(str2);

        if (logTag == null) return;

        subscribeRuntimeItem(logTag, str2, item);

        if (propertyName == "Vector_Index_Legend")
        {
          UpdateLegendItem(logTag, serieNumber, index);

          return;
        }

        // Index bounds are checked against whichever collection backs the series, trying the
        // ObservableCollection first.
        ObservableCollection<KeyValuePair<string, double>> vkvc =
          (((System.Windows.Controls.DataVisualization.Charting.DataPointSeries)bc.Series[serieNumber]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>);

        List<KeyValuePair<object, object>> vlogkvc =
          (((System.Windows.Controls.DataVisualization.Charting.DataPointSeries)bc.Series[serieNumber]).ItemsSource as List<KeyValuePair<object, object>>);

        if (propertyName == "Vector_Index_Category")
        {
          if (vkvc != null && index < vkvc.Count)
          {
            KeyValuePair<string, double> val = vkvc[index];

            UpdateSeriesValues(logTag, serieNumber, index, val.Value);
          }
          else if (vlogkvc != null && index < vlogkvc.Count)
          {
            var val = vlogkvc[index];

            double d;

            if (double.TryParse(val.Value.ToString(), out d))
            {
              UpdateSeriesValues(logTag, serieNumber, index, d);
            }
          }
        }
        else if (propertyName == "Vector_Index_Values")
        {
          if (vkvc != null && index < vkvc.Count)
          {
            KeyValuePair<string, double> val = vkvc[index];

            SetSeriesPoint(logTag, serieNumber, index, val.Key.ToString());
          }
          else if (vlogkvc != null && index < vlogkvc.Count)
          {
            var val = vlogkvc[index];

            SetSeriesPoint(logTag, serieNumber, index, val.Key.ToString());
          }
        }

        // Legend updates returned earlier, so only category and value changes reach this layout
        // step.
        if (Config.SubType.SelectedIndex == 0)
        {
          UpdateBarSeriesLayout();
        }
        else
        {
          UpdateAxisRange();
        }
      }
    }
  }
}
#pragma warning restore 1591
