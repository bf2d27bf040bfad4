/*
 * Runs the tree view's context-menu commands: exporting a node as an archive, expanding and
 * collapsing subtrees, creating rule-based-system rule sets, rules and flowcharts, setting a
 * document's engineering password, adding and opening driver devices, and importing PLCopen XML
 * data types. Each routed command is a pair of handlers: a CanExecute handler that tests the
 * selected node and an Executed handler that acts on it. All of them read the shared SelectedNode,
 * and most hand the real work to the node's editor or to the _container main window. Created files
 * are then opened through _container.OpenView, and a new device also gets a tree node inserted
 * under the driver branch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        #region Export UserObject
        /// <summary>
        /// Packs the selected file or folder into a zip archive, adding any image files a graphic
        /// document refers to, and saves it under the chosen name with the export extension. Any
        /// exception is logged and the command quietly ends.
        /// </summary>
        private void ExportUserObject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (SelectedNode == null) return;
                // The node must still exist on disk, either as a file or as a folder.
                if (!File.Exists(SelectedNode.Path) && !Directory.Exists(SelectedNode.Path))
                    return;

                System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog()
                {
                    InitialDirectory = Path.GetDirectoryName(SelectedNode.Path),
                    DefaultExt = ConfigSuite.Internationalization.StringTable.ExportUserObjects_DocumentExtension,
                    Filter = string.Format("Exported Templates (*.{0})|*.{0}", ConfigSuite.Internationalization.StringTable.ExportUserObjects_DocumentExtension)
                };

                // The Windows Forms DialogResult enum is compared by its name, so only an "OK"
                // close goes on to export.
                string r = fileDialog.ShowDialog().ToString();

                // A name typed without the export extension is ignored, because the zip name below
                // is built by cutting that extension off.
                if (r == "OK" && fileDialog.FileName.EndsWith(ConfigSuite.Internationalization.StringTable.ExportUserObjects_DocumentExtension))
                {
                    string zipPath = string.Empty;
                    // The chosen name loses its extension and gets "zip" instead, so a file "T.x"
                    // with extension "x" is first written as "T.zip" and renamed at the end. The
                    // dot stays in place because only the extension text is cut.
                    zipPath = fileDialog.FileName.Substring(0, fileDialog.FileName.Length - ConfigSuite.Internationalization.StringTable.ExportUserObjects_DocumentExtension.Length) + "zip";

                    string[] fileArr = Directory.GetFiles(fileDialog.InitialDirectory);

                    // Zip the document/file and rename extension
                    if (File.Exists(zipPath))
                        File.Delete(zipPath);

                    // Zip specific file
                    using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                    {
                        // Same file
                        if (Directory.Exists(SelectedNode.Path))
                        {
                            // Every file under the folder is stored under a path starting at the
                            // folder's own name: with root "C:\P\Lib", the file "C:\P\Lib\sub\a.g"
                            // becomes the entry "Lib\sub\a.g". The trailing backslash is trimmed
                            // first so that root.Length + 1 skips exactly one separator.
                            string root = SelectedNode.Path.TrimEnd('\\');
                            foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                                zip.CreateEntryFromFile(f, Path.Combine(Path.GetFileName(root), f.Substring(root.Length + 1)));
                        }
                        else
                            zip.CreateEntryFromFile(SelectedNode.Path, Path.GetFileName(SelectedNode.Path));
                        // The document is opened only to list the images it refers to. Only a
                        // single file is tried as a graphic document; for a folder this step is
                        // skipped.
                        Graphics.GDocument bb = new Graphics.GDocument(false);

                        // Zip graphic image files
                        if (File.Exists(SelectedNode.Path) && bb.Open(SelectedNode.Path) is Graphics.GDocument document && document != null)
                        {
                            foreach (var graphicObj in document.Items)
                            {
                                // A bitmap has either a fixed source file or a list of dynamic
                                // images, and IsDynamic decides which list is packed.
                                if (graphicObj is Graphics.Objects.GBitmap imageObject)

                                {
                                    // A static image is stored under its SourceFile name, so that
                                    // entry follows the document's own reference and not the disk
                                    // path.
                                    if (imageObject.Source != null && imageObject.Source.SrcFile != null && !imageObject.Source.IsDynamic.Value)
                                    {
                                        if (File.Exists(imageObject.Source.SrcFile.Path))
                                            zip.CreateEntryFromFile(imageObject.Source.SrcFile.Path, imageObject.Source.SrcFile.SourceFile);
                                    }
                                    else if (imageObject.Source != null && imageObject.Source.DynamicSource != null && imageObject.Source.IsDynamic.Value && imageObject.Source.DynamicSource.DynamicImage.Count > 0)
                                    {
                                        foreach (var image in imageObject.Source.DynamicSource.DynamicImage)
                                        {
                                            // Dynamic image names are relative to the shared
                                            // images folder and are joined to it by plain string
                                            // concatenation. Names that are empty or whose files
                                            // are missing are skipped.
                                            if (!string.IsNullOrEmpty(image.Image) && File.Exists(Kernel.Helpers.Paths.ImagesPath + image.Image))
                                                zip.CreateEntryFromFile(Kernel.Helpers.Paths.ImagesPath + image.Image, image.Image);
                                        }
                                    }
                                }
                                else
                                {
                                    // Other object types are checked through their browsable
                                    // property named "Brushes". An image brush there can point to
                                    // a picture file that also has to travel with the export.
                                    foreach (var item in TypeDescriptor.GetProperties(graphicObj.GetType(), new Attribute[] { new BrowsableAttribute(true) }).Cast<PropertyDescriptor>().Where(f => f.Name == @"Brushes"))
                                    {
                                        var getBrushProp = item.GetValue(graphicObj) as Graphics.Objects.Properties.GBrushes;
                                        if (getBrushProp != null)
                                        {
                                            foreach (var gbrush in getBrushProp.Brushes)
                                            {
                                                var gpropBrush = gbrush.Value;
                                                // A dynamic brush may hold several colours, each
                                                // with its own picture. A static brush has only its
                                                // selected brush and one picture path. In both cases
                                                // only image brushes with an existing file are
                                                // added, stored by file name alone.
                                                if (gpropBrush.IsDynamic)
                                                {
                                                    foreach (var dyn in gpropBrush.DynamicColors)
                                                    {
                                                        if (dyn.Color is ImageBrush && File.Exists(dyn.PathPicture))
                                                        {
                                                            zip.CreateEntryFromFile(dyn.PathPicture, Path.GetFileName(dyn.PathPicture));
                                                        }
                                                    }
                                                }
                                                else if (gpropBrush.SelectedBrush is ImageBrush && File.Exists(gpropBrush.PathPicture))
                                                {
                                                    zip.CreateEntryFromFile(gpropBrush.PathPicture, Path.GetFileName(gpropBrush.PathPicture));
                                                }
                                            }
                                        }

                                    }

                                }
                            }
                        }
                    }

                    // Rename
                    if (File.Exists(zipPath))
                    {
                        // Moving onto the chosen name needs any older file there removed first,
                        // because File.Move fails if the target already exists.
                        if (File.Exists(fileDialog.FileName))
                            File.Delete(fileDialog.FileName);

                        File.Move(zipPath, fileDialog.FileName);

                        WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Success_Message, ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Success_Title,
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                return;
            }
        }
        #endregion


        #region Exapnder/Collapse
        /// <summary>
        /// Enabled only for a selected node that has children and is currently collapsed.
        /// </summary>
        private void ExpanderAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && !SelectedNode.IsExpanded && SelectedNode.HasItems)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// CanExecute already requires children, so the recursive path is the usual one. The else
        /// branch only opens the node itself.
        /// </summary>
        private void ExpanderAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode.HasItems)
            {
                ExpandAll(SelectedNode);
            }
            else
            {
                SelectedNode.IsExpanded = true;
            }
        }

        /// <summary>
        /// The mirror of ExpanderAll_CanExecute: enabled only for a node that has children and is
        /// currently expanded.
        /// </summary>
        private void CollapseAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsExpanded && SelectedNode.HasItems)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Collapses the whole subtree when there are children, otherwise just the node.
        /// </summary>
        private void CollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode.HasItems)
            {
                CollapseAll(SelectedNode);
            }
            else
            {
                SelectedNode.IsExpanded = false;
            }
        }

        /// <summary>
        /// Recursively expands the node and every descendant, depth first. Each child is expanded
        /// before its own children are visited.
        /// </summary>
        public void ExpandAll(TreeViewItem _Node)
        {
            _Node.IsExpanded = true;
            foreach (TreeViewItem item in _Node.Items)
            {
                item.IsExpanded = true;

                if (item.HasItems)
                {
                    ExpandAll(item);
                }
            }
        }

        /// <summary>
        /// Recursively collapses the node and every descendant, so a node opened again later does
        /// not show deeper levels still expanded.
        /// </summary>
        public void CollapseAll(TreeViewItem _Node)
        {
            _Node.IsExpanded = false;

            foreach (TreeViewItem item in _Node.Items)
            {
                item.IsExpanded = false;

                if (item.HasItems)
                {
                    CollapseAll(item);
                }
            }
        }
        #endregion // End Expander/Collapse


        #region RBS
        /// <summary>
        /// A single rule can be created in any rule-set node.
        /// </summary>
        private void CreateSingleRule_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsRbsRuleSets)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// False selects the plain rule path in CreateRule, which later also registers the rule in
        /// the rule set's flowchart.
        /// </summary>
        private void CreateSingleRule_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateRule(false);
        }

        /// <summary>
        /// Creates either a rule or a flowchart document in the selected rule-set folder. It
        /// proposes a free name, lets the user confirm it in the dialog, creates the document
        /// through the node's RBS editor and opens it. Nothing happens unless the node's editor is
        /// an RBSEditor and the node is a folder.
        /// </summary>
        private void CreateRule(bool isFlowchart)
        {
            if (SelectedNode == null)
                return;

            RuleBasedSystemEditor.RBSEditor editor = SelectedNode.Editor as RuleBasedSystemEditor.RBSEditor;
            if (editor != null)
            {
                string path = SelectedNode.Path;
                // The folder path is given a trailing backslash, which the name generator and the
                // dialog receive as-is.
                if (!path.EndsWith("\\"))
                    path += "\\";

                if (SelectedNode.IsFolder)
                {
                    string newDocName = editor.GetNextDocumentName(path, isFlowchart);
                    Suite.Dialogs.NewRbsFileDlg newFileDlg = new Suite.Dialogs.NewRbsFileDlg(Kernel.Helpers.RbsTypes.Rule, newDocName, path, isFlowchart);
                    newFileDlg.ShowDialog();

                    // Only a dialog closed with a true result creates anything; a cancelled or
                    // closed dialog leaves the folder unchanged.
                    if (newFileDlg.DialogResult.HasValue)
                    {
                        if (newFileDlg.DialogResult.Value)
                        {
                            newDocName = newFileDlg.DocName;
                            // The final file path is the folder, the confirmed name, a dot and the
                            // editor's extension.
                            path = Path.Combine(path, newDocName) + "." + editor.Extention;

                            // The flag picks the second argument passed to the editor (8 for a
                            // flowchart, 2 otherwise), together with the dialog's view mode and
                            // the data type of the node's rule set.
                            editor.CreateRbsDocument(path, 1, isFlowchart ? 8 : 2, newFileDlg.ModeView, isFlowchart, SelectedNode.RbsRulesetDataType);

                            _container.OpenView(path, editor);

                            // Only a plain rule is then added to the rule set's flowchart; a new
                            // flowchart document is not.
                            if(!isFlowchart)
                                RuleBasedSystemEditor.Helpers.RbsHelper.AddFlowchartRule(_container, editor, path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flowcharts can only be created in advanced rule-set nodes.
        /// </summary>
        private void CreateFlowchart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsRbsAdvancedRuleSet)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CreateFlowchart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateRule(true);
        }

        private void CreateAdvancedRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rule sets may only be created at the top of the rule-based system. The node path
            // plus a backslash must equal RuleBasedSystemPath exactly.
            if (SelectedNode != null && SelectedNode.IsRbsRuleSets && SelectedNode.Path + "\\" == Kernel.Helpers.Paths.RuleBasedSystemPath)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CreateAdvancedRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateRuleSet(true);
        }

        /// <summary>
        /// Same rule as CreateAdvancedRuleSets_CanExecute: only at the top rule-based-system
        /// folder.
        /// </summary>
        private void CreateRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsRbsRuleSets && SelectedNode.Path + "\\" == Kernel.Helpers.Paths.RuleBasedSystemPath)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CreateRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateRuleSet(false);
        }

        /// <summary>
        /// Creates a rule-set folder with its main .rbs document and, depending on the chosen data
        /// type, one companion document. The proposed name is the first numbered name not yet used
        /// by a child of the selected node.
        /// </summary>
        private void CreateRuleSet(bool isAdvancedRuleSet)
        {
            RuleBasedSystemEditor.RBSEditor editor = SelectedNode?.Editor as RuleBasedSystemEditor.RBSEditor;

            if (editor != null)
            {
                string newDocName = null;
                // Names are tried from 1 upward, so with "BasicRuleSet1" present and
                // "BasicRuleSet2" absent the dialog proposes "BasicRuleSet2".
                for (int i = 1; i < 100000; i++)
                {
                    string name = isAdvancedRuleSet ? "AdvancedRuleSet" : "BasicRuleSet";
                    if (i > 0)
                        newDocName = name + i.ToString();
                    else
                        newDocName = name;

                    StudioTreeNode node = SelectedNode.FindChildByName(newDocName, true, false);
                    if (node == null)
                        break;
                }

                string path = SelectedNode.Path;
                if (!path.EndsWith("\\"))
                    path += "\\";

                Suite.Dialogs.NewRbsFileDlg newFileDlg = new Suite.Dialogs.NewRbsFileDlg(Kernel.Helpers.RbsTypes.RuleSet, newDocName, path, isAdvancedRuleSet);
                newFileDlg.ShowDialog();

                if (newFileDlg.DialogResult.HasValue)
                {
                    if (newFileDlg.DialogResult.Value)
                    {
                        // path now points to the new rule-set folder, and the documents below are
                        // created inside it.
                        path = Path.Combine(path, newFileDlg.DocName);

                        // The folder node is created first, with a folder type that matches the
                        // rule-set kind, so the documents created next have a folder to go into.
                        CreateNewFolder(newFileDlg.DocName, false, isAdvancedRuleSet ? Kernel.Helpers.FolderTypeEnum.AdvancedRuleSet : Kernel.Helpers.FolderTypeEnum.BasicRuleSet, isAdvancedRuleSet, newFileDlg.DataType);
                        // The main document has the same name as its folder, for example
                        // "BasicRuleSet2\BasicRuleSet2.rbs".
                        editor.CreateRbsDocument(Path.Combine(path, newFileDlg.DocName + ".rbs"), 0, 0, 1, isAdvancedRuleSet, newFileDlg.DataType);

                        // Data type 0 gets a "Fact.rbs" document. Other data types get an
                        // "Assertions.rbs" document only when the rule set is advanced, and a
                        // basic rule set of another data type gets no companion document.
                        if (newFileDlg.DataType == 0)
                        {
                            editor.CreateRbsDocument(Path.Combine(path, "Fact.rbs"), 2, 1, 1, isAdvancedRuleSet, 0);
                        }
                        else
                        {
                            if (isAdvancedRuleSet)
                            {
                                editor.CreateRbsDocument(Path.Combine(path, "Assertions.rbs"), 3, 7, 1, isAdvancedRuleSet, 1);
                            }
                        }

                    }
                }
            }
        }

        private void OpenRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Opening applies to rule-set nodes but not to advanced rule sets.
            e.CanExecute = SelectedNode != null && SelectedNode.IsRbsRuleSets && !SelectedNode.IsRbsAdvancedRuleSet;
        }

        private void OpenRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The tree view is taken from the command sender, not from this instance, and the
            // command does nothing if the sender is not a StudioTreeView.
            StudioTreeView objStudioTreeView = sender as StudioTreeView;
            if (objStudioTreeView != null)
            {
                StudioTreeNode objSelectedNode = objStudioTreeView.SelectedNode;
                if (objSelectedNode != null)
                {
                    // The file opened is the node's main document, folder path plus node name,
                    // matching the "<folder>\<name>" layout used by CreateRuleSet.
                    OpenRuleSets_Click(Path.Combine(objSelectedNode.Path, objSelectedNode.NodeName));
                }
            }
        }

        private void RenameRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Renaming is allowed on rule-set nodes other than the top rule-based-system folder.
            e.CanExecute = SelectedNode != null && SelectedNode.IsRbsRuleSets && SelectedNode.Path + "\\" != Kernel.Helpers.Paths.RuleBasedSystemPath;
        }

        private void RenameRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Rename_Click(sender, e);
        }

        /// <summary>
        /// Rejects, in order: no node, a system template, the node named "SystemTags", an editor
        /// that is not an AbstractEditor, and an editor that cannot create documents.
        /// </summary>
        private bool CanBePasswordProtected(StudioTreeNode node)
        {
            if (node == null)
                return false;

            if (node.IsSystemTemplate)
                return false;

            if (node.NodeName == "SystemTags")
                return false;

            if (!(node.Editor is Editors.AbstractEditor))
                return false;

            if (!node.Editor.CanCreateDocument)
                return false;

            return true;
        }

        /// <summary>
        /// Enables either the protect command or its opposite depending on whether the document
        /// already has its own password. If the node fails the checks or has no document,
        /// e.CanExecute stays unset and the command stays disabled.
        /// </summary>
        private void ProtectWithPassword_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!CanBePasswordProtected(SelectedNode))
                return;

            Editors.IDocument doc = SelectedNode.OpenDocument(true);

            if (doc == null)
                return;

            // Tag and event documents keep the password on their manager or event list rather than
            // on the document, so each type is read from where it is stored.
            string engPassword;
            if (doc is TagsEditor.TDocument)
            {
                TagsEditor.TDocument document = doc as TagsEditor.TDocument;

                engPassword = document.Manager.EngineeringPassword;                
            }
            else if (doc is EventsEditor.EventsDocument)
            {
                EventsEditor.EventsDocument document = doc as EventsEditor.EventsDocument;

                engPassword = document.eventsList.EngineeringPassword;               
            }

            else
            {
                engPassword = doc.EngineeringPassword;
            }

            string encryptedMaster = ConfigSuite.Security.PermissionConfig._crypt.Encrypt("MASTER_PASSWORD_PLACEHOLDER");


            var cmdSender = e.Command as RoutedUICommand;
            bool valCommand = cmdSender != null && cmdSender.Name == "ProtectWithPassword";

            // A document counts as protected only when its password is set and differs from both
            // the encrypted fixed value and the project's engineering access password.
            bool returnVal = (!string.IsNullOrEmpty(engPassword) && engPassword != encryptedMaster && engPassword != ConfigSuite.ProjectSettings.ProjectSettingsHandler.EngineeringAccessPassword);

            // The XOR makes the two commands mutually exclusive. "ProtectWithPassword" is enabled
            // only when the document is not yet protected; any other command sharing this handler
            // is enabled only when it is protected.
            e.CanExecute = returnVal ^ valCommand;
        }

        /// <summary>
        /// Toggles the selected document's own engineering password. A protected document gets the
        /// project's access password back; an unprotected one gets a new password hash that the
        /// user enters.
        /// </summary>
        private void ProtectWithPassword_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Editors.IDocument docTag = null;

            // Check if editor is already opened. If so pass its document to the SetDocumentPassword method
            Suite.Main main;
            // An already opened view's document is used in preference to a fresh load, so the
            // change applies to the instance the editor is showing.
            if (Application.Current != null)
            {
                main = Application.Current.MainWindow as Suite.Main;
                if (main != null)
                {
                    Editors.IView isOpen = main.IsViewOpened(SelectedNode.Path);
                    if (isOpen != null)
                        docTag = isOpen.Document;                                                    
                }
            }

            if (docTag == null)
                docTag = SelectedNode.OpenDocument(false);

            if (docTag == null)
                return;

            // The project settings hash must validate before any password change. If it does not,
            // the user is told and the error is logged with the project file.
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ValidateHashCode())
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg, ConfigSuite.Internationalization.StringTable.Error_HashDoesntMatch_DlgTitle, MessageBoxButton.OK);
                Kernel.Messages.MessageData objErrorLog = new Kernel.Messages.MessageData(ConfigSuite.Internationalization.StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg, Kernel.Helpers.Paths.ProjectFile + ".prj");
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, objErrorLog);
                return;
            }

            //Check if the docTag is dirty before protected with password
            if (docTag.IsDirty)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.ProtectWithPassword_DocumentDirty);
                return;
            }

            // Read the engineering password of the document
            string engPassword;
            if (docTag is TagsEditor.TDocument)
            {
                TagsEditor.TDocument document = docTag as TagsEditor.TDocument;
                engPassword = document.Manager.EngineeringPassword;
            }
            else if (docTag is EventsEditor.EventsDocument)
            {
                EventsEditor.EventsDocument document = docTag as EventsEditor.EventsDocument;
                engPassword = document.eventsList.EngineeringPassword;
            }
            else
            {
                engPassword = docTag.EngineeringPassword;
            }

            string encryptedMaster = ConfigSuite.Security.PermissionConfig._crypt.Encrypt("MASTER_PASSWORD_PLACEHOLDER");

            bool hasPassword = (!string.IsNullOrEmpty(engPassword) && engPassword != encryptedMaster && engPassword != ConfigSuite.ProjectSettings.ProjectSettingsHandler.EngineeringAccessPassword);

            string encryptedPassword = string.Empty;

            // Removing protection means putting back the project's engineering access password
            // rather than clearing the field.
            if (hasPassword)
            {
                encryptedPassword = ConfigSuite.ProjectSettings.ProjectSettingsHandler.EngineeringAccessPassword;
            }
            else
            {
                using (Suite.Dialogs.AccessEngineeringConfigDlg accesDlg = new Suite.Dialogs.AccessEngineeringConfigDlg(true))
                {
                    accesDlg.Owner = Application.Current.MainWindow;
                    accesDlg.ShowDialog();

                    // A dialog closed without a true result ends the command, so no password is
                    // written.
                    if (!accesDlg.DialogResult.GetValueOrDefault())
                        return;

                    encryptedPassword = accesDlg.GetPasswordHash();
                }
            }

            SetDocumentPassword(docTag, encryptedPassword, hasPassword);
        }

        /// <summary>
        /// Writes the encrypted password into the place where each document type stores it,
        /// refreshes the document's stored hash with UpdateEPHC and saves at once. Nothing is
        /// written unless the main window's ValidateEngineeringPassword accepts the document.
        /// </summary>
        public void SetDocumentPassword(Editors.IDocument document, string encryptedPassword, bool hasPassword)
        {
            if (!((Suite.Main)_container).ValidateEngineeringPassword(document, hasPassword))
                return;

            if (document is TagsEditor.TDocument)
            {

                TagsEditor.TDocument document2 = document as TagsEditor.TDocument;
                Kernel.Tag.TagManager manager = document2.Manager;

                if (manager == null)
                    return;

                manager.EngineeringPassword = encryptedPassword;
                manager.UpdateEPHC();

                // Tag documents are saved through a view's "Save" menu command. A view is created
                // when none is open for that path.
                Editors.IView view = ((Suite.Main)_container).dockManager.isOpened(document.Path);

                if (view == null)
                {
                    view = document.Editor.CreateView(document.Path);
                }

                view.MenuCommand(@"Save");
            }
            else if (document is EventsEditor.EventsDocument)
            {
                EventsEditor.EventsDocument document2 = document as EventsEditor.EventsDocument;

                document2.eventsList.EngineeringPassword = encryptedPassword;
                document2.eventsList.UpdateEPHC();

                document2.Save();
            }
            else if (document is Graphics.GDocument)
            {
                Graphics.GDocument document2 = document as Graphics.GDocument;
                document2.EngineeringPassword = encryptedPassword;
                document2.UpdateEPHC();
                // A graphic document loads all of its containers before saving.
                document2.LoadAllContainers(false);
                document2.Save();
            }
            else
            {
                document.EngineeringPassword = encryptedPassword; 
                document.UpdateEPHC();
                document.Save();
            }

            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Information, string.Format(ConfigSuite.Internationalization.StringTable.ProtectWithPassword_Success, document.Name));
        }

        /// <summary>
        /// Both rename and delete checks go to the same RBS helper. Delete passes a null new name.
        /// </summary>
        public bool CanRenameRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string oldPath, string newName)
        {
            return RuleBasedSystemEditor.Helpers.RbsHelper.CanChangeRuleNode(_container, rbsEditor, oldPath, newName);
        }

        private bool CanDeleteRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string path)
        {
            return RuleBasedSystemEditor.Helpers.RbsHelper.CanChangeRuleNode(_container, rbsEditor, path, null);
        }

        #endregion   // END RBS


        #region Add Device 
        /// <summary>
        /// Event for new device for specific editor.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void NewDevice_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute always returns true, so NewDevice itself decides whether anything
            // happens.
            NewDevice();
        }

        /// <summary>
        /// Event for new device for specific editor
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void NewDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Create new device.
        /// Device will be created in node and as folder in directory.
        /// </summary>
        private void NewDevice()
        {
            if ((SelectedNode?.Editor is DriverEditor.DriverEditor) ||
                (SelectedNode?.Editor is DatabaseEditor.DBEditor) ||
                 (SelectedNode?.Editor is OPCDAClientEditor.OPCDAEditor) ||
                    (SelectedNode?.Editor is OPCUAClientEditor.OPCUAEditor))
            {
                // The suggested device name is built from the localized "Device" text with an
                // undefined folder type.
                string title = GetFolderName(ConfigSuite.Internationalization.StringTable.StudioTreeView_Device, Kernel.Helpers.FolderTypeEnum.Undefined);

                string path = SelectedNode.Path;
                if (!path.EndsWith("\\"))
                    path += "\\";


                WPFHelpers.Dialogs.NewFileDlg dlg = new WPFHelpers.Dialogs.NewFileDlg(title, path);
                dlg.ShowDialog();

                if (dlg.DialogResult.HasValue)
                {
                    if (dlg.DialogResult.Value)
                    {
                        // After the folder is created, the document path below is built from
                        // whichever node is selected at that moment, as "<node path>\<node
                        // name>.chnl".
                        CreateNewFolder(dlg.NewDocName, false, Kernel.Helpers.FolderTypeEnum.Device, false, 0);

                        string documentPath = Path.Combine(SelectedNode.Path, SelectedNode.NodeName + ".chnl");
                        // The editor comes from the node's GetDriverEditor rather than from
                        // SelectedNode.Editor, and it creates the channel document.
                        Editors.IEditor editor = SelectedNode.GetDriverEditor(_container);
                        editor.CreateDeviceDocument(documentPath, null);

                        Editors.IView view = _container?.OpenView(documentPath, editor);

                        if (view != null)
                        {
                            // Only driver documents are force-saved. Views holding other document
                            // types are left as opened.
                            DriverEditor.DriverDocument driverDocument = view.Document as DriverEditor.DriverDocument;
                            if(driverDocument != null)
                                driverDocument.SaveForced();
                        }
                            
                    }
                }
            }
        }

        #endregion


        #region Open Device
        /// <summary>
        /// Event Open Device
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OpenDevice_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenDevice();
        }

        /// <summary>
        /// Event Open Device
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OpenDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only on nodes marked as driver devices.
            e.CanExecute = SelectedNode != null && SelectedNode.IsDriverDevice;
        }

        /// <summary>
        /// Open device; if it is already opened it will be activated
        /// </summary>
        private void OpenDevice()
        {
            if (SelectedNode == null)
                return;

            Suite.Main mainForm = _container as Suite.Main;

            if (mainForm != null)
            {
                if (SelectedNode != null)
                {
                    string path = Path.Combine(SelectedNode.Path, SelectedNode.NodeName + ".chnl");

                    if (File.Exists(path))
                    {
                        Editors.IView editor = mainForm.dockManager?.isOpened(path);

                        if (editor == null)
                        {
                            _container.OpenView(path, SelectedNode.GetDriverEditor(_container));
                        }
                        else
                        {
                            mainForm.Activate(editor);
                        }
                    }
                }
            }
        }
        #endregion


        #region Event
        /// <summary>
        /// Reaction after driver new document was created
        /// </summary>
        /// <param name="newDocPath">new document path</param>
        /// <param name="parentPath">new parent path</param>
        private void DriverDocument_CreateChannellEvent(string newDocPath, string parentPath)
        {
            if (string.IsNullOrEmpty(newDocPath) || string.IsNullOrEmpty(parentPath))
                return;

            // The node is named after the document file without its extension.
            string newDockName = Path.GetFileNameWithoutExtension(newDocPath);

            DriverEditor.DriverEditor editor = new DriverEditor.DriverEditor();
            StudioTreeNode child = new StudioTreeNode(newDockName, editor, false);

            child.Icon = WPFHelpers.Res.LoadBmpPackedImage(@"/images/server.png", @"Suite");
            child.IsDriverDevice = true;
            child.SortItems();

            StudioTreeNode parent = null;
            StudioTreeNode test = _root.Items[driveNodePosition] as StudioTreeNode;
            if (test != null)
            {
                foreach (var item in test.Items)
                {
                    StudioTreeNode node = item as StudioTreeNode;
                    if (node != null && node.Path == parentPath)
                    {
                        parent = node;
                        break;
                    }
                }
            }

            if (parent == null)
                return;

            // The parent is re-sorted after the insert, and then the child is initialised,
            // expanded into view and selected.
            parent.Items.Add(child);
            parent.SortItems();

            child.Init();

            parent.IsExpanded = true;
            child.IsSelected = true;
        }
        #endregion


        #region DataType Import

        /// <summary>
        /// Imports data types from a PLCopen XML file. Every open tag window with unsaved changes
        /// must be saved first, after the user agrees, because the import can rewrite tag
        /// documents.
        /// </summary>
        private void DataType_Import_Click(object sender, RoutedEventArgs e)
        {
            Suite.Main main;
            if (System.Windows.Application.Current.MainWindow != null)
            {
                main = System.Windows.Application.Current.MainWindow as Suite.Main;
                if (main != null)
                {
                    List<TagsEditor.DockableWindow.TDock> list = main.GetOpenedTDocks();
                    // If any open tag document is dirty, answering No cancels the whole import;
                    // Yes saves all open tag documents, dirty or not.
                    if (list.Any(f => f.TViewGrid.Document.IsDirty))
                    {
                        if (WPFHelpers.Dialogs.CustomMessageBox.Show(System.Windows.Window.GetWindow(this), ConfigSuite.Internationalization.StringTable.TView_ImportDataTypeXml_Confirm_Text, ConfigSuite.Internationalization.StringTable.TView_Import_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            list.ForEach(x => x.TViewGrid.Document.Save());
                        }
                        else
                        {
                            return;
                        }
                    }
                    System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                    {
                        Filter = @"PLCopen XML|*.xml",
                        InitialDirectory = Kernel.Helpers.Paths.ProjectPath
                    };
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    // The importer returns the documents it changed, and each open tag window gets
                    // that list so it can end its group monitoring of those documents.
                    var modifiedDocuments = TagsEditor.XmlPlcOpenImporter.ImportDataTypes(openFileDialog.FileName);
                    list.ForEach(x => x.TViewGrid.ExitGroupMonitoring(modifiedDocuments));
                }
            }
        }
        #endregion

    }
}
