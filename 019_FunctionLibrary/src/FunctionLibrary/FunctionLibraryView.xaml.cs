/*
 * Runs one editor command, picked by the saveType string, against the current function library
 * document. Save, SaveAll and SaveAs sync the editor text into the logical unit, compile
 * everything and raise DocumentSaved; Verify compiles and validates the library and logs the
 * results; Export and Import hand off to the UI thread. The UI dispatcher, an auxiliary dispatcher
 * and FunctionLibraryManager's static fields are used along the way. ThrowIfCancelled is checked
 * between steps, and a cancellation ends the command silently. Whatever the outcome, the finally
 * block clears this view's CallingObj entry in FunctionLibraryManager.callingEditors.
 */
#pragma warning disable

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers.Utils;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace FunctionLibrary
{
    public partial class FunctionLibraryView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// An unrecognised saveType runs no branch, so state.Complete still runs with Succeeded
        /// left false.
        /// </summary>
        private void HandleCommand(string saveType)
        {
            try
            {
                try
                {
                    // SaveState carries the view, the document and the success flag to
                    // state.Complete, which runs on the auxiliary dispatcher at the end.
                    SaveState state = new SaveState();
                    state.View = this;
                    ThrowIfCancelled(cancellationTokenSource);
                    state.Succeeded = false;
                    state.Document = currentDocument;

                    // The error flag and the unit's source are captured before compiling so a
                    // later step can tell whether the compile changed either one and the document
                    // needs saving.
                    bool prev = state.Document.HasError;
                    string code =
                        state.Document.LogicalUnit == null
                            ? ""
                            : state.Document.LogicalUnit.SourceCode;

                    // When the editor text differs from the logical unit's text, the text is
                    // copied into the unit first, and code is updated to match. After that, a
                    // later mismatch with code can only come from the compile.
                    if (state.Document.LogicalUnit != null &&
                        !state.Document.SourceCode.Equals(state.Document.LogicalUnit.SourceCode))
                    {
                        string name;
                        LogicalLibraryUnit unit = state.Document.LogicalUnit;
                        string sourceCode = state.Document.SourceCode;

                        unit.SourceCode = name = sourceCode;
                        code = name;
                    }
                    ThrowIfCancelled(cancellationTokenSource);

                    // Save and SaveAll share this path; only Save records the document's hash code
                    // in the manager.
                    if (saveType == "Save" || saveType == "SaveAll")
                    {
                        IsSavingUserFunction = true;
                        try
                        {
                            if (saveType == "Save")
                                FunctionLibraryManager.docHashCode = state.Document.GetHashCode();

                            // The dialog result is cleared before UpdateSaveState runs.
                            // Dispatcher.Invoke is synchronous, so UpdateSaveState on the
                            // auxiliary dispatcher finishes before PrepareSave runs on the UI
                            // thread.
                            saveDialogResult = null;
                            UIHelper.AuxDispatcher.Invoke(UpdateSaveState);
                            ThrowIfCancelled(cancellationTokenSource);
                            Dispatcher.Invoke(PrepareSave);
                            ThrowIfCancelled(cancellationTokenSource);

                            // CompileAll takes the document by ref and may replace it, so HasError
                            // is read from state.Document afterwards.
                            FunctionLibraryManager.CompileAll(ref state.Document, Document.Editor as FunctionLibraryEditor);
                            if (!state.Document.HasError)
                                state.Succeeded = true;

                            // Saving happens only when something changed. For example, if prev was
                            // false and the compile set HasError, the document is saved; if
                            // neither the flag nor the source changed, it is not.
                            if (prev != state.Document.HasError ||
                                (state.Document.LogicalUnit != null && code != state.Document.LogicalUnit.SourceCode))
                            {
                                Document.Save();
                            }

                            // DocumentSaved is raised even when the compile left errors;
                            // state.Succeeded is what records the failure.
                            if (DocumentSaved != null)
                                DocumentSaved.Invoke(this, new EventArgs());
                            ThrowIfCancelled(cancellationTokenSource);
                        }
                        catch (Exception)
                        {
                            IsSavingUserFunction = false;
                            throw;
                        }
                        // The inner catch resets the flag and rethrows every exception, including
                        // cancellation, so the outer handler deals with it and completion is not
                        // signalled.
                        IsSavingUserFunction = false;
                    }
                    else if (saveType == "SaveAs")
                    {
                        ThrowIfCancelled(cancellationTokenSource);
                        IsSavingUserFunction = true;
                        try
                        {
                            // RequestSaveAs runs on the UI thread and UpdateSaveAsState then runs
                            // on the auxiliary dispatcher. If the document's SaveCancel is set,
                            // the method returns early and skips state.Complete, but the finally
                            // block still runs.
                            Dispatcher.Invoke(RequestSaveAs);
                            ThrowIfCancelled(cancellationTokenSource);
                            UIHelper.AuxDispatcher.Invoke(UpdateSaveAsState);

                            if (((FunctionLibraryDocument)Document).SaveCancel)
                            {
                                IsSavingUserFunction = false;
                                return;
                            }

                            // The hash code is set only for the length of CompileAll and cleared
                            // afterwards, both here and in the catch.
                            FunctionLibraryManager.docHashCode = state.Document.GetHashCode();
                            ThrowIfCancelled(cancellationTokenSource);
                            FunctionLibraryManager.CompileAll(ref state.Document, Document.Editor as FunctionLibraryEditor);
                            FunctionLibraryManager.docHashCode = 0;

                            if (!state.Document.HasError)
                                state.Succeeded = true;

                            if (prev != state.Document.HasError ||
                                (state.Document.LogicalUnit != null && code != state.Document.LogicalUnit.SourceCode))
                            {
                                Document.Save();
                            }
                            ThrowIfCancelled(cancellationTokenSource);

                            if (DocumentSaved != null)
                                DocumentSaved.Invoke(this, new EventArgs());
                        }
                        catch (Exception)
                        {
                            FunctionLibraryManager.docHashCode = 0;
                            IsSavingUserFunction = false;
                            throw;
                        }
                        IsSavingUserFunction = false;
                    }
                    else if (saveType == "Verify")
                    {
                        ThrowIfCancelled(cancellationTokenSource);

                        // Verify builds a fresh compiler and groups all loaded documents by name,
                        // once for function libraries only and once for the whole project.
                        LogicalLibraryCompiler compiler =
                            (LogicalLibraryCompiler) new LogicalLibraryFactory()
                                .CreateLogicalLibraryCompiler();

                        IList<IDocument> documents = Document.Editor.LoadAllDocuments();

                        var openedFunctionLibs = documents.Where(d =>
                            d is FunctionLibraryDocument).GroupBy(d => d.Name,
                                d => d).ToList();
                        var project = documents.GroupBy(x => x.Name, y => y).ToList();
                        string name = Document.Name;
                        FunctionLibraryManager.LogMessages.Clear();
                        ThrowIfCancelled(cancellationTokenSource);

                        // Only the first function library group is compiled and validated, and its
                        // first document's name is passed for both name arguments.
                        if (openedFunctionLibs != null && openedFunctionLibs.Count > 0)
                        {
                            ThrowIfCancelled(cancellationTokenSource);
                            ILogicalUnit result = FunctionLibraryManager.Compile(
                                ref state.Document, openedFunctionLibs[0], false, compiler);
                            FunctionLibraryManager.Validate(ref state.Document, openedFunctionLibs[0].ElementAt(0).Name, compiler,
                                result, false, openedFunctionLibs[0].ElementAt(0).Name, project);
                        }
                        else
                        {
                            // When no function library is among the loaded documents, the current
                            // document is appended and the grouping is rebuilt, so the second
                            // attempt can find it.
                            ThrowIfCancelled(cancellationTokenSource);
                            documents.Add(state.Document);

                            openedFunctionLibs = documents.Where(d => d is FunctionLibraryDocument).GroupBy(d => d.Name, d => d).ToList();
                            project = documents.GroupBy(x => x.Name, y => y).ToList();
                            name = Document.Name;
                            FunctionLibraryManager.LogMessages.Clear();

                            if (openedFunctionLibs != null && openedFunctionLibs.Count > 0)
                            {
                                ILogicalUnit result = FunctionLibraryManager.Compile(ref state.Document, openedFunctionLibs[0], false, compiler);
                                FunctionLibraryManager.Validate(ref state.Document, openedFunctionLibs[0].ElementAt(0).Name, compiler, result, false, openedFunctionLibs[0].ElementAt(0).Name, project);
                            }
                        }

                        ThrowIfCancelled(cancellationTokenSource);
                        // Messages gathered from compile and validation are logged as warnings and
                        // then cleared, so they do not carry over into the next command.
                        FunctionLibraryManager.GatherMessages();

                        foreach (MessageData message in FunctionLibraryManager.LogMessages)
                            Logger.Log(MessageSeverity.WARNING, message);
                        FunctionLibraryManager.LogMessages.Clear();

                        if (state.Document != null && !state.Document.HasError)
                        {
                            // Completion is logged, and success set, only when the document exists
                            // and has no error; otherwise Succeeded stays false.
                            MessageData complete = new MessageData(StringTable.Verify_Complete, name);
                            Logger.Log(MessageSeverity.INFO, complete);
                            state.Succeeded = true;
                        }
                    }
                    else if (saveType == "ExportUserFunction")
                    {
                        // The export handler runs on the UI thread with null sender and event
                        // arguments.
                        Dispatcher.Invoke(() => SaveUserFunBtn(null!, null!));
                    }
                    else if (saveType == "ImportUserFunction")
                    {
                        Dispatcher.Invoke(ImportUserFunction);
                    }

                    // This is reached by every branch that did not return or throw; a cancellation
                    // or an exception skips it.
                    UIHelper.AuxDispatcher.Invoke(state.Complete);
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception ex)
                {
                    // Errors other than thread abort and thread interruption are logged, and none
                    // of them reach the caller.
                    if (!(ex is ThreadAbortException) && !(ex is ThreadInterruptedException))
                        Logger.Log(MessageSeverity.ERROR, ex);
                }
            }
            finally
            {
                // The entry is looked up by this view's hash code, and its CallingObj is cleared
                // on every exit path, including the SaveAs early return.
                if (FunctionLibraryManager.callingEditors.ContainsKey(this.GetHashCode()))
                    FunctionLibraryManager.callingEditors[this.GetHashCode()].CallingObj = null;
            }
        }
    }
}
