// Stands in for OpenHtmlToPdf: Pdf.From starts a document from an HTML text; FluentSettings.OfSize sets
// its paper and Content converts it. The conversion is the program's own (021 HtmlToPdf): the HTML and
// the wkhtmltopdf settings go in a ConversionSource, as Base64 of its JSON, to the HtmlPdfConsole program
// beside this assembly, which writes the PDF on its standard output, or, failing, its error as Base64 of
// UTF-8 on standard error with exit code -1.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using HtmlToPdf.WkHtmlToPdf;
using HtmlToPdf2;

namespace OpenHtmlToPdf
{
    public static class Pdf
    {
        public static IHtmlToPdfDocument From(string html)
        {
            return new HtmlToPdfDocument(html);
        }
    }

    public interface IHtmlToPdfDocument
    {
        byte[] Content();
    }

    public static class FluentSettings
    {
        /// <summary>
        /// The page's width and height (wkhtmltopdf's size.width, size.height).
        /// </summary>
        public static IHtmlToPdfDocument OfSize(this IHtmlToPdfDocument document, PaperSize paperSize)
        {
            HtmlToPdfDocument pdf = (HtmlToPdfDocument)document;
            pdf.GlobalSettings["size.width"] = paperSize.Width;
            pdf.GlobalSettings["size.height"] = paperSize.Height;
            return pdf;
        }
    }

    internal sealed class HtmlToPdfDocument : IHtmlToPdfDocument
    {
        private readonly string html;

        internal Dictionary<string, string> GlobalSettings { get; } = new Dictionary<string, string>();

        internal Dictionary<string, string> ObjectSettings { get; } = new Dictionary<string, string> { ["web.defaultEncoding"] = "utf-8" };

        internal HtmlToPdfDocument(string html)
        {
            this.html = html;
        }

        public byte[] Content()
        {
            ConversionSource source = new ConversionSource { Html = html, GlobalSettings = GlobalSettings, ObjectSettings = ObjectSettings };
            string input;
            using (MemoryStream json = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(ConversionSource)).WriteObject(json, source);
                input = Convert.ToBase64String(json.ToArray());
            }
            using Process process = Process.Start(StartInfo());
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            var error = process.StandardError.ReadToEndAsync();
            using MemoryStream output = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(output);
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                string text = error.Result;
                try
                {
                    text = Encoding.UTF8.GetString(Convert.FromBase64String(text));
                }
                catch (FormatException)
                {
                }
                throw new PdfDocumentCreationFailedException(text);
            }
            return output.ToArray();
        }

        /// <summary>
        /// HtmlPdfConsole from this assembly's folder: its program file where there is one (Windows),
        /// else its assembly run by dotnet.
        /// </summary>
        private static ProcessStartInfo StartInfo()
        {
            string folder = Path.GetDirectoryName(typeof(Pdf).Assembly.Location);
            string program = Path.Combine(folder, "HtmlPdfConsole.exe");
            ProcessStartInfo start = OperatingSystem.IsWindows() && File.Exists(program)
                ? new ProcessStartInfo(program)
                : new ProcessStartInfo("dotnet", "\"" + Path.Combine(folder, "HtmlPdfConsole.dll") + "\"");
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            return start;
        }
    }
}
