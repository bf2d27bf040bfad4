#region
using System;
using System.Windows.Controls.DataVisualization.Charting;
using WPFHelpers.Converters;
#endregion

namespace Graphics.Objects.ChartObjects
{
    /// <summary>
    /// A bar graph
    /// </summary>
    public partial class GBarGraph : GAbstractGraph
    {
        #region Properties

#if false // repeat of GBarGraph.6.cs
        public override string HTMLScreenTagChanged
        {
            get
            {
                // The name is used as-is, so a chart named "B1" gives "\t\t\ttagChanged_B1();\n".
                return "\t\t\ttagChanged_" + Name.Text + "();\n";
            }
        }
#endif

        #endregion

        #region Constructors

        public GBarGraph()
        {
        }

        #endregion

        #region Methods

#if false // repeat of GBarGraph.6.cs
        /// <summary>
        /// Returns a string representation of the object
        /// </summary>
        public override string getIndex() { return "bar"; }

        /// <summary>
        /// Dispose object
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops, and base.Dispose runs before
            // the flag is set.
            if (!disposed)
            {
                if (disposing)
                {
                    if (_toSecExp != null)
                    {
                        _toSecExp = null;
                    }

                    // Pending work is cancelled before the series are released, so a continuation
                    // that runs later sees disposed and returns.
                    if (cancellationSource != null)
                        cancellationSource.Cancel();

                    if (chartDispatcher != null)
                        chartDispatcher = null;

                    if (dataSeries != null)
                    {
                        int index = 0;
                        while (index < dataSeries.Count)
                        {
                            // Only slot 0 is cleared on each pass, so the loop nulls the first
                            // entry Count times; Clear below empties the list either way.
                            dataSeries[0] = null;
                            index++;
                        }
                        dataSeries.Clear();
                        dataSeries = null;
                    }
                }

                base.Dispose(disposing);

                disposed = true;
            }
        }
#endif

        #region AbstractGraph Methods

        private void RefreshAfterLoad()
        {
            RunPreviewDispatchLoop();
        }

        private void OnAxisColorContinuation(System.Threading.Tasks.Task task)
        {
            updateAxisColor();
        }

        private void OnAxisColorTaskCompleted(System.Threading.Tasks.Task task)
        {
            updateAxisColor();
        }

        /// <summary>
        /// Updates the axis colors
        /// </summary>
        private void ApplyAxisColors()
        {
            // Axis colouring can be reached from task continuations after disposal, so it stops
            // here once disposed is set.
            if (disposed)
                return;

            foreach (IAxis axis in _chart.ActualAxes)
            {
                ((System.Windows.Controls.Control)axis).Foreground = Config.AxisColor.SelectedBrush;
            }
        }

        #endregion

        #endregion
    }
}
