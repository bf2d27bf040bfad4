/*
 * Holds the report helpers that pump print-timer ticks, load a report's stored XAML into a
 * RichTextBox, pull Expr<...> expressions and @tag references out of plain text, gather figure
 * anchors and grid settings for embedded tables, and print a report. PrintReport sets a random PDF
 * path on the document and its ReportInfo before ProcessFileOutput runs. It then either moves that
 * file to the report folder or sends it to a printer through an external process. PrintReportPage
 * draws one page per call from the shared static LineReader and PrintFont, so both must be set
 * before printing starts.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using ReportEditor.Objects;
using ReportEditor.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using WPFHelpers;

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        /// <summary>
        /// The (object, object) signature lets this act as an event handler. A DispatcherTimer
        /// sender is wrapped in a PrintTimerHandler, and its OnTimerTick runs synchronously on the
        /// application dispatcher. Exceptions from that tick are swallowed, and DoEvents runs
        /// whether or not the sender was a timer.
        /// </summary>
        private static void PumpTimerTicks(object a, object b)
        {
            try
            {
                PrintTimerHandler timerHandler = new PrintTimerHandler();
                timerHandler.PrintTimer = a as DispatcherTimer;
                if (timerHandler.PrintTimer != null)
                    Application.Current.Dispatcher.Invoke(new Action(timerHandler.OnTimerTick));
            }
            catch (Exception)
            {
            }
            WPFHelper.DoEvents();
        }

        public static TextRange GetTextRange(ReportDocument doc, RichTextBox rtb)
        {
            // The range spans the box's whole document, so loading into it replaces everything the
            // box held.
            TextRange fromDoc = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            MemoryStream memoryStream;
            try
            {
                memoryStream = new MemoryStream(doc.FDocument);
                try
                {
                    // The stored bytes are read as XAML. A null FDocument makes the MemoryStream
                    // constructor throw, and a malformed one makes Load throw; either case lands
                    // in the catch below.
                    fromDoc.Load(memoryStream, DataFormats.Xaml);
                }
                finally
                {
                    memoryStream?.Dispose();
                }
            }
            catch
            {
                // When loading fails, the document reloads its content, is marked dirty and is
                // saved. The range is still returned over whatever the box now holds.
                doc.LoadFlowDocumentContent();
                doc.IsDirty = true;
                doc.Save();
            }
            return fromDoc;
        }

        public static Dictionary<string, ILogicalExpr> GetExpressionDictionary(
          ReportDocument doc,
          string plainText,
          LogicalFactory lfactory)
        {
            Dictionary<string, ILogicalExpr> expressionDictionary = new Dictionary<string, ILogicalExpr>();
            // The lazy pattern stops at the first '>' and never crosses a line break. For example,
            // "Expr<a>b>" yields "Expr<a>", and "Expr<>" matches but is skipped below because its
            // inner group is empty.
            if (new Regex("Expr<[^\r\n]*?>").Matches(plainText).Count > 0)
            {
                ILogicalCompiler compiler = lfactory.CreateCompiler(true);
                MatchCollection matchCollection = new Regex("Expr<[^\r\n]*?>").Matches(plainText);
                if (matchCollection.Count > 0)
                {
                    foreach (Match match1 in matchCollection)
                    {
                        // Every expression gets the same name, built from the document's compiled
                        // group name plus "_Enable"; only SourceCode tells them apart.
                        ILogicalExpr expr = lfactory.CreateExpr(Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory) + "_Enable", false);
                        Match match2 = new Regex("Expr<([^\r\n]*?)>").Match(match1.Value);
                        if (match2 != null && match2.Groups[1].Value.Length != 0)
                        {
                            expr.SourceCode = match2.Groups[1].Value;
                            // The full match text, such as "Expr<x>1>", is the key, so a repeated
                            // expression is compiled once and later copies are not added again.
                            if (!expressionDictionary.ContainsKey(match1.Value))
                            {
                                expressionDictionary.Add(match1.Value, expr);
                                compiler.Units.Add(expr);
                            }
                            // Only the local copy of the text is changed; callers keep their
                            // original string.
                            plainText = plainText.Replace(match2.Value, "");
                        }
                    }
                }
            }
            return expressionDictionary;
        }

        public static List<string> GetTagList(string plainText)
        {
            // A tag is '@', an identifier, and an optional index of one to three integers, then
            // any number of ".identifier[index]" parts. For example, "@Tank1.Level[2, 3]" matches
            // whole. "@Tag[1,2,3,4]" yields only "@Tag", because a fourth index cannot close the
            // bracket group, and "@1x" does not match because the first character must be a letter
            // or underscore.
            MatchCollection matchCollection = new Regex("@[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?)(\\.[_A-Za-z]([_A-Za-z0-9]*(\\[[0-9]+(,\\s?[0-9]+){0,2}\\])?))*").Matches(plainText);
            List<string> tagList = new List<string>();
            if (matchCollection.Count > 0)
            {
                tagList = new List<string>();
                // Duplicates are kept in text order, so a tag used twice appears twice.
                foreach (Match match in matchCollection)
                    tagList.Add(match.Value);
            }
            return tagList;
        }

        /// <summary>
        /// Only top-level paragraphs are walked, looking at figures placed directly in them or one
        /// level inside a Span. The two lists are filled independently: a grid-lines value is added
        /// only when a matching RDataGrid with a Config is found, while an anchor is added for any
        /// recognised anchor. The lists can therefore differ in length.
        /// </summary>
        public static TablesInfo GetTablesInfo(
          BlockCollection blocks,
          List<RDataGrid> rDataGrids)
        {
            List<string> horizontalAnchor = new List<string>();
            List<int> tagOccurenceWidth = new List<int>();
            if (blocks != null)
            {
                foreach (TextElement block in blocks)
                {
                    if (block is Paragraph paragraph2)
                    {
                        foreach (Inline inline1 in paragraph2.Inlines)
                        {
                            if (inline1 is Figure figure)
                            {
                                // Every block of a direct figure is checked for a Table, so one
                                // figure can contribute several entries.
                                foreach (TextElement block2 in figure.Blocks)
                                {
                                    DataGridTableMatcher matcher = new DataGridTableMatcher();
                                    matcher.GridTable = block2 as Table;
                                    if (matcher.GridTable != null)
                                    {
                                        RDataGrid rdataGrid = rDataGrids.FirstOrDefault<RDataGrid>(new Func<RDataGrid, bool>(matcher.MatchesName));
                                        if (rdataGrid != null && rdataGrid.Config != null)
                                            tagOccurenceWidth.Add(rdataGrid.Config.GridLinesVisibility);
                                        // Column anchors are flattened to "Left". The Content
                                        // anchors fall to default and add no entry. Inside this
                                        // switch, continue moves on to the next block of the
                                        // figure.
                                        switch ((inline1 as Figure).HorizontalAnchor)
                                        {
                                            case FigureHorizontalAnchor.PageCenter:
                                                horizontalAnchor.Add("Center");
                                                continue;
                                            case FigureHorizontalAnchor.PageLeft:
                                                horizontalAnchor.Add("Left");
                                                continue;
                                            case FigureHorizontalAnchor.PageRight:
                                                horizontalAnchor.Add("Right");
                                                continue;
                                            case FigureHorizontalAnchor.ColumnLeft:
                                            case FigureHorizontalAnchor.ColumnCenter:
                                            case FigureHorizontalAnchor.ColumnRight:
                                                horizontalAnchor.Add("Left");
                                                continue;
                                            default:
                                                continue;
                                        }
                                    }
                                }
                            }
                            else if (inline1 is Span inline2)
                            {
                                // Inside a Span only each figure's first block is tested for a
                                // Table, unlike the direct-figure case above.
                                for (Inline firstInline = inline2.Inlines.FirstInline; firstInline != null; firstInline = firstInline.NextInline)
                                {
                                    DataGridTableFilter filter = new DataGridTableFilter();
                                    if (firstInline is Figure figure2)
                                    {
                                        Block firstBlock = figure2.Blocks.FirstBlock;
                                        filter.GridTable = firstBlock as Table;
                                        if (filter.GridTable != null)
                                        {
                                            RDataGrid rdataGrid = rDataGrids.FirstOrDefault<RDataGrid>(new Func<RDataGrid, bool>(filter.MatchesName));
                                            if (rdataGrid != null && rdataGrid.Config != null)
                                                tagOccurenceWidth.Add(rdataGrid.Config.GridLinesVisibility);
                                            // This uses the same mapping as above. Anchors not
                                            // listed, such as the Content ones, add nothing.
                                            switch (figure2.HorizontalAnchor)
                                            {
                                                case FigureHorizontalAnchor.PageCenter:
                                                    horizontalAnchor.Add("Center");
                                                    break;
                                                case FigureHorizontalAnchor.PageLeft:
                                                    horizontalAnchor.Add("Left");
                                                    break;
                                                case FigureHorizontalAnchor.PageRight:
                                                    horizontalAnchor.Add("Right");
                                                    break;
                                                case FigureHorizontalAnchor.ColumnLeft:
                                                case FigureHorizontalAnchor.ColumnCenter:
                                                case FigureHorizontalAnchor.ColumnRight:
                                                    horizontalAnchor.Add("Left");
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new TablesInfo(horizontalAnchor, tagOccurenceWidth);
        }

        public static void PrintReport(ReportInfo reportInfo)
        {
            try
            {
                ReportDocument doc = reportInfo.doc;
                string randomFileName = Path.GetRandomFileName();
                // The random name keeps its part up to and including the last dot, with the
                // extension replaced. For example, "k3x9q2ab.tmp" becomes "k3x9q2ab.PDF".
                string str = randomFileName.Substring(0, randomFileName.LastIndexOf('.') + 1) + "PDF";
                string path = Path.Combine(Paths.ReportPath, str);
                // The path is set on both the document and the ReportInfo before ProcessFileOutput
                // runs.
                doc.FileName = path;
                reportInfo.fileName = path;
                ReportPrinterSettings rPrinterSettings = doc.RPrinterSettings;
                DEVMODE_TYPE devMode = rPrinterSettings.devMode;
                PrintTicket printTicket = new PrintTicket();
                // The code maps paper size 1 to North American Letter and every other value to A4.
                // Orientation value 2 gives landscape; anything else gives portrait.
                switch (devMode.dmPaperSize)
                {
                    case 1:
                        printTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.NorthAmericaLetter);
                        if (devMode.dmOrientation != 2)
                        {
                            printTicket.PageOrientation = new PageOrientation?(PageOrientation.Portrait);
                            break;
                        }
                        printTicket.PageOrientation = new PageOrientation?(PageOrientation.Landscape);
                        break;
                    default:
                        printTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4);
                        if (devMode.dmOrientation != 2)
                        {
                            printTicket.PageOrientation = new PageOrientation?(PageOrientation.Portrait);
                            break;
                        }
                        printTicket.PageOrientation = new PageOrientation?(PageOrientation.Landscape);
                        break;
                }
                ProcessFileOutput(reportInfo, false);
                PrintDialog printDialog = new PrintDialog();
                System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
                rPrinterSettings.GetPrinterSettings(ref printerSettings);
                WPFHelpers.MockHelper.Mock.notification.printerName = printerSettings.PrinterName;
                string printerName = WPFHelpers.MockHelper.Mock.notification.printerName;
                string str1 = printerName;
                string printServerName = null;
                // A UNC name is split at its last backslash. For example, "\\srv\Office" gives
                // server "\\srv" and queue "Office". A local name leaves the server null and uses
                // the whole name as the queue.
                if (printerName.StartsWith("\\\\"))
                {
                    int length = printerName.LastIndexOf("\\");
                    printServerName = printerName.Substring(0, length);
                    str1 = printerName.Substring(length + 1);
                }
                PrintServer printServer = new PrintServer(printServerName);
                string path2 = Path.Combine(Paths.ReportPath, doc.FullNameDocument) + ".pdf";
                PrintQueue printer = new PrintQueue(printServer, str1);
                printDialog.PageRangeSelection = PageRangeSelection.AllPages;
                printDialog.UserPageRangeEnabled = true;
                // The ticket built from the device mode is merged with the queue's defaults. The
                // validated result from the shared notification object becomes the dialog's
                // ticket.
                WPFHelpers.MockHelper.Mock.notification.MergeAndValidatePrintTicket(printer, printTicket);
                printDialog.PrintTicket = WPFHelpers.MockHelper.Mock.notification.ValidatedPrintTicket;
                printDialog.PrintQueue = printer;
                // A queue name containing "pdf" or "xps", in any case, is treated as a file
                // target. The generated file is moved to the report folder under the document's
                // name, replacing any existing file there.
                if (str1.Contains("pdf", StringComparison.OrdinalIgnoreCase) || str1.Contains("xps", StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(path2))
                        File.Delete(path2);
                    File.Move(path, path2);
                }
                else
                {
                    // For other printers an external executable receives "-print-to", the queue
                    // name and the temporary path. The call waits for it to exit so the temporary
                    // file is deleted only after that.
                    Process currentProcess = new Process();
                    currentProcess.StartInfo.FileName = "SumatraPDF.exe";
                    currentProcess.StartInfo.ArgumentList.Add("-print-to");
                    currentProcess.StartInfo.ArgumentList.Add(str1);
                    currentProcess.StartInfo.ArgumentList.Add(path);
                    currentProcess.StartInfo.UseShellExecute = true;
                    currentProcess.StartInfo.RedirectStandardOutput = false;
                    currentProcess.StartInfo.RedirectStandardError = false;
                    currentProcess.Start();
                    currentProcess.WaitForExit();
                    currentProcess.Dispose();
                    RuntimeLogger.Log(MessageSeverity.Message, RuntimeSource.ReportEditor, "File: " + path + " has been sent to the printer: " + str1 + " and will be deleted.");
                    File.Delete(path);
                }
                // In both branches this logs the report-folder path, even though the print branch
                // never creates a file there.
                RuntimeLogger.Log(MessageSeverity.Message, RuntimeSource.ReportEditor, path2);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, such as a missing executable or a file move
                // error, is logged and not rethrown.
                Logger.Log(MessageSeverity.Error, ex);
            }
        }

        private static void PrintReportPage(object sender, object args)
        {
            PrintPageEventArgs e = (PrintPageEventArgs)args;
            float num1 = 0.0f;
            int num2 = 0;
            float num3 = e.MarginBounds.Left;
            float num4 = e.MarginBounds.Top;
            string str = null;
            // The lines per page come from the margin height divided by the font's line height.
            // For example, 900 / 18 gives 50 lines, and a fractional result lets one more partial
            // count pass the loop test.
            num1 = e.MarginBounds.Height / ReportUtil.PrintFont.GetHeight(e.Graphics);
            while (num2 < num1)
            {
                if ((str = ReportUtil.LineReader.ReadLine()) != null)
                {
                    // Each line is placed at the top margin plus its index times the line height,
                    // starting at the left margin.
                    float num5 = num4 + num2 * ReportUtil.PrintFont.GetHeight(e.Graphics);
                    e.Graphics.DrawString(str, ReportUtil.PrintFont, Brushes.Black, num3, num5, new StringFormat());
                }
                else
                    break;
                ++num2;
            }
            // Another page is requested only when the page filled without ReadLine returning null.
            // If the reader ran out mid-page, str is null and printing stops.
            e.HasMorePages = str != null;
        }
    }
}
