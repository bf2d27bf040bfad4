/*
 * Represents a node in the project tree that works out its own file-system path from where it sits
 * in the tree, and opens, caches and hands out the document and view its editor creates for that
 * path. The node's document and view fields are shared by the open and set methods: whichever call
 * fills them first wins, and later calls reuse them or are ignored. Each adopted document has its
 * Closed event wired to ResetDocumentViews. Closed (folder) nodes get no editor document; only
 * nodes flagged as driver devices open a channel document through DriverUtil. A static helper also
 * copies a directory tree recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DriverEditor.Devices;
using DriverEditor.Util;
using Editors;
using Kernel.Helpers;

namespace Suite.Controls
{
    public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Copies every file and subfolder of source into target, overwriting files that already
        /// exist. A file that fails to copy stops the copy and its exception reaches the caller.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (Directory.Exists(target.FullName) == false)
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                try
                {
                    fi.CopyTo(System.IO.Path.Combine(target.ToString(), fi.Name), true);
                }
                catch (Exception) { throw; }
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // Each subfolder is created under target before recursing, so the recursive call's
                // existence check finds it already there and only copies its contents.
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Resolves the path from the parent. A TreeView root or no parent yields the project path
        /// unchanged. Under a node that has an editor, this node's name is joined to the parent
        /// path. Under a node without one, this node's editor DocDirectory is joined instead. Any
        /// other parent puts the name directly under the project path.
        /// </summary>
        public string Path
        {
            get
            {
                string path;
                if (this.Parent is TreeView)
                {
                    return Paths.ProjectPath;
                }
                else if (this.Parent != null)
                {
                    if (this.Parent is StudioTreeNode)
                    {
                        if (((StudioTreeNode)this.Parent).Editor != null)
                        {
                            path = Paths.FormPath(ParentPath, nodeName);
                        }
                        else
                        {
                            path = Paths.FormPath(ParentPath, editor.DocDirectory);
                        }
                    }
                    else
                    {
                        path = Paths.AppendProjectPath(nodeName);
                    }
                }
                else
                {
                    return Paths.ProjectPath;
                }


                // Only open nodes with an editor get the extension, so a resolved path P with
                // Extention "tag" becomes "P.tag", while folders keep the bare path.
                if (isClosed == false && editor != null)
                {
                    path = path + "." + editor.Extention;
                }

                return path;
            }
        }

        public void OpenDeviceDriverDocument()
        {
            // The owning Main comes from DataContext, falling back to the application's main
            // window; without either, the existing document is left untouched.
            Main main = DataContext as Main;
            if (main == null && Application.Current != null && Application.Current.MainWindow is Main)
                main = (Main)Application.Current.MainWindow;
            if (main == null)
                return;

            IEditor driverEditor = GetDriverEditor(main);
            string driverName = NodeName;
            string deviceDir = string.Empty;
            ServerType driverType;

            // The driver type is chosen from the editor's runtime type. Any other editor counts as
            // simulation and also gets the name of the folder holding this node, so a path ending
            // "Devices/Sim1/Pump" gives deviceDir "Sim1".
            if (driverEditor is DatabaseEditor.DBEditor)
            {
                driverType = ServerType.Database;
            }
            else if (driverEditor is OPCDAClientEditor.OPCDAEditor)
            {
                driverType = ServerType.OPCDA;
            }
            else if (driverEditor is OPCUAClientEditor.OPCUAEditor)
            {
                driverType = ServerType.OPCUA;
            }
            else if (driverEditor is OPCHDAClientEditor.OPCHDAEditor)
            {
                driverType = ServerType.OPCHDA;
            }
            else
            {
                driverType = ServerType.Simulation;
                deviceDir = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(Path));
            }


            bool ImportError = false;
            document = DriverUtil.CreateChannelDocument(driverName, driverType, deviceDir, null, out ImportError);

            // CreateChannelDocument may return null, in which case the document field is cleared
            // and no handler is attached.
            if (document != null)
            {
                document.Closed += ResetDocumentViews;
            }
        }

        /// <summary>
        /// Returns the cached document unless reload is set. A reload closes it and asks the editor
        /// to build a new one from the current Path.
        /// </summary>
        public IDocument OpenDocument(bool reload = false)
        {
            if (this.isClosed)
            {
                if (this.IsDriverDevice == false)
                    return null;

                // A device's channel document follows the node's current name, so it is read
                // again on each call; the one it replaces is closed first.
                if (document != null)
                    document.Close();
                OpenDeviceDriverDocument();
                return document;
            }

            if (document != null)
            {
                if (reload == false)
                    return document;

                document.Close();
                document = null;
            }

            if (editor == null)
                return null;


            // The path is read at this moment, so a node renamed or moved after this call keeps a
            // document built from the old location.
            document = editor.CreateDocument(Path);

            if (document != null)
            {
                document.Closed += ResetDocumentViews;
            }

            return document;
        }

        /// <summary>
        /// Returns the cached view, or has the editor create one for Path. Folder nodes and nodes
        /// without an editor get null.
        /// </summary>
        public IView OpenView()
        {
            if (this.isClosed)
                return null;

            if (view != null)
                return view;

            if (editor == null)
                return null;

            view = editor.CreateView(Path);

            if (view.Document != null)
                view.Document.Closed += ResetDocumentViews;


            // The view's document replaces the document field, so a later OpenDocument returns the
            // same document the view shows.
            document = view.Document;

            return view;
        }

        /// <summary>
        /// Adopts an outside document only on an open node that has none yet; otherwise the call
        /// does nothing. Without an editor, the document is not stored and no view is made.
        /// </summary>
        public void SetDocument(IDocument document)
        {
            if (this.isClosed)
                return;

            if (this.document != null)
                return;

            if (editor != null)
            {
                this.document = document;
                view = editor.CreateView(this.document);

                if (this.document != null)
                    this.document.Closed += ResetDocumentViews;
            }
        }

        /// <summary>
        /// Accepts an outside view only when no document is held yet. The node's document is then
        /// taken from that view.
        /// </summary>
        public void SetView(IView view)
        {
            if (this.isClosed)
                return;

            if (document != null)
                return;

            if (editor == null)
                return;

            this.view = view;
            document = view.Document;

            if (document == null)
                return;

            document.Closed += ResetDocumentViews;
        }

        #region Folder or Editor Abstraction

        public bool IsTagsGroup => editor is TagsGroupEditor.TGroupEditor;

        /// <summary>
        /// The same flag makes OpenView return null and limits OpenDocument to driver device nodes.
        /// </summary>
        public bool IsFolder => isClosed;
        /// <summary>
        /// These properties read and write their backing fields directly and raise no
        /// PropertyChanged, so bindings are not told when the flags change.
        /// </summary>
        public bool IsSystem
        {
            get => isSelected;
            set
            {
                isSelected = value;
            }
        }

        public bool IsRbsFact
        {
            get
            {
                return isLocked;
            }

            set
            {
                isLocked = value;
            }
        }

        public bool IsRbsAssertion
        {
            get
            {
                return isFlowchartNode;
            }

            set
            {
                isFlowchartNode = value;
            }
        }

        public bool IsRbsRuleSets
        {
            get
            {
                return isDocumentMissing;
            }

            set
            {
                isDocumentMissing = value;
            }
        }

        public bool IsRbsAdvancedRuleSet
        {
            get
            {
                return isCreatingDocument;
            }

            set
            {
                isCreatingDocument = value;
            }
        }

        public bool IsDriverDevice
        {
            get
            {
                return isActive;
            }

            set
            {
                isActive = value;
            }
        }

        public int RbsRulesetDataType
        {
            get
            {
                return rbsRulesetDataType;
            }

            set
            {
                rbsRulesetDataType = value;
            }
        }
        #endregion
    }
}
