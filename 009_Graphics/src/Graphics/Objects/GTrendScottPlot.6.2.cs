/*
 * Connects a trend plot object to the runtime engine when it is subscribed or unsubscribed. Each
 * configured pen is linked to this object's compiled object and screen tags and subscribed, and
 * then the plot itself is subscribed. On activation the method works out the time window the plot
 * starts with. The initial and end date settings are each either a tag reference starting with
 * '@', whose engine event comes back to this object as its handler, or literal text parsed in the
 * project's date-time format. A usable end date takes precedence over the initial date, and SPC
 * pens are initialized last.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using InteractiveGraphicsEditor;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Threading;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region IGObject

        /// <summary>
        /// The same method serves subscribing (activate true) and unsubscribing (false). Pens and
        /// the plot receive the flag as given, but the date window is only computed when
        /// activating.
        /// </summary>
        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            var initialPens = this.trendDefinitions.InitialPens.GetEnumerator();
            Pena pen;

            try
            {
                while (initialPens.MoveNext())
                {
                    pen = initialPens.Current;
                    // Each pen shares this object's compiled object and reports data source
                    // changes to Pen_DataSourceChanged.
                    pen.CompiledObject = this.CompiledObject;
                    pen.DataSourceChanged += new Pena.DataSourceChangedDelegate(this.Pen_DataSourceChanged);

                    // Without a parent document, the pen's screen tags are left as they were.
                    if (this.ParentDocument != null)
                        pen.ScreenTags = this.ParentDocument.ScreenTags.Dic;
                    pen.Subscribe(e, activate);
                }
            }
            finally
            {
                initialPens.Dispose();
            }

            this.plotObject?.Subscribe(e, activate);

            // Unsubscribing stops here, so the date tags below are neither looked up nor
            // subscribed.
            if (!activate)
                return;

            // The default window ends now and spans the configured duration. For example, a 1-hour
            // duration at 10:00 gives a start of 09:00.
            TimeSpan duration = this.trendDefinitions.InitialDuration;
            DateTime refInitialDate = DateTime.Now - duration;

            this.plotObject.TagInitialDate = this.trendDefinitions.TagInitialDate;

            if (!string.IsNullOrEmpty(this.plotObject.TagInitialDate))
            {
                // A leading '@' marks a tag name, and every '@' is removed before the lookup.
                if (this.plotObject.TagInitialDate.StartsWith('@'))
                {
                    this.initialDateTag = ViewerTagManager.GetTagProperty(this.plotObject.TagInitialDate.Replace("@", ""), 0, true);
                    this.initialDateEvent = e.CreateEvent(EngEventType.ProcessData, TagEventType.PRIMARY_OUTPUT);
                    this.initialDateEvent.Info = this.initialDateTag;
                    this.initialDateEvent.Handler = this;
                    // Aux lets the shared event handler tell which date tag changed.
                    this.initialDateEvent.Aux = "TagInitialDate";

                    // If the lookup returns null, the event exists but nothing is subscribed and
                    // the default start is kept.
                    if (this.initialDateTag != null)
                    {
                        this.initialDateValue = this.initialDateTag.ValueDateTime;
                        this.initialDateTag.Subscribe(this.initialDateEvent, activate, false);
                        refInitialDate = this.initialDateTag.ValueDateTime;
                    }
                }
                else
                {
                    try
                    {
                        // Text without '@' is parsed as a literal date in the project format under
                        // the current thread culture.
                        string format = ProjectSettingsHandler.DateTimeFormatWithSeparator;

                        refInitialDate = DateTime.ParseExact(this.plotObject.TagInitialDate, format, Thread.CurrentThread.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        // On a parse failure the default start is kept and reported at Info level.
                        string errorMessage = string.Format(StringTable.Trend_Error_Parse_InitialDate, this.Name.Text, refInitialDate.ToLongDateString());
                        MessageData message = new MessageData(errorMessage, this.ParentDocument != null ? this.ParentDocument.Name : "", new GraphicEditorReference());
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, message);
                    }
                }
            }

            this.plotObject.TagEndDate = this.trendDefinitions.TagEndDate;

            if (!string.IsNullOrEmpty(this.plotObject.TagEndDate))
            {
                if (this.plotObject.TagEndDate.StartsWith('@'))
                {
                    this.endDateTag2 = ViewerTagManager.GetTagProperty(this.plotObject.TagEndDate.Replace("@", ""), 0, true);
                    this.endDateEvent = e.CreateEvent(EngEventType.ProcessData, TagEventType.PRIMARY_OUTPUT);
                    this.endDateEvent.Info = this.endDateTag2;
                    this.endDateEvent.Handler = this;
                    this.endDateEvent.Aux = "TagEndDate";

                    if (this.endDateTag2 != null)
                    {
                        this.endDateValue = this.endDateTag2.ValueDateTime;
                        this.endDateTag2.Subscribe(this.endDateEvent, activate, false);

                        // The window is moved so that it ends at the end date, which overrides any
                        // start taken from the initial date. For example, an end of 12:00 with 1
                        // hour gives a start of 11:00. An unset end value resets the start to the
                        // default DateTime.
                        if (this.endDateTag2.ValueDateTime != default(DateTime))
                            refInitialDate = this.endDateTag2.ValueDateTime - this.TrendDefinitions.InitialDuration;
                        else
                            refInitialDate = default(DateTime);
                    }
                }
                else
                {
                    try
                    {
                        string format = ProjectSettingsHandler.DateTimeFormatWithSeparator;

                        DateTime endDate = DateTime.ParseExact(this.plotObject.TagEndDate, format, Thread.CurrentThread.CurrentCulture);

                        // A literal end date shifts the window the same way as the tag value
                        // above.
                        if (endDate != default(DateTime))
                            refInitialDate = endDate - this.TrendDefinitions.InitialDuration;
                        else
                            refInitialDate = default(DateTime);
                    }
                    catch (Exception)
                    {
                        string errorMessage = string.Format(StringTable.Trend_Error_Parse_EndDate, this.Name.Text, refInitialDate.ToLongDateString());
                        MessageData message = new MessageData(errorMessage, this.ParentDocument != null ? this.ParentDocument.Name : "", new GraphicEditorReference());
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, message);
                    }
                }
            }

            // Limits are set here only when no end date is given and the initial date is empty or
            // starts with '#', or when the end date starts with '#'. In the other combinations
            // this method sets no axis limits.
            if (((string.IsNullOrEmpty(this.plotObject.TagInitialDate) || this.plotObject.TagInitialDate.StartsWith('#'))
                    && string.IsNullOrEmpty(this.plotObject.TagEndDate))
                || (!string.IsNullOrEmpty(this.plotObject.TagEndDate) && this.plotObject.TagEndDate.StartsWith('#')))
            {
                this.plotObject.UpdateTime(refInitialDate + duration, duration, "", 2);
                // X limits are OLE Automation dates, e.g. 09:00 to 10:00 for the default 1-hour
                // window at 10:00.
                this.plotObject.SetLimitsX(refInitialDate.ToOADate(), (refInitialDate + duration).ToOADate());
                this.plotObject.SetLimitsY();
            }

            // SPC pens are initialized after the time window is settled, once for every initial
            // pen.
            var spcPens = this.TrendDefinitions.InitialPens.GetEnumerator();

            try
            {
                while (spcPens.MoveNext())
                {
                    this.plotObject.InitializeSpcPens(spcPens.Current);
                }
            }
            finally
            {
                spcPens.Dispose();
            }
        }

        #endregion
    }
}
