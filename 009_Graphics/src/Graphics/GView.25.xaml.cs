using Graphics.Objects;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel;
using Kernel.Helpers;
using Editors;
using ConfigSuite;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using Memento;
using Graphics.Mementos;
using System.CodeDom;
using System.Windows.Forms.Integration;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;
using Microsoft.Win32;
using System.Printing;
using Newtonsoft.Json;
using ScottPlot.Plottables;
using ServiceCommonTypes;
using System.Web;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using DynamicExpresso;
using Containers;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable
    {
        #region Methods

        /// <summary>
        /// Width decides first and height only breaks ties. For example, 1920x1080 vs 1280x1024
        /// gives 1, and 1920x1080 vs 1920x1200 gives -1. The results -1, 0 and 1 fit
        /// Comparison&lt;Size&gt; for sorting.
        /// </summary>
        public static int CompareResolutions(Size size1, Size size2)
        {
            if (size1.Width > size2.Width)
                return 1;
            if (size1.Width < size2.Width)
                return -1;
            if (size1.Height > size2.Height)
                return 1;
            if (size1.Height < size2.Height)
                return -1;
            
            return 0;
        }


        ///<summary>
        ///Manage paste command for old trends objects
        ///</summary>
        ///<param name="oldTrend">Old trend object</param>
        ///<param name="newTrend">New trend object</param>
        public void ConvertOldTrend(GTrend oldTrend, GTrendScottPlot newTrend)
        {
            // Nothing happens unless both trends are non-null.
            if (oldTrend != null)
            {
                if (newTrend != null)
                {
                    //start compound action
                    m_oUndoRedoHistory.BeginCompoundDo();

                    // The old trend is removed and the new one pasted inside a single compound
                    // action, so one undo restores the old trend.
                    ClearLastReference();

                    //get zIndex
                    int zIndex = oldTrend.ZIndex;

                    //remove old trend from editor
                    RemoveObject(oldTrend);

                    // The new trend is placed through the normal paste path inside a temporary
                    // container.
                    GraphicContainer clipboard = new GraphicContainer();
                    clipboard.AddGraphicObject(newTrend);

                    //paste new trend in editor
                    ClearSelection();
                    // Selection is cleared first so that, after the paste, the first selected
                    // object is taken to be the new trend.
                    HideMarkers();
                    paste(clipboard);

                    //fix selection
                    if (m_oSelectedObjects.Count > 0)
                        MoveTo(m_oSelectedObjects[0], zIndex);

                    //clear move variables
                    m_oOriginalSize.Clear();
                    m_oOriginalLocation.Clear();

                    //end compound action
                    m_oUndoRedoHistory.EndCompoundDo();

                }
            }
        }

        /// <summary>
        /// Load the document from its path and perform the Html saving operations
        /// </summary>
        /// <param name="documentPath"></param>
        private void SaveHTMLDocument(String documentPath)
        {
            GDocument document = null;
            MessageData errorMessage = null;
            try
            {
                // A cancellation here or at the next check fires before GDocumentToHTML runs, so
                // its finally block never resets progress. The catch below does that reset
                // instead.
                CheckTaskCancelled();
                // If the cast yields null, the next line throws and the error is reported with an
                // empty document name.
                document = new GEditor().CreateDocument(documentPath) as GDocument;
                // The freshly loaded copy takes the open view's dirty flag, so the save prompt
                // reflects unsaved edits in the editor.
                document.IsDirty = Document.IsDirty;
                CheckTaskCancelled();
                GDocumentToHTML(document);
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException)
                {
                    OnUpdateSaveHTMLDocs("", "", true);
                    isSavingHTMLDoc = false;
                    Logger.Log(LogLevel.MessageSeverity.Information, StringTable.CancelHTMLProcess);
                }
                else
                {
                    string messageContent = String.Format(StringTable.ErrorHTMLProcess, e.Message);
                    string documentName = (document != null ? document.Name : "");
                    errorMessage = new MessageData(messageContent, documentName, null, documentPath);

                    //logger errors
                    errorMessage.m_sExceptionMessage = e.Message;
                    errorMessage.m_sExceptionStackTrace = e.StackTrace;
                    Logger.Log(LogLevel.MessageSeverity.Information, errorMessage);
                    OnUpdateSaveHTMLDocs("", "", true);
                    isSavingHTMLDoc = false;
                }
            }
        }

        /// <summary>
        /// Save the document before perform the Html saving operations and put the false value to dirty flag
        /// </summary>
        /// <param name="document"></param>
        private void GDocumentToHTML(GDocument document)
        {
            if (document.IsDirty == true)
            {
                if (CustomMessageBox.Show(StringTable.Save_before_HTML_question,
                                          StringTable.SaveHTMLDoc,
                                          MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // This saves the open view's document, then clears its dirty flag so
                    // it is not prompted again.
                    Document.Save();
                    Document.IsDirty = false;
                }
            }

            try
            {
                CheckTaskCancelled();

                String htmlResult = "";

                document.RegisterOnUpdateSaveHTMLObjects(OnUpdateSaveHTMLObjects_Events);

                //start saving procedure
                OnStartSaveHTMLDocs(document.Items.Count);
                CheckTaskCancelled();

                // The token lets the Cancel button stop the export while objects are being
                // written.
                document.SaveHTML(null, null, null, tokenSource);

                document.UnregisterOnUpdateSaveHTMLObjects(OnUpdateSaveHTMLObjects_Events);

                htmlResult = String.Format(StringTable.HTMLFileSaveSuccessfully, document.FullNameDocument);
                Logger.Log(LogLevel.MessageSeverity.Information, new MessageData(htmlResult, document.FullNameDocument, document.GetEditorReference()));

                document.Close();
            }
            finally
            {
                // This runs on success, cancellation or error, so listeners always get the
                // finalize signal. Any exception still propagates to the caller.
                OnUpdateSaveHTMLDocs("", "", true);
                isSavingHTMLDoc = false;
            }
        }

        #region Events
        public delegate void StartSaveHTMLDocsHandler(int numberOfDocuments);

        /// <summary>
        /// Register the delegates to the saving start event of the documents in the selection window
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            // The handler is added once; any earlier registration of it is removed first.
            if (StartSaveHTMLDocsEvent == null)
                StartSaveHTMLDocsEvent += handler;
            else
            {
                // When handlers are already subscribed, an earlier registration of this handler
                // is removed before it is added again.
                UnregisterOnStartSaveHTMLDocs(handler);
                StartSaveHTMLDocsEvent += handler;
            }
        }

        /// <summary>
        /// Unregister the delegates to the saving start event of the documents in the selection window
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterOnStartSaveHTMLDocs(StartSaveHTMLDocsHandler handler)
        {
            if (StartSaveHTMLDocsEvent != null)
            {
                Delegate[] delegates = StartSaveHTMLDocsEvent.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    // Entries match on method only, not on target. The -= below removes the exact
                    // delegate (method and target) once per match and does nothing if that
                    // delegate is not in the list.
                    if (delegates[i].Method == handler.Method)
                    {
                        StartSaveHTMLDocsEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a event to start the html saving procedure
        /// </summary>
        public void OnStartSaveHTMLDocs(int numberOfDocuments)
        {
            if (StartSaveHTMLDocsEvent == null)
                return;
            StartSaveHTMLDocsEvent(numberOfDocuments);
        }

        public delegate void UpdateSaveHTMLDocsHandler(String documentName, String objectName, bool finalize);

        /// <summary>
        /// Register the delegates to the event for updates of the documents and objects to save in the selection window
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            // The handler is added once; any earlier registration of it is removed first.
            if (UpdateSaveHTMLDocsEvent == null)
                UpdateSaveHTMLDocsEvent += handler;
            else
            {
                // An earlier registration of this handler is removed before it is added again.
                UnregisterOnUpdateSaveHTMLDocs(handler);
                UpdateSaveHTMLDocsEvent += handler;
            }
        }

        /// <summary>
        /// Unregister the delegates to the event for updates of the documents and objects to save in the selection window
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterOnUpdateSaveHTMLDocs(UpdateSaveHTMLDocsHandler handler)
        {
            if (UpdateSaveHTMLDocsEvent != null)
            {
                Delegate[] delegates = UpdateSaveHTMLDocsEvent.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    // Entries match on method only; -= removes the exact delegate once per match.
                    if (delegates[i].Method == handler.Method)
                    {
                        UpdateSaveHTMLDocsEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a event to updates the html saving procedure informations
        /// </summary>
        /// <param name="documentName"></param>
        /// <param name="objectName"></param>
        /// <param name="finalize"></param>
        public void OnUpdateSaveHTMLDocs(String documentName, String objectName, bool finalize = false)
        {
            if (UpdateSaveHTMLDocsEvent == null)
                return;
            UpdateSaveHTMLDocsEvent(documentName, objectName, finalize);
        }

        /// <summary>
        /// Handles the communication between graphicobjects and GView in the html saving operation
        /// </summary>
        /// <param name="documentName"></param>
        /// <param name="objectName"></param>
        public void OnUpdateSaveHTMLObjects_Events(String documentName, String  objectName)
        {
            //call the selection/parameterization window event
            OnUpdateSaveHTMLDocs(documentName, objectName);
        }

        /// <summary>
        /// Cancel the doc html saving process by ProgressBarWindow Cancel Button
        /// </summary>
        /// <param name="btnState"></param>
        public static void ThreadCheckCancelButton(bool btnState)
        {
            // With no token source, only the flag is reset.
            if (tokenSource != null)
                tokenSource.Cancel();

            isSavingHTMLDoc = false;
        }
        #endregion

        #region GUI control events

        private void TextBoxGridSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is rejected unless the typed text parses as a uint, so a sign, a decimal point
            // or letters cannot be entered.
            e.Handled = !uint.TryParse(e.Text, out _);
        }
        #endregion
        #endregion
    }
}
