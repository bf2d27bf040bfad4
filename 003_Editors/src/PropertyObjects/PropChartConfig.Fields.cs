using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Tag;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// The fields the pieces of PropChartConfig read under names no piece declares: where a
    /// piece of the first file holds the same thing (same type, same role), a property over that
    /// field; else the field itself.
    /// </summary>
    public partial class PropChartConfig
    {
        /// <summary>ShowMarkers (saved as "ShowMarkers").</summary>
        private PropBool GQCwRH4X0ac { get { return showMarkers; } set { showMarkers = value; } }

        /// <summary>AxisColor (saved as "AxisColorEditors").</summary>
        private PropBrush W3FwRd3Rnby { get { return axisColor; } set { axisColor = value; } }

        /// <summary>BackgroundColor (saved as "BackgroundColorEditors").</summary>
        private PropBrush rX8wRwbvsC6 { get { return backgroundColor; } set { backgroundColor = value; } }

        /// <summary>PlotAreaColor (saved as "PlotAreaColorEditors").</summary>
        private PropBrush eVqwRQ4NNf3 { get { return plotAreaColor; } set { plotAreaColor = value; } }

        /// <summary>TitleColor (saved as "TitleColorEditors").</summary>
        private PropBrush A4swRJRnv81 { get { return titleColor; } set { titleColor = value; } }

        /// <summary>LegendColor (saved as "LegendColorEditors").</summary>
        private PropBrush EYcwRujtD8n { get { return legendColor; } set { legendColor = value; } }

        /// <summary>HistoricalDataDates (saved as "HistoricalDataDates").</summary>
        private PropEditDateTime klWwRjo7B9o { get { return _historicalDataDates; } set { _historicalDataDates = value; } }

        /// <summary>HistoricalData, as GetSeries reads it.</summary>
        private PropBool m_historicalData { get { return m_bHistoricalData; } set { m_bHistoricalData = value; } }

        /// <summary>
        /// Rows and columns of each point a chart cell reads (GetCellValue), by point name: the
        /// SubscribedChartValues map.
        /// </summary>
        private Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>> eHOwRIeQVrH { get { return subscribedChartValues; } set { subscribedChartValues = value; } }

        /// <summary>Names of the dynamic-size tags to subscribe (AddTagToSubscribe).</summary>
        private List<string> UIgwRiP2Ue4 { get { return tagNamesToSubscribe; } set { tagNamesToSubscribe = value; } }

        /// <summary>The vector index items Subscribe subscribes; RegisterCategories adds to them.</summary>
        private List<ChartVectorIndexItem> V5cwRlaWH3Z { get { return vectorIndexValue; } set { vectorIndexValue = value; } }

        /// <summary>The vector index items GetSeries adds: the same list.</summary>
        private List<ChartVectorIndexItem> m_lChartVectorIndexItems { get { return vectorIndexValue; } set { vectorIndexValue = value; } }

        /// <summary>The index-tag properties of each category member (UpdateCategories).</summary>
        private Dictionary<string, Dictionary<string, ITagProperty>> e70wRglI7hu { get { return subscribedTagGroups; } set { subscribedTagGroups = value; } }

        /// <summary>The selected serie.</summary>
        private Serie e9vwR28FHGF { get { return editSerie; } set { editSerie = value; } }

        /// <summary>CanChanging: series edits open an undo step while it is set (true at start).</summary>
        private bool V0ZwRpkltDu { get { return isGood; } set { isGood = value; } }

        /// <summary>RemovingChangingCategory.</summary>
        private bool VUtwRxdVeBJ;

        /// <summary>SeriesIndex.</summary>
        private int reXwR8YeIlo;

        /// <summary>ToLog: the messages of the last GetSeries.</summary>
        private List<object> uQVwRLUBIuO;

        /// <summary>False while Categories_CollectionChanged resyncs the series.</summary>
        private bool categoriesSynchronized;

        /// <summary>Vector index items by point name, rebuilt by each GetSeries.</summary>
        private Dictionary<string, Dictionary<int, Dictionary<int, List<string>>>> m_dChartVectorIndexItems;

        /// <summary>Vector index items GetSeries has handled, rebuilt by each GetSeries.</summary>
        private List<string> m_lChartVectorIndexItemsAlreadyProcessed;

        /// <summary>
        /// A change of a category: reported as a change of Categories, except while categories
        /// are being removed, during undo/redo and for the tag picker toggle (as the series').
        /// </summary>
        private void Category_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (RemovingChangingCategory)
                return;
            if (InUndoRedo)
                return;
            if (e.PropertyName == "ShowTagPicker") return;
            SetChanged("Categories");
        }

        /// <summary>
        /// A screen tag's name, the hook event not needed.
        /// </summary>
        public string GetScreenTag(string sTemp)
        {
            return GetScreenTag(sTemp, false);
        }

        private sealed partial class v
        {
            /// <summary>The header the values are matched against.</summary>
            internal string JW6wqHxmfqF;

            /// <summary>The value whose InitialHeader they are matched against.</summary>
            internal ChartValue gwhwqj3mooS;
        }
    }
}
