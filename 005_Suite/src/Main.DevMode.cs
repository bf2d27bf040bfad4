using AvalonDock;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using RibbonComboBox = Microsoft.Windows.Controls.Ribbon.RibbonComboBox;
using Suite.Controls.RibbonControls;
using Suite.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ADC = ConfigSuite.Configuration.Config;

namespace Suite
{
    // public methods part for Main
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
#if false // another version of Main's start (InitializeAny, StartRedundancyCheck, LoadDemo, InitialUserBox_TextChanged): called by nothing, over fields of that version declared nowhere (splashScreen2, staticProxy, downloadWindow, InitialUserBox)
        #region events
        /// <summary>
        /// Moves a typed name from the combo's edit field into the item list. Each name is added
        /// once, and the field is then cleared so the next name can be typed.
        /// </summary>
        private void InitialUserBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RibbonComboBox box = InitialUserBox.Combo;
            //May be fired even if Initializing
            if (box == null || InitialUserBox == null || InitialUserBox.Items == null)
            {
                return;
            }

            if (this.InitialUserBox.Items.Count == 0)
            {
            }
            else if (box.Text == string.Empty)
            {
                //No change
            }
            else
            {
                string initialUser = box.Text;

                InitialUserDeleteDlg deleteDlg = new InitialUserDeleteDlg();
                deleteDlg.InitialUser = initialUser;

                // Names are compared with exact, case-sensitive string equality against each
                // item's Content.
                bool exists = this.InitialUserBox.Items.Exists(item => (item as RibbonComboBoxItem).Content as string == deleteDlg.InitialUser);
                if (!exists)
                {
                    this.InitialUserBox.Items.Add(initialUser);
                    // Only the first added name becomes selected; later names leave an existing
                    // selection alone.
                    if (box.SelectedItem == null)
                        box.SelectedItem = initialUser;
                }
                else
                {
                    //No change, user already exists
                }
                // Clearing Text raises this handler again, and the empty-text branch turns that
                // second call into a no-op.
                box.Text = string.Empty;
            }
        }
        #endregion
    }
    // method type class for Initialize
    public partial class Main
    {
        /// <summary>
        /// Runs startup work on a pool thread, so every UI change in it goes through
        /// Dispatcher.Invoke.
        /// </summary>
        private async void InitializeAny()
        {
            await Task.Run(() =>
            {
                if (this.splashScreen2 != null)
                {
                    Dispatcher.Invoke(() =>
                {
                    staticProxy.SetMessage(StringTable.MainWindow_Initialize);
                });
                }

                // Tag reloading gets its own thread so the redundancy check and the user list do
                // not wait for it.
                Thread thread = new Thread(() =>
                {
                    ReloadTagsThread();
                });
                thread.Start();
                this.StartRedundancyCheck();
                this.PopulateInitialUserList();
            });
        }

        /// <summary>
        /// Starts a background loop only when the application is configured as redundant. The loop
        /// polls once per second for as long as the process runs.
        /// </summary>
        private void StartRedundancyCheck()
        {
            if (ProjectSettingsHandler.IsAppRedundant)
            {
                _ = Task.Factory.StartNew(() =>
                {
                    RedundancyHelper.StatusOfServer status = RedundancyHelper.StatusOfServer.Unknown;
                    while (true)
                    {
                        status = RedundancyHelper.StatusOfServer.Unknown;
                        // Flags belongs to the UI thread, so its brush is set through the
                        // dispatcher. Blue marks a primary server and green a secondary one.
                        Dispatcher.Invoke(() =>
                        {
                            if (ProjectSettingsHandler.IsAppRedundant)
                            {
                                if (status == RedundancyHelper.StatusOfServer.ConnectedPrimary)
                                {
                                    Flags.Fill = Brushes.Blue;
                                }
                                else if (status == RedundancyHelper.StatusOfServer.ConnectedSecondary)
                                {
                                    Flags.Fill = Brushes.LawnGreen;
                                }
                            }
                            else
                            {
                                // When redundancy is switched off, the indicator is set to green.
                                // The return only leaves this dispatcher callback; the loop keeps
                                // running.
                                Flags.Fill = Brushes.LawnGreen;
                                return;
                            }

                        });
                        Thread.Sleep(1000);
                    }
                });
            }
        }
#if false // repeat of StartTagSearch in SuiteMainWindow.xaml.cs (another version: scriptEditor, belowViews, SearchTypes.FindAllProject are declared nowhere)
        #region search tag
        /// <summary>
        /// Counts tag occurrences in the chosen scope and reports the total once through the
        /// find-tag message. UI-owned objects are reached through Dispatcher.Invoke, so this can be
        /// called from a worker thread.
        /// </summary>
        internal void StartTagSearch(string searchEntry, SearchTypes searchType, bool isCaseSensitive, bool isMatchWholeWord)
        {
            int occurencesCount = 0;
            switch (searchType)
            {
                case SearchTypes.FindAllProject:
                    List<IDocument> documents = new List<IDocument>();
                    // Documents are loaded on the UI thread one editor at a time and then searched
                    // outside it.
                    foreach (IEditor editor in this.scriptEditor.Editors)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            documents.AddRange(editor.LoadAllDocuments());
                        });
                    }
                    foreach (IDocument document in documents)
                    {
                        occurencesCount += document.FindTag(searchEntry, isMatchWholeWord, isCaseSensitive);
                    }
                    Dispatcher.Invoke(() =>
                    {
                        MessageData.onFindTagMessage(new MessageData(string.Format(StringTable.SearchTags_Occurences, occurencesCount, searchEntry), StringTable.SearchTags_AllProjectFiles));
                    });
                    break;
                case SearchTypes.FindInOpenedFiles:
                    List<DockableContent> openedContent = new List<DockableContent>();
                    // DockableContents is read on the dispatcher. Only contents that implement
                    // IView can be searched; the others are skipped.
                    Dispatcher.Invoke(() =>
                    {
                        foreach (DockableContent content in this.dockManager.DockableContents)
                        {
                            if (content is IView)
                            {
                                openedContent.Add(content);
                            }
                        }
                    });
                    foreach (IView content in openedContent)
                    {
                        occurencesCount += content.FindTags(searchEntry, isMatchWholeWord, isCaseSensitive);
                    }
                    Dispatcher.Invoke(() =>
                    {
                        MessageData.onFindTagMessage(new MessageData(string.Format(StringTable.SearchTags_Occurences, occurencesCount, searchEntry), StringTable.SearchTags_OpenedFiles));
                    });
                    break;
                case SearchTypes.FindInCurrentFile:
                    DockableContent selectedFile = Dispatcher.Invoke(() => this.belowViews.GetSelectedDocumentOrWindow());
                    // When nothing is selected or the selection is not a view, a count of zero is
                    // still reported.
                    if (selectedFile != null && selectedFile is IView)
                    {
                        occurencesCount += ((IView)selectedFile).FindTags(searchEntry, isMatchWholeWord, isCaseSensitive);
                    }
                    Dispatcher.Invoke(() =>
                    {
                        MessageData.onFindTagMessage(new MessageData(string.Format(StringTable.SearchTags_Occurences, occurencesCount, searchEntry), StringTable.SearchTags_CurrentFile));
                    });
                    break;
                default:
                    break;
            }
        }
        #endregion
#endif
        #region demo
        /// <summary>
        /// Shows an indeterminate progress window and extracts the bundled demo archive. It then
        /// opens the demo project only when no other project is known.
        /// </summary>
        private async void LoadDemo()
        {
            string dir = @"E:\Works";
            string projectDir = @"E:\SmartView\Projects\QUAMELIN_SmartViewDemo";

            await Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
            {

                this.downloadWindow.Height = 130;
                this.downloadWindow.Width = 650;

                TextBlock messageBlock = new TextBlock
                {
                    Width = 610,
                    Margin = new Thickness(0, 0, 0, 10),
                    Text = StringTable.DemoDownloading,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12
                };
                StackPanel stackPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                ProgressBar bar = new ProgressBar
                {
                    Height = 20,
                    Width = 610,
                    IsIndeterminate = true
                };
                stackPanel.Children.Add(messageBlock);
                stackPanel.Children.Add(bar);
                this.downloadWindow.Content = stackPanel;
                this.downloadWindow.Show();
                this.downloadWindow?.Focus();
            });
            });

            await Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    this.downloadWindow?.Focus();
                });

                // Both folders are created before extraction so the project path exists even when
                // the archive is missing.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (!Directory.Exists(projectDir))
                {
                    Directory.CreateDirectory(projectDir);
                }

                string path = Paths.AppendInstallPath("QUAMELIN_SmartViewDemo" + "4.1.5.0" + ".zip");

                // Extraction is skipped when the archive is missing or the project file already
                // exists, so an existing demo is not unpacked again. Extraction errors are
                // swallowed, and the window still closes afterwards.
                if (File.Exists(path) && !File.Exists(Paths.FormPath(projectDir, "QUAMELIN_SmartViewDemo" + ".prj")))
                {
                    try
                    {
                        // The overwrite flag replaces files that already exist under projectDir.
                        ZipFile.ExtractToDirectory(path, projectDir, true);
                    }
                    catch { }
                }

                Dispatcher.Invoke(() =>
                {
                    if (this.downloadWindow != null)
                    {
                        Thread.Sleep(100);
                        this.downloadWindow.Close();
                        if (File.Exists(path))
                        {
                            // The demo version is recorded whenever the archive exists, whether or
                            // not extraction ran.
                            ADC.SetConfigurationValue("LastDownloadedDemo", "QUAMELIN_SmartViewDemo" + "4.1.5.0");
                        }
                        // The demo opens only on a first run: no last project is stored and no
                        // project is currently loaded.
                        if (string.IsNullOrEmpty(ADC.GetConfigurationValue("LastProject")) && ProjectSettingsHandler.CurrentProjectSetting == null)
                        {
                            this.InitializeProject(Paths.FormPath(projectDir, "QUAMELIN_SmartViewDemo" + ".prj"));
                        }
                    }
                });
            });
        }
        #endregion
#endif
    }

    public partial class Main
    {
        /// <summary>
        /// Field order and sizes follow the Win32 DEVMODE layout used for marshalling. Reordering
        /// or resizing fields breaks the interop, and the two strings are fixed 32-character
        /// buffers.
        /// </summary>
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public Int32 dmFields;

            public Int32 dmPositionX;
            public Int32 dmPositionY;
            public System.Windows.Forms.ScreenOrientation dmDisplayOrientation;
            public Int32 dmDisplayFixedOutput;

            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;

            public Int32 dmBitsPerPel;
            public Int32 dmPelsWidth;
            public Int32 dmPelsHeight;
            public Int32 dmDisplayFlags;
            public Int32 dmDisplayFrequency;
            public Int32 dmICMMethod;
            public Int32 dmICMIntent;
            public Int32 dmMediaType;
            public Int32 dmDitherType;
            public Int32 dmReserved1;
            public Int32 dmReserved2;
            public Int32 dmPanningWidth;
            public Int32 dmPanningHeight;
        }
    }
}
