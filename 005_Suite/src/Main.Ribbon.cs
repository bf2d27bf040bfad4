/*
 * Provides the main window's ribbon, dock-panel and settings handlers. Find results are taken from
 * the current view's document and queued onto the UI thread for the find dock. The font combo
 * boxes send text commands such as "ChangeFontSize 16.2" to the current view, and they read back
 * the report editor's selection to refresh the box text and the bold, italic and underline
 * toggles. A resources monitor dialog is updated by a background worker about once per second
 * through the shared SearchWorker field and the SystemResourcesChanged delegate. The web
 * tag-server page, the redundancy test and the certificate properties all read or write
 * ProjectSettingsHandler, and every certificate change regenerates the web info JSON.
 */
using AvalonDock;
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using DatabaseEditor.DockableWindows;
using Editors;
using EventsEditor;
using FunctionLibrary.DockableWindows;
using Graphics;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Ookii.Dialogs.Wpf;
using OPCDAClientEditor;
using OPCDAClientEditor.DockableWindows;
using OPCHDAClientEditor.DockableWindows;
using OPCUAClientEditor;
using OPCUAClientEditor.DockableWindows;
using RecipeEditor;
using ScriptEditor;
using Suite.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using TagsEditor;
using TagsGroupEditor;
using Timer = System.Timers.Timer;
using Microsoft.Win32;
using ReportEditor;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Core.Raw;
using OPCHDAClientEditor;
using WPFHelpers;
using WPFHelpers.Dialogs;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using RibbonComboBox = Microsoft.Windows.Controls.Ribbon.RibbonComboBox;
using DriverEditor;

namespace Suite
{
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        #region FindBar

        /// <summary>
        /// References Count Tag
        /// </summary>
        /// <param name="_tagName"></param>
        /// <param name="findInReferences"></param>
        /// <returns></returns>
        private bool DispatchTagReferences(string _tagName, bool findInReferences, bool isExactMatch)
        {
            // True once at least one batch of results has been queued for display; the caller
            // learns from it whether anything was found.
            bool result = false;
            int totalCount = 0;
            if (this.currentView != null)
            {
                List<MessageData> messageFindAll = new List<MessageData>();
                try
                {
                    // Concat onto the empty list and ToList give a new list holding the document's
                    // results. If GetTagReferences or the copy throws, the assignment never
                    // happens, the list stays empty and nothing is dispatched.
                    messageFindAll = messageFindAll.Concat(this.currentView.Document.GetTagReferences(_tagName, findInReferences, isExactMatch, false, "")).ToList();

                    // With more than 100 results the whole set goes out in this branch and the
                    // list is then cleared. The block at 96 then sees zero and does not dispatch
                    // again, so the total caption is not set on this path.
                    if (messageFindAll.Count > 100)
                    {
                        totalCount += messageFindAll.Count;
                        // The UI thread gets a separate copy because messageFindAll is cleared on
                        // the next lines. The queued handler may run after that clear and would
                        // otherwise receive an empty list.
                        List<MessageData> messageFindAll2 = new List<MessageData>();
                        foreach (MessageData messageFind in messageFindAll)
                        {
                            messageFindAll2.Add(messageFind);
                        }

                        // Atualiza a IHM
                        Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { messageFindAll2 });
                        messageFindAll.Clear();

                        result = true;
                    }
                }
                catch (Exception)
                {
                }
                // Handles 1 to 100 results. For example, 42 results are passed to
                // SearchTagsHandler and the caption ends with TotalMessage followed by 42.
                if (messageFindAll.Count > 0)
                {
                    totalCount += messageFindAll.Count;

                    Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { messageFindAll });
                    // Both calls use BeginInvoke at the same priority, so the caption update runs
                    // after the results have been handed to SearchTagsHandler.
                    Dispatcher.BeginInvoke(new Action(() =>
                    RibbonMessage.CaptionEnd = ConfigSuite.Internationalization.StringTable.TotalMessage + totalCount), new object[] { });

                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Atualiza a interface do usuário utilizando a tabela de mensagens após obter os dados do modo UI.
        /// </summary>
        /// <param name="_messages">Mensagens para serem exibidas</param>
        private void ShowFindResults(List<MessageData> _messages)
        {
            // Locks the list instance that was passed in, then forwards each message in its
            // original order to MessageData.onFindTagMessage.
            lock (_messages)
            {
                foreach (MessageData message in _messages)
                {
                    MessageData.onFindTagMessage(message);
                }
            }

            // Brings the find dock forward according to its state. An auto-hidden dock gets focus,
            // a docked one is activated, and a hidden one is shown. If showing leaves it docked,
            // it is activated when already loaded and shown once more otherwise.
            if (FindDockPanel.State == DockableContentState.AutoHidden)
                FindDockPanel.Focus();
            if (FindDockPanel.State == DockableContentState.Docked)
                FindDockPanel.Activate();
            if (FindDockPanel.State == DockableContentState.Hidden)
            {
                FindDockPanel.Show();
                if (FindDockPanel.State == DockableContentState.Docked)
                    if (FindDockPanel.IsLoaded)
                        FindDockPanel.Activate();
                    else
                        FindDockPanel.Show();
            }
        }
        #endregion FindBar

        /// <summary>
        /// Brings the property dock forward using the same state sequence as the find dock in
        /// ShowFindResults.
        /// </summary>
        private void OnActivateDockExecuted(object _sender, ExecutedRoutedEventArgs _e)
        {
            if (PropertyDock.State == DockableContentState.AutoHidden)
                PropertyDock.Focus();
            if (PropertyDock.State == DockableContentState.Docked)
                PropertyDock.Activate();
            if (PropertyDock.State == DockableContentState.Hidden)
            {
                PropertyDock.Show();
                if (PropertyDock.State == DockableContentState.Docked)
                    if (PropertyDock.IsLoaded)
                        PropertyDock.Activate();
                    else
                        PropertyDock.Show();
            }
        }

        #region ProjectTree
        /// To Cancel Task - Validation
        private void CancelBackgroundWork()
        {
            // Sets IsCancelRequested and then spins with an empty loop until the loading thread
            // ends. The calling thread stays blocked until that thread notices the flag and exits.
            if (LoadingThread is { IsAlive: true })
            {
                IsCancelRequested = true;
                while (LoadingThread.IsAlive)
                {
                    //Wait Thread splash Project Loading completed
                }
            }

            // Cancels the tree's token source and sets it to null, so a later call skips this
            // step. An already-cancelled source is left as it is.
            if (MyTree.tokenSource is { IsCancellationRequested: false })
            {
                MyTree.tokenSource.Cancel();
                MyTree.tokenSource = null;
            }

            // Cancels validation in every open function library dock. The view may be the dock's
            // direct content or the first child of a Grid, and the list is consumed from the front
            // until it is empty.
            List<FunctionLibraryDock> dockOpenedFunctionLibraries = this.GetOpenedFunctionLibraryDocks();
            if (dockOpenedFunctionLibraries.Count > 0)
            {
                while (dockOpenedFunctionLibraries.Count > 0)
                {
                    if (dockOpenedFunctionLibraries[0].Content is FunctionLibrary.FunctionLibraryView functionLibraryDivView &&
                        functionLibraryDivView.cancellationTokenSource is not null)
                    {
                        functionLibraryDivView.cancellationTokenSource.Cancel();
                    }
                    //Check is Canvas visible
                    else if (dockOpenedFunctionLibraries[0].Content is Grid gridView &&
                             gridView.Children != null &&
                             gridView.Children.Count > 0 &&
                             gridView.Children[0] is FunctionLibrary.FunctionLibraryView functionLibraryView &&
                             functionLibraryView.cancellationTokenSource is not null)
                    {
                        functionLibraryView.cancellationTokenSource.Cancel();
                    }
                    dockOpenedFunctionLibraries.RemoveAt(0);
                }
                // The validating progress bar is collapsed only when at least one function library
                // dock was open.
                ProgressBarValidatingVisibility = Visibility.Collapsed;
            }
        }
        #endregion ProjectTree

        #region Ribbon
        /// <summary>
        /// clean other buttons for graphic tools 
        /// </summary>
        /// <param name="name">name of button pressed</param>
        public bool cleanRibbon(string name)
        {
            // Unchecks every toggle button in the graphics tab whose name differs from name and
            // leaves the named one as it is. Returns false when a toggle with that name exists and
            // true otherwise. With no current view, nothing is unchecked and the result is true.
            bool result = true;
            if (this.currentView != null)
            {
                GOCreateTool gocreatool = new GOCreateTool(this.currentView.Container as Canvas);

                foreach (RibbonGroup ribbongroup in this.m_oRibbonTabGraphics.Items)
                {
                    // Only RibbonToggleButton items are changed; the other controls in each group
                    // are walked over without change.
                    foreach (Control control in ribbongroup.Items)
                    {
                        if (control is RibbonToggleButton ribbonToggleButton)
                        {
                            if (control.Name.CompareTo(name) != 0)
                                ribbonToggleButton.IsChecked = false;
                            else
                                result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called when a graphics toggle is clicked; the result of cleanRibbon is discarded here.
        /// </summary>
        private void OnRibbonToggleClicked(object sender, RoutedEventArgs e)
        {
            string name = ((RibbonToggleButton)sender).Name.ToString();

            cleanRibbon(name);
        }
        #endregion Ribbon

        #region RibbonTab Start

        #region Ribbon Font

        /// <summary>
        /// Gets the fonts in the common font size list. This list contains fonts that are very common and widely recognized.
        /// </summary>
        /// <value>The fonts in commonFontSizes.</value>
        public List<RibbonComboBoxItem> CommonlyUsedFontSizes
        {
            // Builds new items on every read, so each binding gets its own RibbonComboBoxItem
            // instances. Each Content is a boxed double, and OnFontSizeChanged relies on that when
            // it casts it back to double.
            get
            {
                double[] commonFontSizes = new double[]
                {
                    8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72
                };

                List<RibbonComboBoxItem> lstCommonlyUsedFontSizes = new List<RibbonComboBoxItem>();
                foreach (var fontSze in commonFontSizes)
                {
                    var fs = new RibbonComboBoxItem();
                    fs.Content = fontSze;
                    lstCommonlyUsedFontSizes.Add(fs);
                }
                return lstCommonlyUsedFontSizes;
            }
        }

        /// <summary>
        /// Gets the fonts in the standard font family list. This list contains all font families on the system.
        /// </summary>
        /// <value>The fonts in standardFontFamilies.</value>
        public List<RibbonComboBoxItem> FontFamilyCollection
        {
            // Builds one item per font family installed on the system, again with new items on
            // each read.
            get
            {
                List<RibbonComboBoxItem> lstRibbonCbfontFamily = new List<RibbonComboBoxItem>();
                foreach (System.Windows.Media.FontFamily font in System.Windows.Media.Fonts.SystemFontFamilies)
                {
                    var ff = new RibbonComboBoxItem();
                    ff.Content = font;
                    lstRibbonCbfontFamily.Add(ff);
                }
                return lstRibbonCbfontFamily;
            }
        }

        /// <summary>
        /// Gets the language items.
        /// </summary>
        /// <value>The language items.</value>
        public List<ComboBoxItem> LanguageCollection
        {
            // Returns the ComboBoxItems list instance itself, so any change to that list shows up
            // here.
            get
            {
                return ComboBoxItems;
            }
        }
        #endregion Ribbon Font

        #region Action Helpers Font

        /// <summary>
        /// When the selected font family changes, the font family of the focused view is changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void OnFontFamilyChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection must be a ComboBoxItem; any other item type ends the handler.
            var item = (e.Source as Microsoft.Windows.Controls.Ribbon.RibbonComboBox).SelectedItem as ComboBoxItem;
            if (item == null) return;

            string textFontFamily = (e.Source as Microsoft.Windows.Controls.Ribbon.RibbonComboBox).Text;
            string selectedFonFamily = ((ContentControl)((object[])e.AddedItems)[0]).Content.ToString();

            // The item's content text is the family name despite the variable's name. For example,
            // an item showing Arial sends "ChangeFontFamily Arial" to the current view.
            string FontSize = item.Content.ToString();
            if (FontSize.Length == 0 || this.currentView == null) return;

            this.currentView.MenuCommand("ChangeFontFamily " + FontSize);
        }

        /// <summary>
        /// Handles selection changes that need no action.
        /// </summary>
        private void OnSelectionChangedNoOp(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// When the text changes, the font size changes according to the selected size.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void OnFontSizeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Workaround because this event can fire twice
            if (Keyboard.FocusedElement != null &&
                Keyboard.FocusedElement.GetType() == typeof(TextBox))
                return;

            // RibbonComboBox here resolves to the Microsoft.Windows.Controls.Ribbon type through
            // the alias at the top of the file.
            var comboBox = sender as RibbonComboBox;

            // Items from CommonlyUsedFontSizes are RibbonComboBoxItem instances, so other item
            // types end the handler.
            var item = comboBox.SelectedItem as RibbonComboBoxItem;
            if (item == null) return;

            string FontSize = item.Content.ToString();
            if (FontSize.Length == 0) return;

            // The listed size is multiplied by 1.35 before it is sent. For example, 12 becomes
            // 16.2 and 36 becomes 48.6. Convert.ToString formats with the current culture, so the
            // decimal separator follows the machine settings.
            FontSize = Convert.ToString((double)item.Content * 1.35);
            // This check comes after the conversion, so the text is built even when no view is
            // open.
            if (this.currentView == null) return;
            this.currentView.MenuCommand("ChangeFontSize " + FontSize);
        }

        /// <summary>
        /// Action when the font changes.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void UpdateFontFamilyBox(object sender, RoutedEventArgs e)
        {
            // This default goes into the box when it is empty and the report selection returns no
            // family.
            string seletedFontFamily = "Segoe UI";
            // Only report editors feed the family box. The report view is found as the first child
            // of the Grid that is the dock's content.
            if (this.currentView is ReportEditor.DockableWindows.ReportDock)
            {
                var fontFamily = (((Grid)(this.currentView as ReportEditor.DockableWindows.ReportDock).Content).Children[0] as ReportEditor.ReportView)
                    .RTBReport.Selection.GetPropertyValue(TextElement.FontFamilyProperty);

                if (fontFamily != null)
                    seletedFontFamily = fontFamily.ToString();

                // The box text is replaced when it is empty or when the selection's family differs
                // from it. A null family only fills an empty box with the default.
                if (string.IsNullOrWhiteSpace((sender as RibbonComboBox).Text) || (fontFamily != null && !seletedFontFamily.Equals((sender as RibbonComboBox).Text)))
                    (sender as RibbonComboBox).Text = seletedFontFamily;
            }
        }

        /// <summary>
        /// Action when the font changes.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void UpdateFontSizeBox(object sender, RoutedEventArgs e)
        {
            if (this.currentView != null && this.currentView is ReportEditor.DockableWindows.ReportDock)
            {
                // "12" is shown when the selection has no single size. GetPropertyValue then
                // returns UnsetValue rather than null, so the cast below is skipped for it.
                string fontSize = "12";
                // Reads the size through the same Grid-child path that UpdateFontFamilyBox uses.
                var fSize = (((Grid)(this.currentView as ReportEditor.DockableWindows.ReportDock).Content).Children[0] as ReportEditor.ReportView)
                    .RTBReport.Selection.GetPropertyValue(TextElement.FontSizeProperty);

                // Reverses the 1.35 factor used by OnFontSizeChanged and rounds the result. For
                // example, 16.2 becomes 12, and 20 gives 14.81, which rounds to 15.
                if (fSize != null && fSize != DependencyProperty.UnsetValue)
                    fontSize = Convert.ToInt32((double)fSize / 1.35).ToString();

                // An UnsetValue result is not null, so a mixed selection also replaces differing
                // text with "12".
                if (string.IsNullOrWhiteSpace((sender as RibbonComboBox).Text) || (fSize != null && !fontSize.Equals((sender as RibbonComboBox).Text)))
                    (sender as RibbonComboBox).Text = fontSize;

                // The bold, italic and underline toggles are refreshed only while a report dock is
                // the current view.
                UpdateFormattingToggles();
            }
        }

        private void UpdateFormattingToggles()
        {
            // Reaches the report view through Container rather than the Grid path. The cast
            // requires a ReportDock as currentView, which the caller UpdateFontSizeBox checks
            // first.
            var t_weight = ((ReportEditor.ReportView)((ReportEditor.DockableWindows.ReportDock)this.currentView).Container)
                .RTBReport.Selection.GetPropertyValue(TextElement.FontWeightProperty);
            // Bold is checked only when the whole selection shares the Bold weight. A mixed
            // selection returns UnsetValue and leaves it unchecked.
            SetBold.IsChecked = t_weight != DependencyProperty.UnsetValue && t_weight != null && t_weight.Equals(FontWeights.Bold);

            var t_style = ((ReportEditor.ReportView)((ReportEditor.DockableWindows.ReportDock)this.currentView).Container)
                .RTBReport.Selection.GetPropertyValue(TextElement.FontStyleProperty);
            // Italic follows the same rule as bold: it is checked only for a uniform italic style.
            SetItalic.IsChecked = t_style != DependencyProperty.UnsetValue && t_style != null && t_style.Equals(FontStyles.Italic);


            var t_deco = ((ReportEditor.ReportView)((ReportEditor.DockableWindows.ReportDock)this.currentView).Container)
                .RTBReport.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            // Underline is checked when a uniform selection has any text decoration at all,
            // because only the collection's count is tested.
            SetUnderline.IsChecked = t_deco != DependencyProperty.UnsetValue && t_deco != null && ((TextDecorationCollection)t_deco).Count > 0;
        }
        #endregion Action Helpers Font
        #endregion RibbonTab Start

        #region Execution Details - Resources Monitor

        /// <summary>
        /// Click to show Computer Resources with a new dialog sending cpuUsage and Memory occupied for operating system and project execution from performance counters of the operation system
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenResourcesMonitor(object sender, RoutedEventArgs e)
        {
            // Only one monitoring worker runs at a time. While it is busy, a further click does
            // nothing.
            if (SearchWorker != null && SearchWorker.IsBusy) return;

            var resourcesMonitor = new ResourcesMonitor();
            ConfigurationHelper.SetWindowImage(resourcesMonitor, "Suite");
            resourcesMonitor.Owner = this;
            resourcesMonitor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Registering replaces any earlier handler with the same method, so a monitor opened
            // again replaces the previous one rather than adding to it.
            this.RegisterSystemResourcesChanged(new SystemResourcesChangedDelegate(resourcesMonitor.UpdateSystemResources));
            App.IntervalCPUUsage = 1000;
            resourcesMonitor.Show();

            // On closing, the dialog asks the worker to cancel. The loop sees CancellationPending
            // on its next pass, within about one second.
            resourcesMonitor.Closing += OnResourcesMonitorClosing;

            // A new worker is made for each open and stored in the shared SearchWorker field that
            // the busy check at 422 reads.
            SearchWorker = new BackgroundWorker();
            SearchWorker.WorkerSupportsCancellation = true;
            SearchWorker.DoWork += new DoWorkEventHandler(MonitorResourcesWork);
            SearchWorker.RunWorkerAsync();
        }

        private void OnResourcesMonitorClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (SearchWorker is not null && SearchWorker.IsBusy)
            {
                SearchWorker.CancelAsync();
            }
        }

        private void MonitorResourcesWork(object sender, DoWorkEventArgs e)
        {
            // Runs while ConfigHelper.threadState is true, threadStateMessage is false and no
            // cancel is pending. Each pass queues the parameterless UpdateSystemResources on the
            // UI thread and then sleeps 1000 ms.
            while (ConfigHelper.threadState &&
            !ConfigHelper.threadStateMessage &&
            !SearchWorker.CancellationPending)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    UpdateSystemResources()), new object[] { });
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Removes any handler that has the same method before adding this one, so repeated opens
        /// never stack duplicate calls.
        /// </summary>
        public virtual void RegisterSystemResourcesChanged(SystemResourcesChangedDelegate handler)
        {
            if (this.SystemResourcesChanged == null)
            {
                this.SystemResourcesChanged += handler;
            }
            else
            {
                UnregisterSystemResourcesChanged(handler);
                this.SystemResourcesChanged += handler;
            }
        }

        /// <summary>
        /// Matches on Method only, not on the target object. A handler from another
        /// ResourcesMonitor instance is removed too: when monitor A is registered and monitor B
        /// opens, A's handler is removed and B's is added.
        /// </summary>
        public virtual void UnregisterSystemResourcesChanged(SystemResourcesChangedDelegate handler)
        {
            if (this.SystemResourcesChanged != null)
            {
                foreach (Delegate d in this.SystemResourcesChanged.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                        this.SystemResourcesChanged -= ((SystemResourcesChangedDelegate)d);
                }
            }
        }

        /// <summary>
        /// Sends the four values to every subscriber; with no subscriber the call does nothing.
        /// </summary>
        public void UpdateSystemResources(float cpuUsage, decimal memoryOccupied, decimal memProject, decimal memInstall)
        {
            if (SystemResourcesChanged != null) SystemResourcesChanged(cpuUsage, memoryOccupied, memProject, memInstall);
        }

        #endregion Execution Details - Resources Monitor

        #region ScrollWheel
        private void OnRibbonMouseEnter(object sender, MouseEventArgs e)
        {
            // Wheel handling in the ribbon dock stays off while the pointer is over the ribbon;
            // the leave handlers below turn it back on.
            m_oRibbonDock.DisableMouseWheel = true;
        }
        private void OnRibbonGroupMouseEnter(object sender, MouseEventArgs e)
        {
            m_oRibbonDock.DisableMouseWheel = true;
        }

        private void OnRibbonMouseLeave(object sender, MouseEventArgs e)
        {
            m_oRibbonDock.DisableMouseWheel = false;
        }
        private void OnRibbonGroupMouseLeave(object sender, MouseEventArgs e)
        {
            m_oRibbonDock.DisableMouseWheel = false;
        }

        /// <summary>
        /// A wheel turn over a combo box turns the dock's wheel handling back on only when its
        /// drop-down is closed. An open list keeps the wheel for its own scrolling.
        /// </summary>
        private void OnComboBoxMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!((ComboBox)sender).IsDropDownOpen)
                m_oRibbonDock.DisableMouseWheel = false;
        }
        private void OnFontComboBoxMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!((ComboBox)sender).IsDropDownOpen)
                m_oRibbonDock.DisableMouseWheel = false;
        }

        /// <summary>
        /// Turns the dock's wheel handling back on for every wheel event routed here.
        /// </summary>
        private void OnMouseWheelEnabled(object sender, MouseWheelEventArgs e)
        {
            m_oRibbonDock.DisableMouseWheel = false;
        }
        #endregion ScrollWheel

        #region Scroll and Mouse Cursor Ribbon

        /// <summary>
        /// Returns focus to dockManager whenever the application menu popup closes. The menu
        /// template must contain a Popup named PART_Popup, because the cast result is used without
        /// a check.
        /// </summary>
        private void OnApplicationMenuLoaded(object sender, RoutedEventArgs e)
        {
            RibbonApplicationMenu appMenu = sender as RibbonApplicationMenu;
            ((appMenu.Template.FindName("PART_Popup", appMenu) as System.Windows.Controls.Primitives.Popup)!).Closed += (o, eventArgs) => dockManager.Focus();
        }
        #endregion Scroll Ribbon

        #region Server Executation Variables

        private void rbButtonChange(object sender, RoutedEventArgs e)
        {
            // Does nothing until project settings are loaded and the project path has a Web
            // folder.
            if (ProjectSettingsHandler.CurrentProjectSetting == null || !Directory.Exists(Paths.ProjectPath + "Web")) return;

            // The local server option replaces index.html with a copy of the startup screen page
            // when a startup screen is set. For example, StartupScreen Main copies Web\Main.html.
            // If that page does not exist, index.html is deleted and not recreated.
            if (((RadioButton)sender).Name == "rbTagServerLocal")
            {
                IsLocalTagServer = true;
                if (ProjectSettingsHandler.CurrentProjectSetting.StartupScreen != "")
                {
                    if (File.Exists(Paths.ProjectPath + "Web\\index.html"))
                        File.Delete(Paths.ProjectPath + "Web\\index.html");
                    if (File.Exists(Paths.ProjectPath + "Web\\" + ProjectSettingsHandler.CurrentProjectSetting.StartupScreen + ".html"))
                        File.Copy(Paths.ProjectPath + "Web\\" + ProjectSettingsHandler.CurrentProjectSetting.StartupScreen + ".html", Paths.ProjectPath + "Web\\index.html");
                }
            }
            else
            {
                // Any other option overwrites index.html with a fixed page. The page loads jQuery,
                // jQuery UI and OperationInvoke.js, calls Init(), and shows a label, a server-name
                // text box and a submit button.
                IsLocalTagServer = false;
                StreamWriter writer = new StreamWriter(Paths.ProjectPath + "Web\\index.html");
                string file = "<!DOCTYPE html><html><body>";
                file += "<script src=\"" + Paths.WebApiJqPlotPath + "/jquery.min.js\"></script>";
                file += "<script src=\"API\\jquery ui\\custom 1.12.1/jquery-ui.js\"></script>";
                file += "<script src=\"OperationInvoke.js\"></script>";
                file += "<script>Init();</script>";
                file += "<div id=\"TagServer_Label1\" style=\"position: absolute; left: 121px; top: 79px; width: 337px; height: 31px; Color: #000000; background: #FFFFFF; font-size: 16px; font-family: 'Segoe UI', sans; text-align:Left;  \" >WELCOME TO QUAMELIN SmartView WEB SERVER.</div>";
                file += "<div id=\"TagServer_Label2\" style=\"position: absolute; left: 121px; top: 162px; width: 126px; height: 20px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans; text-align:Left;  \" >Tag Server Name/IP:</div>";
                file += "<input id=\"TagServer_TextBoxID\" type=\"text\" style=\"position: absolute; left: 245px; top: 156px; width: 204px; height: 26px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans;\" " +
                    "value=''"
                    + ">";
                file += "<button id=\"TagServer_ButtonSubmit\" type=\"button\" value=\"SUBMIT\" style=\"position: absolute; left: 483px; top: 156px; width: 72px; height: 28px; Color: #000000; background: #FFFFFF; font-size: 12px; font-family: 'Segoe UI', sans;\">SUBMIT</button>";
                file += "</body></html>";
                writer.WriteLine(file);
                writer.Dispose();
                writer.Close();
            }
        }
        #endregion Server Executation Variables

        #region CanExecute
        /// <summary>
        /// Shared CanExecute handler that enables its command in every state.
        /// </summary>
        private void OnCanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion CanExecute

        #region Distributed Server Buttons

        private void UpdateDefaultServerIndex(object sender, RoutedEventArgs e)
        {
            // Maps "Server 1" to 1 and "Server 2" to 2. Any other value, including null, gives 0.
            int index = 0;
            if (ProjectSettingsHandler.DefaultMainServer == "Server 1")
                index = 1;
            else if (ProjectSettingsHandler.DefaultMainServer == "Server 2")
                index = 2;
            DefaultMainServerIndex = index;
        }

        private void TestRedundancyConnection(object sender, RoutedEventArgs e)
        {
            try
            {
                // The test needs redundancy enabled and both server names set; otherwise an error
                // box is shown and the test ends.
                if (!ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant || string.IsNullOrEmpty(ProjectSettingsHandler.CurrentProjectSetting.Server1) || string.IsNullOrEmpty(ProjectSettingsHandler.CurrentProjectSetting.Server2))
                {
                    CustomMessageBox.Show(this, StringTable.Redundancy_not_Configurated, StringTable.Connection_test, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    MasterListenerClientHelper client2 = new MasterListenerClientHelper(MasterListenerClientHelper.GetOtherServerIP());
                    // A status other than Offline lets the project comparison go ahead; Offline
                    // shows the offline warning instead.
                    if (client2.ServerStatus(10000) != RedundancyHelper.StatusOfServer.Offline)
                    {
                        Kernel.ProjectInfo.ProjectInfo info = new Kernel.ProjectInfo.ProjectInfo();

                        // The project info file is found next to the project file. For example,
                        // D\App.prj gives D\ProjectInfo\ProjectInfo.proj.
                        string ProjectPath = Paths.Project.Substring(0, Paths.Project.LastIndexOf('\\') + 1) + "ProjectInfo\\ProjectInfo.proj";
                        info.Open(ProjectPath);
                        // The other server reports a project id and a version. An empty id means
                        // it has no project. A matching id with a different version gives a
                        // warning, a matching version gives the same-project message, and any
                        // other id means another project.
                        KeyValuePair<Guid, int> serverSettings = client2.HasMasterConfigured();
                        if (serverSettings.Key.CompareTo(Guid.Empty) == 0)
                            CustomMessageBox.Show(this, StringTable.Main_RedundancyServerEmptyProject, StringTable.Main_RedundancyServerTest, MessageBoxButton.OK, MessageBoxImage.Warning);
                        else if (serverSettings.Key.CompareTo(info.ProjectID) == 0)
                        {
                            if (serverSettings.Value.CompareTo(info.ProjectVersion) != 0)
                                CustomMessageBox.Show(this, StringTable.Main_RedundancyServerAnotherVersion, StringTable.Main_RedundancyServerTest, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else
                                CustomMessageBox.Show(this, StringTable.Main_RedundancyServerSameProject, StringTable.Main_RedundancyServerTest, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                            CustomMessageBox.Show(this, StringTable.Main_RedundancyServerAnotherProject, StringTable.Main_RedundancyServerTest, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                        CustomMessageBox.Show(this, StringTable.Main_RedundancyServerOffline, StringTable.Main_RedundancyServerTest, MessageBoxButton.OK, MessageBoxImage.Warning);

                }
            }
            catch
            {
            }
        }

        #endregion Distributed Server Buttons

        #region Certificate Configuration File

        /// <summary>
        /// Like the certificate properties below, it acts only on a changed value: it stores the
        /// value, raises PropertyChanged, and then regenerates the web info JSON in the default web
        /// folder.
        /// </summary>
        public bool IsHttps
        {
            get => ProjectSettingsHandler.IsHttps;
            set
            {
                if (ProjectSettingsHandler.IsHttps != value)
                {
                    ProjectSettingsHandler.IsHttps = value;
                    NotifyPropertyChanged("IsHttps");
                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }
            }
        }

        /// <summary>
        /// Changing the certificate type stores it and regenerates the web info JSON, following the
        /// IsHttps pattern.
        /// </summary>
        public int CertType
        {
            get => ProjectSettingsHandler.CertType;
            set
            {
                if (ProjectSettingsHandler.CertType != value)
                {
                    ProjectSettingsHandler.CertType = value;
                    NotifyPropertyChanged("CertType");
                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }

            }
        }
        /// <summary>
        /// Changing the PFX path stores it, notifies and regenerates the web info JSON.
        /// </summary>
        public string PathPfx
        {
            get => ProjectSettingsHandler.PathPfx;
            set
            {
                if (ProjectSettingsHandler.PathPfx != value)
                {
                    ProjectSettingsHandler.PathPfx = value;
                    NotifyPropertyChanged("PathPfx");

                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }
            }
        }

        /// <summary>
        /// Set from OnPfxPasswordChanged; each distinct value regenerates the web info JSON.
        /// </summary>
        public string PathPfxPassword
        {
            get => ProjectSettingsHandler.PathPfxPassword;
            set
            {
                if (ProjectSettingsHandler.PathPfxPassword != value)
                {
                    ProjectSettingsHandler.PathPfxPassword = value;
                    NotifyPropertyChanged("PathPfxPassword");
                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }
            }
        }

        /// <summary>
        /// Changing the CRT path stores it, notifies and regenerates the web info JSON.
        /// </summary>
        public string PathCrt
        {
            get => ProjectSettingsHandler.PathCrt;
            set
            {
                if (ProjectSettingsHandler.PathCrt != value)
                {
                    ProjectSettingsHandler.PathCrt = value;
                    NotifyPropertyChanged("PathCrt");

                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }
            }
        }

        /// <summary>
        /// Changing the key path stores it, notifies and regenerates the web info JSON.
        /// </summary>
        public string PathKey
        {
            get => ProjectSettingsHandler.PathKey;
            set
            {
                if (ProjectSettingsHandler.PathKey != value)
                {
                    ProjectSettingsHandler.PathKey = value;
                    NotifyPropertyChanged("PathKey");

                    ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder);
                }
            }
        }


        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied here. Every keystroke that changes the value regenerates the web info JSON
        /// through the setter.
        /// </summary>
        private void OnPfxPasswordChanged(object sender, RoutedEventArgs e)
        {
            PathPfxPassword = pfxPassword.Password;
        }
        #endregion Certificate Configuration File Proserv
    }
}
