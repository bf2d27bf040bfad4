using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Graphics;
using Graphics.DockableWindows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using WPFHelpers.Dialogs;
using ReportEditor.Utils;

namespace Suite.Controls
{
    /// <summary>
    /// The HTML export members that StudioTreeView.SaveHtml.cs's commands call and no piece held, written from those callers:
    /// the documents are exported by Graphics' own GDocument.SaveHTML, one after the other, on the STA scheduler.
    /// </summary>
    public partial class StudioTreeView
    {
        /// <summary>
        /// Saves a folder node as HTML (SaveHTMLDocument_Executed hands a folder here): every screen or user object
        /// under it, each through SaveHTMLDocument as a single document is.
        /// </summary>
        private void SaveHTMLFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode == null || !(SelectedNode.Editor is GEditor) || !Directory.Exists(SelectedNode.Path))
                return;

            bool isUserObject = SelectedNode.IsUserObjectEditor;
            SaveHTMLDocuments(Directory.GetFiles(SelectedNode.Path, "*." + SelectedNode.Editor.Extention, SearchOption.AllDirectories)
                .Select(file => (file, isUserObject)).ToList());
        }

        /// <summary>The project's screens as HTML (Main's save-all-for-web command, Main.Commands).</summary>
        private void SaveHTMLAllDocs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string folder = new GEditor().Path;
            if (!isSavingHTMLDocs && Directory.Exists(folder))
                SaveHTMLDocuments(Directory.GetFiles(folder, "*.gra", SearchOption.AllDirectories).Select(file => (file, false)).ToList());
        }

        /// <summary>The open screens and user objects as HTML (Main's save-all-for-web of the open documents).</summary>
        private void SaveHTMLAllOpenDocs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var docks = ((Main)_container).dockManager.DockableContents;
            if (!isSavingHTMLDocs && docks != null)
                SaveHTMLDocuments(docks.OfType<GraphicsDock>().Select(dock => dock.Document as GDocument).Where(doc => doc != null)
                    .Select(doc => (doc.Path, doc.IsUserObject)).ToList());
        }

        /// <summary>
        /// Runs SaveHTMLDocument for each document, one after the other, on the STA scheduler as
        /// SaveHTMLDocument_Executed does for one; a cancel stops between documents.
        /// </summary>
        private void SaveHTMLDocuments(List<(string path, bool isUserObject)> documents)
        {
            isSavingHTMLDocs = true;
            if (tokenSource != null)
                tokenSource.Cancel();
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;

            var scheduler = new StaTaskScheduler(4);
            var taskToken = token;
            Task.Factory.StartNew(() =>
            {
                currentTaskToken.Value = taskToken;
                foreach (var document in documents)
                {
                    if (taskToken.IsCancellationRequested)
                        break;
                    SaveHTMLDocument(document.path, document.isUserObject);
                }
            }, token, TaskCreationOptions.None, scheduler);
        }

        /// <summary>
        /// Imports function libraries into the selected function library folder: the library's own import dialog, as
        /// the library view's Import opens it (FunctionLibraryView.Import) for its document's folder.
        /// </summary>
        private void ImportLibDocuments_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode == null)
                return;
            var importDialog = new FunctionLibrary.Dialogs.ImportFunctionLib { SelectedPathNode = SelectedNode.Path, Owner = Window.GetWindow(this) };
            if (importDialog.Owner != null)
                importDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (importDialog.ShowDialog() == true)
            {
                CustomMessageBox.Show(StringTable.ImportFunctionLibrary_Success_Message, StringTable.ImportFunctionLibrary_Success_Message,
                    MessageBoxButton.OK, MessageBoxImage.Information);
                Logger.Log(LogLevel.MessageSeverity.INFOS, StringTable.ImportFunctionLibrary_Success_Message);
            }
        }

        /// <summary>Exports the selected function library document through its view's Export (FunctionLibraryView).</summary>
        private void ExportLibDocument_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (SelectedNode?.OpenView() as FunctionLibrary.FunctionLibraryView)?.Export();
        }

        /// <summary>
        /// Writes the documents' HTML pages (GDocument.SaveHTML into the project's web folder), telling the progress
        /// listeners which document is being saved; a cancelled export stops between documents.
        /// </summary>
        private void SaveAsHTML(List<GDocument> documents)
        {
            foreach (GDocument document in documents)
            {
                CheckTaskCancelled();
                OnUpdateSaveHTMLDocs(document.Name, "");
                document.SaveHTML(tokenSource: tokenSource);
            }
        }
    }
}

namespace Suite.Controls
{
    public partial class StudioTreeView
    {
        // The forms with isML that the rename and delete callers use (StudioTreeNode.Delegates.cs, StudioTreeView.DeleteRename.cs; the left-out
        // StudioTreeView.7.cs held them over a CanChangeRuleNode overload no part declares): isML marks a machine
        // learning node, whose editor no part declares, so the rules are checked as for any rule node.
        public bool CanRenameRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string oldPath, string newName, bool isML)
        {
            return CanRenameRule(rbsEditor, oldPath, newName);
        }

        private bool CanDeleteRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string path, bool isML)
        {
            return CanDeleteRule(rbsEditor, path);
        }
    }
}

namespace Suite.Controls
{
    public partial class StudioTreeView
    {
        /// <summary>The project's root node, on which Main registers its project and splash handlers (Main.InitializeProject.cs).</summary>
        public StudioTreeNode ReturnRoot()
        {
            return _root;
        }

        /// <summary>
        /// An editor's node under the project's root (Main.AddEditor, as the logical tree's Insert does), its folders
        /// and documents read below it (StudioTreeNode.Init); the drivers' editor's place is kept (driveNodePosition).
        /// </summary>
        public void Insert(Editors.IEditor editor)
        {
            if (_root == null)
                return;
            StudioTreeNode node = new StudioTreeNode(editor.Name, editor, true);
            if (editor is DriverEditor.DriverEditor)
                driveNodePosition = _root.Items.Count;
            _root.Items.Add(node);
            node.Init();
        }

        /// <summary>
        /// Reads the user objects (templates) again after their security changed (Main's template security dialog), so
        /// their nodes show whether they are locked.
        /// </summary>
        public void RefreshTemplates()
        {
            if (_root == null)
                return;
            foreach (StudioTreeNode node in _root.Items.OfType<StudioTreeNode>().Where(n => n.Editor is GEditor gEditor && gEditor.IsUserObject).ToList())
            {
                node.Items.Clear();
                node.Init();
            }
        }
    }
}
