// Stands in for the Itenso RTF library: RtfInterpreterTool.BuildDoc reads an RTF stream into a document
// that its listeners join (the image converter); RtfHtmlConverter turns it into HTML through RtfPipe, each
// picture named by the image adapter's file name format and written by the image converter when one listens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Itenso.Rtf.Converter.Image;

namespace Itenso.Rtf
{
    /// <summary>A listener of the interpretation of a document (BuildDoc's second argument).</summary>
    public interface IRtfInterpreterListener
    {
    }

    /// <summary>An interpreted RTF document: its text and the listeners that joined it.</summary>
    public interface IRtfDocument
    {
        string Rtf { get; }

        IList<IRtfInterpreterListener> Listeners { get; }
    }

    /// <summary>The special characters whose HTML RtfHtmlConvertSettings.SpecialCharsRepresentation sets.</summary>
    public enum RtfVisualSpecialCharKind
    {
        Tab
    }
}

namespace Itenso.Rtf.Support
{
    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(Stream rtfStream, IRtfInterpreterListener[] listeners)
        {
            // RTF is 7-bit text (other characters are escaped), read byte for byte.
            using StreamReader reader = new StreamReader(rtfStream, Encoding.Latin1, false, 1024, true);
            return new RtfDocument(reader.ReadToEnd(), (listeners ?? new IRtfInterpreterListener[0]).Where(l => l != null).ToList());
        }

        private sealed class RtfDocument : IRtfDocument
        {
            public RtfDocument(string rtf, IList<IRtfInterpreterListener> listeners)
            {
                Rtf = rtf;
                Listeners = listeners;
            }

            public string Rtf { get; }

            public IList<IRtfInterpreterListener> Listeners { get; }
        }
    }
}

namespace Itenso.Rtf.Converter.Image
{
    /// <summary>Names a document's pictures: the format takes the picture's index and its extension.</summary>
    public class RtfVisualImageAdapter
    {
        public RtfVisualImageAdapter(string imageFileNameFormat)
        {
            ImageFileNameFormat = imageFileNameFormat;
        }

        public string ImageFileNameFormat { get; }

        public string ResolveFileName(int index, string extension)
        {
            return string.Format(ImageFileNameFormat, index, extension);
        }
    }

    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(RtfVisualImageAdapter imageAdapter)
        {
            ImageAdapter = imageAdapter;
        }

        public RtfVisualImageAdapter ImageAdapter { get; }

        /// <summary>The folder the pictures are written to (created when missing).</summary>
        public string ImagesPath { get; set; }
    }

    /// <summary>Writes each picture of the document it listens to as a file the adapter names.</summary>
    public class RtfImageConverter : IRtfInterpreterListener
    {
        public RtfImageConverter(RtfImageConvertSettings settings)
        {
            Settings = settings;
        }

        public RtfImageConvertSettings Settings { get; }

        public void Write(string fileName, byte[] bytes)
        {
            if (!string.IsNullOrEmpty(Settings.ImagesPath))
                Directory.CreateDirectory(Settings.ImagesPath);
            File.WriteAllBytes(fileName, bytes);
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings(RtfVisualImageAdapter imageAdapter)
        {
            ImageAdapter = imageAdapter;
        }

        public RtfVisualImageAdapter ImageAdapter { get; }

        /// <summary>Runs of spaces kept as non-breaking spaces.</summary>
        public bool UseNonBreakingSpaces { get; set; }

        /// <summary>"Kind=html" entries, separated by ';': the HTML written for a special character.</summary>
        public string SpecialCharsRepresentation { get; set; }

        public IList<string> StyleSheetLinks { get; } = new List<string>();
    }

    public class RtfHtmlConverter
    {
        private readonly IRtfDocument document;
        private readonly RtfHtmlConvertSettings settings;

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            document = rtfDocument;
            this.settings = settings;
        }

        public string Convert()
        {
            // RtfPipe reads the document's code page.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            RtfImageConverter images = document.Listeners.OfType<RtfImageConverter>().FirstOrDefault();
            int index = 0;
            RtfPipe.RtfHtmlSettings htmlSettings = new RtfPipe.RtfHtmlSettings();
            htmlSettings.ImageUriGetter = picture =>
            {
                string fileName = settings.ImageAdapter.ResolveFileName(index++, "." + picture.MimeType().Split('/').Last());
                if (images != null)
                    images.Write(fileName, picture.Bytes);
                return fileName;
            };

            string html = RtfPipe.Rtf.ToHtml(document.Rtf, htmlSettings);

            if (settings.UseNonBreakingSpaces)
                html = html.Replace("  ", "&nbsp;&nbsp;");
            foreach (string entry in (settings.SpecialCharsRepresentation ?? "").Split(';'))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0 && entry.Substring(0, equals) == RtfVisualSpecialCharKind.Tab.ToString())
                    html = html.Replace("\t", entry.Substring(equals + 1));
            }

            StringBuilder head = new StringBuilder();
            foreach (string link in settings.StyleSheetLinks)
                head.AppendFormat("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />", link);
            return "<html><head>" + head + "</head><body>" + html + "</body></html>";
        }
    }
}
