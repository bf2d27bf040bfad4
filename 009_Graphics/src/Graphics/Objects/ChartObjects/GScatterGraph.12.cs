namespace Graphics.Objects.ChartObjects
{
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using ScottPlot;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Media;
    using System.Windows.Threading;
    using WPFHelpers.Converters;
    using static System.Windows.Media.ColorConverter;

    public partial class GScatterGraph : GAbstractGraph
    {
        private enum GraphFlags
        {
            Tag = 1,
            Now = 2
        }

#if false // repeat of GScatterGraph.12.2.cs
        public override string HTMLScreenTagChanged
        {
            get
            {
                if (!Config.HistoricalData.Value)
                    return "";
                return $"\t\t\t{Name.Text}.UpdateHistory();\n";
            }
        }

        static GScatterGraph()
        {
            EpochStart = new DateTime(1970, 1, 1);
        }

        public override Size getDefaultSize()
        {
            return new Size(380, 250);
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
                // Cancelling signals the wait handle, so the polling loop wakes and exits.
                if (cancellationSource != null)
                    cancellationSource.Cancel();

                dispatcher = null;

                if (dataPointSeries != null)
                {
                    for (int i = 0; i < dataPointSeries.Count; i++)
                        dataPointSeries[i] = null!;
                    dataPointSeries.Clear();
                    dataPointSeries = null;
                }

                exponentialConverter = null;
            }

            base.Dispose(disposing);
        }
#endif

        private void CheckViewToUpdate()
        {
            bool resetCancellationToken;
            // Polls every 200 ms until the token is cancelled or no cancellation source exists.
            // While no rebuild is running, each pass posts another rebuild to the UI thread.
            while (true)
            {
                if (!isInitialized)
                {
                    // Copied to a local because Dispose can set the field to null between the
                    // check and the call.
                    var viewDispatcher = dispatcher;
                    if (viewDispatcher != null)
                        viewDispatcher.BeginInvoke(new Action(UpdateWhenLoaded), Array.Empty<object>());
                }

                if (cancellationSource == null || cancellationToken.IsCancellationRequested)
                    resetCancellationToken = true;
                else
                    resetCancellationToken = cancellationToken.WaitHandle.WaitOne(200);

                if (resetCancellationToken)
                    break;
            }
        }

        private void UpdateWhenLoaded()
        {
            // An unloaded chart is skipped here and retried on a later poll.
            if (_chart == null || !_chart.IsLoaded)
            {
                return;
            }

            try
            {
                // Held true during the rebuild so the polling loop posts no further rebuilds. It
                // is reset afterwards, so a skipped or failed rebuild is tried again on the next
                // pass.
                isInitialized = true;
                RebuildSeries();
            }
            catch { }
            finally
            {
                isInitialized = false;
            }
        }

        private void OnAxisColorTaskCompleted(Task _)
        {
            updateAxisColor();
        }

        private void OnAxisColorTaskFinished(Task _)
        {
            updateAxisColor();
        }

#if false // repeat of GScatterGraph.12.2.cs
        private void ApplyAxisColors()
        {
            // Axis-colour continuations can still run after disposal.
            if (disposed)
                return;

            foreach (var axis in _chart.ActualAxes)
            {
                ((Control)axis).Foreground = Config.AxisColor.SelectedBrush;
            }
        }
#endif
    }
}
