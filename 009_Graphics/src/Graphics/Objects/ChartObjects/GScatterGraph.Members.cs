namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// The members GScatterGraph's pieces use and none declares: the indexes of the configuration's
    /// chart type and sub type its pieces name (GScatterGraph.13 writes them as numbers), and the
    /// reload loop under the name GScatterGraph.cs starts.
    /// </summary>
    public partial class GScatterGraph
    {
        private enum ChartType
        {
            Scatter = 4,
        }

        private enum ConfigSubType
        {
            Manual = 0,
            LastPeriod = 1,
        }

        private void ReloadSeriesInBackground()
        {
            RunUpdateLoop();
        }
    }
}
