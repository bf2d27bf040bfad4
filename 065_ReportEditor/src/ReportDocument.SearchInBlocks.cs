/*
 * Walks a flow-document block and every later sibling, keeping the names of numbered "Image"
 * containers in retainedImageNames and removing AutoCompleteBox containers from paragraphs. Lists,
 * figures and table cells found along the way are searched by calling SearchInBlocks again, so
 * nested content is reached at any depth. The local function SearchInFigure handles figures,
 * whether they sit directly in a paragraph or inside a span. Walks over list items and figures sit
 * in retry loops that start again when an InvalidOperationException comes out of the nested walk.
 */
using Editors;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace ReportEditor
{
    /// <summary>
    /// Document used by the Report Editor, that contains Paragraphs and tables
    /// </summary>
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {

        /// <summary>
        /// Starting from the given block, follows NextBlock until it is null, so one call covers
        /// the block and all siblings after it; a null block does nothing.
        /// </summary>
        public void SearchInBlocks(System.Windows.Documents.Block block)
        {
            // Receives the number parsed from chart and image names; TryParse sets it to 0 when
            // the suffix does not parse.
            int result = 0;
            // The paragraph walk shares inline and nextInline.
            System.Windows.Documents.Inline inline;
            System.Windows.Documents.Inline nextInline;

            // Searches the blocks of a figure, restarting whenever the document changes during the walk
            void SearchInFigure(System.Windows.Documents.Figure figure)
            {
                // An exception raised when the blocks change during the walk restarts the whole
                // figure from its first block.
                bool done = false;
                while (!done)
                {
                    try
                    {
                        // Count is read again on each pass, and the blocks are copied by ToArray
                        // so that block k can be reached by position.
                        for (int k = 0; k < figure.Blocks.Count; k++)
                        {
                            if (figure.Blocks.ToArray()[k] is System.Windows.Documents.Table)
                            {
                                // Tables are not passed to SearchInBlocks; their row groups, rows
                                // and cells are opened here instead.
                                foreach (TableRowGroup group in ((Table)figure.Blocks.ToArray()[k]).RowGroups)
                                {
                                    foreach (TableRow row in group.Rows)
                                    {
                                        for (int l = 0; l < row.Cells.Count; l++)
                                        {
                                            for (int j = 0; j < row.Cells[l].Blocks.Count; j++)
                                            {
                                                // The first block of the cell is passed, and the
                                                // NextBlock loop in that call carries on through the
                                                // cell's later blocks.
                                                SearchInBlocks(row.Cells[l].Blocks.ToArray()[0]);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-table blocks go to SearchInBlocks, which also continues
                                // through the blocks after index k by NextBlock.
                                SearchInBlocks(figure.Blocks.ToArray()[k]);
                            }
                        }
                        // Reached only when every block was walked without an exception; otherwise
                        // the while loop starts the figure again.
                        done = true;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }

            while (block != null)
            {
                if (block is System.Windows.Documents.List)
                {
                    // Items are followed from FirstListItem through NextListItem rather than
                    // enumerated; an empty list gives null and is passed over.
                    System.Windows.Documents.ListItem list2 = ((System.Windows.Documents.List)block).ListItems.FirstListItem;
                    while (list2 != null)
                    {
                        // Each list item is retried from its first block until a full pass
                        // completes without the blocks changing.
                        bool done = false;
                        while (!done)
                        {
                            try
                            {
                                foreach (System.Windows.Documents.Block b in list2.Blocks)
                                {
                                    SearchInBlocks(b);
                                }
                                done = true;
                            }
                            catch (InvalidOperationException)
                            {
                            }
                        }
                        // Advances only after the current item's retry loop has finished.
                        list2 = list2.NextListItem;
                    }
                }
                else if (block is System.Windows.Documents.Paragraph)
                {
                    inline = ((System.Windows.Documents.Paragraph)block).Inlines.FirstInline;
                    while (inline != null)
                    {
                        // Taken before the current inline may be removed below, so the walk
                        // continues from its original next sibling.
                        nextInline = inline.NextInline;
                        // A chart is recognised only when the container's child is a MyChart whose
                        // Name starts with "Chart"; the parsed number goes to result and nothing
                        // else is recorded.
                        if (inline is System.Windows.Documents.InlineUIContainer && ((System.Windows.Documents.InlineUIContainer)inline).Child is MyChart && ((FrameworkElement)((System.Windows.Documents.InlineUIContainer)inline).Child).Name.ToString().StartsWith("Chart"))
                        {
                            // Everything after the first five characters must parse as an integer,
                            // so "Chart12" gives 12; any other suffix is passed over.
                            int.TryParse(((FrameworkElement)((System.Windows.Documents.InlineUIContainer)inline).Child).Name.ToString().Substring(5), out result);
                        }
                        //Check if is startof an image
                        else if (inline is System.Windows.Documents.InlineUIContainer && ((System.Windows.Documents.InlineUIContainer)inline).Child is System.Windows.Controls.Image && ((FrameworkElement)((System.Windows.Documents.InlineUIContainer)inline).Child).Name.ToString().StartsWith("Image"))
                        {
                            // The number after the first five characters is recorded as "Image"
                            // plus that number, so "Image7" keeps "Image7" retained. A suffix
                            // that is not a number is passed over.
                            if (int.TryParse(((FrameworkElement)((System.Windows.Documents.InlineUIContainer)inline).Child).Name.ToString().Substring(5), out result))
                                retainedImageNames.Add("Image" + result.ToString());
                        }
                        else if (inline is System.Windows.Documents.Figure)
                        {
                            // Figures placed directly in the paragraph are searched through the
                            // local function.
                            SearchInFigure((System.Windows.Documents.Figure)inline);
                        }
                        else if (inline is System.Windows.Documents.Span)
                        {
                            // Only the span's direct children are looked at, and only figures
                            // among them; images, charts or spans nested inside a span are not
                            // searched.
                            System.Windows.Documents.Inline spanInline = ((System.Windows.Documents.Span)inline).Inlines.FirstInline;
                            while (spanInline != null)
                            {
                                if (spanInline is System.Windows.Documents.Figure)
                                {
                                    SearchInFigure((System.Windows.Documents.Figure)spanInline);
                                }
                                spanInline = spanInline.NextInline;
                            }
                        }
                        else if (inline is System.Windows.Documents.InlineUIContainer && ((System.Windows.Documents.InlineUIContainer)inline).Child is System.Windows.Controls.AutoCompleteBox)
                        {
                            ((System.Windows.Documents.Paragraph)block).Inlines.Remove(inline);
                        }
                        // Stepping to the saved nextInline keeps the walk going even when an
                        // AutoCompleteBox container was just removed from the paragraph.
                        inline = nextInline;
                    }
                }
                //Find the next block
                block = block.NextBlock;
            }
        }

    }
}
