using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Kernel.Messages;
using OpenHtmlToPdf;
using ReportEditor;
using ReportEditor.Utils;
using RtfPipe;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 065 ReportEditor: a report written to a PDF file (ReportUtil.ProcessFileOutput). Its RTF comes from the
    /// report's WPF text (TextRange.Save), which does not run here, so the tests start from such an RTF and
    /// take the rest of the PDF branch as the program does: RtfPipe's HTML, the table styles ManageTables adds,
    /// the conversion by OpenHtmlToPdf's stand-in (HtmlToPdf's HtmlPdfConsole over wkhtmltopdf); the text is
    /// read back with pdftotext.
    /// </summary>
    public class ReportEditorTests
    {
        private const string ReportRtf =
            "{\\rtf1\\ansi\\ansicpg1252\\uc1\\deff0{\\fonttbl{\\f0\\fcharset0 Arial;}}{\\colortbl\\red0\\green0\\blue0;}" +
            "\\loch\\hich\\pard\\plain\\f0\\fs24 Boiler report\\par\\pard Pump1 runs at 42.5\\par" +
            "\\trowd\\trql\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx2000\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx4000" +
            "\\pard\\intbl Tag\\cell\\pard\\intbl Value\\cell\\row" +
            "\\trowd\\trql\\cellx2000\\cellx4000\\pard\\intbl Pump1\\cell\\pard\\intbl 42.5\\cell\\row\\pard\\par}";

        private static string ManageTables(string html, TablesInfo tables)
        {
            MethodInfo method = typeof(ReportUtil).GetMethod("ManageTables", BindingFlags.NonPublic | BindingFlags.Static);
            return (string)method.Invoke(null, new object[] { html, tables });
        }

        [Fact]
        public void ReportWithTableBecomesPdfOfTheReportsPaper()
        {
            // ProcessFileOutput's PDF branch (ReportUtil's code pages registered, as on its first call): the
            // default tab, the HTML with the tables' styles, landscape A4.
            RuntimeHelpers.RunClassConstructor(typeof(ReportUtil).TypeHandle);
            string rtf = ReportRtf.Replace("$$tb", "\\tab ").Replace("$$*", "$$").Insert(11, "\\deftab1000");
            string html = ManageTables(Rtf.ToHtml(rtf), new TablesInfo(new List<string> { "Center" }, new List<int> { 0 }));

            byte[] bytes = FluentSettings.OfSize(Pdf.From(html), PaperSize.A4Rotated).Content();

            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.WriteAllBytes(pdf, bytes);
            try
            {
                string text = Tool("pdftotext", $"-layout \"{pdf}\" -");
                Assert.Contains("Boiler report", text);
                Assert.Contains("Pump1 runs at 42.5", text);
                Assert.Matches(@"Tag\s+Value", text);
                Assert.Matches(@"Pump1\s+42\.5", text);
                Assert.Contains("842 x 595", Tool("pdfinfo", $"\"{pdf}\""));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void TablesAreStyledByTheirPositionInTheReport()
        {
            // The first table centred with its lines, the second on the right without them, the third left.
            string html = ManageTables("<table><tr><td style=\"border:solid 1pt\">A</td></tr></table>",
                new TablesInfo(new List<string> { "Center", "Right", "Left" }, new List<int> { 0, 3, 0 }));

            Assert.Contains("table:nth-of-type(1) { margin: auto!important; }", html);
            Assert.Contains("table:nth-of-type(2) { margin: auto 0 auto auto!important; }", html);
            Assert.DoesNotContain("table:nth-of-type(3) {", html);
            Assert.Contains("table:nth-of-type(2) { border: 0px;}", html);
            Assert.DoesNotContain("table:nth-of-type(1) { border", html);
            Assert.Contains("border:solid 1px", html);
            Assert.StartsWith("<!DOCTYPE html>", html);
            Assert.Contains("<body><table>", ManageTables("<table></table>", null));
        }

        [Fact]
        public void TableRowsEndingWithoutALineBreakAndBraceKeepTheReportText()
        {
            // ProcessFileOutput's last RTF step (ReportUtil.AlignTableRows) on a report whose one table ends
            // with "\row}}" and a bare line feed: the text comes back whole, its rows positioned.
            string rtf = "{\\rtf1\\ansi Boiler report\\par{\\trowd\\trql\\cellx2000{Pump1\\cell}{42.5\\cell}\\row}}\n}";
            ReportUtil.ReportInfo report = new ReportUtil.ReportInfo { tablesInfo = new TablesInfo(new List<string> { "Left" }, new List<int> { 0 }) };

            MethodInfo method = typeof(ReportUtil).GetMethod("AlignTableRows", BindingFlags.NonPublic | BindingFlags.Static);
            string text = (string)method.Invoke(null, new object[] { rtf, report });

            Assert.Equal(rtf.Replace("\\trowd", "\\trowd\\tpvpara\\tposy0\\tdfrmtxtLeft180\\tdfrmtxtRight180"), text);
        }

        [Fact]
        public void FindingTheTagWildcardListsEveryTagOfAParagraph()
        {
            // Find (not replace) over a paragraph's text, as ReportDocument.FindTags hands it to SearchTags:
            // "@*" stands for every tag.
            var document = (ReportDocument)RuntimeHelpers.GetUninitializedObject(typeof(ReportDocument));
            var found = new List<MessageData>();

            document.SearchTags("@*", "Pump @Temp1 runs at @Level2", found, document.GetEditorReference("FDocument"), false, false, false);

            Assert.Equal(new[] { "Temp1", "Level2" }, found.ConvertAll(match => match.m_sMessage));
        }

        private static string Tool(string name, string arguments)
        {
            using Process process = Process.Start(new ProcessStartInfo(name, arguments) { RedirectStandardOutput = true });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }
    }
}
