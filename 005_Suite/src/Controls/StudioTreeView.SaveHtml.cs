/*
 * Provides the tree view's context-menu command handlers: enabling rules for the symbol library,
 * function-library and user-object commands, and a background export of a graphics document to
 * HTML. The CanExecute handlers read SelectedNode and, for the HTML commands, the isSavingHTMLDocs
 * flag, so setting that flag disables both HTML commands while an export runs.
 * SaveHTMLDocument_Executed sets the flag, cancels any earlier run, offers to save a dirty open
 * copy, then starts SaveHTMLDocument on a task with a new token. The task builds the document from
 * its path and calls SaveAsHTML, and the flag is cleared when it ends. threadCheckCancelButton
 * cancels the token, and CheckTaskCancelled raises the cancellation inside the task.
 */
using AvalonDock;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.DockableWindows;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReportEditor.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TagsEditor;
using WPFHelpers.Dialogs;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        private void OpenSymbolLibrary_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // Enabled only for a selected node flagged as the symbol library.
                if (this.SelectedNode.IsSymbolLibrary == true)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        //Eventi Menù contestuale ASL
        public void OpenSymbolLibrary_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the editor only when SymbolLibrary.sym is not already docked; if it is open,
            // nothing happens. The cast requires _container to be a Main instance.
            if (((Main)_container).dockManager.isOpened(Path.Combine(Kernel.Helpers.Paths.SymbolLibraryPath, "SymbolLibrary.sym")) is null)
            {
                _container.OpenView(Kernel.Helpers.Paths.SymbolLibraryPath, new SymbolLibraryEditor.SymbolLibraryEditor());
            }
        }

        //Eventi Menù Contestuale Document DLL

        private void ImportExportLibDocuments_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }
            // Enabled only on the function-library editor node, not on individual documents
            // beneath it.
            if (SelectedNode.IsFunctionLibEditor)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void ExportLibDocument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }
            // Enabled on a single function-library document, unlike the import/export command
            // above.
            if (SelectedNode.IsFunctionLibDocument)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        // Exports/Imports UO 
        private void ImportExportUserObjects_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }
            if (SelectedNode.IsUserObjectEditor)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        // Exports/Imports UO 
        private void ExportUserObject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }
            // Uses the same IsUserObjectEditor test as ImportExportUserObjects_CanExecute, so both
            // commands are enabled together.
            if (SelectedNode.IsUserObjectEditor)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// True only for a GraphicsDock that is also an IView holding a GDocument that is not a
        /// user object; any other dock gives false.
        /// </summary>
        private static bool IsOpenGraphicForWebExport(DockableContent dock)
        {
            if (dock is GraphicsDock && dock is IView view && view.Document is GDocument gDocument)
                return !gDocument.IsUserObject;
            return false;
        }

        private void SaveHTMLDocument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // The command stays disabled while an export is running and on system templates.
                if (this.SelectedNode.IsGraphicsEditor == true && isSavingHTMLDocs == false && !SelectedNode.IsSystemTemplate)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        private void SaveHTMLDocument_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                return;
            }

            // Folder nodes are handed to the folder export, which is why this command is reached
            // for folders as well.
            if (SelectedNode.IsFolder)
            {
                SaveHTMLFolder_Executed(sender, e);
                return;
            }

            if (!(SelectedNode.Editor is GEditor))
            {
                return;
            }

            // Set before any dialog or task starts, so the CanExecute handlers disable both HTML
            // commands for the whole run.
            isSavingHTMLDocs = true;

            // Cancels a previous export before its token source is replaced below.
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            var documentPath = SelectedNode.Path;

            var enumerator = ((Main)_container).dockManager.DockableContents.GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    var dock = enumerator.Current;

                    if (dock is GraphicsDock graphicsDock)
                    {
                        var doc = graphicsDock.Document as GDocument;

                        // Only the open copy of the node's own document is checked. The export
                        // later builds a new document from the path, so unsaved edits in the open
                        // view are included only if the user answers Yes here.
                        if (doc.Path.Equals(documentPath))
                        {
                            if (doc.IsDirty)
                            {
                                if (CustomMessageBox.Show(StringTable.Save_before_HTML_question, StringTable.SaveHTMLDoc, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    doc.Save();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is walked by hand, so it is disposed here as foreach would do.
                if (enumerator != null)
                    enumerator.Dispose();
            }

            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;

            // A new scheduler constructed with 4 is created for each export.
            var scheduler = new StaTaskScheduler(4);

            // Otteniamo il tipo dell'editor: lo useremo per determinare se gestire i documenti normali o quelli degli UO
            bool isUserObjectValue = SelectedNode.IsUserObjectEditor;

            // Copied into a local so the lambda keeps this run's token even if the token field is
            // replaced by a later run. Inside the task it is stored in currentTaskToken so that
            // CheckTaskCancelled tests this run's token.
            var taskToken = token;
            Task.Factory.StartNew(() => { currentTaskToken.Value = taskToken; SaveHTMLDocument(documentPath, isUserObjectValue); }, token, TaskCreationOptions.None, scheduler);
        }

        public void threadCheckCancelButton(bool btnState)
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            // Clearing the flag re-enables the HTML commands at once, without waiting for the task
            // to reach its finally block.
            cancelButtonState = btnState;

            isSavingHTMLDocs = false;

        }

        private void SaveHTMLDocument(string documentPath, bool isUserObject)
        {
            GDocument document = null;

            try
            {
                // Checked before the document is built, so a run cancelled before it starts does
                // no work.
                CheckTaskCancelled();

                // Creazione del documento, ottenendo "isUserObject" dall'editor
                document = new GEditor(isUserObject).CreateDocument(documentPath) as GDocument;

                if (document != null)
                {
                    GDocumentToHTML(document);
                }
            }
            catch (OperationCanceledException)
            {
                // Reports completion with empty text so the progress display closes, then clears
                // the saving flag.
                OnUpdateSaveHTMLDocs("", "", true);

                isSavingHTMLDocs = false;

                Logger.Log(LogLevel.MessageSeverity.error, StringTable.CancelHTMLProcess);
            }
            catch (Exception e)
            {
                string errMsg = String.Format(StringTable.ErrorHTMLProcess, e.Message);

                // When no document was created the name is empty and the other fields are null.
                // Forward slashes in FullName become the platform separator, so on Windows
                // "Pages/Main" is logged as "Pages\Main".
                MessageData messageData = new MessageData(errMsg, document == null ? "" : document.Name,
                    document?.FullName?.Replace('/', Path.DirectorySeparatorChar), document?.Folder, document?.GetEditorReference())
                {m_sExceptionMessage = e.Message, m_sExceptionStackTrace = e.StackTrace};

                Logger.Log(LogLevel.MessageSeverity.error, messageData);
            }
        }

        private static bool MoveFolderWithAdminPrivileges(string source, string destination)
        {
            // Each path is wrapped in double quotes in the robocopy arguments, so a quote inside a
            // path would shift the argument boundaries; such paths are refused with false. Null
            // paths pass this check and become empty quoted arguments.
            if ((source != null && source.Contains('"')) || (destination != null && destination.Contains('"')))
                return false;

            var umask = new ProcessStartInfo
            {
                WorkingDirectory = @"C:\Windows\System32",
                FileName = @"C:\Windows\System32\robocopy.exe",
                Verb = "runas",
                Arguments = $"\"{source}\" \"{destination}\" /E /MOVE /R:3 /W:10",
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true,
            };

            var process = Process.Start(umask);
            // Blocks the caller until robocopy exits, since the exit code is read afterwards.
            process?.WaitForExit();

            // I codici 0–7 indicano il successo dell'operazione con varie situazioni (es. file copiati, nessuna modifica necessaria)
            // Robocopy impiega codici d'uscita nell'intervallo ≥ 8 per segnalare: fallimento nella copia, destinazione inesistente, errori di I/O/permessi in lettura/scrittura, interruzioni o errori di traffico dati.
            if (process is not null)
                return process.ExitCode < 8;

            return false;
        }

        private void GDocumentToHTML(GDocument document)
        {
            try
            {
                // A single document is wrapped in a list to reuse the list-based SaveAsHTML.
                SaveAsHTML(new List<GDocument> { document });

            }
            finally
            {
                // Runs whether SaveAsHTML returns, fails or is cancelled, so the progress display
                // and the saving flag are always reset. Any exception then continues to
                // SaveHTMLDocument's catch blocks.
                OnUpdateSaveHTMLDocs("", "", true);

                cancelButtonState = false;

                isSavingHTMLDocs = false;
            }
        }

        /// <summary>
        /// Throws OperationCanceledException, which SaveHTMLDocument catches, once the running
        /// export's token has been cancelled.
        /// </summary>
        public void CheckTaskCancelled()
        {
            // A default CancellationToken has CanBeCanceled false, so callers outside an export
            // task, where currentTaskToken was never set, fall back to the token field. Inside a
            // task the token for that run is used.
            var current = currentTaskToken.Value.CanBeCanceled ? currentTaskToken.Value : token;
            if (current.IsCancellationRequested)
                current.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// AsyncLocal gives each export task its own token value. A value set in one task's flow is
        /// not seen by other threads, which read the default token.
        /// </summary>
        private readonly AsyncLocal<CancellationToken> currentTaskToken = new AsyncLocal<CancellationToken>();

        private void SaveHTMLFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // Same condition as the document command, so both are disabled during any export.
                if (this.SelectedNode.IsGraphicsEditor == true && isSavingHTMLDocs == false && !SelectedNode.IsSystemTemplate)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }
    }
}
