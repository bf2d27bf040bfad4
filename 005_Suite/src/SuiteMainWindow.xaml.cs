/*
 * Runs the main window's background polling, project-setting bindings, ribbon command handlers,
 * license refresh and tag search for the Main window. On each tick, OnPollingTick reads the
 * running flag once. It updates the master/transitive redundancy flags on the UI thread. It
 * registers or unregisters the tag reload callback under a named mutex keyed by RuntimeArguments.
 * It drains logger messages into the output, log, find and build panels. The settings properties
 * read and write ProjectSettingsHandler and raise change notifications for their bindings. Tag
 * search runs on a separate STA thread that checks IsCancelRequested and posts results back to the
 * dispatcher in batches through SearchTagsHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using Ookii.Dialogs.Wpf;

using AlarmsEditor;

using AvalonDock;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;

using Editors;

using FunctionLibrary;

using Graphics;
using Graphics.DockableWindows;

using Kernel;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Tag;

using ServiceCommonTypes.Tags;

using ZentaDex.Libs;

using Suite.Controls.RibbonControls;
using Suite.Dialogs;

using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using TagsEditor;
using ReportEditor;
using LanguageEditor;
using Editors.PropertyObjects.DecimalValidation;
using System.Xml.Serialization;
using Kernel.License;

namespace Suite
{
    public partial class Main : INotifyPropertyChanged, IViewContainer
    {
        #region Fields

        /// <summary>
        /// The single object parameter fits a thread-pool timer callback, and stateInfo is never
        /// read. All UI-bound flags are changed through Dispatcher.BeginInvoke because this method
        /// does not assume it runs on the UI thread.
        /// </summary>
        private void OnPollingTick(object stateInfo)
        {
            // Creates the client lazily on the first tick, so every later branch in this method
            // and OnReloadChangedTags registration can use TagsClient without a null check.
            if (TagsClient == null)
            {
                TagsClient = new TagsClientEngine(TagEventType.TagConfigured);
            }

            // IsRunning is read once per tick so that every branch below sees the same value, even
            // if the runtime starts or stops while the tick is in progress.
            bool d = IsRunning;

            if (d)
            {
                // Runs on every tick where running is true, outside the monitor, so it still runs
                // when a previous tick is still holding the lock.
                RunOnDispatcher();
            }

            // TryEnter does not block, so a tick that overlaps a slower previous one skips the
            // whole body instead of queueing. The matching Monitor.Exit is in the finally block
            // and runs only when the lock was taken.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    if (d)
                    {
                        // check redundancy status
                        var state = RedundancyHelper.StatusOfServer.Single;

                        // Defaults to Single, so a project that is not configured as redundant is
                        // always treated as master below.
                        if (ProjectSettingsHandler.IsAppRedundant)
                        {
                            if (MasterListenerHelper == null)
                            {
                                MasterListenerHelper = new MasterListenerClientHelper(NetworkHelper.LocalIPAddress);
                            }

                            // Only redundant projects query the master listener, passing 10000 as
                            // its argument, and this call can hold the tick (and the monitor)
                            // while it waits.
                            state = MasterListenerHelper.ServerStatus(10000);
                        }

                        // Applies the state on the UI thread at Background priority. Single or
                        // RedundantMaster gives IsMaster true and IsTransitive false.
                        // RedundantTransitive gives IsMaster false and IsTransitive true. Any
                        // other state clears both flags.
                        Dispatcher.BeginInvoke(new ThreadStart(()
                            =>
                            {
                                this.IsMaster =
                                    state == RedundancyHelper.StatusOfServer.Single ||
                                    state == RedundancyHelper.StatusOfServer.RedundantMaster;
                                this.IsTransitive = state == RedundancyHelper.StatusOfServer.RedundantTransitive;
                            }),
                             DispatcherPriority.Background);

                        // register callback 
                        if (!IsConnected)
                        {
                            if (TagsClientEngine.CanConnect())
                            {
                                // The flag is set optimistically before registration. Both failure
                                // paths below put it back to false, so the next tick tries again.
                                IsConnected = true;

                                bool obtained_mutex = false;
                                // The initiallyOwned/out form sets obtained_mutex true only when
                                // this thread got ownership of the mutex named by
                                // RuntimeArguments. Another holder of that name makes this tick
                                // skip registration.
                                System.Threading.Mutex m = new System.Threading.Mutex(true, RuntimeArguments, out obtained_mutex);

                                try
                                {
                                    if (obtained_mutex)
                                    {
                                        ITagChangedCallback tagChangedCallback = new TagChangedCallback();

                                        // Wires OnReloadChangedTags into the callback object
                                        // before it is handed to the client, so reload
                                        // notifications can reach TagManager from the first one
                                        // on.
                                        tagChangedCallback.RegisterOnReloadChangedTagsCallback(OnReloadChangedTags);
                                        TagsClient.RegisterReloadTagsClient(tagChangedCallback);

                                        // The mutex is released right after reload registration
                                        // and before the communication-change registration. Only
                                        // the reload step is done while holding it.
                                        m.ReleaseMutex();
                                        m = null;

                                        TagsClient.RegisterCommunicationChanged(tagChangedCallback);
                                    }
                                    else
                                    {
                                        // Not getting the mutex counts as not connected, so
                                        // registration is retried on a later tick.
                                        IsConnected = false;
                                    }
                                }
                                catch
                                {
                                    // Any exception during registration leaves the window marked
                                    // disconnected, so the next running tick retries the whole
                                    // sequence.
                                    IsConnected = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the runtime is not running, the connection flag is cleared. The
                        // window is shown as master and not transitive, the same as the Single
                        // redundancy state.
                        IsConnected = false;

                        Dispatcher.BeginInvoke(new ThreadStart(()
                            =>
                            {
                                this.IsMaster = true;
                                this.IsTransitive = false;
                            }),
                            DispatcherPriority.Background);

                        bool obtained_mutex = false;
                        // The same named mutex guards unregistering, so this step is not
                        // interleaved with another holder of that name doing registration.
                        // Exceptions are swallowed, and the next non-running tick tries again.
                        System.Threading.Mutex m = new System.Threading.Mutex(true, RuntimeArguments, out obtained_mutex);

                        try
                        {
                            if (obtained_mutex)
                            {
                                // se o modulo Tags do kernel ainda estiver ligado desliga
                                if (TagsClient.IsConnected(""))
                                {
                                    TagsClient.UnregisterReloadTagsClient();
                                }

                                m.ReleaseMutex();
                                m = null;
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Messages are drained while running, and also after running stops as long as
                    // the stopwatch is still going. For example, if running stops when 2000 ms
                    // have elapsed, draining goes on until ElapsedMilliseconds passes 5000. Reset
                    // then stops the stopwatch and this block is skipped from then on.
                    if (d || this.StartupStopwatch.IsRunning)
                    {
                        this.StartupStopwatch.Start();

                        // get messages from server
                        MessageData[] l_aList = LoggerServiceClientHelper.getMessages();

                        // obtem lista de mensagens vindas da tool
                        if (l_aList != null)
                        {
                            foreach (MessageData m_oMessage in l_aList)
                            {
                                // Each message is routed to the static handler for its type.
                                // Message types not listed here are dropped.
                                switch (m_oMessage.m_Type)
                                {
                                    case MessageType.Build:

                                        MessageData.onBuildMessage(m_oMessage);

                                        break;

                                    case MessageType.FindAllRef:

                                        MessageData.onFindAllRefMessage(m_oMessage);

                                        break;

                                    case MessageType.FindTag:

                                        MessageData.onFindTagMessage(m_oMessage);

                                        break;

                                    case MessageType.OutputMessage:

                                        MessageData.onOutputMessage(m_oMessage);

                                        break;

                                    case MessageType.RunTime:

                                        MessageData.onRuntimeMessage(m_oMessage);

                                        break;
                                }
                            }
                        }

                        // recomeça caso passe mais do que 5 segundos sem as mensagens serem buscadas
                        if (this.StartupStopwatch.ElapsedMilliseconds > 5000)
                        {
                            // Reset both stops the stopwatch and zeroes it. While running, the
                            // next tick's Start begins a new 5000 ms window.
                            this.StartupStopwatch.Reset();
                        }

                        l_aList = null;
                    }
                }
                finally
                {
                    // refresh if necessary
                    if (OutputDockPanel.HasItemsToShow())
                    {
                        OutputDockPanel.Dispatcher.Invoke(OutputDockPanel.m_refreshWindowHandler);
                    }

                    if (LogDockPanel.HasItemsToShow())
                    {
                        LogDockPanel.Dispatcher.Invoke(LogDockPanel.m_refreshWindowHandler);
                    }

                    if (FindDockPanel.HasItemsToShow())
                    {
                        FindDockPanel.Dispatcher.Invoke(FindDockPanel.m_refreshWindowHandler);
                    }

                    if (BuildDockPanel.HasItemsToShow())
                    {
                        BuildDockPanel.Dispatcher.Invoke(BuildDockPanel.m_refreshWindowHandler);
                    }

                    // Exit monitor
                    Monitor.Exit(this);
                }
            }
            else
            {
                // A skipped tick still resets the flags to master/non-transitive when not running.
                // Send priority makes the UI apply this ahead of the Background-priority updates
                // queued by other ticks.
                if (!d)
                {
                    Dispatcher.BeginInvoke(new ThreadStart(()
                    =>
                    {
                        this.IsMaster = true;
                        this.IsTransitive = false;
                    }),
                    DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// metodo responsavel por atualizar as tags dentro do TagManager
        /// </summary>
        /// <param name="persistentName"></param>
        private void OnReloadChangedTags(string persistentName, string tagname)
        {
            // Registered as the reload callback during connection. It reloads the named persistent
            // for the given tag and then refreshes the NumberOfTags binding. All exceptions are
            // swallowed so nothing propagates back into the tags client.
            try
            {
                TagManager.ReloadPersistent(persistentName, false, tagname);
                UpdateNumberOfTags();
            }
            catch
            { }
        }
        private void OnTextBoxValidationError(object sender, ValidationErrorEventArgs e)
        {
            // The cast assumes the handler is attached only to PhiTextBox controls. Any action
            // other than Added, such as Removed, clears the tooltip.
            PhiTextBox m_oSender = (PhiTextBox)sender;

            if (e.Action == ValidationErrorEventAction.Added)
            {
                m_oSender.ToolTip = StringTable.ValidationRules_ValidCustom;
            }
            else
            {
                m_oSender.ToolTip = null;
            }
        }
        private void OnCanGroupExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only a GraphicsDock view answers. For any other view, CanExecute keeps its default
            // of false, which disables the command. The same pattern holds for the resize,
            // ungroup, ribbon and z-index checks.
            if (currentView is GraphicsDock)
            {
                e.CanExecute = ((GraphicsDock)currentView).CanGroup();
            }
        }
        private void OnCanResizeExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (currentView is GraphicsDock)
            {
                e.CanExecute = ((GraphicsDock)currentView).CanResize();
            }
        }
        private void OnCanExecuteDockableState(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when the property dock is hidden or auto-hidden, that
            // is, when there is something to bring back into view.
            if (DockableContentState.Hidden == this.PropertyDock.State ||
                DockableContentState.AutoHide == this.PropertyDock.State)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        private void OnCanUngroupExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (currentView is GraphicsDock)
            {
                e.CanExecute = ((GraphicsDock)currentView).CanUngroup();
            }
        }
        private void OnSaveEventsToDiskExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Turning saving on enables the never-delete checkbox and lets
            // UpdateEventsHistoryEnabled decide the days box. Turning it off disables both.
            if (ProjectSettingsHandler.SaveEventsToDisk)
            {
                chkNeverDeleteEventsHistory.IsEnabled = true;
                UpdateEventsHistoryEnabled(sender, e);
            }
            else
            {
                txtDaysToKeepEvents.IsEnabled = false;
                chkNeverDeleteEventsHistory.IsEnabled = false;
            }
        }
        private void UpdateEventsHistoryEnabled(object sender, ExecutedRoutedEventArgs e)
        {
            // The days box is enabled only when history may be deleted, because a retention period
            // means nothing when history is never deleted.
            if (ProjectSettingsHandler.NeverDeleteEventsHistory)
            {
                txtDaysToKeepEvents.IsEnabled = false;
            }
            else
            {
                txtDaysToKeepEvents.IsEnabled = true;
            }
        }


        #endregion

        #region Properties

        /// <summary>
        /// Get number of tags editor item , also set item comboBox
        /// </summary>
        /// <returns></returns>
        public ComboBoxItem EngineeringNumberOfTags
        {
            get
            {
                // check null
                if (ProjectSettingsHandler.EngineeringNumberOfTags == null)
                {
                    ProjectSettingsHandler.EngineeringNumberOfTags = "1500";
                }

                // get element of collection 
                var el = this.cbEngineeringNumberOfTags.Items.Cast<ComboBoxItem>().Where(p => ((string)p.Content).ToLower().Equals(ProjectSettingsHandler.EngineeringNumberOfTags)).ToList();
                if (el.Count > 0)
                {
                    return el.First();
                }

                if (!this.cbEngineeringNumberOfTags.Items.IsEmpty)
                {
                    return this.cbEngineeringNumberOfTags.Items[0] as ComboBoxItem;
                }

                return new ComboBoxItem();
            }
            set
            {
                ComboBoxItem x = value;

                // A null item or content is ignored without notification. Non-numeric content
                // skips the limit check and the save, but still raises the notification.
                if (x != null && x.Content != null)
                {
                    int target_tags = 0;

                    if (int.TryParse(x.Content.ToString(), out target_tags))
                    {
                        // verificar se é posssivel mudar para o target escolhido
                        int lastCount = TagManager.findNumberOfTags();

                        // The target can't be below the number of tags already configured. For
                        // example, with 2000 tags, choosing "1500" shows the warning and does not
                        // save. Choosing "4000" is stored as the string "4000".
                        if (lastCount > target_tags)
                        {
                            // imprime string
                            CustomMessageBox.Show(this, StringTable.License_error_target_smaller,
                                                StringTable.Error,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Warning);

                            // fica com o valor do target antes
                            this.Dispatcher.BeginInvoke(
                              new Action(() =>
                              {
                                  // The reset is queued with BeginInvoke so it runs after the
                                  // current selection change has finished. It goes back through
                                  // this setter with the item whose text equals LIMITED_TAGS_LIC.
                                  // If no item matches, FirstOrDefault gives null and the setter
                                  // ignores it.
                                  this.EngineeringNumberOfTags = this.cbEngineeringNumberOfTags.Items.Cast<ComboBoxItem>().Where(p => ((string)p.Content).ToLower().Equals(LIMITED_TAGS_LIC)).FirstOrDefault();
                              }));
                        }
                        else
                        {
                            ProjectSettingsHandler.EngineeringNumberOfTags = x.Content.ToString();
                        }
                    }

                    NotifyPropertyChange("EngineeringNumberOfTags");
                }
            }
        }

        /// <summary>
        /// Defined engineering visible options for simulation tags, 1500 by default
        /// </summary>
        public List<ComboBoxItem> EngineeringNumberOfTagsOptions
        {
            get
            {
                // Each read builds new ComboBoxItem instances, so items from one read are never
                // the same objects as items from another read.
                return new List<ComboBoxItem>()
                {
                    CreateComboBoxItem("150"),
                    CreateComboBoxItem("500"),
                    CreateComboBoxItem("1500"),
                    CreateComboBoxItem("4000"),
                    CreateComboBoxItem("16000"),
                    CreateComboBoxItem("32000"),
                    CreateComboBoxItem("64000"),
                };
            }
        }
        private ComboBoxItem CreateComboBoxItem(string text)
        {
            ComboBoxItem c = new ComboBoxItem();
            c.Content = text;
            return c;
        }

        public string NumberOfTags
        {
            get
            {
                // The count is recomputed from TagManager on every read. Callers raise
                // UpdateNumberOfTags after tags change so that bindings read it again.
                return StringTable.Number_of_tags + TagManager.findNumberOfTags().ToString();
            }
        }

        public void UpdateNumberOfTags()
        {
            NotifyPropertyChange("NumberOfTags");
        }

        public bool? SaveEventsToDisk
        {
            get
            {
                return ProjectSettingsHandler.SaveEventsToDisk;
            }
            set
            {
                // Null from a three-state checkbox is stored as false.
                ProjectSettingsHandler.SaveEventsToDisk = value ?? false;

                // Whenever history deletion is allowed, any change to this setting also resets
                // retention to 0 through the DaysToKeepEvents property. That persists 0 and raises
                // its own notification, whatever the new value here is.
                if (ProjectSettingsHandler.NeverDeleteEventsHistory == false)
                {
                    this.DaysToKeepEvents = "0";
                }

                NotifyPropertyChange("SaveEventsToDisk");
            }
        }

        public string NumberOfDecimals_TooltipDescription
        {
            get
            {
                // The current decimal count is inserted into the localized tooltip template each
                // time the property is read.
                return string.Format(StringTable.AppCommands_NumberOfDecimals_TooltipDescription, ProjectSettingsHandler.Decimals);
            }
        }

        public DecimalValidation decimalVal
        {
            get { return DecimalValidator; }

            set
            {
                // Each validator assigned here gets OnDecimalValidationPropertyChanged registered,
                // so the window hears about its property changes.
                DecimalValidator = value;
                DecimalValidator.RegisterOnPropertyChaged(this.OnDecimalValidationPropertyChanged);
                NotifyPropertyChange("decimalVal");
            }
        }

        /// <summary>
        /// Get\Set use numeric.dll on simulation
        /// </summary>
        public bool UseNumericDll
        {
            get
            {
                return ProjectSettingsHandler.UseNumericDll;
            }
            set
            {
                // Writes and notifies only on a real change, so setting the same value raises no
                // PropertyChanged. The two OPC properties below follow the same rule.
                if (ProjectSettingsHandler.UseNumericDll != value)
                {
                    ProjectSettingsHandler.UseNumericDll = value;

                    NotifyPropertyChange("UseNumericDll");
                }
            }
        }

        public bool UseOPCUA
        {
            get
            {
                return ProjectSettingsHandler.UseOPCUA;
            }
            set
            {
                if (ProjectSettingsHandler.UseOPCUA != value)
                {
                    ProjectSettingsHandler.UseOPCUA = value;

                    NotifyPropertyChange("UseOPCUA");
                }
            }
        }

        public bool AutomaticOPCServerInit
        {
            get
            {
                return ProjectSettingsHandler.AutomaticOPCServerInit;
            }
            set
            {
                if (ProjectSettingsHandler.AutomaticOPCServerInit != value)
                {
                    ProjectSettingsHandler.AutomaticOPCServerInit = value;

                    NotifyPropertyChange("AutomaticOPCServerInit");
                }
            }
        }

        public string DaysToKeepEvents
        {
            get
            {
                return ProjectSettingsHandler.DaysToKeepEvents.ToString();
            }
            set
            {
                int val = 0;

                // Unparsable text is stored as 0. For example, "30" stores 30 and "abc" stores 0.
                // Leading and trailing spaces are accepted by int.TryParse. The notification is
                // always raised, so the box re-reads and shows the stored number.
                if (int.TryParse(value, out val))
                {
                    ProjectSettingsHandler.DaysToKeepEvents = val;
                }
                else
                {
                    ProjectSettingsHandler.DaysToKeepEvents = 0;
                }

                NotifyPropertyChange("DaysToKeepEvents");
            }
        }

        public bool? NeverDeleteEventsHistory
        {
            get
            {
                return ProjectSettingsHandler.NeverDeleteEventsHistory;
            }
            set
            {
                // Null from a three-state checkbox is stored as false.
                ProjectSettingsHandler.NeverDeleteEventsHistory = value ?? false;

                NotifyPropertyChange("NeverDeleteEventsHistory");
            }
        }

        #endregion

        #region Commands

        private void OnInsertHistoryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The history, image and resize commands only forward a fixed command string to the
            // active view. The view decides what each string does.
            currentView.MenuCommand("InsertHistory");
        }
        private void OnRemoveHistoryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("RemoveHistory");
        }
        private void OnExportHistoryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ExportHistory");
        }
        private void OnImportHistoryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ImportHistory");
        }
        private void OnInsertImageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("InsertImage");
        }
        private void OnDeleteImageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("DeleteImage");
        }
        private void OnResizeWidthExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ResizeWidth");
        }
        private void OnResizeHeightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ResizeHeight");
        }
        private void OnResizeWidthHeightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ResizeWidthHeight");
        }

        private void OnContactClicked(object sender, RoutedEventArgs e)
        {
            // Opened modally and centered on this window, so the main window is blocked until the
            // dialog closes.
            Contact w = new Contact();
            w.Owner = this;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.ShowDialog();
        }
        private void OnAboutClicked(object sender, RoutedEventArgs e)
        {
            Window w = new WPFHelpers.Dialogs.About();
            w.Owner = this;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.ShowDialog();
        }
        private void Register()
        {
            // The license window is modal, so license information is reloaded only after it
            // closes.
            Window w = new LicenseRegister.MainWindow();
            w.Owner = this;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.ShowDialog();

            RefreshLicenseInformation();

            // The ribbon is disabled in demo mode or when the engineering license check fails.
            // This method never re-enables it.
            if(LicenseApi.LicenseStatus == Kernel.License.LicenseApi.Status.DemoMode || 
                !LicenseInfo.CheckEngineeringLicense())
            {
                SetRibbonEnabled(false);
            }
        }
        private void SetRibbonEnabled(bool status)
        { 
            // Toggles the trees, five ribbon tabs (collapsed rather than hidden when false), the
            // property dock and the optional properties section. Passing false also removes open
            // documents through ifDemoModeRemoveDocuments.
            MyTree.IsEnabled = status;
            logicalTreeViewDock.IsEnabled = status;
            logicalTreeViewDock.Tree.IsEnabled = status;
            
            m_oRibbonTabProjectSettings.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            m_oRibbonTabBuild.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            m_oRibbonTabView.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            m_oRibbonTabEdit.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            m_oRibbonTabSecurity.Visibility = status ? Visibility.Visible : Visibility.Collapsed;

            PropertyDock.IsEnabled = status;

            if (PropertiesSection != null)
            {
                PropertiesSection.IsEnabled = status;
            }

            if (!status)
            {
                ifDemoModeRemoveDocuments();
            }
        }
        private void RefreshLicenseInformation()
        {
            // Reloads license data and then raises a change for each license-bound property. The
            // names must match the properties exactly as spelled, including "LisenceStatusColor".
            LicenseApi.FillLicenseInformations();
            NotifyPropertyChange("LisenceStatusColor");
            NotifyPropertyChange("LicenseExpirationDateLabel");
            NotifyPropertyChange("LicenseType");
            NotifyPropertyChange("LicenseSerialNumber");
            NotifyPropertyChange("LicenseTagsClients");
            NotifyPropertyChange("LicenseVersion");


        }
        #endregion

        #region - Configuration Editor -

        private void OnExportTunnelingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Tunneling import and export are forwarded to the active view as fixed command
            // strings, like the history commands.
            currentView.MenuCommand("ExportTunneling");
        }
        private void OnImportTunnelingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            currentView.MenuCommand("ImportTunneling");
        }

        private void OnCanExecuteRibbons(object sender, CanExecuteRoutedEventArgs e)
        {
            if (currentView is GraphicsDock)
            {
                e.CanExecute = ((GraphicsDock)currentView).CanExecuteRibbons();
            }
        }
        private void OnCanExecuteZIndex(object sender, CanExecuteRoutedEventArgs e)
        {
            if (currentView is GraphicsDock)
            {
                e.CanExecute = ((GraphicsDock)currentView).CanExecuteZIndex();
            }
        }

        #endregion - Configuration Editor -

        #region Search | Tags Finder

        private void m_oTagFinder_EntryChanged(object sender, RoutedEventArgs e)
        {
            // A trigger starts a search only when no search thread is alive. While one is running,
            // the same trigger asks it to cancel instead. The cancelled search stops at its next
            // IsCancelRequested check.
            if (this.LoadingThread == null || !this.LoadingThread.IsAlive)
            {
                this.IsCancelRequested = false;

                m_oTagFinder.IsSearching = true;
                m_oTagFinder.UpdateContent();

                FindDockPanel.ClearFind();

                // The handler is created before the thread starts, because the search methods post
                // their results through SearchTagsHandler.
                SearchTagsHandler = new SearchTagsDelegate(ShowFindResults);

                this.LoadingThread = new Thread(() =>
                {
                    this.ProcessTagSearch(sender);
                });

                // The apartment state must be set before Start. Setting it after the thread has
                // started throws.
                this.LoadingThread.SetApartmentState(ApartmentState.STA);
                this.LoadingThread.Start();
            }
            else
            {
                this.IsCancelRequested = true;
            }
        }
        private void StartTagSearch(string tag, TagFinder.SearchTypes searchType, bool matchCase, bool wholeWorks)
        {
            // Create cs_SearchHelper cache
            if (!tag.Contains('@'))
            {
                Dictionary<string, List<string>> cs_Results = new Dictionary<string, List<string>>();
                foreach (FunctionLibraryDocument m_oDocument in this.FunctionLibraryView.LoadAllDocuments())
                {
                    m_oDocument.LoadFunctionLibraryElements();

                    List<FunctionLibraryElement> m_oLibraryItemsList = m_oDocument.FunctionLibraryElements;
                    List<string> fcs_List = new List<string>();

                    foreach (FunctionLibraryElement m_oItem in m_oLibraryItemsList)
                    {
                        fcs_List.Add(m_oItem.FunctionName);
                    }

                    cs_Results.Add(m_oDocument.Name, fcs_List);
                }

                ProjectSettingsHandler.SearchHelper = cs_Results;
            }

            bool haveResults = true;
            string titleErrorMessage = "";

            // The search type selects the scope. A value outside these three cases leaves
            // haveResults true, so no not-found message is shown.
            switch (searchType)
            {
                case TagFinder.SearchTypes.Current:
                    haveResults = this.DispatchTagReferences(tag, matchCase, wholeWorks);
                    titleErrorMessage = StringTable.SearchTags_CurrentFile;
                    break;
                case TagFinder.SearchTypes.Opened:
                    haveResults = this.SearchOpenedFiles(tag, matchCase, wholeWorks);
                    titleErrorMessage = StringTable.SearchTags_OpenedFiles;
                    break;
                case TagFinder.SearchTypes.Project:
                    haveResults = this.SearchProjectFiles(tag, matchCase, wholeWorks);
                    titleErrorMessage = StringTable.SearchTags_AllProjectFiles;
                    break;
            }

            // Accuse not found
            if (!haveResults)
            {
                // The not-found text is posted as a one-item list through the same handler, so it
                // appears in the results pane. An '@'-prefixed tag uses the object-tag template
                // with the prefix removed, for example "@Pump1" is reported as "Pump1".
                if (tag.StartsWith('@'.ToString()))
                {
                    List<MessageData> empty_list = new List<MessageData>();

                    MessageData msg = new MessageData(string.Format(StringTable.SearchTagsStarts_NotFound, StringTable.SearchTags_Object_Tag, tag.Substring(1)), titleErrorMessage);
                    empty_list.Add(msg);

                    this.Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { empty_list });
                }
                else
                {
                    List<MessageData> empty_list = new List<MessageData>();
                    MessageData msg = new MessageData(string.Format(StringTable.SearchTags_NotFound, tag), titleErrorMessage);

                    empty_list.Add(msg);

                    this.Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { empty_list });

                }
            }

            // The searching state is cleared whether or not anything was found, including after a
            // cancelled search.
            m_oTagFinder.IsSearching = false;
            m_oTagFinder.UpdateContent();
        }
        private bool SearchProjectFiles(string tag, bool matchCase, bool wholeWorks)
        {
            bool found = false;
            int totalCount = 0;

            List<MessageData> col = new List<MessageData>();

            List<IDocument> cacheDocuments = new List<IDocument>();

            // Progress starts at zero because the document count is known only after all editors
            // have loaded their documents. ObjectsCountToSearchTag is set once loading is done.
            ResetSearchProgress(0);

            // Documents are loaded synchronously on the UI thread through Dispatcher.Invoke.
            // Cancellation is checked between editors and again between documents.
            foreach (IEditor editor in this.Editors.Values)
            {
                if (IsCancelRequested) break;

                // Alarms editors are not searched
                if (!(editor is AlarmsEditor.AEditor))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        cacheDocuments.AddRange(editor.LoadAllDocuments());
                    }));
                }
            }

            ObjectsCountToSearchTag = cacheDocuments.Count;

            // Do Process Searching
            foreach (IDocument m_oDocument in cacheDocuments)
            {
                this.AddSearchText(m_oDocument.Name, false);

                if (IsCancelRequested) break;

                try
                {
                    // The threshold is checked after each document, not after each item. For
                    // example, 250 references from one document are flushed together. A copy is
                    // posted because col is cleared right after BeginInvoke, before the UI handler
                    // runs.
                    col = col.Concat(m_oDocument.GetTagReferences(tag, matchCase, wholeWorks, false, "")).ToList();

                    if (col.Count > 100)
                    {
                        totalCount += col.Count;
                        // criação de nova lista para data binding da tabela
                        List<MessageData> newCol = new List<MessageData>();
                        foreach (MessageData itemC in col)
                        {
                            newCol.Add(itemC);
                        }
                        this.Dispatcher.BeginInvoke(this.SearchTagsHandler, new object[] { newCol });
                        col.Clear();
                        found = true;
                    }
                }
                catch (Exception e)
                {
                    string msg = e.ToString();
                }
            }

            // Add All found
            if (col.Count > 0)
            {
                totalCount += col.Count;

                this.Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { col });

                this.Dispatcher.BeginInvoke(new Action(this.UpdateObjectCount));

                found = true;
            }

            // Called once after the loop with ("", true), whether the loop finished or was
            // cancelled.
            AddSearchText("", true);

            return found;
        }
        /// <summary>
        /// Searches only the content open in the dock manager. The same batching rule applies: more
        /// than 100 pending references are posted as a copy and then cleared.
        /// </summary>
        private bool SearchOpenedFiles(string tag, bool matchCase, bool wholeWorks)
        {
            bool found = false;
            int totalCount = 0;
            List<MessageData> col = new List<MessageData>();

            // Capturar documents
            List<DockableContent> m_oDocuments = new List<DockableContent>();

            Dispatcher.Invoke(new Action(() =>
            {
                // The snapshot of open contents is taken on the UI thread, so the worker iterates
                // its own list while the dock manager may change.
                m_oDocuments = this.dockManager.DockableContents.ToList();
            }));

            // Progress is sized by all dockable contents, including those that are not IView and
            // are skipped below.
            ResetSearchProgress(m_oDocuments.Count);

            // Do Process Searching
            foreach (DockableContent dc in m_oDocuments)
            {
                if (IsCancelRequested) break;

                IView m_oView = dc as IView;

                if (m_oView != null)
                {
                    try
                    {
                        AddSearchText(m_oView.Document.Name, false);

                        // Search is Found & Process
                        col = col.Concat(m_oView.Document.GetTagReferences(tag, matchCase, wholeWorks, false, "")).ToList();

                        if (col.Count > 100)
                        {
                            totalCount += col.Count;
                            // criação de nova lista para data binding da tabela
                            List<MessageData> newCol = new List<MessageData>();
                            foreach (MessageData itemC in col)
                            {
                                newCol.Add(itemC);
                            }
                            this.Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { newCol });
                            col.Clear();
                            found = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Unlike the project-wide search, a failing open document is logged as an
                        // engineering error before the search moves on.
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Engineering, "Finding in opened Files : " + e.Message, e);
                    }
                }
            }

            // Any remainder below the batch threshold is posted here. found is also true if any
            // earlier batch was flushed.
            if (col.Count > 0)
            {
                totalCount += col.Count;

                this.Dispatcher.BeginInvoke(SearchTagsHandler, new object[] { col });

                this.Dispatcher.BeginInvoke(new Action(this.UpdateObjectCount));

                found = true;
            }

            AddSearchText("", true);

            return found;
        }

        #endregion Search | Tags Finder
    }
}
