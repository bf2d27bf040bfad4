/*
 * Releases the trend object's resources and reacts to tag events that move its time range. Dispose
 * detaches this object's change handlers from each brush, its expression and the other property
 * holders, then disposes and nulls them. The inner plot gets the same disposing flag before the
 * base class cleans up. ProcessEvent reads the start or end date from the tag carried by an event.
 * The shared disposed flag stops both methods from working on an object that has already been torn
 * down.
 */
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// A second call returns at once, so nothing is unregistered or disposed twice. When
        /// disposing is false, only the base class cleanup runs and the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            // Handlers are removed before each holder is disposed and nulled, so a late change
            // notification cannot reach this object after teardown.
            if (disposing)
            {
                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // A brush's expression raises its own change events, so this object's handlers
                    // are removed from it separately, and only when the brush has one.
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (plotAreaBrush != null)
                {
                    plotAreaBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    plotAreaBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (plotAreaBrush.Expression != null)
                    {
                        plotAreaBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        plotAreaBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    plotAreaBrush.Dispose();
                    plotAreaBrush = null;
                }

                if (fontColorBrush != null)
                {
                    fontColorBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    fontColorBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (fontColorBrush.Expression != null)
                    {
                        fontColorBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        fontColorBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    fontColorBrush.Dispose();
                    fontColorBrush = null;
                }

                if (gridColorBrush != null)
                {
                    gridColorBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    gridColorBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (gridColorBrush.Expression != null)
                    {
                        gridColorBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        gridColorBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    gridColorBrush.Dispose();
                    gridColorBrush = null;
                }

                if (legendBackgroundBrush != null)
                {
                    legendBackgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    legendBackgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (legendBackgroundBrush.Expression != null)
                    {
                        legendBackgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        legendBackgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    legendBackgroundBrush.Dispose();
                    legendBackgroundBrush = null;
                }

                // The legend border colour is torn down the same way as the brushes above,
                // expression included.
                if (legendBorderColor != null)
                {
                    legendBorderColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    legendBorderColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (legendBorderColor.Expression != null)
                    {
                        legendBorderColor.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        legendBorderColor.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    legendBorderColor.Dispose();
                    legendBorderColor = null;
                }

                // The decimals setting has no expression, so only its own two handlers are
                // removed.
                if (numberOfDecimals != null)
                {
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }

                // Besides the change handlers, the refresh time also carries an integer
                // value-accept handler, and that is removed as well.
                if (refreshTime != null)
                {
                    refreshTime.UnregisterAcceptValueIntEvent(AcceptValueIntEvent);
                    refreshTime.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    refreshTime.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    refreshTime.Dispose();
                    refreshTime = null;
                }

                if (trendDefinitions != null)
                {
                    trendDefinitions.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    trendDefinitions.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // The screen tag lookup handler is detached as well as the change handlers
                    // before the definitions are disposed.
                    trendDefinitions.UnregisterOnGetScreenTag(ScreenTags);
                    trendDefinitions.Dispose();
                    trendDefinitions = null;
                }

                if (trendShownSettings != null)
                {
                    trendShownSettings.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    trendShownSettings.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // These settings are not disposed here. Their change notifications are
                    // switched off and the reference is dropped.
                    trendShownSettings.SetNotificationChanges(false);
                    trendShownSettings = null;
                }

                // The inner plot is disposed with the same flag, so its managed cleanup follows
                // this object's.
                if (trendPlot != null)
                {
                    trendPlot.Dispose(disposing);
                    trendPlot = null;
                }
            }
            // The base class is disposed last, after every member that still held this object's
            // handlers has let go. The flag is set only after that.
            base.Dispose(disposing);
            disposed = true;
        }

        public void ProcessEvent(IEvent ev)
        {
            // Events that arrive after disposal are ignored, because the date setters would reach
            // members that are now null.
            if (disposed)
            {
                return;
            }
            // Only events whose Info is a tag property are handled. Anything else, including null
            // Info, is dropped.
            ITagProperty tagProperty = ev.Info as ITagProperty;
            if (tagProperty == null)
            {
                return;
            }
            // Aux chooses which end of the range to move, and the string comparison is exact and
            // case-sensitive. For example, Aux "TagInitialDate" passes the tag's date to
            // UpdateStartDate. Any other Aux value changes nothing.
            if (ev.Aux == "TagInitialDate")
            {
                UpdateStartDate(tagProperty.ValueDateTime);
            }
            else if (ev.Aux == "TagEndDate")
            {
                // An event with Aux "TagEndDate" sends the tag's date-time value to UpdateEndDate.
                UpdateEndDate(tagProperty.ValueDateTime);
            }
        }
    }
}
