using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TrendObject = Microsoft.Research.DynamicDataDisplay.TrendObject.AbstractTrendObject;

namespace Graphics.Objects
{
    public partial class GTrend :
        AbstractGObjectWithoutAction, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
#if false // repeat of GTrend.2.2.cs
        protected override void LoadComponentData()
        {
            // If the viability check fails, nothing below runs: no layout is applied, no handlers
            // are wired and no backgrounds are set.
            if (!base.CheckViability())
            {
                return;
            }

            base.LoadComponentData();

            suiteTrend.trendObject.ToolbarGridPosition = TrendDefinitions.ToolbarGridIndex;

            suiteTrend.trendObject.ShowToolbar = TrendDefinitions.ShowToolbar;

            suiteTrend.trendObject.TrendGridPosition = TrendDefinitions.TrendGridIndex;

            suiteTrend.trendObject.TimestampAreaGridPosition = TrendDefinitions.TimestampAreaGridIndex;

            suiteTrend.trendObject.ShowTimestampArea = TrendDefinitions.ShowTimestampArea;

            suiteTrend.trendObject.PenAreaGridPosition = TrendDefinitions.PenAreaGridIndex;

            suiteTrend.trendObject.ShowPenArea = TrendDefinitions.ShowPenArea;

            suiteTrend.trendObject.ShowMultipleScales = trendDefinitions.ShowMultipleScales;

            suiteTrend.trendObject.TagInitialDate = trendDefinitions.TagInitialDate;

            suiteTrend.trendObject.TagEndDate = trendDefinitions.TagEndDate;

            suiteTrend.trendObject.SpcThickness = trendDefinitions.SpcThickness;

            suiteTrend.trendObject.SpcLineInxexStyle = trendDefinitions.SpcIndexLineStyle;

            suiteTrend.CompiledObject = CompiledObject;

            ((Plotter)suiteTrend.trendObject.Plotter).IsSubscribed = base.IsSubscribed;

            // Only a subscribed (live) chart gets mouse, resize and history handlers and its
            // initial pens. Otherwise the chart is wired for screen-tag lookups instead.
            if (base.IsSubscribed)
            {
                ((UIElement)suiteTrend).PreviewMouseWheel += new MouseWheelEventHandler(HandleMouseWheel);

                ((UIElement)suiteTrend).PreviewMouseRightButtonDown += new MouseButtonEventHandler(HandleMouseDown);

                ((FrameworkElement)suiteTrend).SizeChanged += new SizeChangedEventHandler(HandleSizeChanged);

                suiteTrend.trendObject.Multiplier = ProjectSettingsHandler.TrendPointsMultipliersDouble;

                suiteTrend.trendObject.CalculateInterval(new double?(Size._Width));

                suiteTrend.trendObject.IsHitTest = true;

                suiteTrend.trendObject.NumberOfDecimals = NumberOfDecimals.Value;

                // Existing pens are removed before the initial pens are set up on the plotter.
                RemoveAllPens();

                foreach (Pena pena in TrendDefinitions.InitialPens)
                {
                    // Each initial pen's source covers InitialDuration ending at the current time.
                    pena.InitializeSource(suiteTrend.trendObject.Plotter, TrendDefinitions.InitialDuration, DateTime.Now);

                    pena.NumberOfDecimals = NumberOfDecimals.Value;
                }

                suiteTrend.trendObject.RegisterGetHistoryEvent(new TrendObject.GetHistoryHandler(ScheduleHistoryUpdate));
            }
            else
            {
                suiteTrend.RegisterOnGetScreenTag(new SuiteTrendObject.ScreenTags(GetScreenTags));

                TrendDefinitions.RegisterOnGetScreenTag(new GTrendDefinitions.ScreenTags(GetScreenTags));

                // Outside runtime, hit testing is turned off. The false IsSubscribed value is also
                // passed on for change notifications.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    suiteTrend.trendObject.IsHitTest = false;

                    trendDefinitions.SetNotificationChanges(base.IsSubscribed);
                }
            }

            // A dynamically changed brush is left alone here, so only a static brush is applied
            // directly.
            if (!backgroundBrush.DynamicChanged)
            {
                ((Control)suiteTrend).Background = backgroundBrush.SelectedBrush;
            }

            if (!plotAreaBrush.DynamicChanged)
            {
                ((Plotter)suiteTrend.trendObject.Plotter).CentralGrid.Background = plotAreaBrush.SelectedBrush;
            }

            // GIF backgrounds are created whether or not the brushes are dynamic.
            backgroundBrush.CreateGifBackground(suiteTrend);

            plotAreaBrush.CreateGifBackground(((Plotter)suiteTrend.trendObject.Plotter).CentralGrid);

            Background.UpdateImageSource();

            PlotAreaBrush.UpdateImageSource();
        }

        public void Play()
        {
            suiteTrend.trendObject.Play();
        }

        public void Pause()
        {
            suiteTrend.trendObject.Pause();
        }

        public void PlayNow()
        {
            // The end date moves to now before playback resumes, so the view jumps to the present.
            suiteTrend.trendObject.EndDate = DateTime.Now;

            suiteTrend.trendObject.Play();
        }
#endif

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // A null or empty tag adds no pen and logs nothing.
            if (string.IsNullOrEmpty(tagName))
            {
                return;
            }

            // Line style must be 0..4. Other values fall back to 0 and are logged, and the pen is
            // still added.
            if (lineStyle < 0 || lineStyle > 4)
            {
                lineStyle = 0;
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICS, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameterCreate, ConfigSuite.Internationalization.StringTable.Trend_LineStyleParameter, tagName));
            }

            // Marker must be 0..2. Other values fall back to 0 and are logged.
            if (marker < 0 || marker > 2)
            {
                marker = 0;
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICS, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameterCreate, ConfigSuite.Internationalization.StringTable.Trend_MarkerParameter, tagName));
            }

            // An out-of-range sigma is always reset to 2. It is logged only when deviation is
            // shown, because otherwise the value has no visible effect.
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                if (showSpcDev)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICS, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameterCreate, ConfigSuite.Internationalization.StringTable.Trend_SpcSigmaDeviationParameter, tagName));
                }
                spcDevSigma = 2;
            }

            Pena pena = new Pena(null);

            pena.OriginalTag = tagName;

            pena.Tag = tagName;

            pena.CompiledObject = CompiledObject;

            pena.NumberOfDecimals = NumberOfDecimals.Value;

            // This placeholder description is stored as empty text.
            if (description == "?????")
            {
                description = string.Empty;
            }

            pena.Description = description;

            pena.OriginalTag = pena.Tag;

            pena.IndexLineStyle = lineStyle;

            pena.Thickness = thickness;

            pena.IsInterpol = interpol;

            pena.IndexMarkerType = marker;

            pena.ShowInLegend = showLegend;

            pena.SPC_Min = showSpcMin;

            pena.SPC_Max = showSpcMax;

            pena.SPC_Average = showSpcAvg;

            pena.SPC_StandardDeviation = showSpcDev;

            // Sigma is stored zero-based, so 1..3 becomes index 0..2, and the default of 2 becomes
            // 1.
            pena.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;

            // A colour string the converter rejects falls back to black and is logged, so the pen
            // is still created.
            try
            {
                var bc1 = new BrushConverter();
                pena.PenColor = bc1.ConvertFromString(penColor) as SolidColorBrush;
            }
            catch (Exception)
            {
                var bc2 = new BrushConverter();
                pena.PenColor = bc2.ConvertFromString("Black") as SolidColorBrush;
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.GRAPHICS, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameterCreate, ConfigSuite.Internationalization.StringTable.Trend_PenColorParameter, tagName));
            }

            // A loaded chart initializes the pen at once. Before loading, the pen is queued in
            // penProperties with an empty property set instead.
            if (suiteTrend.IsLoaded)
            {
                InitializePena(pena);
                pena.Initialized = true;
                return;
            }

            if (penProperties == null)
            {
                penProperties = new Dictionary<IPena, Dictionary<string, string>>();
            }

            var pens = penProperties;
            lock (pens)
            {
                // A pen that is already a key is not added twice.
                if (!penProperties.ContainsKey(pena))
                {
                    penProperties.Add(pena, new Dictionary<string, string>());
                }
            }
        }
    }
}
