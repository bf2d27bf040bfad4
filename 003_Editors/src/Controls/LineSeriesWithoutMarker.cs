using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace Editors.Controls
{
    /// <summary>
    /// A line series that draws the line alone: its data points are kept (they carry the colour
    /// and the tooltips' data) but not shown.
    /// </summary>
    public class LineSeriesWithoutMarker : LineSeries
    {
        static LineSeriesWithoutMarker()
        {
            DataPointStyleProperty.OverrideMetadata(typeof(LineSeriesWithoutMarker),
                new PropertyMetadata(null, null, HideMarkers));
        }

        public LineSeriesWithoutMarker()
        {
            CoerceValue(DataPointStyleProperty);
        }

        /// <summary>
        /// Every style given to the points is wrapped in one that collapses them, so the colour
        /// and the other setters of the given style still apply.
        /// </summary>
        internal static object HideMarkers(DependencyObject d, object baseValue)
        {
            Style style = new Style(typeof(DataPoint), baseValue as Style);
            style.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));
            return style;
        }
    }
}
