using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Microsoft.Win32;

using ReportEditor.Objects;

using Editors;

using WPFHelpers;

namespace ReportEditor
{
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
        #region Public Methods

        /// <summary>
        /// Disable the events set on the chart.
        /// </summary>
        /// <param name="rChart"></param>
        public void UnsubscribeEvents(RChart rChart)
        {
            // This mirrors the chart subscription. The same handler methods must be passed so that
            // the delegates compare equal and are actually removed.
            rChart.UnsetNotificationChanges();
            rChart.UnregisterOnPropertyChanging(OnPropertyChanging);
            rChart.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// Attach events that handle the modifications and the
        /// selection and deselection of the image.
        /// </summary>
        /// <param name="rImage"></param>
        public void SubscribeEvents(RImage rImage)
        {
            // Notifications are switched on before the handlers are attached. UnsubscribeEvents
            // must undo both steps.
            rImage.SetNotificationChanges();
            rImage.RegisterOnPropertyChanging(OnPropertyChanging);
            rImage.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// Attach events that handle the modifications and the
        /// selection and deselection of the table.
        /// </summary>
        /// <param name="rTable"></param>
        public void SubscribeEvents(RTable rTable)
        {
            // Change notifications for a table are set up by the view, not by the table itself.
            // UnsubscribeEvents(RTable) must undo them through the matching view method.
            this.SetNotificationChangesForTable(rTable);
            rTable.RegisterOnPropertyChanging(OnPropertyChanging);
            rTable.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }


        /// <summary>
        /// Disable the events set on the table.
        /// </summary>
        /// <param name="rTable"></param>
        public void UnsubscribeEvents(RTable rTable)
        {
            // This undoes what SubscribeEvents(RTable) set up, using the same handlers, so the
            // table stops raising changes into this view.
            this.UnsetNotificationChangesForTable(rTable);
            rTable.UnregisterOnPropertyChanging(OnPropertyChanging);
            rTable.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// This method is called when an event in the
        /// design tree is selected
        /// So when I receive notification to select an inline element
        /// I raise the event that is attached to it as if it were selected by mouse
        /// </summary>
        /// <param name="obj"></param>
        public void GenerateSelectedEvent(object obj)
        {
            // Order matters: an RChart or RTable goes to its own handler before the
            // IPropertyContainer check. If that handler is null, the else-if falls through, so the
            // object can still reach selectionHandler if it also implements IPropertyContainer.
            if (obj is RChart && chartMouseDown != null)
            {
                // The event args are null because no real mouse event exists, so handlers reached
                // this way must not read them.
                this.chartMouseDown(obj as RChart, null);
            }

            else if (obj is RTable && mouseClickHandler != null)
            {
                this.mouseClickHandler(obj as RTable, null);
            }

            else if (obj is IPropertyContainer && this.selectionHandler != null)
            {
                this.selectionHandler(obj as IPropertyContainer, null);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes the resizing adorners from the active chart and the preview image.
        /// </summary>
        private void UpdateResizingAdorners()
        {
            // Without an adorner layer there are no adorners to remove, so both the chart and the
            // image are skipped.
            if (this.adornerLayer == null)
                return;

            // selected chart is not null
            if (activeChart != null)
            {
                // get the adorners from the selected chart
                Adorner[] members = this.adornerLayer.GetAdorners(activeChart);
 
                // if there is a resizing adorner, remove it
                if (members != null)
                {
                    // Only the first ResizingAdorner on the chart is removed. Any others stay on
                    // the layer.
                    ResizingAdorner chartAdorner = members.FirstOrDefault(x => x is ResizingAdorner) as ResizingAdorner;

                    if (chartAdorner != null)
                        this.adornerLayer.Remove(chartAdorner);
                }
            }

            // selected image is not null
            if (previewImage != null)
            {
                // get the adorners from the selected image
                Adorner[] members = this.adornerLayer.GetAdorners(previewImage);

                // if there is a resizing adorner, remove it
                if (members != null)
                {
                    // Only the first ResizingAdorner on the image is removed. Any others stay on
                    // the layer.
                    ResizingAdorner imageAdorner = members.FirstOrDefault(x => x is ResizingAdorner) as ResizingAdorner;

                    if (imageAdorner != null)
                        this.adornerLayer.Remove(imageAdorner);
                }
            }
        }

        /// <summary>
        /// Return on which GridView index from the RTBReport Document the specified Table is bounded.
        /// If can't match or the table is null it returns -1.
        /// </summary>
        /// <param name="table">The specific table for whom the index is to be retrieved.</param>
        /// <returns>The index from the GridView, or -1 if can't match or the table is null.</returns>
        public int GetTableID(Table table)
        {
            // -1 ~ error
            int result = -1;

            // This is a linear scan by reference, so a table that is equal but not the same
            // instance does not match. If a table is stored under several keys, the first key in
            // enumeration order wins.
            foreach (KeyValuePair<int, Table> pair in reportDocument.TableDictionary)
            {
                if (pair.Value == table)
                {
                    result = pair.Key;
                    break;
                }
            }

             // Returns -1 when no stored table matches, including when table is null.
             return result;
        }

        /// <summary>
        /// Returns the Table where the currentTP is bounded (if the pointer is bounded in a cell)
        /// otherwise it returns null.
        /// </summary>
        /// <param name="currentTP">The actual TextPointer where the text anchor is bounded.</param>
        /// <param name="figure">If the figure is bounded in a TableCell, sets the bounded figure.</param>
        /// <returns>The Table where the currentTP is bounded (if the pointer is bounded in a cell) otherwise null.</returns>
        public Table GetTable(TextPointer currentTP, ref Figure figure)
        {
            // extract the cell where the cursor is currently at
            if (currentTP.Paragraph != null && currentTP.Paragraph.Parent is TableCell)
            {
                // obtain the cell where the cursor is bounded
                TableCell tableCell = currentTP.Paragraph.Parent as TableCell;

                // verify that the cell is bounded in a row,
                // if the cell is not bounded in a row the function returns
                // null due to invalid parameters (the given currentTP is not bounded in a valid Table)
                if (tableCell.Parent is TableRow)
                {
                    // obtain the row where the cell is bounded
                    TableRow tableRow = tableCell.Parent as TableRow;

                    // GetTable returns null unless the caret paragraph sits directly in a
                    // TableCell inside a TableRow, inside a TableRowGroup, inside a Table.
                    if (tableRow != null)
                    {
                        // verify the parent of the row
                        if (tableRow.Parent is TableRowGroup)
                        {
                            // obtain the parent
                            TableRowGroup rowGroup = tableRow.Parent as TableRowGroup;

                            if (rowGroup != null)
                            {
                                // verify if it's bounded in Table
                                if (rowGroup.Parent is Table)
                                {
                                    // extract the Table and set the figure pointer
                                    Table extractedTable = rowGroup.Parent as Table;
                                    // The ref figure is set here to the table's direct parent, or
                                    // null when that parent is not a Figure. On every path that
                                    // returns null, the caller's figure is left unchanged.
                                    figure = extractedTable.Parent as Figure;

                                    // if it's null something is wrong 
                                    // return null
                                    if (extractedTable == null)
                                        return null;

                                    // Table was extracted successfully, return it
                                    return extractedTable;
                                }
                            }
                        }
                    }
                }
            }

            // the pointer is not bounded in a valid table,
            // or exist some error,
            // return null
            return null;
        }

        /// <summary>
        /// Search through the document block collection for the specified figure and returns it.
        /// If the figure is not inside the document, returns null
        /// </summary>
        /// <param name="figure">The figure to look for in the document.</param>
        /// <returns>figure if it was the document was found in the document, otherwise null.</returns>
        public Figure GetFigure(Figure figure)
        {
            // search for the figure through all the paragraphs,
            // if found, return it
            var blockCollection = RTBReport.Document.Blocks;

            // With no block collection there is nothing to search, so the result is null rather
            // than an exception.
            if (blockCollection == null)
                return null;

            // iterate through all paragraphs
            foreach (Block block in blockCollection)
            {
                // Only top-level Paragraph blocks are searched. Figures inside tables, lists or
                // sections return null.
                Paragraph paragraph = block as Paragraph;

                if (paragraph == null)
                    continue;

                // search the figure within the Inlines of the paragraph
                foreach (Inline inline in paragraph.Inlines)
                {
                    // the inline is a figure and is the same as the one that we are looking for
                    // return it
                    if (inline == figure)
                        return figure;
                    // the inline is a Span, check through it to see if it's the figure
                    else if (inline is Span)
                    {
                        // Only the direct children of a Span are walked, so a figure inside a Span
                        // nested in another Span is not found.
                        Inline spanInline = (inline as Span).Inlines.FirstInline;

                        while (spanInline != null)
                        {
                            // the inline is a figure and is the same as the one that we are looking for
                            // return it
                            if (spanInline == figure)
                                return figure;

                            // go to next inline of the span
                            spanInline = spanInline.NextInline;
                        }
                    }
                }
            }

            // still found nothing, all out of options
            // return null
            return null;
        }
        #endregion
    }
}
