/*
 * Wires the matrix grid to tag events and moves its current cell. Subscribe handles the base
 * object, then the depth, column, row and selected-value expressions, then the object's own tag
 * property and the bound cells. Every event it creates names this grid as handler and carries
 * either the expression or the cell's CellBinding as Info. The first event per property goes into
 * subscriptions and later ones into extraSubscriptions, so deactivation can find them again. On
 * activation the cell refresh is queued on the dispatcher, while deactivation unsubscribes the
 * cells at once.
 */
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Subscribes or unsubscribes the index and selected value expressions and the cells of the grid.
        /// </summary>
        /// <param name="e">Tag event engine.</param>
        /// <param name="activate">if set to <c>true</c> activates the subscription, else de-activates.</param>
        public override void Subscribe(IEngine e, bool activate)
        {
            // The closure captures the grid, the engine and the activate flag, so the queued
            // refresh later runs with the same arguments.
            EngineRefreshClosure refreshClosure = new EngineRefreshClosure();
            refreshClosure.owner = this;
            refreshClosure.engine = e;
            refreshClosure.refresh = activate;

            // Created lazily here so that the expression and cell code below always has a registry
            // to add to or remove from.
            if(subscriptions == null)
                subscriptions = new Dictionary<ITagProperty, IEvent>();

            base.Subscribe(e, activate);

            #region DepthIndex

            // Each of the four expressions is handled only when it has a logical expression, and
            // on activation each one runs its own follow-up refresh right after subscribing.
            if(depthIndex.LogicalExpr != null)
            {
                SubscribeExpression(e, depthIndex, activate);
                if(activate)
                    RefreshSelectionFromTag();
            }

            #endregion DepthIndex

            #region ColumnIndex

            if(columnIndex.LogicalExpr != null)
            {
                SubscribeExpression(e, columnIndex, activate);
                if(activate)
                    SyncSelectionFromGrid();
            }

            #endregion ColumnIndex

            #region RowIndex

            if(rowIndex.LogicalExpr != null)
            {
                SubscribeExpression(e, rowIndex, activate);
                if(activate)
                    SyncSelection();
            }

            #endregion RowIndex

            #region SelectedValue

            if(selectedValue.LogicalExpr != null)
            {
                SubscribeExpression(e, selectedValue, activate);
                if(activate)
                    ScheduleSelectionUpdate();
            }

            #endregion SelectedValue

            // On deactivation the event stored for the object's own tagProperty is unsubscribed
            // and dropped; if it has no entry, nothing happens.
            if(!activate && tagProperty != null && subscriptions.ContainsKey(tagProperty))
            {
                tagProperty.Subscribe(subscriptions[tagProperty], false, false);
                subscriptions.Remove(tagProperty);
            }

            if(activate)
            {
                // Activation ends here, so SetCellsSubscription is not called from this method
                // when activating; only deactivation reaches the direct cell unsubscription below.
                DispatcherObject.BeginInvoke(new Action(refreshClosure.InvokeEngineRefresh));
                return;
            }

            SetCellsSubscription(e, activate);
        }

        private void SetCellsSubscription(IEngine engine, bool activate)
        {
            // Leaves the subscriptions untouched once the grid is disposed or has no data grid.
            if(disposed)
                return;

            if(dataGrid == null)
                return;

            // Each row item is treated as a CellHelper whose List holds that row's cell entries.
            foreach(var obj0 in dataGrid.Items)
            {
                foreach(var item in (obj0 as CellHelper).List)
                {
                    // Only object arrays with at least three elements and a non-null third element
                    // carry a CellBinding; a two-element array or any other object is skipped.
                    if(!(item is object[] src) || src.Length <= 2 || src[2] == null)
                        continue;

                    CellBinding bindingInfo = (CellBinding)src[2];
                    ITagProperty cellProperty = bindingInfo.TagProperty;

                    if(cellProperty.Tag is TagKey tagKey)
                    {
                        // For a cell whose tag is a TagKey, a second property is looked up under
                        // the same name with 4 as the second argument; when found, it is
                        // subscribed or unsubscribed alongside the cell's own property.
                        ITagProperty value = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, 4), false);
                        if(value != null)
                        {
                            if(activate)
                            {
                                IEvent eventDef = engine.CreateEvent(EngEventType.Tag, TagEventType.Asynchronous);
                                // The cell entry's hash code as Id, together with its binding as
                                // Info, lets the handler tell which cell raised the event.
                                eventDef.Id = item.GetHashCode();
                                eventDef.Info = bindingInfo;
                                eventDef.Handler = this;
                                value.Subscribe(eventDef, activate, false);
                                // The first event per property is kept in subscriptions, later ones
                                // in extraSubscriptions. Deactivation unsubscribes all of them.
                                if(!subscriptions.ContainsKey(value))
                                    subscriptions.Add(value, eventDef);
                                else
                                    extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(value, eventDef));
                            }
                            else if(subscriptions.ContainsKey(value))
                            {
                                // Only the event kept in subscriptions is passed here; the
                                // duplicates are handed to ReleaseExtraSubscriptions.
                                value.Subscribe(subscriptions[value], activate, false);
                                subscriptions.Remove(value);
                                ReleaseExtraSubscriptions(value);
                            }
                        }
                    }

                    // The cell's own property is handled whether or not the TagKey branch above
                    // ran.
                    if(activate)
                    {
                        IEvent eventDef2 = engine.CreateEvent(EngEventType.Tag, TagEventType.Asynchronous);
                        eventDef2.Id = item.GetHashCode();
                        eventDef2.Info = bindingInfo;
                        eventDef2.Handler = this;
                        cellProperty.Subscribe(eventDef2, activate, false);
                        if(!subscriptions.ContainsKey(cellProperty))
                            subscriptions.Add(cellProperty, eventDef2);
                        else
                            extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(cellProperty, eventDef2));
                    }
                    else if(subscriptions.ContainsKey(cellProperty))
                    {
                        cellProperty.Subscribe(subscriptions[cellProperty], activate, false);
                        subscriptions.Remove(cellProperty);
                        ReleaseExtraSubscriptions(cellProperty);
                    }
                }
            }
        }

        private void SubscribeExpression(IEngine engine, GExpr expression, bool activate)
        {
            // '@' is trimmed from both ends of the source before tag names are extracted, so
            // "@A+B@" is read as "A+B"; each property found gets its own event.
            foreach(KeyValuePair<TagKey, ITagProperty> item in ViewerTagManager.GetTagsProperties(ViewerTagManager.GetTagValues(expression.LogicalExpr.SourceCode.Trim('@'), "").ToList()))
            {
                if(activate)
                {
                    IEvent eventDef = engine.CreateEvent(EngEventType.Tag, TagEventType.Asynchronous);
                    // All events of one expression share the expression's hash code as Id and the
                    // expression itself as Info.
                    eventDef.Id = expression.GetHashCode();
                    eventDef.Info = expression;
                    eventDef.Handler = this;
                    item.Value.Subscribe(eventDef, activate, false);
                    if(!subscriptions.ContainsKey(item.Value))
                        subscriptions.Add(item.Value, eventDef);
                    else
                        extraSubscriptions.Add(new KeyValuePair<ITagProperty, IEvent>(item.Value, eventDef));
                }
                else if(subscriptions.ContainsKey(item.Value))
                {
                    item.Value.Subscribe(subscriptions[item.Value], activate, false);
                    subscriptions.Remove(item.Value);
                    ReleaseExtraSubscriptions(item.Value);
                }
            }
        }

        public override string getIndex()
        {
            return "matrix-grid";
        }

        /// <summary>
        /// Create a WPF object to show the object in the configurator.
        /// </summary>
        /// <returns>a WPF object</returns>
        public FrameworkElement GetPreviewObject()
        {
            var basicGrid = Component;
            return dataGrid;
        }

        /// <summary>
        /// Navigation passes a target index to SelectCurrentCell; with currentIndex 3, Before asks
        /// for 2 and Next asks for 4, and any range check is left to SelectCurrentCell.
        /// </summary>
        public void First()
        {
            SelectCurrentCell(0, true);
        }

        public void Before()
        {
            SelectCurrentCell(currentIndex - 1, true);
        }

        public void Next()
        {
            SelectCurrentCell(currentIndex + 1, true);
        }

        public void Last()
        {
            string value = CurrentTagName;
            // A name starting with '#' is first resolved through ResolveTagName, and the size is
            // read for the resolved name.
            if(CurrentTagName.StartsWith('#'.ToString()))
            {
                value = ResolveTagName(CurrentTagName, false);
            }
            int num = ResolveTagSize(value, 2);
            // The pre-decrement turns the size into the last index, so a size of 5 selects index 4
            // and a size of 0 asks for -1.
            SelectCurrentCell(--num, true);
        }
    }
}
