/*
 * Tears down a matrix grid object. It detaches its handlers from the hosted WPF DataGrid, then
 * walks each configurable property object the grid holds (data source, colours, fonts, indexes,
 * sizes and so on). For each one it unregisters this object's change and expression callbacks,
 * disposes it and clears the field. It then disposes and removes every cell item before handing
 * off to the base class. Managed cleanup happens only when the private `disposed` flag is false
 * and the call comes from an explicit dispose; the base `Dispose` is reached in every case.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using ConfigSuite.AttributeHelper;
using Kernel;
using Kernel.Tag;
using System.Windows;
using WPFHelpers;
using Graphics.Objects.Properties;
using System.Windows.Input;
using Graphics.Events.EventObjectHelper;
using System.Windows.Controls;
using Graphics.Objects.MessageProvider;
using System.Printing;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Standard dispose-pattern override: when `disposing` is true, owned managed objects are
        /// released; when false, only the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against repeated cleanup; nothing in this method sets `disposed`, so the null
            // checks below are what make a second pass skip each block.
            if (!disposed)
            {
                // Only an explicit dispose touches other managed objects; on the finalizer path
                // (`disposing` false) they may already be collected, so everything below is
                // skipped.
                if (disposing)
                {
                    // The grid is detached first, so grid key, edit, selection and mouse events
                    // raised during teardown no longer reach this object while its property fields
                    // are being cleared.
                    if (dataGrid != null)
                    {
                        ((System.Windows.UIElement)dataGrid).PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(OnGridKeyUp);
                        // Removing with a freshly built delegate works for standard .NET events
                        // because delegates compare equal by target and method, so this removes
                        // the handler added earlier for the same method.
                        dataGrid.CellEditEnding -= new System.EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs>(OnCellEditEnding);
                        dataGrid.SelectedCellsChanged -= new System.Windows.Controls.SelectedCellsChangedEventHandler(OnSelectedCellsChanged);
                        ((System.Windows.UIElement)dataGrid).PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(OnGridPreviewMouseUp);
                        // Only the reference is dropped; the DataGrid itself is not disposed here.
                        dataGrid = null;
                    }


                    // The data source has more links than the other properties: besides the change
                    // notifications it also carries an expression-acceptance callback and a
                    // screen-tag provider, and all of them are removed before it is disposed.
                    if (dataSource != null)
                    {
                        // Every block below follows one order: unregister callbacks, then
                        // `Dispose`, then set the field to null, so a later pass finds null and
                        // skips the block.
                        dataSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        dataSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        dataSource.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(
                            AcceptExpression));
                        // The screen-tag provider passed here is this object's `GetScreenTags`,
                        // matching how the data source was registered to ask the grid for its
                        // screen tags.
                        dataSource.UnregisterScreenTag(new GPropEditTag.ScreenTags(this.GetScreenTags));
                        // The data source is disposed here, which means this grid owns it and
                        // nothing else should use it after this call.
                        dataSource.Dispose();
                        // Clearing the field also makes the `dataSource != null` check false if
                        // `Dispose` runs again.
                        dataSource = null;
                    }
                    // Selected-line, input-enable and the colour and size properties carry only
                    // the two change callbacks and no expression handler.
                    if (selectedLine != null)
                    {
                        selectedLine.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        selectedLine.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        selectedLine.Dispose();
                        selectedLine = null;
                    }
                    // Same unregister, dispose and null sequence as the blocks above, applied to
                    // the input-enable property.
                    if (inputEnable != null)
                    {
                        inputEnable.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        inputEnable.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        inputEnable.Dispose();
                        inputEnable = null;
                    }

                    // The selected value also gets an expression-acceptance callback, so
                    // `AcceptExpression` has to be unregistered along with the change handlers.
                    if (selectedValue != null)
                    {
                        selectedValue.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        selectedValue.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        // `AcceptExpression` is shared by the data source, selected value, column
                        // index, row index and edited value, so each of those five blocks removes
                        // it separately.
                        selectedValue.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(
                            AcceptExpression));
                        selectedValue.Dispose();
                        selectedValue = null;
                    }

                    // Header colour properties (row and column, foreground and background) are
                    // released one by one; the order among these independent fields does not
                    // matter to this method.
                    if (rowHeaderBackground != null)
                    {
                        rowHeaderBackground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        rowHeaderBackground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        rowHeaderBackground.Dispose();
                        rowHeaderBackground = null;
                    }
                    if (numberOfDecimals != null)
                    {
                        numberOfDecimals.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        numberOfDecimals.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        numberOfDecimals.Dispose();
                        numberOfDecimals = null;
                    }
                    // The esign configuration is handled like a plain property here: change
                    // callbacks off, dispose, clear.
                    if (esignConfig != null)
                    {
                        esignConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        esignConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        esignConfig.Dispose();
                        esignConfig = null;
                    }
                    if (columnHeaderFgd != null)
                    {
                        columnHeaderFgd.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        columnHeaderFgd.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        columnHeaderFgd.Dispose();
                        columnHeaderFgd = null;
                    }
                    if (columnHeaderBackground != null)
                    {
                        columnHeaderBackground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        columnHeaderBackground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        columnHeaderBackground.Dispose();
                        columnHeaderBackground = null;
                    }
                    // Column width uses only the two change callbacks, unlike column index just
                    // below, which also has an expression handler.
                    if (columnWidth != null)
                    {
                        columnWidth.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        columnWidth.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        columnWidth.Dispose();
                        columnWidth = null;
                    }
                    // Column index and row index both accept expressions, so each unregisters
                    // `AcceptExpression` in addition to the change handlers.
                    if (columnIndex != null)
                    {
                        columnIndex.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        columnIndex.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        // Must come before `Dispose` so the callback is detached while the
                        // property object is still usable.
                        columnIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(
                            AcceptExpression));
                        columnIndex.Dispose();
                        columnIndex = null;
                    }
                    if (lineColor != null)
                    {
                        lineColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        lineColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        lineColor.Dispose();
                        lineColor = null;
                    }
                    // Row index mirrors column index: change callbacks, expression callback,
                    // dispose, clear.
                    if (rowIndex != null)
                    {
                        rowIndex.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        rowIndex.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        rowIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(
                            AcceptExpression));
                        rowIndex.Dispose();
                        rowIndex = null;
                    }

                    // Alternating line colour and background follow the plain two-callback
                    // pattern.
                    if (alternatedLineColor != null)
                    {
                        alternatedLineColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        alternatedLineColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        alternatedLineColor.Dispose();
                        alternatedLineColor = null;
                    }

                    if (background != null)
                    {
                        background.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        background.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        background.Dispose();
                        background = null;
                    }


                    // Cell items are not unregistered from any callback here; each one is only
                    // disposed and removed from the list.
                    if (cellItems != null)
                    {
                        // Always taking the head item empties the list with no index bookkeeping;
                        // with three items the loop runs three times and ends with `Count` 0.
                        while (cellItems.Count > 0)
                        {
                            // Dispose comes before removal, so the item is still in the list while
                            // it is being disposed.
                            cellItems[0].Dispose();
                            // The list object itself is kept and left empty; only the `cellItems`
                            // entries are released, and the field is not set to null.
                            cellItems.RemoveAt(0);
                        }
                    }
                    if (selectionColor != null)
                    {
                        selectionColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        selectionColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        selectionColor.Dispose();
                        selectionColor = null;
                    }
                    if (rowHeaderForeground != null)
                    {
                        rowHeaderForeground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        rowHeaderForeground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        rowHeaderForeground.Dispose();
                        rowHeaderForeground = null;
                    }

                    // Cell auto-size and show-grid-lines are flag-style properties released with
                    // the same two-callback pattern.
                    if (cellAutoSize != null)
                    {
                        cellAutoSize.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        cellAutoSize.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        cellAutoSize.Dispose();
                        cellAutoSize = null;
                    }

                    if (showGridLines != null)
                    {
                        showGridLines.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        showGridLines.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        showGridLines.Dispose();
                        showGridLines = null;
                    }

                    // The font property is released like the colours; only its change callbacks
                    // are linked to this object.
                    if (font != null)
                    {
                        font.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        font.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        font.Dispose();
                        font = null;
                    }
                    // The edited value is the last field that carries an expression callback, and
                    // it is removed before disposal like the others.
                    if (editedValue != null)
                    {
                        editedValue.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        editedValue.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        editedValue.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(
                            AcceptExpression));
                        editedValue.Dispose();
                        editedValue = null;
                    }
                    // Foreground is the final property released before the base class runs.
                    if (foreground != null)
                    {
                        foreground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(
                            ProcessPropertyChanged));
                        foreground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(
                            ProcessPropertyChanging));
                        foreground.Dispose();
                        foreground = null;
                    }
                }
            }
            // Called outside both `if` blocks, so the base class gets its dispose call on every
            // path, including repeat calls and the finalizer path.
            base.Dispose(disposing);
        }
    }
}
