/*
 * Connects OPC HDA client documents to the editor framework. The constructor gives the base class
 * a document factory and a view factory, and the property overrides supply the icons, display
 * name, file extension, storage folder, server identifiers and logical-tree placement. Deleting a
 * document walks its serialized items and detaches each bound tag or dynamic vector from
 * communication, then saves the tag manager. Device documents are created on demand, and version
 * upgrades rebuild the compiled output of every stored document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using OPCHDAClientEditor.OPCHDAKernel;
using WPFHelpers;


namespace OPCHDAClientEditor
{
    public class OPCHDAEditor : Editors.AbstractEditor, Editors.ICommunicationEditor
    {
        /// <summary>
        /// The studio's editor of OPC HDA client documents, with its document and view factories.
        /// </summary>
        public OPCHDAEditor() : base(new OPCHDADocumentFactory(), new ViewFactories.OPCHDAViewFactory())
        {
        }

        public override BitmapImage DocumentIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\docOPCHDAClient.ico", "OPCHDAClientEditor"); }
        }

        public override BitmapImage EditorIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\OPCHDAEditor.ico", "OPCHDAClientEditor"); }
        }

        public override string Name
        {
            get { return ConfigSuite.Internationalization.StringTable.OPCHDAEngine_Name; }
        }

        public override string Extention
        {
            get
            {
                return "opchda";
            }
        }

        public override string Server
        {
            // Server and ComboName come from two different ServerType members, OPC_HDA and OPCHDA,
            // so the two strings differ by the underscore.
            get { return ServerType.OPC_HDA.ToString(); }
        }

        public override string DocDirectory
        {
            get
            {
                return "Driver\\OPC HDA Client";
            }
        }

        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get { return ELogicalTreeOrder.Driver; }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\docOPCHDAClient.ico", "OPCHDAClientEditor"); }
        }

        public override Uri EditorIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\OPCHDAEditor.ico", "OPCHDAClientEditor"); }
        }


        public override string ComboName
        {
            get { return ServerType.OPCHDA.ToString(); }
        }

        public override void DeleteDocument(string sPath)
        {
            // Loads the document through a view. For each item in its serialized item list, the
            // matching tag is unlinked from communication, and one empty CommURI is shared by all
            // plain tags and disposed once at the end.
            OPCHDADocument doc = CreateView(sPath).Document as OPCHDADocument;
            using (ICommURI commURI = new CommURI(""))
            {
                foreach (OPCHDAItemProperties item in doc.contract.OPCHDASerialization.ItemsList)
                {
                    // The enumerator is given the tag name with an '@' prefix. Only the first
                    // entry whose main tag resolves to a TagManager is handled, because the loop
                    // breaks after saving.
                    GeneralTagEnumerator list = new GeneralTagEnumerator("@" + item.Tag);
                    while (list.MoveNext())
                    {
                        TagManager manager = TagManager.GetManagerFromTagName(list.Current.MainTag);
                        if (manager != null)
                        {
                            // The lookup uses the item's full tag name, not the enumerator's
                            // current entry, so it returns the same object whichever entry led to
                            // the manager.
                            Object variable = manager.GetTagByFullName(item.Tag);
                            // A plain tag gets an empty communication value and the URI of the
                            // shared empty CommURI.
                            if (variable is ITag)
                            {
                                ((ITag)variable).Comm.Value = "";
                                ((ITag)variable).CommUri.Uri = commURI.Uri;
                            }
                            else if (variable is DynamicVector)
                            {
                                DynamicVector dVariable = (DynamicVector)variable;
                                // A dynamic vector instead gets a fresh URI whose server is set
                                // explicitly to None.
                                using (ICommURI vectorCommURI = new CommURI(""))
                                {
                                    vectorCommURI.Server = ServerType.None.ToString();
                                    dVariable.Comm = vectorCommURI.Uri;
                                }
                            }
                            // The manager is saved once per item after the change, and the view is
                            // told to refresh; the cast passes null when the object is not an
                            // ITypeString.
                            manager.Save();
                            ViewUpdater.OnUpdateView(variable as ITypeString, null);
                            break;
                        }
                    }
                    // The enumerator is disposed after each item, whether or not a manager was
                    // found.
                    list.Dispose();
                }
            }
            return;
        }

        public override IList<String> Groups
        {
            get
            {
                // Lists every stored document under an "OPC HDA Client\" prefix, leaving out those
                // whose upper-cased name starts with the fixed prefix tested below. For example,
                // "Plant1" becomes "OPC HDA Client\Plant1".
                IList<String> list = GetAllDocuments();
                IList<String> editorList = new List<String>();
                foreach (String objName in list)
                {
                    if (!objName.ToUpper().StartsWith("TUN___F381D1D201A24018B6CD792B2A344A37"))
                        editorList.Add(@"OPC HDA Client\" + objName);
                }
                return editorList;
            }
        }

        #region ICommunicationEditor Members

        public override void CreateDeviceDocument(string path, object info = null)
        {
            // Does nothing if a file already exists at path, so an existing device document is
            // never overwritten. Otherwise it builds a new document tied to a new editor instance,
            // marks it as a driver device and writes it with SaveForced.
            if (File.Exists(path))
                return;
            OPCHDADocument document = new OPCHDADocument();
            document.Editor = new OPCHDAEditor();
            document.Path = path;
            document.IsDriverDevice = true;
            document.SaveForced();
        }

        #endregion

        #region IEditor Members

        public override bool CheckVersion()
        {
            // True when the configuration's version compares below the file version of the
            // executing assembly, meaning the stored configuration is older than this editor.
            return (ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0);
        }

        public override void UpgradeVersion()
        {
            try
            {
                // The base upgrade runs first. Each threshold is then checked on its own, so a
                // configuration older than 0.9 goes through both steps in order.
                base.UpgradeVersion();

                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    // Read all documents.
                    IList<IDocument> loadedDocuments = LoadAllDocuments();
                    if ((loadedDocuments != null) && (loadedDocuments.Count > 0))
                    {
                        foreach (IDocument documentItem in loadedDocuments)
                        {
                            this.OnUpdateMigratingDocument(documentItem.FullNameDocument);
                            // Below 0.9, every document's DLL is rebuilt and migration progress is
                            // reported per document, but the documents are not saved here.
                            documentItem.BuildDll(false);
                        }

                    }
                }

                if (ConfigSuite.Configuration.Version.CompareVersion("0.11") < 0)
                {
                    // Read all documents.
                    IList<IDocument> loadedDocuments = LoadAllDocuments();
                    if ((loadedDocuments != null) && (loadedDocuments.Count > 0))
                    {
                        foreach (IDocument documentItem in loadedDocuments)
                        {
                            // Below 0.11, each document is rebuilt and then saved.
                            documentItem.BuildDll(false);
                            documentItem.Save();
                        }

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
