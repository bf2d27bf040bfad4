using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace Editors.Controls
{
    /// <summary>
    /// An area series that draws the area alone, its data points not shown.
    /// </summary>
    public class AreaSeriesWithoutMarkers : AreaSeries
    {
        static AreaSeriesWithoutMarkers()
        {
            DataPointStyleProperty.OverrideMetadata(typeof(AreaSeriesWithoutMarkers),
                new PropertyMetadata(null, null, LineSeriesWithoutMarker.HideMarkers));
        }

        public AreaSeriesWithoutMarkers()
        {
            CoerceValue(DataPointStyleProperty);
        }
    }
}
