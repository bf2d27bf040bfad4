/*
 * Plugs report documents into the shared editor framework. The base class gets a document factory
 * and a view factory, and this subclass supplies the icons, display name, "rep" extension,
 * "Reports" folder and combo label. CreateDocument gives a document whose path does not yet exist
 * a numbered file name that is not already taken. UpgradeVersion runs after the base upgrade and
 * applies migration passes one after another, each gated on a version comparison. Each pass
 * reloads all documents and reports each one before changing it, and an exception in any pass
 * propagates and skips the passes after it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using WPFHelpers;

namespace ReportEditor
{
    public class RepEditor : AbstractEditor
    {
        public RepEditor() : base(new ReportDocumentFactory(), new ViewFactories.ReportViewFactory())
        {
        }

        public override BitmapImage DocumentIcon
        {
            get
            {
                // The document and editor icons both load the same packed icon from this assembly,
                // and the two Uri properties below point to that same resource.
                return Res.LoadBmpPackedImage("\\Icons\\Report.ico", "ReportEditor");
            }
        }

        public override BitmapImage EditorIcon
        {
            get
            {
                return Res.LoadBmpPackedImage("\\Icons\\Report.ico", "ReportEditor");
            }
        }

        public override string Name
        {
            get
            {
                return StringTable.DisplayName_ReportDocument;
            }
        }

        public override string Extention
        {
            get
            {
                return "rep";
            }
        }

        public override string DocDirectory
        {
            get
            {
                return "Reports";
            }
        }

        public override Uri DocumentIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri("\\Icons\\Report.ico", "ReportEditor");
            }
        }

        public override Uri EditorIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri("\\Icons\\Report.ico", "ReportEditor");
            }
        }

        public override string ComboName
        {
            get
            {
                // Returns the enum member's name as text, so the combo label follows
                // ServerType.CUSTOM rather than the localized display name.
                ServerType serverType = ServerType.CUSTOM;
                return serverType.ToString();
            }
        }

        public override bool CheckVersion()
        {
            // Compares against this running assembly's file version with the same CompareVersion
            // test that UpgradeVersion uses with fixed thresholds; a negative result gives true.
            return ConfigSuite.Configuration.Version.CompareVersion(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        public override IDocument CreateDocument(string path)
        {
            IDocument document = base.CreateDocument(path);
            // A null from the base factory is passed straight back to the caller.
            if (document == null)
            {
                return null;
            }
            // A path the base assigned that already exists, with or without the extension, is kept
            // as is, so existing documents are not renamed.
            if (Paths.Exists(document.Path) || Paths.Exists(document.Path + "." + Extention))
            {
                return document;
            }
            List<string> openedDocuments = base.OnGetOpenedDocuments();
            List<string> documents = new List<string>();
            // The listing comes from the editor's own Path property, while candidates below are
            // built under the path argument, and listed entries are compared by name only.
            Paths.GetDocuments(Path, documents, "*." + Extention);
            // Candidate name is the trimmed display name without diacritics, followed by the
            // counter and ".rep"; with the counter at 1 and a taken first name, the loop tries the
            // name ending in 2, then 3.
            string documentFile = System.IO.Path.Combine(path, Paths.RemoveDiacritics(Name.Trim()) + _unnamedIndex.ToString() + "." + Extention);
            bool exits = openedDocuments?.Contains(documentFile) ?? false;
            // The counter keeps rising while the candidate exists on disk, is already open, or
            // matches a listed document name.
            while (File.Exists(documentFile) || exits || documents.Contains(Paths.GetNameFromPath(documentFile)))
            {
                _unnamedIndex++;
                documentFile = System.IO.Path.Combine(path, Paths.RemoveDiacritics(Name.Trim()) + _unnamedIndex.ToString() + "." + Extention);
                exits = openedDocuments?.Contains(documentFile) ?? false;
            }
            document.Path = documentFile;
            // Resetting the counter makes the next new document start probing from 1 again.
            _unnamedIndex = 1;
            return document;
        }

        public override void UpgradeVersion()
        {
            base.UpgradeVersion();
            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("4.0.2.19") < 0)
                {
                    var documents = LoadAllDocuments();
                    if (documents != null && documents.Count > 0)
                    {
                        for (var i = 0; i < documents.Count; i++)
                        {
                            // Loaded documents that are not ReportDocument instances are skipped
                            // by this pass.
                            var repDocument = documents[i] as ReportDocument;
                            if (repDocument != null)
                            {
                                OnUpdateMigratingDocument(repDocument.FullNameDocument);
                                // The converter takes the document by reference and may replace
                                // it, so the saved object is whatever it leaves in repDocument.
                                ReportEditor.Util.Migration.ConvertOldFlowDocumentBytesToNew(ref repDocument);
                                repDocument.Save();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    var documents = LoadAllDocuments();
                    if (documents != null && documents.Count > 0)
                    {
                        foreach (IDocument document in documents)
                        {
                            OnUpdateMigratingDocument(document.FullNameDocument);
                            // This pass rebuilds each document's dll and does not save the
                            // document.
                            document.BuildDll(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.11") < 0)
                {
                    var documents = LoadAllDocuments();
                    if (documents != null && documents.Count > 0)
                    {
                        foreach (IDocument document in documents)
                        {
                            OnUpdateMigratingDocument(document.FullNameDocument);
                            // Unlike the 0.9 pass, this one saves each document after rebuilding
                            // it.
                            document.BuildDll(false);
                            document.Save();
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.15.6") < 0)
                {
                    var documents = LoadAllDocuments();
                    if (documents != null && documents.Count > 0)
                    {
                        foreach (IDocument document in documents)
                        {
                            // Every document is cast to ReportDocument, its flow content is
                            // loaded, and it is flagged dirty before being saved.
                            OnUpdateMigratingDocument(document.FullNameDocument);
                            ((ReportDocument)document).LoadFlowDocumentContent();
                            document.IsDirty = true;
                            document.Save();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
