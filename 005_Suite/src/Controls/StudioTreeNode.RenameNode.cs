/*
 * Renames a project-tree node and carries the new name through to disk, the project manifest, open
 * editor views and generated DLLs. The one method first turns away an unchanged name or a rename
 * that is already under way. It then checks the new name against per-document rules, reserved
 * words, length, invalid characters and tag type names, and on any failure puts the old name back
 * in the inline text box and logs the reason. Past the checks it takes one of three routes: a
 * closed folder node moves its directory and related files, a node with no editor relocates the
 * whole project through a temporary folder, and any other node moves its document file and
 * rebuilds its DLL. The _renaming flag blocks re-entry and is cleared on each return after it has
 * been set.
 */
using AlarmsEditor;
using AlarmsEditor.Util;
using AvalonDock;
using ConfigSuite.Internationalization;
using DatabaseEditor;
using DriverEditor;
using Editors;
using EventsEditor;
using FunctionLibrary;
using Graphics;
using Graphics.Helpers;
using HistoryEditor;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security.FR3;
using Kernel.Tag;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using OPCUAClientEditor;
using RecipeEditor;
using ReportEditor;
using RuleBasedSystemEditor;
using ScriptEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TagsEditor;
using TagsEditor.DockableWindow;
using TagsGroupEditor;
using TunnelingEditor;
using VXLEditor;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using MockHelper = WPFHelpers.MockHelper;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Runs the steps in a fixed order: validation first, then file-system changes inside one
        /// try block, then updates to the tree, the editor and open views. _nodeName still holds
        /// the old name during all disk work, and every path built from Path refers to the old
        /// location until RenameDocument or RenameFolder runs. Most failures repeat the same
        /// restore sequence: set InvalidName, log a message, tell the text box to keep the old
        /// name, and raise the name properties.
        /// </summary>
        private void RenameNode(string newName)
        {
            // This is worked out before _nodeName can change, because it decides near the end of
            // the method whether the name properties are raised again.
            bool nameChanged = newName != _nodeName;
            // With an unchanged name, or with a nested call while another rename is still running,
            // the text box is only refreshed to show the current name. _renaming is left as it
            // was, so an outer rename keeps its guard.
            if (!nameChanged || _renaming)
            {
                IsRenaming = true;
                SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                RaiseNamePropertiesChanged();
                IsRenaming = false;
                return;
            }

            // OldName keeps the name from before the rename. The duplicate check reads it, and the
            // project-rename paths restore it when the user cancels or relocation fails.
            _renaming = true;
            OldName = _nodeName;
            List<string> files = new List<string>();
            // Clears leftover state from an earlier attempt. SameName is set again only if the
            // duplicate check finds a name that differs from the new one only by case.
            activeNode = null;
            SameName = false;

            // Graphics and template documents must pass NamingHelper.CanUseDocumentName. When they
            // fail, the rename stops before any reserved-word or file check and the node is marked
            // invalid.
            if ((Path.EndsWith(".gra") || Path.EndsWith(".tplt")) && !NamingHelper.CanUseDocumentName(Path, newName))
            {
                InvalidName = true;
                Logger.Log(MessageSeverity.Error, StringTable.Rename_Error_RTRunning);
                IsRenaming = true;
                SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                RaiseNamePropertiesChanged();
                IsRenaming = false;
                _renaming = false;
                return;
            }

            // Function library and script documents can't take the name of a document that already
            // exists. The message box is skipped while isRetrying is set, and unlike the other
            // failures this path leaves InvalidName untouched.
            if ((Path.EndsWith(".flb") || Path.EndsWith(".script")) && ExistDocument(newName))
            {
                if (!isRetrying)
                {
                    MockHelper.Mock.notification.Show(string.Format(StringTable.Invalid_DocumentName_Text, Paths.GetNameFromPath(newName)),
                        StringTable.Invalid_DocumentName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                IsRenaming = true;
                SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                RaiseNamePropertiesChanged();
                IsRenaming = false;
                _renaming = false;
                return;
            }

            // Main is found from the DataContext or, failing that, the application's main window.
            // It can stay null, so every later use of main is guarded and falls back to doing
            // nothing or to an empty list.
            Main main = null;
            if (DataContext is Main)
                main = (Main)DataContext;
            else if (Application.Current != null && Application.Current.MainWindow is Main)
                main = (Main)Application.Current.MainWindow;

            // For script, graphics and event documents the reserved-word list comes from the
            // document itself. The code uses the already opened view's document, or else loads the
            // document with OpenDocument(false).
            ReservedWords reservedWords = new ReservedWords();
            bool validNumber;
            if (editor is SEditor || editor is GEditor || editor is Events_Editor)
            {
                Editors.IDocument openedDocument;
                Editors.IView view = null;
                if (main != null)
                    view = main.IsViewOpened(Path);

                if (view != null)
                {
                    openedDocument = view.Document;
                }
                else
                {
                    // A document loaded here and not taken from an open view gets main's
                    // reserved-words handler registered on it, so the list can be updated later.
                    openedDocument = OpenDocument(false);
                    if (openedDocument != null && main != null)
                        openedDocument.RegisterOnUpdateReservedWords(new Editors.UpdateReservedWordsEnvetHandler(main.Document_UpdateReservedWordsEnvet));
                }

                if (openedDocument != null)
                {
                    Dictionary<ReservedWordsErrors, List<string>> reservedList = openedDocument.UpdateReservedWords();
                    if (reservedList != null)
                        reservedWords.UpdateReservedWords(reservedList);
                }

                // A closed node is checked with IsValid(newName, false) and skips the digit check,
                // so validNumber is forced to true. An open node uses IsValid(newName, true) and
                // also calls ValidNumber.
                if (isClosed)
                {
                    reservedWords.IsValid(newName, false);
                    validNumber = true;
                }
                else
                {
                    reservedWords.IsValid(newName, true);
                    validNumber = reservedWords.ValidNumber(newName);
                }
            }
            else if (editor != null && !isClosed)
            {
                reservedWords.IsValid(newName, false);
                validNumber = reservedWords.ValidNumber(newName);
            }
            else
            {
                // Closed nodes of other editors and nodes without an editor skip the digit check
                // altogether.
                reservedWords.IsValid(newName, false);
                validNumber = true;
            }

            // The checks run in order and the first one that fails sets the message. The order is
            // empty or whitespace, then more than 128 characters, then invalid folder characters,
            // then a leading digit, then the reserved-word category. For example, a 129-character
            // name gets the size message even if it also holds invalid characters, and a name of
            // exactly 128 characters passes on to the character check.
            string message = "";
            if (string.IsNullOrWhiteSpace(newName))
            {
                message = StringTable.StringValidationRules_EmptyorNullString;
            }
            else if (newName.Length > 128)
            {
                message = string.Format(StringTable.ExpressionSizeInvalid, "128");
            }
            else if (newName.IndexOfAny(_invalidFolderChars) > -1)
            {
                message = string.Format(StringTable.StudioTreeNode_NodeName_InvalidChar, newName);
            }
            else if (!validNumber)
            {
                message = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
            }
            else
            {
                // reservedWords.Error was filled in by the IsValid call above. Each category picks
                // its own localized text, and the service, graphic and trigger categories share
                // one format string with a different noun.
                switch (reservedWords.Error)
                {
                    case ReservedWordsErrors.StartWithNumber:
                        message = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                        break;
                    case ReservedWordsErrors.ReservedFileName:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, newName);
                        break;
                    case ReservedWordsErrors.ObjectName:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, newName);
                        break;
                    case ReservedWordsErrors.ServiceName:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_ServiceName);
                        break;
                    case ReservedWordsErrors.GraphicName:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_GraphicName);
                        break;
                    case ReservedWordsErrors.TriggerName:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newName, StringTable.SaveFile_InvalidKeyWord_TriggerName);
                        break;
                    case ReservedWordsErrors.UsedByCompiler:
                        message = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                        break;
                    case ReservedWordsErrors.KeyWord:
                    case ReservedWordsErrors.ReservedWord:
                        message = string.Format(StringTable.SaveFile_InvalidKeyWord, newName);
                        break;
                    default:
                        // CanRenameTarget is consulted only when no reserved-word category
                        // matched, so its veto never overrides a more specific message.
                        if (!CanRenameTarget(Path, newName))
                            message = StringTable.Rbs_Rule_Delete_IsDirty;
                        break;
                }
            }

            // Any non-empty message aborts here, before anything on disk is touched.
            if (!string.IsNullOrEmpty(message))
            {
                InvalidName = true;
                Logger.Log(MessageSeverity.Error, message);
                IsRenaming = true;
                SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                RaiseNamePropertiesChanged();
                IsRenaming = false;
                _renaming = false;
                return;
            }

            // Validation passed, so the text box is allowed to keep the typed name. Later failures
            // switch it back to keeping the old name.
            SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), false);
            // Collects the open tag docks that IsOtherEditorInPath selects. Without a Main window
            // the list is empty, and both the dirty check below and the later closing of docks are
            // skipped.
            List<TDock> otherDocks = main != null ? main.GetOpenedTDocks().Where(IsOtherEditorInPath).ToList() : new List<TDock>();

            // A tags folder can't be renamed while any such dock has unsaved edits. The first
            // dirty dock stops the rename, and its TagManager name appears in the logged error.
            if (Editor is TEditor && IsFolder && otherDocks.Count > 0)
            {
                foreach (TDock dock in otherDocks)
                {
                    if (dock.Document.IsDirty)
                    {
                        TagManager manager = ((TDocument)dock.Document).Manager;
                        Logger.Log(MessageSeverity.Error, string.Format(StringTable.TagsGrid_TagsModifiedError, manager.Name));
                        IsRenaming = true;
                        SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                        RaiseNamePropertiesChanged();
                        IsRenaming = false;
                        _renaming = false;
                        return;
                    }
                }
            }

            // A tag document or folder name may not match a built-in tag type. Enum.IsDefined is
            // case-sensitive, so the name first goes through ToUpperFirst. The Struct comparison
            // upper-cases both sides, so "struct" and "sTrUcT" are both rejected.
            if (Editor is TEditor)
            {
                // This fresh TEditor is only used to compare extensions, which decides the last
                // flag of the TagEditorReference attached to the error.
                TEditor tagsEditor = new TEditor(true);
                string typeName = WPFHelper.ToUpperFirst(newName);
                if (Enum.IsDefined(typeof(EnumTagType), typeName) || typeName.ToUpper().Equals(RowStructType.Struct.ToString().ToUpper()))
                {
                    InvalidName = true;
                    Logger.Log(MessageSeverity.Error, new MessageData(string.Format(StringTable.TDocument_NameError_PredefinedType, typeName), "",
                        new TagEditorReference(Name, "", Editor.Extention == tagsEditor.Extention)));
                    IsRenaming = true;
                    SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                    RaiseNamePropertiesChanged();
                    IsRenaming = false;
                    _renaming = false;
                    return;
                }

                // For a closed tags folder the file list is taken before the directory moves, and
                // it is later handed to editor.RenameFolder. On every other path the list stays
                // empty.
                if (isClosed)
                    files = ListFilesRecursive(Path);
            }
            else if (Editor is GEditor && ((GEditor)editor).IsUserObject)
            {
                // Renaming a user object needs the checkOpenGraphicsBeforeRename callback to exist
                // and return true. A missing callback cancels the rename the same way a false
                // result does.
                if (checkOpenGraphicsBeforeRename == null || !checkOpenGraphicsBeforeRename.Invoke())
                {
                    IsRenaming = true;
                    SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                    RaiseNamePropertiesChanged();
                    IsRenaming = false;
                    _renaming = false;
                    return;
                }

                // update the references of the templates that use this user object
                string templateFolder = System.IO.Path.GetDirectoryName(Path).Replace(Paths.ProjectPath + "Templates", "");
                // Reduces the user object's folder to a path relative to the Templates folder with
                // a trailing backslash, or to nothing at the root. For example, if ProjectPath
                // ends in a backslash and Path is ProjectPath + "Templates\Pumps\Valve.gra", the
                // folder becomes "\Pumps", then "Pumps", then "Pumps\". The old object name is
                // then "Pumps\Valve".
                if (templateFolder.StartsWith("\\"))
                    templateFolder = templateFolder.Substring(1);
                if (!string.IsNullOrEmpty(templateFolder))
                    templateFolder += "\\";

                string oldUserObjectName = templateFolder + System.IO.Path.GetFileNameWithoutExtension(Path);
                // Every graphics document the GEditor can load gets its parent references moved
                // from the old qualified name to the new one. This happens before the file itself
                // is renamed.
                foreach (Editors.IDocument userObjectDocument in new GEditor().LoadAllDocuments())
                {
                    ((GDocument)userObjectDocument).UpdateUserObjectsParentsName(oldUserObjectName, templateFolder + newName);
                }
            }

            // folderPath and parentFolder hold the same value; parentFolder is later compared with
            // Path to spot the project node. tempPath is the fixed staging folder for case-only
            // folder renames and for project relocation.
            string folderPath = Paths.GetFolderFromPath(Path);
            string parentFolder = folderPath;
            string tempPath = "C:\\TempPath";
            string newPath = Paths.FormPath(folderPath, newName);

            // When the stored name equals the new one under CompareTo and the node is closed or
            // has no editor, there is nothing to move, so only the properties are refreshed.
            if (_nodeName.CompareTo(newName) == 0 && (isClosed || editor == null))
            {
                RaiseNamePropertiesChanged();
                _renaming = false;
                return;
            }

            // Any exception in the file work below reaches the catch at the end, which logs an
            // invalid-name error and returns. The project rename also has its own inner catch,
            // which moves the project back.
            try
            {
                if (isClosed)
                {
                    // A case-insensitive match means only the letter case changes, for example
                    // "pumps" to "Pumps". The manifest then gets one rename entry from the old
                    // path to the new one.
                    if (Path.ToUpper() == newPath.ToUpper())
                    {
                        if (new DirectoryInfo(Path).Exists)
                        {
                            // only the casing changes, so the folder goes through a temporary one
                            MergeDirectories(Path, tempPath);
                            // Second leg of the case-only move: it brings the contents from the
                            // staging folder to the correctly cased name.
                            MergeDirectories(tempPath, newPath);
                            ManifestHelper.RefreshManifestAfterFileRename(Path, newPath, null);
                        }
                        else
                        {
                            // When Path is not an existing directory, the merge goes straight to
                            // the new path without staging.
                            MergeDirectories(Path, newPath);
                            ManifestHelper.RefreshManifestAfterFileRename(Path, newPath, null);
                        }
                    }
                    else if (Directory.Exists(newPath))
                    {
                        InvalidName = true;
                        Logger.Log(MessageSeverity.Error, StringTable.Invalid_DocumentName);
                        IsRenaming = true;
                        SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                        RaiseNamePropertiesChanged();
                        IsRenaming = false;
                        _renaming = false;
                        return;
                    }
                    else
                    {
                        // The folder is moved first, so every related file below is looked up
                        // inside newPath under its old file name.
                        MergeDirectories(Path, newPath);
                        ManifestHelper.RefreshManifestAfterFileRename(Path, newPath, null);

                        TEditor tagsEditor = Editor as TEditor;
                        // A tags folder, except a DTE one, has a matching alarms folder, and that
                        // folder is moved alongside it when it exists.
                        if (tagsEditor != null && !tagsEditor.IsDTE)
                        {
                            string oldAlarmsPath = AlarmsUtil.ConvertTagDocumentPathToAlarmDocumentPath(Path);
                            if (Directory.Exists(oldAlarmsPath))
                            {
                                string newAlarmsPath = AlarmsUtil.ConvertTagDocumentPathToAlarmDocumentPath(newPath);
                                MergeDirectories(oldAlarmsPath, newAlarmsPath);
                                ManifestHelper.RefreshManifestAfterFileRename(oldAlarmsPath, newAlarmsPath, null);
                            }
                        }
                        else if (Editor is RBSEditor && IsRbsRuleSets)
                        {
                            try
                            {
                                string oldRbsPath = System.IO.Path.Combine(newPath, NodeName + ".rbs");
                                string newRbsPath = System.IO.Path.Combine(newPath, newName + ".rbs");
                                if (File.Exists(newRbsPath))
                                {
                                    File.Delete(newRbsPath);
                                    ManifestHelper.RefreshManifestAfterFileDelete(newRbsPath, null);
                                }
                                if (File.Exists(oldRbsPath))
                                    File.Copy(oldRbsPath, newRbsPath);
                                File.Delete(oldRbsPath);
                                ManifestHelper.RefreshManifestAfterFileRename(oldRbsPath, newRbsPath, null);

                                if (File.Exists(newRbsPath))
                                {
                                    RBSDocument rbsDocument = (RBSDocument)editor.CreateDocument(newRbsPath);
                                    if (rbsDocument != null)
                                        rbsDocument.BuildDll(false);
                                }

                                // The generated DLL's name is built from nodeLabel, and the copy
                                // found in the moved folder is deleted.
                                string dllName = "SmartView.CustomLogic." + nodeLabel + ".dll";
                                string dllPath = System.IO.Path.Combine(newPath, dllName);
                                if (File.Exists(dllPath))
                                {
                                    File.Delete(dllPath);
                                    ManifestHelper.RefreshManifestAfterFileDelete(dllPath, null);
                                }

                                if (main != null)
                                {
                                    // The open view is looked up by the old folder and old node
                                    // name. Forward slashes are turned into backslashes so the
                                    // path matches the form that IsViewOpened is given.
                                    string oldDocumentPath = Path.Replace("/", "\\") + "\\" + NodeName + "." + editor.Extention;
                                    if (main.IsViewOpened(oldDocumentPath) != null)
                                    {
                                        string newDocumentPath = newPath.Replace("/", "\\") + "\\" + newName + "." + editor.Extention;
                                        main.RenamePGDocumentName(newDocumentPath, oldDocumentPath);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (Editor is DriverEditor.DriverEditor && IsDriverDevice)
                        {
                            // A driver device folder keeps its channel file under the node name,
                            // and it is renamed the same way as the rule-set file. Here File.Copy
                            // is not guarded, so a missing channel file reaches the outer catch
                            // after the folder has already moved.
                            string oldChannelPath = System.IO.Path.Combine(newPath, NodeName + ".chnl");
                            string newChannelPath = System.IO.Path.Combine(newPath, newName + ".chnl");
                            if (File.Exists(newChannelPath))
                            {
                                File.Delete(newChannelPath);
                                ManifestHelper.RefreshManifestAfterFileDelete(newChannelPath, null);
                            }
                            File.Copy(oldChannelPath, newChannelPath);
                            File.Delete(oldChannelPath);
                            ManifestHelper.RefreshManifestAfterFileRename(oldChannelPath, newChannelPath, null);

                            // The channel document is rebuilt through the driver editor that
                            // GetDriverEditor returns for main.
                            Editors.IDocument channelDocument = GetDriverEditor(main).CreateDocument(newChannelPath);
                            if (channelDocument != null)
                                channelDocument.BuildDll(false);

                            string dllName = "SmartView.CustomLogic." + nodeLabel + ".dll";
                            string dllPath = System.IO.Path.Combine(newPath, dllName);
                            if (File.Exists(dllPath))
                            {
                                File.Delete(dllPath);
                                ManifestHelper.RefreshManifestAfterFileDelete(dllPath, null);
                            }

                            if (main != null)
                            {
                                string oldChannelDocument = Path.Replace("/", "\\") + "\\" + NodeName + ".chnl";
                                if (main.IsViewOpened(oldChannelDocument) != null)
                                {
                                    string newChannelDocument = newPath.Replace("/", "\\") + "\\" + newName + ".chnl";
                                    main.RenamePGDocumentName(newChannelDocument, oldChannelDocument);
                                }
                            }
                        }
                    }
                }
                else if (editor == null)
                {
                    _nodeName = newName;
                    // A node whose path equals its own folder, ignoring case, is the project root.
                    if (Path.ToUpper() == parentFolder.ToUpper())
                    {
                        // Identify when a project is being renamed
                        DirectoryInfo projectDirectory = new DirectoryInfo(System.IO.Path.Combine(new DirectoryInfo(Paths.ProjectPath).Parent.FullName, newName));
                        // When a folder with the new name already sits beside the project, the
                        // user chooses between replacing it and cancelling. Answering yes deletes
                        // its contents and then the folder itself.
                        if (Directory.Exists(projectDirectory.FullName))
                        {
                            if (CustomMessageBox.Show(string.Format(StringTable.Rename_Project_DirectoryExists_Description, projectDirectory.FullName),
                                StringTable.Rename_Project_DirectoryExistsCaption,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                // reset name to old value
                                _nodeName = OldName;
                                SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                                RaiseNamePropertiesChanged();
                                IsRenaming = false;
                                _renaming = false;
                                return;
                            }
                            DeleteDirectoryContents(projectDirectory);
                            Directory.Delete(projectDirectory.FullName);
                        }

                        // The project is relocated in two hops: first to the staging folder under
                        // a random name, then to a folder named after newName beside the old one,
                        // with the project file renamed to match.
                        OnInitSplash(null, null);
                        DirectoryInfo projectFolder = new DirectoryInfo(Paths.ProjectPath);
                        DirectoryInfo targetFolder = new DirectoryInfo(tempPath);
                        string tempName = System.IO.Path.GetRandomFileName();
                        try
                        {
                            RelocateProject(projectFolder, targetFolder, Paths.ProjectFile, tempName);
                            DirectoryInfo sourceFolder = targetFolder;
                            targetFolder = new DirectoryInfo(System.IO.Path.Combine(projectFolder.Parent.FullName, newName));
                            RelocateProject(sourceFolder, targetFolder, tempName, newName);
                        }
                        catch (Exception)
                        {
                            // targetFolder is still the staging folder if the first hop failed,
                            // and the final folder if the second hop failed. Either way the
                            // project is moved back from there into its original folder under
                            // OldName.
                            MoveProject(targetFolder, projectFolder, tempName, OldName);
                            _nodeName = OldName;
                            Logger.Log(MessageSeverity.Error, StringTable.StudioTreeNode_NodeName_ErroOnRename);
                            RaiseNamePropertiesChanged();
                            OnStopSplash(projectFolder.FullName, null);
                            _renaming = false;
                            return;
                        }

                        // The relocated project is reopened from newName + ".prj" in its new
                        // folder, and the splash is stopped with that folder.
                        OnInitProject(System.IO.Path.Combine(targetFolder.FullName, newName + ".prj"), null);
                        OnStopSplash(targetFolder.FullName, null);
                        _renaming = false;
                        return;
                    }

                    // A node with no editor that is not the root relocates the project folder
                    // directly, without staging or the overwrite prompt.
                    DirectoryInfo currentProjectFolder = new DirectoryInfo(Paths.ProjectPath);
                    DirectoryInfo renamedProjectFolder = new DirectoryInfo(System.IO.Path.Combine(currentProjectFolder.Parent.FullName, newName));
                    RelocateProject(currentProjectFolder, renamedProjectFolder, Paths.ProjectFile, newName);
                    _renaming = false;
                    return;
                }
                else
                {
                    // Document nodes must also pass Paths.verifyDocName before anything is moved.
                    if (!Paths.verifyDocName(newName))
                    {
                        InvalidName = true;
                        Logger.Log(MessageSeverity.Error, StringTable.Invalid_DocumentName);
                        IsRenaming = true;
                        SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                        RaiseNamePropertiesChanged();
                        IsRenaming = false;
                        _renaming = false;
                        return;
                    }

                    // Script, recipe and function-library documents are listed from their fixed
                    // folders by extension pattern. Other editors report their own documents
                    // through GetAllDocuments, and those are compared by relative path further
                    // down.
                    IList<string> documents = new List<string>();
                    bool documentsListed = false;
                    if (editor is SEditor)
                    {
                        Paths.GetDocuments(Paths.ServicePath, documents, "*." + editor.Extention);
                        documentsListed = true;
                    }
                    else if (editor is RecipeEditor.RecipeEditor)
                    {
                        Paths.GetDocuments(Paths.RecipePath, documents, "*." + editor.Extention);
                        documentsListed = true;
                    }
                    else if (editor is FunctionLibraryEditor)
                    {
                        Paths.GetDocuments(Paths.FunctionLibraryPath, documents, "*." + editor.Extention);
                        documentsListed = true;
                    }
                    else
                    {
                        documents = editor.GetAllDocuments();
                    }

                    // Check if duplicate names
                    bool duplicateFound = false;
                    // Entries equal to the current name, or of a different length, are skipped. A
                    // remaining entry that matches the new name ignoring case counts as a
                    // duplicate. For example, an entry "Valve" against a new name "VALVE" logs a
                    // duplicate error and stops the loop. Renaming "Pump" to "PUMP" passes,
                    // because the entry "Pump" equals the current name and is skipped.
                    if (documentsListed)
                    {
                        foreach (string existentName in documents)
                        {
                            if (existentName == _nodeName)
                                continue;
                            if (existentName.Length != newName.Length)
                                continue;
                            // Check if the name is the same and only the casing is different.
                            if (existentName.ToUpper().CompareTo(newName.ToUpper()) != 0)
                                continue;

                            SameName = true;
                            duplicateFound = true;
                            if (OldName == existentName)
                                continue;

                            InvalidName = true;
                            Logger.Log(MessageSeverity.Error, string.Format(StringTable.Duplicate_Name, existentName));
                            IsRenaming = true;
                            SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                            RaiseNamePropertiesChanged();
                            IsRenaming = false;
                            break;
                        }
                    }
                    else
                    {
                        // TargetName becomes the node's path relative to the editor folder, with
                        // no leading backslash and no extension. For example, an editor path "E"
                        // and a Path of "E\Area\Pump.x" give "Area\Pump", and a new name "Tank"
                        // gives "Area\Tank". IsDifferentName decides which listed documents take
                        // part, and these are upper-cased and compared with the upper-cased new
                        // relative name.
                        NameMismatchFilter nameFilter = new NameMismatchFilter();
                        string editorPath = editor.Path;
                        nameFilter.TargetName = Path.Replace(editorPath, "");
                        string newRelativeName = newPath.Replace(editorPath, "");
                        nameFilter.TargetName = nameFilter.TargetName.StartsWith('\\') ? nameFilter.TargetName.Substring(1) : nameFilter.TargetName;
                        nameFilter.TargetName = nameFilter.TargetName.Contains('.') ? nameFilter.TargetName.Substring(0, nameFilter.TargetName.LastIndexOf('.')) : nameFilter.TargetName;
                        newRelativeName = newRelativeName.StartsWith('\\') ? newRelativeName.Substring(1) : newRelativeName;

                        IEnumerable<string> otherNames = documents != null
                            ? documents.Where(nameFilter.IsDifferentName).Select(NameTransformCache.Instance.ToUpperName)
                            : null;

                        if (otherNames != null && otherNames.Contains(newRelativeName.ToUpper()))
                        {
                            SameName = true;
                            duplicateFound = true;
                            InvalidName = true;
                            IsRenaming = true;
                            SetKeepOldName(WPFHelper.FindVisualChild<PhiTextBox>(this), true);
                            RaiseNamePropertiesChanged();
                            IsRenaming = false;
                            // Duplicate name message.
                            Logger.Log(MessageSeverity.Error, string.Format(StringTable.Duplicate_Name, newRelativeName));
                        }
                    }

                    // The document file keeps its editor extension under the new name.
                    string newFilePath = newPath + "." + editor.Extention;

                    // The other tag docks are closed before the duplicate result is acted on, so
                    // they close even when the rename is then dropped.
                    if (Editor is TEditor && otherDocks.Count > 0)
                    {
                        foreach (TDock dock in otherDocks)
                        {
                            dock.Close();
                        }
                    }

                    // On a duplicate, no file is moved; SameName is cleared again after the
                    // properties are raised.
                    if (duplicateFound)
                    {
                        RaiseNamePropertiesChanged();
                        _renaming = false;
                        SameName = false;
                        return;
                    }

                    // File.Move throws if the target already exists, and the outer catch then
                    // reports an invalid name. The manifest entry is written only after a
                    // successful move.
                    File.Move(Path, newFilePath);
                    ManifestHelper.RefreshManifestAfterFileRename(Path, newFilePath, null);

                    // A renamed function library is recompiled. FunctionLibraryManager.docHashCode
                    // holds the document's hash only while CompileAll runs and is reset to 0
                    // afterwards. The editor's container is cast to Main to report how many
                    // elements were validated.
                    if (editor is FunctionLibraryEditor)
                    {
                        Editors.IDocument libraryDocument = document ?? OpenDocument(false);
                        FunctionLibraryDocument functionLibraryDocument = (FunctionLibraryDocument)libraryDocument;
                        FunctionLibraryManager.docHashCode = functionLibraryDocument.GetHashCode();
                        FunctionLibraryManager.CompileAll(ref functionLibraryDocument, (FunctionLibraryEditor)editor);
                        FunctionLibraryManager.docHashCode = 0;
                        ((Main)((FunctionLibraryEditor)editor).Container).UpdateValidating_Event("", functionLibraryDocument.FunctionLibraryElements.Count, true);
                    }

                    // The switch matches the editor's full type name as a string, and each listed
                    // editor rebuilds its document's DLL from the new file path. Any editor not
                    // listed sets documentBuilt to false, which leaves the old DLL in place.
                    string editorType = editor.GetType().ToString();
                    bool documentBuilt = true;
                    switch (editorType)
                    {
                        case "AlarmsEditor.AEditor":
                            ((ADocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "ScriptEditor.SEditor":
                            ((SDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "Graphics.GEditor":
                            ((GDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "VXLEditor.VXLEditor":
                            ((VXLDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "TagsEditor.TEditor":
                            ((TDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "DriverEditor.DriverEditor":
                            DriverDocument driverDocument = (DriverDocument)editor.CreateDocument(newFilePath);
                            driverDocument.BuildDll(false);
                            // SNMP drivers keep a companion file named after the full document
                            // path plus ".ini". For example, "A.x.ini" becomes "B.x.ini" when
                            // "A.x" is renamed to "B.x".
                            if (driverDocument.DriverType == "Snmp")
                            {
                                string oldIniPath = Path + ".ini";
                                if (File.Exists(oldIniPath))
                                {
                                    File.Move(oldIniPath, newFilePath + ".ini");
                                    ManifestHelper.RefreshManifestAfterFileRename(oldIniPath, newFilePath + ".ini", null);
                                }
                            }
                            break;
                        case "RecipeEditor.RecipeEditor":
                            ((RecipeDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "TunnelingEditor.TunEditor":
                            ((TunDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        // Event documents are also saved after the build.
                        case "EventsEditor.Events_Editor":
                            EventsDocument eventsDocument = (EventsDocument)editor.CreateDocument(newFilePath);
                            eventsDocument.BuildDll(false);
                            eventsDocument.Save();
                            break;
                        case "HistoryEditor.HistEditor":
                            ((HistoryDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "OPCDAClientEditor.OPCDAEditor":
                            ((OPCDADocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "OPCDAClientEditor.OPCUAEditor":
                            ((OPCUADocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "ReportEditor.RepEditor":
                            ((ReportDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "OPCHDAClientEditor.OPCHDAEditor":
                            ((OPCHDADocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "RuleBasedSystemEditor.RBSEditor":
                            ((RBSDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        case "DatabaseEditor.DBEditor":
                            ((DBDocument)editor.CreateDocument(newFilePath)).BuildDll(false);
                            break;
                        default:
                            documentBuilt = false;
                            break;
                    }

                    // After a rebuild, the DLL named from nodeLabel is deleted from the document's
                    // folder, which is found by cutting Path at its last backslash.
                    if (documentBuilt)
                    {
                        string dllName = "SmartView.CustomLogic." + nodeLabel + ".dll";
                        string dllPath = Path.Substring(0, Path.LastIndexOf('\\')) + "\\" + dllName;
                        if (File.Exists(dllPath))
                        {
                            File.Delete(dllPath);
                            ManifestHelper.RefreshManifestAfterFileDelete(dllPath, null);
                        }
                    }

                    // An open view of the document is switched over to the new file path.
                    if (main != null && main.IsViewOpened(Path) != null)
                        main.RenamePGDocumentName(newFilePath, Path);
                }
            }
            catch (Exception)
            {
                InvalidName = true;
                Logger.Log(MessageSeverity.Error, StringTable.StudioTreeNode_NodeName_InvalidName);
                RaiseNamePropertiesChanged();
                _renaming = false;
                return;
            }

            // These tree and editor updates run only when the try block finished without an
            // exception. A closed folder has the editor rename its contents, using the file list
            // gathered for tags folders, and its child nodes are renamed recursively.
            if (isClosed)
            {
                editor.RenameFolder(Path, newPath, files);
                RenameSubFolders(this, Path, newPath);
                if (editor is RBSEditor)
                {
                    string oldDocumentPath = Path.Replace("/", "\\") + "\\" + NodeName + "." + editor.Extention;
                    // The rule-set document node is renamed from the old folder and name to the
                    // new folder and name.
                    string newDocumentPath = newPath.Replace("/", "\\") + "\\" + newName;
                    RenameDocument(this, oldDocumentPath, newDocumentPath, newName);
                }
                else if (editor is DriverEditor.DriverEditor && isActive && renameTitleView != null)
                {
                    // For an active driver device, the renameTitleView callback receives the
                    // channel file's new path.
                    string channelPath = System.IO.Path.Combine(newPath.Replace("/", "\\"), newName + ".chnl");
                    renameTitleView.Invoke(this, channelPath);
                }
            }
            else if (editor != null)
            {
                // An open document node is renamed in place through RenameDocument.
                RenameDocument(this, Path, newPath, newName);
            }

            // Document and folder nodes store the new name only now, after disk and tree updates
            // have succeeded. The project root already stored it before its relocation.
            _nodeName = newName;
            if (updateGraphicsControls != null)
                updateGraphicsControls.Invoke();

            // The active node is cleared and the name properties are raised so bindings show the
            // new name.
            if (nameChanged)
            {
                activeNode = null;
                RaiseNamePropertiesChanged();
            }

            // A renamed graphics document is loaded with all its containers and saved under its
            // new path. A tags group with an Id updates the shared TagManager dictionary to its
            // new full name.
            if (!isClosed && editor != null)
            {
                if (editor is GEditor)
                {
                    GDocument graphicsDocument = (GDocument)editor.CreateDocument(newPath + "." + editor.Extention);
                    graphicsDocument.LoadAllContainers(false);
                    graphicsDocument.Save();
                }
                else if (editor is TGroupEditor)
                {
                    TagsGroupDocument tagsGroupDocument = (TagsGroupDocument)editor.CreateDocument(newPath + "." + editor.Extention);
                    if (!string.IsNullOrEmpty(tagsGroupDocument.Id))
                        TagManager.UpdateTagsGroupDic(tagsGroupDocument.Id, tagsGroupDocument.FullNameDocument);
                }
            }

            // The rename succeeded, so the error flags are cleared and the parent re-sorts its
            // children to place the node under its new name.
            InvalidName = false;
            SameName = false;
            StudioTreeNode parentNode = Parent as StudioTreeNode;
            if (parentNode != null)
                parentNode.SortItems();
            // Releases the re-entry guard that was set before validation.
            _renaming = false;
        }
    }
}
