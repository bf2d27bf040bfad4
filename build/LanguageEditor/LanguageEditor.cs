using System;
using System.IO;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using WPFHelpers;

namespace LanguageEditor
{
    /// <summary>
    /// The editor of the project's language document: one file, Language/Languages.lang, that the
    /// studio, the viewer and the scripts read through GetLanguageDocument.
    /// </summary>
    public class LanguageEditor : AbstractEditor
    {
        /// <summary>The file name of the project's language document, in Paths.LanaguagePath.</summary>
        private const string DocumentFileName = "Languages.lang";

        private static LanguageDocument languageDocument;

        public LanguageEditor()
            : base(new LanguageDocumentFactory(), new LanguageViewFactory())
        {
        }

        /// <summary>
        /// The project's language document, read from its file on the first call after a reset;
        /// null when the project has none.
        /// </summary>
        public static LanguageDocument GetLanguageDocument()
        {
            if (languageDocument == null)
            {
                ReloadLanguageDocument();
            }
            return languageDocument;
        }

        /// <summary>Forgets the document read, so the next GetLanguageDocument reads the file again.</summary>
        public static void ResetLanguageDocument()
        {
            languageDocument = null;
        }

        /// <summary>Reads the project's language document from its file (locally or from the server).</summary>
        public static void ReloadLanguageDocument()
        {
            string path = System.IO.Path.Combine(Paths.LanaguagePath, DocumentFileName);
            languageDocument = Paths.Exists(path) ? new LanguageDocument().Open(path) as LanguageDocument : null;
        }

        /// <summary>
        /// A language document was saved: unless it is the one read here, the next
        /// GetLanguageDocument reads the saved file.
        /// </summary>
        internal static void OnDocumentSaved(LanguageDocument document)
        {
            if (document != languageDocument)
            {
                languageDocument = null;
            }
        }

        public override System.Windows.Media.Imaging.BitmapImage DocumentIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\Language.ico", @"LanguageEditor"); }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\Language.ico", @"LanguageEditor"); }
        }

        public override string Name
        {
            get { return StringTable.Language; }
        }

        public override string Extention
        {
            get { return Paths.FILE_EXTENSION_LANGUAGE; }
        }

        public override string DocDirectory
        {
            get { return Paths.DOC_DIRECTORY_LANGUAGE; }
        }

        public override bool IsLanguage
        {
            get { return true; }
        }
    }
}
