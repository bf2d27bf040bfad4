using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;

using Graphics.Objects.ScriptObjects;

using WPFHelpers.Converters;
using ConfigSuite.Internationalization;
using ConfigSuite.AttributeHelper;
using Kernel.Logic;
using ConfigSuite.RuntimeConfiguration;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.DataVisualization.Charting;
using System.Threading;
using Editors.PropertyObjects;
using System.Threading.Tasks;


namespace Graphics.Objects.ChartObjects
{   
    /// <summary>
    /// Scatter graph visual component object
    /// </summary>
    public partial class GScatterGraph : GAbstractGraph
    {
        Dispatcher dispatcher = null;

        CancellationTokenSource cancellationSource = null; // cancellation token
        CancellationToken cancellationToken;

        bool isRegistered = false;

        //cache of the new series (new series created by chart data model)
        List<DataPointSeries> dataPointSeries;

        // converter for the logarithmic axis
        ExponentialToDoubleConverter exponentialConverter = new ExponentialToDoubleConverter();

        bool isInitialized = false;

        private static readonly DateTime EpochStart;

        /// <summary>
        /// Property who indicates the prefix to be used when a new object is created
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.GScatterGraph_NamePrefix; }
        }


        /// <summary>
        /// Series loaded from the data sources, attribute hides it from the properties control
        /// </summary>
        [Browsable(false)]
        public List<DataPointSeries> ChartDataPointSeries { get { return dataPointSeries; } }


        /// <summary>
        /// Loads data and shows it on screen
        /// </summary>
        protected override void LoadComponentData()
        {
            // if it's being destroyed do nothing
            if (!CheckViability())
                return;

            base.LoadComponentData();

            // Configuring UI
            //
            Config.ChartType.SelectedIndex = (int)ChartType.Scatter;

            // At runtime the method returns before the preview, legend and notification steps
            // below. RebuildSeries does the legend and notification steps later.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // If script is unsubscribed do not execute
                if (!IsSubscribed)
                {
                    // An unsubscribed script cancels any running reload instead of starting one.
                    FinalizeReloadChart();
                    return;
                }

                // Initializing object
                //
                InitReloadChart();
                return;
            }

            // The preview is skipped while the application is being validated.
            if (!LogicalCompiler.ValidatingApplication)
                UpdatePreview();

            SetLegendItemStyle();
            SetNotificationChanges();
        }


        /// <summary>
        /// Initializes the chart to load new values from the data sources
        /// </summary>
        protected override void InitReloadChart()
        {
            // a reload is already running
            if (cancellationSource != null && !cancellationSource.IsCancellationRequested)
                return;

            // This flag allows exactly one RebuildSeries pass per reload. RebuildSeries clears it,
            // so extra calls without a new InitReloadChart return early.
            isRegistered = true;

            // get the new series
            dataPointSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            // backgroundDispatcher
            dispatcher = Dispatcher.CurrentDispatcher;

            // A cancelled source fails the guard above, so after FinalizeReloadChart a new reload
            // can start with a fresh source.
            cancellationSource = new CancellationTokenSource(); // create new cancellationTokenSource for new incoming background thread
            cancellationToken = cancellationSource.Token;

            // The token only stops the task if it is cancelled before the task starts. After that,
            // RebuildSeries has to check the token itself.
            Task.Run(ReloadSeriesInBackground, cancellationToken); // run update series in a background task

            if (Config.SubType.SelectedIndex == (int)ConfigSubType.LastPeriod)
                base.UpdatePreview();
        }

        /// <summary>
        /// Finalize the actions needed after loading new values from the data sources for the chart
        /// </summary>
        protected override void FinalizeReloadChart()
        {
            // Cancel leaves the source set but marked as cancelled. That state is what lets the
            // next InitReloadChart pass its guard.
            if (cancellationSource != null)
            {
                // cancel the previous background thread execution
                cancellationSource.Cancel();
                dispatcher = null;
            }
        }

        /// <summary>
        /// Gets the interface who gives us access to outside
        /// </summary>
        /// <returns>the script wrapper type</returns>
        public override Type getScriptWrapper()
        {
            return typeof(IScatterGraph);
        }

        /// <summary>
        /// Gets the wrapper that provides methods and properties to the outside
        /// </summary>
        /// <returns></returns>
        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGScatterGraph(this);
        }

        /// <summary>
        /// Method used to set some initial values for the object properties.
        /// It's called when object created by user design, like button pressed, or object selected from list
        /// </summary>
        public override void SetObjectInitValues()
        {
            //call base functionality
            base.SetObjectInitValues();

            // Every existing series is reset to line type 0 and thickness 1 before the first
            // rebuild.
            for (int i = 0; i < _chart.Series.Count; i++)
            {
                ChangeLineType(i, 0);
                ChangeSerieThickness(i, 1);
            }

            // RebuildSeries throws OperationCanceledException when the reload is cancelled or all
            // graphics threads are aborted.
            try //it may throw a cancellation exception
            {
                RebuildSeries(); // update the series values           
            }
            catch (OperationCanceledException)
            {
                //if the execution was cancelled we handle here, throwing and catching the exception
            }
        }

        public override void UpdateSeries()
        {
            // This overwrites the cache, so the next rebuild uses these series instead of fetching
            // them.
            dataPointSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
        }

        /// <summary>
        /// Actual method that does that job for setting the series.
        /// </summary>
        private void RebuildSeries()
        {
            // Cancellation and the global abort are checked before anything changes. Both throw
            // OperationCanceledException to the caller.
            cancellationToken.ThrowIfCancellationRequested();
            if (ConfigSuite.RuntimeConfiguration.Program.AbortAllGraphicsThreads)
                throw new OperationCanceledException();

            if (disposed)
                return;

            if (!isRegistered)
                return;

            // The flag is cleared before any work, so a pass that throws on cancellation is not
            // repeated until the next InitReloadChart.
            isRegistered = false;

            if (dataPointSeries == null)
                dataPointSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            // When the counts differ, the loaded series are added to the chart. When they match,
            // the existing chart series are kept and only their data is swapped.
            if (dataPointSeries.Count != _chart.Series.Count)
            {
                // the chart has other series, add the new ones
                for (int i = 0; i < dataPointSeries.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    DataPointSeries newSeries = dataPointSeries[i];

                    // Series styles are built only at runtime. At design time the default style
                    // stays.
                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        newSeries.DataPointStyle = BuildSeriesStyle(i, newSeries);

                    AddSeries(newSeries);
                    // Axis setup waits for Loaded because ActualDependentRangeAxis is only
                    // available once the series is in the visual tree.
                    newSeries.Loaded += OnSeriesLoaded;
                }
            }
            else
            {
                for (int i = 0; i < dataPointSeries.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    DataPointSeries newSeries = dataPointSeries[i];

                    //we set the ItemsSource of the actual series to the newSeries ItemsSource (a reference)
                    DataPointSeries actualChartSeries = _chart.Series[i] as DataPointSeries;
                    // A chart series that is not a DataPointSeries is skipped, so its data is left
                    // as it was.
                    if (actualChartSeries == null)
                        continue;

                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        actualChartSeries.DataPointStyle = BuildSeriesStyle(i, actualChartSeries);

                    // Clearing first forces a property change, even when the new ItemsSource is
                    // the same reference as the current one.
                    actualChartSeries.ItemsSource = null;
                    actualChartSeries.ItemsSource = newSeries.ItemsSource;
                }

                // Min/max values are refreshed here only for swapped series. Added series get them
                // in OnSeriesLoaded.
                UpdateSeriesMinMaxValues();
            }

            UpdateTitle();

            // Axis colour is applied 100 ms later, and only when it is not black.
            if (!Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
                Task.Delay(100).ContinueWith(OnAxisColorTaskCompleted); //we delay a little because it doesnt load automatically

            updateSeriesStyle();
            SetLegendItemStyle();
            SetNotificationChanges();

            // The cache is dropped so the next pass fetches fresh series, unless UpdateSeries or
            // InitReloadChart fills it first.
            dataPointSeries = null;
        }

        /// <summary>
        /// Builds the data point style of a series
        /// </summary>
        /// <param name="index">index of the series in the configuration</param>
        /// <param name="newSeries">series to style</param>
        /// <returns>the data point style</returns>
        private Style BuildSeriesStyle(int index, DataPointSeries newSeries)
        {
            Style style = new Style();
            // In Manual mode only the background colour is set. No markers or base data point
            // style are used, and a null colour keeps the default.
            if (Config.SubType.SelectedIndex == (int)ConfigSubType.Manual)
            {
                if (Config.Series[index].Color != null)
                    style.Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[index].Color));
            }
            else
            {
                if (Config.ShowMarkers.Value)
                {
                    style = PropChartConfig.GetDataPointStyleWithMarker(newSeries, Config.Series[index].Color, ValidateTagList(Config.Series[index].Values), NumberOfDecimals.Value);
                }
                else
                {
                    style = PropChartConfig.GetDataPointStyle();
                    if (Config.Series[index].Color != null)
                        style.Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[index].Color));
                }
            }

            return style;
        }

        void OnSeriesLoaded(object sender, RoutedEventArgs e)
        {
            UpdateLanguageChanged();

            if ((sender as LineSeries) != null)
            {
                // Only linear axes are extended to include zero. Other axes, such as logarithmic
                // ones, keep their range.
                if (((LineSeries)sender).ActualDependentRangeAxis as LinearAxis != null)
                    ((LinearAxis)((LineSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
            }
            if ((sender as ScatterSeries) != null)
            {
                if (((ScatterSeries)sender).ActualDependentRangeAxis as LinearAxis != null)
                    ((LinearAxis)((ScatterSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
            }
            updateRoundValues();
            updateGridLinesVisibility();
            UpdateSeriesMinMaxValues();
        }
    }
}
