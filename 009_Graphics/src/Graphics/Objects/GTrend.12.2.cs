/*
 * Switches a trend element between viewing and editing. Activation hands the engine to the trend
 * and loads its context menu, then wires the mouse and load handlers. It adds the configured
 * initial pens with Y ranges chosen by tag type and works out the start of the visible window from
 * a fixed or tag-bound initial or end date. It then subscribes the trend data and starts the
 * maintenance thread. Deactivation reverses this in order, and it relies on the date tags and
 * their events kept in fields by activation.
 */
using System;
using System.Threading;
using System.Windows;

using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Graphics.Objects
{
    /// <summary>
    /// GTrend - basic graphic element to the representation of data trends (multiple tags)
    /// </summary>
    #region GTrend
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Subscriber

        /// <summary>
        /// Enable data viewing
        /// </summary>
        /// <param name="e">Reference to the engine</param>
        /// <param name="activate">Active / Inactive</param>
        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            // The engine is passed to the trend wrapper in both branches, before any pen or data
            // subscription happens.
            suiteTrendObject.SetEngine(e);

            // Switch when editing or viewing
            if (activate)
            {
                // The plotter's intentional-load flag is forced on only while the context menu
                // loads, then restored to its previous value, so loading the menu leaves the flag
                // as it was.
                bool loadedIntensionally = suiteTrendObject.trendObject.Plotter.IsLoadedIntensionally;
                suiteTrendObject.trendObject.Plotter.IsLoadedIntensionally = true;
                suiteTrendObject.LoadContextMenu();
                suiteTrendObject.trendObject.Plotter.IsLoadedIntensionally = loadedIntensionally;

                ((FrameworkElement)suiteTrendObject.trendObject.Plotter.MouseNavigation).Loaded += AttachMouseHandlers;

                // The viewport and the trend's user-defined duration both start from the same
                // configured initial duration.
                suiteTrendObject.trendObject.Plotter.Viewport.InitialDuration = TrendDefinitions.InitialDuration;
                suiteTrendObject.trendObject.g_userDefDuration = TrendDefinitions.InitialDuration;

                // Associate the loaded event with the plotter initialization
                suiteTrendObject.Loaded += OnLoaded;

                // Initial pens are added while holding the lock on the pen collection.
                // AddingInicialPens stays raised for the whole loop and is lowered before colours
                // are updated once for the full set.
                lock (suiteTrendObject.trendObject.Penas)
                {
                    // Initial Charging Pen
                    suiteTrendObject.trendObject.AddingInicialPens = true;
                    foreach (Pena pena in TrendDefinitions.InitialPens)
                    {
                        // Each pen gets the compiled object, the data-source handler and the
                        // screen tags when a parent document exists. It is subscribed to the
                        // engine before its tag type is read.
                        pena.CompiledObject = CompiledObject;
                        pena.DataSourceChanged += OnDataSourceChanged;

                        if (ParentDocument != null)
                            pena.ScreenTags = ParentDocument.ScreenTags.Dic;

                        pena.Subscribe(e, activate);

                        String ttype = ViewerTagManager.GetTagType(pena.OriginalTag);
                        // Boolean pens get a fixed range of -0.2 to 1.2, so values 0 and 1 sit
                        // just inside the plot edges. Integer and Float pens take their limits
                        // from tag properties 9 and 10 only when those parse as doubles; otherwise
                        // the limits are left unchanged.
                        if (ttype == "Boolean")
                        {
                            pena.InitialMin = new Nullable<double>(-0.2);
                            pena.InitialMax = new Nullable<double>(1.2);
                        }
                        else if (ttype == "Integer" || ttype == "Float")
                        {
                            double v;
                            if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 9, false).Value.ToString(), out v))
                            {
                                pena.InitialMin = v;
                            }
                            if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 10, false).Value.ToString(), out v))
                            {
                                pena.InitialMax = v;
                            }
                        }

                        // A pen is added only after its range is set, and its SPC pens are
                        // initialized right after it.
                        suiteTrendObject.trendObject.AddPena(pena, activate);
                        suiteTrendObject.InitializeSpcPens(pena);
                    }
                    suiteTrendObject.trendObject.AddingInicialPens = false;

                    suiteTrendObject.trendObject.UpdatePenColors(null);
                }

                suiteTrendObject.trendObject.Duration = TrendDefinitions.InitialDuration;
                // The interval is computed from the element width after Duration is set, so it
                // uses the new duration.
                suiteTrendObject.trendObject.CalculateInterval(Size._Width);

                // The default start is the initial duration back from now; for example, 10:00 with
                // a one-hour duration gives 09:00. The date settings below may replace it.
                DateTime startDateSub = DateTime.Now - TrendDefinitions.InitialDuration;

                // Initial date [TagInitialDate]
                String initialDate = trendDefinitions.TagInitialDate;
                if (!string.IsNullOrEmpty(initialDate))
                {
                    // A leading @ marks a tag reference, and every @ is stripped to get the tag
                    // name. A historical clock event marked TagInitialDate routes the tag's
                    // changes to this handler. The event is built even if the tag is not found,
                    // but the subscription and start date apply only when it is.
                    if (initialDate.StartsWith("@"))
                    {
                        initialDateTag = ViewerTagManager.GetTagProperty(initialDate.Replace("@", ""), 0, true);

                        tagEvent = e.CreateEvent(EngEventType.CLOCK, TagEventType.HISTORICAL);
                        tagEvent.Info = initialDateTag;
                        tagEvent.Handler = this;
                        tagEvent.Aux = "TagInitialDate";

                        if (initialDateTag != null)
                        {
                            initialDateTag.Subscribe(tagEvent, activate, false);
                            startDateSub = initialDateTag.ValueDateTime;
                            suiteTrendObject.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                    }
                    else
                    {
                        // A literal date is parsed with the project date-time format in the
                        // current thread culture. On failure a configuration error is logged,
                        // naming the element and the start date, which keeps its earlier value.
                        try
                        {
                            String dateformat = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            startDateSub = DateTime.ParseExact(initialDate, dateformat, Thread.CurrentThread.CurrentCulture);
                            suiteTrendObject.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                        catch (Exception)
                        {
                            String m = String.Format(StringTable.Trend_Error_Parse_InitialDate, Name.Text, startDateSub.ToLongDateString());
                            GraphicEditorReference gr = new GraphicEditorReference();
                            MessageData mr = new MessageData(m, ParentDocument != null ? ParentDocument.Name : "", gr);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.CONFIGURATION_ERROR, mr);
                        }
                    }
                }

                // End date [TagEndDate]
                String endDate = trendDefinitions.TagEndDate;
                // The end date is handled after the initial date, so when both are set the end
                // date decides the start: start equals end minus the initial duration. For
                // example, an end of 12:00 with two hours gives 10:00. A default end value yields
                // a default start, because subtracting from DateTime.MinValue would throw.
                if (!string.IsNullOrEmpty(endDate))
                {
                    if (endDate.StartsWith("@"))
                    {
                        endDateTag = ViewerTagManager.GetTagProperty(endDate.Replace("@", ""), 0, true);

                        secondTagEvent = e.CreateEvent(EngEventType.CLOCK, TagEventType.HISTORICAL);
                        secondTagEvent.Info = endDateTag;
                        secondTagEvent.Handler = this;
                        secondTagEvent.Aux = "TagEndDate";

                        if (endDateTag != null)
                        {
                            endDateTag.Subscribe(secondTagEvent, activate, false);
                            DateTime endValue = endDateTag.ValueDateTime;
                            startDateSub = endValue != default(DateTime) ? endValue - TrendDefinitions.InitialDuration : default(DateTime);
                            suiteTrendObject.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            String dateformat = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                            DateTime x = DateTime.ParseExact(endDate, dateformat, Thread.CurrentThread.CurrentCulture);
                            startDateSub = x != default(DateTime) ? x - TrendDefinitions.InitialDuration : default(DateTime);
                            suiteTrendObject.trendObject.Plotter.Viewport.AxisChanged = true;
                        }
                        catch (Exception)
                        {
                            String m = String.Format(StringTable.Trend_Error_Parse_EndDate, Name.Text, startDateSub.ToLongDateString());
                            GraphicEditorReference gr = new GraphicEditorReference();
                            MessageData mr = new MessageData(m, ParentDocument != null ? ParentDocument.Name : "", gr);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.CONFIGURATION_ERROR, mr);
                        }
                    }
                }

                // The interaction time is reset just before the trend data is subscribed.
                lastInteractionTime = DateTime.Now;

                // Caching is passed on only when a parent document exists and reports caching.
                bool isCaching = ParentDocument != null && ParentDocument.IsCaching;
                suiteTrendObject.trendObject.Subscribe(true, isCaching, startDateSub, TrendDefinitions.StartCursor, true, true);

                // Initialize the thread in charge of maintaining active trend
                suiteTrendObject.StartThread();
            }
            else
            {
                // The maintenance thread is stopped before pens, date tags and trend data are
                // unsubscribed.
                suiteTrendObject.StopThread();

                // Every pen now in the trend is unsubscribed and loses its data-source handler,
                // not only the initial pens.
                foreach (Pena pena in suiteTrendObject.trendObject.Penas)
                {
                    pena.DataSourceChanged -= OnDataSourceChanged;

                    if (ParentDocument != null)
                        pena.ScreenTags = ParentDocument.ScreenTags.Dic;

                    pena.Subscribe(e, activate);
                }

                // Each date tag is unsubscribed only when both the tag and its event were set
                // during activation.
                if (initialDateTag != null && tagEvent != null)
                {
                    initialDateTag.Subscribe(tagEvent, false, false);
                }

                if (endDateTag != null && secondTagEvent != null)
                {
                    endDateTag.Subscribe(secondTagEvent, false, false);
                }

                suiteTrendObject.trendObject.Subscribe(false, false, DateTime.Now, false, true, true);

                // The load handler is detached last, so a later activation does not attach
                // OnLoaded a second time.
                suiteTrendObject.Loaded -= OnLoaded;
            }
        }

        #endregion

    }
    #endregion

}
