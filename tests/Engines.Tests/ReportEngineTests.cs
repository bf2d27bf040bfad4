using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using ReportEditor;
using ReportEngine;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// ReportEngine: the engine's run (a report's trigger tag changes, ReportUtil builds the report and
    /// ProcessFileOutput writes its file) needs WPF from its first step on: a ReportDocument is made with
    /// WPF tables, figures and brushes, read by DataContractSerializer over WPF signatures, and built as a
    /// FlowDocument (XamlReader, XamlWriter, TextRange) on the WPF dispatcher; ProcessFileOutput's PDF branch
    /// from the report's RTF on is tested in Editors.Tests (ReportEditorTests). What runs here is the engine's
    /// own Word writer: the report's HTML (its tables put in place of their "Table N" text) made a Word
    /// document of the report's paper by the HTML to Open XML converter, and written to the report's file.
    /// </summary>
    public class ReportEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "report-engine-" + Guid.NewGuid().ToString("N"));

        private readonly RepEngine engine = new RepEngine();

        public ReportEngineTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private object Call(string method, params object[] arguments)
        {
            return typeof(RepEngine).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(engine, arguments);
        }

        /// <summary>A report's settings (its constructor makes WPF objects: only its fields are set).</summary>
        private static ReportDocument Report(eReportOrientation orientation, eReportPageSize pageSize)
        {
            ReportDocument report = (ReportDocument)RuntimeHelpers.GetUninitializedObject(typeof(ReportDocument));
            typeof(ReportDocument).GetField("orientationValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(report, orientation);
            typeof(ReportDocument).GetField("pageSizeValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(report, pageSize);
            return report;
        }

        private static PageSize Page(WordprocessingDocument word)
        {
            return word.MainDocumentPart.Document.Body.Elements<SectionProperties>().Last().GetFirstChild<PageSize>();
        }

        [Fact]
        public void ReportHtmlBecomesWordFileOfTheReportsPaper()
        {
            string picture = Path.Combine(folder, "logo.png");
            File.WriteAllBytes(picture, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            string html = "<p><b>Boiler report</b></p><p>Pump1 runs at 42.5</p>" +
                $"<p><img width=\"120\" height=\"60\" src=\"{picture}\"></p><p>Table&nbsp;0</p>";
            string file = Path.Combine(folder, "Boiler.docx");

            byte[] bytes = (byte[])Call("GenerarReporteHTML", "A4", html, Report(eReportOrientation.Landscape, eReportPageSize.A4));
            Call("SaveRtfToFile", file, bytes);

            using WordprocessingDocument word = WordprocessingDocument.Open(file, false);
            Body body = word.MainDocumentPart.Document.Body;
            Assert.Equal("Boiler report", body.Elements<Paragraph>().First().InnerText);
            Assert.NotNull(body.Elements<Paragraph>().First().Descendants<Bold>().FirstOrDefault());
            Assert.Contains(body.Elements<Paragraph>(), p => p.InnerText == "Pump1 runs at 42.5");
            // The picture sized as the HTML gives it (120 x 60 pixels, 9525 EMU each).
            DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent =
                body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single();
            Assert.Equal(120 * 9525L, extent.Cx.Value);
            Assert.Equal(60 * 9525L, extent.Cy.Value);
            Assert.Single(word.MainDocumentPart.ImageParts);
            // A4 landscape, in twentieths of a point, as the last element of the body.
            Assert.IsType<SectionProperties>(body.LastChild);
            Assert.Equal(16839U, Page(word).Width.Value);
            Assert.Equal(11907U, Page(word).Height.Value);
            Assert.Equal(PageOrientationValues.Landscape, Page(word).Orient.Value);
        }

        [Fact]
        public void PortraitLetterReportKeepsItsPageUpright()
        {
            byte[] bytes = (byte[])Call("GenerarReporteHTML", "Letter", "<p>Shift</p>", Report(eReportOrientation.Portrait, eReportPageSize.Carta));

            using WordprocessingDocument word = WordprocessingDocument.Open(new MemoryStream(bytes), false);
            Assert.Equal(12240U, Page(word).Width.Value);
            Assert.Equal(15840U, Page(word).Height.Value);
            Assert.Equal(PageOrientationValues.Portrait, Page(word).Orient.Value);
        }
    }
}
