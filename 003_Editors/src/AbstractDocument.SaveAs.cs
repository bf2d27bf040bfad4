/*
 * Validates the name chosen in a Save As file dialog, saves device documents under a new folder,
 * keeps a subscriber list for reserved-word requests, and renames and saves a document under a new
 * file name. The dialog handler first merges any extra reserved words from UpdateReservedWords
 * into a ReservedWords helper. It then checks the name against that helper, a length limit, a
 * path-syntax pattern and the editor's root folder, and cancels the dialog at the first check that
 * fails. The reserved-word event keeps its delegate in _updateReservedWords, which is read by
 * RegisterOnUpdateReservedWords, UnregisterOnUpdateReservedWords and OnUpdateReservedWords.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers.Dialogs;
using Paths = Kernel.Helpers.Paths;

namespace Editors
{
    public abstract partial class AbstractDocument : IDocument, System.ComponentModel.INotifyPropertyChanging,
        System.ComponentModel.INotifyPropertyChanged, ISelectable, IDisposable
    {
        /// <summary>
        /// Handles the dialog's FileOk event: setting e.Cancel to true keeps the dialog open so the
        /// user can pick another name, and returning without setting it lets the save go ahead.
        /// </summary>
        public virtual void SaveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var saveFileDialog = sender as SaveFileDialog;
            // A sender that is not a SaveFileDialog skips all checks and leaves e.Cancel
            // unchanged, so the dialog closes.
            if (saveFileDialog == null) return;

            try
            {
                var helper = new ReservedWords();

                #region [UpdateReserveWords]
                // The base UpdateReservedWords returns null, so the helper's word lists are only
                // extended when a derived document overrides it.
                var lReservedWords = UpdateReservedWords();
                if (lReservedWords != null)
                    helper.UpdateReservedWords(lReservedWords);
                #endregion

                var expr = string.Empty;
                var newDocName = Paths.GetNameFromPath(saveFileDialog.FileName);

                // Both checks run before helper.Error is read below, so the message is chosen from
                // whatever error the helper holds after the second call.
                var correctName = helper.IsValid(newDocName, false);
                var correctInitialChar = helper.ValidNumber(newDocName);

                if (!correctName || !correctInitialChar)
                {
                    ReservedWordsErrors error = helper.Error;
                    // Maps the helper's error to a message; the service, graphic and trigger cases
                    // share one format string whose second argument names the kind of object, and
                    // any other error value gets the generic message.
                    switch (error)
                    {
                        case ReservedWordsErrors.ReservedWords:
                        case ReservedWordsErrors.WordWithAReservedWord:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord, newDocName);
                            break;
                        case ReservedWordsErrors.ObjectNames:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, newDocName);
                            break;
                        case ReservedWordsErrors.ReservedFileName:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, newDocName);
                            break;
                        case ReservedWordsErrors.CompilerReservedWords:
                            expr = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                            break;
                        case ReservedWordsErrors.NumberAsInitialChar:
                            expr = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                            break;
                        case ReservedWordsErrors.DllReservedWords:
                            expr = StringTable.SaveFile_InvalidKeyWord_DllReservedName;
                            break;
                        case ReservedWordsErrors.ServiceNames:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newDocName,
                                                    StringTable.SaveFile_InvalidKeyWord_ServiceName);
                            break;
                        case ReservedWordsErrors.GraphicNames:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newDocName,
                                                    StringTable.SaveFile_InvalidKeyWord_GraphicName);
                            break;
                        case ReservedWordsErrors.TriggerNames:
                            expr = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, newDocName,
                                                    StringTable.SaveFile_InvalidKeyWord_TriggerName);
                            break;
                        case ReservedWordsErrors.ReservedServiceNames:
                            expr = StringTable.SaveFile_InvalidKeyWord_ReservedFolderNames;
                            break;
                        default:
                            expr = StringTable.SaveFile_InvalidKeyWord_GenericMessage;
                            break;
                    }

                    CustomMessageBox.Show(Application.Current.MainWindow, expr,
                        StringTable.Invalid_DocumentName, MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    e.Cancel = true;
                    return;
                }

                // The limit applies to the name returned by Paths.GetNameFromPath, not to the full
                // path, so a 129-character name is rejected even in a short folder.
                if (newDocName.Length > 128)
                {
                    CustomMessageBox.Show(Application.Current.MainWindow,
                                          string.Format(StringTable.ExpressionSizeInvalid, 128),
                                          StringTable.Invalid_DocumentName, MessageBoxButton.OK,
                                          MessageBoxImage.Error);
                    e.Cancel = true;
                    return;
                }

                // This is the only check that also writes to the log before showing its message.
                if (!Kernel.Helpers.RegularExpressions.ValidPathSintax.IsMatch(newDocName))
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                               new MessageData(StringTable.Invalid_DocumentName, newDocName));

                    CustomMessageBox.Show(Application.Current.MainWindow,
                                          string.Format(StringTable.Invalid_DocumentName_Text, newDocName),
                                          StringTable.Invalid_DocumentName, MessageBoxButton.OK,
                                          MessageBoxImage.Error);

                    e.Cancel = true;
                    return;
                }

                // The trailing backslash stops a sibling folder with a longer name from matching,
                // e.g. Editor.Path "C:\Proj" does not match "C:\ProjOld\a.txt", though
                // "C:\Proj\sub\a.txt" does; because Contains is used, the match may occur anywhere
                // in the file name.
                var correctPath = saveFileDialog.FileName.Contains(Editor.Path + "\\");

                if (!correctPath)
                {
                    CustomMessageBox.Show(Application.Current.MainWindow,
                                            string.Format(StringTable.SaveFile_InvalidDirectory, Editor.Path),
                                            StringTable.SaveFile_InvalidDirectory_Caption, MessageBoxButton.OK,
                                            MessageBoxImage.Error);

                    e.Cancel = true;
                    return;
                }
            }
            catch (PathTooLongException)
            {
                // A PathTooLongException thrown by any step in the try block ends up here and also
                // cancels the dialog.
                CustomMessageBox.Show(Application.Current.MainWindow,
                                        StringTable.SaveFile_PathTooLong,
                                        StringTable.SaveFile_InvalidDirectory_Caption, MessageBoxButton.OK,
                                        MessageBoxImage.Error);

                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Saves this device as a sibling of its current folder, e.g. Folder "D:\Devices\Dev1" with
        /// new name "Dev2" gives "D:\Devices\Dev2\Dev2.chnl".
        /// </summary>
        public void SaveAsDevice()
        {
            var d = new DirectoryInfo(Folder);
            DirectoryInfo parentFolder = d.Parent;

            NewFileDlg dlg = new NewFileDlg(Name, parentFolder.FullName);

            dlg.ShowDialog();

            bool? result = dlg.DialogResult;

            // A cancelled or closed dialog leaves a null or false result, and then nothing is
            // changed or saved.
            if (result.HasValue && result.Value)
            {
                string newDocName = dlg.NewDocName;
                string folder = System.IO.Path.Combine(parentFolder.FullName, newDocName);

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // Path is assigned before Save and before the two notifications, which both
                // receive the new path.
                Path = System.IO.Path.Combine(folder, newDocName + ".chnl");

                Save();

                OnRenameDocument(Path, null);
                OnCreateChannellEvent(Path, parentFolder.FullName);
            }
        }

        /// <summary>
        /// Custom accessors replace the compiler-generated ones and update _updateReservedWords
        /// with a compare-and-swap loop instead of a lock.
        /// </summary>
        public event UpdateReservedWordsEnvetHandler UpdateReservedWordsEnvet
        {
            add
            {
                UpdateReservedWordsEnvetHandler current = _updateReservedWords;
                UpdateReservedWordsEnvetHandler previous;
                do
                {
                    previous = current;
                    var combined = (UpdateReservedWordsEnvetHandler)Delegate.Combine(previous, value);
                    // Publishes the combined list only if _updateReservedWords still holds the value read
                    // at the start of this pass. If another thread changed it in between, the loop
                    // retries on the newer value, so no concurrent subscription is lost without a
                    // lock.
                    current = Interlocked.CompareExchange(ref _updateReservedWords, combined, previous);
                } while (current != previous);
            }
            remove
            {
                UpdateReservedWordsEnvetHandler current = _updateReservedWords;
                UpdateReservedWordsEnvetHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value; if value is not in the
                    // list, the same list is published again.
                    var reduced = (UpdateReservedWordsEnvetHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _updateReservedWords, reduced, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Any existing copies of the handler are removed before it is added, so after this call
        /// the handler appears in the list exactly once.
        /// </summary>
        public void RegisterOnUpdateReservedWords(UpdateReservedWordsEnvetHandler handler)
        {
            if (_updateReservedWords == null)
                UpdateReservedWordsEnvet += handler;
            else
            {
                UnregisterOnUpdateReservedWords(handler);
                UpdateReservedWordsEnvet += handler;
            }
        }
        /// <summary>
        /// Works on an invocation list captured once, so removals inside the loop do not change
        /// what is iterated; each entry with the same Target and Method triggers one removal, so a
        /// handler added twice is removed twice. The handler must be non-null whenever the list is
        /// non-null, since its Target and Method are read.
        /// </summary>
        public void UnregisterOnUpdateReservedWords(UpdateReservedWordsEnvetHandler handler)
        {
            if (_updateReservedWords != null)
            {
                Delegate[] Invocations = _updateReservedWords.GetInvocationList();

                for (int i = 0; i < Invocations.Length; ++i)
                {
                    Delegate hnd = Invocations[i];

                    // Find the matching static/instance invokation
                    if ((hnd.Target == handler.Target) && (hnd.Method == handler.Method))
                        UpdateReservedWordsEnvet -= handler;
                }
            }

        }
        /// <summary>
        /// Gives every subscriber the same new dictionary to fill, in invocation order, and returns
        /// it; with no subscribers the result is empty rather than null.
        /// </summary>
        protected Dictionary<ReservedWordsErrors, List<string>> OnUpdateReservedWords()
        {
            Dictionary<ReservedWordsErrors, List<string>> result = new Dictionary<ReservedWordsErrors, List<string>>();

            if (_updateReservedWords != null)
                _updateReservedWords(this, result);

            return result;
        }
        /// <summary>
        /// Override to return extra names per error category; a null result makes
        /// SaveFileDialog_FileOk use only the helper's own lists.
        /// </summary>
        public virtual Dictionary<ReservedWordsErrors, List<string>> UpdateReservedWords()
        {
            return null;
        }

        /// <summary>
        /// Folder is joined to filename without a separator, so it must end with one, e.g. Folder
        /// "C:\Proj\", filename "Main" and Extension "cfg" give "C:\Proj\Main.cfg"; the new Path is
        /// passed to Rename, and _hasFile is set before Save runs.
        /// </summary>
        public virtual void SaveAs(string filename)
        {
            Path = Folder + filename + "." + Extension;

            Rename(Path);

            _hasFile = true;

            Save();
        }
    }
}
