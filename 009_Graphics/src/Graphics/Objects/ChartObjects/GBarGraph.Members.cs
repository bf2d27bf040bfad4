using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Threading;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// The members GBarGraph's pieces use and none declares. GBarGraph.cs and GBarGraph.3.2 name the
    /// fields of GBarGraph.8.cs otherwise; those names, and the scrambled one, are bound here to the
    /// fields of GBarGraph.8.cs, and the methods called under other names hand on to the ones written.
    /// </summary>
    public partial class GBarGraph
    {
        private ref Dispatcher chartDispatcher => ref dispatcher;
        private ref bool isReloading => ref reloadPending;
        private ref List<DataPointSeries> seriesList => ref dataSeries;
        private ref ExponentialToDoubleConverter exponentialConverter => ref _toSecExp;

        private void UpdatePointCategory(ITagProperty model, int serieIndex, int dataPointIndex, string order)
        {
            SetSeriesPoint(model, serieIndex, dataPointIndex, order);
        }

        private void _validateChanges()
        {
            ReloadChartGuarded();
        }
    }

    internal static class GBarGraphDispatchers
    {
        /// <summary>
        /// No dispatcher is given (GBarGraph's reload loop).
        /// </summary>
        public static bool IsNull(this Dispatcher dispatcher)
        {
            return dispatcher == null;
        }
    }
}
