/*
 * Flattens a WPF flow-document Block into a string made of Run text, placeholder markers for
 * embedded Image and MyChart controls, and table cell text. List and Paragraph blocks are walked
 * here inline by inline. Table cells, Figure contents and every other block kind go to
 * SearchInMyTable, which receives the text built so far and whose return value replaces it. Each
 * non-null block's output starts with CRLF, so each block's text begins on its own line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;



namespace ReportEditor
{
    public partial class ReportView 
    {

        /// <summary>
        /// A null block yields an empty string with no CRLF. Because every SearchInMyTable call is
        /// given strText and its result is assigned back, whatever that method returns becomes the
        /// whole accumulated text.
        /// </summary>
        public string SearchInBlocks(Block block)
        {

            ListItem li;
            // Set while a Figure's blocks are processed, then cleared after each Figure and after
            // each non-empty Run. In the list branch it decides whether "¤" follows a Run's text.
            bool BulletIsRun = false;

            // These hold the number parsed from the most recent control name and are overwritten
            // each time, not incremented.
            int i_ImageCount = 0, i_RTFChartCount = 0;

            Inline leInline;

            string strText = "";


            if (block != null)
                strText += "\r\n"; //Pour chaque nouveau block on change de ligne            

            // Items are read in order through FirstListItem and NextListItem. Their texts are
            // joined with no separator between items, since the += "" below adds nothing.
            if (block is List)
            {
                li = ((List)block).ListItems.FirstListItem;
                while (li != null)
                {
                    strText += "";
                    // Only the first block of each list item is read, and only when it is a
                    // Paragraph; an item starting with another kind of block adds no text.
                    leInline = li.Blocks.FirstBlock is Paragraph ? ((Paragraph)li.Blocks.FirstBlock).Inlines.FirstInline : null;

                    while (leInline != null)
                    {

                        if (leInline is Figure)
                        {
                            BulletIsRun = true;

                            // Each block inside the Figure is passed in order to SearchInMyTable,
                            // extending the same accumulated text.
                            foreach (Block block2 in ((Figure)leInline).Blocks)
                            {

                                strText = SearchInMyTable(block2, strText);
                                BulletIsRun = true;

                            }

                            BulletIsRun = false;
                        }


                        if (leInline is Run)
                        {

                            // Runs with empty text are skipped and leave the flag untouched.
                            if (((Run)leInline).Text != "")
                            {
                               
                                strText += ((Run)leInline).Text;
                               
                                if (BulletIsRun)
                                    strText += "¤";
                               
                                BulletIsRun = false;
                            }
                        }
                        if (leInline is Span)
                        {
                            Inline laSpan = ((Span)leInline).Inlines.FirstInline;
                            // Inside a list item's Span, only direct children that are
                            // InlineUIContainers holding an Image produce output. Runs, charts and
                            // nested spans within it add nothing.
                            while (laSpan != null)
                            {
                                if (laSpan is InlineUIContainer && ((InlineUIContainer)laSpan).Child is Image)
                                {
                                    // The characters after the first five of the control's Name
                                    // are parsed as the number. A Name whose remainder is "12"
                                    // appends U+000B, "<InsertPastedImage12>", U+000B, then "0". A
                                    // Name shorter than five characters makes Substring throw, and
                                    // a non-numeric remainder makes Convert.ToInt32 throw.
                                    i_ImageCount = Convert.ToInt32((((Image)((InlineUIContainer)laSpan).Child).Name.ToString()).Substring(5));
                                    strText += "" + "\u000B" + "<InsertPastedImage" + i_ImageCount.ToString() + ">" + "\u000B" + "0";
                                }
                               

                                laSpan = laSpan.NextInline;

                            }


                        }
                        if (leInline is InlineUIContainer)
                        {
                            if (((InlineUIContainer)leInline).Child is Image)
                            {
                                i_ImageCount = Convert.ToInt32((((Image)((InlineUIContainer)leInline).Child).Name.ToString()).Substring(5));
                                strText += "" + "\u000B" + "<InsertPastedImage" + i_ImageCount.ToString() + ">" + "\u000B" + "0";
                            }
                            else
                              if (((InlineUIContainer)leInline).Child is MyChart)
                            {
                                // Charts follow the same naming scheme but produce
                                // "<InsertPastedChart" markers instead.
                                i_RTFChartCount = Convert.ToInt32((((MyChart)((InlineUIContainer)leInline).Child).Name.ToString()).Substring(5));
                                strText += "" + "\u000B" + "<InsertPastedChart" + i_RTFChartCount.ToString() + ">" + "\u000B" + "0";
                            }

                        }

                        leInline = leInline.NextInline;
                    }
                    li = li.NextListItem;
                }

            }




            else
            
               if (block is Paragraph)
            {

                // Mirrors the list branch on the paragraph's own inlines, except that no "¤" is
                // ever added. Spans here also yield chart markers, though Run text inside a Span
                // is still not read.
                leInline = ((Paragraph)block).Inlines.FirstInline;


                while (leInline != null)
                {
                    if (leInline is Figure)
                    {
                        BulletIsRun = true;

                        foreach (Block block2 in ((Figure)leInline).Blocks)
                        {

                            strText = SearchInMyTable(block2, strText);
                            BulletIsRun = true;

                        }

                        BulletIsRun = false;
                    }



                    if (leInline is Run)
                    {

                        if (((Run)leInline).Text != "")
                        {
                            
                            strText += ((Run)leInline).Text;

                            BulletIsRun = false;
                        }
                    }
                    if (leInline is Span)
                    {

                        Inline laSpan = ((Span)leInline).Inlines.FirstInline;
                        while (laSpan != null)
                        {
                            if (laSpan is InlineUIContainer && ((InlineUIContainer)laSpan).Child is Image)
                            {
                                i_ImageCount = Convert.ToInt32((((Image)((InlineUIContainer)laSpan).Child).Name.ToString()).Substring(5));
                                strText += "" + "\u000B" + "<InsertPastedImage" + i_ImageCount.ToString() + ">" + "\u000B" + "0";
                            }
                            if (laSpan is InlineUIContainer && ((InlineUIContainer)laSpan).Child is MyChart)
                            {
                                i_RTFChartCount = Convert.ToInt32((((MyChart)((InlineUIContainer)laSpan).Child).Name.ToString()).Substring(5));
                                strText += "" + "\u000B" + "<InsertPastedChart" + i_RTFChartCount.ToString() + ">" + "\u000B" + "0";
                            }


                            laSpan = laSpan.NextInline;

                        }


                    }
                    if (leInline is InlineUIContainer)
                    {
                        if (((InlineUIContainer)leInline).Child is Image)
                        {

                            #region 
                            i_ImageCount = Convert.ToInt32((((Image)((InlineUIContainer)leInline).Child).Name.ToString()).Substring(5));
                            strText += "" + "\u000B" + "<InsertPastedImage" + i_ImageCount.ToString() + ">" + "\u000B" + "0";

                            #endregion

                        }
                        else
                           if (((InlineUIContainer)leInline).Child is MyChart)
                        {
                            i_RTFChartCount = Convert.ToInt32((((MyChart)((InlineUIContainer)leInline).Child).Name.ToString()).Substring(5));

                            strText += "" + "\u000B" + "<InsertPastedChart" + i_RTFChartCount.ToString() + ">" + "\u000B" + "0";
                        }

                    }


                    leInline = leInline.NextInline;
                }
            }
            else
               if (block is Table)
            {
                // Row groups, rows and cells are walked in document order. Each cell contributes
                // only its first block through SearchInMyTable, followed by "¢". A row of two
                // cells therefore ends up with two "¢" marks, and nothing separates one row from
                // the next.
                if (((Table)block).RowGroups != null)
                {


                    foreach (TableRowGroup trg in ((Table)block).RowGroups)
                    {
                        if (trg.Rows != null)
                        {
                            foreach (TableRow trow in trg.Rows)
                            {
                                if (trow.Cells != null)
                                {
                                    // This catch only sees exceptions raised while enumerating the
                                    // cells, and such an exception ends processing of that row.
                                    try
                                    {
                                        foreach (TableCell c in trow.Cells)
                                        {
                                            // A cell that throws is skipped. strText keeps its
                                            // previous value because the assignment never
                                            // completes, no "¢" is added, and the loop moves on to
                                            // the next cell.
                                            try
                                            {
                                                if (c.Blocks != null)
                                                {
                                                    strText = SearchInMyTable(c.Blocks.FirstBlock, strText);
                                                    strText += "¢";
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                    catch { }
                                }
                            }

                        }

                    }
                }
            }
            else
               if (block != null)
                strText = SearchInMyTable(block, strText);


            // For a null block this is still the empty initial value.
            return strText;
        }

    }
}
