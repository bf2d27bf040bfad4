/*
 * Keeps the tree view in step with document created, deleted, renamed and changed events, and maps
 * a document path to the editor node that owns it. Each event kind has its own named system mutex,
 * a shared cancellation token source and token field. A public entry point cancels the previous
 * run of its kind and starts a new background task. That task checks its token, then does its tree
 * work on the UI thread through the Dispatcher. Abort methods take the same mutex and only cancel,
 * so a queued or pending run exits quietly.
 */
using AIBuilder;
using DatabaseEditor;
using DriverEditor;
using EventEditor;
using FunctionLibrary;
using HistoryEditors;
using ImagesEditor;
using Kernel.Helpers;
using Kernel.Misc;
using LanguageEditor;
using LicenseRegister;
using MachineLearningEditor;
using OPCHDAClientEditor;
using OPCDAClientEditor;
using OPCUAClientEditor;
using Output_Tabs;
using RecipeEditor;
using RuleBasedSystemEditor;
using ScriptEditor;
using Suite.Dock;
using Suite.Starters;
using ZentaDex.Libs;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using TagsEditor;
using TagsGroupEditor;
using TunnelingEditor;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for LogicalTreeView.xaml
    /// </summary>
    public partial class LogicalTreeView : Grid
    {
        #region AbortDocCreatedExectuion

        /// <summary>
        /// Cancels a pending created-document run without starting a new one. It takes the same
        /// named mutex as the created path, so it cannot interleave with code that swaps the
        /// created token source under that mutex.
        /// </summary>
        public void AbortDocCreatedExectuion()
        {
            Mutex _docCreatedMutex = null;

            try
            {
                bool createdNew;

                // The name makes this mutex visible to any code in any process that opens the same
                // name. When it is newly created, this thread owns it at once; when it already
                // exists, this thread is not the owner and must wait for it.
                _docCreatedMutex = new Mutex(true, "_docCreatedThreadID", out createdNew);
                if (!createdNew)
                    _docCreatedMutex.WaitOne();

                if (tokenSourceDocCreated is not null)
                    tokenSourceDocCreated.Cancel();
            }
            catch
            {//Some other exception
            }
            finally
            {
                // The mutex is released only when one was obtained, so a failure in the
                // constructor does not lead to a release call on null.
                if (_docCreatedMutex is not null)
                {
                    _docCreatedMutex.ReleaseMutex();
                    _docCreatedMutex = null;
                }
            }
        }

        #endregion AbortDocCreatedExectuion

        #region ExecuteDocCreated

        /// <summary>
        /// Runs on a pool thread that the created entry point starts. If its token is already
        /// cancelled, _cancelTask throws and the refresh is skipped.
        /// </summary>
        private void ExecuteDocCreated(string sPath)
        {
            try
            {
                _cancelTask(tokenDocCreated);
                // Invoke blocks this pool thread until the UI thread finishes. The main components
                // are redrawn only when RefreshExplorerDisplay returns true for the path.
                base.Dispatcher.Invoke(() =>
                {
                    if (Globals.RefreshExplorerDisplay(sPath))
                        DisplayMainComponents();
                });
            }
            catch (OperationCanceledException ex)
            {
                //No problem. Command was cancelled.
            }
            catch (Exception ex)
            {
                // Thread interrupts and aborts are swallowed along with cancellation; any other
                // exception is rethrown and faults the task.
                if (
                    !(ex is ThreadInterruptedException)
                    &&
                    !(ex is ThreadAbortException)
                    )
                {
                    throw;
                }
            }
            finally
            {
                // The field is cleared whether the run finished, was cancelled or failed, so the
                // next Abort call finds nothing to cancel.
                tokenSourceDocCreated = null;
            }
        }

        #endregion ExecuteDocCreated

        #region DocDeleted

        /// <summary>
        /// Starts a background removal of the folder at sPath. Each new call cancels the previous
        /// deleted run, so a burst of deletes for the same token field leaves only the latest one
        /// active.
        /// </summary>
        public void DocDeleted(string sPath)
        {
            Mutex _docDeletedMutex = null;

            try
            {
                bool createdNew;

                _docDeletedMutex = new Mutex(true, "_docDeletedThreadID", out createdNew);
                if (!createdNew)
                    _docDeletedMutex.WaitOne();

                // After cancelling, the thread pauses 100 ms before a new source replaces the
                // shared field.
                if (tokenSourceDocDeleted is not null)
                {
                    tokenSourceDocDeleted.Cancel();
                    Thread.Sleep(100);
                }

                // The source and its token are both stored so that ExecuteDocDeleted and
                // AbortDocDeletedExectuion see the same ones. Passing the token to Task.Run means
                // a task cancelled before it starts never runs at all.
                tokenDocDeleted = (tokenSourceDocDeleted = new CancellationTokenSource()).Token;
                Task.Run(() => ExecuteDocDeleted(sPath), tokenDocDeleted);
            }
            catch
            {
                //Some other exception
            }
            finally
            {
                if (_docDeletedMutex is not null)
                {
                    _docDeletedMutex.ReleaseMutex();
                    _docDeletedMutex = null;
                }
            }
        }

        #endregion DocDeleted

        #region AbortDocDeletedExectuion

        /// <summary>
        /// Cancel-only counterpart of DocDeleted under the same mutex name; no new task is started.
        /// </summary>
        public void AbortDocDeletedExectuion()
        {
            Mutex _docDeletedMutex = null;

            try
            {
                bool createdNew;

                _docDeletedMutex = new Mutex(true, "_docDeletedThreadID", out createdNew);
                if (!createdNew)
                    _docDeletedMutex.WaitOne();

                if (tokenSourceDocDeleted is not null)
                    tokenSourceDocDeleted.Cancel();
            }
            catch
            {
                //Some other exception
            }
            finally
            {
                if (_docDeletedMutex is not null)
                {
                    _docDeletedMutex.ReleaseMutex();
                    _docDeletedMutex = null;
                }
            }
        }

        #endregion AbortDocDeletedExectuion

        #region ExecuteDocDeleted

        private void ExecuteDocDeleted(string sPath)
        {
            try
            {
                _cancelTask(tokenDocDeleted);
                // DeleteFolder touches UI elements, so it runs on the Dispatcher thread while this
                // thread waits for it.
                base.Dispatcher.Invoke(() => DeleteFolder(sPath));
            }
            catch (OperationCanceledException ex)
            {
                //No problem. Command was cancelled.
            }
            catch (Exception ex)
            {
                if (
                    !(ex is ThreadInterruptedException)
                    &&
                    !(ex is ThreadAbortException)
                    )
                {
                    throw;
                }
            }
            finally
            {
                // The deleted token source is cleared in every outcome, matching the created and
                // changed runs.
                tokenSourceDocDeleted = null;
            }
        }

        #endregion ExecuteDocDeleted

        #region DocRenamed

        /// <summary>
        /// A rename is handled as a delete of the old path followed by a create of the new one,
        /// each through its own mutex and token.
        /// </summary>
        public void DocRenamed(string sOldPath, string sNewPath)
        {
            DocDeleted(sOldPath);
            DocCreated(sNewPath);
        }

        #endregion DocRenamed

        #region DocChanged

        /// <summary>
        /// Same cancel-then-restart pattern as DocDeleted, without the 100 ms pause after
        /// cancelling.
        /// </summary>
        public void DocChanged(string sPath)
        {
            Mutex _docChangedMutex = null;

            try
            {
                bool createdNew;

                _docChangedMutex = new Mutex(true, "_docChangedThreadID", out createdNew);
                if (!createdNew)
                    _docChangedMutex.WaitOne();

                if (tokenSourceDocChanged is not null)
                    tokenSourceDocChanged.Cancel();

                tokenDocChanged = (tokenSourceDocChanged = new CancellationTokenSource()).Token;
                Task.Run(() => ExecuteDocChanged(sPath), tokenDocChanged);
            }
            catch
            {
                //Some other exception
            }
            finally
            {
                if(_docChangedMutex is not null)
                {
                    _docChangedMutex.ReleaseMutex();
                    _docChangedMutex = null;
                }
            }
        }

        #endregion DocChanged

        #region AbortDocChangedExectuion

        public void AbortDocChangedExectuion()
        {
            Mutex _docChangedMutex = null;

            try
            {
                bool createdNew;

                _docChangedMutex = new Mutex(true, "_docChangedThreadID", out createdNew);
                if (!createdNew)
                    _docChangedMutex.WaitOne();

                if (tokenSourceDocChanged is not null)
                    tokenSourceDocChanged.Cancel();
            }
            catch
            {
                //Some other exception
            }
            finally
            {
                if (_docChangedMutex is not null)
                {
                    _docChangedMutex.ReleaseMutex();
                    _docChangedMutex = null;
                }
            }
        }

        #endregion AbortDocChangedExectuion

        /// <summary>
        /// Turns a requested cancellation into an OperationCanceledException, which each Execute
        /// method catches as a normal exit.
        /// </summary>
        private void _cancelTask(CancellationToken token)
        {
            if (token.IsCancellationRequested)
                token.ThrowIfCancellationRequested();
        }

        #region ExecuteDocChanged

        /// <summary>
        /// sPath only gates the work here: when it is null or empty nothing happens. Otherwise the
        /// display is refreshed for the path of the tree's current item, not for sPath.
        /// </summary>
        private void ExecuteDocChanged(string sPath)
        {
            try
            {
                _cancelTask(tokenDocChanged);
                if (!string.IsNullOrEmpty(sPath))
                {
                    base.Dispatcher.Invoke(() =>
                    {
                        // The refresh runs only when the current item is a LogicalTreeNode whose
                        // Path is non-empty; the return value of the refresh is not used.
                        if (_root.CurrentItem is LogicalTreeNode CurrentNode &&
                            CurrentNode is not null &&
                            CurrentNode.Path is not null &&
                            !string.IsNullOrEmpty(CurrentNode.Path))
                        {
                            Globals.RefreshExplorerDisplay(CurrentNode.Path);
                        }
                    });
                }
            }
            catch (OperationCanceledException ex)
            {
                //No problem. Command was cancelled.
            }
            catch (Exception ex)
            {
                if (
                    !(ex is ThreadInterruptedException)
                    &&
                    !(ex is ThreadAbortException)
                    )
                {
                    throw;
                }
            }
            finally
            {
                tokenSourceDocChanged = null;
            }
        }

        #endregion ExecuteDocChanged

        #region getEditorNode

        /// <summary>
        /// Returns null for an empty path, for a full name with fewer than two segments, or when no
        /// top-level node matches the first segment.
        /// </summary>
        public LogicalTreeNodeEditor getEditorNode(string sPath)
        {
            if (!string.IsNullOrEmpty(sPath))
            {
                string sFullName = Paths.GetFullNameFromPath(sPath);

                if (!string.IsNullOrEmpty(sFullName))
                {
                    // Both slash kinds are accepted. For example, "A/OPC UA/x" splits into "A",
                    // "OPC UA" and "x", so path is "A" and editor is "OPC UA".
                    var splits = sFullName.Split(new[] { '\\', '/' });
                    if (splits.Length < 2)
                        return null;

                    string path = splits[0];
                    string editor = splits[1];

                    // The first segment is looked up as a document directory. Only this top-level
                    // node decides whether a nested lookup is tried.
                    LogicalTreeNodeEditor LTNEditor = _root.FindChildByDocDirectory(path);
                    if (LTNEditor is null)
                        return null;

                    // Under a DriverEditor node, a second segment containing "OPC" or "Database"
                    // (case-sensitive), or equal to "PI", selects the child at "A\OPC UA" instead.
                    // That lookup may return null, and there is no fallback to the parent.
                    if (LTNEditor.Editor is DriverEditor.DriverEditor &&
                        (editor.Contains("OPC") || editor == "PI" || editor.Contains("Database")))
                        return _root.FindChildByDocDirectory(path + "\\" + editor);

                    // Under a TEditor node, a second segment containing "Tags Group" is resolved
                    // the same way, one level deeper.
                    if (LTNEditor.Editor is TEditor && editor.Contains("Tags Group"))
                        return _root.FindChildByDocDirectory(path + "\\" + editor);

                    // Any other second segment maps to the top-level node itself.
                    return LTNEditor;
                }
            }

            return null;
        }

        #endregion getEditorNode
    }
}
