/*
 * Tears down a MultiTagViewer when it is disposed. It stops the refresh timer and waits for any
 * unfinished refresh task. It then detaches the grid's event handlers, resets the grid on the
 * grid's own thread and unhooks every row wrapper. Finally it unregisters and disposes each
 * configurable property object before calling the base class. The managed cleanup runs only when
 * disposing is true, while the base call and the disposed flag are reached in both cases. Once the
 * flag is set, any later call returns at the guard without touching any field.
 */
#region

using AlarmsEditor;
using Graphics.Dialogs;
using Graphics.Objects.Properties.GMultiTagViewer;
using ServiceCommonTypes.GFrameworkAPI.WorkspacePackage;
using static Kernel.Tag.IEventHandler;

#endregion

namespace Graphics.Objects
{
    #region Using

    using System;
    using System.CodeDom;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ConfigSuite.AttributeHelper;
    using ConfigSuite.ConfigurationMethods;
    using Graphics.API;
    using Graphics.ContextMenu;
    using Graphics.Objects.ItemObjects;
    using Graphics.Objects.Properties;
    using Graphics.ValueConversion;
    using Graphics.Value;
    using Kernel;
    using Newtonsoft.Json;
    using ServiceCommonTypes;
    using Preference = Graphics.Objects.Properties.GMultiTagViewer.Preference;

    #endregion

    /// <summary>Displays a DataGrid of Tags.</summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // The flag is written only at the very end, after base.Dispose returns, so a call that
            // throws partway through leaves it false.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The timer is stopped, released and nulled before the refresh task is awaited and
                // before the grid, rows and property objects further down are released.
                if (refreshTimer != null)
                {
                    refreshTimer.Stop();
                    refreshTimer.Dispose();
                    refreshTimer = null;
                }

                // Blocks the calling thread until an unfinished refresh task reaches a final
                // state. Task.Dispose throws for a task that has not completed, so this wait has
                // to come before the Dispose call below.
                if (refreshTask != null && !refreshTask.IsCompleted)
                {
                    refreshTask.Wait();
                }

                // The null-conditional covers the case where no refresh task was ever created.
                refreshTask?.Dispose();
                refreshTask = null;

                if (dataGrid != null)
                {
                    // Runs while dataGrid is still assigned and its handlers are still attached,
                    // because both are removed right after.
                    RefreshAllColumns();
                    dataGrid.SelectionChanged -= OnSelectionChanged;
                    dataGrid.SizeChanged -= HandleSizeChanged;
                    dataGrid.PreviewMouseRightButtonDown -= OnCellMouseDown;
                    dataGrid.PreviewKeyDown -= HandleKeyDown;
                    dataGrid.LayoutUpdated -= InitializeColumnsOnLoad;

                    // Invoke is synchronous, so ResetGrid finishes on the grid's dispatcher thread
                    // before dataGrid is set to null. If that thread is no longer alive or
                    // running, the reset is skipped and only the reference is dropped.
                    if (dataGrid.Dispatcher.Thread.IsAlive && dataGrid.Dispatcher.Thread.ThreadState == ThreadState.Running)
                    {
                        dataGrid.Dispatcher.Invoke(new Action(ResetGrid));
                    }

                    dataGrid = null;
                }

                // Unlike the grid reset, DisposeAdorner is queued with BeginInvoke and not
                // awaited, so it may run after this method has returned. adornedControl itself is
                // not cleared here.
                if (adornedControl != null
                    && adornedControl.Dispatcher.Thread.IsAlive
                    && adornedControl.Dispatcher.Thread.ThreadState == ThreadState.Running)
                {
                    adornedControl.Dispatcher.BeginInvoke(new Action(DisposeAdorner));
                }

                // Emptied before being dropped, so any other holder of the same collection also
                // sees it empty.
                if (cellValues != null)
                {
                    cellValues.Clear();
                    cellValues = null;
                }

                // The three callbacks are unregistered first, so config's own Dispose cannot raise
                // them back into this viewer.
                if (config != null)
                {
                    config.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    config.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    config.UnregisterOnGetScreenTag(new GetScreenTagsHandler(GetScreenTagDictionary));
                    config.Dispose();
                    config = null;
                }

                // Every wrapper in every row is detached while the rows object is locked, so other
                // code locking the same object never sees a partly unhooked collection. The field
                // itself is nulled only after the lock is released.
                lock (rows)
                {
                    if (rows != null)
                    {
                        foreach (MultiTagViewerRow row in rows)
                        {
                            // Reset rewinds the row's own enumerator, so the MoveNext loop visits
                            // every entry even if the row was walked earlier.
                            row.Reset();
                            while (row.MoveNext())
                            {
                                // Each entry's Value is a wrapper that was subscribed to four
                                // viewer callbacks. All four are removed before the row collection
                                // is disposed.
                                MultiTagViewerRowItemWrapper wrapper = row.Current.Value;
                                wrapper.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                wrapper.UnregisterOnGetGridCellEvent(new MultiTagViewerRowItemWrapper.GetGridCellHandler(GetGridCell));
                                wrapper.UnregisterOnUpdateTextBoxEvent(new MultiTagViewerRowItemWrapper.UpdateTextBox(HandleUpdateTextBox));
                                wrapper.unhookOnPropertyChanged();
                            }
                        }

                        rows.Dispose();
                    }
                }

                rows = null;

                // These handler fields are only dropped here; nothing in this method unsubscribes
                // them from any control.
                mouseDownHandler = null;
                mouseUpHandler = null;
                mouseEnterHandler = null;
                checkBoxMouseDownHandler = null;
                checkBoxMouseUpHandler = null;
                checkBoxDoubleClickHandler = null;
                previewMouseDownHandler = null;
                mouseWheelHandler = null;
                mouseLeaveHandler = null;
                mouseLeftDownHandler = null;
                cellClickHandler = null;
                mouseMoveHandler = null;
                doubleClickHandler = null;
                focusChangedHandler = null;

                // Every style, brush, flag and size property below follows the same three steps in
                // the same order: unregister both change callbacks, dispose the object, then null
                // the field. Keeping that order means a property cannot report a change to this
                // viewer while it is being disposed.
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

                if (cellStyle != null)
                {
                    cellStyle.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    cellStyle.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    cellStyle.Dispose();
                    cellStyle = null;
                }

                if (headerBackgroundBrush != null)
                {
                    headerBackgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush.Dispose();
                    headerBackgroundBrush = null;
                }

                if (headerForegroundBrush != null)
                {
                    headerForegroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForegroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush.Dispose();
                    headerForegroundBrush = null;
                }

                if (borderColorBrush != null)
                {
                    borderColorBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColorBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColorBrush.Dispose();
                    borderColorBrush = null;
                }

                // The two index properties also carry an expression-accept callback, and it is
                // removed before the common unregister-and-dispose steps.
                if (selectedGridIndex != null)
                {
                    selectedGridIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                    selectedGridIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedGridIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedGridIndex.Dispose();
                    selectedGridIndex = null;
                }

                if (selectedArrayIndex != null)
                {
                    selectedArrayIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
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

                // Only cleared and dropped, because its entries are not disposed here.
                if (tagPaths != null)
                {
                    tagPaths.Clear();
                    tagPaths = null;
                }

                // The keys of this collection are disposable objects owned by the viewer. Each key
                // is disposed before the collection is cleared, while the values are left as they
                // are.
                if (comboBoxTexts != null)
                {
                    foreach (var comboBoxText in comboBoxTexts)
                    {
                        comboBoxText.Key.Dispose();
                    }

                    comboBoxTexts.Clear();
                    comboBoxTexts = null;
                }

                // This follows the same pattern as comboBoxTexts: every key is disposed, then the
                // collection is emptied and the field is nulled.
                if (columnHeaderCounts != null)
                {
                    foreach (var columnHeaderCount in columnHeaderCounts)
                    {
                        columnHeaderCount.Key.Dispose();
                    }

                    columnHeaderCounts.Clear();
                    columnHeaderCounts = null;
                }

                expressionText = null;
            }

            // base.Dispose runs whether disposing is true or false. The disposed flag is set only
            // after it returns, so the guard at the top treats the object as live until the base
            // cleanup is complete.
            base.Dispose(disposing);
            disposed = true;
        }

        #endregion
    }
}
