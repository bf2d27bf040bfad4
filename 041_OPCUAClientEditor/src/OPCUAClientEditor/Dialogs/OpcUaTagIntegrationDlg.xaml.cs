/*
 * Implements a WPF dialog that connects to an OPC UA server, shows its address space in a lazily
 * loaded WinForms tree, and lets the user turn tree nodes into a grid of tag rows bound to `Tags`.
 * `FillOpcUaInfo` must run after construction: it stores the credentials, connects through
 * `RecursiveRootsAdd`, browses the root, and then reads the current values of the tags passed to
 * the constructor to seed the grid. Tree nodes keep their OPC UA node id as a string in `Tag`, and
 * unexpanded nodes hold a single placeholder child tagged "fake" that `AddNode` replaces with a
 * real browse on expand. Double-click, drag-and-drop and the checked-node button all go through
 * `GetTagIntegrationDataFromNode`, which recurses through containers and makes names unique
 * against the grid. OK and Cancel both end in `CloseConnect`, which drops the connection and the
 * stored credentials.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using System.Drawing;
using Kernel.Tag;
using Kernel.ProjectInfo;
using System.Windows;
using Editors.Controls;
using LibUA;
using LibUA.Core;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System.Windows.Input;
using System.Collections.ObjectModel;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers.Drivers;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;

namespace OPCUAClientEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for OpcUaTagIntegrationDlg.xaml
    /// </summary>
    public partial class OpcUaTagIntegrationDlg : Window
    {
        /// <summary>
        /// Created by `RecursiveRootsAdd` during `FillOpcUaInfo`. It is null before that call and
        /// again after `CloseConnect`, so methods that use it either check for null or run only
        /// after the tree has been built.
        /// </summary>
        private SVClientUaWrapper SVClientUaWrapper = null;
        /// <summary>
        /// The grid's row collection. The constructor already creates `_tags`, so the lazy creation
        /// here only matters if the field is ever reset to null.
        /// </summary>
        public ObservableCollection<TagIntegrationOpcUaItem> Tags
        {
            get
            {
                if (_tags == null)
                    _tags = new ObservableCollection<TagIntegrationOpcUaItem>();

                return _tags;
            }
        }

        private ObservableCollection<TagIntegrationOpcUaItem> _tags = null;
        /// <summary>
        /// Holds the `isAnonymous` flag from `FillOpcUaInfo`; it is passed unchanged to the wrapper
        /// constructor.
        /// </summary>
        private bool Always = false;
        private string username;
        private string password;
        private string securityPolicy;
        private string securityMode;
        /// <summary>
        /// The already configured tags supplied by the caller; `FillOpcUaInfo` reads their node
        /// values to fill the grid when the dialog opens.
        /// </summary>
        private List<TagsListItem> _existingTags;

        /// <summary>
        /// Binds the grid directly to `_tags`, so rows added to or removed from `Tags` anywhere in
        /// the dialog show up immediately.
        /// </summary>
        public OpcUaTagIntegrationDlg(List<TagsListItem> items)
        {
            InitializeComponent();
            _tags = new ObservableCollection<TagIntegrationOpcUaItem>();
            _existingTags = items;
            dgItems.ItemsSource = _tags;
        }

        /// <summary>
        /// Must be called once before the dialog is shown. It connects and builds the tree, then
        /// turns each existing tag into a grid row typed by the live value on the server. If the
        /// connection fails, the grid stays empty.
        /// </summary>
        public void FillOpcUaInfo(string serverName, bool isAnonymous, 
            string username, string password, string securityMode, string securityPolicy)
        {
            tbServerName.Text = serverName;

            Always = isAnonymous;
            this.username = username;
            this.password = password;
            this.securityMode = securityMode;
            this.securityPolicy = securityPolicy;

            // Lazy loading depends on this handler: each expand of a node that still holds only
            // the placeholder browses that node's children.
            tagTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeNode_BeforeExpand);

            InitializeImageCollection();
            RecursiveRootsAdd();

            // Without a connected client there is nothing to read, so the existing tags are not
            // listed at all.
            if (SVClientUaWrapper == null || !SVClientUaWrapper.IsConnected())
            {
                return;
            }

            List<NodeId> nodesToRead = new List<NodeId>();
            List<TagsListItem> readItems = new List<TagsListItem>();
            if (_existingTags == null)
                return;

            foreach (TagsListItem existingItem in _existingTags)
            {
                string item = existingItem.Item;
                if (string.IsNullOrEmpty(item))
                    continue;

                // Array element items are stored as "id[n]". For example, "ns=2;s=Arr[3]" is read
                // as "ns=2;s=Arr", so the read returns the whole array's type. A bracket at index
                // 0 is left as it is.
                int itemBracket = item.IndexOf('[');
                if (itemBracket > 0)
                {
                    item = item.Substring(0, itemBracket);
                }

                nodesToRead.Add(NodeId.TryParse(item));
                readItems.Add(existingItem);
            }

            // `nodesToRead` and `readItems` are filled in step, so result index `ind` matches the
            // tag at the same index in `readItems`.
            DataValue[] vals = SVClientUaWrapper.Read(nodesToRead);
            if (vals == null)
                return;

            for (int ind = 0; ind < nodesToRead.Count; ind++)
            {
                if (vals.Length < ind)
                    continue;

                TagsListItem listItem = readItems[ind];

                DataValue val = vals[ind];
                string strType;
                if (val.Value != null)
                    strType = val.Value.GetType().Name;
                else
                    strType = "";

                // Trims an array type name to its element type, so "Int32[]" becomes "Int32". An
                // empty string from a null value passes through unchanged.
                int bracket = strType.IndexOf('[');
                if (bracket > 0)
                {
                    strType = strType.Substring(0, bracket);
                }

                // `CreateItem` returns null for a tag with no name, and such entries are simply
                // not shown.
                TagIntegrationOpcUaItem addItem = CreateItem(listItem, strType);
                if (addItem != null)
                    _tags.Add(addItem);
            }
        }

        private void treeNode_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            System.Windows.Forms.TreeNode node = e.Node;
            AddNode(node);            
        }

        /// <summary>
        /// Replaces a node's placeholder child with its real children and shows a wait cursor in
        /// the meantime. It returns without doing anything if the node was already loaded. Any
        /// exception is swallowed, and the `finally` block always restores the previous cursor.
        /// </summary>
        private void AddNode(System.Windows.Forms.TreeNode node)
        {
            System.Windows.Input.Cursor oldCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (!NeedUpdate(node))
                    return;

                // Connect
                if (!SVClientUaWrapper.CheckClient())
                 return;

                // The children are cleared before the `Tag` check. A node without an id therefore
                // ends up with no children, and `NeedUpdate` will not pick it up again because the
                // placeholder is gone.
                node.Nodes.Clear();

                //get id
                if (node.Tag == null)
                    return;

                // The `Tag` string is the node id written by `RecursiveBrowseResult` and is parsed
                // back here for the browse.
                NodeId nodeParent = NodeId.TryParse(node.Tag.ToString());
                RecursiveBrowse(node, nodeParent);
            }
            catch
            {
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// True only when the node has exactly one child and that child is the "fake" placeholder,
        /// which is the marker for a node that has not been browsed yet.
        /// </summary>
        private bool NeedUpdate(System.Windows.Forms.TreeNode node)
        {
            if (node != null && node.Nodes.Count == 1 && node.Nodes[0].Tag != null && node.Nodes[0].Tag.ToString() == "fake")
                return true;
            return false;
        }

        /// <summary>
        /// The order of the icons fixes the image indexes used everywhere else: 0 folder, 1 editor,
        /// 2 tag, 3 method. `GetTagIntegrationDataFromNode` relies on these numbers to tell
        /// containers (0 and 1) from variables (2).
        /// </summary>
        private void InitializeImageCollection()
        {
            System.Windows.Forms.ImageList images;
            images = new System.Windows.Forms.ImageList();

            foreach(var image in new List<Icon>()
            {
                new Icon(Application.GetResourceStream(WPFHelpers.Res.GetBmpPackedImageUri("/Icons/folder_classic.ico", "TagsEditor")).Stream),
                new Icon(Application.GetResourceStream(WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Editor.ico", "TagsEditor")).Stream),
                new Icon(Application.GetResourceStream(WPFHelpers.Res.GetBmpPackedImageUri("/Icons/docTag.ico", "TagsEditor")).Stream),
                new Icon(Application.GetResourceStream(WPFHelpers.Res.GetBmpPackedImageUri("/Icons/method.ico", "TagsEditor")).Stream)
            }) 
                images.Images.Add(image);

            tagTree.ImageList = images;
        }

        /// <summary>
        /// Parses the server text as host[:port[/path]]. For example, "host:4840/UA/Server" gives
        /// server "host", port 4840 and path "UA/Server". With no colon, the port stays at 9001 and
        /// the path stays empty.
        /// </summary>
        private void RecursiveRootsAdd()
        {
            try
            {
                string server = "127.0.0.1";
                int port = 9001;
                string path = "";
                string portLabel;
                string[] parts = tbServerName.Text.Split(':');
                server = parts[0];
                if (parts.Length > 1)
                {
                    portLabel = parts[1];
                    int indDat = portLabel.IndexOf("/");
                    if (indDat >= 0)
                    {
                        path = portLabel.Substring(indDat + 1);
                        portLabel = portLabel.Substring(0, indDat);
                    }
                    // If the port text does not parse, `TryParse` sets `port` to 0 and overwrites
                    // the default.
                    Int32.TryParse(portLabel, out port);
                }

                // Connect
                SVClientUaWrapper = new SVClientUaWrapper(server, port, path, 120, Always, username, password, securityMode, securityPolicy, false, "", null, null, 0);
                // On a failed connect, the status code is shown in the dialog and no tree is
                // built. All later tree actions therefore have nothing to work on.
                if (!SVClientUaWrapper.IsConnected())
                {
                    tbConnectionError.Text = SVClientUaWrapper.GetStatusCode().ToString();
                    return;
                }
                tbConnectionError.Text = "";

                // Add root
                System.Windows.Forms.TreeNode nodeRoot = new System.Windows.Forms.TreeNode("Server UA");
                // Image index 1 makes the root count as a container, so double-clicking or
                // dragging it collects every variable beneath it.
                nodeRoot.ImageIndex = 1;

                // Start from the root folder
                NodeId nodeParent = new NodeId(84u);
                RecursiveBrowse(nodeRoot, nodeParent);
                tagTree.Nodes.Add(nodeRoot);

                SVClientUaWrapper.KeepAlive();
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, ex);
            }
        }

        /// <summary>
        /// Get the array length of the node value
        /// </summary>
        /// <param name="nodeParent"></param>
        /// <returns></returns>
        private int GetTypesCount(NodeId nodeParent)
        {
            // A result of zero covers several cases: no client, no id, an empty or failed read,
            // and any scalar value. In each of them, `RecursiveBrowse` adds no array element
            // nodes.
            if (SVClientUaWrapper == null)
                return 0;

            if (nodeParent == null)
                return 0;

            DataValue[] readResults = SVClientUaWrapper.Read(nodeParent);

            if (readResults == null)
                return 0;

            if (readResults.Length == 0)
                return 0;

            DataValue val = readResults[0];

            if (val == null)
                return 0;

            Array arr = val.Value as Array;
            if (arr == null)
                return 0;

            return arr.Length;
        }

        /// <summary>
        /// Add all children
        /// </summary>
        /// <param name="nodePath">Tree node to which to add children</param>
        /// <param name="nodeParent">Node identifier of the parent</param>
        private void RecursiveBrowse(System.Windows.Forms.TreeNode nodePath, NodeId nodeParent)
        {
            try
            {
                // If the node's value is an array, one child per element is added before the
                // browsed children. For example, a 3-element array under node "Values" with id
                // "ns=2;s=Values" gets children "Values[0]" to "Values[2]" tagged
                // "ns=2;s=Values[0]" and so on.
                int count = GetTypesCount(nodeParent);

                // Add array elements
                if (count > 0)
                {
                    for (int ind = 0; ind < count; ind++)
                    {
                        System.Windows.Forms.TreeNode elementPath = new System.Windows.Forms.TreeNode(nodePath.Text + "[" + ind + "]");
                        // The bracketed id is what later lets `GetTagIntegrationDataFromNode`
                        // recognize a single element. These element nodes get no placeholder, so
                        // they never browse further.
                        elementPath.Tag = nodeParent.ToString() + "[" + ind + "]";
                        elementPath.ImageIndex = 2;
                        elementPath.SelectedImageIndex = 2;
                        nodePath.Nodes.Add(elementPath);
                    }
                }

                // Find the children of a certain node
                BrowseResult[] retArray = SVClientUaWrapper.Browse(nodeParent, true, BrowseDirection.Forward);
                // A browse that returns no results leaves only the array element nodes, if there
                // were any.
                if (retArray.Length == 0)
                    return;

                // `nodeParent` is passed along so that icon selection can tell whether the
                // children belong directly under the Objects folder.
                RecursiveBrowseResult(retArray, nodePath, nodeParent);
            }
            catch (Exception e)
            {
                // Catch exceptions
                MessageData messageData = new MessageData(
                    string.Format(StringTable.OpcUaClient_Error_Browse,
                    nodeParent?.ToString(),
                    nodePath?.Text,
                    tbServerName.Text,
                    e.Message),
                    "Opc Ua Client");
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, messageData);
            }
        }

        /// <summary>
        /// Add all children
        /// </summary>
        /// <param name="retArray">List of child nodes</param>
        /// <param name="nodePath">Tree node to which to add children</param>
        /// <param name="nodeParent">Node identifier of the parent</param>
        private void RecursiveBrowseResult(BrowseResult[] retArray, System.Windows.Forms.TreeNode nodePath, NodeId nodeParent)
        {
            // Adds one tree node for each usable reference and follows continuation points by
            // recursing with the `BrowseNext` results.
            if (retArray == null)
                return;

            // Handle all child nodes
            foreach (BrowseResult res in retArray)
            {
                // Reset for each `BrowseResult`, so a repeated display name is dropped within one
                // result only. Names arriving in a continuation page are checked against a fresh
                // list.
                List<string> addedNames = new List<string>();

                foreach (ReferenceDescription refR in res.Refs)
                {
                    if (refR == null)
                        continue;

                    // Only objects, variables and methods are shown. Every other node class, such
                    // as types and views, is skipped.
                    if (refR.NodeClass != LibUA.Core.NodeClass.Object &&
                        refR.NodeClass != LibUA.Core.NodeClass.Variable &&
                        refR.NodeClass != LibUA.Core.NodeClass.Method)
                        continue;

                    // Ignore these embedded loops
                    if (refR.DisplayName.Text == "Root")
                        continue;

                    if (refR.DisplayName.Text == "Types")
                        continue;

                    if (addedNames.Contains(refR.DisplayName.Text))
                        continue;

                    // Create node and insert it into the tree
                    System.Windows.Forms.TreeNode retPath = new System.Windows.Forms.TreeNode(refR.DisplayName.Text);
                    // A reference without a target id gets an empty tag.
                    // `GetTagIntegrationDataFromNode` then makes no item for it even if it is a
                    // variable.
                    retPath.Tag = refR.TargetId == null ? "" : refR.TargetId.ToString();

                    // Set icons accordingly
                    if (refR.NodeClass == LibUA.Core.NodeClass.Variable)
                    {
                        retPath.ImageIndex = 2;
                        retPath.SelectedImageIndex = 2;
                    }
                    else if (nodeParent.NamespaceIndex == 0 && nodeParent.NumericIdentifier == 85u)
                    {
                        // Namespace 0 with numeric id 85 is the standard Objects folder. Its
                        // non-variable children use the editor icon, which the rest of the dialog
                        // treats as a container just like the folder icon.
                        retPath.ImageIndex = 1;
                        retPath.SelectedImageIndex = 1;
                    }
                    else if (refR.NodeClass == LibUA.Core.NodeClass.Method)
                    {
                        retPath.ImageIndex = 3;
                        retPath.SelectedImageIndex = 3;
                    }
                    else
                    {
                        retPath.ImageIndex = 0;
                        retPath.SelectedImageIndex = 0;
                    }

                    // The placeholder makes the node show an expand arrow and marks it for
                    // `NeedUpdate`. The "fake" tag is also why `GetTagIntegrationDataFromNode`
                    // ignores such children.
                    System.Windows.Forms.TreeNode virtualPath = new System.Windows.Forms.TreeNode("");
                    virtualPath.Tag = "fake";
                    retPath.Nodes.Add(virtualPath);

                    nodePath.Nodes.Add(retPath);
                    addedNames.Add(refR.DisplayName.Text);
                }

                // Handle continuation points
                if (res.ContinuationPoint == null)
                    continue;

                // The server returned a partial result. `BrowseNext` fetches the rest, and the
                // recursion appends it to the same tree node.
                List<byte[]> conpoints = new List<byte[]>() { res.ContinuationPoint };
                BrowseResult[] retArray2 = SVClientUaWrapper.BrowseNext(conpoints, false);
                RecursiveBrowseResult(retArray2, nodePath, nodeParent);
            }
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Only shows the checkboxes. It does not check any node, and turning them off hides
            // the checks without clearing them.
            tagTree.CheckBoxes = true;
        }

        private void btnUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            tagTree.CheckBoxes = false;
        }

        private void btnAppendCheckedNodes_Click(object sender, RoutedEventArgs e)
        {
            // The list includes every checked node at any depth, so a checked folder and a checked
            // variable inside it are both processed.
            List<System.Windows.Forms.TreeNode> checkedNodes = GetCheckedNodes(tagTree);
            if (checkedNodes == null)
                return;

            foreach (System.Windows.Forms.TreeNode node in checkedNodes)
            {
                List<TagIntegrationOpcUaItem> items = GetTagIntegrationDataFromNode(node);
                if (items == null)
                    continue;

                foreach (var t in items)
                {
                    _tags.Add(t);
                }
            }

            // Clears all checks after adding, so pressing the button again does not add the same
            // nodes a second time.
            UncheckAllNodes();
        }

        public List<System.Windows.Forms.TreeNode> GetCheckedNodes(System.Windows.Forms.TreeView treeView)
        {
            List<System.Windows.Forms.TreeNode> checkedNodes = new List<System.Windows.Forms.TreeNode>();
            // Depth-first over the whole tree, including nodes whose parents are not checked.
            foreach (System.Windows.Forms.TreeNode node in treeView.Nodes)
            {
                CheckNode(node, checkedNodes);
            }

            return checkedNodes;
        }

        private void CheckNode(System.Windows.Forms.TreeNode node, List<System.Windows.Forms.TreeNode> checkedNodes)
        {
            // A node is added before its children, so parents come ahead of their descendants in
            // the result.
            if (node.Checked)
            {
                checkedNodes.Add(node);
            }

            foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
            {
                CheckNode(childNode, checkedNodes);
            }
        }

        private void UncheckAllNodes()
        {
            // Top-level nodes are cleared here, and `UncheckNodes` clears everything below them.
            foreach (System.Windows.Forms.TreeNode node in tagTree.Nodes)
            {
                node.Checked = false;
                UncheckNodes(node);
            }
        }

        private void UncheckNodes(System.Windows.Forms.TreeNode node)
        {
            if (node == null)
                return;

            foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
            {
                childNode.Checked = false;
                UncheckNodes(childNode);
            }
        }

        private List<TagIntegrationOpcUaItem> GetTagIntegrationDataFromNode(System.Windows.Forms.TreeNode node)
        {
            List<TagIntegrationOpcUaItem> ret = new List<TagIntegrationOpcUaItem>() ;
            if (node == null || _tags == null)
                return ret;

            // For tree nodes, the `Tag` holds the node id string, "fake" for a placeholder, or ""
            // for a reference without a target id.
            string nodeNumber = node.Tag?.ToString().Trim();
            string txt = node.Text.Trim();

            // Placeholders stand for children that have not been loaded, so they never yield a
            // tag.
            if (nodeNumber == "fake")
                return ret;

            // A null result means the name is empty or this exact item is already in the grid. In
            // that case the whole node, including any children, is skipped.
            txt = GetSuitableTagNameName(txt, nodeNumber);
            if (txt == null)
                return ret;

            // The folder name is fixed as well, but only the variable branch below uses `txt`.
            txt = FixNewTagName(txt);

            // Add nodes in some directory
            if (node.ImageIndex == 1 || node.ImageIndex == 0)
            {
                // A container that was never expanded is browsed now, so collecting a folder
                // reaches its children without the user opening it first.
                if (node.Nodes.Count == 1 && node.Nodes[0].Tag != null && node.Nodes[0].Tag.ToString() == "fake")
                {
                    // Expand this node
                    AddNode(node);
                }

                foreach (System.Windows.Forms.TreeNode subNode in node.Nodes)
                {
                    ret.AddRange(GetTagIntegrationDataFromNode(subNode));
                }
            }
            // Add variables themselves
            else if (node.ImageIndex == 2)
            {
                // Method nodes (image 3) and variables without an id fall through both branches
                // and give no items.
                if (!string.IsNullOrEmpty(nodeNumber))
                {
                    int count = 0;
                    string typeName;
                    // An array element id such as "ns=2;s=Arr[3]" is read through its array id to
                    // get the type. The count is then forced to 1, so exactly one item is made for
                    // that element.
                    if (nodeNumber.Contains('['))
                    {
                        int bracket = nodeNumber.IndexOf("[");
                        typeName = GetReturnNameValue(nodeNumber.Substring(0, bracket), out count);
                        count = 1;
                    }
                    else
                    {
                        typeName = GetReturnNameValue(nodeNumber, out count);
                    }

                    // The tree path is computed once and shared by every item made from this node.
                    string curPath = GetTagPath(node);
                    
                    if (count > 0)
                    {
                        // "Int32[]" becomes "Int32", so `GetDTAType` gets an element type name.
                        typeName = typeName.Replace("[]", "");

                        for (int i = 0; i < count; i++)
                        {
                            // For an element id, the id is kept as it is. For a whole array, "[i]"
                            // is appended. For example, a 3-element array "ns=2;s=Values" named
                            // "Values" gives "Values_0_"/"ns=2;s=Values[0]" up to "Values_2_".
                            // Each name is made unique on its own.
                            string strNodeNumberPath = nodeNumber.EndsWith(']') ? nodeNumber : nodeNumber + "[" + i + "]";
                            string strNodeNamePath = txt.EndsWith('_') ? txt : txt + "_" + i + "_";
                            strNodeNamePath = GetSuitableTagNameName(strNodeNamePath, strNodeNumberPath);

                            if (strNodeNamePath == null)
                                continue;

                            ret.Add(new TagIntegrationOpcUaItem(strNodeNamePath, GetDTAType(typeName),
                            strNodeNumberPath, typeName, curPath));
                        }
                    }
                    else
                    {
                        // A scalar keeps its fixed name and plain id. If the read failed,
                        // `typeName` is "" and the data type becomes "Integer".
                        ret.Add(new TagIntegrationOpcUaItem(txt, GetDTAType(typeName),
                            nodeNumber, typeName, curPath));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the name unchanged when no grid row has the same name, ignoring case. Returns
        /// null when the name clashes and a row already has this item. Otherwise returns a suffixed
        /// unique name. For example, with "Temp" already in the grid, adding "temp" for the same
        /// item gives null, while adding it for another item gives "temp_1".
        /// </summary>
        private string GetSuitableTagNameName(string tagName, string item)
        {
            if (string.IsNullOrEmpty(tagName))
                return null;

            if (_tags == null)
                return tagName;

            if (_tags.FirstOrDefault(x => x.TagName.ToUpper() == tagName.ToUpper()) == null)
                return tagName;

            // The item is only compared when the names clash. The same item under a name that
            // differs only in ways other than case is still added.
            if (_tags.FirstOrDefault(x => x.Item == item) != null)
                return null;

            tagName = GetUniqueTagName(tagName);

            return tagName;
        }

        /// <summary>
        /// For example, "Temp" becomes "Temp_1", then "Temp_2". As in the check in
        /// GetSuitableTagNameName, the comparison here is case-insensitive.
        /// </summary>
        private string GetUniqueTagName(string tagName)
        {
            int index = 1;
            string uniqueName = tagName;
            while (_tags.Any(x => x.TagName.ToUpper() == uniqueName.ToUpper()))
            {
                uniqueName = tagName + "_" + index;
                index++;
            }

            return uniqueName;
        }

        /// <summary>
        /// Joins display names from the top down with the platform separator and stops below the
        /// "Server UA" root. For example, on Windows this gives "Objects\Device\Temp".
        /// </summary>
        private string GetTagPath(System.Windows.Forms.TreeNode node)
        {
            if (node == null)
                return "";

            if (node.Parent == null || node.Parent.Text == "Server UA")
                return node.Text;

            return GetTagPath(node.Parent) + System.IO.Path.DirectorySeparatorChar + node.Text;
        }

        /// <summary>
        /// Maps a .NET value type name onto the tag type names used here. Every name not listed,
        /// such as "Int32", "Byte" or an empty string, becomes "Integer".
        /// </summary>
        private string GetDTAType(string type)
        {
            switch (type)
            {
                case "Float":
                case "Double":
                case "Single":
                    return "Float";
                case "String":
                    return "String";
                case "Boolean":
                    return "Boolean";
                case "DateTime":
                    return "DateTime";
            }
            return "Integer";
        }

        /// <summary>
        /// Reads the node once and returns the runtime type name of its value, such as "Double" or
        /// "Int32[]". If the value is an array, `length` is set to its element count. Any failed or
        /// empty read returns "" with length 0.
        /// </summary>
        private string GetReturnNameValue (string node, out int length)
        {
            length = 0;

            if (string.IsNullOrEmpty(node))
                return "";

            if (SVClientUaWrapper == null)
                return "";

            DataValue[] readResults = SVClientUaWrapper.Read(NodeId.TryParse(node));
            if (readResults == null || readResults.Length == 0)
                return "";

            DataValue readResult = readResults[0];

            if (readResult == null || readResult.Value == null)
                return "";

            Array arr = readResult.Value as Array;
            if (arr != null)
            {
                length = arr.Length;
            }

            // For arrays the name still carries "[]", which the caller strips before mapping the
            // type.
            return readResult.Value.GetType().Name;
        }

        private string FixNewTagName(string name)
        {
            // Invalid characters are replaced with '_', which means a name can end in '_'. The
            // array loop then keeps such a name without adding its own suffix.
            return TagManager.FixInvalidTagName(name, '_');
        }

        private void btnRemoveTag_Click(object sender, RoutedEventArgs e)
        {
            // Each row's remove button carries its own item in `Tag`, so exactly that row is
            // removed.
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            if (button == null)
                return;

            TagIntegrationOpcUaItem opcUaItem = button.Tag as TagIntegrationOpcUaItem;
            if (opcUaItem == null)
                return;

            Tags.Remove(opcUaItem);
        }

        private void btnDeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedItems();
        }

        private void DataGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                DeleteSelectedItems();
        }

        private void DeleteSelectedItems()
        {
            // Получаем данные о выделенных элементах
            var selectedItems = new List<TagIntegrationOpcUaItem>();
            // The selection is copied first because removing a row from `Tags` changes
            // `dgItems.SelectedItems` while it is being enumerated.
            foreach (var item in dgItems.SelectedItems)
            {
                selectedItems.Add((TagIntegrationOpcUaItem)item);
            }

            foreach (var item in selectedItems)
            {
                Tags.Remove(item);
            }
        }

        private void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Keeps the delete button in step with the selection.
            btnDeleteSelected.IsEnabled = dgItems.SelectedItems.Count > 0;
        }

        private void MenuTreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var senderTreeView = sender as System.Windows.Forms.TreeView;
            if (senderTreeView == null)
                return;

            // Mouse presses that do not land on a node are ignored.
            System.Windows.Forms.TreeNode nodeSelected = senderTreeView.GetNodeAt(e.X, e.Y);
            if (nodeSelected == null)
                return;

            // A double-click adds the node's items directly, but only when checkbox mode is off.
            // When it is on, the double-click does nothing, and no drag starts either.
            if (e.Clicks == 2)
            {
                if (ckbShowCheckbox.IsChecked == false)
                {
                    var items = GetTagIntegrationDataFromNode(nodeSelected);
                    if (items == null)
                        return;

                    foreach (var item in items)
                        Tags.Add(item);
                }
                return;
            }

            // A single press starts a drag that carries the tree node under the "TreeNode" format
            // that `MenuTreeView_DragDrop` looks for.
            if (ckbShowCheckbox.IsChecked == false)
            {
                var data = new DataObject("TreeNode", nodeSelected);

                senderTreeView.DoDragDrop(data, System.Windows.Forms.DragDropEffects.Move);
            }
        }

        private void MenuTreeView_DragDrop(object sender, System.Windows.DragEventArgs e)
        {
            // Drops of any other data are ignored, and the same collection logic as a double-click
            // is applied to the dropped node.
            if (e.Data.GetDataPresent("TreeNode"))
            {
                var draggedNode = e.Data.GetData("TreeNode") as System.Windows.Forms.TreeNode;
                if (draggedNode == null)
                    return;

                var items = GetTagIntegrationDataFromNode(draggedNode);
                if (items == null)
                    return;

                foreach (var item in items)
                    Tags.Add(item);
            }
        }

        /// <summary>
        /// Checks the row count against the license. When the limit is exceeded, the user can still
        /// choose Yes to go on, and only No returns false.
        /// </summary>
        public bool ConfigurateTags()
        {
            if (!LicenseInfo.CanCreateNewTag(Tags.Count))
            {
                if (CustomMessageBox.Show(StringTable.TagIntegrationDlg_TagLimitWarning,
                        StringTable.TagIntegrationDlg_TagLimitTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning)
                    == MessageBoxResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        private TagIntegrationOpcUaItem CreateItem(TagsListItem item, string srtType)
        {
            // The type comes from the matching runtime tag when one exists and is not a dummy,
            // otherwise it is "Integer". `srtType` is the OPC UA value type read in
            // `FillOpcUaInfo`.
            if (item == null || string.IsNullOrEmpty(item.Tag))
                return null;

            string tagType = "Integer";

            // The `as` cast turns any non-`ITag` result into null, which keeps the default type.
            ITag tag = TagManager.GetRuntimeTagFromTagName(item.Tag) as ITag;
            if (tag != null && !TagManager.IsDummyTag(tag))
                tagType = tag.StringType;

            return new TagIntegrationOpcUaItem(item.Tag, tagType, item.Item, srtType, "");
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfigurateTags())
                return;

            // `DialogResult` is set before closing, so the caller sees the result and can read
            // `Tags` after the dialog returns.
            DialogResult = true;
            CloseConnect();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            CloseConnect();
        }

        /// <summary>
        /// Disconnects if still connected, releases the wrapper, clears the stored credentials and
        /// closes the window. It is used by both OK and Cancel.
        /// </summary>
        private void CloseConnect()
        {
            if (SVClientUaWrapper != null)
            {
                if (SVClientUaWrapper.IsConnected())
                    SVClientUaWrapper.Disconnect();

                SVClientUaWrapper = null;
            }

            // The credentials are cleared so they are not kept in the dialog after it closes.
            username = null;
            password = null;
            securityMode = null;
            securityPolicy = null;

            this.Close();
        }
    }
}
