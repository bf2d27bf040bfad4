/*
 * Part of GView: it orders resolutions, swaps an old trend for a new one as a single undoable
 * step, and exports the current document to HTML, raising static progress events along the way.
 * Export runs SaveHTMLDocument, then GDocumentToHTML, then GDocument.SaveHTML, all watching the
 * shared static tokenSource. ThreadCheckCancelled cancels that token and clears isSavingHTMLDoc. A
 * cancel that surfaces as OperationCanceledException is logged as a cancellation. Each exit path
 * raises a final update with finalize set to true and resets isSavingHTMLDoc.
 */
using System.Linq;
using System.Windows;
using System;
using Kernel.Drawing;
using Graphics.Events;
using ConfigSuite;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Kernel.BehaviourTree;
using Kernel.ActionHistory;
using System.Windows.Controls.Primitives;
using Editors;
using System.Xml.Serialization;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Runtime.CompilerServices;
using Kernel.Helpers;
using Newtonsoft.Json;
using Graphics.Mementos;
using Kernel;
using ConfigSuite.BaseElements;
using ConfigSuite.Helpers;
using ConfigSuite.ProjectSettings;
using Editors.TasksView;
using Editors.SymbolVersionsView;
using ImagesEditor;
using Kernel.Helpers.Extensions;
using Kernel.Messages;
using System.IO.Compression;
using Document = Editors.Document;
using TagsGroupEditor;
using Graphics.Converters;
using Graphics.HTML.Converters;
using Graphics.HTML.Objects;
using StringTable = ConfigSuite.Internationalization.StringTable;
using System.Diagnostics;
using WPFHelpers.Dialogs;
using Containers;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        #region Methods

        /// <summary>
        /// Width decides first, and height only breaks ties. For example, 1920x1080 against
        /// 1920x1200 gives -1, and 2560x720 against 1920x1200 gives 1 despite the smaller height.
        /// The sign convention fits a Comparison&lt;Size&gt; that sorts ascending.
        /// </summary>
        public static int CompareResolutions(Size size1, Size size2)
        {
            if (size1.Width > size2.Width)
            {
                return 1;
            }
            else if (size1.Width < size2.Width)
            {
                return -1;
            }
            else if (size1.Height > size2.Height)
            {
                return 1;
            }
            else if (size1.Height < size2.Height)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Tendencias y paste

        public void ConvertOldTrend(GTrend oldTrend, GTrendScottPlot newTrend)
        {
            if (oldTrend != null && newTrend != null)
            {
                // Groups the removal and the paste into one compound undo entry, so a single undo
                // restores the old trend.
                m_oUndoRedoHistory.BeginCompoundDo();
                ClearLastReference();
                // The z-index is read before RemoveObject because the old trend is no longer in
                // the view afterwards.
                int zindex = oldTrend.ZIndex;
                RemoveObject(oldTrend, -1);

                GraphicContainer uiData = new GraphicContainer();
                uiData.AddGraphicObject(newTrend);
                // Selection and markers are cleared before pasting; the code then takes the first
                // selected object as the pasted trend.
                ClearSelection();
                HideMarkers();
                paste(uiData, true);

                if (m_oSelectedObjects.Count > 0)
                {
                    // Moves the new trend back to the old trend's z-index so the stacking order of
                    // the drawing is kept.
                    MoveTo(m_oSelectedObjects[0], zindex);
                }

                m_oOriginalSize.Clear();
                m_oOriginalLocation.Clear();
                m_oUndoRedoHistory.EndCompoundDo();
            }
        }

        #endregion

        #region Saving

        private void SaveHTMLDocument(string documentPath)
        {
            GDocument document = null;
            MessageData messageData;
            try
            {
                CheckTaskCancelled();
                document = new GEditor().CreateDocument(documentPath) as GDocument;
                // Copies the open editor's dirty flag onto the newly created document so
                // GDocumentToHTML's save prompt reflects unsaved edits in the view.
                document.IsDirty = Document.IsDirty;
                CheckTaskCancelled();
                GDocumentToHTML(document);
            }
            catch (Exception ex)
            {
                // A cancellation is logged at info level with the cancel text, not as a failure.
                if (ex is OperationCanceledException)
                {
                    OnUpdateSaveHTMLDocs("", "", true);
                    isSavingHTMLDoc = false;
                    Logger.Log(LogLevel.MessageSeverity.INFO, StringTable.CancelHTMLProcess);
                }
                else
                {
                    // Other failures record the formatted message, the document name (or empty if
                    // creation failed), the path, and the exception text and stack trace.
                    messageData = new MessageData(
                                string.Format(StringTable.ErrorHTMLProcess, ex.Message),
                                document != null ? document.Name : "",
                                null,
                                documentPath);
                    messageData.m_sExceptionMessage = ex.Message;
                    messageData.m_sExceptionStackTrace = ex.StackTrace;
                    Logger.Log(LogLevel.MessageSeverity.INFO, messageData);
                    OnUpdateSaveHTMLDocs("", "", true);
                    isSavingHTMLDoc = false;
                }
            }
        }
        private void GDocumentToHTML(GDocument document)
        {
            string msg;

            if (document.IsDirty)
            {
                // Answering Yes saves the view's own Document, not the new instance. Answering No
                // lets the export continue without saving.
                if (CustomMessageBox.Show(StringTable.Save_before_HTML_question, StringTable.SaveHTMLDoc, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Document.Save();
                    Document.IsDirty = false;
                }
            }
            try
            {
                CheckTaskCancelled();
                // Per-object progress from the document is forwarded as document-level updates
                // through OnUpdateSaveHTMLObjects_Events while SaveHTML runs.
                document.RegisterOnUpdateSaveHTMLObjects(OnUpdateSaveHTMLObjects_Events);
                // Listeners learn the total from the document's item count before any per-object
                // update arrives.
                OnStartSaveHTMLDocs(document.Items.Count);
                CheckTaskCancelled();
                document.SaveHTML(tokenSource: tokenSource, rename: false);
                document.UnregisterOnUpdateSaveHTMLObjects(OnUpdateSaveHTMLObjects_Events);
                msg = string.Format(StringTable.HTMLFileSaveSuccessfully, document.FullNameDocument);
                Logger.Log(LogLevel.MessageSeverity.INFO, new MessageData(msg, document.FullNameDocument, document.GetEditorReference()));
                document.Close();
            }
            finally
            {
                OnUpdateSaveHTMLDocs("", "", true);
                isSavingHTMLDoc = false;
            }

        }

        #region HTMLUpdateObjects
        public delegate void UpdateSaveHTMLDocsHandler(string documentName, string objectName, bool finalize = false);
        public delegate void StartSaveHTMLDocsHandler(int numberOfDocuments);
        /// <summary>
        /// Any entry matching the handler is removed before adding, so registering the same handler
        /// twice does not make it fire twice.
        /// </summary>
        public static void RegisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            if (StartSaveHTMLDocsEvent != null)
            {
                UnregisterOnStartSaveHTMLDocs(handler);
            }
            StartSaveHTMLDocsEvent += handler;
        }

        public static void UnregisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            if (StartSaveHTMLDocsEvent != null)
            {
                // An entry matches when its Method equals the handler's Method. The target object
                // is not compared.
                Delegate[] delegates = StartSaveHTMLDocsEvent.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Method == handler.Method)
                    {
                        StartSaveHTMLDocsEvent -= handler;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when no listener is registered.
        /// </summary>
        public void OnStartSaveHTMLDocs(int numberOfDocuments)
        {
            if (StartSaveHTMLDocsEvent == null)
            {
                return;
            }

            StartSaveHTMLDocsEvent(numberOfDocuments);
        }
        /// <summary>
        /// Uses the same de-duplication as RegisterOnStartSaveHTMLDocs, with a shortcut when the
        /// event has no listeners yet.
        /// </summary>
        public static void RegisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            if (UpdateSaveHTMLDocsEvent == null )
            {
                UpdateSaveHTMLDocsEvent += handler;
                return;
            }
            UnregisterOnUpdateSaveHTMLDocs(handler);
            UpdateSaveHTMLDocsEvent += handler;
        }
        public static void UnregisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            if (UpdateSaveHTMLDocsEvent != null)
            {
                Delegate[] delegates = UpdateSaveHTMLDocsEvent.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (delegates[i].Method == handler.Method)
                    {
                        UpdateSaveHTMLDocsEvent -= handler;
                    }
                }
            }
        }
        public void OnUpdateSaveHTMLDocs(string documentName, string objectName, bool finalize=false)
        {
            if (UpdateSaveHTMLDocsEvent != null)
            {
                UpdateSaveHTMLDocsEvent(documentName,objectName, finalize);
            }
        }

        /// <summary>
        /// Adapts the two-argument per-object callback to the document event, always with finalize
        /// left false.
        /// </summary>
        public void OnUpdateSaveHTMLObjects_Events(string documentName, string objectName)
        {
            OnUpdateSaveHTMLDocs(documentName, objectName);
        }

        /// <summary>
        /// Cancels the shared token seen by SaveHTML and the cancellation checks, and clears the
        /// saving flag at once rather than waiting for the save loop to stop.
        /// </summary>
        public static void ThreadCheckCancelButton(bool btnState)
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
            isSavingHTMLDoc = false;
        }
        #endregion

        #endregion
        private void TextBoxGridSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks input as handled, which rejects it, unless the typed text parses as an
            // unsigned integer. Minus signs, decimal points and letters are blocked in the
            // grid-size box.
            e.Handled = !uint.TryParse(e.Text, out uint value);
        }
    }
}
