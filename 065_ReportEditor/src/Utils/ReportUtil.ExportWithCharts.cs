/*
 * Fills a flow document's "@" tags with current tag values, then prepares that document for
 * export. When IsActive is set, RTF targets get their text runs re-split, tables are collected
 * into Tables, each chart in Info.chartIDToMyChart is rendered to a PNG image placed at its
 * "Chart<id>" marker, and images are detached from Info.visualTreeContainer. Otherwise, for .html
 * or .pdf targets, tables held inside figures are removed. State is shared through Info (doc, fd,
 * fdBytes, fileName, the chart map and the container), and tag replacement always runs before any
 * export step.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;
using WPFHelpers.Converters;
using ReportEditor.Objects;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        private sealed partial class InstanceCache
        {
            internal void ExportReportWithCharts() {
                if (IsEnabled) {
                    // Blocks the calling thread for two seconds when IsEnabled is set, before any
                    // document work starts.
                    Thread.Sleep(2000);
                }

                ReportDocument report = Info.doc;
                report.Output = Info.doc.Output;
                Info.doc = report;
                // The editor below wraps this newly loaded Info.fd, so every later edit through it
                // changes Info.fd itself.
                Info.fd = ReportUtil.LoadFlowDocument(Info.fdBytes);

                RichTextBox editor = new RichTextBox(Info.fd);
                TextRange range = new TextRange(editor.Document.ContentStart, editor.Document.ContentEnd);
                List<string> processed = new List<string>();
                // Tags are collected from the plain text of the whole document, so tags split
                // across formatting runs are still found.
                List<string> tags = ReportUtil.GetTagList(range.Text);

                if (tags != null) {
                    // Order matters because each replacement rewrites text that later tags are
                    // searched in.
                    tags.Sort(CallbackCache.Instance.CompareDescending);
                    foreach (string tagText in tags) {
                        // Only "@" tags are handled, and each distinct tag text is replaced once
                        // even if the list repeats it.
                        if (!tagText.StartsWith("@")) continue;
                        if (processed.Contains(tagText)) continue;
                        processed.Add(tagText);

                        string tagName = tagText.Substring(1);
                        // The "@" prefix is put back for the enumerator, and only its first result
                        // is used.
                        GeneralTagEnumerator enumerator = new GeneralTagEnumerator("@" + tagName, null);
                        if (enumerator.MoveNext()) {
                            var current = enumerator.Current;
                            KeyValuePair<EnumTagStringErrors, string> error = current.ErrorCode;
                            if (error.Key == EnumTagStringErrors.NoError) {
                                ITag tag = enumerator.FindTag(current) as ITag;
                                if (tag != null) {
                                    // A runtime property, when found, supplies both the value and
                                    // the type check below; otherwise the tag's own value and type
                                    // are used.
                                    ITagProperty property = TagManager.GetRuntimeTagPropertyFromTagName(tagName, true);
                                    string value = property != null ? property.ValueString : tag.Value.ValueString;
                                    value = value.Replace("\t", "");

                                    bool isNumber = property != null
                                        ? property.Type == EnumTagType.Float
                                        : tag.Type == EnumTagType.Float;
                                    if (isNumber) {
                                        // Float values pass through ExponentialToDoubleConverter
                                        // with the current thread culture before being written as
                                        // text.
                                        value = new ExponentialToDoubleConverter().Convert(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                                    }

                                    ReportUtil.ReplaceTextInBlocks(report, Info.fd, tagText, value);
                                }
                            }
                        }
                        // Reached for every tag that got an enumerator, whether or not a value was
                        // substituted.
                        enumerator.Dispose();
                        enumerator = null;
                    }
                }

                if (IsActive) {
                    // A relative file name is resolved against the document folder, e.g. folder
                    // "C:\Reports\" and "out.rtf" give "C:\Reports\out.rtf".
                    string path = Info.doc.IsRelativePath
                        ? new Uri(new Uri(Info.doc.Folder), Info.fileName).LocalPath
                        : Info.fileName;
                    // Takes the text after the last dot in upper case; with no dot, LastIndexOf
                    // returns -1 and the whole path is used.
                    string extension = path.Substring(path.LastIndexOf('.') + 1).ToUpper();

                    if (extension == "RTF") {
                        for (int blockIndex = 0; blockIndex < editor.Document.Blocks.Count; blockIndex++) {
                            Paragraph paragraph = editor.Document.Blocks.ElementAt(blockIndex) as Paragraph;
                            if (paragraph == null) continue;

                            // Inlines are walked backwards so inserting and removing around the
                            // current run does not shift the ones still to visit.
                            for (int inlineIndex = paragraph.Inlines.Count - 1; inlineIndex >= 0; inlineIndex--) {
                                Run run = paragraph.Inlines.ElementAt(inlineIndex) as Run;
                                if (run == null) continue;

                                // Split() with no arguments breaks on whitespace, and each piece
                                // is mapped through AppendSpace.
                                List<string> parts = Array.ConvertAll<string, string>(run.Text.Split(), CallbackCache.Instance.AppendSpace).ToList();
                                // Merges neighbouring whitespace-only pieces; k is stepped back so
                                // the merged piece is compared with its new neighbour.
                                for (int k = 0; k < parts.Count - 1; k++) {
                                    if (string.IsNullOrWhiteSpace(parts[k]) && string.IsNullOrWhiteSpace(parts[k + 1])) {
                                        parts[k] = parts[k] + parts[k + 1];
                                        parts.RemoveAt(k + 1);
                                        k--;
                                    }
                                }

                                // Inserting in reverse directly after the original run leaves the
                                // new runs in their original order.
                                for (int k = parts.Count - 1; k >= 0; k--) {
                                    Run part = new Run(parts[k]);
                                    // Whitespace-only runs are shrunk to 60% of the run's size,
                                    // e.g. 20 becomes 12.
                                    part.FontSize = string.IsNullOrWhiteSpace(parts[k]) ? run.FontSize * 0.6 : run.FontSize;
                                    paragraph.Inlines.InsertAfter(run, part);
                                }
                                // The original run is removed only after all its replacement
                                // pieces are in place.
                                paragraph.Inlines.Remove(run);
                            }
                        }
                    }

                    // Starts at -1 and is passed by reference with Tables to CollectTables;
                    // inlines that are not Figures are passed as null.
                    int tableIndex = -1;
                    foreach (Block block in editor.Document.Blocks) {
                        Paragraph paragraph = block as Paragraph;
                        if (paragraph == null) continue;
                        for (int k = 0; k < paragraph.Inlines.Count; k++) {
                            ReportUtil.CollectTables(paragraph.Inlines.ElementAt(k) as Figure, ref Tables, ref tableIndex);
                        }
                    }

                    // Maps image names to their positions; charts are looked up below by "Chart"
                    // plus their id.
                    Dictionary<string, TextPointer> chartPositions = ReportUtil.FindAllImagesFromFlowDocumentEx(editor.Document, report.Images);

                    foreach (KeyValuePair<int, MyChart> pair in Info.chartIDToMyChart) {
                        MyChart myChart = pair.Value;
                        Chart chart = myChart;

                        // Colours, legend and grid lines are set before rendering so the bitmap
                        // shows them.
                        foreach (IAxis axis in myChart.ActualAxes) {
                            ((Control)axis).Foreground = myChart.AxisColor;
                        }
                        myChart.UpdateLegendColor();
                        myChart.UpdateGridLinesVisibility();

                        // Pixel size is the chart's Width and Height truncated to int at 96 dpi,
                        // e.g. 400.7 by 300 gives 400 by 300.
                        RenderTargetBitmap bitmap = new RenderTargetBitmap((int)chart.Width, (int)chart.Height, 96d, 96d, PixelFormats.Pbgra32);
                        Size size = new Size(chart.Width, chart.Height);
                        // Layout is forced and pending dispatcher work run before Render, so the
                        // chart is drawn at the given size.
                        chart.Measure(size);
                        chart.Arrange(new Rect(new Point(), size));
                        chart.UpdateLayout();
                        WPFHelper.DoEvents();
                        bitmap.Render(chart);

                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));

                        if (Info.visualTreeContainer != null && Info.visualTreeContainer.Children.Contains(chart)) {
                            Info.visualTreeContainer.Children.Remove(chart);
                        }

                        Image image = new Image();
                        image.Source = encoder.Frames[0];
                        image.Width = size.Width;
                        image.Height = size.Height;
                        image.Name = "Chart" + pair.Key.ToString();

                        // A chart with no matching marker in the document is skipped, and its
                        // rendered image is dropped.
                        if (!chartPositions.ContainsKey(image.Name)) continue;

                        TextPointer position = chartPositions[image.Name];
                        // Deletes the marker content up to the next insertion position, then
                        // inserts the image at that spot.
                        new TextRange(position, position.GetNextInsertionPosition(LogicalDirection.Forward)).Text = "";
                        report.InsertElement(image, position, editor.Document, editor, false);
                    }

                    if (report.Images != null) {
                        foreach (RImage item in report.Images) {
                            // Chart images were handled above; only other images are detached from
                            // the container here.
                            if (item.Name.StartsWith("Chart")) continue;
                            Image image = item.Image;
                            if (Info.visualTreeContainer != null && Info.visualTreeContainer.Children.Contains(image)) {
                                Info.visualTreeContainer.Children.Remove(image);
                            }
                        }
                    }
                }
                else {
                    editor.SelectAll();
                    if (!editor.Selection.IsEmpty) {
                        string fileName = Info.fileName.ToLower().Trim();
                        // Table removal applies only to .html and .pdf names, compared after
                        // lower-casing and trimming.
                        if (fileName.EndsWith(".html") || fileName.EndsWith(".pdf")) {
                            TextPointer position = editor.Selection.Start;
                            Dictionary<Figure, Table> figureTables = new Dictionary<Figure, Table>();

                            // Walks every context position in the selected document; the
                            // dictionary keeps only the first Table per Figure.
                            while (position != null && editor.Selection.Contains(position)) {
                                if (position.Paragraph != null) {
                                    foreach (Inline inline in position.Paragraph.Inlines) {
                                        if (!(inline is Figure)) continue;
                                        foreach (Block block in ((Figure)inline).Blocks) {
                                            if (!(block is Table)) continue;
                                            Figure figure = inline as Figure;
                                            if (figure != null && !figureTables.ContainsKey(figure)) {
                                                figureTables.Add(figure, block as Table);
                                            }
                                        }
                                    }
                                }
                                position = position.GetNextContextPosition(LogicalDirection.Forward);
                            }

                            // Tables are removed after the walk, so the document is not changed
                            // while its positions are being traversed.
                            foreach (KeyValuePair<Figure, Table> pair in figureTables) {
                                RTable table = new RTable(pair.Value);
                                table._figure = pair.Key;
                                ReportUtil.RemoveTable(table, editor);
                            }
                        }
                    }
                }

                // The report document is stored back on Info after all edits.
                Info.doc = report;
            }
        }
    }
}
