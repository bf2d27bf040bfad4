/*
 * Releases everything a MultiTagViewer holds once it is disposed. It stops the refresh timer and
 * waits for the polling task, then detaches the grid's event handlers and clears the grid on its
 * dispatcher thread. It unregisters this viewer's callbacks from the configuration, the style and
 * index properties and every row item, disposes those objects and nulls their fields. Managed
 * cleanup runs only when disposing is true, while base.Dispose runs in both cases. The disposed
 * flag is set last, so a repeated call returns at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so no field below is unregistered or disposed twice once
            // the first call has finished.
            if (disposed)
                return;

            // All managed objects are released only on this path; with disposing false the method
            // goes straight to the base class.
            if (disposing)
            {
                if (refreshTimer != null)
                {
                    // The timer is stopped before it is disposed, so no further tick starts while
                    // the grid and rows below are torn down. Nulling it makes the null check fail
                    // on any later pass.
                    refreshTimer.Stop();
                    refreshTimer.Dispose();
                    refreshTimer = null;
                }

                if (pollingTask != null)
                {
                    // Task.Dispose throws if the task has not reached a completed state, so a
                    // running polling task is waited on first. This blocks the calling thread
                    // until polling ends.
                    if (!pollingTask.IsCompleted)
                    {
                        pollingTask.Wait();
                    }
                    pollingTask.Dispose();
                    pollingTask = null;
                }

                if (dataGrid != null)
                {
                    // Columns are refreshed while the grid is still attached, before its handlers
                    // are removed below.
                    RefreshAllColumns();
                    dataGrid.SelectionChanged -= OnGridSelectionChanged;
                    dataGrid.SizeChanged -= OnSizeChanged;
                    dataGrid.PreviewMouseRightButtonDown -= SelectRowOnMouseDown;
                    dataGrid.PreviewKeyDown -= HandleKeyDown;
                    dataGrid.LayoutUpdated -= BindColumnsOnLoad;
                    // ClearGrid is marshalled to the grid's own dispatcher thread only while that
                    // thread is alive and running. Invoke blocks until ClearGrid has finished. If
                    // the thread has stopped, clearing is skipped and only the reference is
                    // dropped.
                    if (dataGrid.Dispatcher.Thread.IsAlive && dataGrid.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                    {
                        dataGrid.Dispatcher.Invoke(new Action(ClearGrid));
                    }
                    dataGrid = null;
                }

                if (adorner != null && adorner.Dispatcher.Thread.IsAlive && adorner.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                {
                    // BeginInvoke queues DisposeAdorner without waiting, so the adorner may still
                    // be alive when this method returns. As with the grid, nothing is queued once
                    // the adorner's dispatcher thread has stopped.
                    adorner.Dispatcher.BeginInvoke(new Action(DisposeAdorner));
                }

                if (filterProperties != null)
                {
                    filterProperties.Clear();
                    filterProperties = null;
                }

                if (config != null)
                {
                    // Callbacks are unregistered before Dispose so the configuration stops calling
                    // into this viewer, including its screen tag resolver.
                    config.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    config.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    config.UnregisterOnGetScreenTag(ResolveScreenTags);
                    config.Dispose();
                    config = null;
                }

                if (rows != null)
                {
                    // Locking on rows makes this pass wait for any other code holding the same
                    // lock. The null test is repeated once the lock is held.
                    lock (rows)
                    {
                        if (rows != null)
                        {
                            foreach (MultiTagViewerRow row in rows)
                            {
                                // Each row is rewound with Reset and walked with MoveNext. It
                                // yields Guid-keyed wrappers, so every item of every row is
                                // visited from its start.
                                row.Reset();
                                while (row.MoveNext())
                                {
                                    KeyValuePair<Guid, MultiTagViewerRowItemWrapper> r = row.Current;
                                    MultiTagViewerRowItemWrapper j = r.Value;
                                    // Each wrapper loses all four links back to this viewer:
                                    // property changes, grid cell lookup, text box updates and its
                                    // own property hook. After that, a live wrapper cannot call
                                    // into the disposed viewer.
                                    j.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                    j.UnregisterOnGetGridCellEvent(FindRowCell);
                                    j.UnregisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                                    j.unhookOnPropertyChanged();
                                }
                            }
                            rows.Dispose();
                        }
                    }
                }
                // The field is cleared whether or not rows was null.
                rows = null;

                // Dropping the handler delegates releases whatever targets they reference; no
                // event is detached here.
                mouseDownHandler = null;
                mouseUpHandler = null;
                mouseDoubleClickHandler = null;
                cellLeftButtonDownHandler = null;
                cellLeftButtonUpHandler = null;
                cellDoubleClickHandler = null;
                cellMouseDownHandler = null;
                cellClickHandler = null;
                selectionChangedHandler = null;
                previewLeftDownHandler = null;
                doubleClickHandler = null;
                contextMenuHandler = null;
                previewMouseDownHandler = null;
                focusChangedHandler = null;

                // Each style property is handled the same way: its change and changing callbacks
                // are unregistered, then it is disposed and nulled.
                if (lineStyle != null)
                {
                    lineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    lineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    lineStyle.Dispose();
                    lineStyle = null;
                }

                if (alternatedLineStyle != null)
                {
                    alternatedLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    alternatedLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyle.Dispose();
                    alternatedLineStyle = null;
                }

                if (selectedLineStyle != null)
                {
                    selectedLineStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedLineStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyle.Dispose();
                    selectedLineStyle = null;
                }

                if (background != null)
                {
                    background.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    background.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    background.Dispose();
                    background = null;
                }

                if (headerBackground != null)
                {
                    headerBackground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackground.Dispose();
                    headerBackground = null;
                }

                if (headerForeground != null)
                {
                    headerForeground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForeground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForeground.Dispose();
                    headerForeground = null;
                }

                if (borderColor != null)
                {
                    borderColor.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColor.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColor.Dispose();
                    borderColor = null;
                }

                // The two index properties also have an AcceptExpression callback, which is
                // unregistered along with the change callbacks.
                if (selectedGridIndex != null)
                {
                    selectedGridIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedGridIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedGridIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedGridIndex.Dispose();
                    selectedGridIndex = null;
                }

                if (selectedArrayIndex != null)
                {
                    selectedArrayIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedArrayIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedArrayIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedArrayIndex.Dispose();
                    selectedArrayIndex = null;
                }

                if (showGridLines != null)
                {
                    showGridLines.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    showGridLines.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    showGridLines.Dispose();
                    showGridLines = null;
                }

                if (showHeader != null)
                {
                    showHeader.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    showHeader.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    showHeader.Dispose();
                    showHeader = null;
                }

                if (font != null)
                {
                    font.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    font.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    font.Dispose();
                    font = null;
                }

                if (rowHeight != null)
                {
                    rowHeight.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    rowHeight.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    rowHeight.Dispose();
                    rowHeight = null;
                }

                if (spaceBetweenCells != null)
                {
                    spaceBetweenCells.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    spaceBetweenCells.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    spaceBetweenCells.Dispose();
                    spaceBetweenCells = null;
                }

                // arrayTypes is only cleared; its entries are not disposed.
                if (arrayTypes != null)
                {
                    arrayTypes.Clear();
                    arrayTypes = null;
                }

                if (comboBoxLabels != null)
                {
                    // Only the combo box keys are disposed; the string labels need no cleanup.
                    foreach (KeyValuePair<ItemObjects.GItemComboBox, string> item in comboBoxLabels)
                    {
                        item.Key.Dispose();
                    }
                    comboBoxLabels.Clear();
                    comboBoxLabels = null;
                }

                if (columnIndexByItem != null)
                {
                    // The items are the dictionary keys, so they are disposed by walking Keys
                    // before the dictionary is cleared.
                    foreach (MultiTagViewerItem item in columnIndexByItem.Keys)
                    {
                        item.Dispose();
                    }
                    columnIndexByItem.Clear();
                    columnIndexByItem = null;
                }

                dynamicVectorName = null;
            }

            // The base class gets its turn for both values of disposing, after this class has
            // released its own members.
            base.Dispose(disposing);

            // The flag is set only after base.Dispose returns. If the base call throws, the flag
            // stays false.
            disposed = true;
        }
    }
}
