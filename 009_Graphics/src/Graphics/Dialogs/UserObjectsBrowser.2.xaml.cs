using Editors;
using Graphics.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Kernel.Helpers;
using WPFHelpers.Dialogs;

namespace Graphics.Dialogs;

public partial class UserObjectsBrowser : Window, IDisposable
{
#if false // repeat of UserObjectsBrowser.xaml.cs
    public string parentName = "";
    
    public bool includeBackground;
    public GDocument selectedObject;

    public List<IGraphicObject> children = new List<IGraphicObject>();
    public Dictionary<string, string> objTags = new Dictionary<string, string>();
#endif

    private Dictionary<string, List<GDocument>> doctypes = new Dictionary<string, List<GDocument>>();
    private IList<IDocument> _allUserDocuments;
    private List<IDocument> Items = new List<IDocument>();

    bool isDisposed;

#if false // repeat of UserObjectsBrowser.xaml.cs
    //constructors -------------------------------------------------------------

    public UserObjectsBrowser(bool isDashboard = false)
    {
        InitializeComponent();

        _allUserDocuments = (new GEditor(true)).LoadAllDocuments();

        var path = Kernel.Helpers.Paths.ProjectPath;
        
        if(ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            path = Kernel.Helpers.Paths.RemoteProjectPath;

        if (!path.EndsWith("\\"))
            path += "\\";

        // Removes in place while walking forward, so the index steps back after each removal to
        // avoid skipping the element that moves into slot i.
        for (int i = 0; i < _allUserDocuments.Count; i++)
        {
            var doc = _allUserDocuments[i] as GDocument;
            if (doc == null)
            {
                _allUserDocuments.RemoveAt(i);
                i--;
                continue;
            }

            if (isDashboard && doc.BlockInDashboards)
            {
                _allUserDocuments.RemoveAt(i);
                i--;
                continue;
            }

            // The icon file name is the document's full name with folder separators turned into
            // dots, e.g. "Pumps\Valve" becomes "Pumps.Valve.png"; a missing icon is regenerated
            // here.
            var iconPath = path + "UserObjectsIcons\\" + doc.FullNameDocument.Replace("\\", ".") + ".png";

            if (!File.Exists(iconPath))
                doc.SaveObjectIcon();
        }

        // The system tree is added before the user tree, so it appears first; the runtime build
        // shows only user templates.
        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            LoadObjectTree(true);
        LoadObjectTree(false);

        // The initial list shows only templates directly in the project "Templates" folder,
        // matching the user root selected in LoadObjectTree.
        LoadTemplates(path + "Templates", false);

        tvItems.Focus();
    }
#endif

    //methods -------------------------------------------------------------------

    void LoadObjectTree(bool sys)
    {
        var tree = new TreeViewItem();
        tree.Header = sys ? "System Templates" : "User Templates";

        // Every node shares this handler; because Selected is a routed event, selecting a nested
        // node also reaches ancestor handlers, and e.Source identifies the node actually chosen.
        tree.Selected += back_Click;
        tree.IsExpanded = true;

        tvItems.Items.Add(tree);

        if (!sys)
            tree.IsSelected = true;

        string path;
        if (sys)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                path = Paths.RemoteProjectPath + "\\" + "\\System Templates\\";
            else
                path = Paths.InstallPath + "\\System Templates\\";
        }
        else
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                path = Paths.RemoteProjectPath + "\\" + "Templates\\";
            else
                path = Paths.ProjectPath + "Templates\\";
        }

        if (!Directory.Exists(path))
            return;

        var modules = Directory.GetDirectories(path);
        foreach (var item in modules)
        {
            AddTreeviewChild(tree, item, sys);
        }
    }

    void AddTreeviewChild(TreeViewItem tree, string parentPath, bool sys)
    {
        string root = "";
        if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            root = Paths.RemoteProjectPath + "\\";
        else
            root = Paths.ProjectPath;

        var systemTemplatesPath = root + "Templates\\System Templates";

        // Skips the copy of system templates inside the project's Templates folder so the user
        // tree does not show them a second time.
        if (!sys && parentPath.StartsWith(systemTemplatesPath))
            return;

        var modTree = new TreeViewItem();
        modTree.Header = Path.GetFileName(parentPath);

        // DisplayMemberPath is used to carry the node's full folder path, which AceptOnSelection
        // reads to build parentName.
        modTree.DisplayMemberPath = parentPath;
        // Tag records which tree the node belongs to; back_Click reads it back as a string
        // compared with "true".
        modTree.Tag = sys;

        var modules = Directory.GetDirectories(parentPath + "\\");
        foreach (var item in modules)
        {
            AddTreeviewChild(modTree, item, sys);
        }

        tree.Items.Add(modTree);
    }

    /// <summary>
    /// System folders are cached in doctypes per path, so each .tplt file is parsed once per
    /// dialog; user documents come from the list loaded in the constructor.
    /// </summary>
    void LoadTemplates(string path, bool sys)
    {
        // lista todos los documentos ----------------------------------------

        Items.Clear();

        if (sys)
        {
            if (doctypes == null)
                doctypes = new Dictionary<string, List<GDocument>>();

            List<GDocument> list = null;
            if (!doctypes.TryGetValue(path, out list))
            {
                list = new List<GDocument>();

                var lstFiles = Directory.GetFiles(path);
                GEditor editor = new GEditor(true);

                for (var i = 0; i < lstFiles.Length; i++)
                {
                    var filePath = lstFiles[i];

                    if (!filePath.EndsWith(".tplt"))
                        continue;

                    var doc2 = editor.CreateDocument(filePath) as GDocument;

                    if (doc2 != null && doc2.CanOpenTemplate())
                        list.Add(doc2);
                }

                doctypes.Add(path, list);
            }

            Items.AddRange(list);
        }
        else if (_allUserDocuments != null && _allUserDocuments.Count > 0)
        {
            foreach (var doc3 in _allUserDocuments)
            {
                var doc = (GDocument)doc3;

                // Only documents whose folder equals the selected path exactly are listed, so
                // subfolder contents are not included.
                if (Path.GetDirectoryName(doc.Path) == path && doc.CanOpenTemplate())
                    Items.Add(doc);
            }
        }

        WPFHelpers.WPFHelper.DoEvents();

        lbxObjects.ItemsSource = Items;
        
        lbxObjects.Items.Refresh();
    }

    //event handlers ------------------------------------------------------------

    void back_Click(object sender, RoutedEventArgs e)
    {
        var item = e.Source as TreeViewItem;

        if (item == null)
            return;

        if (item.Header == null)
            return;

        // Rebuilds the node's relative path by prefixing each ancestor header, e.g. node "Valves"
        // under "Pumps" under "User Templates" gives "Templates\Pumps\Valves".
        bool reachedRoot = false;
        var parent = item.Parent as TreeViewItem;

        bool sys;
        // Root nodes have no Tag, so they are treated as user nodes here.
        if (item.Tag == null)
        {
            sys = false;
        }
        else
        {
            sys = item.Tag.ToString().ToLower() == "true";
        }

        var name = item.Header.ToString();

        while (!reachedRoot)
        {
            if (parent == null)
            {
                reachedRoot = true;
                continue;
            }

            var prefix = parent.Header.ToString() + "\\";
            parent = parent.Parent as TreeViewItem;

            // Only the root header is renamed, since the user root's display text differs from its
            // folder name.
            if (!sys && parent == null)
                prefix = prefix.Replace("User Templates", "Templates");

            name = name.Insert(0, prefix);
        }

        string root = "";
        if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            root = Paths.RemoteProjectPath;
        else
            root = Paths.ProjectPath;

        if (!root.EndsWith("\\"))
            root += "\\";

        var path = root + name;

        // System paths are rebuilt under the project root above, so they are moved to the install
        // folder here.
        if (sys || path == Path.Combine(Paths.ProjectPath, "System Templates"))
            path = path.Replace(Paths.ProjectPath, Paths.InstallPath + "\\");
        else if (path.EndsWith(Path.Combine(Paths.ProjectPath, "User Templates")))
            path = path.Substring(0, path.LastIndexOf("\\User Templates")) + "\\Templates";

        if (Directory.Exists(path))
            LoadTemplates(path, sys);

        WPFHelpers.WPFHelper.DoEvents();
    }

    void lbxObjects_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
            return;

        if (lbxObjects.SelectedItem == null)
            return;

        AceptOnSelection();
    }

    void lbxObjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        AceptOnSelection();
    }

    void btAcept_Click(object sender, RoutedEventArgs e)
    {
        AceptOnSelection();
    }

    void AceptOnSelection()
    {
        selectedObject = lbxObjects.SelectedItem as GDocument;

        if (selectedObject == null)
            return;

        string root = "";
        if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
            root = Paths.RemoteProjectPath;
        else
            root = Paths.ProjectPath;

        if (!root.EndsWith("\\"))
            root += "\\";

        includeBackground = selectedObject.IncludeBackground;

        parentName = selectedObject.Name;

        // parentName becomes the template's path relative to the Templates folder, e.g.
        // "Pumps\Valve"; with no folder node selected it is just the template name.
        if (tvItems.SelectedItem != null && !string.IsNullOrEmpty(((TreeViewItem)tvItems.SelectedItem).DisplayMemberPath))
            parentName = ((TreeViewItem)tvItems.SelectedItem).DisplayMemberPath.Replace(root + "Templates\\", "").Replace("/", "\\") + "\\" + parentName;

        // A system template is copied into the project Templates folder, together with its images,
        // before its elements are returned.
        if (selectedObject.IsSystemTemplate)
        {
            try
            {
                ProgressBarPopup.Start(ConfigSuite.Internationalization.StringTable.SystemTemplate_Cloning, 0, 0, true);

                //copiando contenedores

                var templatesSysBasePath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer
                    ? Paths.RemoteSystemTemplatePath
                    : Paths.SystemTemplatesInstallPath;
                var templatesBasePath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer
                    ? Paths.RemoteTemplatePath
                    : Paths.TemplatesPath;

                var dest = selectedObject.Path.Replace(templatesSysBasePath, templatesBasePath);
                var destFoldername = Path.GetDirectoryName(dest);

                var imagesSource = selectedObject.GetSystemImagesTemplateInstallPath();

                if (Directory.Exists(imagesSource))
                {
                    var imagesDest = imagesSource.Replace(Paths.SystemImagesInstallPath, Paths.SystemImagesPath);

                    if (!Directory.Exists(imagesDest))
                        Directory.CreateDirectory(imagesDest);

                    var images = Directory.GetFiles(imagesSource, "*.*", SearchOption.AllDirectories);

                    foreach (var image in images)
                    {
                        try
                        {
                            // Overwrites existing copies so project images match the installed
                            // ones; a single failed copy does not stop the others.
                            var target = image.Replace(imagesSource, imagesDest);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            File.Copy(image, target, true);
                        }
                        catch
                        {
                            //no hay mucho que hacer y da igual
                        }
                    }

                    //actualizando lista de imagenes que no tengan imagenes de fuentes de sistema
                    GView.UpdateImageFolder(imagesDest);
                }

                if (!Directory.Exists(destFoldername))
                    Directory.CreateDirectory(destFoldername);

                // An existing project copy is kept as is; only a new copy is loaded and saved once
                // with its containers.
                if (!File.Exists(dest))
                {
                    File.Copy(selectedObject.Path, dest);

                    var doc = new GEditor(true).CreateDocument(dest) as GDocument;

                    if (doc != null)
                    {
                        doc.LoadAllContainers(false);
                        doc.Save();
                    }
                }

                // Errors here are logged and the selection still proceeds, so the elements are
                // returned even if the copy failed.
                if (parentName.StartsWith(Paths.SystemTemplatesInstallPath))
                    parentName = parentName.Substring(Paths.SystemTemplatesInstallPath.Length);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
            }
            finally
            {
                ProgressBarPopup.Close();
            }
        }

        foreach (var o in selectedObject.Items)
        {
            // View elements are left out; every other item is cloned so the caller never shares
            // objects with the template document.
            if (o is GViewElement)
                continue;
            children.Add(o.Clone() as IGraphicObject);
        }

        if (selectedObject.IncludeBackground)
        {
            GRectangle rect = new GRectangle();
            rect.Size._Width = selectedObject.WindowSize._Width;
            rect.Size._Height = selectedObject.WindowSize._Height;
            // A WhiteSmoke background becomes transparent, so only a real background colour is
            // painted by the rectangle.
            rect.Fill.SelectedBrush = ((selectedObject.Background).ToString() == Brushes.WhiteSmoke.ToString()
                ? Brushes.Transparent
                : selectedObject.Background);

            rect.Stroke.SelectedBrush = Brushes.Transparent;

            children.Add(rect);
        }

        var tags = selectedObject.ScreenTags;

        foreach (var key in tags.Dic.Keys)
        {
            // Tags are returned with empty values for the caller to fill; Add throws if objTags
            // already holds a key, so a second accept on the same instance fails.
            objTags.Add(key, "");
        }

        // Setting DialogResult only works on a window opened with ShowDialog.
        DialogResult = true;

        Close();
    }

#if false // repeat of UserObjectsBrowser.xaml.cs
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (isDisposed)
            return;

        if (disposing)
        {
            // free managed resources
            if (selectedObject != null)
            {
                // selectedObject is disposed here, so callers must take what they need from it
                // before disposing the dialog.
                selectedObject.Dispose();
                selectedObject = null;
            }

            if (objTags != null)
                objTags = null;
            if (children != null)
                children = null;
            if (Items != null)
                Items = null;
            if (_allUserDocuments != null)
                _allUserDocuments = null;
            if (doctypes != null)
            {
                doctypes.Clear();
                doctypes = null;
            }
            if (tvItems != null && tvItems.ItemsSource != null)
                tvItems.ItemsSource = null;
            if (lbxObjects != null && lbxObjects.ItemsSource != null)
                lbxObjects.ItemsSource = null;
            
            parentName = null;
        }

        isDisposed = true;
    }
#endif
}
