/*
 * Drives a bar chart graphic object. On load it forces the bar chart type and then branches: at
 * runtime it starts or cancels a background reload tied to a cancellation token, and in the
 * designer it refreshes the preview and subscribes to property changes. Series are built from
 * Config for the current sub type and decimal count and cached in dataSeries until RebuildSeries
 * puts them on the chart and clears the cache. Each added series reports back through
 * OnChartLoaded, which adjusts language, rounding, grid lines and axes. A polling loop posts
 * _validateChanges to the captured dispatcher every 500 ms until its token is cancelled.
 */
using Editors;

using WPFHelpers.Converters;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;

using Graphics.Objects.ScriptObjects;

using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;

using Kernel.Logic;

using ConfigSuite.AttributeHelper;

namespace Graphics.Objects.ChartObjects {
        public partial class GBarGraph : GAbstractGraph {
        #region Properties
                /// <summary>
                /// Captured from the thread calling InitReloadChart and set to null by
                /// FinalizeReloadChart; the polling loop copies it into a local once per pass, so a
                /// null written concurrently is never dereferenced.
                /// </summary>
                private Dispatcher                                      dispatcher;             // Working thread dispatcher, used to post refreshes
                /// <summary>
                /// A non-null source that is not yet cancelled means a reload is running, which
                /// makes InitReloadChart return early.
                /// </summary>
                private CancellationTokenSource                         cancellationSource;     // Cancellation Token Source, used for thread management
                private CancellationToken                               cancellationToken;      // Cancellation Token, used for thread management
                private bool                                            reloadPending;          // Set when a reload is started
                /// <summary>
                /// Hidden from the property grid; the prefix comes from the localized string table.
                /// </summary>
                [BrowsableAttribute(false)]
                public override string NamePrefix {
                        get { return StringTable.GBarGraph_NamePrefix; }
                }
                /// <summary>
                /// Holds series built by InitReloadChart or UpdateSeries until RebuildSeries adds
                /// them to the chart and resets this field to null.
                /// </summary>
                private List<DataPointSeries>                           dataSeries;                       // XY Chart scv series
                private ExponentialToDoubleConverter                    _toSecExp;
                #endregion
        #region Init, Stop Gaph
                // Supported in IGraphicObject; when contained in a slot 
                // will be called once to proper configuration one
                // element is selected
                protected override void LoadComponentData() {
                        // Nothing is configured when the base viability check fails.
                        if (!base.CheckViability())
                                return;

                        base.LoadComponentData();

                        // Index 3 selects the bar chart type, so any other type chosen in the
                        // config is overwritten on each load.
                        Config.ChartType.SelectedIndex = 3;                                             //Bar chart

                        // A subscribed runtime graph starts the background reload, while an
                        // unsubscribed one cancels any reload still running.
                        if (RuntimeConfiguration.Program.IsRuntime) {
                                if (IsSubscribed)
                                        InitReloadChart();
                                else
                                        FinalizeReloadChart();
                        } else {
                                if (!LogicalCompiler.ValidatingApplication)
                                        UpdatePreview();

                                SetLegendItemStyle();
                                SetNotificationChanges();
                        }

                        if (!LogicalCompiler.ValidatingApplication)
                                updateSeriesStyle();
                }

                protected override void InitReloadChart() {
                        // A second call does nothing while a reload is live; it proceeds only
                        // after FinalizeReloadChart has cancelled the source or the field has been
                        // cleared.
                        if (cancellationSource != null && !cancellationSource.IsCancellationRequested)
                                return;

                        reloadPending = true;

                        // Series are built on the calling thread before the background task
                        // starts.
                        dataSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

                        // CurrentDispatcher belongs to the calling thread, so work posted through
                        // it later runs back on this thread.
                        dispatcher = Dispatcher.CurrentDispatcher;
                        cancellationSource = new CancellationTokenSource();
                        cancellationToken = cancellationSource.Token;

                        // Task.Run skips starting the task if the token is already cancelled; the
                        // same token stays in the field for the running work.
                        Task.Run(RefreshAfterLoad, cancellationToken);
                }

                protected override void FinalizeReloadChart() {
                        if (cancellationSource != null) {
                                // The source is cancelled but not cleared, which lets
                                // InitReloadChart's guard pass on its next call and create a fresh
                                // source; nulling the dispatcher stops further posts.
                                cancellationSource.Cancel();
                                dispatcher = null;
                        }
                }
                #endregion
        #region "IAbstractGObject Implementation"
                /// <summary>
                /// Returns the script interface type that matches the ScriptGridChart wrapper
                /// created below.
                /// </summary>
                public override System.Type getScriptWrapper() {
                        return typeof(IGridChart);
                }
                public override ScriptObjects.IAbstractGObject getScriptWrapperObject() {
                        return new ScriptGridChart(this);
                }
                /// <summary>
                /// Refreshes only the cached series; the chart itself changes when RebuildSeries
                /// runs.
                /// </summary>
                public override void UpdateSeries() {
                        dataSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
                }
                #endregion
        #region Preview Graph
                private void RunPreviewDispatchLoop() {
                        // Local copies pin this loop to the source and token it started with, even
                        // after the fields are replaced.
                        CancellationTokenSource source = cancellationSource;
                        CancellationToken token = cancellationToken;
                        while (true) {
                                try {
                                        // The global abort flag ends the loop at once, without
                                        // clearing the source field.
                                        if (RuntimeConfiguration.Program.AbortAllGraphicsThreads)
                                                return;

                                        // Throwing routes cancellation into the catch below, the
                                        // loop's only exit besides the abort flag.
                                        if (token.IsCancellationRequested)
                                                token.ThrowIfCancellationRequested();

                                        Thread.Sleep(500);

                                        // If FinalizeReloadChart runs during the 500 ms sleep,
                                        // current is null and nothing is posted; the next pass
                                        // sees the cancelled token and exits.
                                        Dispatcher current = dispatcher;
                                        if (current != null && !token.IsCancellationRequested)
                                                current.BeginInvoke(new Action(_validateChanges));
                                } catch (OperationCanceledException) {
                                        // Clears the field only if it still refers to this loop's
                                        // source, so a newer source created by a later
                                        // InitReloadChart survives.
                                        Interlocked.CompareExchange(ref cancellationSource, null, source);
                                        break;
                                }
                        }
                }
                private void RebuildSeries() {
                        // Series are built here only when nothing is cached.
                        if (dataSeries == null)
                                dataSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

                        _chart.Series.Clear();

                        // The foreach casts each element to DataPointSingleSeriesWithAxes; Loaded
                        // is hooked before the series is added so OnChartLoaded sees its load.
                        foreach (DataPointSingleSeriesWithAxes serie in dataSeries) {
                                serie.Loaded += OnChartLoaded;
                                AddSeriesToChart(serie);
                        }

                        UpdateTitle();

                        // Axis colouring runs 100 ms later in a continuation, only when the
                        // selected brush is not Brushes.Black.
                        if (!Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
                                Task.Delay(100).ContinueWith(OnAxisColorTaskCompleted);

                        SetLegendItemStyle();

                        SetNotificationChanges();

                        // Clearing the cache makes the next rebuild read the configuration again.
                        dataSeries = null;
                }
                private void OnChartLoaded(object sender, RoutedEventArgs e) {
                        // These three updates run for every loaded series; the axis handling below
                        // applies only to bar series whose dependent axis is linear.
                        UpdateLanguageChanged();
                        updateRoundValues();
                        updateGridLinesVisibility();

                        if (!(sender is BarSeries) || !(((BarSeries)sender).ActualDependentRangeAxis is LinearAxis))
                                return;

                        // Sub type 0 scales the chart axes; other sub types update the axis
                        // ranges instead.
                        if (Config.SubType.SelectedIndex == 0) {
                                ((LinearAxis)((BarSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
                                ScaleChartAxes();
                        } else {
                                ((LinearAxis)((BarSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
                                UpdateAxisRanges();
                        }
                }
                public void SetNotificationChanges() {
                        #region Graph Properties
                        // Property-changing handlers are registered only in the designer for
                        // unsubscribed graphs, while changed handlers below are registered in
                        // every case.
                        if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime) {
                                Config.ChartType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                                Size.RegisterOnPropertyChanging(ProcessPropertyChanging);
                                Name.RegisterOnPropertyChanging(ProcessPropertyChanging);
                                Config.RegisterOnPropertyChanging(ProcessPropertyChanging);
                                Config.Series.RegisterOnPropertyChanging(ProcessPropertyChanging);
                        }

                        Config.ChartType.RegisterOnPropertyChanged(ProcessPropertyChanged);
                        Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
                        Name.RegisterOnPropertyChanged(ProcessPropertyChanged);
                        Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
                        #endregion
                        #region Series
                        Config.Series.RegisterOnCollectionChanged(Series_CollectionChanged);
                        #endregion
                }
                public void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
                        // Any add, removal, move or reset is reported as a change of the "Series"
                        // property, whatever items were involved.
                        SetChanged("Series");
                }
                private void AddSeriesToChart(DataPointSingleSeriesWithAxes series) {
                        _chart.Series.Add(series);
                }
                #endregion
        #region clone
                public override object Clone() {
                        // Adds nothing to the base clone.
                        return base.Clone();
                }
                #endregion
        }
}
