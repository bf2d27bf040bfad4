using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Graphics;
using ReportEditor.Utils;

namespace Suite.Controls
{
    /// <summary>
    /// The HTML export members that StudioTreeView.5's commands call and no piece held, written from those callers:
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

            string[] files = Directory.GetFiles(SelectedNode.Path, "*." + SelectedNode.Editor.Extention, SearchOption.AllDirectories);
            bool isUserObjectValue = SelectedNode.IsUserObjectEditor;
            isSavingHTMLDocs = true;
            if (tokenSource != null)
                tokenSource.Cancel();
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;

            var scheduler = new StaTaskScheduler(4);
            Task.Factory.StartNew(() =>
            {
                foreach (string file in files)
                {
                    if (token.IsCancellationRequested)
                        break;
                    SaveHTMLDocument(file, isUserObjectValue);
                }
            }, token, TaskCreationOptions.None, scheduler);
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
        // The forms with isML that the rename and delete callers use (StudioTreeNode.10, StudioTreeView.4; the left-out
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
