/*
 * Holds part of the scatter chart object. A background loop polls about five times a second and,
 * unless a render is already running, queues RenderChart on the dispatcher, which rebuilds the
 * series styles on the UI thread. The loop ends when the cancellation source is null, cancellation
 * is requested, or the wait handle is signalled. Dispose cancels that loop, drops the dispatcher
 * and series, then calls the base class.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
#pragma warning disable 0659

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        static GScatterGraph()
        {
            createdAt = new DateTime(1970, 1, 1);
        }

        public GScatterGraph()
        {            
        }

        /// <summary>
        /// When historical data is on, emits a tab-indented call to this element's UpdateHistory
        /// for the screen script; otherwise an empty string.
        /// </summary>
        public override String HTMLScreenTagChanged => Config.HistoricalData.Value ? $"\t\t\t{Name.Text}.UpdateHistory();\n" : "";

        private void RunUpdateLoop()
        {
            while (true)
            {
                if (!hasPendingUpdate)
                {
                    dispatcher?.BeginInvoke(new Action(RenderChart));
                }

                if (cancellationSource == null)
                    return;
                if (cancellationToken.IsCancellationRequested)
                    return;
                // Returns true if cancellation is signalled during the 200 ms wait, which ends the
                // loop; on timeout it returns false and polling continues.
                if (cancellationToken.WaitHandle.WaitOne(200))
                    return;
            }
        }

        private void RenderChart()
        {
            // The chart must exist and be loaded before its series can be styled.
            if (_chart == null || !_chart.IsLoaded)
                return;

            try
            {
                // The flag stops the loop from queuing another render while this one runs; finally
                // clears it even if the rebuild throws.
                hasPendingUpdate = true;
                RebuildSeriesStyles();
            }
            catch
            {

            }
            finally
            {                  
                hasPendingUpdate = false;
            }                  
        }

        private void OnAxisColorChanged(Task task)
        {
            updateAxisColor();
        }

        private void OnAxisColorCompleted(Task task)
        {
            updateAxisColor();
        }

        private void ApplyAxisColors()
        {
            if (disposed)
                return;

            foreach (IAxis axis in _chart.ActualAxes)
            {
                ((Control)axis).Foreground = Config.AxisColor.SelectedBrush;
            }
        }

        public override System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(380, 250);
        }

        public override string getIndex()
        {
            return "scatter";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (cancellationSource != null)
                {
                    // Cancelling signals the loop's wait handle so the worker returns promptly.
                    cancellationSource.Cancel();
                }
                dispatcher = null;
                
                if (chartSeries != null)
                {
                    for (Int32 i = 0; i < chartSeries.Count; i++)
                    {
                        chartSeries[0] = null;
                    }
                    chartSeries.Clear();
                    chartSeries = null;
                }
                
                exponentialConverter = null;
            }

            base.Dispose(disposing);
        }

        enum DateBoundKind
        {
            Tag = 1
        }
    }
}
