using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Graphics;
using Graphics.DockableWindows;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Windows.Controls.Ribbon;
using Suite.Controls;
using Suite.Controls.RibbonControls;

namespace Suite
{
    /// <summary>
    /// The handlers and helpers that Main's constructor, ConnectLayoutEvents and its pieces hook or call and that no
    /// piece held, each written from its name and its callers: opening a document's view, the project tree's file
    /// events, the startup screen box, the progress of saving HTML documents and of the tag search, the panes the
    /// messages show, and the code and expression validation the editors ask the studio for.
    /// </summary>
    public partial class Main
    {
        #region views

        /// <summary>
        /// Opens the document at path in its editor's view (the editor registered for its extension, AddEditor) and
        /// shows it; a view already open is brought to the front and null is returned (HighlightObject's contract).
        /// </summary>
        public IView OpenView(string path)
        {
            IEditor editor = null;
            if (!string.IsNullOrEmpty(path))
                Editors.TryGetValue(Path.GetExtension(path).ToUpper(), out editor);
            return OpenView(path, editor);
        }

        private void OpenViewHandler(string path)
        {
            OpenView(path);
        }

        /// <summary>The reference of the active view's document (the tag picker's and the compilers' context).</summary>
        private EditorReference GetActiveViewReference()
        {
            return (ActiveView?.Document as AbstractDocument)?.GetEditorReference();
        }

        /// <summary>The title: the studio's name and the project, and the active document.</summary>
        private void UpdateTitle(IView view = null)
        {
            string title = Title.Split(new[] { " - " }, StringSplitOptions.None)[0];
            if (!string.IsNullOrEmpty(Paths.Project))
                title += " - " + Path.GetFileNameWithoutExtension(Paths.Project);
            view = view ?? ActiveView;
            if (view?.Document != null)
                title += " - " + view.Document.Name;
            Title = title;
        }

        /// <summary>The view the docking manager shows as active becomes the current view (after a close).</summary>
        private void RenderActiveView()
        {
            Change(dockManager.ActiveDocument as IView);
        }

        /// <summary>The selection handler run by hand for the current view (Activate).</summary>
        private void _xamLytAnchorablePane_IsSelectedChanged(object sender)
        {
            OnActiveViewChanged(currentView, null);
        }

        /// <summary>The logical scripts are compiled in the background while the window starts (CompileLogicalScripts).</summary>
        private void StartAsyncInitialization()
        {
            System.Threading.Tasks.Task.Run(() => CompileLogicalScripts());
        }

        /// <summary>The project opened last (the LastProject setting the constructor read) is opened again.</summary>
        private void LoadLastProjectOpened()
        {
            if (!string.IsNullOrEmpty(project) && File.Exists(project))
                InitializeProject(project, false, -1);
        }

        /// <summary>The active view changed (or none is left): the ribbon and the title follow it.</summary>
        private void Change(IView view)
        {
            currentView = view;
            UpdateTitle(view);
        }

        #endregion

        #region project files

        /// <summary>An image added through the images browser: the trees take the new file.</summary>
        private void NotifyFileChanged(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            using (FileSystemWatcher watcher = new FileSystemWatcher(folder))
                ProjectWatcherCreated(watcher, new FileSystemEventArgs(WatcherChangeTypes.Created, folder, Path.GetFileName(filePath)));
        }

        #endregion

        #region startup screen

        /// <summary>The startup screen box lists the project's screens (the graphics documents, without extension).</summary>
        private void fill_startup_scr_cmb()
        {
            cmbStartupScreen.Items.Clear();
            IEditor graphics = Editors.Values.FirstOrDefault(editor => editor is GEditor);
            if (graphics == null)
                return;
            foreach (string document in graphics.GetAllDocuments())
                cmbStartupScreen.Items.Add(new RibbonComboBoxItem { Content = Path.ChangeExtension(document, null).Replace("\\", "/").ToLower() });
        }

        internal void LoadStartupScreens()
        {
            fill_startup_scr_cmb();
        }

        #endregion

        #region progress

        private void StartSaveHtmlDocs(int numberOfDocuments)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                prgBarSaveHTMLDocs.Maximum = numberOfDocuments;
                prgBarSaveHTMLDocs.Value = 0;
                prgBarSaveHTMLDocs.Visibility = Visibility.Visible;
                lblDescriptionSaveHTMLDocs.Visibility = Visibility.Visible;
                btCancelSaveHTMLValidate.Visibility = Visibility.Visible;
            }));
        }

        private void UpdateSaveHtmlDocs(string documentName, string objectName, bool finalize = false)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                prgBarSaveHTMLDocs.Value++;
                lblDescriptionSaveHTMLDocs.Content = string.IsNullOrEmpty(objectName) ? documentName : documentName + " - " + objectName;
                if (finalize)
                {
                    prgBarSaveHTMLDocs.Visibility = Visibility.Collapsed;
                    lblDescriptionSaveHTMLDocs.Visibility = Visibility.Collapsed;
                    btCancelSaveHTMLValidate.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>The cancel button beside the progress bars: the background work (saving, validating) stops.</summary>
        private void CancelSaveHTMLValidate_Click(object sender, RoutedEventArgs e)
        {
            CancelBackgroundWork();
            btCancelSaveHTMLValidate.Visibility = Visibility.Collapsed;
        }

        /// <summary>A function library validating its documents: the validation's progress bar follows it.</summary>
        internal void UpdateValidating_Event(string documentName, int count, bool ended)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lblDescriptionValidating.Content = documentName;
                prgBarValidating.Maximum = Math.Max(count, 1);
                prgBarValidating.Value = ended ? 0 : Math.Min(prgBarValidating.Value + 1, prgBarValidating.Maximum);
                ProgressBarValidatingVisibility = ended ? Visibility.Collapsed : Visibility.Visible;
                lblDescriptionValidating.Visibility = ProgressBarValidatingVisibility;
            }));
        }

        private void ResetSearchProgress(int count)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                prgBarFindTags.Maximum = Math.Max(count, 1);
                prgBarFindTags.Value = 0;
                prgBarFindTags.Visibility = Visibility.Visible;
                lblDescriptionFindTags.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>The tag search's progress: the document being searched, or the end of the search.</summary>
        private void AddSearchText(string documentName, bool finished)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lblDescriptionFindTags.Content = documentName;
                if (finished)
                {
                    prgBarFindTags.Visibility = Visibility.Collapsed;
                    lblDescriptionFindTags.Visibility = Visibility.Collapsed;
                }
                else
                    prgBarFindTags.Value++;
            }));
        }

        /// <summary>The number of documents the project search goes through (SearchProjectFiles counts them).</summary>
        private void UpdateObjectCount()
        {
            prgBarFindTags.Maximum = Math.Max(ObjectsCountToSearchTag, 1);
        }

        /// <summary>The tag search started from the finder: its text, scope and options.</summary>
        private void ProcessTagSearch(object sender)
        {
            string tag = null;
            TagFinder.SearchTypes scope = TagFinder.SearchTypes.Current;
            bool matchCase = false, wholeWords = false;
            Dispatcher.Invoke(new Action(() =>
            {
                tag = m_oTagFinder.SearchEntry;
                scope = m_oTagFinder.SearchType;
                matchCase = m_oTagFinder.IsCaseSensitive;
                wholeWords = m_oTagFinder.IsMatchWholeWord;
            }));
            if (!string.IsNullOrEmpty(tag))
                StartTagSearch(tag, scope, matchCase, wholeWords);
        }

        #endregion

        #region messages

        /// <summary>A message was written to the output: its pane comes to the front.</summary>
        private void MessageData_FormShownEvent()
        {
            Dispatcher.BeginInvoke(new Action(() => OutputDockPanel.Show()));
        }

        /// <summary>A runtime log line arrived: the log pane comes to the front.</summary>
        private void LoggerData_FormShownEvent()
        {
            Dispatcher.BeginInvoke(new Action(() => LogDockPanel.Show()));
        }

        private void UpdateRuntimeLogger()
        {
            Dispatcher.BeginInvoke(new Action(() => LogDockPanel.ProjectChanged()));
        }

        #endregion

        #region validation asked by the editors

        /// <summary>An expression box (and the graphics' dynamic properties) checks an expression's tags.</summary>
        private void ValidateExpression(ExpressionBox expressionBox, string expression, ref StringBuilder errors)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return;
            foreach (string tag in TagManager.GetTagsFromString(expression))
                if (TagManager.GetPropertyFromName(tag) == null)
                    errors.AppendLine(string.Format(ConfigSuite.Internationalization.StringTable.GetTagProperty_InvalidTag, tag));
        }

        private void ExpressionBox_ValidateExpressionEvent(ExpressionBox expressionBox, string expression, ref StringBuilder errors)
        {
            ValidateExpression(expressionBox, expression, ref errors);
        }

        private void UpdateDecimalValidationText(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        #endregion

        #region recent files and licence

        /// <summary>The recent files list is read again from the settings (RecentFiles).</summary>
        private void Main_UpdateMRURegistry(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        /// <summary>The licence check failed for good: the studio closes.</summary>
        private void TerminateApplication()
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>Runs or stops the project in the runtime (the ribbon's engine button).</summary>
        private void Engine_Click(object sender, RoutedEventArgs e)
        {
            if (IsRunning)
                StopProject(sender, e);
            else
                StartRuntime();
        }

        #endregion

        #region graphics and tags

        /// <summary>The screens (the graphics views' GView, the container or its data context).</summary>
        private IEnumerable<GView> OpenedGraphicViews()
        {
            foreach (IView view in dockManager.DockableContents.OfType<GraphicsDock>())
            {
                GView gview = view.Container as GView ?? view.Container?.DataContext as GView;
                if (gview != null)
                    yield return gview;
            }
        }

        /// <summary>A tags document saved with tags whose dimension changed: the open screens update their multi tag viewers.</summary>
        private void TDocument_SaveMTVTagEvent(List<string> changedTags)
        {
            foreach (GView gview in OpenedGraphicViews())
                gview.UpdateMTVTag(changedTags);
        }

        /// <summary>A data type may be saved only while every open tags editor allows it.</summary>
        private bool TView_CanSaveDataTypeEvent(string datatype)
        {
            return dockManager.DockableContents.OfType<TagsEditor.DockableWindow.TDock>().All(dock => dock.CanSaveDataType(datatype));
        }

        /// <summary>Objects were copied in screen graphicName: the other screens forget where they pasted last.</summary>
        private void Main_ClearReferenceControl(string graphicName)
        {
            foreach (GView gview in OpenedGraphicViews())
                if (gview.Document == null || gview.Document.FullName != graphicName)
                    gview.ClearLastReference();
        }

        /// <summary>An object was inserted: the graphics tab's insert toggles are released.</summary>
        private bool OnUnCheckRibbonEvent()
        {
            return cleanRibbon("");
        }

        private bool cleanRibbon(BoolEventArgs e)
        {
            return cleanRibbon("");
        }

        private void StudioTreeNode_UpdateGraphicsControlsEvent()
        {
            cleanRibbon("");
        }

        /// <summary>The font colour button shows the report's font colour, black for other views.</summary>
        private void RefreshFontColorMenu(IView view)
        {
            rb_FontColor.Background = (view?.Document as ReportEditor.ReportDocument)?.FontColor ?? System.Windows.Media.Brushes.Black;
        }

        #endregion

        #region resources

        /// <summary>The resources monitor's reading: the processor, the memory and the project's and installation's drives.</summary>
        public void UpdateSystemResources()
        {
            try
            {
                UpdateSystemResources((float)WPFHelpers.PerformanceInfo.GetCpuUsage(), WPFHelpers.PerformanceInfo.GetMemoryOccupiedPercent(),
                    WPFHelpers.PerformanceInfo.GetDriverMemoryOccupiedPercent(new DriveInfo(Paths.ProjectPath)),
                    WPFHelpers.PerformanceInfo.GetDriverMemoryOccupiedPercent(new DriveInfo(Paths.InstallPath)));
            }
            catch (Exception)
            {
                // No project (or drive) yet: nothing to report this round.
            }
        }

        #endregion
    }
}
