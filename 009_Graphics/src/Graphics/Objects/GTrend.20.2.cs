/*
 * Tears down a GTrend chart object once. When disposing is true, it unhooks this object's handlers
 * from each child object it owns, then disposes those children and clears their fields. The
 * children are the decimals setting, the trend definitions, the suite trend control with its
 * plotter and pens, the shown settings, the converter, and three brushes with their expressions.
 * Unless already disposed, it then calls the base class and sets the disposed flag. Each removal
 * builds a new delegate over the same instance method, and a new delegate matches the original by
 * target and method, so no stored delegate references are needed.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.TrendObject;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, before touching any field the first call already set to
            // null.
            if (disposed)
                return;
            // With disposing false, all managed cleanup is skipped and only the base Dispose and
            // the flag update run.
            if (disposing)
            {
                if (numberOfDecimals != null)
                {
                    // Handlers are removed before the child is disposed and its field cleared;
                    // every child below follows this same order.
                    numberOfDecimals.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    numberOfDecimals.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }

                if (trendDefinitions != null)
                {
                    trendDefinitions.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    trendDefinitions.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    // Trend definitions also hold a screen-tag callback to GetScreenTags, which
                    // must be released along with the property handlers.
                    trendDefinitions.UnregisterOnGetScreenTag(new GTrendDefinitions.ScreenTags(GetScreenTags));
                    trendDefinitions.Dispose();
                    trendDefinitions = null;
                }

                if (suiteTrendObject != null)
                {
                    if (suiteTrendObject.trendObject != null)
                    {
                        if (suiteTrendObject.trendObject.Penas != null)
                        {
                            // Indexed walk over the pens; an entry that is not a Pena becomes null
                            // through the as cast and is skipped.
                            for (int i = 0; i < suiteTrendObject.trendObject.Penas.Count; i++)
                            {
                                var p = suiteTrendObject.trendObject.Penas[i] as Pena;

                                if (p != null)
                                {
                                    p.DataSourceChanged -= new Pena.DataSourceChangedDelegate(OnDataSourceChanged);
                                }
                            }
                        }
                        // Plotter and MouseNavigation are dereferenced without checks, so both
                        // must exist whenever trendObject is non-null.
                        suiteTrendObject.trendObject.Plotter.MouseNavigation.Loaded -= new RoutedEventHandler(AttachMouseHandlers);
                        suiteTrendObject.trendObject.UnregisterGetHistoryEvent(new AbstractTrendObject.GetHistoryHandler(ScheduleHistoryUpdate));
                        // The move and preview-down handlers were attached to the navigation
                        // element's parent, so they can only be removed while that parent is set.
                        if (suiteTrendObject.trendObject.Plotter.MouseNavigation.Parent != null)
                        {
                            Mouse.RemoveMouseMoveHandler(suiteTrendObject.trendObject.Plotter.MouseNavigation.Parent, new MouseEventHandler(OnMouseMoveScale));
                            Mouse.RemovePreviewMouseDownHandler(suiteTrendObject.trendObject.Plotter.MouseNavigation.Parent, new MouseButtonEventHandler(OnMouseDownHandled));
                        }
                        // The trend object is disposed only after every event linking it to this
                        // GTrend has been released.
                        suiteTrendObject.trendObject.Dispose();
                    }

                    suiteTrendObject.PreviewMouseWheel -= new MouseWheelEventHandler(OnPreviewMouseWheel);
                    suiteTrendObject.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(OnMouseButtonPressed);
                    suiteTrendObject.UnregisterOnGetScreenTag(new SuiteTrendObject.ScreenTags(GetScreenTags));
                    suiteTrendObject.SizeChanged -= new SizeChangedEventHandler(OnPreviewSizeChanged);

                    // Cancellation is signalled through the source before the suite control is
                    // disposed.
                    if (cancellationSource != null)
                    {
                        cancellationSource.Cancel();
                    }

                    if (trendShownSettings != null)
                    {
                        trendShownSettings.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        trendShownSettings.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        // Shown settings are not disposed here; change notification is switched
                        // off and the reference is dropped.
                        trendShownSettings.SetNotificationChanges(false);
                        trendShownSettings = null;
                    }

                    if (converter != null)
                    {
                        converter.Dispose();
                        converter = null;
                    }

                    // The Loaded handler is removed just before the suite control is disposed, and
                    // its trendObject field is cleared afterwards so no reference to the disposed
                    // plotter remains.
                    suiteTrendObject.Loaded -= new RoutedEventHandler(OnLoaded);
                    suiteTrendObject.Dispose();
                    suiteTrendObject.trendObject = null;
                    suiteTrendObject = null;
                }
                // The scroll viewer and grid are only dereferenced, not disposed.
                scrollViewer = null;
                grid = null;

                // Each of the three brushes follows the same pattern. The brush's own handlers are
                // released first. Then its expression loses its property handlers and
                // AcceptExpression callback, and is disposed and cleared. Finally the brush itself
                // is disposed and cleared.
                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (plotAreaBrush != null)
                {
                    plotAreaBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    plotAreaBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (plotAreaBrush.Expression != null)
                    {
                        plotAreaBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        plotAreaBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        plotAreaBrush.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        plotAreaBrush.Expression.Dispose();
                        plotAreaBrush.Expression = null;
                    }
                    plotAreaBrush.Dispose();
                    plotAreaBrush = null;
                }

                if (toolbarBrush != null)
                {
                    toolbarBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    toolbarBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (toolbarBrush.Expression != null)
                    {
                        toolbarBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        toolbarBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        toolbarBrush.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        toolbarBrush.Expression.Dispose();
                        toolbarBrush.Expression = null;
                    }
                    toolbarBrush.Dispose();
                    toolbarBrush = null;
                }

                // The display text is reset to an empty string, not null.
                displayText = "";
            }
            // The base Dispose runs on both paths. The flag is set only after the base call
            // returns, so if the base call throws, a later Dispose call will run again.
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
