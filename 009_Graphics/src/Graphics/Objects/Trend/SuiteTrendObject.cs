using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Graphics.Dialogs;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.Internationalization;
using Microsoft.Research.DynamicDataDisplay.TrendObject;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// The trend control of GTrend, written from GTrend's calls: the trend object of the
    /// DynamicDataDisplay fork (trendObject is the control itself) with the toolbar and pen columns
    /// the settings show, the pens' live values and the "add pen" entry of the plot's menu.
    /// A pen's tag events queue its values (Pena.PointsToAdd while playing,
    /// Pena.ReceivedPointsOnPaused while paused); the feed started by StartThread moves them into
    /// the pen's source on the control's thread for every pen of the trend but those whose source
    /// is being replaced (StopPenaThread until StartPenaThread), and keeps them as the online values
    /// of the tag (GetTagOnlineValues).
    /// </summary>
    public partial class SuiteTrendObject : AbstractTrendObject
    {
        /// <summary>
        /// Gives the screen tags of the trend's screen.
        /// </summary>
        public delegate DictionaryOfScreenTags ScreenTags();

        public AbstractTrendObject trendObject;

        private readonly List<string> additionalPens;
        private readonly bool showAddPen;
        private readonly DispatcherTimer feedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private readonly List<Pena> stoppedPens = new List<Pena>();
        private readonly Dictionary<string, List<ITimedDataPoint>> onlinePoints = new Dictionary<string, List<ITimedDataPoint>>();
        private ScreenTags getScreenTags;
        private IEngine engine;

        public SuiteTrendObject(List<string> additionalPens, bool showPenArea, bool startPaused, bool showPlay, bool showPause, bool showAddPen,
            bool showSingleMultiScale, bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative,
            bool showCursorColor, bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness,
            bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker,
            bool showShowLegend, bool showHide, bool showSPC, bool showRemove, bool showTagValue)
        {
            trendObject = this;
            this.additionalPens = additionalPens;
            this.showAddPen = showAddPen;
            CustomizeTrend(showPenArea, showPlay, showPause, showAddPen, showSingleMultiScale, showAdjustScale, showPensDatagrid,
                showZoomPositive, showZoomNegative, showCursorColor, showTag, showDescription, showSample, showLineStyle, showThickness,
                showPenColor, showInterpolated, showMin, showCursorValue, showMax, showReset, showMarker, showShowLegend, showHide,
                showSPC, showRemove, showTagValue);
            if (startPaused)
                Pause();
            feedTimer.Tick += (s, e) => FeedPens();
        }

        /// <summary>
        /// The screen's script object, handed to the pens the user adds.
        /// </summary>
        public IDocumentLogic CompiledObject { get; set; }

        public void RegisterOnGetScreenTag(ScreenTags handler)
        {
            getScreenTags += handler;
        }

        public void UnregisterOnGetScreenTag(ScreenTags handler)
        {
            getScreenTags -= handler;
        }

        /// <summary>
        /// The engine the pens the user adds subscribe to.
        /// </summary>
        public void UASubscribe(IEngine e)
        {
            engine = e;
        }

        public void SetEngine(IEngine e)
        {
            UASubscribe(e);
        }

        /// <summary>
        /// The plot's menu: "Add pen" when the settings show it.
        /// </summary>
        public void LoadContextMenu()
        {
            ContextMenu menu = Plotter.DefaultContextMenu;
            if (menu == null)
                return;
            menu.Items.Clear();
            if (!showAddPen)
                return;
            MenuItem addPen = new MenuItem { Header = StringTable.Trend_Menu_AddPen };
            addPen.Click += (s, e) => AddPenFromDialog();
            menu.Items.Add(addPen);
        }

        /// <summary>
        /// Shows the statistic pens the pen's settings select.
        /// </summary>
        public void InitializeSpcPens(Pena pena)
        {
            if (pena == null || !pena.HasSpc)
                return;
            SetUnsetSpcPen(pena, pena.SPC_Min, "Min");
            SetUnsetSpcPen(pena, pena.SPC_Max, "Max");
            SetUnsetSpcPen(pena, pena.SPC_Average, "Average");
            SetUnsetSpcPen(pena, pena.SPC_StandardDeviation, "StandardDeviationPositive");
            SetUnsetSpcPen(pena, pena.SPC_StandardDeviation, "StandardDeviationNegative");
        }

        public void AddPenWithSpc(Pena pena)
        {
            InitializeSpcPens(pena);
        }

        /// <summary>
        /// Starts moving the registered pens' values into their sources.
        /// </summary>
        public void StartThread()
        {
            feedTimer.Start();
        }

        public void StopThread()
        {
            feedTimer.Stop();
        }

        /// <summary>
        /// Stops the feed; every pen is fed again once it restarts.
        /// </summary>
        public void FinalizeThread()
        {
            feedTimer.Stop();
            lock (stoppedPens)
                stoppedPens.Clear();
        }

        /// <summary>
        /// The pen's values are fed (again) into its source.
        /// </summary>
        public void StartPenaThread(ref Pena pena)
        {
            if (pena == null)
                return;
            if (pena.PointsToAdd == null)
                pena.ResetPointsToAdd();
            lock (stoppedPens)
                stoppedPens.Remove(pena);
        }

        /// <summary>
        /// The pen's values wait while its source is replaced.
        /// </summary>
        public void StopPenaThread(ref Pena pena)
        {
            lock (stoppedPens)
            {
                if (pena != null && !stoppedPens.Contains(pena))
                    stoppedPens.Add(pena);
            }
        }

        /// <summary>
        /// The live values the trend took of the tag between the dates.
        /// </summary>
        public List<ITimedDataPoint> GetTagOnlineValues(string tag, DateTime start, DateTime end)
        {
            lock (onlinePoints)
            {
                if (tag == null || !onlinePoints.TryGetValue(tag, out List<ITimedDataPoint> points))
                    return new List<ITimedDataPoint>();
                return points.Where(p => p.Timestamp >= start && p.Timestamp <= end).ToList();
            }
        }

        /// <summary>
        /// Forgets the live values taken so far.
        /// </summary>
        public void FinalizeOnlinePoints()
        {
            lock (onlinePoints)
                onlinePoints.Clear();
        }

        private void FeedPens()
        {
            Pena[] pens;
            lock (stoppedPens)
                pens = Penas.OfType<Pena>().Where(p => !p.IsSpc && !stoppedPens.Contains(p)).ToArray();
            foreach (Pena pena in pens)
            {
                if (pena.Source == null)
                    continue;
                List<ITimedDataPoint> points = Take(pena.PointsToAdd);
                if (!Plotter.Viewport.IsPaused)
                    points.AddRange(Take(pena.ReceivedPointsOnPaused));
                if (points.Count == 0)
                    continue;
                foreach (ITimedDataPoint point in points.OrderBy(p => p.Timestamp))
                    pena.Source.Collection.Add(point);
                lock (onlinePoints)
                {
                    if (!onlinePoints.TryGetValue(pena.Tag, out List<ITimedDataPoint> kept))
                        onlinePoints[pena.Tag] = kept = new List<ITimedDataPoint>();
                    kept.AddRange(points);
                }
            }
        }

        private static List<ITimedDataPoint> Take(List<ITimedDataPoint> queue)
        {
            if (queue == null)
                return new List<ITimedDataPoint>();
            lock (queue)
            {
                List<ITimedDataPoint> taken = new List<ITimedDataPoint>(queue);
                queue.Clear();
                return taken;
            }
        }

        /// <summary>
        /// Asks for a pen (tag, description, line, colour, statistics) and adds it: it reads the tag's
        /// history for the window and its live values.
        /// </summary>
        private void AddPenFromDialog()
        {
            DictionaryOfScreenTags screenTags = getScreenTags?.Invoke();
            TrendPenaDlg dialog = new TrendPenaDlg(new Pena(null), screenTags?.Dic, true, additionalPens == null ? null : new List<string>(additionalPens));
            if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.Edited.Tag))
                return;
            Pena pena = dialog.Edited;
            pena.OriginalTag = pena.Tag;
            pena.CompiledObject = CompiledObject;
            pena.NumberOfDecimals = NumberOfDecimals;
            if (screenTags != null)
                pena.ScreenTags = screenTags.Dic;
            pena.InitializeSource(Plotter, Duration, EndDate);
            if (engine != null)
                pena.Subscribe(engine, true);
            AddPena(pena, true);
            InitializeSpcPens(pena);
            StartPenaThread(ref pena);
            pena.GetHistory(InitialDate, EndDate, Interval, Dispatcher);
            UpdatePenColors(Penas.IndexOf(pena));
        }
    }
}
