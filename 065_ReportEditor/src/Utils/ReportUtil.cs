/*
 * Builds filled-in report documents from stored report templates and saves them. A template is
 * found by name among the shared editor's documents and its UTF-8 body is decoded. Its
 * expressions, tags and data grid tables are collected, and CreateReportInfo substitutes values
 * into a FlowDocument. The finished document is serialized back to XAML bytes in the returned
 * ReportInfo. Save runs the same pipeline with a mapped output type, then stores the generated
 * document through the database helper.
 */
using ReportEditor.Objects;
using ReportEditor.Util;
using System;
using System.Collections.Generic;

using Kernel.Logic;
using System.IO;
using System.Linq;
using System.Text;
using OpenHtmlToPdf;
using System.Drawing;
using static Kernel.Logic.LogicalExpr;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using WPFHelpers.Converters;
using static Kernel.DataBaseHelper.DbHelperUI;
using ConfigSuite.ProjectSettings.LogLevel;
using static Kernel.Helpers.RuntimeLogger;
using Kernel.DataBaseHelper;
using Kernel.Tag;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        /// <summary>
        /// Shared editor that supplies both the list of stored document names and the document
        /// objects created from them; the lookups below read it without a null check.
        /// </summary>
        private static RepEditor sharedEditor = null;
        private static System.Drawing.Font PrintFont = null;
        private static StreamReader LineReader = null;
        private static bool IsNestedTable = false;
        private static ReportUtil instance = null;

        /// <summary>
        /// Each read asks the shared editor again for its current list of stored document names.
        /// </summary>
        public static IList<string> ReportDocs => sharedEditor.GetAllDocuments();

        /// <summary>
        /// Returns null when GetReportDocument finds no match. Otherwise it decodes the template
        /// body as UTF-8 to collect expressions and tags, sets the requested output type on the
        /// document, and builds the report from these.
        /// </summary>
        public static ReportInfo? GetReportInfo(string report, string path, eReportOutput type)
        {
            ReportDocument reportDoc = GetReportDocument(report);
            if (reportDoc != null)
            {
                LogicalFactory logicalFactory = new();
                string reportDocHTML = Encoding.UTF8.GetString(reportDoc.FDocument);
                var expressionDictionary = GetExpressionDictionary(reportDoc, reportDocHTML, logicalFactory);
                var tags = GetTagList(reportDocHTML).ToArray();

                var tablesInfo = GetTablesInfo(null, reportDoc.DataGrids.ToList());
                reportDoc.Output = type;

                return CreateReportInfo(reportDoc, expressionDictionary, tags, tablesInfo, path);
            }
            return null;
        }

        /// <summary>
        /// Starts the asynchronous save and returns without waiting for it to finish.
        /// </summary>
        public static void Save(string report, string path)
        {
            SaveReportAsync(report, path);
        }


        private static async Task SaveReportAsync(object report, object path)
        {
            ReportDocument reportDoc = GetReportDocument((string)report);

            if (reportDoc != null)
            {
                LogicalFactory logicalFactory = new();
                string reportDocHTML = Encoding.UTF8.GetString(reportDoc.FDocument);
                var expressionDictionary = GetExpressionDictionary(reportDoc, reportDocHTML, logicalFactory);
                var tags = GetTagList(reportDocHTML).ToArray();

                var tablesInfo = GetTablesInfo(null, reportDoc.DataGrids.ToList());

                // A first ReportInfo is built with DOCUMENT output only so that its document's
                // Output can be read; the report is then built again from the values gathered
                // above.
                ReportInfo rInfo = GetReportInfo((string)report, (string)path, eReportOutput.DOCUMENT).Value;

                // PDF is kept, and any other output becomes OUTPUT_VOID before the second build.
                reportDoc.Output = (rInfo.doc.Output == eReportOutput.PDF) ? eReportOutput.PDF : eReportOutput.OUTPUT_VOID;
                rInfo = CreateReportInfo(reportDoc, expressionDictionary, tags, tablesInfo, (string)path);
                // After the build the type is mapped again: PDF becomes SAVE_PDF, and anything
                // else becomes DOCUMENT.
                rInfo.doc.Output = (rInfo.doc.Output == eReportOutput.PDF) ? eReportOutput.SAVE_PDF : eReportOutput.DOCUMENT;

                var doc = ReportUtil.GenereteReportDocument(rInfo);

                // The save runs inside the scope returned by QueryEditMode, which is disposed once
                // the save completes.
                using (Kernel.DataBaseHelper.DbHelperUI.QueryEditMode())
                {
                    await Kernel.DataBaseHelper.DbHelperUI.SaveDocument(doc);
                }

                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Matching is case-insensitive under the current culture, and the first stored document
        /// that matches wins. Example: a request for "sales.rtf" is cut to "sales", and a stored
        /// "Reports\Sales" becomes "Reports/Sales" with last segment "Sales", so it matches.
        /// </summary>
        public static ReportDocument GetReportDocument(string reportFile)
        {
            string typeOfFile = reportFile;
            if (!string.IsNullOrEmpty(reportFile))
            {
                // Everything from the first dot onward is dropped, so "Sales.v2.rtf" is looked up
                // as "Sales".
                reportFile = reportFile.Split('.')[0];
                foreach (string doc in ReportUtil.ReportDocs)
                {
                    string docToCompare = doc.Replace(@"\", @"/");
                    if (docToCompare.Contains(@"/"))
                        docToCompare = docToCompare.Split('/')[docToCompare.Split('/').Length - 1];

                    // A stored name matches either on its last path segment alone or on its whole
                    // path, with backslashes treated as forward slashes on both sides.
                    if (docToCompare.Equals(reportFile, StringComparison.CurrentCultureIgnoreCase)
                        || doc.Replace(@"\", @"/").Equals(reportFile.Replace(@"\", @"/"), StringComparison.CurrentCultureIgnoreCase))
                        return sharedEditor.CreateDocument(doc) as ReportDocument;
                }
            }

            // Reached for an empty name or when no document matches; the warning quotes the name
            // as it was passed in, extension included.
            string message = string.Format(ConfigSuite.Internationalization.StringTable.ReportDocNotFound, typeOfFile);
            Log(MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Report, message);
            return null;
        }

        /// <summary>
        /// Expressions, tags and data grids are substituted directly into the FlowDocument loaded
        /// from doc.FDocument. The result holds that document, its table info and its XAML bytes,
        /// which other code reads.
        /// </summary>
        public static ReportInfo CreateReportInfo(ReportDocument doc, Dictionary<string, ILogicalExpr> exprDictionary, string[] tags, TablesInfo ti, string fileName = null)
        {
            ReportInfo reportInfo = new();
            // Concurrent calls that pass the same FileName string object wait for each other here.
            lock (doc.FileName)
            {

                reportInfo.doc = doc;
                reportInfo.tablesInfo = ti;
                reportInfo.fileName = string.IsNullOrEmpty(fileName) ? doc.FileName : fileName;

                // A file name starting with '@' is treated as a tag name and replaced by that
                // tag's string value; if no tag is found, the name is kept.
                if (!string.IsNullOrEmpty(reportInfo.fileName) && reportInfo.fileName.StartsWith('@'))
                {
                    var itag = TagManager.GetITag(reportInfo.fileName);
                    if (itag != null)
                    {
                        reportInfo.fileName = itag.Value.ValueString;
                    }
                }


                reportInfo.fd = LoadFlowDocument(reportInfo.doc.FDocument);
                // The text after the last dot, upper-cased, so "out.pdf" gives "PDF"; a name
                // without a dot is used whole.
                var fileExtensions = reportInfo.fileName.Split(".").Last().ToUpper();

                // For RTF, HTML and PDF targets, each run's formatting is written into its text as
                // marker tokens, and the matching WPF formatting is reset.
                if (fileExtensions == "RTF" || fileExtensions == "HTML" || fileExtensions == "PDF")
                {
                    for (int i = 0; i < reportInfo.fd.Blocks.Count; i++)
                    {
                        if (reportInfo.fd.Blocks.ElementAt(i) is Paragraph p)
                        {
                            var list = p.Inlines.ToList();

                            for (var j = 0; j < list.Count; j++)
                            {
                                if (list[j] is Run run)
                                {
                                    // "$$" is escaped before spaces and tabs are turned into
                                    // "$$sp" and "$$tb", so an original "$$" can be told apart
                                    // from the inserted sequences. Trailing whitespace is dropped
                                    // first.
                                    run.Text = run.Text.TrimEnd().Replace("$$", "$$*")
                                                                 .Replace(" ", "$$sp")
                                                                 .Replace("\t", "$$tb");

                                    // Spaces in the font family name become underscores so the
                                    // name stays one token; PadLeft(1) only adds a space when the
                                    // text is empty.
                                    run.Text = "$R3BLAC0HERE$f$R3BLAC0HEREFF$" + run.FontFamily.Source.Replace(" ", "_") + "$R3BLAC0HEREFFEND$" + run.Text.PadLeft(1, ' ');
                                    run.Text = $"$R3BLAC0HERE$cf$R3BLAC0HEREFG$\\red{((SolidColorBrush)run.Foreground).Color.R}\\green{((SolidColorBrush)run.Foreground).Color.G}\\blue{((SolidColorBrush)run.Foreground).Color.B}$R3BLAC0HEREFGEND${run.Text.PadLeft(1, ' ')}";
                                    // The size value is the font size times 0.74, rounded, then
                                    // doubled: size 16 gives 11.84, then 12, then 24.
                                    run.Text = $"$R3BLAC0HERE$fs{(int)(Math.Round(run.FontSize * 0.74) * 2)}" + run.Text.PadLeft(1, ' ');

                                    if (run.FontWeight.ToString().ToUpper() == "BOLD")
                                    {
                                        // Bold is carried by the marker pair, so the run's weight
                                        // is reset to normal (400).
                                        run.Text = $"$R3BLAC0HERE$b{run.Text.PadLeft(1, ' ').PadRight(1, ' ')}" + $"$R3BLAC0HEREEND$b0";
                                        run.FontWeight = FontWeight.FromOpenTypeWeight(400);
                                    }

                                    if (run.FontStyle.ToString().ToUpper() == "ITALIC")
                                    {
                                        run.Text = $"$R3BLAC0HERE$i{run.Text.PadLeft(1, ' ').PadRight(1, ' ')}" + $"$R3BLAC0HEREEND$i0";
                                        run.FontStyle = (System.Windows.FontStyle)new FontStyleConverter().ConvertFrom("Normal")!;
                                    }

                                    if (run.TextDecorations != null && run.TextDecorations.Count > 0)
                                    {
                                        // Only the first underline entry is turned into markers
                                        // and removed; other decorations stay on the run through
                                        // the edited clone.
                                        var underlineTextDecorations = run.TextDecorations.FirstOrDefault(t => t.Location == TextDecorationLocation.Underline);
                                        if (underlineTextDecorations != null)
                                        {
                                            run.Text = $"$R3BLAC0HERE$ul{run.Text.PadLeft(1, ' ').PadRight(1, ' ')}" + $"$R3BLAC0HEREEND$ul0";
                                            var decorations = run.TextDecorations.Clone();
                                            decorations.RemoveAt(run.TextDecorations.IndexOf(underlineTextDecorations));
                                            run.TextDecorations = decorations;
                                        }
                                    }
                                }

                                if (p.Inlines.ElementAt(j) is Figure figure)
                                {
                                    // Goes backwards so each inserted paragraph lands after blocks
                                    // already visited and does not shift the indices still to
                                    // come. Each table gets a near-zero-height empty paragraph
                                    // after it.
                                    for (int k = figure.Blocks.Count - 1; k >= 0; k--)
                                    {
                                        var block = figure.Blocks.ElementAt(k);
                                        if (block is Table)
                                        {
                                            Paragraph paragraph = new(new Run())
                                            {
                                                Margin = new Thickness(0),
                                                Padding = new Thickness(0),
                                                LineHeight = 0.01
                                            };

                                            figure.Blocks.InsertAfter(block, paragraph);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (string key in exprDictionary.Keys)
                {
                    // Each expression key is replaced by its evaluated result as text.
                    ReplaceTextInBlocks(doc, reportInfo.fd, key, exprDictionary[key].Execute(null).ToString());
                }

                List<string> getTextList = new();
                if (tags != null)
                {
                    // Descending order puts a longer name ahead of a shorter name that is its
                    // prefix, for example "@A10" before "@A1".
                    tags = tags.OrderByDescending(x => x).ToArray();

                    foreach (string tag in tags)
                    {
                        // Names not starting with '@' are skipped, and repeats are handled once
                        // through getTextList.
                        if (tag.StartsWith('@') && !getTextList.Contains(tag))
                        {
                            getTextList.Add(tag);

                            string tagName = tag.Substring(1);

                            var PandasNetTagEnumerator = new GeneralTagEnumerator("@" + tagName, null);

                            // A tag is replaced only when the enumerator yields an entry whose
                            // error code is NoError. Otherwise its text stays in the document.
                            if (PandasNetTagEnumerator.MoveNext() && PandasNetTagEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                            {
                                if (PandasNetTagEnumerator.FindTag(PandasNetTagEnumerator.Current) is ITag ituple)
                                {
                                    // The value of the enumerator's current property is used when
                                    // present; otherwise the tag's own value is used.
                                    var val = PandasNetTagEnumerator.Current == null || PandasNetTagEnumerator.Current.Prop == null ? ituple.Value.ValueString : PandasNetTagEnumerator.Current.Prop.ValueString;
                                    if (ituple.Type == EnumTagType.Float)
                                    {
                                        // Float values are passed through
                                        // ExponentialToDoubleConverter using the current thread's
                                        // culture.
                                        val = new ExponentialToDoubleConverter().Convert(val, typeof(string), null, Thread.CurrentThread.CurrentCulture).ToString();
                                    }

                                    ReplaceTextInBlocks(doc, reportInfo.fd, tag, val);
                                }

                            }
                            // Disposed for every '@' tag, whether or not it was replaced.
                            PandasNetTagEnumerator.Dispose();
                            PandasNetTagEnumerator = null;
                        }
                    }
                }

                TextRange sfdRange = new(reportInfo.fd.ContentStart, reportInfo.fd.ContentEnd);

                // placeHolders maps each table or grid placeholder name to its position, and aaa
                // maps the same names to the elements now at those places.
                Dictionary<string, TextPointer> placeHolders = reportInfo.doc.GetTableAndDataGrid(sfdRange);
                Dictionary<string, object> aaa = reportInfo.doc.GetTableAndDataGridObjects(sfdRange);


                List<Thread> threadList = new();
                List<string> stringList = new();

                Dictionary<String, DatabaseManager> DatabaseManagerList = new Dictionary<String, DatabaseManager>();

                Dictionary<RDataGrid, List<List<object>>> ObjectsList = new Dictionary<RDataGrid, List<List<object>>>();

                // One thread per distinct grid name loads that grid's rows. Grids with a repeated
                // name are skipped here and in the insert loop below, so each name is filled once.
                // All threads share DatabaseManagerList by reference.
                foreach (var dataGrid in reportInfo.doc.DataGrids)
                {
                    if (!stringList.Contains(dataGrid.Name))
                    {
                        stringList.Add(dataGrid.Name);
                        threadList.Add(new Thread(() => { ObjectsList[dataGrid] = (dataGrid.GetTableValues(ref DatabaseManagerList)); }));

                        // The apartment state has to be set before Start, because it cannot be
                        // changed once the thread is running.
                        threadList.Last().SetApartmentState(ApartmentState.STA);
                        threadList.Last().Start();
                    }
                }

                // Every load must finish before the tables below read ObjectsList.
                foreach (Thread th in threadList)
                {
                    th.Join();
                }

                stringList.Clear();

                foreach (RDataGrid rDataGrid in reportInfo.doc.DataGrids)
                {
                    if (!stringList.Contains(rDataGrid.Name))
                    {
                        stringList.Add(rDataGrid.Name);

                        foreach (KeyValuePair<string, TextPointer> keyValuePair in placeHolders)
                        {
                            // A placeholder key is tied to a grid when the key, with
                            // "DatagridTableFigure" rewritten to "DataGrid", contains the grid's
                            // name; this is a containment test, not equality.
                            if (keyValuePair.Key.Replace("DatagridTableFigure", "DataGrid").Contains(rDataGrid.Name))
                            {
                                foreach (var child in aaa)
                                {
                                    if (child.Key == keyValuePair.Key)
                                    {
                                        if (child.Value is Figure || child.Value is Table)
                                        {

                                            // The old placeholder, either a figure or the figure
                                            // that holds a table, is removed from its paragraph
                                            // before the new table is inserted.
                                            if (child.Value is Figure && ((Figure)child.Value).Parent is Paragraph)
                                            {
                                                ((Paragraph)((Figure)child.Value).Parent).Inlines.Remove((Figure)child.Value);
                                            }
                                            else if (child.Value is Table && ((Table)child.Value).Parent is Figure && ((Figure)((Table)child.Value).Parent).Parent is Paragraph)
                                            {
                                                ((Paragraph)((Figure)((Table)child.Value).Parent).Parent).Inlines.Remove(((Table)child.Value).Parent as Inline);
                                            }


                                            // The table is built from the rows loaded by the
                                            // threads above, and for RTF, HTML and PDF targets it
                                            // is converted in place.
                                            Table table = rDataGrid.GetTable(true, ObjectsList[rDataGrid]);
                                            if (fileExtensions == "RTF" || fileExtensions == "HTML" || fileExtensions == "PDF")
                                            {
                                                ThreatTableToRFTConvert(ref table);
                                            }

                                            Figure figure = new(table);
                                            // A one-point-high line is placed before the table
                                            // inside the new figure.
                                            figure.Blocks.InsertBefore(table, new Paragraph(new Run("\r\n") { FontSize = 1 }));

                                            rDataGrid.SetAlign(figure);
                                            // The figure goes in at the position recorded for this
                                            // placeholder.
                                            reportInfo.doc.InsertElement(figure, keyValuePair.Value, reportInfo.fd, null, false);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                reportInfo.chartIDToMyChart = new Dictionary<int, MyChart>();
                // ReportInfo is a value type, since GetReportInfo returns ReportInfo? and reads
                // .Value, so the updated copy from InvokeOnDispatcher must be assigned back.
                reportInfo = InvokeOnDispatcher(reportInfo);
                // Table info is recomputed from the final blocks, replacing the value passed in as
                // ti.
                reportInfo.tablesInfo = GetTablesInfo(reportInfo.fd.Blocks, reportInfo.doc.DataGrids.ToList());

                using (MemoryStream stream = new())
                {
                    // The finished FlowDocument is serialized to XAML and kept as bytes in
                    // fdBytes.
                    XamlWriter.Save(reportInfo.fd, stream);
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    reportInfo.fdBytes = stream.ToArray();
                }
                sfdRange = new TextRange(reportInfo.fd.ContentStart, reportInfo.fd.ContentEnd);
            }
            return reportInfo;
        }
    }
}
