/*
 * Defines the Tunneling editor that plugs into the AbstractEditor framework. It pairs the
 * TunDocumentFactory with a tunneling view factory and supplies the name, the extension, the
 * folder and the icons. A static list of fake editors backs a case-insensitive lookup by name. The
 * editor also decides whether an upgrade is needed by comparing the configured version with this
 * assembly's file version. UpgradeVersion rebuilds stored documents in threshold passes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Linq;
using Editors;
using WPFHelpers;
using TunnelingEditor.FakeEditors;


namespace TunnelingEditor
{
    public class TunEditor : AbstractEditor
    {
        /// <summary>
        /// Stays null until InitializeSupportedEditors runs, so findEditor depends on that call
        /// coming first.
        /// </summary>
        public static IList<IEditor> SupportedEditors;

        public TunEditor()
            : base(new TunDocumentFactory(), new Tunneling.Editors.Views.TunnelingViewFactory())
        {
        }

        /// <summary>
        /// The list instance is reused rather than replaced, and Clear keeps repeated calls from
        /// adding duplicates, so it always ends with exactly two editors.
        /// </summary>
        public static void InitializeSupportedEditors()
        {
            if (SupportedEditors == null)
                SupportedEditors = new List<IEditor>();
            SupportedEditors.Clear();

            SupportedEditors.Add(new FakeEditors.AllEditor());
            SupportedEditors.Add(new FakeEditors.NoneEditor());
        }

        public override BitmapImage DocumentIcon
        {
            // Uses the same resource path as DocumentIconUri, so the bitmap and the URI refer to
            // one icon.
            get { return Res.LoadBmpPackedImage(@"\Icons\TunDoc.ico", "TunnelingEditor"); }
        }

        public override BitmapImage EditorIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\TunEditor.ico", "TunnelingEditor"); }
        }

        public override String Name
        {
            get { return "Tunneling"; }
        }

        public override String Extention
        {
            get { return "tun"; }
        }

        public override String DocDirectory
        {
            get { return "Tunneling"; }
        }

        /// <summary>
        /// Returns null for "Tags" in any letter case; otherwise returns the first supported editor
        /// whose Name matches e ignoring case, or null if none does.
        /// </summary>
        private IEditor findEditor(String e)
        {
            return (String.Compare(e, "Tags", true) == 0) ? null : (from t in SupportedEditors where (String.Compare(t.Name, e, true) == 0) select t).FirstOrDefault();
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\TunDoc.ico", "TunnelingEditor"); }
        }

        public override Uri EditorIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\TunEditor.ico", "TunnelingEditor"); }
        }

        public override bool CheckVersion()
        {
            // True when CompareVersion reports a negative result against the file version of the
            // executing assembly.
            return ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        public override bool IncludeInLogicalTree
        {
            get
            {
                return true;
            }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get
            {
                return ELogicalTreeOrder.first;
            }
        }

        public override bool IncludeDocsInLogicalTree { get { return true; } }

        /// <summary>
        /// The base upgrade runs first; each later pass runs only when the configured version
        /// compares below its threshold, and each loads all documents again.
        /// </summary>
        public override void UpgradeVersion()
        {
            base.UpgradeVersion();

            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    IList<IDocument> docs = LoadAllDocuments();
                    if (docs != null)
                    {
                        foreach (IDocument d in docs)
                        {
                            // Reports each document before its rebuild; this pass does not save
                            // the document.
                            OnUpdateMigratingDocument(d.FullNameDocument);
                            d.BuildDll(false);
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
                    IList<IDocument> docs = LoadAllDocuments();
                    if (docs != null)
                    {
                        foreach (IDocument d in docs)
                        {
                            // Rebuilds the document and then saves it, so the result of this pass
                            // is persisted.
                            d.BuildDll(false);
                            d.Save();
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
