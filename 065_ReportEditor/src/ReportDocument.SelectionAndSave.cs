/*
 * Finds the embedded images, charts and tagged figures or tables that fall inside a text range of
 * the report's rich-text box, and saves the document. Each selection scanner starts at the
 * paragraph that holds the range start and moves forward one paragraph at a time until it reaches
 * a paragraph that begins at or after the range end. At each step it tests the paragraph's inlines
 * against both bounds. GetInnerImages also recurses into figures and table cells, and all its
 * levels add to the one imageTextPointers dictionary that it returns. Save writes the FlowDocument
 * to XAML bytes when dirty, then builds and calls the base save; CopyFlowDocument and
 * DebugXAMLContents use the same XAML serialization.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls.Validation;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using WPFHelpers.MockHelper;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        #region Methods

        /// <summary>
        /// Gets the inner images.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="oStart">The o start.</param>
        /// <param name="oEnd">The o end.</param>
        public Dictionary<Image, TextPointer> GetInnerImages(Paragraph paragraph, TextPointer oStart, TextPointer oEnd, bool isChart)
        {
            int paragraphOffset = 0;
            // Comparing pointers from different text containers throws. In that case the shared
            // dictionary is returned as it stands, and nothing is scanned.
            try
            {
                paragraphOffset = paragraph.ContentStart.CompareTo(oEnd);
            }
            catch (Exception err)
            {
                Logger.Log(LogLevel.MessageSeverity.Debug, err);
                return imageTextPointers;
            }

            // A negative offset means the paragraph starts before oEnd. NextBlock cast to
            // Paragraph gives null at the first sibling block that is not a paragraph, such as a
            // list or table, so the walk ends there even if the range goes further.
            while (paragraph != null && paragraphOffset < 0)
            {


                foreach (var inline in paragraph.Inlines)
                {
                    if (inline is InlineUIContainer && ((inline as InlineUIContainer).Child) is Image)
                    {
                        // An image is taken only if its container lies wholly inside the range.
                        // For a container spanning positions 10–11 and a range 5–20,
                        // oStart.CompareTo(10) ≤ 0 and oEnd.CompareTo(11) ≥ 0, so it is included;
                        // a range 10–10 leaves it out. The ContainsKey test stops a second Add for
                        // an image already collected in an earlier call.
                        if (oStart.CompareTo((inline as InlineUIContainer).ContentStart) <= 0 && oEnd.CompareTo((inline as InlineUIContainer).ContentEnd) >= 0 && !imageTextPointers.ContainsKey((inline as InlineUIContainer).Child as Image))
                        {
                            var image = (inline as InlineUIContainer).Child as Image;
                            // isChart chooses by the name prefix: "Chart" names when true and
                            // "Image" names when false. An image with any other name is skipped in
                            // both modes.
                            if (isChart && image.Name.StartsWith("Chart"))
                            {
                                imageTextPointers.Add((inline as InlineUIContainer).Child as Image, inline.ContentStart);
                            }
                            else if(!isChart && image.Name.StartsWith("Image"))
                                imageTextPointers.Add((inline as InlineUIContainer).Child as Image, inline.ContentStart);

                        }
                    }
                    else if (inline is Span)
                    {
                        // Only the direct children of the Span are visited. Inlines nested in a
                        // deeper Span are not reached.
                        for (var span = (inline as Span).Inlines.FirstInline; span != null; span = span.NextInline)
                        {
                            if (span is InlineUIContainer && ((span as InlineUIContainer).Child) is Image)
                            {
                                if (oStart.CompareTo((span as InlineUIContainer).ContentStart) <= 0 && oEnd.CompareTo((span as InlineUIContainer).ContentEnd) >= 0 && !imageTextPointers.ContainsKey((span as InlineUIContainer).Child as Image))
                                {
                                    var image = (span as InlineUIContainer).Child as Image;
                                    if (isChart && image.Name.StartsWith("Chart"))
                                    {
                                        // The value stored here is the start of the enclosing
                                        // Span, not of the image's own container. Every image in
                                        // one span therefore maps to the same position.
                                        imageTextPointers.Add((span as InlineUIContainer).Child as Image, inline.ContentStart);
                                    }
                                    else if (!isChart && image.Name.StartsWith("Image"))
                                        imageTextPointers.Add((span as InlineUIContainer).Child as Image, inline.ContentStart);
                                }
                            }
                            else if (span is Figure)
                            {
                                bool OK = false;
                                // If any exception is thrown inside, the figure walk starts again
                                // from its first block, and it ends only after a full pass with no
                                // exception. Entries added during a failed pass stay in the
                                // dictionary, and the ContainsKey test keeps them from being added
                                // twice.
                                while (!OK)
                                {
                                    try
                                    {
                                        foreach (Block block in (span as Figure).Blocks)
                                        {
                                            if (block is Table)
                                            {
                                                foreach (TableRowGroup rowgroup in (block as Table).RowGroups)
                                                {
                                                    foreach (TableRow row in rowgroup.Rows)
                                                    {
                                                        //get cells
                                                        foreach (TableCell cell in row.Cells)
                                                        {
                                                            //get paragraph
                                                            foreach (Block b in cell.Blocks)
                                                            {
                                                                if (b is Paragraph)
                                                                {
                                                                    // The return value is ignored because the recursive
                                                                    // call adds to the same dictionary. That call walks
                                                                    // the cell's paragraph and the paragraph siblings
                                                                    // after it, still limited by oStart and oEnd.
                                                                    GetInnerImages(b as Paragraph, oStart, oEnd, isChart);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            else if (block is Paragraph)
                                            {
                                                GetInnerImages(block as Paragraph, oStart, oEnd, isChart);
                                            }
                                        }
                                        OK = true;
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    else if (inline is Figure)
                    {
                        // A figure placed directly in the paragraph gets the same walk, with
                        // retry, as a figure inside a span: its tables' cell paragraphs and its
                        // own paragraphs are scanned recursively.
                        bool OK = false;
                        while (!OK)
                        {
                            try
                            {
                                foreach (Block block in (inline as Figure).Blocks)
                                {
                                    if (block is Table)
                                    {
                                        foreach (TableRowGroup rowgroup in (block as Table).RowGroups)
                                        {
                                            foreach (TableRow row in rowgroup.Rows)
                                            {
                                                //get cells
                                                foreach (TableCell cell in row.Cells)
                                                {
                                                    //get paragraph
                                                    foreach (Block b in cell.Blocks)
                                                    {
                                                        if (b is Paragraph)
                                                        {
                                                            GetInnerImages(b as Paragraph, oStart, oEnd, isChart);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else if (block is Paragraph)
                                    {
                                        GetInnerImages(block as Paragraph, oStart, oEnd, isChart);
                                    }
                                }
                                OK = true;
                            }
                            catch { }
                        }

                    }
                }
                // Moves to the next sibling paragraph. A null result ends the outer loop.
                paragraph = paragraph.NextBlock as Paragraph;
            }
            return imageTextPointers;
        }

        /// <summary>
        /// Getchart from current selection.
        /// </summary>
        /// <param name="currentSelection"></param>
        /// <returns></returns>
        public Dictionary<MyChart, TextPointer> GetChart(TextRange currentSelection)
        {
            var g = currentSelection.Start;
            var f = currentSelection.End;

            var charts = new Dictionary<MyChart, TextPointer>();
            // Returns null only when a bound is null. An empty dictionary comes back when nothing
            // matches, or when the range start is not inside a paragraph.
            if (g == null || f == null) return null;
            Paragraph paragraph = null;
            if (g.Paragraph != null)
            {
                paragraph = g.Paragraph;
                // Same walk as GetInnerImages, but with no recursion into figures or tables.
                // Charts inside those are not found.
                while (paragraph != null && paragraph.ContentStart.CompareTo(f) < 0)
                {
                    foreach (var inline in paragraph.Inlines)
                    {
                        if (inline is InlineUIContainer && ((inline as InlineUIContainer).Child) is MyChart)
                        {
                            // A chart is collected only if its container lies wholly between the
                            // range start and end. Duplicates are skipped.
                            if (g.CompareTo((inline as InlineUIContainer).ContentStart) <= 0 && f.CompareTo((inline as InlineUIContainer).ContentEnd) >= 0 && !charts.ContainsKey((inline as InlineUIContainer).Child as MyChart))
                                charts.Add((inline as InlineUIContainer).Child as MyChart, inline.ContentStart);
                        }else if(inline is Span)
                        {
                            for (var span = (inline as Span).Inlines.FirstInline; span != null; span = span.NextInline)
                            {
                                if (span is InlineUIContainer && ((span as InlineUIContainer).Child) is MyChart)
                                {
                                    if (g.CompareTo((span as InlineUIContainer).ContentStart) <= 0 && f.CompareTo((span as InlineUIContainer).ContentEnd) >= 0 && !charts.ContainsKey((span as InlineUIContainer).Child as MyChart))
                                        charts.Add((span as InlineUIContainer).Child as MyChart, inline.ContentStart);
                                }
                            }
                        }
                        
                    }
                    // The scan stops at the first sibling block that is not a paragraph.
                    paragraph = paragraph.NextBlock as Paragraph;
                }
            }
            return charts;
        }


        /// <summary>
        /// Gets the tagged figures and tables in the current selection, keyed by their tag.
        /// </summary>
        /// <param name="currentSelection"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetTableAndDataGridObjects(TextRange currentSelection)
        {
            var g = currentSelection.Start;
            var f = currentSelection.End;

            var charts = new Dictionary<string, object>();
            // Null is returned only for a null bound. Otherwise the result may be empty.
            if (g == null || f == null) return null;
            //imposta il range di elaborazione da start a stop
            Paragraph parag = null;
            if (g.Paragraph != null)
            {

                parag = g.Paragraph;

                while (parag != null && parag.ContentStart.CompareTo(f) < 0)
                {

                    foreach (Inline i in parag.Inlines)
                    {
                        // A tagged figure is stored as a whole, and its inner tables are not
                        // checked. An untagged figure adds each of its direct Table blocks that
                        // carries a tag.
                        if (i is Figure fg) // case of dynamic tags
                        {
                            if (i.Tag != null)
                            {
                                // The key is the tag's string form. Dictionary.Add throws
                                // ArgumentException when two objects give the same key, and
                                // nothing here catches it.
                                charts.Add(i.Tag.ToString(), fg);
                            }
                            else
                            {
                                if (fg.Blocks != null)
                                {
                                    foreach (Block block in fg.Blocks)
                                    {
                                        if (block is Table tb && tb.Tag != null)
                                        {
                                            charts.Add(tb.Tag.ToString(), tb);
                                            continue;
                                        }

                                    }
                                }
                            }
                        }

                    }
                    // The walk moves forward by the next insertion position after the paragraph's
                    // end, not by NextBlock. It can therefore step into a paragraph inside a list,
                    // table cell or other container. It stops when there is no next position, or
                    // when that position is still in the same paragraph.
                    TextPointer tp = parag.ContentEnd.GetNextInsertionPosition(LogicalDirection.Forward);
                    if (tp != null && parag != tp.Paragraph)
                    {
                        parag = tp.Paragraph;
                    }
                    else break;
                }
            }
            return charts;
        }


        /// <summary>
        /// Gets the start positions of the tagged figures and tables in the current selection, keyed by their tag.
        /// </summary>
        /// <param name="currentSelection"></param>
        /// <returns></returns>
        public Dictionary<string, TextPointer> GetTableAndDataGrid(TextRange currentSelection)
        {
            var g = currentSelection.Start;
            var f = currentSelection.End;

            var charts = new Dictionary<string, TextPointer>();
            // Mirrors GetTableAndDataGridObjects, but each value is the element's start pointer,
            // not the element. Both methods build their keys from the same tag strings.
            if (g == null || f == null) return null;
            //imposta il range di elaborazione da start a stop
            Paragraph parag = null;
            if (g.Paragraph != null)
            {

                parag = g.Paragraph;

                while (parag != null && parag.ContentStart.CompareTo(f) < 0)
                {

                    foreach (Inline i in parag.Inlines)
                    {
                        if (i is Figure fg) // case of dynamic tags
                        {
                            if (i.Tag != null)
                            {
                                // A tagged figure maps to its own content start. An untagged
                                // figure's tagged tables map to each table's start.
                                charts.Add(i.Tag.ToString(), fg.ContentStart);
                            }
                            else
                            {
                                if (fg.Blocks != null)
                                {
                                    foreach (Block block in fg.Blocks)
                                    {
                                        if (block is Table tb && tb.Tag != null)
                                        {
                                            // The same duplicate-key rule applies: a second
                                            // element with an equal tag string makes Add throw.
                                            charts.Add(tb.Tag.ToString(), tb.ContentStart);
                                            continue;
                                        }

                                    }
                                }
                            }
                        }

                    }
                    // The next paragraph is reached through insertion positions, so the walk can
                    // go past block boundaries that a NextBlock walk would stop at.
                    TextPointer tp = parag.ContentEnd.GetNextInsertionPosition(LogicalDirection.Forward);
                    if (tp != null && parag != tp.Paragraph)
                    {
                        parag = tp.Paragraph;
                    }
                    else break;
                }
            }
            return charts;
        }

        public FlowDocument CopyFlowDocument()
        {
            string xaml;
            // CleanupParallelDataLists runs before serialization, so it affects the document that
            // is written out.
            CleanupParallelDataLists();
            xaml = XamlWriter.Save(DocumentTextBox.Document);
            var s = new StringWriter();
            s.Write(xaml);
            // The XAML text is read back into a new FlowDocument. The result is a separate object
            // tree, and editing it does not change the document in DocumentTextBox. The cast
            // yields null if the root is not a FlowDocument.
            return XamlReader.Load(XmlReader.Create(new StringReader(xaml))) as FlowDocument;
        }

        public string DebugXAMLContents()
        {
            TextRange tr;

            tr = new TextRange(DocumentTextBox.Document.ContentStart, DocumentTextBox.Document.ContentEnd);


            using (var ms = new MemoryStream())
            {
                try
                {
                    // The whole document range is written in the Xaml data format into memory. The
                    // bytes are then decoded as UTF-8 to give the returned string.
                    tr.Save(ms, DataFormats.Xaml);
                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
                finally
                {
                    if (ms != null) ((IDisposable)ms).Dispose();
                }
            }

        }

        public override void Save()
        {
            // A document with no Path is left alone: there is no serialization, no build and no
            // base save.
            if (Path == null) return;
            try
            {
                if (IsDirty)
                {
                    TextRange tr;
                    tr = new TextRange(DocumentTextBox.Document.ContentStart, DocumentTextBox.Document.ContentEnd);
                    DebugXAMLContents();

                    // Tag validation runs on the plain text only when forceXamlSave is false. A
                    // failure only logs an informational message with the document name, and the
                    // save goes on.
                    if (!forceXamlSave && !TagsValidationRules.ValScript(tr.Text, false, true, true))
                    {
                        Logger.Log(LogLevel.MessageSeverity.Info, new MessageData(string.Format(StringTable.ReportInvalidTag, Name), FullNameDocument, GetEditorReference()));
                    }
                    // The whole FlowDocument is written as XAML into a memory stream. Its bytes
                    // replace documentBytes, so the in-memory copy matches the editor's content at
                    // save time.
                    var xaml_document = new MemoryStream();
                    XamlWriter.Save(DocumentTextBox.Document, xaml_document);
                    xaml_document.Seek(0, SeekOrigin.Begin);
                    documentBytes = xaml_document.ToArray(); /* salvataggio su memento */
                    xaml_document.Close();
                }
                // BuildDll and base.Save run whether or not the document was dirty. When it was
                // clean, documentBytes keeps its previous contents.
                BuildDll(false);
                base.Save();

                // base.Save clears the dirty flag once the file is written; after a failed or
                // cancelled save the document stays dirty.

            }
            catch (Exception err)
            {
                // Any exception from serialization, the build or the base save is shown to the
                // user as a notification with the full exception text. It is not thrown on to the
                // caller.
                Mock.notification.Show(string.Format(StringTable.AbstractDocument_Save_Exception_Alert, err.ToString()));
            }

        }

        #endregion Methods
    }
}
