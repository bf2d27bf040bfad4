/*
 * Finds and removes charts hosted inside the report's rich text document, and records document
 * changes for undo. A chart is found by name, either by walking the top-level paragraphs for an
 * InlineUIContainer holding a MyChart, or by recursing from a single inline into the tables of
 * figures. RemoveChart detaches the chart's events, removes its container from the text, drops it
 * from the report's chart collection and resets the chart selection. Each property change on the
 * document pushes a memento and marks the report dirty.
 */
using Editors;
using Graphics;
using ReportEditor.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using WPFHelpers;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable
    {
        /// <summary>
        /// Returns the MyChart whose Name equals childName. A plain container is checked directly.
        /// A Figure is searched only through Table blocks, down to the inlines of each cell's
        /// paragraphs, recursing so charts nested in deeper figures are also found. Other inline
        /// types give null.
        /// </summary>
        private MyChart FindChartInline(Inline rootElement, string childName)
        {
            if (rootElement is InlineUIContainer)
            {
                if (((InlineUIContainer)rootElement).Child is MyChart && ((MyChart)((InlineUIContainer)rootElement).Child).Name.Equals(childName))
                {
                    return ((InlineUIContainer)rootElement).Child as MyChart;
                }
                else
                {
                    return null;
                }
            }
            else if (rootElement is Figure)
            {
                foreach (Block figureBlock in ((Figure)rootElement).Blocks)
                {
                    if (figureBlock is Table)
                    {
                        foreach (TableRowGroup trg in ((Table)figureBlock).RowGroups)
                        {
                            foreach (TableRow tr in trg.Rows)
                            {
                                foreach (TableCell tc in tr.Cells)
                                {
                                    foreach (Block block in tc.Blocks)
                                    {
                                        if (block is Paragraph)
                                        {
                                            foreach (Inline inline in ((Paragraph)block).Inlines)
                                            {
                                                // The first non-null result from a nested inline
                                                // ends the whole search, so the first match in
                                                // document order wins.
                                                MyChart child = FindChartInline(inline, childName);
                                                if (child != null) return child;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Scans only the inlines of top-level paragraphs, so charts inside figures or tables are
        /// not found here. It returns the first container whose chart name matches.
        /// </summary>
        private InlineUIContainer FindChartContainer(string childName)
        {
            Block block = rtbReport.Document.Blocks.FirstBlock;

            while (block != null)
            {
                if (block is Paragraph && ((Paragraph)block).Inlines.FirstInline != null)
                {
                    Inline inline = ((Paragraph)block).Inlines.FirstInline;

                    while (inline != null)
                    {
                        if (inline is InlineUIContainer && ((InlineUIContainer)inline).Child is MyChart &&
                            ((MyChart)((InlineUIContainer)inline).Child).Name.Equals(childName))
                        {
                            return inline as InlineUIContainer;
                        }
                        else
                        {
                            inline = inline.NextInline;
                        }
                    }
                }
                block = block.NextBlock;
            }
            return null;
        }

        public void UpdateChart(RChart rChart)
        {
        }

        public TextPointer RemoveChart(RChart rChart)
        {
            TextPointer pointer = null;
            // A null chart returns at once, before any events are unsubscribed.
            if (rChart == null)
            {
                return pointer;
            }

            UnsubscribeEvents(rChart);
            try
            {
                foreach (Block block1 in rtbReport.Document.Blocks)
                {
                    Paragraph paragraph = block1 as Paragraph;
                    if (paragraph != null)
                    {
                        // The container is looked up across the whole document, and it is removed
                        // only from the paragraph that holds it. For example, if chart "c1" sits
                        // in the second of two paragraphs, the first pass finds it but skips
                        // removal, and the second pass removes it and breaks.
                        InlineUIContainer container = FindChartContainer(rChart.Name);
                        if (container != null)
                        {
                            if (paragraph.Inlines.Contains(container))
                            {
                                ((Chart)container.Child).Series.Clear();
                                paragraph.Inlines.Remove(container);
                                break;
                            }
                        }
                    }
                }

                // The chart is dropped from the report model even if no container was found in the
                // text.
                reportDocument.Charts.Remove(rChart);
                _selectedChart = null;
                firstKeyDown = true;

                if (selectionHandler != null)
                {
                    // Passing the document's properties with a null chart resets the selection
                    // display to the document itself.
                    selectionHandler(getPropertyForDoc(), null);
                }

                if (pointer != null)
                {
                    rtbReport.CaretPosition = pointer;
                }
            }
            catch (Exception)
            {
            }

            return pointer;
        }
        /// <summary>
        /// The changing event fires before the new value is applied, so the memento pushed here
        /// captures the state from before the edit.
        /// </summary>
        private void OnDocumentPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            PushReportMemento(null);

            reportDocument.IsDirty = true;
        }
    }
}
