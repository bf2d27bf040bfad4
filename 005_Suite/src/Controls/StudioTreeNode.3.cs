/*
 * Init fills this tree node from disk. It resolves which directory to read, adds one child node
 * per subfolder after editor-specific filters, and calls Init on each child so the tree is built
 * depth-first. It then adds leaf nodes for the documents in that directory, or for the editor's
 * own document list in the function-library case, setting system, lock or icon state on each.
 * Script editors hand the file list to LoadServiceTree instead of the leaf loop. The last steps
 * hook selection and sort the children.
 */
using Kernel.Helpers;
using Kernel.Exceptions;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
        public void Init()
        {
            bool hasUserObject = HasUserObject();
            // The system-templates check only applies when a user object exists; otherwise the
            // flag stays false.
            bool isSystemTemplatesPath = hasUserObject ? Path == Paths.SystemTemplatesPath : false;

            bool isFunctionLibrary = editor is ZentaDex.PHIFunctionLibraryEditor;

            // The node's folder is created on demand, except for function libraries (documents
            // come from the editor) and system templates (read from the install location chosen
            // below).
            if (!Directory.Exists(Path) && !isFunctionLibrary && !IsSystemTemplate)
            {
                System.IO.Directory.CreateDirectory(Path);
            }

            // dir is the directory actually listed, which can differ from Path; Path is still what
            // the editor initializes.
            string dir = "";
            if (isSystemTemplatesPath)
            {
                dir = Paths.SystemTemplatesInstallPath;
            }
            else if (IsSystemTemplate)
            {
                // Every occurrence of the templates root inside Path is replaced by the install
                // root plus a backslash, and the rest of the path is kept.
                dir = Path.Replace(Paths.TemplatesPath, Paths.InstallPath + "\\");
            }
            else
            {
                dir = Path;
            }

            if (!isFunctionLibrary)
            {
                editor.InitializeFolder(Path);

                // Report file names are gathered so that their companion "_files" folders can be
                // hidden in the folder loop.
                var reportFiles = new List<string>();
                if (editor is ReportEditor.RepEditor repEditor)
                {
                    foreach (ReportEditor.ReportDocument document in ((Editors.AbstractEditor)repEditor).LoadAllDocuments())
                    {
                        if (string.IsNullOrEmpty(document.FileName))
                        {
                            continue;
                        }

                        reportFiles.Add(document.FileName);
                    }
                }

                string[] titles;

                //Getting all folders
                if (Directory.Exists(dir))
                {
                    // GetDirectories returns full paths, so the suffix checks below compare
                    // against the whole path.
                    titles = Directory.GetDirectories(dir);
                }
                else
                {
                    titles = new string[0];
                }

                // Base names of the JSON files in the driver config folder; a drivers-root
                // subfolder is kept if its name appears here.
                var driverNames = new List<string>();
                if (Directory.Exists(Paths.DriverConfigPath) && editor is DriverEditor.DriverEditor)
                {
                    string[] dfs = Directory.GetFiles(Paths.DriverConfigPath, "*.json");

                    for (int i = 0; i < dfs.Length; i++)
                    {
                        driverNames.Add(System.IO.Path.GetFileNameWithoutExtension(dfs[i]));
                    }
                }

                for (int i = 0; i < titles.Length; i++)
                {
                    if (editor is TagsEditor.TEditor tEditor)
                    {
                        // The first two suffix checks ignore case; the exported data-types check
                        // is case-sensitive and only hides that folder when the editor is not in
                        // DTE mode.
                        if (titles[i].ToUpper().EndsWith("TAGS GROUP"))
                        {
                            continue;
                        }

                        if (titles[i].ToUpper().EndsWith("TUNNELING"))
                        {
                            continue;
                        }

                        if (!tEditor.IsDTE && titles[i].EndsWith("QuamelinSVDataTypesExported"))
                        {
                            continue;
                        }
                    }

                    if (editor is ReportV2Editor.RptEditor && new DirectoryInfo(titles[i]).Name == "ReportsJs")
                    {
                        continue;
                    }

                    if (editor is Graphics.GEditor)
                    {
                        var matcher = new CaseInsensitiveMatcher();
                        var reservedWords = new ReservedWords();
                        // The matcher holds the folder name so reserved folder names can be
                        // compared against it case-insensitively.
                        matcher.ExpectedName = new DirectoryInfo(titles[i]).Name;

                        // Such folders are always skipped. A warning, showing the path relative to
                        // the project, is logged only when the name is invalid and is not one of
                        // the reserved folder names.
                        if (titles[i].ToUpper().EndsWith("Imported .Net Controls".ToUpper()) || !reservedWords.IsValid(matcher.ExpectedName, false))
                        {
                            if (!reservedWords.IsValid(matcher.ExpectedName, false) && !reservedWords.ReservedFolderNames.Any(matcher.MatchesName))
                            {
                                Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.TreeView_NodeWithReservedWords, titles[i].Replace(Paths.ProjectPath, "")));
                            }

                            continue;
                        }
                    }

                    if (editor is ReportEditor.RepEditor && reportFiles != null && reportFiles.Count > 0)
                    {
                        bool isReportFilesFolder = false;
                        foreach (string reportFile in reportFiles)
                        {
                            // For a report file named Sales with any extension, a folder whose
                            // path ends in "\Sales_files" is treated as its companion and skipped.
                            if (titles[i].EndsWith("\\" + System.IO.Path.GetFileNameWithoutExtension(reportFile) + "_files"))
                            {
                                isReportFilesFolder = true;
                            }
                        }

                        if (isReportFilesFolder)
                        {
                            continue;
                        }
                    }

                    if (editor is DriverEditor.DriverEditor)
                    {
                        // Filtering only applies when this node is the drivers root. A subfolder
                        // stays if it is a supported driver or has a matching JSON config.
                        if (Kernel.Helpers.Paths.FormPath(Path, "").Equals(Kernel.Helpers.Paths.DriverPath))
                        {
                            string driverName = System.IO.Path.GetFileName(titles[i]);
                            if (!Constants.SupportedDrivers.Contains(driverName) && !driverNames.Contains(driverName))
                            {
                                continue;
                            }
                        }
                    }

                    StudioTreeNode trvNode = new StudioTreeNode(Paths.GetNameFromPath(titles[i]), editor, false);

                    // The user-object branch comes first, so the images and driver icon rules only
                    // run for editors without a user object.
                    if (hasUserObject)
                    {
                        if (titles[i] == Paths.SystemTemplatesPath)
                        {
                            trvNode.IsSystem = true;
                            trvNode.Icon = Res.LoadBmpPackedImage("/Icons/SystemTemplates.png", (string)null);
                        }
                        else if (isSystemTemplatesPath)
                        {
                            // Inside the system templates folder, every subfolder is marked as
                            // system as well.
                            trvNode.IsSystem = true;
                        }
                    }
                    else if (editor is ImagesEditor.ImagesEditor)
                    {
                        string folder = titles[i];
                        if (Paths.IsSystemImagesPath(folder))
                        {
                            trvNode.IsSystem = true;
                            trvNode.Icon = Paths.IsSystemImagesRootPath(folder)
                                ? Res.LoadBmpPackedImage("/Icons/SystemImages.ico", (string)null)
                                : Res.LoadBmpPackedImage("/Icons/ImagesFolder.png", (string)null);
                        }
                        else
                        {
                            trvNode.Icon = Res.LoadBmpPackedImage("/Icons/ImagesFolder.png", (string)null);
                        }
                    }
                    else if (editor is DriverEditor.DriverEditor && IsDriversSubFolder)
                    {
                        trvNode.Icon = Res.LoadBmpPackedImage("/images/server.png", "Suite");
                        // Folders under a drivers subfolder are shown as devices with a server
                        // icon.
                        trvNode.IsDriverDevice = true;
                    }

                    trvNode.SortItems();

                    Items.Add(trvNode);

                    // The child is added before its own Init runs, so its subtree is built only
                    // after it is attached here.
                    trvNode.Init();
                }
            }

            string[] paths;

            if (isFunctionLibrary)
            {
                // Function libraries take their documents from the editor rather than from a
                // directory listing.
                paths = editor.GetAllDocuments().ToArray();
            }
            else if (Directory.Exists(dir))
            {
                // Only files with the editor's extension in dir itself are listed; subfolders were
                // handled above.
                paths = Directory.GetFiles(dir, "*."+editor.Extention);
            }
            else
            {
                paths = new string[0]; 
            }

            if (editor is ScriptEditor.SEditor)
            {
                LoadServiceTree(paths);
            }
            else
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    if (editor is TagsEditor.TEditor)
                    {
                        // typeName is the file name up to its first dot. For example, "integer.x"
                        // gives "integer", which matches Integer ignoring case and is skipped.
                        string typeName = System.IO.Path.GetFileName(paths[i]).Split('.')[0];

                        if (typeName.ToUpper().Equals("Boolean".ToUpper())
                            || typeName.ToUpper().Equals("Integer".ToUpper())
                            || typeName.ToUpper().Equals("Float".ToUpper())
                            || typeName.ToUpper().Equals("String".ToUpper())
                            || typeName.ToUpper().Equals("DateTime".ToUpper()))
                        {
                            continue;
                        }
                    }
                    else if (editor is RuleBasedSystemEditor.RBSEditor)
                    {
                        var file = new FileInfo(paths[i]);
                        string name = System.IO.Path.GetFileNameWithoutExtension(paths[i]);

                        // An RBS file that sits in a folder with its own base name, such as
                        // Rules\Rules.ext, is not shown as a separate document.
                        if (file != null && System.IO.Path.GetFileName(file.DirectoryName) == name)
                        {
                            continue;
                        }
                    }

                    // Any path containing this marker, ignoring case, is left out of the tree.
                    if (paths[i].ToUpper().Contains("TUN___F381D1D201A24018B6CD792B2A344A37".ToUpper()))
                    {
                        continue;
                    }

                    // The node name comes from the full path up to its last dot. A path with no
                    // dot at all is skipped.
                    int dotIndex = paths[i].LastIndexOf('.');
                    if (dotIndex < 0)
                    {
                        continue;
                    }

                    StudioTreeNode node = new StudioTreeNode(Paths.GetNameFromPath(paths[i].Substring(0, dotIndex)),
                        editor.DocumentIcon, editor);

                    if (hasUserObject)
                    {
                        // Template documents are created here to read their flags: system
                        // templates are marked as system, and templates that cannot be edited are
                        // locked.
                        if (editor.CreateDocument(paths[i]) is Graphics.GDocument g)
                        {
                            if (g.IsSystemTemplate)
                            {
                                node.IsSystem = true;
                            }

                            if (!g.CanEditTemplate())
                            {
                                node.IsLocked = true;
                            }
                        }
                    }
                    else if (editor is RuleBasedSystemEditor.RBSEditor)
                    {
                        try
                        {
                            // A file whose facts cannot be read raises RbsInvalidFactException; it
                            // is dropped from the tree instead of aborting the whole load.
                            node.UpdateRbsIcon(paths[i]);
                        }
                        catch (RbsInvalidFactException)
                        {
                            continue;
                        }
                    }
                    else if (editor is MachineLearningEditor.MLEditor)
                    {
                        node.UpdateMLIcon(paths[i]);
                    }

                    Items.Add(node);

                    // updateSplash is optional. When set, it receives each loaded document's
                    // directory and node name, for example for progress display.
                    if (updateSplash != null)
                    {
                        updateSplash.Invoke(node.Editor.DocDirectory, node.NodeName);
                    }
                }
            }

            // The selection handler is attached only after all children exist.
            Selected += RaiseNodeStateChanged;

            // Sorting runs last, so both folder and document nodes end up ordered together.
            SortItems();
        }
    }
}
