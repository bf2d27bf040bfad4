using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Ookii.Dialogs.Wpf;

namespace Suite.Controls
{
    public partial class StudioTreeNode : System.Windows.Controls.TreeViewItem, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        #region DriverControlMethods

#if false // repeat of StudioTreeNode.Core.cs
        public IEditor GetDriverEditor(IViewContainer container)
        {
            // Falls back to Editor when Path is empty or names none of these drivers.
            var driverEditor = Editor;
            if (string.IsNullOrEmpty(Path))
                return driverEditor;

            if (Path.Contains("Driver\\Database"))
            {
                driverEditor = new DatabaseEditor.DBEditor();
            }
            else if (Path.Contains("Driver\\OPC DA Client"))
            {
                driverEditor = new OPCDAClientEditor.OPCDAEditor();
            }
            else if (Path.Contains("Driver\\OPC HDA Client"))
            {
                driverEditor = new OPCHDAClientEditor.OPCHDAEditor();
            }
            else if (Path.Contains("Driver\\OPC UA Client"))
            {
                driverEditor = new OPCUAClientEditor.OPCUAEditor();
            }

            // An editor that already has a container keeps it.
            if (driverEditor != null && driverEditor.Container is null)
                driverEditor.Container = container;
            return driverEditor;
        }
#endif

        #endregion

        #region MoveMethod
        // Moving the project and reopening it
        private void MoveProject(DirectoryInfo Project, DirectoryInfo movingPath, string ProjectName, string newProjectName)
        {
            RelocateProject(Project, movingPath, ProjectName, newProjectName);

            // Reopens from the new location, e.g. movingPath "C:\P2" and name "B" give
            // "C:\P2\B.prj".
            OnInitProject(System.IO.Path.Combine(movingPath.FullName, newProjectName + ".prj"), null);
            OnStopSplash(movingPath.FullName, null);
        }

        // Moving
        private void RelocateProject(DirectoryInfo Project, DirectoryInfo movingPath, string ProjectName, string newProjectName)
        {
            // The project is closed under its old path and name before any of its files are moved.
            OnCloseProject(System.IO.Path.Combine(Project.FullName, ProjectName + ".prj"), new EventArgs());

            // Renaming main file
            var projectPath = System.IO.Path.Combine(Project.ToString(), ProjectName + ".prj");
            var newProjectPath = System.IO.Path.Combine(movingPath.ToString(), newProjectName + ".prj");
            // File.Move needs the target folder to exist; CreateDirectory does nothing if it
            // already does.
            Directory.CreateDirectory(movingPath.ToString());
            File.Move(projectPath, newProjectPath);
            File.Delete(projectPath);

            CopyAll(Project, movingPath);
            // Project is deleted next, and Windows cannot delete a directory that is the process's
            // current directory. This also requires Project to have a parent.
            Directory.SetCurrentDirectory(Project.Parent.FullName);
            // Directory.Delete without recursion needs an empty directory, so the contents go
            // first.
            DeleteDirectoryContents(Project);
            Directory.Delete(Project.ToString());
        }

        //Deleting Directory
        private void DeleteDirectoryContents(DirectoryInfo target_dir)
        {
            var files = target_dir.GetFiles();
            var i = 0;
            for (i = 0; i < files.Length;)
            {
                files[i].Delete();
                i++;
            }

            DirectoryInfo[] dirs = target_dir.GetDirectories();
            for (i = 0; i < dirs.Length;)
            {
                DeleteDirectoryContents(dirs[i]);
                Directory.Delete(dirs[i].FullName);
                i++;
            }
        }
        //List all files in a folder
        private List<string> ListFilesRecursive(string root)
        {
            // Files from subfolders come before the folder's own files.
            var files = new List<string>();
            foreach (var folder in System.IO.Directory.GetDirectories(root))
            {
                files.AddRange(ListFilesRecursive(folder));
            }
            files.AddRange(System.IO.Directory.GetFiles(root));
            return files;
        }

        // Rename Sub Folders 
#if false // repeat of StudioTreeNode.Core.cs
        public void RenameSubFolders(StudioTreeNode node, string Path, string newPath)
        {
            // Does nothing for a non-folder node. Every item must be a StudioTreeNode, or the cast
            // throws InvalidCastException. For example, Path "A\F" and child "x" give "A\F\x".
            int i;
            if (node.IsFolder)
            {
                for (i = 0; i < node.Items.Count; i++)
                {
                    var trv = node.Items.GetItemAt(i);
                    if (!((StudioTreeNode)trv).IsFolder)
                        RenameDocument((StudioTreeNode)trv, Path + "\\" + ((StudioTreeNode)trv).NodeName, newPath + "\\" + ((StudioTreeNode)trv).NodeName, null);
                    else
                        RenameSubFolders((StudioTreeNode)trv, Path + "\\" + ((StudioTreeNode)trv).NodeName, newPath + "\\" + ((StudioTreeNode)trv).NodeName);
                }
            }
        }
#endif


#if false // repeat of StudioTreeNode.Core.cs
        public string OldName
        {
            get => nodeLabel;
            set => nodeLabel = value;
        }
#endif

        // Moving files and sub folders into the target folder
        private static void MergeDirectories(string source, string target)
        {

            // The target may already exist, so its contents are merged with the source's rather
            // than replaced.
            EnsureDirectory(target);

            // Move each file into the new directory.
            MoveFiles(Directory.GetFiles(source), target);

            // Move each subdirectory using recursion.
            var directories = Directory.GetDirectories(source);
            if (directories.Count() > 0)
            {
                foreach (string diSourceSubDir in directories)
                {
                    var nextTargetSubDir = target + "\\" + Kernel.Helpers.Paths.GetNameFromPath(diSourceSubDir);
                    EnsureDirectory(nextTargetSubDir);
                    MergeDirectories(diSourceSubDir, nextTargetSubDir);
                }
            }

            // Only succeeds if source is empty; the file moves and recursive merges above have
            // emptied it.
            Directory.Delete(source);
        }
        private static void MoveFiles(string[] source, string target)
        {
            foreach (string t in source)
            {
                FileInfo fileInfo = new FileInfo(t);
                // CopyTo without overwrite throws IOException if the target already has a file of
                // that name. The source file is then left in place.
                fileInfo.CopyTo(target + "\\" + fileInfo.Name);
                fileInfo.Delete();
            }
        }
        private static void EnsureDirectory(string folderName)
        {
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
        }
        #endregion
    }
}
