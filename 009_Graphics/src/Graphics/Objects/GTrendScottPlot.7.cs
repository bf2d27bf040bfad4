/*
 * Wires the trend's pens and plot to the engine and, on activation, works out the time window the
 * chart first shows. A start or end date can be a tag reference prefixed with "@", which is read
 * now and then followed through asynchronous events handled by this object, or a literal date
 * string in the project's date format. The resulting start time and the configured duration give
 * the X axis limits, and then each pen is set up on the plot.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            // Pens are wired before the activate check, so deactivation also reaches each pen's
            // Subscribe with activate set to false.
            foreach (Pena pen in trendDefinitions.InitialPens)
            {
                pen.CompiledObject = CompiledObject;
                pen.DataSourceChanged += OnPenDataSourceChanged;
                if (ParentDocument != null)
                {
                    pen.ScreenTags = ParentDocument.ScreenTags.Dic;
                }
                pen.Subscribe(e, activate);
            }

            if (trendPlot != null) trendPlot.Subscribe(e, activate);

            // Deactivation ends here, after pens and plot; the date and axis setup below runs only
            // on activation.
            if (!activate)
                return;

            TimeSpan tspan = trendDefinitions.InitialDuration;

            // Set the initial X axis range
            DateTime dtInitial = DateTime.Now - tspan;

            trendPlot.TagInitialDate = trendDefinitions.TagInitialDate;

            if (!string.IsNullOrEmpty(trendPlot.TagInitialDate))
            {
                // Replace removes every "@" in the text, not just the leading one, before the tag
                // is looked up.
                if (trendPlot.TagInitialDate.StartsWith("@"))
                {
                    initialDateTag = ViewerTagManager.GetTagProperty(trendPlot.TagInitialDate.Replace("@", ""), 0, true);

                    firstTagEvent = e.CreateEvent(EngEventType.Normal, TagEventType.Asynchronous);
                    firstTagEvent.Info = initialDateTag;
                    firstTagEvent.Handler = this;
                    // The Aux text lets the shared event handler tell this start-date event from
                    // the end-date event.
                    firstTagEvent.Aux = "TagInitialDate";

                    if (initialDateTag != null)
                    {
                        // Caches the tag's value at subscription time next to the live
                        // subscription.
                        initialValueCache = initialDateTag.ValueDateTime;

                        initialDateTag.Subscribe(firstTagEvent, activate, false);

                        dtInitial = initialDateTag.ValueDateTime;
                    }
                }
                else
                    try
                    {
                        string dateTimeFormat = ProjectSettingsHandler.DateTimeFormatWithSeparator;

                        // Parsed with the project's separator format and the current thread
                        // culture; if parsing throws, dtInitial keeps its earlier value, which the
                        // logged message shows.
                        dtInitial = DateTime.ParseExact(trendPlot.TagInitialDate, dateTimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
                    }
                    catch (System.Exception)
                    {
                        var msg = string.Format(StringTable.Trend_Error_Parse_InitialDate, Name.Text, dtInitial.ToLongDateString());
                        var r = new GraphicEditorReference();
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, new MessageData(msg, ParentDocument != null ? ParentDocument.Name : "", r));
                    }
            }

            trendPlot.TagEndDate = trendDefinitions.TagEndDate;

            if (!string.IsNullOrEmpty(trendPlot.TagEndDate))
            {
                if (trendPlot.TagEndDate.StartsWith("@"))
                {
                    endDateTag = ViewerTagManager.GetTagProperty(trendPlot.TagEndDate.Replace("@", ""), 0, true);

                    endDateEvent = e.CreateEvent(EngEventType.Normal, TagEventType.Asynchronous);
                    endDateEvent.Info = endDateTag;
                    endDateEvent.Handler = this;
                    endDateEvent.Aux = "TagEndDate";

                    if (endDateTag != null)
                    {
                        endValueCache = endDateTag.ValueDateTime;

                        endDateTag.Subscribe(endDateEvent, activate, false);

                        // An end date fixes the right edge, so the start is end minus duration,
                        // e.g. end 12:00 with one hour gives 11:00; MinValue is kept as is,
                        // because subtracting from DateTime.MinValue would throw.
                        dtInitial = endDateTag.ValueDateTime != DateTime.MinValue ? endDateTag.ValueDateTime - TrendDefinitions.InitialDuration : DateTime.MinValue;
                    }
                }
                else
                    try
                    {
                        var dateTimeFormat = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                        var endDateTime = DateTime.ParseExact(trendPlot.TagEndDate, dateTimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
                        dtInitial = endDateTime != DateTime.MinValue ? endDateTime - TrendDefinitions.InitialDuration : DateTime.MinValue;
                    }
                    catch (System.Exception)
                    {
                        var msg = string.Format(StringTable.Trend_Error_Parse_EndDate, Name.Text, dtInitial.ToLongDateString());
                        var r = new GraphicEditorReference();
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, new MessageData(msg, ParentDocument != null ? ParentDocument.Name : "", r));
                    }
            }

            // A start date that is empty or begins with '#' counts as not fixed.
            bool noFixedStart = string.IsNullOrEmpty(trendPlot.TagInitialDate) || trendPlot.TagInitialDate.StartsWith('#');

            // Axis limits are set here only when no start or end date is fixed, or when the end
            // date begins with '#'.
            if ((noFixedStart && string.IsNullOrEmpty(trendPlot.TagEndDate)) || (!string.IsNullOrEmpty(trendPlot.TagEndDate) && trendPlot.TagEndDate.StartsWith('#')))
            {
                trendPlot.UpdateTime(dtInitial + tspan, tspan, "", 2);

                // X limits are passed as OLE Automation dates, the double form of DateTime, e.g.
                // 09:00 to 10:00 for a one-hour window.
                trendPlot.SetLimitsX(dtInitial.ToOADate(), (dtInitial + tspan).ToOADate());

                trendPlot.SetLimitsY();
            }

            foreach (Pena pena in TrendDefinitions.InitialPens)
            {
                // Runs for every initial pen after the window is set, whether or not the limits
                // block ran.
                trendPlot.InitializeSpcPens(pena);
            }
        }
    }
}
