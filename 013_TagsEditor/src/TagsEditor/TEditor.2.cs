/*
 * Provides the editor for tag documents (extension tg) and, when isDte is set, for data type
 * documents (extension dt); most properties pick their icon, name, extension or folder from that
 * one flag. InitializeFolder makes sure SystemTags exists, regenerating it when its "Second" tag
 * is of derived type, and adds a default Tags document only to a folder without other tag files.
 * Rename, delete and create keep TagManager's registries in step with the files by turning paths
 * into folder-relative keys with forward slashes. UpgradeVersion reopens and resaves every
 * document when the configuration version is below 0.9.
 */
using Kernel.Tag;
using Kernel.Helpers;
using Editors;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using TagsEditor.DockableWindow;
using WPFHelpers;
using System.Collections;

namespace TagsEditor
{
    public class TEditor : AbstractEditor
    {
        bool isDte = false;

        public override  BitmapImage DocumentIcon
        {
            get {
                if (!isDte)
                    return Res.LoadBmpPackedImage(@"\Icons\docTag.ico", "TagsEditor");
                else
                    return Res.LoadBmpPackedImage(@"\Icons\Udt.ico", "TagsEditor");
            }
        }

        public override string Name
        {
            get
            {
                if(!isDte)
                    return StringTable.Tags_Name;
                else
                    return StringTable.DataTypes_Name;
            }
        }

        public override string Extention
        {
            get
            {
                if (!isDte)
                    return "tg";
                else
                    return "dt";
            }
        }


        public override BitmapImage EditorIcon
        {
            get {
                if (!isDte)
                    return Res.LoadBmpPackedImage(@"\Icons\Editor.ico", "TagsEditor");
                else
                    return Res.LoadBmpPackedImage(@"\Icons\UDTs.ico", "TagsEditor");
            }
        }

        /// <summary>
        /// SystemTags can never be deleted; any other name follows CanDeleteDocument, which returns
        /// true here.
        /// </summary>
        public override bool IsDeletable(string docName)
        {
            if (docName.Equals("SystemTags"))
                return false;
            return CanDeleteDocument;
        }

        bool isInitializing = false;

        public bool IsInitializing
        {
            get { return isInitializing; }
            set { isInitializing = value; }
        }


        public override void InitializeFolder(string path)
        {
            // Data type folders get neither the SystemTags check nor a default document.
            if (isDte)
                return;
            isInitializing = true;
            TagManager dManager = TagManager.GetManager("SystemTags", false);
            if (dManager == null)
                TagManager.CreateSystemTags();
            if (dManager != null)
            {
                foreach (ITag t in dManager.Tags)
                {
                    // Every system tag must implement ITypeString, or this cast throws
                    // InvalidCastException.
                    if (((ITypeString)t).AtomicName.Equals("Second"))
                    {
                        EnumTagType tType = t.Type;
                        // A derived-type "Second" tag makes the file be deleted and regenerated;
                        // the break stops iterating the old manager's tags once that happens.
                        if (tType.Equals(EnumTagType.dtDerived))
                        {
                            System.IO.File.Delete(Paths.TagsPath + "SystemTags.tg");
                            TagManager.CreateSystemTags();
                            break;
                        }
                    }
                }
            }
            base.InitializeFolder(path);
            // Without the trailing backslash, appending the file name below would join it onto the
            // folder name.
            if (!path.EndsWith(@"\")) path = path + @"\";
            string[] files = System.IO.Directory.GetFiles(path, "*.tg");
            // For example, SystemTags.tg plus Plant.tg gives two files and no default document;
            // only SystemTags.tg, or no tg file at all, goes on to create one.
            if (files.GetLength(0) > 1)
            {
                isInitializing = false;
                return;
            }
            string name = "Tags";
            if (files.GetLength(0) == 1)
            {
                if (!files[0].EndsWith("SystemTags.tg"))
                {
                    isInitializing = false;
                    return;
                }
            }
            // Extention is "tg" here because data type folders returned at the top, so
            // "C:\Proj\Tags\" becomes "C:\Proj\Tags\Tags.tg".
            path = path + name + "." + this.Extention;
            TDocument tDoc = new TDocument();
            tDoc.Editor = this;
            tDoc.Path = path;
            // Saving writes the new empty document to disk.
            tDoc.Save();
            // IsInitializing is cleared on this path and on either early return above.
            isInitializing = false;
        }

        public bool IsDTE
        {
            get
            {
                return this.isDte;
            }
        }

        public override void RenameFolder(string oldPath, string newPath, List<string> filesToRename = null)
        {
            // A null or empty list renames nothing, not even for data types.
            if (filesToRename != null && filesToRename.Count > 0)
            {
                string parteDaTogliere = Paths.GetFullNameFromPath(oldPath);
                // Assumes each full name starts with DocDirectory ("Tags" or "Data Types"),
                // leaving the folder path relative to it.
                parteDaTogliere = parteDaTogliere.Substring(DocDirectory.Length);
                string parteDaAggiungere = Paths.GetFullNameFromPath(newPath);
                parteDaAggiungere = parteDaAggiungere.Substring(DocDirectory.Length);
                if (parteDaTogliere.StartsWith(@"\")) parteDaTogliere = parteDaTogliere.Remove(0, 1);
                if (parteDaAggiungere.StartsWith(@"\")) parteDaAggiungere = parteDaAggiungere.Remove(0, 1);

                List<string> lstNewPath = new List<string>();
                foreach (string item in filesToRename)
                {
                    string oldFileName = Paths.GetDocumentFullNameFromPath(item, this.Path, this.Extention).Replace(@"\", "/");
                    // Only the length of the old prefix is used, so its backslashes versus the
                    // slashes in oldFileName do not matter: old "A\B", new "A\C" and document
                    // "A/B/X" give "A/C" + "/X" = "A/C/X".
                    string newFileName = parteDaAggiungere + oldFileName.Remove(0, parteDaTogliere.Length);
                    TagManager.RenameManager(oldFileName, newFileName, this.isDte);
                    lstNewPath.Add(newFileName);
                }
                // The old file paths and the new names are passed in the same order, so they pair
                // by index.
                if (this.isDte)
                    TagManager.OnRenameUDTFolder(filesToRename, lstNewPath);
            }
        }
        

        public override bool CanSaveAsDocument
        {
            // Save As is offered only for data type documents.
            get { return isDte; }
        }

        public override bool CanDeleteDocument
        {
            get { return true ; }
        }

        public override bool CanCreateDocument
        {
            get { return true; }
        }

        public override IDocument CreateDocument(string path)
        {
            // The base method must return a TDocument, or the casts below yield null and throw.
            IDocument doc = base.CreateDocument(path);
            // The key is uppercased with forward slashes to match the registry keys; an existing
            // entry in either registry makes the new document reload its manager.
            if (TagManager.Managers.ContainsKey((doc as TDocument).Manager.Name.ToUpper().Replace(@"\", "/"))
                || TagManager.UDTs.ContainsKey((doc as TDocument).Manager.Name.ToUpper().Replace(@"\", "/")))
            {
                ((TDocument)doc).ReloadManager();
            }
            return doc;
        }

        public override void DeleteDocument(string sPath)
        {
            // sPath must start with the root path for this mode; the rest is the relative file
            // path.
            string v = sPath.Substring((this.IsDTE ? Paths.UDTPath.Length : Paths.TagsPath.Length));
            int pos = v.LastIndexOf('.');
            if (pos >= 0)
            {
                v = v.Substring(0,pos);
            }
            // For example, TagsPath + "Area\Motor.tg" becomes "Area\Motor", then "AREA/MOTOR", the
            // same key form CreateDocument looks up.
            v = v.ToUpper().Replace('\\', '/');
            TagManager.RemoveManager(v, this.IsDTE, true);
        }

        public override string DocDirectory
        {
            get 
            {
                if (!isDte)
                    return "Tags";
                else
                    return "Data Types";
            }
        }

        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get
            {
                return ELogicalTreeOrder.itemsThanDirs;
            }
        }


        public override bool IncludeDocsInLogicalTree
        {
            get
            {
                // Individual documents appear in the logical tree only for data types.
                return this.isDte ? true : false;
            }
        }
        public override Uri DocumentIconUri
        {
            get
            {
                if (!isDte)
                    return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/docTag.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/Udt.ico", "TagsEditor");
            }
        }

        public override Uri EditorIconUri
        {
            get
            {
                if (!isDte)
                    return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/Editor.ico", "TagsEditor");
                else
                    return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/UDTs.ico", "TagsEditor");
            }
        }

        public override bool CheckVersion()
        {
            // Compares the configuration version with the file version of the assembly running
            // this code; a negative result, the same test UpgradeVersion applies with "0.9",
            // reports that an upgrade is needed.
            return ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        public override void UpgradeVersion()
        {
            base.UpgradeVersion();
            try
            {
                if (ConfigSuite.Configuration.Version.CompareVersion("0.9") < 0)
                {
                    // Each document is announced for progress, opened in a view, refreshed and
                    // saved through that view's Save command.
                    IList<IDocument> lstDoc = this.LoadAllDocuments();
                    if (lstDoc != null)
                        foreach (IDocument doc in lstDoc)
                        {
                            OnUpdateMigratingDocument(doc.FullNameDocument);
                            TDock td = CreateView(doc) as TDock;
                            // Lets pending UI work for the newly created view run before the view
                            // is used.
                            WPFHelpers.WPFHelper.DoEvents();
                            if (td != null)
                            {
                                td.RefreshOnDocumentDeleting(false);
                                td.MenuCommand("Save");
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
