/*
 * Walks a RichTextBox's FlowDocument looking for tables held inside Figures, either to collect and
 * name them or to swap one out. CollectTables recurses depth-first through Figures found in table
 * cells, numbering each table and tagging whether it sits inside another table through the shared
 * static IsNestedTable flag. RemoveTable scans the top-level blocks and replaces a chosen Figure
 * with a plain text Run.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        /// <summary>
        /// iIndex is a running counter shared across recursive calls, so numbering continues
        /// through nested tables in visit order.
        /// </summary>
        private static void CollectTables(object obj, ref List<Table> list, ref int iIndex)
        {
            if (obj == null)
                return;
            Table tempTable = null;
            if (list == null)
                list = new();
            // obj is cast to AnchoredBlock directly, so a non-null argument of any other type
            // throws; only a Table as the first block counts.
            tempTable = ((AnchoredBlock)obj).Blocks.FirstBlock as Table;
            if (tempTable == null)
                return;
            iIndex++;
            tempTable.Name = $"Table{iIndex}";
            // Example: an outer table holding one inner table becomes Table1 with Tag false, and
            // the inner one becomes Table2 with Tag true.
            tempTable.Tag = IsNestedTable;
            list.Add(tempTable);
            var wasNestedTable = IsNestedTable;
            // Set before recursing so every table found inside this one is tagged as nested.
            IsNestedTable = true;
            foreach (TableRowGroup rowGroup in tempTable.RowGroups)
            {
                foreach (TableRow row in rowGroup.Rows)
                {
                    foreach (TableCell cell in row.Cells)
                    {
                        foreach (Block block in cell.Blocks)
                        {
                            if (block is Paragraph paragraph)
                            {
                                foreach (Inline inline in paragraph.Inlines)
                                {
                                    if (inline is Figure)
                                    {
                                        CollectTables(inline as Figure, ref list, ref iIndex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Restored to the value it had on entry, so after a nested table returns, later siblings
            // at the parent level keep the parent's nesting state.
            IsNestedTable = wasNestedTable;
        }

        /// <summary>
        /// Stops at the first match. Figures directly in a paragraph go to the four-argument
        /// overload, and Figures one level inside a Span are handled here.
        /// </summary>
        private static void RemoveTable(Objects.RTable rTable, RichTextBox richTextBox)
        {
            int iIndex = 0;
            foreach (Block block in richTextBox.Document.Blocks)
            {
                Paragraph paragraph = null;
                InlineCollection inlineCollection = null;
                paragraph = block as Paragraph;
                // For a List, only the first block of its first item is examined.
                if (block is List list)
                {
                    paragraph = list.ListItems.FirstListItem.Blocks.FirstBlock as Paragraph;
                }
                if (paragraph == null)
                    continue;
                inlineCollection = paragraph.Inlines;
                foreach (Inline inline in inlineCollection)
                {
                    if (inline is Figure figure)
                    {
                        // A true result means the overload handled the table, so the search ends.
                        if (RemoveTable(rTable, paragraph, figure, ref iIndex))
                            return;
                    }
                    else if (inline is Span span)
                    {
                        Inline child = span.Inlines.FirstInline;
                        while (child != null)
                        {
                            if (child is Figure && rTable._figure == child as Figure)
                            {
                                // The Run is inserted before the Figure is removed so it takes the
                                // Figure's place in the Span.
                                span.Inlines.InsertAfter(child, new Run($"Table{iIndex}"));
                                span.Inlines.Remove(child);
                                // A following paragraph whose only content is one empty Run has
                                // that Run removed.
                                if (block.NextBlock is Paragraph nextParagraph && nextParagraph.Inlines.Count == 1 && nextParagraph.Inlines.FirstInline is Run run && run.Text == "")
                                {
                                    nextParagraph.Inlines.Remove(nextParagraph.Inlines.FirstInline);
                                }
                                iIndex++;
                                // Returning right after editing span.Inlines means no loop keeps
                                // walking the changed collections.
                                return;
                            }
                            child = child.NextInline;
                        }
                    }
                }
            }
        }
    }
}
