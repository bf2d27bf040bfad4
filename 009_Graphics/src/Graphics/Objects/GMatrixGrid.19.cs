/*
 * Tears down a GMatrixGrid when it is disposed. For each property object the grid holds, it
 * detaches the grid's handlers, disposes the object and sets the field to null. It then unhooks
 * the grid's handlers from the DataGrid and empties the cell item list. Control always ends in
 * base.Dispose unless the disposed flag is already set. The managed cleanup runs only when
 * disposing is true, so a call with false goes straight to the base class.
 */
using ConfigSuite;
using System;
using System.Windows.Controls;
using Kernel.Tag;
using Newtonsoft.Json;
using Graphics.Objects.Properties;
using static System.Enum;
using System.Printing;
using Graphics.Controls;
using System.ComponentModel.Design;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Standard dispose-pattern override. The disposing argument tells whether the owned
        /// managed objects may still be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposed is already true the method returns at once and skips even
            // base.Dispose. This method never sets the flag itself, so repeat calls are only
            // stopped if something else sets it.
            if(disposed)
                return;

            // Only explicit disposal releases the owned property objects, the DataGrid hooks and
            // the cell items.
            if(disposing)
            {
                // Handlers are removed before Dispose so the property cannot raise an event into
                // this grid during or after its own teardown. The ?. skips a property that was
                // never created.
                rowIndex?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                rowIndex?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                rowIndex?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                rowIndex?.Dispose();
                // Setting the field to null makes later code see the property as absent instead of
                // reaching a disposed object.
                rowIndex = null;

                depthIndex?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                depthIndex?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                depthIndex?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                depthIndex?.Dispose();
                depthIndex = null;

                showGridLines?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                showGridLines?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                showGridLines?.Dispose();
                showGridLines = null;

                numberOfDecimals?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                numberOfDecimals?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                numberOfDecimals?.Dispose();
                numberOfDecimals = null;

                columnHeaderBgd?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                columnHeaderBgd?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                columnHeaderBgd?.Dispose();
                columnHeaderBgd = null;

                lineColor?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                lineColor?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                lineColor?.Dispose();
                lineColor = null;

                // Like rowIndex, depthIndex, rowHeaderFgd, screenTag and columnIndex,
                // selectedValue also takes the AcceptExpression unregistration. The other
                // properties here only have the changed and changing handlers removed.
                selectedValue?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                selectedValue?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                selectedValue?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                selectedValue?.Dispose();
                selectedValue = null;

                cellAutoSize?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                cellAutoSize?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                cellAutoSize?.Dispose();
                cellAutoSize = null;

                gFont?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                gFont?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                gFont?.Dispose();
                gFont = null;

                background?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                background?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                background?.Dispose();
                background = null;

                borderColor?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                borderColor?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                borderColor?.Dispose();
                borderColor = null;

                inputEnable?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                inputEnable?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                inputEnable?.Dispose();
                inputEnable = null;

                columnWidth?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                columnWidth?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                columnWidth?.Dispose();
                columnWidth = null;

                rowHeaderBgd?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeaderBgd?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeaderBgd?.Dispose();
                rowHeaderBgd = null;

                rowHeight?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeight?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeight?.Dispose();
                rowHeight = null;

                selectedLine?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                selectedLine?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                selectedLine?.Dispose();
                selectedLine = null;

                rowHeaderFgd?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                rowHeaderFgd?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeaderFgd?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeaderFgd?.Dispose();
                rowHeaderFgd = null;

                // screenTag has one more registration than the rest, through GetScreenTags, so it
                // is unregistered first, before the shared handlers.
                screenTag?.UnregisterScreenTag(GetScreenTags);
                screenTag?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                screenTag?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                screenTag?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                screenTag?.Dispose();
                screenTag = null;

                columnHeaderFgd?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                columnHeaderFgd?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                columnHeaderFgd?.Dispose();
                columnHeaderFgd = null;

                columnIndex?.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                columnIndex?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                columnIndex?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                columnIndex?.Dispose();
                columnIndex = null;

                foreground?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                foreground?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                foreground?.Dispose();
                foreground = null;

                // Each -= must name the same handler instance used when subscribing, or the
                // delegate stays attached and the DataGrid keeps this grid reachable. The DataGrid
                // is only released here, not disposed.
                if(dataGrid != null)
                {
                    dataGrid.PreviewMouseUp -= OnGridMouseDown;
                    dataGrid.CellEditEnding -= OnCellEditEnding;
                    dataGrid.SelectedCellsChanged -= OnSelectedCellsChanged;
                    dataGrid.PreviewKeyUp -= OnPreviewKeyUp;
                    dataGrid = null;
                }

                // esign follows the same order as the other properties: handlers off, dispose,
                // then null.
                esign?.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                esign?.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                esign?.Dispose();
                esign = null;

                // A null list is skipped. The list object itself is kept and left empty rather
                // than set to null.
                if(cellItems != null)
                {
                    // Items are always taken from index 0 until Count reaches zero. For example,
                    // with three items the loop disposes and removes the first item three times.
                    // Each item is disposed before it is removed, so none leaves the list
                    // undisposed.
                    while(cellItems.Count > 0)
                    {
                        cellItems[0].Dispose();
                        cellItems.RemoveAt(0);
                    }
                }
            }
            // base.Dispose runs on both the disposing and finalizer paths, so the base class
            // always gets its own cleanup once this object has been handled.
            base.Dispose(disposing);
        }
    }
}
