/*
 * Renames a document node in the studio tree and carries the new name through tag managers, tag
 * communication addresses, companion files and graphic caches. The method first derives old and
 * new names from the paths. It then branches on the editor: tag and data type documents rename
 * their tag manager, while other documents rewrite the group part of each matching tag's
 * communication URI. Affected tag managers are collected, then saved and reloaded after the title
 * view is updated. Finally the rename callback fires, the document file is moved on disk for
 * non-tag documents, and graphic caches are renamed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.IO;
using Editors;
using System.Windows;
using ConfigSuite.Internationalization;
using Graphics;
using WPFHelpers.Dialogs;
using WPFMessageBox = System.Windows.MessageBox;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Path is the current file path and newPath the target path without extension, while
        /// newName is only passed to the rename callback.
        /// </summary>
        public void RenameDocument(StudioTreeNode node, string Path, string newPath, string newName)
        {
            // Keyed by upper-cased manager name, so a manager shared by many matching tags is
            // saved and reloaded once.
            Dictionary<string, Kernel.Tag.TagManager> dcTags = new Dictionary<string, Kernel.Tag.TagManager>();
            string oldUDTName = Kernel.Helpers.Paths.GetFullNameFromPath(Path);
            string newUDTName = Kernel.Helpers.Paths.GetFullNameFromPath(newPath);
            Kernel.Tag.TagManager udtMng = null;

            // For driver documents, every "Driver" in the old name is replaced by the server type
            // name, and that adjusted name is what the tag comm groups are compared against later.
            if (editor is DriverEditor.DriverEditor)
            {
                // The main window comes from DataContext first, then from the application's main
                // window; if neither is a Main, the method returns before renaming anything.
                Main mainWnd = null;
                object dataContext = DataContext;
                if (dataContext is Main)
                    mainWnd = (Main)dataContext;
                else if (Application.Current != null && Application.Current.MainWindow is Main)
                    mainWnd = (Main)(Application.Current.MainWindow);

                if (mainWnd == null)
                    return;

                IEditor driverEditor = GetDriverEditor(mainWnd);

                // Only these four editor types change the name; any other driver editor leaves it
                // as derived from the path.
                if (driverEditor is OPCDAClientEditor.OPCDAEditor)
                    oldUDTName = oldUDTName.Replace("Driver", Kernel.Helpers.ServerType.OpcDa.ToString());
                else if (driverEditor is OPCUAClientEditor.OPCUAEditor)
                    oldUDTName = oldUDTName.Replace("Driver", Kernel.Helpers.ServerType.OpcUa.ToString());
                else if (driverEditor is OPCHDAClientEditor.OPCHDAEditor)
                    oldUDTName = oldUDTName.Replace("Driver", Kernel.Helpers.ServerType.OpcHda.ToString());
                else if (driverEditor is DatabaseEditor.DBEditor)
                    oldUDTName = oldUDTName.Replace("Driver", Kernel.Helpers.ServerType.DataBase.ToString());
            }

            if (node.editor.Name == StringTable.Tags_Name)
            {
                oldUDTName = Kernel.Helpers.Paths.GetNamePath(oldUDTName);
                newUDTName = Kernel.Helpers.Paths.GetNamePath(newUDTName);
                // The manager is renamed and the tag picker updated only when a manager exists
                // under the old name; otherwise this branch changes nothing.
                udtMng = Kernel.Tag.TagManager.GetManager(oldUDTName, false);
                if (udtMng != null)
                {
                    Kernel.Tag.TagManager.RenameManager(oldUDTName, newUDTName, false);
                    Editors.Controls.TagPickerFeeder.Instance.UpdateTagsPickerFeederOnRenameDocument(udtMng, oldUDTName);
                }
            }
            else if (node.editor.Name == StringTable.DataTypes_Name)
            {
                oldUDTName = Kernel.Helpers.Paths.GetNamePath(oldUDTName);
                newUDTName = Kernel.Helpers.Paths.GetNamePath(newUDTName);
                // Besides renaming, listeners are told of both the rename and a type change, with
                // no member mapping.
                if (Kernel.Tag.TagManager.GetManager(oldUDTName, true) != null)
                {
                    Kernel.Tag.TagManager.RenameManager(oldUDTName, newUDTName, true);
                    Kernel.Tag.TagManager.OnUDTRenamed(oldUDTName, newUDTName);
                    Kernel.Tag.TagManager.OnUDTChanged(oldUDTName, newUDTName, (Dictionary<string, string>)null);
                }
            }
            else
            {
                // Every tag is scanned, and a tag matches when the group in its comm string equals
                // the old name, ignoring case.
                IList<Kernel.Tag.ITag> lTags = Kernel.Tag.TagManager.RetrieveAllTags(true);
                IList<Kernel.Tag.DynamicVector> dt = Kernel.Tag.TagManager.RetrieveAllDynamicsTags();

                using (IEnumerator<Kernel.Tag.ITag> tags = lTags.GetEnumerator())
                {
                    while (tags.MoveNext())
                    {
                        Kernel.Tag.ITag tag = tags.Current;
                        string tagGroupName = Kernel.Helpers.Paths.GetFullNameFromTagCommString(tag.Comm.ValueString);

                        if (!(oldUDTName.ToUpper() == tagGroupName.ToUpper()))
                            continue;

                        // The new group depends only on newPath and the editor, so every matching
                        // tag gets the same group.
                        string group = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(newPath, editor.Path, editor.Extention);
                        Kernel.Helpers.ICommURI uri = null;
                        // A fresh URI keeps the tag's server and item and swaps only the group,
                        // then its text is written back to the tag.
                        uri = new Kernel.Helpers.CommURI("");
                        uri.Server = tag.CommUri.Server;
                        uri.Group = group;
                        uri.Item = tag.CommUri.Item;
                        tag.Comm.Value = uri.Uri;

                        Kernel.Tag.TagManager tagMgr = ((Kernel.Tag.ITypeString)tag).GetParent();

                        // The walk climbs to the topmost manager, because that root is what gets
                        // saved below.
                        while (tagMgr.GetParent() != null)
                            tagMgr = tagMgr.GetParent();

                        if (tagMgr != null && !dcTags.ContainsKey(tagMgr.Name.ToUpper()))
                            dcTags.Add(tagMgr.Name.ToUpper(), tagMgr);

                        uri.Dispose();
                        uri = null;
                    }
                }

                // Dynamic vectors are rewritten the same way, but only for HDA client documents.
                if (node.Editor is OPCHDAClientEditor.OPCHDAEditor)
                {
                    using (IEnumerator<Kernel.Tag.DynamicVector> dtags = dt.GetEnumerator())
                    {
                        while (dtags.MoveNext())
                        {
                            Kernel.Tag.DynamicVector dtag = dtags.Current;
                            string tagGroupName = Kernel.Helpers.Paths.GetFullNameFromTagCommString(dtag.Comm);

                            if (!(oldUDTName.ToUpper() == tagGroupName.ToUpper()))
                                continue;

                            string group = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(newPath, editor.Path, editor.Extention);
                            Kernel.Helpers.ICommURI uri2 = null;
                            uri2 = new Kernel.Helpers.CommURI("");
                            uri2.Server = dtag.CommUri.Server;
                            uri2.Group = group;
                            uri2.Item = dtag.CommUri.Item;
                            dtag.Comm = uri2.Uri;

                            // Unlike tags above, the vector's immediate parent is recorded, not
                            // its topmost ancestor.
                            Kernel.Tag.TagManager pNode = dtag.GetParent();

                            if (pNode != null && !dcTags.ContainsKey(pNode.Name.ToUpper()))
                                dcTags.Add(pNode.Name.ToUpper(), pNode);

                            uri2.Dispose();
                            uri2 = null;
                        }
                    }
                }
            }

            // The title view receives the new path with the editor extension appended.
            if (renameTitleView != null)
            {
                renameTitleView(node, newPath + "." + node.Editor.Extention);

                // The last three characters are dropped, so "Page.ab" gives "Page"; a path shorter
                // than three characters throws here.
                string id = Path.Remove(Path.Length - 3);
                if (File.Exists(id + ".rv"))
                {
                    // The companion .rv file follows the rename and the manifest is refreshed for
                    // it.
                    System.IO.File.Move(id + ".rv", newPath + ".rv");
                    Kernel.Security.FR3.ManifestHelper.RefreshManifestAfterFileRename(id + ".rv", newPath + ".rv", null);
                }
            }

            // Each collected manager is locked while it is saved and then reloaded from TagsPath
            // plus its name and ".tg".
            using (Dictionary<string, Kernel.Tag.TagManager>.Enumerator tagsRenamingEnum = dcTags.GetEnumerator())
            {
                while (tagsRenamingEnum.MoveNext())
                {
                    KeyValuePair<string, Kernel.Tag.TagManager> tagsRenamingTmp = tagsRenamingEnum.Current;
                    lock (tagsRenamingTmp.Value)
                    {
                        tagsRenamingTmp.Value.Save();
                        Kernel.Tag.TagManager.ReloadPersistent(Kernel.Helpers.Paths.TagsPath + tagsRenamingTmp.Value.Name + ".tg", false, (string)null);
                    }
                }
            }

            if (nodeRenamedCallback != null)
                nodeRenamedCallback(node, newName);

            // Tag and data type documents are never moved on disk here, and nothing is moved when
            // the old file is absent.
            if (node.editor.Name != StringTable.DataTypes_Name &&
                node.editor.Name != StringTable.Tags_Name &&
                File.Exists(Path))
            {
                try
                {
                    // The file moves first to newPath without an extension and then to the full
                    // name; the deletes target paths each move has already vacated, and
                    // File.Delete does not throw on a missing file.
                    string newFullPath = newPath + "." + node.Editor.Extention;
                    File.Move(Path, newPath);
                    File.Delete(Path);
                    File.Move(newPath, newFullPath);
                    File.Delete(newPath);
                    Kernel.Security.FR3.ManifestHelper.RefreshManifestAfterFileRename(Path, newFullPath, null);
                }
                catch (IOException ie)
                {
                    // The IO error is shown only when not retrying; exceptions other than
                    // IOException propagate to the caller.
                    if (!isRetrying)
                    {
                        CustomMessageBox.Show(StringTable.RenameNode + "\n" + ie.Message);
                    }
                }
            }

            // The cache is renamed with whatever old and new names the branches above produced,
            // including the driver adjustment.
            if (node.editor is Graphics.GEditor)
                Graphics.Helpers.CacheWindowsHelper.RenameGraphicCache(oldUDTName, newUDTName);
        }
    }
}
