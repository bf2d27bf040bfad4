/*
 * Gives GAlarm's fields extra names through ref-returning properties. Reading or assigning through
 * any of these names therefore reaches the field itself, and the properties hold no state of their
 * own. Several names share one field: alarmGrid has three names, scrollViewer two and alarmType
 * four, so a change made under one name shows under all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// The names GAlarm's pieces give the fields of GAlarm.cs (whose constructor, GAlarm.2.cs, the callers
    /// use) and of GAlarm.37.cs (the grid): each value is kept once.
    /// </summary>
    public partial class GAlarm
    {
        // The alarm list.
        private ref DataGridFix alarmsDataGrid => ref alarmGrid;
        /// <summary>
        /// Because a ref is returned, writing _gridAlarm = grid replaces alarmGrid, and
        /// alarmsDataGrid and alarmsListView then see the new grid.
        /// </summary>
        private ref DataGridFix _gridAlarm => ref alarmGrid;
        private ref DataGridFix alarmsListView => ref alarmGrid;
        private ref ScrollViewer _scrollViewer => ref scrollViewer;
        private ref ScrollViewer alarmScrollViewer => ref scrollViewer;
        private ref CollectionView view => ref alarmView;
        private ref ObservableCollection<IOrderedAlarmEvent> alarmRows => ref historyAlarmEvents;
        private ref ObservableCollection<IOrderedAlarmEvent> pendingAlarms => ref newAlarms;

        // The saved settings, under GAlarm.37.cs's names and the scrambled ones.
        private ref GPropEditDateTime alarmDates => ref alarmDatesEdit;
        private ref GAlarmPropEdit configEditor => ref configEdit;
        private ref GAlarmTagEdit tags => ref alarmTagsEdit;
        private ref GAlarmEventFilter eventsFilter => ref eventsFilterEdit;
        private ref GPropBrush lineStyle => ref lineStyleBrush;
        private ref GPropBrush alternatedLineStyle => ref alternatedLineStyleBrush;
        private ref GPropBrush selectedLineStyle => ref selectedLineStyleBrush;
        private ref GPropBrush background => ref backgroundBrush;
        private ref GPropBrush headerBackground => ref headerBackgroundBrush;
        private ref GPropBrush headerForeground => ref headerForegroundBrush;
        private ref GExpr selectedGridIndex => ref selectedGridIndexExpr;
        private ref GPropBrush cellBrushActiveAndAckBrush => ref activeAckBrush;
        private ref GPropBrush foregroundBrush => ref eventBrush;
        private ref GPropBool showGridLines => ref showGridLinesProp;
        private ref GPropCombo order => ref orderCombo;
        private ref GPropBool autoScroll => ref autoScrollProp;
        /// <summary>
        /// filterCombo, displayOptionProp and alarmTypeCombo all lead to alarmType, the same field.
        /// </summary>
        private ref GPropCombo filterCombo => ref alarmType;
        private ref GPropCombo displayOptionProp => ref alarmType;
        private ref GEsignConfig _Esign => ref esignConfig;

        // The runtime state.
        private ref Hashtable itemCache => ref itemTable;
        /// <summary>
        /// Assigning a new dictionary through Subscriptions replaces the subscriptions field
        /// itself, not just a local copy.
        /// </summary>
        private ref Dictionary<ITagProperty, IEvent> Subscriptions => ref subscriptions;
        private ref Dictionary<string, object> filterData => ref activeFilters;
        /// <summary>
        /// bool is a value type, so the ref is what lets clearPending = true set filtersCleared.
        /// </summary>
        private ref bool clearPending => ref filtersCleared;
        private ref bool IsFilterPending => ref hasScriptFilter;
        private ref DateTime lastUpdate => ref lastUpdated;
        /// <summary>
        /// DateTime? and the DateTime above are structs, so only a ref alias makes a write reach
        /// the stored field.
        /// </summary>
        private ref DateTime? PendingDate => ref alarmDateFilter;
        private ref DispatcherTimer pollTimer => ref alarmTimer;
        private ref DispatcherTimer blinkTimer => ref cleanupTimer;
        private ref CancellationTokenSource ackCancelSource => ref blinkTokenSource;
        /// <summary>
        /// CancellationToken is a struct as well. Storing a new token through this name replaces
        /// alarmCancelToken, the same as a token stored directly in that field.
        /// </summary>
        private ref CancellationToken ackCancelToken => ref alarmCancelToken;
        private ref CancellationTokenSource refreshCancelSource => ref cancelSource;
        private ref CancellationToken eventCancelToken => ref cancellationToken;
        private ref bool hasPendingChanges => ref ReloadPending;
        // The events' paging filter (GAlarm.37.cs's HistoryFilter, read by getEvents).
        private ref AlarmHistFilter HistoryFilter => ref eventFilter;
        private ref GFont gFont => ref font;
        private ref GPropCombo alarmTypeCombo => ref alarmType;
    }
}
