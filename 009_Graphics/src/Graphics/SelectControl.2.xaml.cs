/*
 * Lets the user pick a .NET control type for a GView from a list of imported DLLs and of concrete
 * WPF and Windows Forms types found by reflection. The constructor fills the block list and adds
 * the imported DLL entries. The Loaded handler starts a background scan whose progress events add
 * each found type on the UI thread, and completion shows and sorts the list. Selecting an entry
 * loads its assembly and type into the Selected* properties and closes the window. Import copies a
 * DLL into Paths.NetControlPath and records it in ProjectSettingsHandler.ImportedNetControls, and
 * delete removes it from both.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Dialogs;
using static Graphics.Objects.GNetControl;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per SelectControl.xaml
    /// </summary>
    public partial class SelectControl : Window
    {

        /// <summary>
        /// Supplies the current document, which btnDelete_Click also searches when it has unsaved
        /// changes.
        /// </summary>
        public GView view;
        /// <summary>
        /// Filled once, on the worker thread, with the folder of the first type that passes the
        /// filters in create_net_control_item; empty means not yet set.
        /// </summary>
        string SupportedNetControlDirectory = string.Empty;

        /// <summary>
        /// Registered under the name "IsDefault", which is the name bindings must use; the CLR
        /// wrapper below reads and writes through this field.
        /// </summary>
        public static readonly DependencyProperty IsDefaultUserProperty =
          DependencyProperty.Register(
             "IsDefault",
              typeof(bool),
              typeof(SelectControl)
        );

        /// <summary>
        /// True when the selected list item has a non-empty Name that is not among the scanned
        /// built-in type names; listbox1_Selected and delete_net_control maintain it.
        /// </summary>
        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultUserProperty); }
            set { SetValue(IsDefaultUserProperty, value); }
        }

        /// <summary>
        /// The order matters: Controls() must fill the block list before the Loaded event starts
        /// the scan that consults it.
        /// </summary>
        public SelectControl(GView _view)
        {
            view = _view;
            InitializeComponent();
            // Bindings inside this panel resolve against the window, so they can see IsDefault.
            ListButtonsStackPanel.DataContext = this;
            IsDefault = false;
            ConfigurationHelper.SetWindowImage(this, "Suite");
            Controls();

            // Stored entries may be project-relative or rooted; both are turned into absolute
            // paths so that File reads and later comparisons work on full paths.
            foreach (string importedControl in ProjectSettingsHandler.ImportedNetControls)
            {
                NetControlItem item = new NetControlItem();
                item.IsBrowseable = true;
                if (Path.IsPathRooted(importedControl))
                {
                    item.Path = importedControl;
                }
                else
                {
                    item.Path = Paths.GetPathAbsolutFromProjectPath(importedControl, "");
                }
                // The display name is just the file name, which LinkIsUsedYetCheck and the
                // document scan in btnDelete_Click later match against.
                item.Name = Path.GetFileName(item.Path);
                listBox1.Items.Add(item);
            }
        }


        #region builtin list controls

        /// <summary>
        /// Collects the full name of every type create_net_control_item reports; listbox1_Selected
        /// compares item names against it.
        /// </summary>
        List<string> loaded_assemblies = [];
        /// <summary>
        /// Despite the name, any type whose lowercased full name is here is rejected by
        /// create_net_control_item. Entries are stored lowercased, so mixed-case spellings such as
        /// "SPLITCONTAINER" or "ListboxItem" still match the real type names.
        /// </summary>
        List<string> valid_controls = [];

        public void Controls()
        {
            // Clearing first lets Controls() run again without duplicating entries.
            if (valid_controls.Count > 0)
            {
                valid_controls.Clear();
            }
            foreach (string name in new List<string>()
            {
                "System.Windows.Controls.AccessText",
                "System.Windows.Controls.AdornedElementPlaceholder",
                "System.Windows.Controls.Border",
                "System.Windows.Controls.Canvas",
                "System.Windows.Controls.ComboBoxItem",
                "System.Windows.Controls.ContentControl",
                "System.Windows.Controls.ContentPresenter",
                "System.Windows.Controls.ContextMenu",
                "System.Windows.Controls.Control",
                "System.Windows.Controls.Decorator",
                "System.Windows.Controls.DockPanel",
                "System.Windows.Controls.Frame",
                "System.Windows.Controls.Grid",
                "System.Windows.Controls.GridViewRowPresenter",
                "System.Windows.Controls.GroupItem",
                "System.Windows.Controls.HeaderedContentControl",
                "System.Windows.Controls.HeaderedItemsControl",
                "System.Windows.Controls.Image",
                "System.Windows.Controls.InkCanvas",
                "System.Windows.Controls.InkPresenter",
                "System.Windows.Controls.ItemsControl",
                "System.Windows.Controls.ItemsPresenter",
                "System.Windows.Controls.Label",
                "System.Windows.Controls.ListboxItem",
                "System.Windows.Controls.ListViewItem",
                "System.Windows.Controls.MediaElement",
                "System.Windows.Controls.MenuItem",
                "System.Windows.Controls.Page",
                "System.Windows.Controls.Primitives.BulletDecorator",
                "System.Windows.Controls.Primitives.CalendarItem",
                "System.Windows.Controls.Primitives.DocumentPageView",
                "System.Windows.Controls.Primitives.Popup",
                "System.Windows.Controls.Primitives.StatusBarItem",
                "System.Windows.Controls.Primitives.TabPanel",
                "System.Windows.Controls.Primitives.TickBar",
                "System.Windows.Controls.Primitives.ToolBarOverflowPanel",
                "System.Windows.Controls.Primitives.ToolBarPanel",
                "System.Windows.Controls.Primitives.Track",
                "System.Windows.Controls.Primitives.UniformGrid",
                "System.Windows.Controls.Ribbon.Primitives.RibbonGroupsPanel",
                "System.Windows.Controls.ScrollContentPresenter",
                "System.Windows.Controls.StackPanel",
                "System.Windows.Controls.StickyNoteControl",
                "System.Windows.Controls.TextBlock",
                "System.Windows.Controls.ToolTip",
                "System.Windows.Controls.TreeViewItem",
                "System.Windows.Controls.UserControl",
                "System.Windows.Controls.ViewBox",
                "System.Windows.Controls.ViewPort3D",
                "System.Windows.Controls.VirtualizingStackPanel",
                "System.Windows.Controls.WebBrowser",
                "System.Windows.Controls.WrapPanel",
                "System.Windows.Forms.ContainerControl",
                "System.Windows.Forms.ContextMenuStrip",
                "System.Windows.Forms.Design.ComponentEditorForm",
                "System.Windows.Forms.Design.ComponentTray",
                "System.Windows.Forms.FlowLayoutPanel",
                "System.Windows.Forms.Form",
                "System.Windows.Forms.GroupBox",
                "System.Windows.Forms.Integration.ElementHost",
                "System.Windows.Forms.Integration.WindowsFormsHost",
                "System.Windows.Forms.Label",
                "System.Windows.Forms.LinkLabel",
                "System.Windows.Forms.Panel",
                "System.Windows.Forms.PictureBox",
                "System.Windows.Forms.PrintPreviewDialog",
                "System.Windows.Forms.ScrollableControl",
                "System.Windows.Forms.SPLITCONTAINER",
                "System.Windows.Forms.Splitter",
                "System.Windows.Forms.SplitterPanel",
                "System.Windows.Forms.TableLayoutPanel",
                "System.Windows.Forms.TabPage",
                "System.Windows.Forms.ThreadExceptionDialog",
                "System.Windows.Forms.ToolStripContentPanel",
                "System.Windows.Forms.ToolStripDropDown",
                "System.Windows.Forms.ToolStripDropDownMenu",
                "System.Windows.Forms.ToolStripOverflow",
                "System.Windows.Forms.TOOLSTRIPCONTAINER",
                "System.Windows.Forms.UserControl",
                "System.Windows.Forms.WebBrowser",
                "System.Windows.Forms.WebBrowserBase"
                    })
            {
                // Lowercased here because create_net_control_item lowercases the candidate name
                // before the lookup.
                valid_controls.Add(name.ToLower());
            }
        }


        private void SelectControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting the scan on Loaded rather than in the constructor lets the window appear
            // with its progress indicator while types are enumerated.
            NetControls();
        }

        private void NetControls() //preleva tutti i controlli compatibili
        {
            // The list stays hidden and the progress indicator shown until
            // LBackgroundWorker_RunWorkerCompleted swaps them back.
            listBox1.Visibility = Visibility.Collapsed;
            progress.Visibility = Visibility.Visible;

            // WorkerReportsProgress must be true, otherwise ReportProgress in DoWork throws and no
            // item would reach the list.
            BackgroundWorker lbackgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true
            };
            lbackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(LBackgroundWorker_ProgressChanged);
            lbackgroundWorker.DoWork += new DoWorkEventHandler(LBackgroundWorker_DoWork);
            lbackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LBackgroundWorker_RunWorkerCompleted);
            lbackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread and never touches listBox1 directly. Each accepted type is sent
        /// through ReportProgress, whose handler BackgroundWorker raises on the thread that called
        /// RunWorkerAsync.
        /// </summary>
        private void LBackgroundWorker_DoWork(object sender, DoWorkEventArgs e) //funzione di riempimento della lista
        {
            BackgroundWorker lbackgroundWorker = sender as BackgroundWorker;
            // Only the assembly holding WPF's FrameworkElement and the one holding Windows Forms'
            // Control are scanned; the progress percentage is always 0 because only the user state
            // matters.
            foreach (Assembly assembly in new List<Assembly>()
            {
                typeof(System.Windows.FrameworkElement).Assembly,
                typeof(System.Windows.Forms.Control).Assembly
            })
            {
                Type[] assemblyTypes = assembly.GetTypes();
                for (int j = 0; j < assemblyTypes.Length; j++)
                {
                    Type type = assemblyTypes[j];
                    // A null result means the type was filtered out; otherwise it is a two-element
                    // array of type name and assembly location.
                    object[] settobeadded = create_net_control_item(type);
                    if (settobeadded != null)
                    {
                        lbackgroundWorker.ReportProgress(0, settobeadded);
                    }
                }
            }
        }

        /// <summary>
        /// Filters a type and packs it as [full type name, assembly file path]. It rejects null,
        /// non-class, abstract and out-of-namespace types, types that do not derive from one of
        /// GNetControl.NetControlSupportedSuperTypes, and names on the block list. For example,
        /// System.Windows.Controls.Button passes if it derives from a listed supertype, while
        /// System.Windows.Controls.Grid is dropped by the block list.
        /// </summary>
        private object[] create_net_control_item(Type type)
        {
            if (type == null || !type.IsClass || type.IsAbstract)
            {
                return null;
            }
            // The prefix test also admits nested namespaces such as
            // System.Windows.Controls.Primitives, and "System.Windows.Forms" covers
            // System.Windows.Forms.Integration too.
            if (!type.FullName.StartsWith("System.Windows.Controls") && !type.FullName.StartsWith("System.Windows.Forms"))
            {
                return null;
            }
            bool flag = false;
            // IsSubclassOf is strict, so a type equal to a supertype itself does not pass this
            // check.
            for (int j = 0; j < GNetControl.NetControlSupportedSuperTypes.Length; j++)
            {
                Type t = GNetControl.NetControlSupportedSuperTypes[j];
                if (type.IsSubclassOf(t))
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                return null;
            }
            if (string.IsNullOrEmpty(SupportedNetControlDirectory))
            {
                SupportedNetControlDirectory = Path.GetDirectoryName(type.GetTypeInfo().Assembly.Location);
            }
            var NetControlFullName = type.FullName;

            // The lookup is case-insensitive because both sides are lowercased.
            if (valid_controls.Contains(NetControlFullName.ToLower())) return null; // old block list
            object[] objecttosynch = new object[2];
            objecttosynch[0] = NetControlFullName;
            // Recorded before the array is returned, so every type that reaches the list is also
            // in loaded_assemblies.
            loaded_assemblies.Add(NetControlFullName);
            // The path points to the assembly that defines the type.
            objecttosynch[1] = type.GetTypeInfo().Assembly.Location;

            return objecttosynch;

        }

        /// <summary>
        /// Runs on the UI thread. Note the field mapping: arr[0], the full type name, goes into
        /// item.Assembly, and arr[1], the assembly path, goes into item.Type; btnSelect_Click reads
        /// them back the same way.
        /// </summary>
        private void LBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            NetControlItem item = new NetControlItem();
            object[] arr = e.UserState as object[];
            if (arr == null) return;
            // Guards against a state object that lacks both elements, which would make the
            // indexing below fail.
            if (arr.Length <= 1) return;
            item.Assembly = arr[0].ToString();
            item.Type = arr[1].ToString();
            item.IsBrowseable = false;

            bool toadd = true;
            // Duplicate check: a new built-in entry is skipped when a non-browseable entry with
            // the same type name is already listed. Imported DLL entries are ignored by this test.
            foreach (object item_ in listBox1.Items)
            {
                NetControlItem cur_item = (NetControlItem)item_;
                if (!cur_item.IsBrowseable && cur_item.Assembly != null && cur_item.Assembly.ToString() == item.Assembly.ToString())
                {
                    toadd = false;
                    break;
                }
            }

            if (toadd)
            {
                listBox1.Items.Add(item);
            }
        }

        private void LBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progress.Visibility = Visibility.Collapsed;
            this.listBox1.Visibility = Visibility.Visible;
            // Sorting is applied once, after all items are in, so the list is not re-sorted on
            // every progress event.
            this.listBox1.Items.SortDescriptions.Clear();
            this.listBox1.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
        }

        #endregion


        /// <summary>
        /// Together with SelectedType, dialog and SelectedIsBrowseable, this wraps a field declared
        /// further down; btnSelect_Click sets all four before closing.
        /// </summary>
        public Assembly SelectedAssembly
        {
            get { return loadedAssembly; }
            set { loadedAssembly = value; }
        }

        public Type SelectedType
        {
            get { return currenttype; }
            set { currenttype = value; }
        }

        public bool dialog
        {
            get { return wasdialogused; }
            set { wasdialogused = value; }
        }

        public bool SelectedIsBrowseable
        {
            get { return selectedtypeisbrowseable; }
            set { selectedtypeisbrowseable = value; }
        }

        /// <summary>
        /// Resolves the selected entry into SelectedAssembly and SelectedType and closes the
        /// window. Both click and list activation land here, and dialog is set to true first on
        /// every path.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            dialog = true;
            // With no selection the window just closes; dialog is already true and the Selected*
            // values keep whatever they held.
            if (listBox1.SelectedIndex <= -1)
            {
                Close();

                return;
            }

            NetControlItem item = listBox1.SelectedItem as NetControlItem;
            if (item == null)
            {
                return;
            }

            // These built-in types are allowed through, but choosing one clears dialog and shows a
            // notice before loading.
            List<string> formsControls = new List<string>();
            formsControls.Add("System.Windows.Controls.Page");
            formsControls.Add("System.Windows.Forms.ContextMenuStrip");
            formsControls.Add("System.Windows.Forms.PrintPreviewDialog");
            formsControls.Add("System.Windows.Forms.Splitter");
            formsControls.Add("System.Windows.Forms.TabPage");
            formsControls.Add("System.Windows.Forms.ToolStripDropDown");
            formsControls.Add("System.Windows.Forms.ToolStripDropDownMenu");
            formsControls.Add("System.Windows.Forms.Form");

            if (item.IsBrowseable)
            {
                try
                {
                    // The DLL is read into a byte array and loaded from memory, so the file itself
                    // is not opened by the loaded assembly.
                    byte[] bytes = File.ReadAllBytes(item.Path);
                    SelectedAssembly = Assembly.Load(bytes);

                    TargetFrameworkAttribute framework = SelectedAssembly.GetCustomAttributes(true).OfType<TargetFrameworkAttribute>().FirstOrDefault();
                    if (framework != null)
                    {
                        string version = framework.FrameworkName;
                        // Extracts the major version from the framework name. For example,
                        // ".NETFramework,Version=v4.8" gives "4.8" after the 9-character
                        // "Version=v" prefix, then "4" before the first dot; 4 is below 5, so the
                        // error is shown and the window stays open. ".NETCoreApp,Version=v6.0"
                        // gives 6 and passes.
                        version = version.Substring(version.IndexOf("Version=v") + 9);
                        version = version.Substring(0, version.IndexOf('.'));
                        if (int.TryParse(version, out int major) && major < 5)
                        {
                            CustomMessageBox.Show(StringTable.NetControlError, "::" + StringTable.Notification + "::");
                            return;
                        }
                    }

                    // Takes the first type that counts as a user control and can be created with
                    // CreateInstance. Types whose construction throws are skipped in favour of
                    // later ones.
                    Type[] assemblyTypes = SelectedAssembly.GetTypes();
                    for (int j = 0; j < assemblyTypes.Length; j++)
                    {
                        Type type = assemblyTypes[j];
                        // Besides true subclasses, this accepts a type whose direct base is named
                        // UserControl in either the WPF or the Windows Forms namespace. That match
                        // is by name, so it also works when the base type identity differs from
                        // the one referenced here.
                        bool isUserControl = type.IsSubclassOf(typeof(System.Windows.Controls.UserControl))
                            || type.IsSubclassOf(typeof(System.Windows.Forms.UserControl))
                            || (type.BaseType != null
                                && type.BaseType.Name.Equals(typeof(System.Windows.Controls.UserControl).Name)
                                && (type.BaseType.Namespace.Equals(typeof(System.Windows.Controls.UserControl).Namespace)
                                    || type.BaseType.Namespace.Equals(typeof(System.Windows.Forms.UserControl).Namespace)));
                        if (!isUserControl)
                        {
                            continue;
                        }
                        try
                        {
                            SelectedType = SelectedAssembly.GetType(type.FullName);
                            // The instance is discarded; the call only proves the type can be
                            // constructed before the loop stops.
                            SelectedAssembly.CreateInstance(SelectedType.FullName);
                            break;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Bad images and type-load failures get a fixed message; other failures log
                    // their own message. Either way the window closes, skipping the selection
                    // bookkeeping below.
                    if (ex is BadImageFormatException || ex is ReflectionTypeLoadException)
                    {
                        Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.BadFormat);
                    }
                    else
                    {
                        Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.NetControl_Exception, ex.Message));
                    }
                    Close();
                }
            }
            else
            {
                // Reversed on purpose to match LBackgroundWorker_ProgressChanged: item.Type holds
                // the assembly path and item.Assembly holds the type name.
                string assemblyPath = item.Type.ToString();
                string typeName = item.Assembly.ToString();
                if (formsControls.Contains(typeName))
                {
                    dialog = false;
                    CustomMessageBox.Show(StringTable.Notification_Constrols, "::" + StringTable.Notification + "::");
                }
                // The built-in entry is loaded from its recorded file path, then the type is
                // looked up by its full name; GetType returns null if the name is not found.
                SelectedAssembly = Assembly.LoadFrom(assemblyPath);
                SelectedType = SelectedAssembly.GetType(typeName);
            }

            SelectedIsBrowseable = item.IsBrowseable;
            // A null type is only logged; the window still closes and SelectedType stays null.
            if (SelectedType == null)
            {
                Logger.Log(LogLevel.MessageSeverity.Warning, StringTable.NetControl_InvalidDll);
            }
            Close();
        }

        #region funzioni di inserimento

        Assembly loadedAssembly;
        Type currenttype;
        Boolean selectedtypeisbrowseable;
        Boolean wasdialogused;

        /// <summary>
        /// Copies a chosen DLL into Paths.NetControlPath and adds it to the list and to the project
        /// settings. It avoids copying identical files or overwriting without consent, and avoids a
        /// second list entry for the same file name.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = "C:\\";
            openFileDialog.Filter = "Dlls (*.dll)|*.dll";
            bool? result = openFileDialog.ShowDialog();
            // Cancelling the dialog returns false, so nothing is changed.
            if (!result.Value)
            {
                return;
            }

            NetControlItem item = new NetControlItem();
            item.IsBrowseable = true;
            item.Name = Path.GetFileName(openFileDialog.FileName);
            if (!Directory.Exists(Paths.NetControlPath))
            {
                Directory.CreateDirectory(Paths.NetControlPath);
            }
            // The destination is always inside the shared control folder, so two DLLs with the
            // same file name from different places map to the same target.
            item.Path = Paths.NetControlPath + "\\" + item.Name;

            // Besides returning the result, LinkIsUsedYetCheck selects and scrolls to an existing
            // entry with this name, which is what the later early returns rely on.
            bool alreadyListed = LinkIsUsedYetCheck(item.Name);
            bool copyFile = true;
            if (File.Exists(item.Path))
            {
                // Compares the full contents byte by byte to decide whether the existing copy
                // already matches.
                List<byte> existingBytes = File.ReadAllBytes(item.Path).ToList();
                List<byte> newBytes = File.ReadAllBytes(openFileDialog.FileName).ToList();
                // An identical file is not copied again; it is registered only if not listed yet.
                if (existingBytes.SequenceEqual(newBytes))
                {
                    if (alreadyListed)
                    {
                        listBox1.SelectedItem = item;
                        return;
                    }
                    copyFile = false;
                }
                else if (CustomMessageBox.Show(String.Format(StringTable.GNetControl_ReplaceExistingLibrary, item.Name), StringTable.GNetControl_ReplaceExistingLibrary_Caption, MessageBoxButton.YesNo) ==
                    MessageBoxResult.No)
                {
                    if (alreadyListed)
                    {
                        listBox1.SelectedItem = item;
                        return;
                    }
                    copyFile = false;
                }
            }
            if (copyFile)
                File.Copy(openFileDialog.FileName, item.Path, true);

            // An existing entry keeps its place and the settings are left untouched, so the same
            // DLL is never recorded twice.
            if (alreadyListed)
            {
                listBox1.SelectedItem = item;
                return;
            }

            listBox1.Items.Add(item);
            listBox1.ScrollIntoView(item);
            listBox1.SelectedItem = item;

            // The settings list is rebuilt with rooted paths turned into project-relative ones,
            // and the new DLL is appended in the same form.
            List<string> ImportedControls = new List<string>();
            foreach (string importedControl in ProjectSettingsHandler.ImportedNetControls)
            {
                if (Path.IsPathRooted(importedControl))
                {
                    ImportedControls.Add(Paths.GetPathRelativeFromProjectPath(importedControl, true, ""));
                }
                else
                {
                    ImportedControls.Add(importedControl);
                }
            }
            if (Path.IsPathRooted(item.Path))
            {
                ImportedControls.Add(Paths.GetPathRelativeFromProjectPath(item.Path, true, ""));
            }
            else
            {
                ImportedControls.Add(item.Path);
            }
            // Assigning the whole list replaces the stored imported controls.
            ProjectSettingsHandler.ImportedNetControls = ImportedControls;
        }

        /// <summary>
        /// Acts only when the event comes from a ListBoxItem, so clicks on empty areas of the list
        /// do not trigger a selection.
        /// </summary>
        private void ListBox2_Selected(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                btnSelect_Click(sender, e);
            }
        }

        #endregion

        #region funzioni di cancellazione

        /// <summary>
        /// Deletes the selected entry after checking whether any graphics document uses it. A use
        /// counts when a GNetControl has a PathBrowse ending with the entry's Name; in that case
        /// the user must confirm with Yes first.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var selecteditem = this.listBox1.SelectedItem as NetControlItem;
            if (selecteditem == null)
            {
                return;
            }

            GEditor editor = new GEditor();
            IList<string> documents = editor.GetAllDocuments();
            for (int i = 0; i < documents.Count; i++)
            {
                // Turns each document name into a full file path under Paths.GraphicsPath with the
                // editor's extension, so CreateDocument can open it.
                documents[i] = Paths.GraphicsPath + documents[i] + "." + editor.Extention;
            }

            bool used = false;
            foreach (string documentPath in documents)
            {
                IDocument document = editor.CreateDocument(documentPath);
                if (((GDocument)document).Items.Count > 0)
                {
                    foreach (IGraphicObject graphicObject in ((GDocument)document).Items)
                    {
                        if (graphicObject is GNetControl netControl && netControl.PathBrowse != null && netControl.PathBrowse.EndsWith(selecteditem.Name))
                        {
                            used = true;
                        }
                        if (used)
                        {
                            break;
                        }
                    }
                }
                if (used)
                {
                    break;
                }
            }

            // The open document is checked only if it has unsaved changes, since the saved version
            // is already covered by the loop above.
            if (!used && view.Document.IsDirty)
            {
                foreach (IGraphicObject graphicObject in ((GDocument)view.Document).Items)
                {
                    if (graphicObject is GNetControl netControl && netControl.PathBrowse != null && netControl.PathBrowse.EndsWith(selecteditem.Name))
                    {
                        used = true;
                    }
                    if (used)
                    {
                        break;
                    }
                }
            }

            if (used)//se in uso in un documento
            {
                if (CustomMessageBox.Show(StringTable.Delete_DLL, StringTable.Delete_DLLWarning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
                delete_net_control(selecteditem);
                return;
            }

            // An unused entry is deleted without asking.
            delete_net_control(selecteditem);
        }
        /// <summary>
        /// Removes the entry from the list, drops its path from ImportedNetControls and deletes the
        /// file from disk.
        /// </summary>
        private void delete_net_control(NetControlItem item)
        {
            this.listBox1.Items.Remove(item);


            List<string> ImportedControls = new List<string>();

            // Every stored path is converted to absolute form so it can be compared with
            // item.Path, which the constructor and btnImport_Click also hold as a full path.
            foreach (string import_control in ProjectSettingsHandler.ImportedNetControls)
            {
                if (!Path.IsPathRooted(import_control))
                {
                    ImportedControls.Add(Paths.GetPathAbsolutFromProjectPath(import_control, ""));
                    continue;
                }

                ImportedControls.Add(import_control);
            }
            // Removes only an entry whose string matches item.Path exactly; after this the
            // settings are saved in absolute form.
            ImportedControls.Remove(item.Path);

            ProjectSettingsHandler.ImportedNetControls = ImportedControls;
            IsDefault = false;

            // A failure to delete the file, for example when it is in use, is logged at Info level
            // and does not undo the removal from the list and settings.
            try
            {
                if (File.Exists(item.Path))
                {
                    File.Delete(item.Path);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, ex);
            }
        }


        /// <summary>
        /// Matches list entries by Name only, and as a side effect scrolls to and selects the first
        /// match; returns false when none has that name.
        /// </summary>
        private bool LinkIsUsedYetCheck(string name)
        {
            foreach (var item_ in this.listBox1.Items)
            {
                NetControlItem cur_item = (NetControlItem)item_;
                if (cur_item.Name == name)
                {
                    listBox1.ScrollIntoView(cur_item);
                    this.listBox1.SelectedItem = cur_item;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region funzioni referenziali

        /// <summary>
        /// Keeps IsDefault in step with the selection. An entry with a non-empty Name not found
        /// among the scanned type names, such as an imported DLL named by its file name, sets it to
        /// true; anything else sets it to false.
        /// </summary>
        private void listbox1_Selected(object sender, SelectionChangedEventArgs e)
        {
            var item = this.listBox1.SelectedItem as NetControlItem;
            if (item == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(item.Name) && !loaded_assemblies.Contains(item.Name))
            {
                IsDefault = true;
                return;
            }
            IsDefault = false;
        }
        #endregion
    }
}
