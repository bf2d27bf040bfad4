/*
 * Removes the images and charts inside a report paragraph, descending into figures and the tables
 * within them. RemoveInnerImages first walks the paragraph's inlines and collects what to remove.
 * It then hands each collected item to RemoveImage or RemoveChart, looking it up through
 * reportDocument by element name. A span holding images has just its image containers collected,
 * while a span holding no image is collected whole and later treated as a chart.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Editors;
using ReportEditor.Objects;
using Kernel.Helpers;
using System.Windows.Xps.Packaging;
using System.Collections.Generic;
using System.Windows.Xps;
using System.Printing;
using Graphics;

namespace ReportEditor
{
    /// <summary>
    /// Logika interakcji dla klasy ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Only the inlines directly under paragraph, the direct children of its spans, and the
        /// block content of its figures are examined; a plain Run at the top level is skipped.
        /// </summary>
        public void RemoveInnerImages(Paragraph paragraph, bool isChart = false)
        {
            // Items to remove are gathered here and acted on only after the foreach over
            // paragraph.Inlines ends, so the removal calls run once enumeration of that collection
            // is over.
            var l = new List<Inline>();
            foreach (var inlie in paragraph.Inlines)
            {
                if (inlie is Span span)
                {
                    // Walks the span's direct children through FirstInline/NextInline; inlines
                    // nested deeper inside a child span are not visited.
                    var next = span.Inlines.FirstInline;

                    // Stays true unless an image is found, in which case only the span's image
                    // containers are removed; e.g. a span with two images yields two entries in l
                    // and no chart removal.
                    bool addSpan = true;

                    while (next != null)
                    {
                        if (next is InlineUIContainer icontainer)
                        {
                            if (icontainer.Child is Image)
                            {
                                addSpan = false;
                                // The container, not the Image, is stored so the later pass can
                                // match it as an InlineUIContainer and read the Image's Name.
                                l.Add(next);
                            }
                            else if (next is Figure)
                            {
                                foreach (var block in (next as Figure).Blocks)
                                {
                                    if (block is Paragraph p)
                                        RemoveInnerImages(p);
                                    if(block is Table t)
                                    {
                                        foreach(var group in t.RowGroups)
                                        {
                                            foreach(var row in group.Rows)
                                            {
                                                foreach(var cell in row.Cells)
                                                {
                                                    foreach(var item in cell.Blocks)
                                                    {
                                                        if (item is Paragraph cellParagraph)
                                                            RemoveInnerImages(cellParagraph);
                                                        if(item is Section f)
                                                        {
                                                            foreach(var item2 in f.Blocks)
                                                            {
                                                                if (item2 is Paragraph prg2)
                                                                    RemoveInnerImages(prg2);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        next = next.NextInline;
                    }

                    // A span with no image is collected whole and later passed to RemoveChart
                    // under its Name; in WPF this includes Bold, Italic and Hyperlink, which
                    // derive from Span.
                    if (addSpan)
                        l.Add(span);
                }
                else if (inlie is Figure)
                {
                    // Figures at paragraph level are searched, not collected: each Paragraph among
                    // their blocks goes through a recursive call that does its own collecting and
                    // removing.
                    foreach (var block in (inlie as Figure).Blocks)
                    {
                        if (block is Paragraph p)
                            RemoveInnerImages(p);
                        if (block is Table t)
                        {
                            // Only Paragraphs placed directly in a cell, or directly in a Section
                            // within a cell, are reached; lists, nested sections and other blocks
                            // are left untouched.
                            foreach (var group in t.RowGroups)
                            {
                                foreach (var row in group.Rows)
                                {
                                    foreach (var cell in row.Cells)
                                    {
                                        foreach (var item in cell.Blocks)
                                        {
                                            if (item is Paragraph cellParagraph)
                                                RemoveInnerImages(cellParagraph);
                                            if (item is Section f)
                                            {
                                                foreach (var item2 in f.Blocks)
                                                {
                                                    if (item2 is Paragraph prg2)
                                                        RemoveInnerImages(prg2);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var inlie in l)
            {
                // Anything that is not an InlineUIContainer is a collected span, which goes to
                // RemoveChart through GetChartByName on the span's Name.
                if (inlie is InlineUIContainer icontainer)
                {
                    // The Image's Name is the key reportDocument uses to find the matching report
                    // image object to remove.
                    if (icontainer.Child is Image im)
                        RemoveImage(reportDocument.GetRImageByName(im.Name));
                    else
                    {
                        foreach (var block in (inlie as Figure).Blocks)
                        {
                            if (block is Paragraph p)
                                RemoveInnerImages(p);
                        }
                    }
                }
                else
                    RemoveChart(reportDocument.GetChartByName(inlie.Name));
            }
        }
    }
}
