// Stands in for OpenHtmlToPdf's PaperSize: a page's width and height as wkhtmltopdf reads them.
namespace OpenHtmlToPdf
{
    public sealed class PaperSize
    {
        public static readonly PaperSize A4 = new PaperSize("210mm", "297mm");

        public static readonly PaperSize A4Rotated = new PaperSize("297mm", "210mm");

        public static readonly PaperSize Letter = new PaperSize("8.5in", "11in");

        public static readonly PaperSize LetterRotated = new PaperSize("11in", "8.5in");

        public PaperSize(string width, string height)
        {
            Width = width;
            Height = height;
        }

        public string Width { get; }

        public string Height { get; }
    }
}
