/*
 * Handles the function library editor view's import and export dialogs, typing in the editor,
 * document property changes and jumping to a function inside the editor. Import opens a dialog
 * rooted at the document's folder and refreshes the libraries after success. Export writes the
 * dialog's code to a file, renaming the class after the file. Highlight resolves a reference to a
 * zero-based line and either selects it at once or parks it in pendingLine until the editor's
 * Initialized event calls OnEditorInitialized. OnUpdateEditorHandler turns document property
 * notifications into toolbar visibility, error display and compiled-unit updates.
 */
using ConfigSuite.ProjectSettings;
using FunctionLibrary.Dialogs;
using FunctionLibrary.DockableWindows;
using Kernel.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Dialogs;

namespace FunctionLibrary
{
    public partial class FunctionLibraryView : Grid, Editors.IView
    {
        #region Public Attibutes

        private void ThrowIfCancelled(CancellationTokenSource tokenSource)
        {
            // A null source means the caller supplied no cancellation, so there is nothing to
            // check.
            if (tokenSource is null)
            {
                return;
            }

            CancellationToken token = tokenSource.Token;
            if (token.IsCancellationRequested)
            {
                // Throws OperationCanceledException so the surrounding operation unwinds once
                // cancellation has been requested.
                token.ThrowIfCancellationRequested();
            }
        }

        public void Import()
        {
            ImportFunctionLib importDialog = new();

            // The owner is assigned only when this view sits in a Grid hosted by a
            // FunctionLibraryDock; the "as Window" cast yields null if that dock is not a Window.
            if (Parent is Grid parentGrid && parentGrid.Parent is FunctionLibraryDock)
            {
                importDialog.Owner = parentGrid.Parent as Window;
            }

            if (importDialog.Owner != null)
            {
                importDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // The dialog starts browsing from the current document's folder.
            importDialog.SelectedPathNode = Document.Folder;

            importDialog.ShowDialog();

            if (importDialog.DialogResult is true)
            {
                CustomMessageBox.Show(
                    ConfigSuite.Internationalization.StringTable.ImportFunctionLibrary_Success_Message,
                    ConfigSuite.Internationalization.StringTable.ImportFunctionLibrary_Success_Message,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                Logger.Log(LogLevel.MessageSeverity.INFOS, ConfigSuite.Internationalization.StringTable.ImportFunctionLibrary_Success_Message);

                // Libraries are refreshed only after a confirmed import, not when the dialog is
                // cancelled.
                RefreshLibraries();
            }
        }

        public void Export()
        {
            // The dialog is given the current document's full name; the second argument is passed
            // as false.
            ExportFunctionLib exportDialog = new(currentDocument.FullNameDocument, false);

            if (Parent is Grid parentGrid && parentGrid.Parent is FunctionLibraryDock)
            {
                exportDialog.Owner = parentGrid.Parent as Window;
            }

            if (exportDialog.Owner != null)
            {
                exportDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                // Unlike Import, Export falls back to centering on the screen when no owner window
                // was found.
                exportDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            exportDialog.ShowDialog();

            if (exportDialog.DialogResult)
            {
                if (File.Exists(exportDialog.CompleteFileName))
                {
                    MessageBoxResult replaceAnswer = CustomMessageBox.Show(
                        string.Format(ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Replace_Message, exportDialog.CompleteFileName),
                        ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Replace_Title,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);

                    if (replaceAnswer == MessageBoxResult.No)
                    {
                        // Answering No leaves the existing file untouched and skips the success
                        // message.
                        return;
                    }
                }

                // Append is false, so an existing file is truncated and overwritten.
                StreamWriter writer = new(exportDialog.CompleteFileName, false);
                // The class name is the file name minus its last three characters, and the body is
                // everything from the first "{" in the exported code; for "MyLib.cs" and code
                // "class Old { int x; }" the output is "public class MyLib{ int x; }".
                string exportedCode = $"public class {Path.GetFileName(exportDialog.CompleteFileName).Substring(0, Path.GetFileName(exportDialog.CompleteFileName).Count() - 3)}{exportDialog.CodeToExport.Substring(exportDialog.CodeToExport.IndexOf("{"), exportDialog.CodeToExport.Count() - exportDialog.CodeToExport.IndexOf("{"))}";
                writer.Write(exportedCode);
                writer.Close();
                writer.Dispose();

                CustomMessageBox.Show(
                    ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Success_Message,
                    ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Success_Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                Logger.Log(LogLevel.MessageSeverity.INFOS, ConfigSuite.Internationalization.StringTable.ExportFunctionLibrary_Success_Message);
            }
        }

        private void textEditor_TextEntering(
            object sender,
            TextCompositionEventArgs e) 
        {
            // Any non-empty typed text marks the document as modified.
            if (e.Text.Length > 0)
            {
                Document.IsDirty = true;
            }

            // When a completion list is open and a non-alphanumeric character such as '(' or '.'
            // is typed, the selected completion is inserted before that character.
            if (e.Text.Length > 0 &&
                completionWindow != null &&
                !char.IsLetterOrDigit(e.Text[0]))
            {
                // Contrairement aux exemples publiés dans la documentation en ligne cette ligne évite d'avoir
                // le bug NullReferenceException -> ProcessKeyDown -> OnKeyDown -> _.OnTextEntered
                completionWindow.CompletionList.RequestInsertion(e);
            }
        }

        [Editors.HidePropertyAttribute]
        public bool IsSubscribed
        {
            get
            {
                // Read straight from the current document, so it stays in step with the document's
                // state.
                return currentDocument.IsSubscribed;
            }
        }

        [Editors.HidePropertyAttribute]
        public Visibility IsToolbarVisible 
        {
            get
            {
                // A subscribed document hides the toolbar; any other document shows it.
                if (IsSubscribed)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            // The setter does nothing, so a binding may write the property without effect; the
            // value always comes from IsSubscribed.
            set { }
        }

        private void OnUpdateEditorHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The toolbar visibility depends on IsSubscribed, so its change is re-announced under
            // IsToolbarVisible.
            if (e.PropertyName == "IsSubscribed")
            {
                RaisePropertyChanged("IsToolbarVisible");
            }
            else if (e.PropertyName == "HasError")
            {
                IsHaveError(currentDocument.HasError);
            }
            else if (e.PropertyName == "IsDirty")
            {
                if (currentDocument.IsDirty)
                {
                    // Compiled units are keyed by this view's GetHashCode(); when the document
                    // becomes dirty, an existing entry has its Editor flag cleared, and nothing
                    // happens if no entry exists.
                    if (FunctionLibraryManager.CompiledUnits.ContainsKey(GetHashCode()))
                    {
                        FunctionLibraryManager.CompiledUnits[GetHashCode()].Editor = false;
                    }
                }
            }
        }

        public void Highlight(Kernel.Messages.EditorReference reference)
        {
            try
            {
                Kernel.Messages.FunctionLibraryEditorReference refe = reference as Kernel.Messages.FunctionLibraryEditorReference;

                // References of any other kind are ignored.
                if (refe is null)
                {
                    return;
                }

                ICSharpCode.AvalonEdit.Document.TextDocument document = textEditor.Document;

                if (string.IsNullOrEmpty(refe.m_sSignature))
                {
                    // Without a signature, a positive line number (one-based) is used on its own,
                    // converted to zero-based.
                    if (refe.m_iLine > 0)
                    {
                        GoToLine(refe.m_iLine - 1);
                    }

                    return;
                }

                // A signature absent from the editor text ends the search with no selection.
                if (document.Text.IndexOf(refe.m_sSignature) < 0)
                {
                    return;
                }

                int iLine = -1;
                // An explicit line number wins over searching; -1 means "search by signature".
                if (refe.m_iLine != -1)
                {
                    iLine = refe.m_iLine - 1;
                }
                else
                {
                    // Splits on CRLF, CR or LF and trims each line, so indentation does not affect
                    // matching; the first line containing the signature is chosen.
                    System.Collections.Generic.List<string> lines = Regex.Split(document.Text, "\r\n|\r|\n").Select(line => line.Trim()).ToList();

                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (!lines[i].Contains(refe.m_sSignature))
                        {
                            continue;
                        }

                        iLine = i;
                        break;
                    }
                }

                // Guards against a stale or out-of-range line number before indexing the
                // document's lines.
                if (iLine < 0 || iLine >= document.Lines.Count)
                {
                    return;
                }

                // Select the searched function
                if (textEditor.IsInitialized)
                {
                    // An initialized editor can be scrolled immediately.
                    GoToLine(iLine);

                    return;
                }

                // The editor is not initialized yet: go to the line once it is
                textEditor.Initialized += new EventHandler(OnEditorInitialized);

                // Store the row index of the searched function
                pendingLine = iLine;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Go to the pending line once the editor is initialized
        /// </summary>
        private void OnEditorInitialized(object sender, EventArgs e)
        {
            // Select the pending line in the editor
            GoToLine(pendingLine);

            // Reset to -1 so a later call to GoToLine with pendingLine has no effect.
            pendingLine = -1;
        }

        /// <summary>
        /// Select a line in the editor
        /// </summary>
        /// <param name="iLine">Zero-based line index</param>
        private void GoToLine(int iLine)
        {
            ICSharpCode.AvalonEdit.Document.DocumentLine line;
            // Negative indices, including the -1 used for "no pending line", select nothing.
            if (iLine <= -1)
            {
                return;
            }

            // Indexed zero-based, matching the conversions done in Highlight.
            line = textEditor.Document.Lines[iLine];
            if (line == null)
            {
                return;
            }

            // The caret goes to the start of the line, then the view scrolls to it and the editor
            // takes keyboard focus.
            textEditor.CaretOffset = line.Offset;

            textEditor.TextArea.Caret.BringCaretToView();
            textEditor.Focus();
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Notify Wpf that a property has been changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        private void RaisePropertyChanged(String propertyName)
        {
            // With no subscribers there is nothing to notify.
            if (propertyChanged is null)
            {
                return;
            }

            propertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
