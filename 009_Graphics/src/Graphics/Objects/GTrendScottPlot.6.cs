/*
 * Configures a trend plot once it has loaded and builds a design-time preview of its pens.
 * OnLoaded runs a single time, starts the fake-point timer with the refresh time, then derives a
 * start time from date tags or fixed date strings and sets the X and Y limits from it.
 * UpdatePreview clears every pen, then calls RebuildPreviewSignals with the initial duration.
 * RebuildPreviewSignals gives each configured pen a random three-point signal ending at the
 * current time. All three methods work on the shared trendPlot and trendDefinitions fields.
 */
using System;
using System.Threading;
using System.Windows;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (trendPlot == null)
                return;

            // Unsubscribing here means later Loaded events no longer reach this handler through
            // this subscription.
            trendPlot.Loaded -= OnLoaded;

            // Any exception in this block, such as a FormatException from ParseExact, is caught
            // and ignored, so the limits stay as they were.
            try
            {
                // The timer starts before the date checks, so it runs even when neither date
                // string is set.
                trendPlot.InitTimerAddFakePoints(refreshTime.Value);

                if (string.IsNullOrEmpty(trendPlot.TagInitialDate) && string.IsNullOrEmpty(trendPlot.TagEndDate))
                    return;

                TimeSpan span = trendDefinitions.InitialDuration;

                DateTime? start = null;
                // Without tags, the initial date is used only when the end date text is empty;
                // otherwise the end date decides the window.
                bool useInitialDate = string.IsNullOrEmpty(trendPlot.TagEndDate);

                if (initialDateTag != null || endDateTag != null)
                {
                    if (initialDateTag == null)
                        useInitialDate = false;
                    else if (endDateTag == null)
                        useInitialDate = true;
                    else
                        useInitialDate = initialValueCache != initialDateTag.ValueDateTime;
                }

                if (useInitialDate)
                {
                    if (initialDateTag != null)
                        start = initialDateTag.ValueDateTime;
                    else if (!trendPlot.TagInitialDate.StartsWith('#'))
                    {
                        string dateFormatInitial = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                        start = DateTime.ParseExact(trendPlot.TagInitialDate, dateFormatInitial, Thread.CurrentThread.CurrentCulture);
                    }
                }
                else
                {
                    if (endDateTag != null)
                        start = endDateTag.ValueDateTime - TrendDefinitions.InitialDuration;
                    else if (!trendPlot.TagEndDate.StartsWith('#'))
                    {
                        string dateFormatEnd = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                        start = DateTime.ParseExact(trendPlot.TagEndDate, dateFormatEnd, Thread.CurrentThread.CurrentCulture) - TrendDefinitions.InitialDuration;
                    }
                }

                if (start.HasValue)
                {
                    // The shown window runs from start to start plus span, with both ends passed
                    // as OLE Automation dates.
                    trendPlot.UpdateTime(start.Value + span, span, "", 2);
                    trendPlot.SetLimitsX(start.Value.ToOADate(), (start.Value + span).ToOADate());
                    trendPlot.SetLimitsY();
                }
            }
            catch
            {
            }
        }

        private void RebuildPreviewSignals(TimeSpan span)
        {
            if (trendDefinitions == null)
                return;

            if (trendPlot == null)
                return;

            // Registers OnGetScreenTags as the screen-tag callback before the pens are built.
            trendDefinitions.RegisterOnGetScreenTag(new GTrendDefinitions.ScreenTags(OnGetScreenTags));

            // Example: a 90 s span gives 30 s, so the points sit at now minus 60 s, now minus 30 s
            // and now.
            double seconds = span.TotalSeconds / 3d;

            int count = TrendDefinitions.InitialPens.Count;
            // With no pens, only the scale button is updated, but the limits and cursor below are
            // still set.
            if (count <= 0)
            {
                trendPlot.UpdateBtnScale(trendPlot.IsMultipleScales);
            }
            else
            {
                for (int i = 0; i < count; ++i)
                {
                    Pena pena = TrendDefinitions.InitialPens[i];

                    // Random Y values in the range −100 to 100 match the fixed Y limits set below.
                    double[] xs1 = ScottPlot.Generate.RandomSample(3, -100d, 100d);

                    double[] xs2 = new double[] { DateTime.Now.AddSeconds(-2d * seconds).ToOADate(), DateTime.Now.AddSeconds(-seconds).ToOADate(), DateTime.Now.ToOADate() };

                    // Only the first pen gets a true final argument.
                    ScottPlot.Plottables.SignalXY signalXY = trendPlot.CreateSignalXY(xs2, xs1, pena, i == 0);
                    pena.InitScottPlotSource();
                    pena.ScottPlotSource.SignalXY = signalXY;
                    trendPlot.Pens.Add(pena);

                    trendPlot.UpdatePenColors(pena);
                }
            }

            trendPlot.SetLimits(DateTime.Now.Add(-span).ToOADate(), DateTime.Now.ToOADate(), -100d, 100d, -1);

            if (trendDefinitions.StartCursor)
            {
                TimeSpan spanCursor = TrendDefinitions.InitialDuration;
                // The cursor span is the duration divided by 90; for example, 90 minutes gives one
                // minute.
                trendPlot.SetCursor(spanCursor.Divide(90d));
            }
            else
            {
                trendPlot.RemoveCursor();
            }
        }

        public void UpdatePreview()
        {
            if (trendPlot == null)
                return;

            // Every pen is removed first so that the rebuild does not add the same pens to Pens
            // again.
            trendPlot.RemoveAllPens();

            TimeSpan span = trendDefinitions.InitialDuration;
            
            RebuildPreviewSignals(span);
            trendPlot.Refresh();
        }
    }
}
