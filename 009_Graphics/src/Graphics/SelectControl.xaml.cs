/*
 * Presents a window for choosing a .NET control type to place in a graphic. The list starts with
 * the imported control DLLs from the project settings, and on request it also scans the WPF and
 * Windows Forms framework assemblies for supported control classes. The constructor fills the list
 * with imported libraries and builds the lower-case exclusion list in checkControls. LoadData then
 * runs a BackgroundWorker whose DoWork filters types through CreateObjectInfo and whose progress
 * handler adds them on the UI thread. Confirming a choice loads its assembly and sets
 * SelectedAssembly, SelectedType, SelectedIsBrowseable and dialog for the caller to read after the
 * window closes, while import and delete keep the control folder and the project setting in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Graphics.Objects;
using Editors;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Versioning;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for SelectControl.xaml
    /// </summary>
    public partial class SelectControl : Window
    {
        /// <summary>
        /// Graphic view whose document is searched for uses of a library before deletion, covering
        /// unsaved changes that the saved graphic files would not show.
        /// </summary>
        public GView view;

        /// <summary>
        /// Directory of the first assembly that yields a supported type during a scan;
        /// CreateObjectInfo assigns it only while it is still empty.
        /// </summary>
        string programPath = string.Empty;

        /// <summary>
        /// Registered under the name "IsDefault". The constructor makes this window the DataContext
        /// of ListButtonsStackPanel, so bindings there resolve against it. imports_SelectionChanged
        /// sets it true only while the selected entry counts as an imported library.
        /// </summary>
        public static readonly DependencyProperty IsDefaultUserProperty =
            DependencyProperty.Register("IsDefault", typeof(bool), typeof(SelectControl));

        public bool IsDefault
        {
            get
            {
                return (bool)GetValue(IsDefaultUserProperty);
            }
            set
            {
                SetValue(IsDefaultUserProperty, value);
            }
        }

        /// <summary>
        /// Full names of every framework type a scan accepted, consulted by
        /// imports_SelectionChanged to tell scanned entries from imported ones. It is filled on the
        /// worker thread and not cleared between scans.
        /// </summary>
        List<string> defaultControls = new List<string>();
        /// <summary>
        /// Lower-cased full names that a scan must skip, rebuilt by Controls(). Because both sides
        /// are lower-cased, an entry such as "System.Windows.Forms.SPLITCONTAINER" still matches
        /// the type System.Windows.Forms.SplitContainer.
        /// </summary>
        List<string> checkControls = new List<string>();

        public SelectControl(GView _view)
        {
            IsDefault = false;
            InitializeComponent();

            // Each stored library path becomes a browsable entry. Relative entries are resolved
            // against the project, so every entry's Path is absolute, which loading, the duplicate
            // check on import and deletion rely on.
            foreach (string path in ProjectSettingsHandler.ImportedNetControls)
            {
                NetControlItem item = new NetControlItem();

                //browsable
                item.IsBrowseable = true;

                //absolute path
                if (System.IO.Path.IsPathRooted(path) == true)
                {
                    item.Path = path;
                }
                //relative path
                else
                {
                    item.Path = Paths.GetPathAbsolutFromProjectPath(path, "");
                }

                // The shown name is the file name only, e.g. a path ending in
                // "\NetControls\Gauge.dll" gives "Gauge.dll"; import and delete later match
                // libraries by this name.
                item.Name = System.IO.Path.GetFileName(item.Path);
                listBox1.Items.Add(item);
            }

            // Controls() is called next and must run before any scan, since CreateObjectInfo
            // rejects whatever checkControls holds.
            view = _view;

            // Build the current Controls
            this.Controls();

            ListButtonsStackPanel.DataContext = this;
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        /// <summary>
        /// Hides the list while scanning; it reappears, sorted, only in worker_RunWorkerCompleted.
        /// Because the worker is started from the UI thread, ProgressChanged and RunWorkerCompleted
        /// are raised on that thread, so only DoWork runs off it.
        /// </summary>
        private void LoadData()
        {
            // Hide Imported Controls. 
            this.listBox1.Visibility = Visibility.Collapsed;
            // Show the progress bar!
            this.progress.Visibility = Visibility.Visible;

            // WorkerReportsProgress must be true, or the ReportProgress calls in DoWork throw
            // InvalidOperationException.
            BackgroundWorker worker = new BackgroundWorker();
            //Tell our Bakground worker to report its progress
            worker.WorkerReportsProgress = true;
            //Binding data to the GUI and waiting for a progress report
            worker.ProgressChanged += worker_ProgressChanged;
            //This is our GUI changing method
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            //what should be done if the worker is complete with his work
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a pool thread and touches no controls. Each accepted type travels to the UI as
        /// the UserState of a progress report with percentage 0, so entries appear as they are
        /// found.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // The two scanned assemblies are the ones that define FrameworkElement (WPF) and the
            // Windows Forms Control class.
            foreach (Assembly dynamicAssembly in new System.Collections.Generic.List<Assembly>() { typeof(FrameworkElement).Assembly, typeof(System.Windows.Forms.Control).Assembly })
            {
                var types = dynamicAssembly.GetTypes();

                for (int j = 0; j < types.Length; ++j)
                {
                    var object_info = CreateObjectInfo(types[j]);

                    if (object_info != null)
                        worker.ReportProgress(0, object_info);
                }
            }
        }

        /// <summary>
        /// Returns null to reject a type, otherwise a two-element array of the type's full name and
        /// its assembly's location, which worker_ProgressChanged unpacks. A type passes only if it
        /// is a concrete class under System.Windows.Controls or System.Windows.Forms, derives from
        /// one of GNetControl.NetControlSupportedSuperTypes, and is not in checkControls. For
        /// example, StackPanel is rejected by the exclusion list even if it derives from a
        /// supported type.
        /// </summary>
        private object[] CreateObjectInfo(Type type)
        {
            if (type != null)
            {
                // Filter t base classes		
                if (!type.IsClass)
                    return null;
                if (type.IsAbstract)
                   return null;

                // This is a prefix test on the full name, so nested namespaces such as
                // System.Windows.Controls.Primitives and System.Windows.Forms.Design also pass.
                if (!(type.FullName.StartsWith("System.Windows.Controls") || type.FullName.StartsWith("System.Windows.Forms")))
                    return null;

                bool supportedTypeFound = false;
                Type[] supportedSuperTypes = GNetControl.NetControlSupportedSuperTypes;

                // IsSubclassOf is false for the super type itself, so a listed super type is never
                // reported, only classes derived from it.
                for (int i = 0; i < supportedSuperTypes.Length; i++)
                {
                    if (type.IsSubclassOf(supportedSuperTypes[i]))
                    {
                        //supported base class found
                        supportedTypeFound = true;
                        break;
                    }
                }

                if (!supportedTypeFound)
                    return null;

                if (string.IsNullOrEmpty(programPath))
                {
                    programPath = System.IO.Path.GetDirectoryName(type.GetTypeInfo().Assembly.Location);
                }

                string full_name = type.FullName;

                // Case-insensitive in effect, since both this name and the list entries are
                // lower-cased.
                if (checkControls.Contains(full_name.ToLower())) // check if class is allready loaded
                {
                    return null;
                }

                object[] infos = new object[2];
                infos[0] = full_name;
                // The name is recorded before returning, so it lands in defaultControls even if
                // worker_ProgressChanged later discards the entry as a duplicate.
                defaultControls.Add(full_name);
                // Every reported type, WinForms ones included, is paired with the location of
                // its own assembly. programPath is set once and not refreshed.
                infos[1] = type.GetTypeInfo().Assembly.Location;
                return infos;
            }
            return null;
        }

        /// <summary>
        /// Resets checkControls to the fixed exclusion list, lower-cased. Clearing first keeps
        /// repeated calls from stacking duplicates. Entries are compared only as text, so a name
        /// that matches no real type simply never excludes anything.
        /// </summary>
        public void Controls()
        {
            if (checkControls.Count > 0) 
            {
                checkControls.Clear();
            }

            List<string> controls = new List<string>()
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
            };

            foreach (string current in controls)
            {
                checkControls.Add(current.ToLower());
            }

            return;
        }

        /// <summary>
        /// Paint loading of controls async.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The full type name goes into Assembly and the assembly location into Type.
            // m_Button4_Click reads them back in the same crossed order. Scanned entries are never
            // browsable.
            NetControlItem item = new NetControlItem();

            //Check if progress is valid
            object[] info = e.UserState as object[];

            // Ignores any report whose UserState is not an array holding at least two elements.
            if (info == null) return;

            if (info.Length <= 1) return;

            item.Assembly = info[0].ToString();
            item.Type = info[1].ToString();
            item.IsBrowseable = false;

            bool addItem = true;

            // Drops the new entry when any scanned entry already has the same full name or has a
            // null Assembly, so running the scan twice does not double the list. Imported,
            // browsable entries are not compared.
            foreach (NetControlItem ci in listBox1.Items)
            {
                if (!ci.IsBrowseable)
                {
                    if (ci.Assembly == null || ci.Assembly.ToString() == item.Assembly.ToString())
                    {
                        addItem = false;
                        break;
                    }
                }
            }

            // Create a new item in our imported item list
            if (addItem)
            {
                listBox1.Items.Add(item);
            }

            return;
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Hide the progress bar
            this.progress.Visibility = Visibility.Collapsed;

            // Show Imported Controls.
            this.listBox1.Visibility = Visibility.Visible;

            // Sorts the whole list, imported libraries included, ascending by each item's Header
            // property. The old sort is cleared first so a repeated scan does not add a second
            // key.
            listBox1.Items.SortDescriptions.Clear();
            listBox1.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
        }

        /// <summary>
        /// The only caller of LoadData, so framework types are listed only after this button is
        /// pressed.
        /// </summary>
        private void m_ShowAssemblyButton_Click(object sender, RoutedEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// The result from our browsing in user controls.
        /// </summary>
        public Assembly SelectedAssembly
        {
            // Set by m_Button4_Click. An imported library is loaded from the file's bytes, while a
            // scanned type's assembly is loaded with Assembly.LoadFrom on the recorded location.
            get;
            set;
        }

        /// <summary>
        /// The result from our browsing in user controls.
        /// </summary>
        public Type SelectedType
        {
            // For an imported library this is a user-control type found in it; for a scanned entry
            // it is the type looked up by full name. A null value is logged before the window
            // closes.
            get;
            set;
        }

        /// <summary>
        /// True if the user pressed OK.
        /// </summary>
        public bool dialog
        {
            // Set true as soon as m_Button4_Click runs, even with nothing selected; it is cleared
            // only when a scanned type is on the unsupported list.
            get;
            set;
        }

        /// <summary>
        /// True if the selected item is an imported library.
        /// </summary>
        public bool SelectedIsBrowseable
        {
            get;
            set;
        }

        /// <summary>
        /// Saves the selected item in the member variable.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Button4_Click(object sender, RoutedEventArgs e)
        {
            // dialog is set before any check, so a caller sees true even when this handler returns
            // early on a rejected framework version or a selection that is not a NetControlItem.
            dialog = true;

            // With no selection the window closes at once, leaving SelectedAssembly and
            // SelectedType as they were.
            if (listBox1.SelectedIndex <= -1)
            {
                this.Close();
                return;
            }

            NetControlItem selected_item = (listBox1.SelectedItem as NetControlItem);

            // A selection that is not a NetControlItem returns without closing the window.
            if (selected_item == null)
            {
                return;
            }

            // Full names of scanned types that trigger a notice, matched case-sensitively against
            // the exact full name.
            List<string> unsupportedControls = new List<string>();
            unsupportedControls.Add("System.Windows.Controls.Page");
            unsupportedControls.Add("System.Windows.Forms.ContextMenuStrip");
            unsupportedControls.Add("System.Windows.Forms.PrintPreviewDialog");
            unsupportedControls.Add("System.Windows.Forms.Splitter");
            unsupportedControls.Add("System.Windows.Forms.TabPage");
            unsupportedControls.Add("System.Windows.Forms.ToolStripDropDown");
            unsupportedControls.Add("System.Windows.Forms.ToolStripDropDownMenu");
            unsupportedControls.Add("System.Windows.Forms.Form");

            // Imported libraries are read into memory and loaded from the bytes rather than from
            // the file path.
            if (selected_item.IsBrowseable)
            {
                try
                {
                    byte[] assemblyBytes = File.ReadAllBytes(selected_item.Path);
                    SelectedAssembly = Assembly.Load(assemblyBytes);

                    TargetFrameworkAttribute attribute =
                        SelectedAssembly.GetCustomAttributes(true).OfType<TargetFrameworkAttribute>().FirstOrDefault();

                    // A library without a TargetFrameworkAttribute skips the version check
                    // entirely.
                    if (attribute != null)
                    {
                        // Keeps only the major version. ".NETCoreApp,Version=v6.0" becomes "6.0"
                        // and then "6", which passes; ".NETFramework,Version=v4.8" becomes "4",
                        // which shows NetControlError and returns with the window still open. If
                        // no '.' follows the version, Substring throws and the outer catch logs
                        // it.
                        string frameworkName = attribute.FrameworkName;

                        //cut off stuff
                        frameworkName = frameworkName.Substring(frameworkName.IndexOf("Version=v") + 9);
                        frameworkName = frameworkName.Substring(0, frameworkName.IndexOf('.'));

                        // If the digits do not parse, the comparison is skipped and the library is
                        // accepted.
                        int version = 0;

                        //5 is minimum version for a control DLL
                        if (Int32.TryParse(frameworkName, out version))
                        {
                            if (version < 5)
                            {
                                CustomMessageBox.Show(StringTable.NetControlError, "::" + StringTable.Notification + "::");
                                return;
                            }
                        }
                    }

                    assemblyBytes = null;

                    // Take the first user control type that can be instanced.
                    Type[] types = SelectedAssembly.GetTypes();

                    // A type counts as a user control if it derives from the WPF or Windows Forms
                    // UserControl. It also counts if its direct base type is named UserControl in
                    // either namespace. That last test compares by name and namespace, so it
                    // matches a base that IsSubclassOf does not treat as the same type, but it
                    // only looks one level up.
                    foreach (var type in types)
                    {
                        bool isUserControl = false;

                        if (type.IsSubclassOf(typeof(System.Windows.Controls.UserControl)))
                        {
                            isUserControl = true;
                        }
                        else if (type.IsSubclassOf(typeof(System.Windows.Forms.UserControl)))
                        {
                            isUserControl = true;
                        }
                        else if (type.BaseType != null && type.BaseType.Name.Equals((typeof(System.Windows.Controls.UserControl).Name)))
                        {
                            if (type.BaseType.Namespace.Equals(typeof(System.Windows.Controls.UserControl).Namespace))
                            {
                                isUserControl = true;
                            }
                            else if (type.BaseType.Namespace.Equals(typeof(System.Windows.Forms.UserControl).Namespace))
                            {
                                isUserControl = true;
                            }
                        }

                        if (!isUserControl)
                        {
                            continue;
                        }

                        try
                        {
                            // SelectedType is assigned before the instance attempt, so if every
                            // candidate throws it keeps the last one tried. The created instance
                            // itself is discarded, and the first success ends the loop.
                            SelectedType = SelectedAssembly.GetType(type.FullName);
                            object o = SelectedAssembly.CreateInstance(SelectedType.FullName);
                            break;
                        }
                        catch (Exception)
                        {
                            // ignore. It may be an attempt to instance an interface,
                            // or something unusual.
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read, load and type-enumeration failures are logged, with a separate message
                    // for bad images and type-load errors. This Close does not end the method:
                    // flow continues to the SelectedIsBrowseable assignment and the null check
                    // below.
                    if (ex is BadImageFormatException || ex is ReflectionTypeLoadException)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, StringTable.BadFormat);
                    }
                    else
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(StringTable.NetControl_Exception, ex.Message));
                    }
                    this.Close();
                }
            }
            else
            {
                // Read in the same crossed order worker_ProgressChanged stored them: Type holds
                // the assembly location and Assembly the type's full name.
                string assemblyPath = selected_item.Type.ToString();
                string typeName = selected_item.Assembly.ToString();

                // For a listed type, dialog is cleared and a notice is shown. The method does not
                // return, so the assembly and type are still resolved below.
                if (unsupportedControls.Contains(typeName))
                {
                    dialog = false;
                    CustomMessageBox.Show(StringTable.Notification_Constrols, "::" + StringTable.Notification + "::");
                }

                // Load selected assembly.
                SelectedAssembly = Assembly.LoadFrom(assemblyPath);
                // GetType returns null for a name it cannot find, which the check below then logs.
                SelectedType = SelectedAssembly.GetType(typeName);
            }

            // Copied for the caller so it knows whether SelectedType came from an imported file or
            // from a framework assembly.
            SelectedIsBrowseable = selected_item.IsBrowseable;

            if (SelectedType == null)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, StringTable.NetControl_InvalidDll);
            }

            this.Close();
        }

        /// <summary>
        /// We need to select an assembly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Button3_Click(object sender, RoutedEventArgs e)
        {
            // The chosen DLL is copied into Paths.NetControlPath under its file name, so libraries
            // with the same file name from different folders share one slot.
            Microsoft.Win32.OpenFileDialog d = new Microsoft.Win32.OpenFileDialog();
            d.InitialDirectory = "C:\\";
            d.Filter = "Dlls (*.dll)|*.dll";
            var dialog = d.ShowDialog();

            if (dialog == false)
            {
                return;
            }

            NetControlItem item = new NetControlItem();
            item.IsBrowseable = true;
            item.Name = System.IO.Path.GetFileName(d.FileName);

            if (!Directory.Exists(Paths.NetControlPath))
            {
                Directory.CreateDirectory(Paths.NetControlPath);
            }

            item.Path = Paths.NetControlPath + "\\" + item.Name;

            // IncludesControlToDisplay also scrolls to and selects the entry with that name when
            // it finds one.
            bool alreadyListed = IncludesControlToDisplay(item.Name);
            bool copyFile = true;

            // The byte comparison runs first, so the replace prompt appears only when the contents
            // differ. If the bytes are identical, or the user answers No, the existing file is
            // kept: an already-listed name stops here, otherwise the entry is added without
            // copying. Differing bytes plus Yes overwrite the copy.
            if (File.Exists(item.Path))
            {
                List<byte> existingBytes = File.ReadAllBytes(item.Path).ToList();
                List<byte> selectedBytes = File.ReadAllBytes(d.FileName).ToList();

                if (existingBytes.SequenceEqual(selectedBytes) ||
                    CustomMessageBox.Show(string.Format(StringTable.GNetControl_ReplaceExistingLibrary, item.Name),
                        StringTable.GNetControl_ReplaceExistingLibrary_Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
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
                File.Copy(d.FileName, item.Path, true);

            // Reached after copying over a name that is already listed, so no new entry is added
            // and the project setting is left unchanged.
            if (alreadyListed)
            {
                listBox1.SelectedItem = item;
                return;
            }

            // Save it.
            listBox1.Items.Add(item);
            listBox1.ScrollIntoView(item);
            listBox1.SelectedItem = item;

            // Rooted paths are rewritten relative to the project, the new file included, so the
            // saved setting holds relative entries that the constructor later resolves back to
            // absolute.
            List<string> importedNetControls = new List<string>();

            foreach (string value in ProjectSettingsHandler.ImportedNetControls)
            {
                if (System.IO.Path.IsPathRooted(value))
                    importedNetControls.Add(Paths.GetPathRelativeFromProjectPath(value, true, ""));
                else
                    importedNetControls.Add(value);
            }

            if (System.IO.Path.IsPathRooted(item.Path))
                importedNetControls.Add(Paths.GetPathRelativeFromProjectPath(item.Path, true, ""));
            else
                importedNetControls.Add(item.Path);

            ProjectSettingsHandler.ImportedNetControls = importedNetControls;

            return;
        }

        /// <summary>
        /// Only a ListBoxItem sender reaches the select handler, so double-clicks elsewhere do
        /// nothing.
        /// </summary>
        private void imports_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When double-clicked, take the item.
            if (sender is ListBoxItem)
            {
                m_Button4_Click(sender, e);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Delete the selected control library.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Despite its name, this handler deletes a library. Every saved graphic is loaded and
            // searched for a GNetControl whose PathBrowse ends with the selected file name. A use
            // found asks for confirmation; otherwise the library is deleted without asking.
            NetControlItem selected_item = (listBox1.SelectedItem as NetControlItem);

            if (selected_item == null)
            {
                return;
            }

            GEditor graphicSerializer = new GEditor();

            // Collect all graphics.
            IList<string> dlls = graphicSerializer.GetAllDocuments();

            // Turns each document name into a full file path, e.g. "Main" becomes GraphicsPath +
            // "Main." + Extention.
            for (int i = 0; i < dlls.Count; i++)
                dlls[i] = Paths.GraphicsPath + dlls[i] + "." + graphicSerializer.Extention;

            // Is the library used by a graphic?
            bool killSwitch = false;

            IDocument documentX;
            foreach (string graphicx in dlls)
            {
                documentX = graphicSerializer.CreateDocument(graphicx);

                if (((GDocument)documentX).Items.Count > 0)
                {
                    foreach (IGraphicObject obj in ((GDocument)documentX).Items)
                    {
                        if (obj is GNetControl)
                        {
                            if (((GNetControl)obj).PathBrowse != null)
                            {
                                // This is a suffix match on the file name, so "Gauge.dll" also
                                // matches a PathBrowse ending in "MyGauge.dll".
                                if (((GNetControl)obj).PathBrowse.EndsWith(selected_item.Name))
                                {
                                    killSwitch = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (killSwitch)
                {
                    break;
                }
            }

            // Check the unsaved graphic too.
            if (!killSwitch && view.Document.IsDirty)
            {
                // The open view's items are searched only when its document is dirty, since the
                // loop above reads saved files alone.
                foreach (IGraphicObject obj in ((GDocument)view.Document).Items)
                {
                    if (obj is GNetControl)
                    {
                        if (((GNetControl)obj).PathBrowse != null)
                        {
                            if (((GNetControl)obj).PathBrowse.EndsWith(selected_item.Name))
                            {
                                killSwitch = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (killSwitch)
            {
                if (CustomMessageBox.Show(StringTable.Delete_DLLWarning, StringTable.Delete_DLL, MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                       MessageBoxResult.Yes)
                {
                    return;
                }
                else
                {
                    // Delete Controls.
                    DeleteControls(selected_item);
                    return;
                }
            }

            // Delete.
            if (selected_item != null)
            {
                DeleteControls(selected_item);
            }

            return;
        }

        /// <summary>
        /// Removes the entry from the list, drops its path from the setting and deletes the file.
        /// The setting is rewritten with every entry made absolute so Remove can match the absolute
        /// controlItem.Path; it compares strings exactly and drops only the first match.
        /// </summary>
        private void DeleteControls(NetControlItem controlItem)
        {
            // Remove it from the list.
            listBox1.Items.Remove(controlItem);

            List<string> importedNetControls = new List<string>();

            // Create the new import list. 
            foreach (string value in ProjectSettingsHandler.ImportedNetControls)
            {
                if (System.IO.Path.IsPathRooted(value))
                {
                    importedNetControls.Add(value);
                }
                else
                {
                    importedNetControls.Add(Paths.GetPathAbsolutFromProjectPath(value, ""));
                }
            }

            importedNetControls.Remove(controlItem.Path);

            // Set the setting.
            ProjectSettingsHandler.ImportedNetControls = importedNetControls;

            // Cleared because the entry its caller deletes was the selected one.
            IsDefault = false;

            // Delete file from imported control dir
            try
            {
                // A file that cannot be deleted is only logged as a warning; the list and the
                // setting are already updated by then.
                if(System.IO.File.Exists(controlItem.Path))
                {
                    System.IO.File.Delete(controlItem.Path);
                }
            }
            catch(Exception ex) 
            {
                Logger.Log(LogLevel.MessageSeverity.Warn, ex);
            }

            return;
        }

        /// <summary>
        /// Check to see if the given Control is available in our MDisplay list
        /// </summary>
        /// <param name="controlName">the title of the control</param>
        /// <returns>Returns true if the control was found in the list, False if the Control was not found </returns>
        private bool IncludesControlToDisplay(string controlName)
        {
            // Compares by display name only and, as a side effect, selects the first matching
            // entry.
            foreach (NetControlItem importItem in listBox1.Items)
            {
                if (importItem.Name == controlName)
                {
                    listBox1.ScrollIntoView(importItem);
                    listBox1.SelectedItem = importItem;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets IsDefault true only when the selected entry has a non-empty Name that is not among
        /// the scanned names in defaultControls; an empty selection leaves IsDefault unchanged.
        /// </summary>
        private void imports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected_item = (listBox1.SelectedItem as NetControlItem);

            if (selected_item != null)
            {
                // Get the selector
                var selector = selected_item;

                // Only imported libraries can be deleted.
                if (!String.IsNullOrEmpty(selector.Name) && !defaultControls.Contains(selector.Name))
                {
                    // Enable the delete button.
                    IsDefault = true;
                    return;
                }
                else
                {
                    IsDefault = false;
                }
            }

            return;
        }
    }
}
