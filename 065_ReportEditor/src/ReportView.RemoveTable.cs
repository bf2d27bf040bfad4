/*
 * Removes tables hosted inside Figure inlines from the report's rich-text document. RemoveTable
 * deletes the currently selected table from its figure, recursing into figures nested in table
 * cells, then clears an empty run in the following paragraph and drops the figure if it is left
 * empty. RemoveTableForUndoRedo instead finds a table by its generated name "Table"+ID at the
 * document's top level. It removes the whole enclosing block along with the table's entries in the
 * report document's two ID-keyed lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;

namespace ReportEditor
{
    public partial class ReportView : ScrollViewer, System.ComponentModel.INotifyPropertyChanged, Editors.IView, Editors.ISelectable, IDisposable
    {
        /// <summary>
        /// Returns true once the selected table has been removed from oFigure or from any figure
        /// nested in its first table's cells, and false otherwise; block is the block holding
        /// oFigure, and a null figure yields false.
        /// </summary>
        private bool RemoveTable(System.Windows.Documents.Block block, System.Windows.Documents.Figure oFigure)
        {
            if (oFigure == null)
                return false;
            // The selection is matched by reference to its figure, so only the figure object
            // itself counts, not one with equal content.
            if (_selectedTable._figure == oFigure)
            {
                // Only the first matching Table in the figure is removed; other blocks in the
                // figure stay.
                foreach (System.Windows.Documents.Block tempBlock in oFigure.Blocks)
                {
                    if (tempBlock is System.Windows.Documents.Table)
                    {
                        // An unnamed table matches whatever the selection's name is, so when one
                        // comes first it is removed even if a named table follows.
                        if (string.IsNullOrEmpty((tempBlock as System.Windows.Documents.Table).Name))
                        {
                            oFigure.Blocks.Remove(tempBlock);
                            // Breaking right after Remove keeps the foreach from advancing an
                            // enumerator over a collection that has just changed.
                            break;
                        }
                        else if ((tempBlock as System.Windows.Documents.Table).Name == _selectedTable.Name)
                        {
                            oFigure.Blocks.Remove(tempBlock);
                            break;
                        }
                    }
                }
                // A following paragraph whose only content is a single Run with empty text loses
                // that run; paragraphs with any other content are left alone.
                if ((block.NextBlock is System.Windows.Documents.Paragraph) && ((block.NextBlock as System.Windows.Documents.Paragraph).Inlines.Count == 1) && ((block.NextBlock as System.Windows.Documents.Paragraph).Inlines.FirstInline is System.Windows.Documents.Run) && (((block.NextBlock as System.Windows.Documents.Paragraph).Inlines.FirstInline as System.Windows.Documents.Run).Text == ""))
                    (block.NextBlock as System.Windows.Documents.Paragraph).Inlines.Remove((block.NextBlock as System.Windows.Documents.Paragraph).Inlines.FirstInline);
                // The figure is taken out of its paragraph only when it has no blocks left, so a
                // figure that still holds other blocks stays in place.
                if ((oFigure.Blocks.Count == 0) && (oFigure.Parent is System.Windows.Documents.Paragraph))
                    (oFigure.Parent as System.Windows.Documents.Paragraph).Inlines.Remove(oFigure);
                return true;
            }
            // Only the figure's first block is searched for nested figures; if that block is not a
            // Table, the search ends here with false.
            System.Windows.Documents.Table Table = oFigure.Blocks.FirstBlock as System.Windows.Documents.Table;
            if (Table != null)
            {
                foreach (System.Windows.Documents.TableRowGroup rowGroup in Table.RowGroups)
                {
                    foreach (System.Windows.Documents.TableRow row in rowGroup.Rows)
                    {
                        foreach (System.Windows.Documents.TableCell cell in row.Cells)
                        {
                            // Each cell paragraph is passed as block, so the empty-run cleanup
                            // then applies to the paragraph after it inside the same cell.
                            foreach (System.Windows.Documents.Block tempBlock in cell.Blocks)
                            {
                                if (tempBlock is System.Windows.Documents.Paragraph)
                                {
                                    foreach (System.Windows.Documents.Inline tempInline in (tempBlock as System.Windows.Documents.Paragraph).Inlines)
                                        if (tempInline is System.Windows.Documents.Figure)
                                        {
                                            // The first successful nested removal ends the whole
                                            // search, so at most one table is removed per call.
                                            if (RemoveTable(tempBlock, tempInline as System.Windows.Documents.Figure))
                                                return true;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans only top-level document blocks, paragraphs and lists, for a figure whose first
        /// block is the table named "Table"+TableID, e.g. TableID 7 matches "Table7". Tables nested
        /// in cells are not reached. If nothing matches, nothing changes.
        /// </summary>
        public void RemoveTableForUndoRedo(int TableID)
        {
            foreach (System.Windows.Documents.Block tempBlock in RTBReport.Document.Blocks)
            {
                if (tempBlock is System.Windows.Documents.Paragraph)
                {
                    foreach (System.Windows.Documents.Inline tempInline in (tempBlock as System.Windows.Documents.Paragraph).Inlines)
                    {
                        if (tempInline is System.Windows.Documents.Figure)
                        {
                            System.Windows.Documents.Figure figure = tempInline as System.Windows.Documents.Figure;
                            if ((figure != null) && (figure.Blocks.FirstBlock is System.Windows.Documents.Table))
                            {
                                if (figure.Blocks.FirstBlock.Name == "Table" + TableID.ToString())
                                {
                                    // The ID is dropped from both lookups before the block leaves
                                    // the document, so the three stay consistent for this table.
                                    reportDocument.TableDictionary.Remove(TableID);
                                    reportDocument.TableIDToTableVisual.Remove(TableID);
                                    // The entire top-level paragraph is removed, including any
                                    // other inlines it holds, not just the figure.
                                    RTBReport.Document.Blocks.Remove(tempBlock);
                                    // Returning at once is required: Blocks has just changed, and
                                    // continuing the outer foreach would enumerate a modified
                                    // collection.
                                    return;
                                }
                            }
                        }
                        else if (tempInline is System.Windows.Documents.Span)
                        {
                            // Only the span's direct children are walked, by following NextInline
                            // from the first one; spans nested inside the span are not searched.
                            System.Windows.Documents.Inline tempTempInline = (tempInline as System.Windows.Documents.Span).Inlines.FirstInline;
                            while (tempTempInline != null)
                            {
                                if ((tempTempInline is Objects.RDBFigureImage) && ((tempTempInline as Objects.RDBFigureImage).Blocks.FirstBlock is System.Windows.Documents.Table))
                                {
                                    if ((tempTempInline as Objects.RDBFigureImage).Blocks.FirstBlock.Name == "Table" + TableID.ToString())
                                    {
                                        reportDocument.TableDictionary.Remove(TableID);
                                        reportDocument.TableIDToTableVisual.Remove(TableID);
                                        // The match here still removes the whole top-level
                                        // paragraph holding the span, not just the span or the
                                        // figure image.
                                        RTBReport.Document.Blocks.Remove(tempBlock);
                                        return;
                                    }
                                }
                                tempTempInline = tempTempInline.NextInline;
                            }
                        }
                    }
                }
                else if (tempBlock is System.Windows.Documents.List)
                {
                    // For a list, only the first block of its first item is examined, and only
                    // when that block is a Paragraph.
                    System.Windows.Documents.Paragraph tempParagraph = (tempBlock as System.Windows.Documents.List).ListItems.FirstListItem.Blocks.FirstBlock as System.Windows.Documents.Paragraph;
                    // A first item that does not start with a paragraph is skipped, and the scan
                    // moves on to the next top-level block.
                    if (tempParagraph == null)
                        continue;
                    foreach (System.Windows.Documents.Inline tempInline in tempParagraph.Inlines)
                    {
                        if (tempInline is System.Windows.Documents.Figure)
                        {
                            System.Windows.Documents.Figure figure = tempInline as System.Windows.Documents.Figure;
                            if ((figure != null) && (figure.Blocks.FirstBlock is System.Windows.Documents.Table))
                            {
                                if (figure.Blocks.FirstBlock.Name == "Table" + TableID.ToString())
                                {
                                    reportDocument.TableDictionary.Remove(TableID);
                                    reportDocument.TableIDToTableVisual.Remove(TableID);
                                    // The whole List is removed, including all its other items,
                                    // when its first paragraph holds the table.
                                    RTBReport.Document.Blocks.Remove(tempBlock);
                                    return;
                                }
                            }
                        }
                        else if (tempInline is System.Windows.Documents.Span)
                        {
                            System.Windows.Documents.Inline tempTempInline = (tempInline as System.Windows.Documents.Span).Inlines.FirstInline;
                            while (tempTempInline != null)
                            {
                                if ((tempTempInline is Objects.RDBFigureImage) && ((tempTempInline as Objects.RDBFigureImage).Blocks.FirstBlock is System.Windows.Documents.Table))
                                {
                                    if ((tempTempInline as Objects.RDBFigureImage).Blocks.FirstBlock.Name == "Table" + TableID.ToString())
                                    {
                                        // Same cleanup order as above: both lookups first, then
                                        // the List block, then an immediate return because the
                                        // collection changed.
                                        reportDocument.TableDictionary.Remove(TableID);
                                        reportDocument.TableIDToTableVisual.Remove(TableID);
                                        RTBReport.Document.Blocks.Remove(tempBlock);
                                        return;
                                    }
                                }
                                tempTempInline = tempTempInline.NextInline;
                            }
                        }
                    }
                }
            }
        }
    }
}
