using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects.ChartObjects
{
  public partial class GBarGraph
  {
    /// <summary>
    /// Rewrites one bar of series "index". A tagReal value shows as its converted text, rounded to
    /// NumberOfDecimals; any other type shows ValueScript text. The bar height is always barVal.
    /// Out-of-range items are left unchanged.
    /// </summary>
    private void UpdatePointValue(ITagProperty tag, int index, int itemIndex, double barVal)
    {
      Chart chart;
      if (_component is Chart c)
      {
        chart = c;
      }
      else
      {
        // _component is either the Chart itself or a ContentControl wrapping it; any other type
        // makes this cast throw.
        chart = (Chart)((ContentControl)_component).Content;
      }

      // A series source may be a typed ObservableCollection or an untyped List; whichever cast
      // fails stays null. Writing into the ObservableCollection notifies the chart, while the List
      // gives no such notification.
      ObservableCollection<KeyValuePair<string, double>> itemsSource = ((DataPointSeries)chart.Series[index]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
      List<KeyValuePair<object, object>> itemsSourceL = ((DataPointSeries)chart.Series[index]).ItemsSource as List<KeyValuePair<object, object>>;

      if (itemsSource != null)
      {
        if (itemsSource.Count <= itemIndex)
        {
          return;
        }
      }
      else
      {
        // Neither source type matched, so there is nothing to write to.
        if (itemsSourceL == null || itemsSourceL.Count <= itemIndex)
        {
          return;
        }
      }

      var tagType = tag.Type;
      if (tagType.Equals(EnumTagType.Float))
      {
        // The converter is created on first use and kept for later calls.
        if (_toSecExp == null)
        {
          _toSecExp = new ExponentialToDoubleConverter();
        }

        string barDescription = _toSecExp.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
        if (itemsSource != null)
        {
          itemsSource[itemIndex] = new KeyValuePair<string, double>(barDescription, barVal);
        }
        else
        {
          itemsSourceL[itemIndex] = new KeyValuePair<object, object>(barDescription, barVal);
        }
        return;
      }

      if (itemsSource != null)
      {
        itemsSource[itemIndex] = new KeyValuePair<string, double>(tag.ValueScript.ToString(), barVal);
      }
      else
      {
        itemsSourceL[itemIndex] = new KeyValuePair<object, object>(tag.ValueScript.ToString(), barVal);
      }
    }

    /// <summary>
    /// Renames a bar and sets its height to the tag's real value. This holds even for non-real
    /// tags.
    /// </summary>
    private void ChangeBarGraphItem(ITagProperty tag, int index, int itemIndex, string barName)
    {
      Chart chart;
      if (_component is Chart c)
      {
        chart = c;
      }
      else
      {
        chart = (Chart)((ContentControl)_component).Content;
      }

      ObservableCollection<KeyValuePair<string, double>> itemsSource = null;
      List<KeyValuePair<object, object>> itemsSourceL = null;
      if (((DataPointSeries)chart.Series[index]).ItemsSource is ObservableCollection<KeyValuePair<string, double>>)
      {
        itemsSource = ((DataPointSeries)chart.Series[index]).ItemsSource as ObservableCollection<KeyValuePair<string, double>>;
      }
      else
      {
        itemsSourceL = ((DataPointSeries)chart.Series[index]).ItemsSource as List<KeyValuePair<object, object>>;
      }

      // An ItemsSource of any other type is ignored.
      if (itemsSourceL == null && itemsSource == null)
      {
        return;
      }

      if (itemsSourceL != null)
      {
        if (itemsSourceL.Count <= itemIndex)
        {
          return;
        }
      }
      else
      {
        if (itemsSource.Count <= itemIndex)
        {
          return;
        }
      }

      if (itemsSource != null)
      {
        itemsSource[itemIndex] = new KeyValuePair<string, double>(barName, tag.ValueReal);
      }
      else
      {
        itemsSourceL[itemIndex] = new KeyValuePair<object, object>(barName, tag.ValueReal);
      }
    }

#if false // repeat of GBarGraph.2.cs
    /// <summary>
    /// Replaces a legend entry's text with the formatted tag value. It returns when the series or
    /// the legend entry does not exist yet.
    /// </summary>
    private void UpdateLegendItem(ITagProperty tag, int legendItemIndex, int seriesIndex)
    {
      Chart chart;
      if (_component is Chart c)
      {
        chart = c;
      }
      else
      {
        chart = (Chart)((ContentControl)_component).Content;
      }

      if (chart.Series.Count <= seriesIndex)
      {
        return;
      }

      ObservableCollection<object> legendItems = chart.Series[seriesIndex].LegendItems;
      if (legendItems.Count <= legendItemIndex)
      {
        return;
      }

      var tagType = tag.Type;
      if (tagType.Equals(EnumTagType.Float))
      {
        if (_toSecExp == null)
        {
          _toSecExp = new ExponentialToDoubleConverter();
        }

        (legendItems[legendItemIndex] as LegendItem).Content = _toSecExp.Convert(tag.ValueReal, typeof(double), NumberOfDecimals.Value, Thread.CurrentThread.CurrentCulture).ToString();
        return;
      }

      // The entry is assumed to be a LegendItem; any other object gives a null dereference here.
      LegendItem legendItem = legendItems[legendItemIndex] as LegendItem;
      legendItem.Content = tag.ValueScript.ToString();
    }
#endif
  }
}
