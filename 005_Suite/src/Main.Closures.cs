/*
 * Nested helper classes of the partial Main window. Each one captures state such as the owner
 * window, dock content, event arguments or a language name, and exposes a method that is run
 * later, for example as a thread entry point or a dispatcher callback. The save helpers pass their
 * content to Owner's save methods; two of them log failures instead of throwing. ValidationRunner
 * gathers documents from the editors into the validation dialog and validates them one at a time
 * on STA threads through DocumentValidator and ScriptDocumentValidator, which share the runner's
 * error count and cancel source. It compiles the function library, alarm and PHI documents between
 * its two phases and ends by logging summary counts. The file-system helpers react to change,
 * delete and rename events by updating opened views, templates and the startup screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AvalonDock;
using Editors;
using FunctionLibrary;
using Graphics.DockableWindows;
using Kernel.Messages;
using WPFHelpers;

namespace Suite
{
    public partial class Main : INotifyPropertyChanged
    {
		#region Save Documents

        private sealed partial class DockSaveContext
        {
            /// <summary>
            /// Passes the captured Content to Owner.dockManager_String3. Any exception is caught
            /// and logged at ERROR level with the owner's name and the exception message, so a
            /// failed save does not reach the code that invoked this callback.
            /// </summary>
            internal void SaveContent()
            {
                try
                {
                    Owner.dockManager_String3(Content);
                }
                catch (Exception ex)
                {
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR,
                        new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SaveHTML_Error, Owner.Name, ex.Message), Owner.Name));
                }
            }
        }

        /// <summary>
        /// Saves a whole list of dock contents in one call. It uses the same error logging as the
        /// single-content save, so one failure is reported once for the list rather than per item.
        /// </summary>
        private sealed class DockSaveAllContext
        {
            public Main Owner;
            public List<DockableContent> Contents;

            internal void SaveContents()
            {
                try
                {
                    Owner.SaveDockableContents(Contents);
                }
                catch (Exception ex)
                {
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR,
                        new Kernel.Messages.MessageData(string.Format(ConfigSuite.Internationalization.StringTable.SaveHTML_Error, Owner.Name, ex.Message), Owner.Name));
                }
            }
        }

        /// <summary>
        /// Makes the same SaveDockableContents call as DockSaveAllContext but has no try/catch, so
        /// exceptions reach whoever invokes SaveAllContents.
        /// </summary>
        private sealed class DockSaveAllDispatcher
        {
            public Main Owner;
            public List<DockableContent> Contents;

            internal void SaveAllContents()
            {
                Owner.SaveDockableContents(Contents);
            }
        }

		#endregion

		#region Language, display and layout

        private sealed class LanguageChangeContext
        {
            public Main Owner;
            public string LanguageName;

            /// <summary>
            /// Calls ApplyLanguageSelection with the restart-needed text and a not-found text
            /// formatted with the captured LanguageName.
            /// </summary>
            internal void ShowLanguageNotFound()
            {
                Owner.ApplyLanguageSelection(LanguageName,
                    ConfigSuite.Internationalization.StringTable.ChangeLanguage_NeedToRestartApplication2,
                    string.Format(ConfigSuite.Internationalization.StringTable.ChangeLanguage_LanguageNotFound2, LanguageName));
            }
        }

        private sealed class DisplayModeScan
        {
            public Main.DEVMODE DeviceMode;
            public Func<Size, bool> MatchesScreenSize;

            /// <summary>
            /// Matches only when both dimensions equal the device mode's pixel size exactly. For
            /// example, a 1920x1080 size matches a 1920x1080 mode but not a 1920x1200 one.
            /// </summary>
            internal bool MatchesDeviceSize(Size size)
            {
                return size.Width == DeviceMode.dmPelsWidth && size.Height == DeviceMode.dmPelsHeight;
            }
        }

        private sealed class LayoutLoader
        {
            public Main Owner;
            public Dictionary<string, string> Parameters;

            /// <summary>
            /// Parameters is captured when the loader is built, but dockManager and Editors are
            /// read from Owner at the moment LoadLayout runs.
            /// </summary>
            internal void LoadLayout()
            {
                Owner.RestoreLayout(Owner.dockManager, Owner.Editors, Parameters);
            }
        }

		#endregion

		#region Validation

        /// <summary>
        /// Shared state for one validation run. The validators reach Owner and CancelSource through
        /// their Runner field, and ScriptDocumentValidator adds to ErrorCount. DocumentCount is set
        /// to the size of the second phase, and WasLanguageEnabled is restored when the run ends.
        /// </summary>
        private sealed class ValidationRunner
        {
            public Main Owner;
            public CancellationTokenSource CancelSource;
            public int DocumentCount;
            public int ErrorCount;
            public object Sender;
            public bool WasLanguageEnabled;

            /// <summary>
            /// Runs in this order: wait for the dialog, collect documents, validate function
            /// library documents, compile, validate the remaining documents, finish the dialog,
            /// then log the counts. Every exit, including the early returns, passes through the
            /// outer finally.
            /// </summary>
            internal void RunValidation()
            {
                try
                {
                    Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                        ConfigSuite.Internationalization.StringTable.GeneralValidation_InitializeValidation);

                    // A fresh list replaces any thread list left from an earlier run.
                    Owner.BackgroundThreads = new List<Thread>();

                    // Polls every 100 ms, with no timeout, until the dialog exists and accepts
                    // documents. It blocks the thread running this method.
                    while (Main.ValidateAppDialog == null || !Main.ValidateAppDialog.CanAddDocuments)
                    {
                        Thread.Sleep(100);
                    }

                    try
                    {
                        // FirstOrDefault on a dictionary returns a default pair with a null Value
                        // when no editor matches, so the document list is null for that editor.
                        KeyValuePair<String, IEditor> functionLibrar = Owner.Editors.FirstOrDefault(pair => { return pair.Value is FunctionLibraryEditor; });
                        // When no editor matched, Value is null, so the null-conditional leaves
                        // the document list null instead of throwing.
                        IList<IDocument> functionLibraryvalidatedDocs = functionLibrar.Value?.LoadAllDocuments();
                        KeyValuePair<String, IEditor> alarm = Owner.Editors.FirstOrDefault(pair => { return pair.Value is AlarmsEditor.AEditor; });
                        IList<IDocument> alarmValidatedDocs = alarm.Value?.LoadAllDocuments();
                        KeyValuePair<String, IEditor> phiFuncton = Owner.Editors.FirstOrDefault(pair => { return pair.Value is ZentaDex.PHIFunctionLibraryEditor; });
                        IList<IDocument> phiFunctionValidatedDocs = phiFuncton.Value?.LoadAllDocuments();

                        // A null Key means no editor of that type was found, so nothing is added
                        // for it.
                        if (functionLibrar.Key != null)
                            Main.ValidateAppDialog.FuncLibDocumentsToVerify.AddRange(functionLibraryvalidatedDocs);

                        if (alarm.Key != null)
                            Main.ValidateAppDialog.DocumentsToVerify.AddRange(alarmValidatedDocs);

                        // The PHI function documents are added under the PHI editor's Key check.
                        if (phiFuncton.Key != null)
                            Main.ValidateAppDialog.DocumentsToVerify.AddRange(phiFunctionValidatedDocs);

                        // Documents of every other editor go to DocumentsToVerify. Function
                        // library, alarm and PHI documents were handled above, and script, events
                        // and tags editors add nothing here.
                        foreach (IEditor editor in Owner.Editors.Values)
                        {
                            if (editor is FunctionLibraryEditor
                                || editor is ScriptEditor.SEditor
                                || editor is EventsEditor.Events_Editor
                                || editor is TagsEditor.TEditor
                                || editor is ZentaDex.PHIFunctionLibraryEditor
                                || editor is AlarmsEditor.AEditor)
                            {
                                continue;
                            }

                            Main.ValidateAppDialog.DocumentsToVerify.AddRange(editor.LoadAllDocuments());
                        }

                        // Phase one: each function library document is validated on its own
                        // thread. The list count is re-read on every pass.
                        for (int i = 0; i < Main.ValidateAppDialog.FuncLibDocumentsToVerify.Count; i++)
                        {
                            // A new validator is made per document, and it points back to this
                            // runner for Owner and CancelSource.
                            DocumentValidator validator = new DocumentValidator();
                            validator.Runner = this;
                            // If the dialog has been closed, the run stops here. The summary
                            // logging below is skipped, but the outer finally still resets the
                            // flags.
                            if (Main.ValidateAppDialog == null)
                            {
                                return;
                            }

                            validator.Document = Main.ValidateAppDialog.FuncLibDocumentsToVerify[i];
                            try
                            {
                                // Each document's token source is registered in the owner's
                                // listValidateTokenSource.
                                CancellationTokenSource src = new CancellationTokenSource();
                                Owner.listValidateTokenSource.Add(src);
                                Thread myNewThread = new Thread(validator.ValidateDocument);
                                // The apartment state has to be set before Start; calling
                                // SetApartmentState on a started thread throws.
                                myNewThread.SetApartmentState(ApartmentState.STA);
                                myNewThread.Start();
                                Owner.BackgroundThreads.Add(myNewThread);

                                try
                                {
                                    // Joining every listed thread right after starting one means
                                    // at most one validator runs at a time. Clearing the list
                                    // afterwards leaves it holding only the next thread. Join
                                    // failures are swallowed.
                                    foreach (Thread item in Owner.BackgroundThreads)
                                    {
                                        item.Join();
                                    }
                                    Owner.BackgroundThreads.Clear();
                                }
                                catch (OperationCanceledException)
                                {

                                }
                                catch
                                {

                                }

                                if (Main.ValidateAppDialog == null)
                                {
                                    return;
                                }
                                // The release is queued asynchronously at Send priority on the
                                // owner's dispatcher, and WPFHelper.DoEvents is called right after
                                // it.
                                Owner.Dispatcher.BeginInvoke(new Action(validator.ReleaseDocument), DispatcherPriority.Send, new object[] { });
                                WPFHelper.DoEvents();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Only the first function library document is compiled, together with its
                        // editor. The as-cast yields null if that document is not a
                        // FunctionLibraryDocument.
                        if (functionLibraryvalidatedDocs != null && functionLibraryvalidatedDocs.Count > 0)
                        {
                            var FLDoc = functionLibraryvalidatedDocs[0] as FunctionLibraryDocument;
                            FunctionLibraryManager.CompileAll(ref FLDoc, functionLibrar.Value as FunctionLibraryEditor);
                        }

                        // The CompilingApplication flag brackets the builds of the first alarm
                        // document and the first PHI document.
                        Kernel.Logic.LogicalCompiler.CompilingApplication = true;
                        if (alarmValidatedDocs != null && alarmValidatedDocs.Count > 0)
                            alarmValidatedDocs[0].BuildDll(false);
                        if (phiFunctionValidatedDocs != null && phiFunctionValidatedDocs.Count > 0)
                            phiFunctionValidatedDocs[0].BuildDll(false);
                        Kernel.Logic.LogicalCompiler.CompilingApplication = false;

                        // The count is captured once, before the loop, and DocumentCount keeps it
                        // for the summary log.
                        int count = Main.ValidateAppDialog.DocumentsToVerify.Count;
                        DocumentCount = count;
                        for (int i = 0; i < count; i++)
                        {
                            // Phase two follows the same start, join, release pattern with
                            // ScriptDocumentValidator, which also adds to ErrorCount.
                            ScriptDocumentValidator validator = new ScriptDocumentValidator();
                            validator.Runner = this;
                            if (Main.ValidateAppDialog == null)
                            {
                                return;
                            }

                            validator.Document = Main.ValidateAppDialog.DocumentsToVerify[i];
                            try
                            {
                                CancellationTokenSource src = new CancellationTokenSource();
                                Owner.listValidateTokenSource.Add(src);
                                Thread myNewThread = new Thread(validator.ValidateScriptDocument);
                                myNewThread.SetApartmentState(ApartmentState.STA);
                                myNewThread.Start();
                                Owner.BackgroundThreads.Add(myNewThread);

                                try
                                {
                                    foreach (Thread item in Owner.BackgroundThreads)
                                    {
                                        item.Join();
                                    }
                                    Owner.BackgroundThreads.Clear();
                                }
                                catch (OperationCanceledException)
                                {

                                }
                                catch
                                {

                                }

                                if (Main.ValidateAppDialog == null)
                                {
                                    return;
                                }
                                Owner.Dispatcher.BeginInvoke(new Action(validator.ReleaseScriptDocument), DispatcherPriority.Send, new object[] { });
                                WPFHelper.DoEvents();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // With these flags cleared, DocumentValidator no longer skips BuildDll for
                        // function library or script documents on a later run.
                        FunctionLibraryDocument.DocumentsCompiled = false;
                        ScriptEditor.SDocument.DocumentsCompiled = false;

                        // Only when the dialog is still open: the progress value is bumped, the
                        // finishing text is shown, Owner.DialogClosing is unregistered, and the
                        // finish messages are set synchronously on the dialog's own dispatcher.
                        if (Main.ValidateAppDialog != null)
                        {
                            Main.ValidateAppDialog.ProgressBarIncr = Main.ValidateAppDialog.ProgressBarIncr + 1;
                            Main.ValidateAppDialog.Description = ConfigSuite.Internationalization.StringTable.CompileValidateApp_Finishing;

                            Main.ValidateAppDialog.UnregisterOnDialogClosing(Owner.DialogClosing);
                            Main.ValidateAppDialog.Dispatcher.Invoke(() => Main.ValidateAppDialog.SetFinishMessages(Main.ValidateAppDialog.ListOutputMessage,
                                Main.ValidateAppDialog.SuccessMsgExec_Output, Main.ValidateAppDialog.FinalMsgExec_Output));
                        }

                        // The success path clears IsSaving and ValidatingApplication. The catch
                        // below resets only ValidatingApplication.
                        Owner.IsSaving = false;

                        Kernel.Logic.LogicalCompiler.ValidatingApplication = false;
                    }
                    catch (Exception)
                    {
                        Kernel.Logic.LogicalCompiler.ValidatingApplication = false;
                    }

                    // Picks a zero, singular or plural summary. For example, two script documents
                    // that each produced 5 messages add 2 each, so ErrorCount is 4 and the plural
                    // text is used.
                    if (ErrorCount == 0)
                    {
                        Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                            ConfigSuite.Internationalization.StringTable.MsgZeroErro.ToString());
                    }
                    else if (ErrorCount == 1)
                    {
                        Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                            string.Format(ConfigSuite.Internationalization.StringTable.MsgQtdErroSingle.ToString(), Convert.ToString(ErrorCount)));
                    }
                    else if (ErrorCount > 1)
                    {
                        Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                            string.Format(ConfigSuite.Internationalization.StringTable.MsgQtdErro.ToString(), Convert.ToString(ErrorCount)));
                    }

                    // The document count is always logged. It stays 0 if the run failed before
                    // phase two, and in that case the finalize line is not written.
                    Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                        string.Format(ConfigSuite.Internationalization.StringTable.MsgQddMsg.ToString(), Convert.ToString(DocumentCount)));

                    if (DocumentCount > 0)
                    {
                        Kernel.Helpers.BuildLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO,
                            ConfigSuite.Internationalization.StringTable.GeneralValidation_FinalizeValidation);
                    }
                    WPFHelper.DoEvents();
                }
                catch (ThreadAbortException)
                {

                }
                catch (Exception)
                {
                    // Any other exception makes the runner call OnValidateProjectClick with the
                    // stored Sender and a new RoutedEventArgs.
                    RoutedEventArgs e = new RoutedEventArgs();
                    Owner.OnValidateProjectClick(Sender, e);
                }
                finally
                {
                    // Runs on every exit. It clears CompilingApplication and restores
                    // IsLanguageEnabled to the value captured before the run.
                    Kernel.Logic.LogicalCompiler.CompilingApplication = false;
                    Kernel.Helpers.LanguageHelper.IsLanguageEnabled = WasLanguageEnabled;
                    WPFHelper.DoEvents();
                }
            }
        }

        /// <summary>
        /// Validates and builds one function library document for ValidationRunner's first phase,
        /// then disposes it on the UI dispatcher.
        /// </summary>
        private sealed class DocumentValidator
        {
            public IDocument Document;
            public ValidationRunner Runner;

            /// <summary>
            /// Order of steps: cancel check, starting notification, opening message, Validate,
            /// closing message, blank separator, then BuildDll unless the document type's
            /// DocumentsCompiled flag is set. The finally always publishes the collected messages
            /// and the finished notification.
            /// </summary>
            internal void ValidateDocument()
            {
                List<MessageData> messageDatas = new List<MessageData>();
                WPFHelper.DoEvents();
                try
                {
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);
                    messageDatas.Clear();

                    Runner.Owner.OnDocumentValidationStarting(Document);
                    messageDatas.Add(new MessageData(
                                string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_InitializeDocumentValidation,
                                Document.FullNameDocument), Document.FullNameDocument));
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);

                    Document.Validate(ref messageDatas, Runner.Owner.HasValidationErrors);
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);

                    // The count excludes the opening line. For example, the opening line plus 2
                    // messages from Validate gives Count 3, so 2 is reported.
                    messageDatas.Add(new MessageData(
                                string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_FinalizeDocumentValidation,
                                Document.FullNameDocument, messageDatas.Count - 1), Document.FullNameDocument));
                    messageDatas.Add(new MessageData("", ""));

                    // Documents of any other type always reach BuildDll. These three types skip it
                    // once their static compiled flag is set.
                    if (Document is FunctionLibraryDocument)
                    {
                        if (FunctionLibraryDocument.DocumentsCompiled)
                        {
                            return;
                        }
                    }
                    else if (Document is ScriptEditor.SDocument)
                    {
                        if (ScriptEditor.SDocument.DocumentsCompiled)
                        {
                            return;
                        }
                    }
                    else if (Document is EventsEditor.EventsDocument)
                    {
                        if (EventsEditor.EventsDocument.DocumentsCompiled)
                        {
                            return;
                        }
                    }

                    Kernel.Logic.LogicalCompiler.CompilingApplication = true;
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);
                    Document.BuildDll(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and any other failure end the method quietly, and the finally
                    // still publishes whatever messages were gathered.
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    Kernel.Logic.LogicalCompiler.CompilingApplication = false;
                    // The handler receives a copy of the message list made by ToList.
                    Kernel.Messages.MessageData.onBuildOutputValidationMessages(messageDatas.ToList());
                    Runner.Owner.OnDocumentValidationFinished(Document);
                    WPFHelper.DoEvents();
                }
            }

            /// <summary>
            /// Disposes the document and drops the reference. A full collection is forced when
            /// DocumentIndex is a multiple of 10 (0, 10, 20 and so on). The build panel's refresh
            /// handler is then invoked synchronously on its dispatcher.
            /// </summary>
            internal void ReleaseDocument()
            {
                Document.Dispose();
                Document = null;
                if (Main.ValidateAppDialog != null && Main.ValidateAppDialog.DocumentIndex % 10 == 0)
                    GC.Collect();

                Runner.Owner.BuildDockPanel.Dispatcher.Invoke(Runner.Owner.BuildDockPanel.m_refreshWindowHandler, null);
            }
        }

        /// <summary>
        /// Used for the second phase. It differs from DocumentValidator in three ways: it adds to
        /// ErrorCount, has no cancel check right after Validate, and returns before BuildDll for
        /// script and events documents instead of consulting the compiled flags.
        /// </summary>
        private sealed class ScriptDocumentValidator
        {
            public IDocument Document;
            public ValidationRunner Runner;

            internal void ValidateScriptDocument()
            {
                List<MessageData> messageDatas = new List<MessageData>();

                try
                {
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);
                    messageDatas.Clear();

                    Runner.Owner.OnDocumentValidationStarting(Document);
                    messageDatas.Add(new MessageData(
                                string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_InitializeDocumentValidation,
                                Document.FullNameDocument), Document.FullNameDocument));
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);

                    Document.Validate(ref messageDatas, Runner.Owner.HasValidationErrors);

                    messageDatas.Add(new MessageData(
                                string.Format(ConfigSuite.Internationalization.StringTable.GeneralValidation_FinalizeDocumentValidation,
                                Document.FullNameDocument, messageDatas.Count - 1), Document.FullNameDocument));
                    messageDatas.Add(new MessageData("", ""));
                    try
                    {
                        // The three fixed entries (opening, closing and blank) are subtracted, so
                        // every message Validate added counts. For example, 5 entries add 2 to
                        // ErrorCount.
                        if (messageDatas.Count > 3)
                        {
                            Runner.ErrorCount += (messageDatas.Count - 3);
                        }
                    }
                    catch { }

                    // The flag is set before the type checks, so documents that return early still
                    // pass through the finally that clears it.
                    Kernel.Logic.LogicalCompiler.CompilingApplication = true;
                    Runner.Owner.ThrowIfCancelled(Runner.CancelSource);

                    if (Document is ScriptEditor.SDocument)
                        return;

                    else if (Document is EventsEditor.EventsDocument)
                        return;

                    Document.BuildDll(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    Kernel.Logic.LogicalCompiler.CompilingApplication = false;
                    Kernel.Messages.MessageData.onBuildOutputValidationMessages(messageDatas.ToList());
                    Runner.Owner.OnDocumentValidationFinished(Document);
                    WPFHelper.DoEvents();
                }
            }

            /// <summary>
            /// Same release steps as ReleaseDocument: dispose, forced collection every tenth index,
            /// then a synchronous panel refresh.
            /// </summary>
            internal void ReleaseScriptDocument()
            {
                Document.Dispose();
                Document = null;
                if (Main.ValidateAppDialog != null && Main.ValidateAppDialog.DocumentIndex % 10 == 0)
                    GC.Collect();

                Runner.Owner.BuildDockPanel.Dispatcher.Invoke(Runner.Owner.BuildDockPanel.m_refreshWindowHandler, null);
            }
        }

		#endregion

		#region File system changes

        private sealed class FileChangeContext
        {
            public Main Owner;
            public FileSystemEventArgs Args;

            /// <summary>
            /// Refreshes the view only if one is open for the changed path; otherwise the change is
            /// ignored.
            /// </summary>
            internal void UpdateOpenedView()
            {
                IView view = Owner.dockManager.isOpened(Args.FullPath);
                if (view != null)
                {
                    view.UpdateData();
                }
            }
        }

        private sealed class OpenedViewLookup
        {
            public IView View;
            public FileChangeContext Handler;

            /// <summary>
            /// Stores the lookup result in View so the caller can read it after this runs. It uses
            /// the path from Handler's event arguments.
            /// </summary>
            internal void FindOpenedView()
            {
                View = Handler.Owner.dockManager.isOpened(Handler.Args.FullPath);
            }
        }

        private sealed class FileDeleteContext
        {
            public Main Owner;
            public FileSystemEventArgs Args;

            internal void RefreshStyleTemplates()
            {
                // Reloads the tree view's templates after a delete.
                Owner.treeViewDock.Tree.RefreshTemplates();
            }

            /// <summary>
            /// The selected screen name is read before LoadStartupScreens rebuilds the list. If the
            /// deleted file equals that name plus ".gra", for example a selection "Home" and a
            /// deleted "Home.gra", the selection falls back to index 0 and a warning is logged.
            /// </summary>
            internal void ResetStartupScreen()
            {
                string selectedScreen = "";
                if (Owner.cmbStartupScreen.SelectedValue != null)
                {
                    // The selected item is cast to ContentControl, and its Content text is the
                    // screen name.
                    selectedScreen = ((ContentControl)Owner.cmbStartupScreen.SelectedValue).Content.ToString();
                }

                Owner.LoadStartupScreens();

                if (!string.IsNullOrEmpty(selectedScreen) && selectedScreen + ".gra" == Args.Name)
                {
                    Owner.cmbStartupScreen.SelectedIndex = 0;
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN,
                        string.Format(ConfigSuite.Internationalization.StringTable.Graphics_StartupScreenNotFound, Args.Name));
                }
            }

            internal void MarkMissingFile()
            {
                IView view = Owner.dockManager.isOpened(Args.FullPath);
                // The document is marked only when a view is open and the file is really gone at
                // the time this runs. It is then flagged as having no file and as dirty.
                if (view != null && !File.Exists(Args.FullPath))
                {
                    IDocument document = view.Document;
                    if (document != null)
                    {
                        document.HasFile = false;
                        document.IsDirty = true;
                    }
                }
            }
        }

        private sealed class DriverStructureContext
        {
            public string DataType;

            /// <summary>
            /// Deserializes the string and returns true when its DataType differs from the captured
            /// one, which lets this method serve as a filter predicate.
            /// </summary>
            internal bool IsOtherDataType(string s)
            {
                return Kernel.Helpers.Drivers.DriverStructure.Deserialize(s).DataType != DataType;
            }
        }

        private sealed class FileRenameHandler
        {
            public Main Owner;
            public RenamedEventArgs Args;

            internal void RenameOpenedDocument()
            {
                // Looks up the view by the old path and renames its document to the new path.
                // Nothing happens if no view is open.
                Owner.dockManager.isOpened(Args.OldFullPath)?.Document.Rename(Args.FullPath);
            }

            internal void UpdateGraphicsDocName()
            {
                // Looks up the view under the new path, unlike RenameOpenedDocument, and acts only
                // for a graphics dock whose gView is set.
                GraphicsDock graphicsDock = Owner.dockManager.isOpened(Args.FullPath) as GraphicsDock;
                if (graphicsDock != null && graphicsDock.gView != null)
                {
                    graphicsDock.gView.UpdateDocName();
                }
            }
        }

		#endregion

        private sealed partial class DialogHolder
        {
            public Suite.Dialogs.InitialUserDeleteDlg DeleteDialog;
        }
    }
}
