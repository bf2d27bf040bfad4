/*
 * Maps alarm column names to data keys for the live or historical view, and reloads rows when the
 * user scrolls near the bottom of the grid. OnGridLoaded finds the grid's ScrollViewer and
 * subscribes OnScrollChanged; the other two methods read _scrollViewer. RefreshKeepingScroll
 * reruns the alarm loop under a wait cursor and keeps the scroll position. The shared isBusy flag
 * stops scroll events from restarting timers while a refresh runs.
 */
using ConfigSuite.AttributeHelper;
using DynamicExpresso;
using Graphics.Controls;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Controls;
using DrawingBrushes = System.Drawing.Brushes;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {

        #region Private Methods

        /// <summary>
        /// Returns "" for an empty name or for a column with no key in the chosen mode. For
        /// example, "Group" gives "Gp" when historical and "GroupString" when live. Names not
        /// listed pass through unchanged.
        /// </summary>
        private string ResolveColumnKey(string column, bool historical)
        {
            if (string.IsNullOrEmpty(column))
                return "";

            switch (column)
            {
                case "Type":
                case "Commentary":
                case "TagName":
                case "TagValue":
                case "TagDescription":
                    return historical ? "" : column;

                case "Group":
                    return historical ? "Gp" : "GroupString";

                // Live-mode keys map back to their historical key whatever the flag says.
                case "GroupString":
                    return "Gp";

                case "Message":
                    return historical ? "Message" : "MessageString";

                case "MessageString":
                    return "Message";

                case "Priority":
                    return historical ? "Priority" : "PriorityInt";

                case "PriorityInt":
                    return "Priority";

                case "AckTime":
                    return historical ? "" : "AckTimeDate";

                case "ReturnTime":
                    return historical ? "" : "ReturnTimeDate";

                // StartTime and EventTime share the "ts" key, StartTime only when live and
                // EventTime only when historical.
                case "StartTime":
                    return historical ? "" : "ts";

                case "EventTime":
                    return historical ? "ts" : "";

                default:
                    return column;
            }
        }

        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            if (_gridAlarm is null)
                return;

            // Unsubscribing first means the ScrollViewer lookup and subscription happen once, even
            // if Loaded fires again.
            _gridAlarm.Loaded -= OnGridLoaded;
            _scrollViewer = WPFHelper.FindVisualChild<ScrollViewer>(_gridAlarm);
            if (_scrollViewer is null)
                return;
            _scrollViewer.ScrollChanged += OnScrollChanged;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A filter counts as paging forward when its Offset is zero or more; a missing filter
            // never does.
            bool historyForward;
            if (historyFilter != null)
                historyForward = historyFilter.Offset >= 0;
            else
                historyForward = false;

            bool eventForward;
            if (eventFilter != null)
                eventForward = eventFilter.Offset >= 0;
            else
                eventForward = false;

            if (isBusy)
                return;

            if (!historyForward && !eventForward)
                return;

            // Events that leave the vertical offset unchanged, such as horizontal scrolls, are
            // ignored.
            if (e.VerticalOffset == lastVerticalOffset)
                return;

            lastVerticalOffset = e.VerticalOffset;

            if (!(e.VerticalOffset > 0))
                return;

            // Fires only within 25 units of the bottom; with ScrollableHeight 500 the offset must
            // be at least 475.
            if (!(e.VerticalOffset >= _scrollViewer.ScrollableHeight - 25))
                return;

            if (alarmTimer != null && historyForward)
            {
                // Stop then Start restarts the interval, so repeated scroll events push the tick
                // back rather than adding extra ticks.
                alarmTimer.Stop();
                alarmTimer.Start();
            }

            if (cleanupTimer != null && eventForward)
            {
                cleanupTimer.Stop();
                cleanupTimer.Start();
            }
        }

        private void RefreshKeepingScroll()
        {
            if (isBusy)
                return;

            if (historyFilter is null)
                return;

            // While isBusy is set, OnScrollChanged also returns early, so rows loaded by the loop
            // do not start another reload.
            isBusy = true;
            Cursor oldCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The offset is saved before the reload and restored after it, so the view does
                // not jump to the top.
                double oldScrollOffset = _scrollViewer.VerticalOffset;
                RunAlarmLoop();
                _scrollViewer.ScrollToVerticalOffset(oldScrollOffset);
            }
            catch
            {
            }
            finally
            {
                // The cursor and isBusy are reset even when the loop throws, because the catch
                // block swallows the exception.
                Mouse.OverrideCursor = oldCursor;
                isBusy = false;
            }
        }

        #endregion Private Methods
    }
}
