/*
 * Provides part of a line-chart graphic object that manages SPC pens, keeps two date tags aligned
 * with the chart's visible time range, and throttles mouse navigation on the plotter. It also
 * swaps a pen's data source in and out of its line graph, and exposes sizes, script wrappers,
 * cloning and property-grid properties. Most members reach the chart through
 * suiteTrendObject.trendObject, which holds the plotter, the date range and the SPC pen
 * dictionary. The worker methods share the cancellationSource and cancellationToken fields with
 * the background loops that read them.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Graphics.Objects
{
    /// <summary>Graph object to display data of one or more variables as a line chart.</summary>
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region RightButtonMenu
        /// <summary>
        /// Derives an SPC pen from an existing pen, registers it under that pen in DicPenasSpc
        /// (creating the list on first use), and only then adds it to the trend.
        /// </summary>
        private void AddPena(IPena pena, string key, System.Windows.Media.SolidColorBrush newBrush, TimeSpan interval, DateTime initialDate)
        {
            GPropBrush brush = new GPropBrush();
            // The brush keeps the RGB of newBrush at half its alpha: alpha 255 gives 127.5, which
            // the byte cast truncates to 127.
            brush.SelectedBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)(newBrush.Color.A * 0.5), newBrush.Color.R, newBrush.Color.G, newBrush.Color.B));
            
            Pena newPen = new Pena(brush);
            // The new tag joins the parent pen's tag and the key with an underscore, so tag "A"
            // and key "k" give "A_k".
            newPen.Tag = pena.Tag + "_" + key;
            newPen.ShowInLegend = false;
            newPen.IsSpc = true;
            // The source is initialized against the plotter with the given interval and start date
            // before the pen is added to the chart.
            newPen.InitializeSource(suiteTrendObject.trendObject.Plotter, interval, initialDate);
            
            if (suiteTrendObject.trendObject.DicPenasSpc.ContainsKey(pena))
            {
                List<IPena> spcPenas = suiteTrendObject.trendObject.DicPenasSpc[pena];
                spcPenas.Add(newPen);
                suiteTrendObject.trendObject.DicPenasSpc[pena] = spcPenas;
            }
            else { 
                List<IPena> spcPenas = new List<IPena>();
                spcPenas.Add(newPen);
                suiteTrendObject.trendObject.DicPenasSpc.Add(pena, spcPenas);
            }
            suiteTrendObject.trendObject.AddPena(newPen, true);
        }

        /// <summary>
        /// Loops until disposed, copying the chart's InitialDate and EndDate into the bound tags
        /// once per second. Each date is written only when the tag differs, and nothing is written
        /// while WaitingTagChanges is set, so pending tag-driven changes are not overwritten.
        /// </summary>
        private void RunTagSync()
        {
            try
            {
                while (!disposed)
                {
                    // ThrowIfCancellationRequested raises OperationCanceledException, which leaves
                    // the loop through the catch below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    if (suiteTrendObject != null && !suiteTrendObject.trendObject.WaitingTagChanges)
                    {
                        if (initialDateTag != null)
                        {
                            if (initialDateTag.ValueDateTime != suiteTrendObject.trendObject.InitialDate)
                            {
                                initialDateTag.Value = suiteTrendObject.trendObject.InitialDate;
                            }
                        }
                        if (endDateTag != null)
                        {
                            // WaitingTagChanges is read again here, right before the end date is
                            // written.
                            if (endDateTag.ValueDateTime != suiteTrendObject.trendObject.EndDate && !suiteTrendObject.trendObject.WaitingTagChanges)
                            {
                                endDateTag.Value = suiteTrendObject.trendObject.EndDate;
                            }
                        }
                    }
                    // Because of the one-second sleep, a cancel or dispose is noticed up to about
                    // a second late.
                    Thread.Sleep(1000);
                }
            } catch (OperationCanceledException)
            {
                // Clears the source after cancellation so that StopWorker finds nothing left to
                // cancel.
                cancellationSource = null;
            }
        }
        /// <summary>
        /// Creates a fresh token source on each start and stores its token in a field, which the
        /// worker loop checks. The task is started with that token, so it does not run if the token
        /// is already cancelled.
        /// </summary>
        private void StartWorker()
        {
            cancellationSource = new CancellationTokenSource();
            cancellationToken = cancellationSource.Token;
            _ = Task.Run(RefreshTrend, cancellationToken);
        }
        /// <summary>
        /// Cancels the current source and clears it; a second call does nothing while
        /// cancellationSource is null.
        /// </summary>
        private void StopWorker()
        {
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                cancellationSource = null;
            }
        }

        /// <summary>
        /// Handles only events whose Info is an ITagProperty, and uses Aux to choose which date of
        /// the chart to update from the tag's DateTime value. Any other Aux is ignored.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            if (disposed)
            { 
                return;
            }
            ITagProperty aux = ev.Info as ITagProperty;
            if (aux == null)
            {
                return;
            }
            switch (ev.Aux)
            {
                case "TagInitialDate":
                    UpdateInitialDate(aux.ValueDateTime);
                    break;
                case "TagEndDate":
                    UpdateEndDate(aux.ValueDateTime);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Blocks mouse-move navigation for two seconds after lastInteractionTime, or whenever the
        /// trend refuses mouse actions, by marking the event handled. For example, with the last
        /// interaction at 10:00:00, a move at 10:00:01 is swallowed, while one at 10:00:03 is
        /// forwarded.
        /// </summary>
        private void OnMouseMoveScale(object sender, MouseEventArgs e)
        {
            if (suiteTrendObject == null)
                return;
            if (lastInteractionTime.AddSeconds(2) > DateTime.Now || !suiteTrendObject.trendObject.CanHandleMouseAction)
            { 
                e.Handled = true;
                return;
            }
            // Flags the viewport as changing scale before the move is handed to the plotter's
            // mouse navigation.
            suiteTrendObject.trendObject.Plotter.Viewport.IsChangingScale = true;
            suiteTrendObject.trendObject.Plotter.MouseNavigation.HandleMouseMove(e);
        }
        /// <summary>
        /// Uses the same guard as OnMouseMoveScale but forwards nothing; it only marks the preview
        /// mouse-down handled to stop its routing.
        /// </summary>
        private void OnMouseDownHandled(object sender, MouseEventArgs e)
        {
            if (suiteTrendObject == null)
                return;

            if (lastInteractionTime.AddSeconds(2) > DateTime.Now || !suiteTrendObject.trendObject.CanHandleMouseAction)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Has the signature of a routed event handler and registers both mouse handlers on the
        /// parent of the plotter's mouse navigation. The preview handler runs during tunneling,
        /// before the element's own mouse-down handlers.
        /// </summary>
        private void AttachMouseHandlers(object sender, RoutedEventArgs e)
        {
            Mouse.AddMouseMoveHandler(suiteTrendObject.trendObject.Plotter.MouseNavigation.Parent, OnMouseMoveScale);
            Mouse.AddPreviewMouseDownHandler(suiteTrendObject.trendObject.Plotter.MouseNavigation.Parent, OnMouseDownHandled);
        }

        #endregion

        /// <summary>
        /// When isStarting is true, detaches the pen's source, stores the returned graph in args
        /// and stops the pen's thread. When it is false, reloads history, reattaches the pen to
        /// args.graph and restarts the thread.
        /// </summary>
        private void OnDataSourceChanged(DataSourceChangedArgs args)
        {
            // The cast throws if args.pen is not a Pena.
            Pena pen = (Pena)args.pen;
            switch (args.isStarting)
            {
                case true:
                    args.graph  = suiteTrendObject.trendObject.RemoveSourceFromLineGraph(pen);
                    suiteTrendObject.StopPenaThread(ref pen);
                    break;
                case false:
                    // History for the chart's current range and interval is loaded before the
                    // source is attached, so the graph starts with data.
                    pen.GetHistory(suiteTrendObject.trendObject.InitialDate, suiteTrendObject.trendObject.EndDate, suiteTrendObject.trendObject.Interval, suiteTrendObject.trendObject.Dispatcher);
                    suiteTrendObject.trendObject.AddSourceToLineGraph(args.graph, pen);
                    suiteTrendObject.StartPenaThread(ref pen);
                    break;
                default:
                    break;
            }
        }

        #region Impl AbstractGObject

        /// <summary> To get a default size.</summary>
        /// <returns>To return default size.</returns>
        public override Size getDefaultSize()
        {
            return new Size(400.0, 400.0);
        }

        /// <summary> To get a minimum size.</summary>
        /// <returns>To return a minimum size.</returns>
        public override Size getMinimumSize()
        {
            return new Size(145.0, 100.0);
        } // Represented in pixels

        /// <summary>
        /// The scripting side sees this object through the IGTrend interface;
        /// getScriptWrapperObject builds a new ScriptGTrend around this instance on each call.
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(IGTrend);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGTrend(this);
        }
        #endregion


        /// <summary>To create a copy of the object with same values.</summary>
        /// <returns>To return a copy of object.</returns>       
        public override object Clone()
        {
            // After the base clone, each composite setting is cloned separately so that the copy
            // does not share it with the original. Each cast uses "as", so a Clone returning
            // another type leaves that property null.
            GTrend copy = (GTrend)base.Clone();
            copy.TrendDefinitions = this.TrendDefinitions.Clone() as GTrendDefinitions;
            copy.Background = this.Background.Clone() as GPropBrush;
            copy.PlotAreaBrush = this.PlotAreaBrush.Clone() as GPropBrush;
            copy.NumberOfDecimals = this.NumberOfDecimals.Clone() as GNumberOfDecimals;
            copy.TrendShownSettings = this.trendShownSettings.Clone() as GTrendShownSettings; 

            return copy;
        }

        /*==================
        ==== PROPERTIES ===
        ==================*/
        #region INativeProperties

        /// <summary>To get the converter of GTrend.</summary>
        [AttributeCategory("Category_Converter")]
        [AttributeDescription("Description_GTrend_Converter")]
        [OrderCategory(9999)]
        public GTrendConverter Converter
        {
            get
            {
                // Read-only; it returns the stored converter field.
                return this.converter;
            }
        }

        /// <summary>To get/set configuration of GTrend.</summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        [AttributeDisplayName("DisplayName_TrendDefinitions")]
        [AttributeDescription("Description_TrendDefinitions")]
        [AttributeTooltip("PropertyGrid_Config_TrendConfiguration")]
        public GTrendDefinitions TrendDefinitions
        {
            get { return this.trendDefinitions; }
            set { this.trendDefinitions = value;}
        }

        /// <summary>To get/set configuration of GTrend.</summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_TrendCustomizeArea")]
        [OrderCategory(2)]
        [AttributeDisplayName("DisplayName_TrendShownSettings")]
        [AttributeDescription("Description_TrendShownSettings")]
        public GTrendShownSettings TrendShownSettings
        {
            get { return this.trendShownSettings; }
            set { 
                    this.trendShownSettings = value;
            }
        }

        /// <summary>To get/set background of the trend.</summary>
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return this.backgroundBrush; }
            set {
                // Each brush assignment is wrapped in SetChanging and SetChanged notifications.
                SetChanging("TRBackground");
                this.backgroundBrush = value;
                SetChanged("Background");
            }
        }

        /// <summary>To get/set background of the trend Area.</summary>
        [Browsable(false)]
        [AttributeDisplayName("DisplayName_PlotAreaBrush")]
        [AttributeDescription("Description_PlotAreaBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_PlotArea")]
        public GPropBrush PlotAreaBrush
        {
            get { return this.plotAreaBrush; }
            set { 
                SetChanging("TRPlotAreaBrush");
                this.plotAreaBrush = value;
                SetChanged("PlotAreaBrush"); 
            }
        }

        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Category_Brushes)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDescription("Description_GBrushes")]
        public GBrushes _Brushes
        {
            // Creates the brushes wrapper lazily on first access and returns null once the object
            // is disposed.
            get
            {
                if (disposed) return null;
                if (brushes == null) brushes = new GBrushes(this);
                return brushes;
            }
        }
        #endregion

        /*=========================
        == From INumberOfDecimal ==
        ========================= */
        #region INumberOfDecimal

        /// <summary>To get/set the number of decimals to be used to represent the numeric value.</summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get { return this.numberOfDecimals; }
            set { this.numberOfDecimals = value; } // Object with properties type / Limit Value and number of decimals
        }
        #endregion        
    }
}
