/*
 * Connects a trend chart to the runtime engine and disconnects it again. On activation it prepares
 * the plotter and registers each configured pen with handlers. It gives each pen an initial
 * vertical range based on its tag type. It then works out the start of the visible window from
 * fixed date texts or from '@'-prefixed tags, subscribes the trend object and starts its thread.
 * On deactivation it stops the thread first, then unsubscribes the pens, the date tags and the
 * trend object. The date-tag events name this object as their handler and carry "TagInitialDate"
 * or "TagEndDate" in Aux so the two can be told apart.
 */
using System;
using System.Threading;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Trend;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using ProjectSettingsHandler = ConfigSuite.ProjectSettings.ProjectSettingsHandler;

namespace Graphics.Objects
{
    /// <summary>
    /// Representa un gráfico de tendencias.
    /// </summary>
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region IEventHandler Members

        /// <summary>
        /// Subscribe.
        /// </summary>
        /// <param name="e">Engine used for the subscription.</param>
        /// <param name="activate">True to activate, false to deactivate.</param>
        public override void Subscribe(IEngine e, bool activate)
        {
            // The base subscription runs before anything else, in both directions.
            base.Subscribe(e, activate);

            // suiteTrend.UASubscribe is called on activation and on deactivation alike, without
            // the activate flag.
            this.suiteTrend.UASubscribe(e);

            if (activate)
            {
                // IsLoadedIntensionally is forced to true only for the LoadContextMenu call, then
                // put back to whatever value it had, so loading the menu leaves the flag as it
                // was.
                var isLoaded = this.suiteTrend.trendObject.Plotter.IsLoadedIntensionally;
                this.suiteTrend.trendObject.Plotter.IsLoadedIntensionally = true;

                this.suiteTrend.LoadContextMenu();

                this.suiteTrend.trendObject.Plotter.IsLoadedIntensionally = isLoaded;

                // These handlers are added on each activation and only OnLoadedApplyPenSettings is
                // removed on deactivation, so AttachMouseHandlers can be attached once per
                // activation.
                suiteTrend.trendObject.Plotter.MouseNavigation.Loaded += this.AttachMouseHandlers;

                suiteTrend.trendObject.Plotter.Viewport.InitialDuration = TrendDefinitions.InitialDuration;

                this.suiteTrend.trendObject.g_userDefDuration = TrendDefinitions.InitialDuration;

                suiteTrend.Loaded += this.OnLoadedApplyPenSettings;

                // The pen collection stays locked for the whole batch. AddingInicialPens is true
                // while the configured pens are added, and colours are recomputed once with
                // UpdatePenColors(null) after the flag is cleared.
                lock (this.suiteTrend.trendObject.Penas)
                {
                    this.suiteTrend.trendObject.AddingInicialPens = true;

                    foreach (Pena pena in TrendDefinitions.InitialPens)
                    {
                        pena.CompiledObject = this.CompiledObject;
                        pena.DataSourceChanged += this.OnDataSourceChanged;

                        // Without a parent document the pen keeps whatever ScreenTags it already
                        // had.
                        if (this.ParentDocument != null)
                        {
                            pena.ScreenTags = this.ParentDocument.ScreenTags.Dic;
                        }

                        pena.Subscribe(e, activate);

                        var tagType = ViewerTagManager.GetTagType(pena.OriginalTag);
                        // Boolean tags get a fixed range of -0.2 to 1.2, so 0 and 1 sit just
                        // inside the plot edges.
                        if (tagType == "Boolean")
                        {
                            pena.InitialMin = -0.2;
                            pena.InitialMax = 1.2;
                        }
                        else if (tagType == "Integer" || tagType == "Float")
                        {
                            // For numeric tags, the values GetTagProperty returns for indexes 9
                            // and 10 become InitialMin and InitialMax only when their text parses
                            // as a double. Otherwise the pen keeps its previous limits. Other tag
                            // types keep them as well.
                            if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 9, false).Value.ToString(), out var min))
                            {
                                pena.InitialMin = min;
                            }

                            if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 10, false).Value.ToString(), out var max))
                            {
                                pena.InitialMax = max;
                            }
                        }

                        this.suiteTrend.trendObject.AddPena(pena, activate);
                        this.suiteTrend.InitializeSpcPens(pena);
                    }

                    this.suiteTrend.trendObject.AddingInicialPens = false;
                    this.suiteTrend.trendObject.UpdatePenColors(null);
                }

                // The window width starts at the configured duration, and the interval is computed
                // from the object's width.
                this.suiteTrend.trendObject.Duration = TrendDefinitions.InitialDuration;

                this.suiteTrend.trendObject.CalculateInterval(Size._Width);

                // This is the default start when no date text is given. For example, with a
                // one-hour InitialDuration at 10:00 the window starts at 09:00.
                var initialDateTime = DateTime.Now - TrendDefinitions.InitialDuration;

                var initialDateText = this.trendDefinitions.TagInitialDate;
                if (!string.IsNullOrEmpty(initialDateText))
                {
                    // A text starting with '@' names a tag. The '@' is stripped and the tag's
                    // current date value becomes the start. Any other text is parsed as a literal
                    // date.
                    if (initialDateText.StartsWith('@'.ToString()))
                    {
                        // Replace prefix and subscribe to the tag
                        this.initialDateTag = ViewerTagManager.GetTagProperty(initialDateText.Replace('@'.ToString(), ""), 0, true);

                        // The event is created even when the tag lookup returns null, but it is
                        // subscribed only for a tag that exists. The deactivation branch checks
                        // both before unsubscribing.
                        this.firstTagEvent = e.CreateEvent(EngEventType.Value, TagEventType.Asynchronous);
                        this.firstTagEvent.Info = this.initialDateTag;
                        this.firstTagEvent.Handler = this;
                        this.firstTagEvent.Aux = "TagInitialDate";

                        if (this.initialDateTag != null)
                        {
                            this.initialDateTag.Subscribe(this.firstTagEvent, activate, false);
                            initialDateTime = this.initialDateTag.ValueDateTime;
                            suiteTrend.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            var format = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            // ParseExact uses the project's date format with the current thread
                            // culture. On failure the start stays at the default, and a warning
                            // naming the object and that fallback date is logged.
                            initialDateTime = DateTime.ParseExact(initialDateText, format, Thread.CurrentThread.CurrentCulture);
                            suiteTrend.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                        catch (Exception)
                        {
                            var text = string.Format(StringTable.Trend_Error_Parse_InitialDate, this.Name.Text, initialDateTime.ToLongDateString());
                            var message = new MessageData(text, this.ParentDocument != null ? this.ParentDocument.Name : "", new GraphicEditorReference());
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, message);
                        }
                    }
                }

                // The end date is handled after the start date and overwrites initialDateTime, so
                // when both are set the end date decides the window. The start becomes end minus
                // InitialDuration; for example, an end of 10:00 with one hour gives 09:00.
                var endDateText = this.trendDefinitions.TagEndDate;
                if (!string.IsNullOrEmpty(endDateText))
                {
                    if (endDateText.StartsWith('@'.ToString()))
                    {
                        // Replace prefix and subscribe to the tag
                        this.endDateTag = ViewerTagManager.GetTagProperty(endDateText.Replace('@'.ToString(), ""), 0, true);

                        this.secondTagEvent = e.CreateEvent(EngEventType.Value, TagEventType.Asynchronous);
                        this.secondTagEvent.Info = this.endDateTag;
                        this.secondTagEvent.Handler = this;
                        this.secondTagEvent.Aux = "TagEndDate";

                        if (this.endDateTag != null)
                        {
                            this.endDateTag.Subscribe(this.secondTagEvent, activate, false);
                            // An end tag holding the default DateTime produces a default start
                            // instead of subtracting from it, which would fall below
                            // DateTime.MinValue.
                            initialDateTime = this.endDateTag.ValueDateTime != default(DateTime)
                                ? this.endDateTag.ValueDateTime - TrendDefinitions.InitialDuration
                                : default(DateTime);
                            suiteTrend.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            var format = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            var endDateTime = DateTime.ParseExact(endDateText, format, Thread.CurrentThread.CurrentCulture);
                            initialDateTime = endDateTime != default(DateTime)
                                ? endDateTime - TrendDefinitions.InitialDuration
                                : default(DateTime);
                            suiteTrend.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                        catch (Exception)
                        {
                            // The logged fallback is the start in effect at this point, which can
                            // already come from the initial-date handling above.
                            var text = string.Format(StringTable.Trend_Error_Parse_EndDate, this.Name.Text, initialDateTime.ToLongDateString());
                            var message = new MessageData(text, this.ParentDocument != null ? this.ParentDocument.Name : "", new GraphicEditorReference());
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, message);
                        }
                    }
                }

                this.lastMouseActionTime = DateTime.Now;

                // Caching is used only when a parent document exists and reports IsCaching.
                var useCache = this.ParentDocument != null ? this.ParentDocument.IsCaching : false;

                this.suiteTrend.trendObject.Subscribe(true, useCache, initialDateTime, TrendDefinitions.StartCursor, true, true);

                // The worker thread starts only after the trend object is subscribed with its
                // initial start time.
                this.suiteTrend.StartThread();
            }
            else
            {
                // The thread is stopped before pens and tags are unsubscribed.
                this.suiteTrend.StopThread();

                foreach (Pena pena in this.suiteTrend.trendObject.Penas)
                {
                    pena.DataSourceChanged -= this.OnDataSourceChanged;

                    if (this.ParentDocument != null)
                    {
                        // ScreenTags is set again before the pen unsubscribes, the same as on
                        // activation.
                        pena.ScreenTags = this.ParentDocument.ScreenTags.Dic;
                    }

                    pena.Subscribe(e, activate);
                }

                if (null != this.initialDateTag && null != this.firstTagEvent)
                {
                    this.initialDateTag.Subscribe(this.firstTagEvent, false, false);
                }

                if (null != this.endDateTag && null != this.secondTagEvent)
                {
                    this.endDateTag.Subscribe(this.secondTagEvent, false, false);
                }

                // Deactivation passes DateTime.Now with readPast false, so no historical range is
                // requested while unsubscribing.
                this.suiteTrend.trendObject.Subscribe(
                    activate: false,
                    useAccess: false,
                    initialDateTime: DateTime.Now,
                    readPast: false,
                    forceActualization: true,
                    hideMessage: true);

                suiteTrend.Loaded -= this.OnLoadedApplyPenSettings;
            }
        }

        #endregion
    }
}
