/*
 * Supplies the handlers behind the tree's context commands. The CanExecute handlers decide whether
 * Delete, new document, new folder and Open Images are offered, judging by flags on SelectedNode
 * and its Editor. The Executed handlers open or create the images, language and rule-set views, or
 * add a folder node. Before opening a view they ask the dockManager of _container (cast to Main)
 * whether that path is already open, and if so they activate that view instead.
 * NewDocumentContext_CanExecute ends in NodeFolderContext_CanExecute, so the folder rules also
 * gate new documents.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Kernel;
using IEditor = Editors.IEditor;


namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Delete is refused for editor, system, fact and assertion nodes and allowed for folders.
        /// For any other node, the item name taken from its path is passed to the node's editor to
        /// decide.
        /// </summary>
        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.SelectedNode != null)
            {
                if (this.SelectedNode.IsEditor)
                {
                    e.CanExecute = false;
                }
                else if (this.SelectedNode.IsSystem)
                {
                    e.CanExecute = false;
                }
                else if (this.SelectedNode.IsRbsFact)
                {
                    e.CanExecute = false;
                }
                else if (this.SelectedNode.IsRbsAssertion)
                {
                    e.CanExecute = false;
                }
                else if (this.SelectedNode.IsFolder)
                {
                    e.CanExecute = true;
                }
                else
                {
                    string item = ((StudioTreeNode) this.SelectedItem).Path;

                    string n = Kernel.Helpers.Paths.GetNameFromPath(item);

                    // When the path yields no name, deletion is allowed without asking the editor.
                    if (n.CompareTo("") == 0)
                    {
                        e.CanExecute = true;
                    }
                    else
                    {
                        e.CanExecute = this.SelectedNode.Editor.IsDeletable(n);
                    }
                }

                ((RoutedEventArgs) e).Handled = true;
            }
            else
            {
                // With nothing selected the command is disabled. Both branches mark the event
                // handled so it does not bubble further.
                e.CanExecute = false;

                ((RoutedEventArgs) e).Handled = true;
            }
        }
       
        /// <summary>
        /// Refuses new documents under a database or OPC DA client driver path once the owning
        /// device already holds content. In every other case the folder rules decide.
        /// </summary>
        private void NewDocumentContext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            StudioTreeNode node = null;
            bool isDriver = false;

            if (this.SelectedNode != null)
            {
                if (this.SelectedNode.Editor is ReportEditor.RepEditor)
                {
                    e.CanExecute = false;
                    return;
                }

                // Only paths containing one of these two driver segments start the device search.
                // A system-template node outside them is refused outright.
                if (this.SelectedNode.Path.Contains("Driver\\Database\\"))
                {
                    node = this.SelectedNode;
                }
                else
                    if (this.SelectedNode.Path.Contains("Driver\\OPC DA Client\\"))
                    {
                        node = this.SelectedNode;
                    }
                    else if (this.SelectedNode.IsSystemTemplate)
                    {
                        e.CanExecute = false;
                        return;
                    }

                if (node != null)
                {
                    isDriver = node.IsDriverDevice;

                    // Climbs the parents until a driver-device node is found. If the root is
                    // passed first, node becomes null and isDriver stays false.
                    while (!isDriver)
                    {
                        node = node.Parent as StudioTreeNode;

                        if (node == null)
                            break;

                        isDriver = node.IsDriverDevice;
                    }

                    // Example: a device node that is a folder, holding a subfolder with two
                    // documents, gives ChildrenCount 0+0+1+1 = 2, so the command is disabled.
                    if (isDriver && this.ChildrenCount(node) > 0)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
            }

            NodeFolderContext_CanExecute(sender, e);
        }

        /// <summary>
        /// Recursively counts the non-folder nodes in the subtree, the given node included. Folders
        /// add 0. A null node, or an item that is not a StudioTreeNode, also adds 0.
        /// </summary>
        private int ChildrenCount(StudioTreeNode node)
        {
            int result = 0;

            if (node == null)
                return 0;

            result = node.IsFolder ? 0 : 1;

            foreach (var item in node.Items)
            {
                result += this.ChildrenCount(item as StudioTreeNode);
            }

            return result;
        }

        private void NodeFolderContext_CanExecute(object sender,CanExecuteRoutedEventArgs e)
        {
            if (this.SelectedNode == null)
            {
                e.CanExecute = false;
                return;
            }

            // Requires the node's CanCreateFolderDoc flag, a non-report editor and a non-template
            // node. Only nodes that are both images and system are excluded by the last term.
            e.CanExecute = this.SelectedNode.CanCreateFolderDoc && !(this.SelectedNode.Editor is ReportEditor.RepEditor) && !SelectedNode.IsSystemTemplate && (!SelectedNode.IsImages || !SelectedNode.IsSystem);
        }

        /// <summary>
        /// This path (the selected node's path, or the default images path) is used only to look
        /// for an already open Images.img view.
        /// </summary>
        private void OpenImages_Click(object sender, ExecutedRoutedEventArgs e)
        {
            StudioTreeNode selectedNode = base.SelectedItem as StudioTreeNode;
            string path = Kernel.Helpers.Paths.ImagesPath;
            
            if(selectedNode != null)
            {
                path = selectedNode.Path;
            }

            IView v = ((Main)this._container).dockManager.isOpened(Path.Combine(path, "Images.img"));

            if (v != null)
            {
                ((Main)this._container).Activate(v);
                return;
            }

            // The path to open is worked out separately from the sender. It is the selected value
            // of a sending TreeView, or the sender itself if it is a node, or else the default
            // images path.
            string openPath;
            TreeView tv = sender as TreeView;
            StudioTreeNode node = tv != null ? tv.SelectedValue as StudioTreeNode : null;

            if (node != null)
            {
                openPath = node.Path;
            }
            else
            {
                StudioTreeNode senderNode = sender as StudioTreeNode;
                openPath = senderNode != null ? senderNode.Path : Kernel.Helpers.Paths.ImagesPath;
            }

            this._container.OpenView(openPath, new ImagesEditor.ImagesEditor());
        }

        /// <summary>
        /// If Languages.lang does not exist yet, an empty language document is created and saved
        /// there first, so OpenView always finds a file.
        /// </summary>
        public void OpenLanguage_Click(object sender, ExecutedRoutedEventArgs e)
        {
            string path =  Path.Combine(Kernel.Helpers.Paths.LanaguagePath, "Languages.lang");

            IView v = ((Main) this._container).dockManager.isOpened(path);

            if (v != null)
            {
                ((Main)this._container).Activate(v);
            }
            else
            {
                if (File.Exists(path))
                    this._container.OpenView(Path.Combine(Kernel.Helpers.Paths.LanaguagePath,"Languages.lang"));
                else
                {
                    AbstractDocument d = new LanguageEditor.LanguageDocument();
                    d.Editor = new LanguageEditor.LanguageEditor();
                    d.Path = path;
                    d.Save();

                    this._container.OpenView(Path.Combine(Kernel.Helpers.Paths.LanaguagePath, "Languages.lang"));
                }
            }
        }

        /// <summary>
        /// path comes without extension. ".rbs" is appended only for the open-view lookup, while
        /// CreateRbsDocument receives the bare path.
        /// </summary>
        public void OpenRuleSets_Click(string path)
        {
            IView v = ((Main) this._container).dockManager.isOpened(path + ".rbs");
           
            StudioTreeNode node =  this.SelectedNode; 

            if (node != null)
            {

                // Advanced rule-set nodes are not opened from here.
                if (node.IsRbsAdvancedRuleSet == true)
                    return;
            }

            RuleBasedSystemEditor.RBSEditor editor = (node != null ? node.Editor : null) as RuleBasedSystemEditor.RBSEditor;

            // Nothing happens unless the selected node's editor is an RBS editor.
            if (editor == null)
                return;

            if (v != null)
                ((Main) this._container).Activate(v);
            else
                editor.CreateRbsDocument(path); 
        }

        private void CreateFolderDriver_Click(object sender, ExecutedRoutedEventArgs e)
        {
            StudioTreeNode n;

            string name;


            // e.Parameter carries the new folder's name; without it nothing is done.
            if (e.Parameter == null)
                return;

            // In the drive view, a hidden view folder under the driver root node (at
            // driveNodePosition) whose name matches the parameter is made visible again.
            if (DriveSelectedNode != null && DriveSelectedNode.Editor is DriverEditor.DriverEditor)
            {
                foreach (StudioTreeNode item in (this._root.Items[this.driveNodePosition] as StudioTreeNode).Items)
                {
                    if (item.IsDriveViewFolder)
                    {
                        if (item.NodeName == e.Parameter.ToString())
                        {
                            item.Visibility = Visibility.Visible;
                        }

                    }
                }
            }

            name = e.Parameter.ToString();

            // A child already found by that name stops creation, so duplicate folders are not
            // added.
            if (SelectedNode.FindChildByName(name, true, false) != null)
                return;

            // The new folder shares the parent's editor. The parent is then resorted, expanded,
            // and the new node selected so it shows in place.
            n = new StudioTreeNode(name, SelectedNode.Editor,false);
            SelectedNode.Items.Add(n);

            SelectedNode.SortItems();

            n.SortItems();
            n.Init();
            SelectedNode.IsExpanded = true;
            n.IsSelected = true;
        }

     
        private void OpenImages_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
           // Open Images is offered only on an images node.
           if (this.SelectedNode == null || this.SelectedNode.IsImages == false)
                e.CanExecute = false ;
            else
                e.CanExecute = true;
        }
    }

}
