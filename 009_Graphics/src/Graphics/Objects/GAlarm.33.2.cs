/*
 * Tears down a GAlarm alarm view when it is disposed. Dispose(bool) raises isUpdating for the
 * whole teardown. For each property object, it first detaches the ProcessPropertyChanging and
 * ProcessPropertyChanged handlers, then disposes any attached Expression, then disposes the object
 * and nulls the field. It also stops the poll and blink timers and cancels the acknowledge and
 * refresh cancellation sources. It reverses the tag subscriptions, detaches the grid's event
 * handlers and disconnects the alarm service client. It then calls the base Dispose and clears
 * isUpdating, and the disposed flag makes any later call skip all of this.
 */
using Cultures;
using DynamicExpresso;
using DynamicHmi;
using Editors;
using Extensions.String;
using Graphics.Display;
using Graphics.Editor;
using Graphics.Objects.AlarmViewControl;
using Graphics.Objects.Properties.GAlarmTagEdit;
using Kernel;
using Kernel.Enums;
using Kernel.Name;
using Kernel.Pen;
using Kernel.SpecialKey;
using Kernel.Tag;
using Resources;
using Symbol.Controls;
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite;

namespace Graphics.Objects
{
  [KnownType(typeof(SolidColorBrush))]
  [KnownType(typeof(MatrixTransform))]
  [DataContract(Name = "GAlarm", Namespace = "Graphics.Objects"), AttributeHelper.AttributeDisplayName("DisplayName_GAlarm")]
  public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
  {
    /// <summary>
    /// Managed members are released only when disposing is true. The base Dispose runs on the first
    /// call whatever the flag is, and never again once disposed is set.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (disposing)
        {
          // isUpdating stays true from here until after base.Dispose returns.
          isUpdating = true;

          if (order != null)
          {
            // Handlers are removed before the object is disposed, so change notifications raised
            // from then on no longer call back into this GAlarm.
            order.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            order.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            order.Dispose();
            order = null;
          }

          if (lineStyle != null)
          {
            lineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            lineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            // The attached Expression is disposed and cleared before its owner. Every brush and
            // line style below follows the same order.
            if (lineStyle.Expression != null)
            {
              lineStyle.Expression.Dispose();
              lineStyle.Expression = null;
            }
            lineStyle.Dispose();
            lineStyle = null;
          }

          if (alternatedLineStyle != null)
          {
            alternatedLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            alternatedLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (alternatedLineStyle.Expression != null)
            {
              alternatedLineStyle.Expression.Dispose();
              alternatedLineStyle.Expression = null;
            }
            alternatedLineStyle.Dispose();
            alternatedLineStyle = null;
          }

          if (eventsFilter != null)
          {
            eventsFilter.Dispose();
            eventsFilter = null;
          }

          if (ackCancelSource != null)
          {
            // Cancel only signals the token. Acknowledge work that observes it stops, and the
            // field is left as it is.
            ackCancelSource.Cancel();
          }

          if (pollTimer != null)
          {
            // The timer is stopped before its reference is dropped, so it is not left running
            // after disposal.
            pollTimer.Stop();
            pollTimer = null;
          }

          if (alarmConfiguration != null)
          {
            // The grid's Sorting handler is detached only when AlarmType's SelectedIndex is 1 or 2
            // and the grid is a WPF DataGrid. This check reads alarmConfiguration, so it must run
            // before that object is disposed and nulled below.
            if (alarmGrid != null && (alarmConfiguration.AlarmType.SelectedIndex == 1 || alarmConfiguration.AlarmType.SelectedIndex == 2))
            {
              if (alarmGrid is System.Windows.Controls.DataGrid)
              {
                (alarmGrid as System.Windows.Controls.DataGrid).Sorting -= OnGridSorting;
              }
            }
            alarmConfiguration.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            alarmConfiguration.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            // Handlers hooked into nested parts of the configuration are removed as well. These
            // are the GetScreenTags callback on TagConfig and OnAlarmsChanged on the ColumnsFields
            // collection.
            alarmConfiguration.TagConfig.UnregisterOnGetScreenTag(GetScreenTags);
            alarmConfiguration.GridConfig.ColumnsFields.UnregisterOnCollectionChanged(OnAlarmsChanged);
            alarmConfiguration.Dispose();
            alarmConfiguration = null;
          }

          if (activeAckBrush != null)
          {
            activeAckBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            activeAckBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (activeAckBrush.Expression != null)
            {
              activeAckBrush.Expression.Dispose();
              activeAckBrush.Expression = null;
            }
            activeAckBrush.Dispose();
            activeAckBrush = null;
          }

          if (headerForeground != null)
          {
            headerForeground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            headerForeground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (headerForeground.Expression != null)
            {
              headerForeground.Expression.Dispose();
              headerForeground.Expression = null;
            }
            headerForeground.Dispose();
            headerForeground = null;
          }

          if (activeUnackBrush != null)
          {
            activeUnackBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            activeUnackBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (activeUnackBrush.Expression != null)
            {
              activeUnackBrush.Expression.Dispose();
              activeUnackBrush.Expression = null;
            }
            activeUnackBrush.Dispose();
            activeUnackBrush = null;
          }

          if (font != null)
          {
            font.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            font.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            font.Dispose();
            font = null;
          }

          if (eventBrush != null)
          {
            eventBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            eventBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (eventBrush.Expression != null)
            {
              eventBrush.Expression.Dispose();
              eventBrush.Expression = null;
            }
            eventBrush.Dispose();
            eventBrush = null;
          }

          if (headerBackground != null)
          {
            headerBackground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            headerBackground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (headerBackground.Expression != null)
            {
              headerBackground.Expression.Dispose();
              headerBackground.Expression = null;
            }
            headerBackground.Dispose();
            headerBackground = null;
          }

          if (autoScroll != null)
          {
            autoScroll.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            autoScroll.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            autoScroll.Dispose();
            autoScroll = null;
          }

          // The HistoryFilter property and the historyFilter field are each checked and disposed
          // in their own step further down.
          if (HistoryFilter != null)
          {
            HistoryFilter.Dispose();
            HistoryFilter = null;
          }

          if (alarmEvents != null)
          {
            // Only entries that implement IDisposable are disposed. The list is then emptied and
            // the reference dropped, whatever the entries' types.
            for (int i = 0; i < alarmEvents.Count; i++)
            {
              if (alarmEvents[i] is IDisposable)
              {
                ((IDisposable)alarmEvents[i]).Dispose();
              }
            }

            alarmEvents.Clear();
            alarmEvents = null;
          }

          if (Subscriptions != null)
          {
            // Each stored key has Subscribe called with its value and false for both flags. Pairs
            // with a null key or a null value are skipped, and the dictionary is then cleared.
            foreach (var kvp in Subscriptions)
            {
              if (kvp.Key != null && kvp.Value != null)
              {
                kvp.Key.Subscribe(kvp.Value, false, false);
              }
            }

            Subscriptions.Clear();
            Subscriptions = null;
          }

          if (blinkTimer != null)
          {
            blinkTimer.Stop();
            blinkTimer = null;
          }

          if (selectedLineStyle != null)
          {
            selectedLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            selectedLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (selectedLineStyle.Expression != null)
            {
              selectedLineStyle.Expression.Dispose();
              selectedLineStyle.Expression = null;
            }
            selectedLineStyle.Dispose();
            selectedLineStyle = null;
          }

          if (showGridLines != null)
          {
            showGridLines.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            showGridLines.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            showGridLines.Dispose();
            showGridLines = null;
          }

          if (selectedGridIndex != null)
          {
            selectedGridIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            selectedGridIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            // selectedGridIndex also carries an AcceptExpression handler, so three registrations
            // are removed here instead of two.
            selectedGridIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            selectedGridIndex.Dispose();
            selectedGridIndex = null;
          }

          if (selectedAlarm != null)
          {
            // selectedAlarm is only dereferenced, not disposed.
            selectedAlarm = null;
          }

          if (displayMode != null)
          {
            displayMode.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            displayMode.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            displayMode.Dispose();
            displayMode = null;
          }

          if (returnedUnackBrush != null)
          {
            returnedUnackBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            returnedUnackBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (returnedUnackBrush.Expression != null)
            {
              returnedUnackBrush.Expression.Dispose();
              returnedUnackBrush.Expression = null;
            }
            returnedUnackBrush.Dispose();
            returnedUnackBrush = null;
          }

          if (background != null)
          {
            background.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            background.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            if (background.Expression != null)
            {
              background.Expression.Dispose();
              background.Expression = null;
            }
            background.Dispose();
            background = null;
          }
          // Grid handlers are detached by type. MouseDown is removed when the grid is a UIElement,
          // MouseDoubleClick when it is a Control, and SelectionChanged when it is a Selector. A
          // DataGrid matches all three, and the grid itself is not disposed, only dereferenced.
          if (alarmGrid != null)
          {
            if (alarmGrid is System.Windows.UIElement)
            {

              (alarmGrid as System.Windows.UIElement).MouseDown -= OnGridPreviewMouseDown;
            }
            if (alarmGrid is System.Windows.Controls.Control)
            {

              (alarmGrid as System.Windows.Controls.Control).MouseDoubleClick -= OnGridRowMouseDown;
            }
            if (alarmGrid is System.Windows.Controls.Primitives.Selector)
            {

              (alarmGrid as System.Windows.Controls.Primitives.Selector).SelectionChanged -= OnGridSelectionChanged;
            }
            alarmGrid = null;
          }

          if (historyFilter != null)
          {
            historyFilter.Dispose();
            historyFilter = null;
          }

          if (filterData != null)
          {
            // The filter data collection is emptied before the reference is dropped.
            filterData.Clear();
            filterData = null;
          }
          if (refreshCancelSource != null)
          {
            // As with the acknowledge source, any refresh work watching this token is signalled to
            // stop.
            refreshCancelSource.Cancel();
          }

          if (sortDirection != null)
          {
            sortDirection = null;
          }

          if (alarmServiceClient != null)
          {
            // The disconnect runs only when a client exists. The work of closing it is done in
            // DisconnectAlarmService.
            DisconnectAlarmService();
          }

          if (PendingDate != null)
          {
            PendingDate = null;
          }

          // itemComparer is cleared unconditionally, since assigning null needs no check.
          itemComparer = null;
        }

        // The base Dispose gets the same disposing flag and runs before isUpdating is cleared, so
        // base teardown also happens while the update flag is raised.
        base.Dispose(disposing);
        isUpdating = false;
      }
      // disposed is set after the first call even when disposing is false, so a later call with
      // true does not release the managed members.
      disposed = true;
    }
  }
}
