/*
 * Releases everything a GAlarm alarm display holds when it is disposed, following the
 * Dispose(bool) pattern of its base class. With disposing true it stops the two timers and
 * disposes the history and event filters. It then detaches this object's handlers from the alarm
 * configuration, every brush and property object and the data grid, disposes those objects and
 * sets their fields to null. It also disposes alarm events that implement IDisposable, calls
 * Subscribe with both flags false on each stored subscription pair, and closes the alarm service
 * client. Whether or not disposing is true, the base class is then disposed and the object is
 * marked as disposed.
 */
namespace Graphics.Objects {
    using System;
    using System.Windows;
    using System.ComponentModel;
    using Kernel.Tag;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Input;
    using Kernel;
    using System.Collections.Specialized;
    using ConfigSuite.AttributeHelper;
    using System.ComponentModel.DataAnnotations;
    using Graphics.Objects.Properties;
    using ServiceCommonTypes;
    using Microsoft.Web.WebView2.Wpf;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Oggetto grafico allarme
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, System.ICloneable, Kernel.Tag.IEventHandler {
        
        // Methods
        protected override void Dispose(bool disposing)
        {

            // The disposed flag makes a repeated call a no-op: after the first full pass it is
            // true, so neither this class's teardown nor base.Dispose runs again. It is set only
            // at the very end, so if a step below throws, the flag stays false and a later call
            // starts again from the top, skipping any field already set to null.
            if (!this.disposed) {
                // Managed objects are touched only when disposing is true; with false, control
                // goes straight to base.Dispose and the flag updates, and no field of this class
                // is read or released.
                if (disposing) {
                    // isDirty stays true for the whole teardown and goes back to false only after
                    // base.Dispose returns; if an exception escapes in between, it remains true.
                    this.isDirty = true;

                    // Each timer is stopped before its reference is dropped, so it is not left
                    // running with nothing in this object pointing to it.
                    if (this.alarmTimer != null) {
                        this.alarmTimer.Stop();
                        this.alarmTimer = null;
                    }

                    // Every release below sits behind its own null check, so a field that was
                    // never created, or was already cleared, is skipped without a
                    // NullReferenceException.
                    if (this.historyFilter != null) {
                        this.historyFilter.Dispose();
                        this.historyFilter = null;
                    }

                    if (this.cleanupTimer != null) {
                        this.cleanupTimer.Stop();
                        this.cleanupTimer = null;
                    }

                    if (this.eventFilter != null) {
                        this.eventFilter.Dispose();
                        this.eventFilter = null;
                    }

                    // sortDirection is only released, not disposed.
                    this.sortDirection = null;

                    if (this.alarmConfiguration != null) {
                        // The Sorting handler is removed only when AlarmType is at index 1 or 2.
                        // The check reads both alarmConfiguration and alarmGrid, so it has to run
                        // here, before the configuration is disposed and before the grid field is
                        // set to null further down. Removing a newly built delegate works because
                        // delegates with the same target and method compare equal.
                        if (this.alarmGrid != null
                            && (this.alarmConfiguration.AlarmType.SelectedIndex == 1 || this.alarmConfiguration.AlarmType.SelectedIndex == 2))
                            this.alarmGrid.Sorting -= new DataGridSortingEventHandler(this.OnGridSorting);

                        // The four handlers this object placed on the configuration, its column
                        // collection and its tag editor are unregistered before the configuration
                        // is disposed, so notifications raised during or after its disposal no
                        // longer reach this object.
                        this.alarmConfiguration.GridConfig.ColumnsFields.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(this.OnTagsCollectionChanged));
                        this.alarmConfiguration.TagConfig.UnregisterOnGetScreenTag(new GAlarmTagEdit.ScreenTags(this.GetScreenTags));
                        this.alarmConfiguration.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.alarmConfiguration.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.alarmConfiguration.Dispose();
                        this.alarmConfiguration = null;
                    }

                    // Cancel requests cancellation from anything observing these sources' tokens;
                    // the sources themselves are neither disposed nor set to null here.
                    if (this.blinkTokenSource != null)
                        this.blinkTokenSource.Cancel();

                    if (this.cancelSource != null)
                        this.cancelSource.Cancel();

                    // Each brush below is released in the same order: detach the changed and
                    // changing handlers, dispose and clear its Expression if it has one, then
                    // dispose the brush and null the field. Detaching first means a notification
                    // raised while the expression or brush is being disposed no longer reaches
                    // ProcessPropertyChanged or ProcessPropertyChanging.
                    if (this.backgroundBrush != null) {
                        this.backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        // A brush with no Expression goes straight to its own Dispose.
                        if (this.backgroundBrush.Expression != null) {
                            this.backgroundBrush.Expression.Dispose();
                            this.backgroundBrush.Expression = null;
                        }
                        this.backgroundBrush.Dispose();
                        this.backgroundBrush = null;
                    }

                    if (this.headerBackgroundBrush != null) {
                        this.headerBackgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.headerBackgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.headerBackgroundBrush.Expression != null) {
                            this.headerBackgroundBrush.Expression.Dispose();
                            this.headerBackgroundBrush.Expression = null;
                        }
                        this.headerBackgroundBrush.Dispose();
                        this.headerBackgroundBrush = null;
                    }

                    if (this.headerForegroundBrush != null) {
                        this.headerForegroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.headerForegroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.headerForegroundBrush.Expression != null) {
                            this.headerForegroundBrush.Expression.Dispose();
                            this.headerForegroundBrush.Expression = null;
                        }
                        this.headerForegroundBrush.Dispose();
                        this.headerForegroundBrush = null;
                    }

                    if (this.lineStyleBrush != null) {
                        this.lineStyleBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.lineStyleBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.lineStyleBrush.Expression != null) {
                            this.lineStyleBrush.Expression.Dispose();
                            this.lineStyleBrush.Expression = null;
                        }
                        this.lineStyleBrush.Dispose();
                        this.lineStyleBrush = null;
                    }

                    if (this.alternatedLineStyleBrush != null) {
                        this.alternatedLineStyleBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.alternatedLineStyleBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.alternatedLineStyleBrush.Expression != null) {
                            this.alternatedLineStyleBrush.Expression.Dispose();
                            this.alternatedLineStyleBrush.Expression = null;
                        }
                        this.alternatedLineStyleBrush.Dispose();
                        this.alternatedLineStyleBrush = null;
                    }

                    if (this.selectedLineStyleBrush != null) {
                        this.selectedLineStyleBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.selectedLineStyleBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.selectedLineStyleBrush.Expression != null) {
                            this.selectedLineStyleBrush.Expression.Dispose();
                            this.selectedLineStyleBrush.Expression = null;
                        }
                        this.selectedLineStyleBrush.Dispose();
                        this.selectedLineStyleBrush = null;
                    }

                    if (this.foregroundBrush != null) {
                        this.foregroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.foregroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.foregroundBrush.Expression != null) {
                            this.foregroundBrush.Expression.Dispose();
                            this.foregroundBrush.Expression = null;
                        }
                        this.foregroundBrush.Dispose();
                        this.foregroundBrush = null;
                    }

                    if (this.activeAckBrush != null) {
                        this.activeAckBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.activeAckBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.activeAckBrush.Expression != null) {
                            this.activeAckBrush.Expression.Dispose();
                            this.activeAckBrush.Expression = null;
                        }
                        this.activeAckBrush.Dispose();
                        this.activeAckBrush = null;
                    }

                    if (this.alternatedLineStyleBrush != null) {
                        this.alternatedLineStyleBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.alternatedLineStyleBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.alternatedLineStyleBrush.Expression != null) {
                            this.alternatedLineStyleBrush.Expression.Dispose();
                            this.alternatedLineStyleBrush.Expression = null;
                        }
                        this.alternatedLineStyleBrush.Dispose();
                        this.alternatedLineStyleBrush = null;
                    }

                    if (this.activeUnackBrush != null) {
                        this.activeUnackBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.activeUnackBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.activeUnackBrush.Expression != null) {
                            this.activeUnackBrush.Expression.Dispose();
                            this.activeUnackBrush.Expression = null;
                        }
                        this.activeUnackBrush.Dispose();
                        this.activeUnackBrush = null;
                    }

                    if (this.returnedUnackBrush != null) {
                        this.returnedUnackBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.returnedUnackBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        if (this.returnedUnackBrush.Expression != null) {
                            this.returnedUnackBrush.Expression.Dispose();
                            this.returnedUnackBrush.Expression = null;
                        }
                        this.returnedUnackBrush.Dispose();
                        this.returnedUnackBrush = null;
                    }

                    // Besides the two property handlers, the selected-index expression also
                    // carries the AcceptExpression callback, which is removed before the
                    // expression is disposed.
                    if (this.selectedGridIndexExpr != null) {
                        this.selectedGridIndexExpr.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.selectedGridIndexExpr.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.selectedGridIndexExpr.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(this.AcceptExpression));
                        this.selectedGridIndexExpr.Dispose();
                        this.selectedGridIndexExpr = null;
                    }

                    // showGridLinesProp, displayOptionProp, esignConfig, orderCombo and
                    // autoScrollProp have no Expression step; each only loses its two handlers and
                    // is then disposed and cleared.
                    if (this.showGridLinesProp != null) {
                        this.showGridLinesProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.showGridLinesProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.showGridLinesProp.Dispose();
                        this.showGridLinesProp = null;
                    }

                    if (this.displayOptionProp != null) {
                        this.displayOptionProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.displayOptionProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.displayOptionProp.Dispose();
                        this.displayOptionProp = null;
                    }

                    // alarmView is only dereferenced here, not disposed.
                    if (this.alarmView != null)
                        this.alarmView = null;

                    if (this.esignConfig != null) {
                        this.esignConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.esignConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.esignConfig.Dispose();
                        this.esignConfig = null;
                    }

                    if (this.orderCombo != null) {
                        this.orderCombo.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.orderCombo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.orderCombo.Dispose();
                        this.orderCombo = null;
                    }

                    if (this.autoScrollProp != null) {
                        this.autoScrollProp.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        this.autoScrollProp.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        this.autoScrollProp.Dispose();
                        this.autoScrollProp = null;
                    }

                    // Events are walked by index and only those implementing IDisposable are
                    // disposed; the rest are just dropped when the list is cleared. For example, a
                    // list of three events where only the second is disposable gets one Dispose
                    // call, then Clear empties all three.
                    if (this.alarmEvents != null) {
                        for (int i = 0; i < this.alarmEvents.Count; i++) {
                            if (this.alarmEvents[i] is IDisposable disposableEvent)
                                disposableEvent.Dispose();
                        }
                        this.alarmEvents.Clear();
                        this.alarmEvents = null;
                    }

                    // The three remaining grid handlers are removed before the field is nulled;
                    // the Sorting handler was dealt with in the configuration block above, which
                    // needed the grid still set.
                    if (this.alarmGrid != null) {
                        this.alarmGrid.SelectionChanged -= new SelectionChangedEventHandler(this.OnGridSelectionChanged);
                        this.alarmGrid.MouseDoubleClick -= new MouseButtonEventHandler(this.OnRowMouseUp);
                        this.alarmGrid.MouseDown -= new MouseButtonEventHandler(this.OnGridClickOutsideRow);
                        this.alarmGrid = null;
                    }

                    // Pairs with a null key or a null value are skipped; for every other pair,
                    // Subscribe is called on the key with the value and both flags false. The
                    // collection is then cleared and released.
                    if (this.subscriptions != null) {
                        foreach (var subscription in this.subscriptions) {
                            if (subscription.Key != null && subscription.Value != null)
                                subscription.Key.Subscribe(subscription.Value, false, false);
                        }
                        this.subscriptions.Clear();
                        this.subscriptions = null;
                    }

                    // activeFilters is cleared and released without disposing its entries.
                    if (this.activeFilters != null) {
                        this.activeFilters.Clear();
                        this.activeFilters = null;
                    }

                    // eventsFilterEdit is disposed and cleared like the filters above.
                    if (this.eventsFilterEdit != null) {
                        this.eventsFilterEdit.Dispose();
                        this.eventsFilterEdit = null;
                    }

                    // The service client is closed through CloseAlarmClient; this method does not
                    // set alarmServiceClient to null itself, so any release of that field is left
                    // to CloseAlarmClient.
                    if (this.alarmServiceClient != null)
                        this.CloseAlarmClient();

                    // The date filter and item comparer are released without being disposed.
                    this.alarmDateFilter = null;
                    this.itemComparer = null;
                }
                // base.Dispose runs after this class's own teardown, so the base part of the
                // object is still intact while the fields above are released, and it is reached
                // whether disposing is true or false.
                base.Dispose(disposing);
                this.isDirty = false;
                // Setting disposed last means the guard at the top blocks later calls only once
                // the base teardown has also finished.
                this.disposed = true;
            }


        }

    }
}
