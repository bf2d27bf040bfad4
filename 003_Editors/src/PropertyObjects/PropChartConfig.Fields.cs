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
        /// <summary>HistoricalData, as GetSeries reads it.</summary>
        private PropBool m_historicalData { get { return m_bHistoricalData; } set { m_bHistoricalData = value; } }

        /// <summary>The vector index items GetSeries adds: the same list.</summary>
        private List<ChartVectorIndexItem> m_lChartVectorIndexItems { get { return vectorIndexValue; } set { vectorIndexValue = value; } }

        /// <summary>RemovingChangingCategory.</summary>
        private bool _removingChangingCategory;

        /// <summary>SeriesIndex.</summary>
        private int _seriesIndex;

        /// <summary>ToLog: the messages of the last GetSeries.</summary>
        private List<object> _toLog;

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
            internal string header;

            /// <summary>The value whose InitialHeader they are matched against.</summary>
            internal ChartValue chartValue;
        }
    }
}
