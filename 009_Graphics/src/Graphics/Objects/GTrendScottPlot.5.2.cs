using System;
using System.Windows;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Runs once when the plot control is first loaded: the handler unsubscribes itself, then
        /// computes a start date and shows a window of InitialDuration from it.
        /// </summary>
        private void OnPlotLoaded(object sender, RoutedEventArgs e)
        {
            if (plotObject == null)
                return;

            // Detached first so a later Loaded event does not reset the window chosen here.
            plotObject.Loaded -= OnPlotLoaded;

            try
            {
                plotObject.InitTimerAddFakePoints(refreshTime.Value);

                if (!string.IsNullOrEmpty(plotObject.TagInitialDate) || !string.IsNullOrEmpty(plotObject.TagEndDate))
                {
                    TimeSpan defaultDuration = trendDefinitions.InitialDuration;
                    DateTime? initialDate = null;
                    bool useInitialTag = string.IsNullOrEmpty(plotObject.TagEndDate);

                    // With both tags bound, the initial tag wins only while initialDateValue
                    // differs from its current value; with one bound, that one is used.
                    if (initialDateTag != null || endDateTag2 != null)
                    {
                        if (initialDateTag == null)
                        {
                            useInitialTag = false;
                        }
                        else if (endDateTag2 == null)
                        {
                            useInitialTag = true;
                        }
                        else
                        {
                            useInitialTag = initialDateValue != initialDateTag.ValueDateTime;
                        }
                    }

                    if (useInitialTag)
                    {
                        if (initialDateTag != null)
                        {
                            // The initial date tag gives the window start directly.
                            initialDate = initialDateTag.ValueDateTime;
                        }
                        else if (!plotObject.TagInitialDate.StartsWith('#'))
                        {
                            string dateTimeFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            initialDate = DateTime.ParseExact(plotObject.TagInitialDate, dateTimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
                        }
                    }
                    else
                    {
                        if (endDateTag2 != null)
                        {
                            // The end tag marks the right edge, so the start is the end minus the
                            // duration, e.g. end 10:00 with 30 min gives 09:30.
                            initialDate = endDateTag2.ValueDateTime - TrendDefinitions.InitialDuration;
                        }
                        else if (!plotObject.TagEndDate.StartsWith('#'))
                        {
                            string dateTimeFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            initialDate = DateTime.ParseExact(plotObject.TagEndDate, dateTimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture) - TrendDefinitions.InitialDuration;
                        }
                    }

                    if (initialDate.HasValue)
                    {
                        // Both calls take the same end, start plus duration, so the time header
                        // and the x limits agree.
                        plotObject.UpdateTime( initialDate.Value + defaultDuration, defaultDuration, "", 2);
                        plotObject.SetLimitsX(initialDate.Value.ToOADate(), (initialDate.Value + defaultDuration).ToOADate());
                        plotObject.SetLimitsY();
                    }
                }
            }
            catch (Exception excep)
            {
                // ignored to avoid problems in the loading of the object.
            }
        }

        private void UpdateSignalData(TimeSpan timeSpanLastSeconds)
        {
            if (trendDefinitions == null)
                return;

            if (plotObject == null)
                return;

            trendDefinitions.RegisterOnGetScreenTag(new GTrendDefinitions.ScreenTags(GetScreenTag));

            // Three samples spread evenly over the span: for 60 s they fall at now-40 s, now-20 s
            // and now.
            double sampleHorizontalDistance = timeSpanLastSeconds.TotalSeconds / 3;

            var penCount = TrendDefinitions.InitialPens.Count;

            // With no pens, only the scale button state is refreshed.
            if (penCount <= 0)
            {
                plotObject.UpdateBtnScale(plotObject.IsMultipleScales);
            }

            for (int i = 0; i < penCount; i++)
            {
                var pen = TrendDefinitions.InitialPens[i];

                // Placeholder y values for the preview, inside the same -100..100 range the y
                // limits use below.
                double[] randomValues = ScottPlot.Generate.RandomSample(3, -100, 100);

                double[] intensities = new double[3];

                intensities[0] = DateTime.Now.AddSeconds(-2 * sampleHorizontalDistance).ToOADate();
                intensities[1] = DateTime.Now.AddSeconds(-sampleHorizontalDistance).ToOADate();
                intensities[2] = DateTime.Now.ToOADate();

                double[] samplePoints = intensities;

                // Only the first pen is created with the flag set to true.
                var signalXy = plotObject.CreateSignalXY(samplePoints, randomValues, pen, i == 0);

                pen.InitScottPlotSource();

                pen.ScottPlotSource.SignalXY = signalXy;

                plotObject.Pens.Add(pen);
                plotObject.UpdatePenColors(pen);
            }

            plotObject.SetLimits((DateTime.Now - timeSpanLastSeconds).ToOADate(), DateTime.Now.ToOADate(), -100, 100, -1);

            if (trendDefinitions.StartCursor)
            {
                // The cursor offset is one ninetieth of the initial duration, e.g. 90 min gives 1
                // min.
                plotObject.SetCursor(TrendDefinitions.InitialDuration.Divide(90));
            }
            else
            {
                plotObject.RemoveCursor();
            }
        }

#if false // repeat of GTrendScottPlot.6.cs
        public void UpdatePreview()
        {
            if (this.plotObject == null)
                return;

            // Pens are cleared first because UpdateSignalData adds every pen again.
            plotObject.RemoveAllPens();
            UpdateSignalData(trendDefinitions.InitialDuration);

            plotObject.Refresh();
        }
#endif
    }
}
