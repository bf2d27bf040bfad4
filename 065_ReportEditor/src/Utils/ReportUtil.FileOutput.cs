/*
 * Writes a loaded report to a file or sends a file to a printer. ProcessFileOutput loads the
 * report and resolves its path. It checks that the file is free, has a supported extension and
 * sits in an existing directory. Under a named mutex for that path, it writes TXT or CSV from the
 * flow document's text, or builds RTF through GenerateRtf and writes it as RTF, HTML or PDF.
 * GenerateRtf runs the exporter on the dispatcher thread and passes its output through a chain of
 * text fixes. ManageTables wraps HTML in a page whose CSS sets table alignment and borders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using OpenHtmlToPdf;
using RtfPipe;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using ReportEditor.Util;

#pragma warning disable 1591, 649, 219

namespace ReportEditor.Utils
{
    public abstract partial class ReportUtil
    {
        public static void Printing(string filePath,string printerName)
        {
            try
            {
                // Kept in a static field so the PrintPage handler can read the file; it is closed
                // in the finally once Print returns.
                LineReader = new StreamReader(filePath);
                try
                {
                    PrintFont = new System.Drawing.Font("Arial", 10);
                    // Print the File.
                    PrintDocument pd = new PrintDocument{PrinterSettings = { PrinterName = printerName }};
                    pd.PrintPage += new PrintPageEventHandler(PrintReportPage);
                    // Print raises PrintPage for each page before returning, so the reader stays
                    // open for the whole job.
                    pd.Print();
                }
                finally
                {
                    LineReader.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the file or printing are shown to the user rather than
                // thrown.
                MessageBox.Show(ex.Message);
            }
        }

        public static void GenerateRtf(ReportInfo reportInfo, out string treatedRtfText)
        {
            string rtfText = "";

            RtfExporter rtfO = new RtfExporter();
            rtfO.Report = reportInfo;
            rtfO.Stream = new MemoryStream();
            
            try
            {
                // Ensure code is run in the thread in which the window was created.
                Application.Current.Dispatcher.Invoke(new Action(rtfO.WriteRtf));

                // The exporter's bytes are decoded as UTF-8, and each step below takes the
                // previous step's output. AlignTableRows runs last and also receives the report.
                rtfText = Encoding.UTF8.GetString(rtfO.Stream.ToArray());
                // Passes true/false for portrait and for A4, so Letter or any other size passes
                // false as the second flag.
                rtfText = InsertPageSetup(rtfText, rtfO.Report.doc.Orientation == eReportOrientation.Portrait, rtfO.Report.doc.PageSize == eReportPageSize.A4);
                rtfText = ReplaceFontAndColorTables(rtfText);
                rtfText = FixBulletSymbol(rtfText);
                rtfText = FixListIndent(rtfText);
                rtfText = InsertHighlightMarkup(rtfText);

                treatedRtfText = AlignTableRows(rtfText, rtfO.Report);
            }
            finally
            {
                if (rtfO.Stream != null)
                {
                    rtfO.Stream.Dispose();
                }
            }
        }

        public static void ProcessFileOutput(ReportInfo reportInfo, bool fromTimer)
        {
            string fileName, name, ext = null, rtfResult = null;

            OpenHtmlToPdf.PaperSize paperSize1;

            Byte[] bytes;

            string message;

            eReportOrientation orientation;

            FileInfo fileInfo;

            List<Table> tables = new List<Table>();
            reportInfo = LoadReport(reportInfo, ref tables, true, true);

            fileName = reportInfo.fileName;

            if (reportInfo.doc.IsRelativePath)
            {
                try
                {
                    // Uri combination replaces the last segment of the base unless the folder ends
                    // in a separator: "C:\Reports\" plus "out.pdf" gives "C:\Reports\out.pdf",
                    // while "C:\Reports" gives "C:\out.pdf". A folder that is not a valid URI
                    // lands in the catch.
                    fileName = (new Uri(new Uri(reportInfo.doc.Folder), reportInfo.fileName)).LocalPath;
                }
                catch
                {
                    SetBaloonFeedback(reportInfo.fileName);
                    return;
                }
            }

            fileInfo = string.IsNullOrEmpty(fileName) ? null : new FileInfo(fileName);

            // fileInfo is null only when fileName is empty, and the short-circuit keeps it from
            // being dereferenced then. A busy file is logged as Info and skipped.
            if (string.IsNullOrEmpty(fileName) || (fileInfo.Exists && IsFileInUse(fileName)))
            {
                message = string.Format(StringTable.Report_OpenFile, fileName);

                RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.Workflow, message);

                return;
            }

            // Takes the text after the last backslash, e.g. "C:\out\r.pdf" gives "r.pdf".
            name = fileName.Substring(fileName.LastIndexOf('\\') + 1);

            if (name.LastIndexOf('.') == -1)
            {
                SetBaloonFeedback(fileName);
                return;
            }

            // Because name contains a dot, the last dot in the full path lies in the file name, so
            // "r.pdf" yields "PDF".
            ext = fileName.Substring(fileName.LastIndexOf('.') + 1).ToUpper();

            if (!IsValidFormat(ext))
            {
                SetBaloonFeedback(fileName);
                return;
            }

            if (!DirectoryExistsForPath(fileName))
            {
                // Timer-driven runs stay silent when the directory is missing. The other
                // rejections above always show feedback.
                if (!fromTimer)
                {
                    SetBaloonFeedback(fileName);
                }
                return;
            }

            // A backslash in a mutex name is reserved for namespace prefixes such as Global\, so
            // the path is converted to forward slashes before it names the mutex.
            string fileLocator = fileName.Replace("\\", "/");

            bool createdNew;

            Mutex mutex = null;

            try
            {
                // The named mutex serialises writers of the same path across threads and
                // processes. If it already existed, this call did not take ownership, so WaitOne
                // blocks until the current holder releases it.
                mutex = new Mutex(true, fileLocator, out createdNew);

                if (!createdNew)
                {
                    mutex.WaitOne();
                }

                if (ext == "TXT")
                {
                    TryWriteAllText(fileName, new TextRange(reportInfo.fd.ContentStart,
                        reportInfo.fd.ContentEnd).Text, null);
                }

                else if (ext == "CSV")
                {
                    NormalizeAndSaveLines(new TextRange(reportInfo.fd.ContentStart,
                        reportInfo.fd.ContentEnd).Text,fileName);
                }

                else
                {
                    GenerateRtf(reportInfo, out rtfResult);

                    // "$$sp" becomes a space for every RTF-based format.
                    rtfResult = rtfResult.Replace("$$sp", " ");

                    if (ext == "RTF")
                    {
                        // "$$tb" is replaced before "$$*", so "$$*tb" survives as the literal text
                        // "$$tb". \deftab1100 is inserted at a fixed offset of 11 characters.
                        rtfResult = rtfResult.Replace("$$tb", "\\tab ").Replace("$$*", "$$").Insert(11, "\\deftab1100");
                        TryWriteAllText(fileName, rtfResult, null);
                    }
                    else if (ext == "HTML")
                    {
                        string result = Rtf.ToHtml(rtfResult);
                        // In HTML, tabs become literal tab characters, which the pre-wrap and
                        // tab-size rules from ManageTables render.
                        result = ManageTables(result, reportInfo.tablesInfo).Replace("$$tb","\t").Replace("$$*", "$$");
                        File.WriteAllText(fileName, result);
                    }

                    else if (ext == "PDF")
                    {
                        // The PDF route uses a default tab of 1000 instead of 1100 before
                        // converting to HTML.
                        rtfResult = rtfResult.Replace("$$tb", "\\tab ").Replace("$$*", "$$").Insert(11, "\\deftab1000");

                        orientation = reportInfo.doc.Orientation;

                        OpenHtmlToPdf.PaperSize paperSize;

                        // Letter maps to Letter, and any other size falls back to A4. Any
                        // orientation other than Portrait picks the rotated sheet.
                        if (reportInfo.doc.PageSize == eReportPageSize.Letter)
                            paperSize = orientation != eReportOrientation.Portrait ? OpenHtmlToPdf.PaperSize.LetterRotated : OpenHtmlToPdf.PaperSize.Letter;
                        else
                            paperSize = orientation != eReportOrientation.Portrait ? OpenHtmlToPdf.PaperSize.A4Rotated : OpenHtmlToPdf.PaperSize.A4;

                        paperSize1 = paperSize;

                        // The same HTML wrapping as the HTML route is rendered into PDF bytes at
                        // the chosen paper size.
                        bytes = FluentSettings.OfSize(Pdf.From(ManageTables(Rtf.ToHtml(rtfResult), reportInfo.tablesInfo)), paperSize1).Content();

                        File.WriteAllBytes(fileName, bytes);
                    }
                }
            }
            catch (Exception ex)
            {
                string report = string.Format(StringTable.Report_Error_OnGenerate, name, ex.Message);

                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Workflow, report);
            }
            finally
            {
                if (mutex != null)
                {
                    // This runs even when writing fails, so other waiters on this path can
                    // proceed.
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// text must be a string, and ti must be a TablesInfo or null. With null, only the base
        /// styles are emitted.
        /// </summary>
        private static string ManageTables(object text, object ti)
        {
            var ali = ti == null ? null : ((TablesInfo)ti).Aligns;

            string classes = "";

            int i = 0, j = 0;

            List<int> gridLines = ti == null ? null : ((TablesInfo)ti).GridLinesVisibility;

            // Converts the converter's point borders to one-pixel borders.
            text = ((string)text).Replace("border:solid 1pt", "border:solid 1px");

            if (ali != null)
            {
                foreach (var a in ali)
                {
                    // i is 1-based to match nth-of-type: Aligns ["Left","Right"] adds a
                    // right-margin rule only for table:nth-of-type(2). "Left" and any other value
                    // add nothing.
                    i++;

                    if (a == "Right")
                    {
                        classes += " table:nth-of-type(" + i + ") { margin: auto 0 auto auto!important; } ";
                    }
                    else if (a == "Center")
                    {
                        classes += " table:nth-of-type(" + i + ") { margin: auto!important; } ";
                    }
                }
            }

            if (gridLines != null)
            {
                for (; j < gridLines.Count; j++)
                {
                    // A nonzero entry removes that table's border: [0,1] makes only the second
                    // table borderless.
                    if (gridLines[j] == 0) continue;

                    classes += "table:nth-of-type(" + (j + 1) + ") { border: 0px;} ";
                }
            }

            // The base rule gives every table collapsed one-pixel borders. The per-table classes
            // follow it, so they override it.
            return "<!DOCTYPE html><html><head><meta charset='UTF-8'/><style> table, th, td { border: 1px solid; border-collapse: collapse; } div { white-space: pre-wrap; tab-size: 15; } " +
                classes + "</style><title>QUAMELIN SmartView</title></head><body>" + text + "</body> </html>";
        }
    }
}
