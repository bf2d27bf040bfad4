using System;
using System.IO;
using System.Windows.Media.Imaging;
using Editors;
using Kernel.Helpers;

namespace SymbolLibraryEditor
{
    /// <summary>
    /// The editor of the symbol library: the folder Paths.SymbolLibraryPath of the installation, one sub-folder a
    /// category, one .xaml file a symbol (as Kernel's SymbolLibraryCache and the graphics' GSymbol read it). The
    /// studio tree opens it on that folder (StudioTreeView OpenSymbolLibrary_Click) and finds the open library again
    /// under "SymbolLibrary.sym" in it.
    /// </summary>
    public class SymbolLibraryEditor : AbstractEditor
    {
        public const string LibraryFileName = "SymbolLibrary.sym";

        public SymbolLibraryEditor() : base(new SymbolLibraryDocumentFactory(), new SymbolLibraryViewFactory())
        {
        }

        public override string Name
        {
            get { return "Symbol Library"; }
        }

        public override string DocDirectory
        {
            get { return "SymbolLibrary"; }
        }

        public override string Extention
        {
            get { return "sym"; }
        }

        /// <summary>The library lives beside the program, not in the project.</summary>
        public override string Path
        {
            get { return Paths.SymbolLibraryPath; }
        }

        public override bool IsSymbolLibrary
        {
            get { return true; }
        }

        public override bool CanCreateDocument
        {
            get { return false; }
        }

        public override bool CanDeleteDocument
        {
            get { return false; }
        }

        public override bool CanSaveAsDocument
        {
            get { return false; }
        }

        public override BitmapImage DocumentIcon
        {
            get { return null; }
        }

        public override Uri DocumentIconUri
        {
            get { return null; }
        }

        /// <summary>
        /// The one document of the library folder given (the library itself when none): its symbols are read from the
        /// folder, so nothing is opened from a file.
        /// </summary>
        public override IDocument CreateDocument(string path)
        {
            string folder = string.IsNullOrEmpty(path) ? Path : path;
            if (folder.EndsWith("." + Extention, StringComparison.OrdinalIgnoreCase))
                folder = System.IO.Path.GetDirectoryName(folder);

            SymbolLibraryDocument document = (SymbolLibraryDocument)m_docFactory.Create();
            document.Editor = this;
            document.Path = System.IO.Path.Combine(folder, LibraryFileName);
            document.Load(folder);
            return document;
        }
    }
}
