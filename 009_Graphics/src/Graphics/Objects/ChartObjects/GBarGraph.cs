using Editors;
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Converters;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Internationalization;
using Kernel.Logic;

namespace Graphics.Objects.ChartObjects
{
    public partial class GBarGraph : GAbstractGraph
    {
        #region Fields
#if false // the fields of GBarGraph.8.cs under this version's names (GBarGraph.Members.cs binds the names to them)
        private Dispatcher chartDispatcher;
#endif
#if false // repeat of GBarGraph.8.cs
        private CancellationTokenSource cancellationSource;
        private CancellationToken cancellationToken;
#endif

#if false // the fields of GBarGraph.8.cs under this version's names (GBarGraph.Members.cs binds the names to them)
        private bool isReloading;
#endif

#if false // the fields of GBarGraph.8.cs under this version's names (GBarGraph.Members.cs binds the names to them)
        private List<DataPointSeries> seriesList;
#endif

#if false // the fields of GBarGraph.8.cs under this version's names (GBarGraph.Members.cs binds the names to them)
        private ExponentialToDoubleConverter exponentialConverter;
#endif
        #endregion

        #region Properties

#if false // repeat of GBarGraph.8.cs
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.GBarGraph_NamePrefix; }
        }
#endif

        #endregion

        #region Public Methods
#if false // repeat of GBarGraph.8.cs
        protected override void LoadComponentData()
        {
            // A chart that fails the viability check loads nothing, not even the base data.
            if (!CheckViability())
            {
                return;
            }

            base.LoadComponentData();

            // Set on every load, overriding the stored chart type.
            Config.ChartType.SelectedIndex = 3;

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (IsSubscribed)
                {
                    InitReloadChart();
                }
                else
                {
                    FinalizeReloadChart();
                }
            }
            else
            {
                // Skip the preview while the application is being validated.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    UpdatePreview();
                }

                SetLegendItemStyle();
                SetNotificationChanges();
            }

            if (!LogicalCompiler.ValidatingApplication)
            {
                updateSeriesStyle();
            }
        }

        protected override void InitReloadChart()
        {
            // Step 1 - Have we already called start on the thread?
            if (cancellationSource != null)
            {
                // Step 2 - Has it been started and it is still RUNNING?
                if (!cancellationSource.IsCancellationRequested)
                {
                    return;
                }
            }

            isReloading = true;

            seriesList = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            // CurrentDispatcher belongs to the calling thread, so this must run on the chart's UI
            // thread; every reload tick is posted there.
            chartDispatcher = Dispatcher.CurrentDispatcher;

            cancellationSource = new CancellationTokenSource();
            cancellationToken = cancellationSource.Token;

            // If the token is cancelled before the task starts, the task does not run.
            Task.Run(OnInitialized, cancellationToken);
        }

        protected override void FinalizeReloadChart()
        {
            // Step 1 - If it is null we already closed it!
            if (cancellationSource == null) { return; } // do nothing

            cancellationSource.Cancel();

            // With the dispatcher cleared, a watcher that was asleep when Cancel ran skips its
            // last post instead of reloading a stopped chart.
            chartDispatcher = null;
        }


        public override Type getScriptWrapper()
        {
            return typeof(Objects.ScriptObjects.IGridChart);
        }

        public override ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            return new Objects.ScriptObjects.ScriptGridChart(this);
        }

        public override void UpdateSeries()
        {
            seriesList = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
        }
#endif

        #endregion

        #region Private Methods

        private void RunReloadWatcher()
        {
            var source = cancellationSource;
            var token = cancellationToken;

            while (true)
            {
                try
                {
                    // Leaving through the global abort flag keeps cancellationSource set and
                    // uncancelled, so InitReloadChart will not start another watcher afterwards.
                    if (ConfigSuite.RuntimeConfiguration.Program.AbortAllGraphicsThreads)
                    {
                        break;
                    }

                    token.ThrowIfCancellationRequested();
                    // Cancellation is checked before the 500 ms sleep, so one more tick can follow
                    // Cancel; the cleared dispatcher covers that tick.
                    Thread.Sleep(500);

                    // Copy to a local because FinalizeReloadChart can set chartDispatcher to null
                    // from another thread between the null check and the BeginInvoke call.
                    var dispatcher = chartDispatcher;
                    if (!dispatcher.IsNull())
                    {
                        dispatcher.BeginInvoke(new Action(ReloadChartGuarded));
                    }
                }
                catch (OperationCanceledException) // We cancel the operation in some moments! If not this exception is created and break
                {
                    // Clearing the source here lets a later InitReloadChart start a new watcher,
                    // and makes FinalizeReloadChart a no-op until then.
                    Interlocked.CompareExchange(ref cancellationSource, null, source);
                    break;
                }
            }
        }

#if false // repeat of GBarGraph.8.cs
        private void RebuildSeries()
        {
            if (seriesList == null)
            {
                seriesList = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
            }

            // Clear first so each tick replaces the series instead of adding to them.
            _chart.Series.Clear();

            foreach (DataPointSingleSeriesWithAxes tmp in seriesList)
            {
                tmp.Loaded += OnChartLoaded;

                AddSeriesToChart(tmp);
            }

            UpdateTitle();
            // The axis color is applied 100 ms later, and only when it is not black.
            if (!Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
            {
                // The system does not seem to like changing the color when it loaded is called...
                Task.Delay(100).ContinueWith(OnFirstTaskCompleted);
            }

            SetLegendItemStyle();
            SetNotificationChanges();

            // Dropping the list makes the next rebuild read the series from Config again, so a
            // list set by InitReloadChart or UpdateSeries is used for one rebuild only.
            seriesList = null;
        }

        public void SetNotificationChanges()
        {
            // Handlers are registered only for a subscribed chart, and only at runtime.
            if (IsSubscribed == false)
            {
                return;
            }

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                Name.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Name.RegisterOnPropertyChanging(ProcessPropertyChanging);

                Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Size.RegisterOnPropertyChanging(ProcessPropertyChanging);

                Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Config.RegisterOnPropertyChanging(ProcessPropertyChanging);

                Config.ChartType.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Config.ChartType.RegisterOnPropertyChanging(ProcessPropertyChanging);

                Config.Series.RegisterOnPropertyChanging(ProcessPropertyChanging);

                // To update the Chart Label
                Config.Series.RegisterOnCollectionChanged(Series_CollectionChanged);
            }
        }

        public void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetChanged("Series");
        }

        private void AddSeriesToChart(DataPointSingleSeriesWithAxes tmp)
        {
            _chart.Series.Add(tmp);
        }
#endif

        #endregion
        #region Handlers

#if false // repeat of GBarGraph.8.cs
        private void OnChartLoaded(object sender, RoutedEventArgs e)
        {
            UpdateLanguageChanged();

            updateRoundValues();

            updateGridLinesVisibility();

            if (sender is BarSeries && ((BarSeries)sender).ActualDependentRangeAxis is LinearAxis)
            {
                // With sub type 0 the value axis is stretched to include zero, so negative values
                // draw from the origin, and the bar layout is refreshed.
                if (Config.SubType.SelectedIndex == 0)
                {
                    // https://social.msdn.microsoft.com/Forums/en-US/3e3e6031-b768-4fa6-ac43-66ce3eec0370/displaying-negative-values-on-a-columnseries?forum=silverlightbeta
                    // https://silverlight.codeplex.com/SourceControl/latest?appliedFilter=Discussions%5b31550%5d#botc/ToolkitSource/Source/DataVisualization/Charting/NumericAxis.cs
                    ((LinearAxis)((BarSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;

                    UpdateBarSeriesLayout();
                }
                else
                {
                    // https://social.msdn.microsoft.com/Forums/en-US/3e3e6031-b768-4fa6-ac43-66ce3eec0370/displaying-negative-values-on-a-columnseries?forum=silverlightbeta
                    // https://silverlight.codeplex.com/SourceControl/latest?appliedFilter=Discussions%5b31550%5d#botc/ToolkitSource/Source/DataVisualization/Charting/NumericAxis.cs
                    ((LinearAxis)((BarSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
                }

                UpdateAxisRange();
            }
        }
#endif

        #endregion


        #region IClonable Interface Extensions
#if false // repeat of GBarGraph.8.cs
        public override object Clone()
        {
            return base.Clone();
        }
#endif
        #endregion

    }
}
