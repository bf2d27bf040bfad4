/*
 * Edits tag documents (.tg under Tags) and, when IsDTE is set, data type documents (.dt under Data
 * Types); many properties switch name, icon, extension or folder on that one flag. Folder setup
 * makes sure the SystemTags manager exists and seeds a default Tags document when the folder has
 * no other tag file. Creating and deleting documents normalise names to uppercase with forward
 * slashes, the form checked against TagManager's dictionaries. Renaming a folder rekeys each
 * affected manager under its new relative name. Upgrading opens every document in a view and saves
 * it through that view when the configuration version compares below 0.9.
 */
using ConfigSuite;
using System;
using System.Windows.Media.Imaging;
using Kernel.Tag;
using System.IO;
using Editors;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using TagsEditor.DockableWindow;
using Kernel.Helpers;
using System.Windows.Controls;
using ConfigSuite.Configuration;

namespace TagsEditor
{
    public partial class TEditor : AbstractEditor
    {
        /// <summary>
        /// Selects data type mode over tag mode; every mode-dependent member reads it directly or
        /// through IsDTE.
        /// </summary>
        private bool g_bIsDTE = false;
        /// <summary>
        /// Set true for the body of InitializeFolder, including the default document Save, and
        /// cleared on each normal exit path.
        /// </summary>
        private bool mb_isInitializing = false;

        public override BitmapImage DocumentIcon
        {
            get
            {
                if (IsDTE)
                    return WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Udt.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\docTag.ico", "TagsEditor");
            }
        }

        public override string Name
        {
            get
            {
                if (true != IsDTE)
                    return StringTable.Tags_Name;
                else
                    return StringTable.DataTypes_Name;
            }
        }

        public override string Extention
        {
            get
            {
                if (IsDTE)
                    return "dt";
                else
                    return "tg";
            }
        }

        public override BitmapImage EditorIcon
        {
            get
            {
                if (IsDTE)
                    return WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\UDTs.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.LoadBmpPackedImage("\\Icons\\Editor.ico", "TagsEditor");
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so only a document named exactly SystemTags is
        /// protected; every other name falls through to CanDeleteDocument, which is always true
        /// here.
        /// </summary>
        public override bool IsDeletable(string docName)
        {
            if (docName.Equals("SystemTags"))
                return false;
            else
                return CanDeleteDocument;
        }

        public bool IsInitializing { get { return mb_isInitializing; } set { mb_isInitializing = value; } }

        public override void InitializeFolder(string path)
        {
            // Data type folders get neither system tags nor a default document.
            if (IsDTE)
                return;

            mb_isInitializing = true;

            TagManager oManager = TagManager.GetManager("SystemTags", false);
            if (oManager == null)
            {
                TagManager.CreateSystemTags();
            }
            else
            {
                // An existing SystemTags set whose Second tag has type None is rebuilt: its file
                // is deleted and recreated, and break ends the scan after that one rebuild.
                foreach (ITag oTag in oManager.Tags)
                {
                    if (oTag.AtomicName.Equals("Second"))
                    {
                        if (oTag.Type.Equals(EnumTagType.None))
                        {
                            File.Delete(Paths.TagsPath + "SystemTags" + ".tg");
                            TagManager.CreateSystemTags();
                            break;
                        }
                    }
                }
            }

            base.InitializeFolder(path);

            // A trailing backslash makes the file name appended below land inside the folder.
            if (!path.EndsWith("\\"))
                path += "\\";

            string[] files = Directory.GetFiles(path, "*.tg");
            // More than one tag file means the folder already holds other documents, so nothing is
            // seeded.
            if (files.GetLength(0) > 1)
            {
                mb_isInitializing = false;
                return;
            }
            // Example: an empty folder, or one holding only SystemTags.tg, passes both checks and
            // gets a new Tags.tg; a folder holding just Plant.tg returns here.
            if (files.GetLength(0) == 1 && !files[0].EndsWith("SystemTags.tg"))
            {
                mb_isInitializing = false;
                return;
            }

            string docName = "Tags";
            // Extention is always "tg" at this point, because data type mode returned at the top.
            path = path + docName + "." + Extention;
            new TDocument() { Editor = this, Path = path }.Save();

            mb_isInitializing = false;
        }

        public bool IsDTE
        {
            get
            {
                return g_bIsDTE;
            }
        }

        public override void RenameFolder(string oldPath, string newPath, List<string> filesToRename = null)
        {
            // Nothing happens without files to rename. The old and new folder paths are made
            // relative by cutting DocDirectory.Length characters from their full names, then one
            // leading backslash.
            if (filesToRename != null && filesToRename.Count > 0)
            {
                string strRelOldPath = Kernel.Helpers.Paths.GetFullNameFromPath(oldPath);
                strRelOldPath = strRelOldPath.Substring(DocDirectory.Length);
                string strRelNewPath = Kernel.Helpers.Paths.GetFullNameFromPath(newPath);
                strRelNewPath = strRelNewPath.Substring(DocDirectory.Length);

                if (strRelOldPath.StartsWith("\\"))
                    strRelOldPath = strRelOldPath.Remove(0, 1);
                if (strRelNewPath.StartsWith("\\"))
                    strRelNewPath = strRelNewPath.Remove(0, 1);

                List<string> newFilesList = new List<string>();

                foreach (string file in filesToRename)
                {
                    // Relative path
                    string internalOldPath = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(file, Path, Extention).Replace("\\", "/");

                    // Generate new relative path
                    string internalNewPath = strRelNewPath + internalOldPath.Remove(0, strRelOldPath.Length);

                    // Example: renaming folder A to B with file internal name A/T1 cuts one
                    // character, giving B + /T1 = B/T1, and the manager is rekeyed under that name
                    // in the current mode.
                    TagManager.RenameManager(internalOldPath, internalNewPath, g_bIsDTE);

                    // Add file to refilled list of files
                    newFilesList.Add(internalNewPath);
                }

                // In data type mode, the original file list and the rebuilt internal names are
                // passed on together, in matching order.
                if (g_bIsDTE)
                {
                    Kernel.Tag.TagManager.OnRenameUDTFolder(filesToRename, newFilesList);
                }
            }
        }

        /// <summary>
        /// Only data type documents offer Save As.
        /// </summary>
        public override bool CanSaveAsDocument
        {
            get { return IsDTE; }
        }

        public override bool CanDeleteDocument
        {
            get { return true; }
        }

        public override bool CanCreateDocument
        {
            get { return true; }
        }

        public override IDocument CreateDocument(string path)
        {
            IDocument doc = base.CreateDocument(path);

            // When the new document's manager name, normalised to uppercase with forward slashes,
            // is already a data type or tag manager key, ReloadManager is called on it.
            if (TagManager.UDTs.ContainsKey((doc as TDocument).Manager.Name.ToUpper().Replace("\\", "/"))
                || TagManager.Managers.ContainsKey((doc as TDocument).Manager.Name.ToUpper().Replace("\\", "/")))
            {
                ((TDocument)doc).ReloadManager();
            }

            return doc;
        }

        public override void DeleteDocument(string sPath)
        {
            // The root prefix is removed by length, so sPath must start with UDTPath or TagsPath
            // for the current mode. Example: TagsPath + Plant\Line1.tg becomes Plant\Line1.tg,
            // then Plant\Line1, then PLANT/LINE1.
            string strName = sPath.Substring(IsDTE ? Paths.UDTPath.Length : Paths.TagsPath.Length);
            int index = 0;
            index = strName.LastIndexOf('.');

            // Only the text after the last dot is cut, so a name without a dot stays whole.
            if (index >= 0)
            {
                strName = strName.Substring(0, index);
            }

            strName = strName.ToUpper().Replace('\\', '/');
            TagManager.RemoveManager(strName, IsDTE, true);
        }

        public override string DocDirectory
        {
            get
            {
                if (IsDTE)
                    return "Data Types";
                else
                    return "Tags";
            }
        }

        public override bool IncludeInLogicalTree { get { return true; } }
        /// <summary>
        /// Both modes report the same DataTypes position in the logical tree.
        /// </summary>
        public override ELogicalTreeOrder getLogicalTreeOrder { get { return ELogicalTreeOrder.DataTypes; } }

        /// <summary>
        /// Individual documents appear in the logical tree only in data type mode.
        /// </summary>
        public override bool IncludeDocsInLogicalTree
        {
            get { return IsDTE; }
        }

        /// <summary>
        /// These are the same images as DocumentIcon, given as pack URIs with forward slashes.
        /// </summary>
        public override Uri DocumentIconUri
        {
            get
            {
                if (IsDTE)
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Udt.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/docTag.ico", "TagsEditor");
            }
        }

        public override Uri EditorIconUri
        {
            get
            {
                if (IsDTE)
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/UDTs.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Editor.ico", "TagsEditor");
            }
        }

        public override bool CheckVersion()
        {
            // Passes this assembly's file version to CompareVersion and returns true when the
            // result is negative.
            return ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        public override void UpgradeVersion()
        {
            // The base upgrade runs first, then the per-document migration.
            base.UpgradeVersion();

            try
            {
                // Migration applies only when CompareVersion against 0.9 is negative.
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    IList<IDocument> docList = null;
                    docList = LoadAllDocuments();

                    if (docList != null && docList.Count > 0)
                    {
                        foreach (var doc in docList)
                        {
                            // Each document is announced as migrating, opened in a view, and saved
                            // through that view's Save command.
                            base.OnUpdateMigratingDocument(doc.FullNameDocument);
                            TDock dock = CreateView(doc) as TDock;
                            // DoEvents lets queued UI work for the new view run before the view is
                            // refreshed and saved.
                            WPFHelpers.WPFHelper.DoEvents();
                            // Views that are not TDock are skipped, leaving that document unsaved.
                            if (dock != null)
                            {
                                dock.RefreshOnDocumentDeleting(false);
                                dock.MenuCommand("Save");
                            }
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
