// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Legend and
// ResourceDictionaryCollection: the list of legend items beside a chart, and the palette type.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>The legend of a Chart: shows its LegendItems one under the other.</summary>
    public class Legend : ItemsControl
    {
        static Legend()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Legend), new FrameworkPropertyMetadata(typeof(ItemsControl)));
        }

        public Legend()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Margin = new Thickness(4);
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
        }
    }

    /// <summary>A palette: one ResourceDictionary a series or slice, whose "DataPointStyle" style colours it.</summary>
    public class ResourceDictionaryCollection : ObservableCollection<ResourceDictionary>
    {
    }
}
