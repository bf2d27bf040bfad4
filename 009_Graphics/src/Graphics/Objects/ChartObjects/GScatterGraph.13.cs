using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Editors.PropertyObjects;
using Graphics.Objects.ScriptObjects;
using WPFHelpers.Converters;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
#if false // repeat of GScatterGraph.cs
        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;

            #region scatter graph

            base.LoadComponentData();
            Config.ChartType.SelectedIndex = 4;
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                // At runtime the chart is driven by the update loop: subscribed elements start it
                // and others stop it. Preview and legend setup below are skipped.
                if (IsSubscribed)
                    InitReloadChart();
                else
                    FinalizeReloadChart();
                return;
            }

            if (!LogicalCompiler.ValidatingApplication)
                UpdatePreview();
            SetLegendItemStyle();

            #endregion scatter graph

            SetNotificationChanges();
        }
#endif

        #region properties

#if false // repeat of GScatterGraph.cs
        [Browsable(false)]
        public override string NamePrefix => StringTable.GScatterGraph_NamePrefix;

        [Browsable(false)]
        public List<DataPointSeries> ChartDataPointSeries => chartSeries;
#endif

        #endregion properties

        #region private members

#if false // repeat of GScatterGraph.cs
        Dispatcher dispatcher;
        CancellationTokenSource cancellationSource;
        CancellationToken cancellationToken;
#endif
        bool needsRefresh;

        List<DataPointSeries> chartSeries;

#if false // repeat of GScatterGraph.cs
        ExponentialToDoubleConverter exponentialConverter;
#endif

        bool hasPendingUpdate;

        static readonly DateTime createdAt;

        #endregion private members

        #region methodes

        #region scatter graph

#if false // repeat of GScatterGraph.cs
        protected override void InitReloadChart()
        {
            // Only one update loop may run at a time. A new one starts only when no source exists
            // yet or the previous one has been cancelled by FinalizeReloadChart.
            if (cancellationSource != null && !cancellationSource.IsCancellationRequested)
                return;

            needsRefresh = true;
            chartSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);

            // Captures the dispatcher of the calling thread before the loop starts on the thread
            // pool.
            dispatcher = Dispatcher.CurrentDispatcher;
            cancellationSource = new CancellationTokenSource();
            cancellationToken = cancellationSource.Token;

            Task.Run(RunUpdateLoop, cancellationToken);

            // For sub type 1 the base preview is also drawn immediately.
            if (Config.SubType.SelectedIndex == 1)
                base.UpdatePreview();
        }

        protected override void FinalizeReloadChart()
        {
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                // The source is kept, now cancelled, so the guard in InitReloadChart lets a later
                // reload start a new loop.
                dispatcher = null;
            }
        }
#endif

        #region script wrapper

#if false // repeat of GScatterGraph.cs
        public override Type getScriptWrapper()
        {
            return typeof(IScatterGraph);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGScatterGraph(this);
        }
#endif

        #endregion script wrapper

        #region compile methods

#if false // repeat of GScatterGraph.cs
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // Every series is reset to a plain line of thickness 1 before the series styles are
            // rebuilt.
            for (int i = 0; i < _chart.Series.Count; ++i)
            {
                ChangeLineType(i, (int)StyleHelper.GraphLineTypes.LINE);
                ChangeSerieThickness(i, 1);
            }

            // A cancelled rebuild is expected during shutdown and leaves the init values already
            // applied.
            try
            {
                RebuildSeriesStyles();
            }
            catch (OperationCanceledException)
            {
            }
        }
        
        public override void UpdateSeries()
        {
            chartSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
        }
#endif

        #endregion compile methods

        void RebuildSeriesStyles()
        {
            // Cancellation is reported by throwing, either from the token or from the global abort
            // flag. SetObjectInitValues catches it.
            cancellationToken.ThrowIfCancellationRequested();

            if (RuntimeConfiguration.Program.AbortAllGraphicsThreads)
                throw new OperationCanceledException();

            if (disposed)
                return;

            // The flag is consumed once per InitReloadChart, so later calls do nothing until a
            // reload sets it again.
            if (!needsRefresh)
                return;

            needsRefresh = false;

            if (chartSeries == null)
            {
                chartSeries = Config.GetSeries(Config.SubType.SelectedIndex, NumberOfDecimals.Value);
            }

            // When the counts differ, the chart does not yet hold these series, so each one is
            // added and wired for axis setup. Otherwise the existing series are restyled and
            // re-fed in place.
            if (chartSeries.Count != _chart.Series.Count)
            {
                for (int i = 0; i < chartSeries.Count; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var ser = chartSeries[i];

                    // Point styles are set only at runtime; in the editor the series keep their
                    // default styling.
                    if (RuntimeConfiguration.Program.IsRuntime)
                    {
                        var style = CreateSeriesStyle(i, ser);

                        if (style != new Style())
                            ser.DataPointStyle = style;
                    }

                    AddSeriesToChart(ser);

                    ser.Loaded += ConfigureSeriesAxes;
                }
            }
            else
            {
                for (int i = 0; i < chartSeries.Count; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var serie = chartSeries[i];

                    DataPointSeries ser = _chart.Series[i] as DataPointSeries;
                    if (ser != null)
                    {
                        if (RuntimeConfiguration.Program.IsRuntime)
                        {
                            var style = CreateSeriesStyle(i, ser);

                            if (style != new Style())
                                ser.DataPointStyle = style;
                        }

                        // Clearing ItemsSource first makes the series rebind even when the new
                        // source is the same collection instance.
                        ser.ItemsSource = null;
                        ser.ItemsSource = serie.ItemsSource;
                    }
                }

                UpdateSeriesMinMaxValues();
            }

            UpdateTitle();

            if (!Config.AxisColor.SelectedBrush.Equals(Brushes.Black))
            {
                // Axis colour is applied after a 100 ms delay, and only when it is not the default
                // black.
                Task.Delay(100).ContinueWith(OnAxisColorChanged);
            }

            updateSeriesStyle();
            SetLegendItemStyle();
            SetNotificationChanges();

            // Dropping the list makes the next rebuild fetch fresh series from Config instead of
            // reusing these.
            chartSeries = null;
        }

        /// <summary>
        /// Builds the point style for series i. Sub type 0 only sets the series colour. Other sub
        /// types use a marker style when markers are shown, or else the plain data point style with
        /// the colour added. A null colour adds no background setter.
        /// </summary>
        Style CreateSeriesStyle(int i, DataPointSeries ser)
        {
            Style style = new Style();
            if (Config.SubType.SelectedIndex == 0)
            {
                if (Config.Series[i].Color != null)
                {
                    style.Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[i].Color));
                }
            }
            else
            {
                if (Config.ShowMarkers.Value)
                {
                    style = PropChartConfig.GetDataPointStyleWithMarker(ser, Config.Series[i].Color, ValidateFloatTagList(Config.Series[i].Values), NumberOfDecimals.Value);
                }
                else
                {
                    style = PropChartConfig.GetDataPointStyle();

                    if (Config.Series[i].Color != null)
                    {
                        style.Setters.Add(new Setter(Control.BackgroundProperty, Config.Series[i].Color));
                    }
                }
            }

            return style;
        }
        #endregion scatter graph
        #endregion methodes
    }
}
