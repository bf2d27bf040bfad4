using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

using ConfigSuite;
using Editors;
using WPFHelpers;

namespace VXLEditor
{
    /// <summary>
    /// Base "office" Editor/Defaults.
    /// </summary>
    public class VXL_Editor : AbstractEditor, ICommunicationEditor
    {
        /// <summary>
        /// The editor with its own factories: VXL documents, shown in a VXLDock.
        /// </summary>
        public VXL_Editor()
            : base(new global::App.Documents.VxlDocumentFactory(), new global::VxlEditorViews.VxlViewFactory())
        {
        }

        #region Properties as in subclasses, not abstract in abctract!
        /// <summary>Icon for Entities</summary>
        public override BitmapImage DocumentIcon => Res.LoadBmpPackedImage("\\Icons\\Server.ico", "VXLEditor");

        /// <summary>Editor icon</summary>
        public override BitmapImage EditorIcon => Res.LoadBmpPackedImage("\\Icons\\Comm.ico", "VXLEditor");

        /// <summary>Editor name</summary>
        public override string Name => "VXL";

        /// <summary>Document extention for save</summary>
        public override string Extention => "VXL";

        /// <summary>Server name: the one the tags grid gives the VXL links (TCPNET, a server a CommURI keeps, so the
        /// link keeps its group and item when reloaded and reaches the VXL engine).</summary>
        public override string Server => Kernel.Helpers.ServerType.TCPNET.ToString();

        /// <summary>Subdirectory to save</summary>
        public override string DocDirectory => "VXL";
        #endregion

        #region Methods/Functions as in subclasses, not abstract in abctract! 
        /// <summary>Uri for Entities</summary>
        public override Uri DocumentIconUri => Res.GetBmpPackedImageUri("\\Icons\\Server.ico", "VXLEditor");

        /// <summary>Editor URI</summary>
        public override Uri EditorIconUri => Res.GetBmpPackedImageUri("\\Icons\\Comm.ico", "VXLEditor");

        /// <summary>Combo identifier</summary>
        public override string ComboName => "";

        /// <summary>If true, include entities from its selectors in logical selectors.</summary>
        public override bool IncludeInLogicalTree => true;

        /// <summary>If true, logical tree IS also for objects (Combos & co)</summary>
        public override bool IncludeDocsInLogicalTree => true;
        #endregion

        /// <summary>
        /// Returns the VXLEditor order type in logical tree.
        /// </summary>
        public override ELogicalTreeOrder getLogicalTreeOrder {
            // Documents are grouped in the logical tree by server, then by an ending sub-order.
            get => ELogicalTreeOrder.ByServerEndingSubOrder;
        }

        /// <summary>
        /// Checks if the document version is old at <see cref="ConfigSuite.Configuration.Version"/>
        /// </summary>
        /// <returns>
        /// True if document version is lesser that Program version, false Otherwise.
        /// </returns>
        public override bool CheckVersion() {
            // True when the stored configuration version is lower than this assembly's file
            // version, so a stored "0.9" against a running "0.11" counts as old.
            return ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        /// <summary>
        /// Updating the document: rebuilds and migrates documents of older versions.
        /// </summary>
        public override void UpgradeVersion() {
            // The base upgrade runs first, so shared migration is done before the VXL-specific
            // steps.
            base.UpgradeVersion();

            try {
                // Steps are keyed on the stored configuration version, and both can run in one
                // pass: a project below "0.9" is also below "0.11", so it gets rebuilt and then
                // rebuilt and saved again.
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0) {

                    // Documents are reloaded fresh for each step; a null or empty list skips the
                    // step without error.
                    IList<IDocument> list = LoadAllDocuments();

                    if (list != null) {
                        if (list.Count > 0) {
                            foreach (IDocument d in list) {
                                // Reports progress per document before its build, so the current
                                // name is shown even if that build throws.
                                base.OnUpdateMigratingDocument(d.FullNameDocument);
                                d.BuildDll(false);
                            }
                        }
                    }

                }
                if (ConfigSuite.Configuration.Version.CompareVersion("0.11") < 0) {
                    IList<IDocument> list = LoadAllDocuments();
                    if (list != null) {
                        if (list.Count > 0) {
                            foreach (IDocument d in list) {
                                // The build comes before the save so the saved document reflects
                                // the rebuilt state.
                                d.BuildDll(false);
                                d.Save();
                            }
                        }
                    }

                }

            }
            catch (Exception) {
                // Any failure stops the remaining documents and passes to the caller unchanged;
                // documents already saved stay saved.
                throw;
            }

        }

    }
}
