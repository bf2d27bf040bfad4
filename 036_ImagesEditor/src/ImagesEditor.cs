/*
 * Defines the image editor. It passes its document and view factories to the base class, maps a
 * requested path to an images document, and reports fixed capabilities, the img extension and the
 * Images directory. One packed icon serves as both the editor and document icon. CreateDocument
 * gets a blank document from the factory, then either opens an existing file or assigns a new
 * path.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using WPFHelpers;
namespace ImagesEditor
{
    public class ImagesEditor : AbstractEditor
    {
        public ImagesEditor() : base(new ImagesDocumentFactory(), new ImagesViewFactory())
        {
        }

        public override string Name
        {
            get { return StringTable.ImagesEditor_Name; }
        }
        public override IDocument CreateDocument(string path)
        {
            IDocument doc;
            // Case-insensitive substring test: a path that does not already contain the editor's
            // Path anywhere is combined with it through Paths.FormPath. A null path throws here.
            if (!path.ToUpper().Contains(this.Path.ToUpper()))
            {
                path = Paths.FormPath(this.Path, path);
            }
            doc = this.m_docFactory.Create();
            doc.Editor = this;
            // Open returns the document that is kept, so doc is replaced by its result. The exact
            // path is tried first, then the same path with .img appended.
            if (System.IO.File.Exists(path))
                doc = doc.Open(path);
            else if (System.IO.File.Exists(path + "." + Extention))
                doc = doc.Open(path + "." + Extention);
            else
            {
                // Neither file exists, so the path is treated as a folder. For example, Cats
                // becomes Cats\ followed by the cleaned editor Name and .img.
                if (!path.EndsWith("\\"))
                    path += "\\";
                doc.Path = path + Paths.RemoveDiacritics(Paths.getValidEditorName(this.Name)) + "." + Extention;
            }
            return doc;
        }
        public override string DocDirectory
        {
            get { return "Images"; }
        }
        public override string Extention
        {
            get
            {
                return "img";
            }
        }
        public override bool CanSaveAsDocument
        {
            get { return false; }
        }
        public override bool CanCreateDocument
        {
            get { return true; }
        }
        public override bool CanDeleteDocument
        {
            get { return false; }
        }
        public override bool CanCreateFolderDoc
        {
            get { return true; }
        }
        public override bool IsImages
        {
            get
            {
                return true;
            }
        }
        public override BitmapImage DocumentIcon
        {
            get
            {
                return Res.LoadBmpPackedImage(@"\Icons\Images.ico", "ImagesEditor");
            }
        }
        public override Uri DocumentIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri(@"\Icons\Images.ico", "ImagesEditor");
            }
        }
        public override BitmapImage EditorIcon
        {
            get
            {
                return Res.LoadBmpPackedImage(@"\Icons\Images.ico", "ImagesEditor");
            }
        }
        public override Uri EditorIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri(@"\Icons\Images.ico", "ImagesEditor");
            }
        }
        public override bool CheckVersion()
        {
            // True only when CompareVersion returns a negative value for this assembly's file
            // version.
            return ConfigSuite.Configuration.Version.CompareVersion(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }
    }
}
