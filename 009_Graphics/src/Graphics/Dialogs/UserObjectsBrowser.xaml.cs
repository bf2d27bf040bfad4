/*
 * A WPF dialog that lets the user pick a graphic template from a folder tree and, on confirmation,
 * hands the chosen document, cloned copies of its items, an optional background rectangle and its
 * screen tag names to the caller through public fields. The constructor loads every document,
 * keeps only GDocument ones (minus dashboard-blocked ones when asked), creates missing icons,
 * builds the tree roots and fills the list from the project Templates folder. Selecting a tree
 * node rebuilds a folder path from the chain of headers and reloads the list. Enter, double-click
 * or the button run GoToView, which first copies a system template into the project folders, then
 * fills the output fields and closes with DialogResult true. Dispose disposes selectedObject, so
 * callers must read the fields before disposing.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using DataColumn = System.Data.DataColumn;
using Path = System.IO.Path;
using FileDialog = Microsoft.Win32.FileDialog;
#endregion

namespace Graphics.Dialogs
{
    /// <summary>
    /// Interaction logic for UserObjectsBrowser.xaml
    /// </summary>
    public partial class UserObjectsBrowser : IDisposable
    {
        #region Variabili

        /// <summary>
        /// Set by GoToView to the template's path relative to the Templates folder plus its name,
        /// e.g. "Pumps\Main".
        /// </summary>
        public string parentName = "";
        public bool includeBackground;
        public GDocument selectedObject;
        /// <summary>
        /// Filled by GoToView and never cleared, so each call appends to what is already here.
        /// </summary>
        public List<IGraphicObject> children = new List<IGraphicObject>();
        public Dictionary<string, string> objTags = new Dictionary<string, string>();
        /// <summary>
        /// Cache of parsed system-template documents keyed by folder path, so each folder's .tplt
        /// files are read only once.
        /// </summary>
        Dictionary<string, List<GDocument>> dicDocs = new Dictionary<string, List<GDocument>>();
        IList<IDocument> documents;
        /// <summary>
        /// Bound as the list's ItemsSource and refilled in place rather than replaced.
        /// </summary>
        List<IDocument> docsInFolder = new List<IDocument>();
        bool disposed;

        #endregion

        #region Costruttori

        /// <summary>
        /// Costruttore
        /// </summary>
        public UserObjectsBrowser(bool isDashboard = false)
        {
            InitializeComponent();

            GEditor editor = new GEditor(true);
            documents = editor.LoadAllDocuments();

            string st0 = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? Kernel.Helpers.Paths.RemoteProjectPath : Kernel.Helpers.Paths.ProjectPath;
            if (!st0.EndsWith("\\")) st0 += "\\";

            int i = 0;
            // Manual index because items are removed while iterating: i advances only for kept
            // items. For [A, B, C] with B rejected, i=0 keeps A, i=1 removes B, C shifts to index
            // 1 and is checked next.
            while (i < documents.Count)
            {
                GDocument gDocument = documents[i] as GDocument;
                if (gDocument != null && !(isDashboard && gDocument.BlockInDashboards))
                {
                    // The icon name turns backslashes into dots, so "Pumps\Main" looks for
                    // "UserObjectsIcons\Pumps.Main.png" and the icon is generated only when that
                    // file is absent.
                    if (!File.Exists(st0 + "UserObjectsIcons\\" + gDocument.FullNameDocument.Replace("\\", ".") + ".png")) gDocument.SaveObjectIcon();
                    i++;
                    continue;
                }
                documents.RemoveAt(i);
            }

            // The System Templates root is added only outside runtime mode; the User Templates
            // root is always added.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime) AddTreeViewItem(true);
            AddTreeViewItem(false);
            // Fills the list with documents whose folder is exactly the project Templates folder.
            LoadFolderDocuments(st0 + "Templates", false);

            tvItems.Focus();
        }


        /// <summary>
        /// True builds the System Templates root, false the User Templates root. Roots get no Tag
        /// and no DisplayMemberPath, which later code relies on to tell them apart.
        /// </summary>
        private void AddTreeViewItem(bool userOrInstallTemplate)
        {
            TreeViewItem treeViewItem = new TreeViewItem();
            treeViewItem.Header = userOrInstallTemplate ? "System Templates" : "User Templates";
            treeViewItem.Selected += TreeViewItem_Selected;
            treeViewItem.IsExpanded = true;
            tvItems.Items.Add(treeViewItem);
            if (!userOrInstallTemplate) treeViewItem.IsSelected = true;

            string folder = userOrInstallTemplate
                ? ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? $"{Kernel.Helpers.Paths.RemoteProjectPath}\\\\System Templates\\" : $"{Kernel.Helpers.Paths.InstallPath}\\System Templates\\"
                : ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? $"{Kernel.Helpers.Paths.RemoteProjectPath}\\Templates\\" : $"{Kernel.Helpers.Paths.ProjectPath}Templates\\";
            // A missing folder leaves the root with no children.
            if (!Directory.Exists(folder)) return;
            foreach (string item in Directory.GetDirectories(folder))
            {
                TreeViewItemLoop(treeViewItem, item, userOrInstallTemplate);
            }
        }

        /// <summary>
        /// Depth-first: all subfolders are attached to the new node before the node is added to its
        /// parent. DisplayMemberPath stores the full folder path and Tag stores the system/user
        /// flag for later use.
        /// </summary>
        private void TreeViewItemLoop(TreeViewItem tvi, string thisPath, bool userOrInstallTemplate)
        {
            string ProjectPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? $"{Kernel.Helpers.Paths.RemoteProjectPath}\\" : Kernel.Helpers.Paths.ProjectPath;
            string notIncludePath = ProjectPath + "Templates\\System Templates";

            // Keeps the project's own Templates\System Templates folder out of the user tree.
            if (!userOrInstallTemplate && thisPath.StartsWith(notIncludePath)) return;

            TreeViewItem treeViewItem = new TreeViewItem();
            treeViewItem.Header = Path.GetFileName(thisPath);
            treeViewItem.DisplayMemberPath = thisPath;
            treeViewItem.Tag = userOrInstallTemplate;

            string[] directories = Directory.GetDirectories(thisPath + "\\");
            for (int i = 0; i < directories.Length; i++)
            {
                TreeViewItemLoop(treeViewItem, directories[i], userOrInstallTemplate);
            }

            tvi.Items.Add(treeViewItem);
        }

        /// <summary>
        /// System folders are parsed from .tplt files; user folders are filtered from the preloaded
        /// documents. The match is exact string equality on the directory, so documents in
        /// subfolders are not shown.
        /// </summary>
        private void LoadFolderDocuments(string folder, bool userOrInstallTemplate)
        {
            docsInFolder.Clear();
            if (userOrInstallTemplate)
            {
                if (dicDocs == null) dicDocs = new Dictionary<string, List<GDocument>>();
                List<GDocument> folderDocs;
                if (!dicDocs.TryGetValue(folder, out folderDocs))
                {
                    folderDocs = new List<GDocument>();
                    string[] files = Directory.GetFiles(folder);
                    GEditor editor = new GEditor(true);
                    foreach (string file in files)
                    {
                        // The extension check is case-sensitive.
                        if (!file.EndsWith(".tplt")) continue;
                        GDocument gDocument = editor.CreateDocument(file) as GDocument;
                        if (gDocument != null && gDocument.CanOpenTemplate()) folderDocs.Add(gDocument);
                    }
                    dicDocs.Add(folder, folderDocs);
                }
                docsInFolder.AddRange(folderDocs);
            }
            else if (documents != null && documents.Count > 0)
            {
                foreach (IDocument document in documents)
                {
                    // The cast holds because the constructor removed every non-GDocument entry.
                    GDocument gDocument = (GDocument)document;
                    if (Path.GetDirectoryName(gDocument.Path) == folder && gDocument.CanOpenTemplate())
                        docsInFolder.Add(gDocument);
                }
            }

            WPFHelpers.WPFHelper.DoEvents();
            lbxObjects.ItemsSource = docsInFolder;
            // Refresh is needed because ItemsSource is the same list instance after it has been
            // cleared and refilled.
            lbxObjects.Items.Refresh();
        }

        private void GoToView()
        {
            if (lbxObjects.SelectedItem == null) return;
            GDocument gDocument = lbxObjects.SelectedItem as GDocument;
            if (gDocument == null) return;

            string projectPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? Kernel.Helpers.Paths.RemoteProjectPath : Kernel.Helpers.Paths.ProjectPath;
            if (!projectPath.EndsWith("\\")) projectPath += "\\";

            selectedObject = gDocument;
            includeBackground = selectedObject.IncludeBackground;
            parentName = selectedObject.Name;

            // Strips the project Templates prefix from the node path, e.g. "C:\P\Templates\Pumps"
            // with name "Main" becomes "Pumps\Main". System node paths are not under the project,
            // so the prefix stays and is removed at the end of the clone block.
            if (tvItems.SelectedItem != null && !string.IsNullOrEmpty(((TreeViewItem)tvItems.SelectedItem).DisplayMemberPath))
                parentName = ((TreeViewItem) tvItems.SelectedItem).DisplayMemberPath.Replace(projectPath + "Templates\\", "").Replace("/", @"\") + @"\" + parentName;

            // System templates are copied into the project so the returned document has a
            // project-side counterpart.
            if (gDocument.IsSystemTemplate)
            {
                // Duplica il template di componente di sistema e lo sposta nella cartella dei template esterni
                try
                {
                    WPFHelpers.Dialogs.ProgressBarPopup.Start(StringTable.SystemTemplate_Cloning, 0, 0, true);

                    string baseSrcPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? Kernel.Helpers.Paths.RemoteSystemTemplatePath : Kernel.Helpers.Paths.SystemTemplatesInstallPath;
                    string baseDstPath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? Kernel.Helpers.Paths.RemoteTemplatePath : Kernel.Helpers.Paths.TemplatesPath;

                    // percorso di destinazione
                    string dst = gDocument.Path.Replace(baseSrcPath, baseDstPath);

                    // Cartella destinatoria
                    string dstFolder = Path.GetDirectoryName(dst);

                    // Immagini cartella templates
                    string imagesFolder = gDocument.GetSystemImagesTemplateInstallPath();

                    if (Directory.Exists(imagesFolder))
                    {
                        // Copia immagini
                        string imDst = imagesFolder.Replace(Kernel.Helpers.Paths.SystemImagesInstallPath, Kernel.Helpers.Paths.SystemImagesPath);
                        if (!Directory.Exists(imDst)) Directory.CreateDirectory(imDst);

                        string[] files = Directory.GetFiles(imagesFolder, "*.*", SearchOption.AllDirectories);
                        // Each file is copied separately and its errors are swallowed, so one
                        // failing file does not stop the rest.
                        foreach (string item2 in files)
                        {
                            try
                            {
                                string target = item2.Replace(imagesFolder, imDst);
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                File.Copy(item2, target, true);
                            }
                            catch
                            {
                            }
                        }

                        GView.UpdateImageFolder(imDst);
                    }

                    if (!Directory.Exists(dstFolder))
                        Directory.CreateDirectory(dstFolder);

                    // An existing copy is never overwritten. A new copy is opened once, its
                    // containers loaded and then saved.
                    if (!File.Exists(dst))
                    {
                        // Copia file
                        File.Copy(gDocument.Path, dst);

                        // Crea istanza del documento per poter usare le sue API
                        GDocument item = new GEditor(true).CreateDocument(dst) as GDocument;
                        if (item != null)
                        {
                            item.LoadAllContainers(false);
                            item.Save();
                        }
                    }

                    // Leaves parentName relative to the system template install folder.
                    if (parentName.StartsWith(Kernel.Helpers.Paths.SystemTemplatesInstallPath))
                        parentName = parentName.Substring(Kernel.Helpers.Paths.SystemTemplatesInstallPath.Length);
                }
                catch (Exception e)
                {
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e);
                }
                finally
                {
                    WPFHelpers.Dialogs.ProgressBarPopup.Close();
                }
            }

            // GViewElement items are skipped; all others are cloned so the caller gets independent
            // copies.
            foreach (IGraphicObject item in selectedObject.Items)
            {
                if (item is GViewElement) continue;
                children.Add(item.Clone() as IGraphicObject);
            }

            if (selectedObject.IncludeBackground)
            {
                GRectangle rectangle = new GRectangle();
                // Brushes are compared by string, so a WhiteSmoke background becomes a transparent
                // fill. The rectangle is sized to the template's window.
                rectangle.Fill.SelectedBrush = selectedObject.Background.ToString() == System.Windows.Media.Brushes.WhiteSmoke.ToString() ? System.Windows.Media.Brushes.Transparent : selectedObject.Background;
                rectangle.Stroke.SelectedBrush = System.Windows.Media.Brushes.Transparent;
                rectangle.Size._Width = selectedObject.WindowSize._Width;
                rectangle.Size._Height = selectedObject.WindowSize._Height;
                children.Add(rectangle);
            }

            // Only the tag names are taken; every value starts as an empty string.
            foreach (string item2 in selectedObject.ScreenTags.Dic.Keys)
                objTags.Add(item2, "");


            DialogResult = true;
            Close();
        }

        #endregion Costruttori

        #region Event handler

        /// <summary>
        /// Attached only to the two roots; nested nodes reach it because Selected bubbles, which is
        /// why e.Source rather than sender gives the node that was clicked.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = e.Source as TreeViewItem;
            if (treeViewItem == null || treeViewItem.Header == null) return;

            TreeViewItem parent = treeViewItem.Parent as TreeViewItem;
            // Roots carry no Tag, so selecting either root yields false here.
            bool userOrInstallTemplate = treeViewItem.Tag != null && treeViewItem.Tag.ToString().ToLower() == "true";
            string path = treeViewItem.Header.ToString();

            // Prepends each ancestor header. For Valves under Pumps under User Templates: "Valves"
            // becomes "Pumps\Valves", then "Templates\Pumps\Valves", since the topmost header is
            // renamed on the user side.
            while (parent != null)
            {
                string header = parent.Header.ToString() + "\\";
                parent = parent.Parent as TreeViewItem;
                if (!userOrInstallTemplate && parent == null)
                    header = header.Replace("User Templates", "Templates");
                path = path.Insert(0, header);
            }

            string basePath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? Kernel.Helpers.Paths.RemoteProjectPath : Kernel.Helpers.Paths.ProjectPath;
            if (!basePath.EndsWith("\\")) basePath += "\\";
            string folder = basePath + path;

            // System nodes, and the untagged System Templates root, are moved from the project
            // path to the install path. The User Templates root is mapped back to the Templates
            // folder.
            if (userOrInstallTemplate || folder == Path.Combine(Kernel.Helpers.Paths.ProjectPath, "System Templates"))
                folder = folder.Replace(Kernel.Helpers.Paths.ProjectPath, Kernel.Helpers.Paths.InstallPath + "\\");
            else if (folder.EndsWith(Path.Combine(Kernel.Helpers.Paths.ProjectPath, "User Templates")))
                folder = folder.Substring(0, folder.LastIndexOf("\\User Templates")) + "\\Templates";

            // A folder that does not exist leaves the current list unchanged.
            if (Directory.Exists(folder)) LoadFolderDocuments(folder, userOrInstallTemplate);
            WPFHelpers.WPFHelper.DoEvents();
        }

        void KbdKey(object sender, KeyEventArgs e)
        { if (lbxObjects.SelectedItem == null) return; if (e.Key == Key.Enter) GoToView(); }
        void MouDblClk(object sender, MouseButtonEventArgs e)
        { GoToView(); }
        void BtnClk(object sender, RoutedEventArgs e)
        { GoToView(); }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing.
            if (disposed) return;

            if (disposing)
            {
                if (selectedObject != null)
                {
                    // Disposes the same instance handed to callers, which may also still sit in
                    // the list and the cache.
                    selectedObject.Dispose();
                    selectedObject = null;
                }

                parentName = null;
                children = null;
                objTags = null;
                documents = null;
                docsInFolder = null;

                if (dicDocs != null)
                {
                    dicDocs.Clear();
                    dicDocs = null;
                }

                if (tvItems != null && tvItems.ItemsSource != null)
                    tvItems.ItemsSource = null;

                if (lbxObjects != null && lbxObjects.ItemsSource != null)
                    lbxObjects.ItemsSource = null;
            }

            disposed = true;
        }

        #endregion Dispose
    }
}
