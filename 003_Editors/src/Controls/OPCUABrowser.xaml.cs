/*
 * A modal WPF dialog that lets the user browse an OPC UA server's address space and pick a node
 * id, optionally followed by method arguments in the form "nodeId#arg1#arg2". The server text is
 * split into host, port and transport path, a client wrapper connects with the stored credentials,
 * and a WinForms tree is filled lazily: each child gets a placeholder node that BeforeExpand
 * replaces with the real browse results. When an initial node is given, its ancestors are found
 * with inverse browses and expanded top-down so the node can be selected. While the tree loads, a
 * borderless wait window loops on the UI dispatcher until the shared CancellationTokenSource is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;

using LibUA;
using LibUA.Core;

using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Engine;

using ConfigSuite.ProjectSettings;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Internationalization;

using WPFHelpers;
using WPFHelpers.Controls;
using Editors.Dialogs;

using TreeNode = System.Windows.Forms.TreeNode;



namespace Editors.Controls
{
    /// <summary>
    /// Logica di interazione per OPCUABrowser.xaml
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("Windows7.0")]
    public partial class OPCUABrowser : Window
    {
        /// <summary>
        /// Credentials and security settings from the constructor, passed unchanged to every new
        /// client wrapper built in LoadTreeView.
        /// </summary>
        bool IsAnonymous;
        string Username;
        string Password;
        string SecurityMode;
        string SecurityPolicy;

        /// <summary>
        /// Replaced on every LoadTreeView; any previous connected instance is disconnected first,
        /// and it is disconnected again on Close or CloseDialog.
        /// </summary>
        SVClientUaWrapper OPCuaClient;
        /// <summary>
        /// Set by AddBrowseResults when a browsed TargetId string equals the requested resource
        /// name; FillTreeView then selects and reveals it.
        /// </summary>
        TreeNode foundTreeNode;

        //<=== General ===>
        public OPCUABrowser(string serverName, string initialNode, string docName, bool isAnonymous, string username, string password, string securityMode, string securityPolicy)
        {
            InitializeComponent();
            txtServer.Text = serverName;
            IsAnonymous = isAnonymous;
            Username = username;
            Password = password;
            SecurityMode = securityMode;
            SecurityPolicy = securityPolicy;

            txtSelectedNode.Text = initialNode;

            // These handlers are removed again in CloseDialog before the window closes.
            btnRefresh.Click += buttonRefresh_click;
            btnOk.Click += btnOK_Click;
            btnCancel.Click += buttonCancel_Click;
            tvItems.AfterSelect += tvItems_AfterSelect;
            tvItems.BeforeExpand += tvItems_BeforeExpand;
            // Disconnects on any close, including the title-bar close that bypasses CloseDialog.
            Closed += (s, e) =>
            {
                if (OPCuaClient != null && OPCuaClient.IsConnected())
                    OPCuaClient.Disconnect();
            };

            // Must run before FillTreeView, because tree nodes refer to the image list by index.
            LoadImageList();

            //Create OPCUA BROWSER
            FillTreeView(initialNode);
        }

        void tvItems_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            TreeNode treeNode = e.Node;

            // Only a node whose sole child is the "fake" placeholder is browsed; once real
            // children replace it, later expansions do nothing here.
            if (TreeNodeIsFake(treeNode))
            {
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    // If the client check fails the placeholder is left in place, so the next
                    // expansion tries again.
                    if (!OPCuaClient.CheckClient())
                        return;

                    // replace fake node                    
                    treeNode.Nodes.Clear();

                    NodeId parentNodeId = null;

                    // Tags hold the node id as text; a tag that does not parse gives a null id,
                    // and FillNodes then finds no array elements.
                    if (treeNode.Tag != null)
                        parentNodeId = NodeId.TryParse(treeNode.Tag.ToString());

                    FillNodes(treeNode, parentNodeId, null);
                }
                catch { }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
        }

        private bool TreeNodeIsFake(System.Windows.Forms.TreeNode node)
        {
            // The placeholder is recognised only by its "fake" tag, so a real node whose tag is
            // that text would look unexpanded too.
            return node != null && node.Nodes.Count == 1 && node.Nodes[0].Tag != null && node.Nodes[0].Tag.ToString() == "fake";
        }

        protected virtual void OpenWaitWindow()
        {
            // Runs from a thread-pool task started by StartWaitWindow, so the window itself is
            // built and shown on the UI thread through the dispatcher.
            Dispatcher.BeginInvoke(new Action(OpenWaitWindowDelayed));
        }

        private void CheckCancellation()
        {
            // ThrowIfCancellationRequested raises OperationCanceledException, which
            // OpenWaitWindowDelayed catches to close the wait window.
            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();
        }

        public static byte[] ByteBufferFromImage(BitmapImage imageSource)
        {
            // Encodes the image as PNG into memory and returns the MemoryStream's buffer.
            MemoryStream stream = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imageSource));
            encoder.Save(stream);
            return stream.GetBuffer();
        }

        public static BitmapImage ImageFromBuffer(byte[] bytes)
        {
            // The image decodes from the given bytes through a MemoryStream that is not closed
            // here.
            MemoryStream stream = new MemoryStream(bytes);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

        private void LoadImageList()
        {
            System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();

            List<Icon> icons = new List<Icon>();
            // Icons are added in a fixed order that defines the image indexes used everywhere: 0
            // folder, 1 editor, 2 tag, 3 method.
            Res.LoadBmpPackedImage("/Icons/docTag.ico", "TagsEditor");
            icons.Add(new Icon(Application.GetResourceStream(Res.GetBmpPackedImageUri("/Icons/folder_classic.ico", "TagsEditor")).Stream));
            icons.Add(new Icon(Application.GetResourceStream(Res.GetBmpPackedImageUri("/Icons/Editor.ico", "TagsEditor")).Stream));
            icons.Add(new Icon(Application.GetResourceStream(Res.GetBmpPackedImageUri("/Icons/docTag.ico", "TagsEditor")).Stream));
            icons.Add(new Icon(Application.GetResourceStream(Res.GetBmpPackedImageUri("/Icons/method.ico", "TagsEditor")).Stream));

            foreach (Icon icon in icons)
                imageList.Images.Add(icon);

            tvItems.ImageList = imageList;
        }

        //Finestra di info bloccante.
        //La chiusura puo' avvenire cancellando la CancellationTokenSource
        void OpenWaitWindowDelayed()
        {
            // Stays null until construction starts, so a cancellation before then closes nothing.
            Window formWait = null;
            try
            {
                // Cancellation is checked before building and before showing, so a load that has
                // already finished never opens the window.
                CheckCancellation();

                //Finestra di info da usare 
                formWait = new System.Windows.Window();

                //
                // infoWindow
                // 
                formWait.Loaded += new RoutedEventHandler(infoWindow_Loaded);
                formWait.Tag = null;
                ConfigurationHelper.SetWindowImage(formWait, "Suite");
                formWait.WindowStyle = WindowStyle.None;
                // This handler cancels every close request, so the window can only close after it
                // is unhooked in the cancellation catch.
                formWait.Closing += new System.ComponentModel.CancelEventHandler(infoWindow_Closing);
                formWait.Height = 100;
                formWait.Width = 500;
                formWait.Topmost = false;
                formWait.Style = new System.Windows.Style();

                Grid mainGrid = new();

                //textbox
                TextBlock textBlock = new();
                textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                textBlock.Text = StringTable.OPC_UA_Browser_Wait;

                //progress bar
                ProgressBar progressBar = new ProgressBar();
                progressBar.Height = 20;
                progressBar.Width = 450;
                progressBar.IsIndeterminate = true;

                mainGrid.Children.Add(textBlock);
                mainGrid.Children.Add(progressBar);

                formWait.Content = mainGrid;

                CheckCancellation();
                formWait.Show();

                // Exits only through an exception; the normal exit is CheckCancellation throwing
                // once CancelCurrentTreeView runs in FillTreeView's finally block.
                while (true)
                {
                    WPFHelper.DoEvents();
                    System.Threading.Thread.Sleep(500);
                    CheckCancellation();
                }
            }
            catch (OperationCanceledException)
            {
                if (formWait != null)
                {
                    // Unhooked first so that Close is not vetoed by infoWindow_Closing.
                    formWait.Closing -= infoWindow_Closing;
                    formWait.Close();
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged as a warning and leaves an already shown window
                // open, since Closing still vetoes it.
                Logger.Log(LogLevel.MessageSeverity.Warning, e);
            }
        }

        void infoWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        void infoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;

            // Centres on the primary screen: for 1920x1080 and the 500x100 window, Top is 490 and
            // Left is 710.
            double ScreenWidth = SystemParameters.PrimaryScreenWidth;
            double ScreenHeight = SystemParameters.PrimaryScreenHeight;
            double WindowHeight = window.Height;
            double WindowWidth = window.Width;
            
            window.Top = ScreenHeight / 2 - WindowHeight / 2;
            window.Left = ScreenWidth / 2 - WindowWidth / 2;
        }

        public string SelectedNode
        {
            get
            {
                // Returns the text box content, which for a method node can carry arguments, as in
                // "nodeId#1#2".
                return txtSelectedNode.Text;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog(true);
        }

        void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog(false);
        }

        /// <summary>
        /// Rebuilds the whole tree from scratch, using the text box content as the node to reveal.
        /// </summary>
        void buttonRefresh_click(object sender, RoutedEventArgs e)
        {
            tvItems.Nodes.Clear();
            FillTreeView(txtSelectedNode.Text);
        }

        void btnRefresh_click(object sender, RoutedEventArgs e)
        {
            tvItems.Nodes.Clear();
            FillTreeView(txtSelectedNode.Text);
        }

        /// <summary>
        /// Shared between FillTreeView's queued load and the wait window loop; replaced by each
        /// StartWaitWindow.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        CancellationToken cancellationToken;

        private void FillTreeView(string resourceName)
        {
            string methodArguments = resourceName;

            // Splits off method arguments: "ns=2;s=M#1#2" gives resourceName "ns=2;s=M" and
            // methodArguments "#1#2"; without "#" the arguments are empty.
            if (resourceName.Contains("#"))
            {
                resourceName = resourceName.Split("#")[0];
                methodArguments = methodArguments.Substring(resourceName.Length);
            }
            else
            {
                methodArguments = "";
            }

            // Started before the load is queued; both run on the UI dispatcher, and the finally
            // block below always cancels the wait window.
            StartWaitWindow();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    LoadTreeView(resourceName);

                    // Nothing more is done when the requested node was not found, or none was
                    // requested.
                    if (foundTreeNode == null)
                        return;

                    TreeNode parentNode = foundTreeNode.Parent;
                    // Expands every ancestor except the top node; a node directly under the top
                    // node skips the loop.
                    while (parentNode.Parent != null)
                    {
                        parentNode.Expand();
                        parentNode = parentNode.Parent;
                    }

                    // Setting SelectedNode raises AfterSelect, which rewrites the text box to the
                    // node's tag and adds a trailing "#" for method nodes.
                    tvItems.SelectedNode = foundTreeNode;

                    foundTreeNode.Checked = true;

                    tvItems.Focus();

                    //Select previously selected item
                    if (!string.IsNullOrEmpty(methodArguments))
                    {
                        // Continuing the example, "#1#2" becomes "1#2" and is appended after the
                        // "#" already added by AfterSelect, giving "ns=2;s=M#1#2" again.
                        if (methodArguments.StartsWith("#"))
                            methodArguments = methodArguments.Substring(1);

                        txtSelectedNode.Text = txtSelectedNode.Text + methodArguments;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, e);
                }
                finally
                {
                    CancelCurrentTreeView();
                }
            }));
        }

        void StartWaitWindow()
        {
            // Cancels any earlier load's token so its wait window closes before a new one starts.
            if (cancellationTokenSource != null)
            {
                CancelCurrentTreeView();
            }

            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;

            System.Threading.Tasks.Task.Run(() => OpenWaitWindow(), cancellationToken);
        }

        void CancelCurrentTreeView()
        {
            try
            {
                // Any exception from cancelling is ignored.
                cancellationTokenSource.Cancel();
            }
            catch (Exception)
            {
            }
        }

        private void LoadTreeView(string resourceName)
        {
            //<=== Create OPCUA BROWSER
            try
            {
                // Used only when the server text has no port part; a port part that is not a
                // number makes TryParse set port to 0.
                int port = 9001;
                string transportProfileUri = "";

                // For "srv:4840/UA" this gives host "srv", port 4840 and transport path "UA".
                string[] hostAndPort = txtServer.Text.Split(':');
                string host = hostAndPort[0];

                if (hostAndPort.Length > 1)
                {
                    string url = hostAndPort[1];

                    int index = url.IndexOf("/");

                    if (index >= 0)
                    {
                        transportProfileUri = url.Substring(index + 1);
                        url = url.Substring(0, index);
                    }

                    int.TryParse(url, out port);
                }

                if (OPCuaClient != null && OPCuaClient.IsConnected())
                    OPCuaClient.Disconnect();

                OPCuaClient = new SVClientUaWrapper(host, port, transportProfileUri, 120, IsAnonymous, Username, Password, SecurityMode, SecurityPolicy, false, "", null, null, 0);

                //<=== Create top node 
                if (OPCuaClient.IsConnected())
                {
                    // Top node with image index 1; its tag stays null, so it never matches a
                    // resource name.
                    TreeNode treeNode = new System.Windows.Forms.TreeNode("Server UA");
                    treeNode.ImageIndex = 1;

                    // With no target node only the root level is filled; otherwise ExpandToNode
                    // fills it and walks down to the target.
                    if (string.IsNullOrEmpty(resourceName))
                    {
                        NodeId nodeId = new NodeId(84u);
                        FillNodes(treeNode, nodeId, resourceName);
                    }

                    tvItems.Nodes.Add(treeNode);

                    if (!string.IsNullOrEmpty(resourceName))
                        ExpandToNode(treeNode, resourceName);

                    OPCuaClient.KeepAlive();
                }
                else
                {
                    txtSelectedNode.Text = OPCuaClient.GetStatusCode().ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, e);
            }
        }

        private void ExpandToNode(TreeNode rootNode, string resourceName)
        {
            List<NodeId> nodeList = new List<NodeId>();

            // Parse failure gives null; the inverse browse and the later tree walk then depend on
            // the client's handling of a null id.
            NodeId nodeId = NodeId.TryParse(resourceName);

            // Collects the target's ancestors, nearest first, so the list is walked backwards
            // below from the topmost one.
            TryGetFolders(nodeList, nodeId);

            FillNodes(rootNode, new NodeId(84u), resourceName);

            TreeNode currentNode = rootNode;

            // For a target T under P under A, the list is [P, A]: A is found among the root
            // children and filled, then P, and filling P creates T and sets foundTreeNode.
            for (int i = nodeList.Count - 1; i >= 0; i--)
            {
                NodeId node = nodeList[i];

                bool found = false;

                if (currentNode != null)
                {
                    foreach (TreeNode childNode in currentNode.Nodes)
                    {
                        if (childNode.Tag != null && childNode.Tag.ToString() == node.ToString())
                        {
                            currentNode = childNode;
                            found = true;
                            break;
                        }
                    }
                }

                // Stops at the first ancestor not present among the current node's children,
                // leaving the deeper levels collapsed.
                if (!found)
                    return;

                // Clears the placeholder before filling, so BeforeExpand does not browse this node
                // again.
                currentNode.Nodes.Clear();
                FillNodes(currentNode, node, resourceName);
                currentNode.Expand();
            }
        }

        private void TryGetFolders(List<NodeId> nodeList, NodeId nodeId)
        {
            // Inverse browse finds parents; only the first Object or Variable parent of each
            // result that is not named Root or Types is taken, and the recursion continues from
            // it.
            foreach (BrowseResult browseResult in OPCuaClient.Browse(nodeId, false, BrowseDirection.Inverse))
            {
                foreach (ReferenceDescription reference in browseResult.Refs)
                {
                    if (reference == null) continue;

                    if ((reference.NodeClass == NodeClass.Object || reference.NodeClass == NodeClass.Variable)
                        && reference.DisplayName.Text != "Root" && reference.DisplayName.Text != "Types")
                    {
                        NodeId parentNodeId = NodeId.TryParse(reference.TargetId.ToString());
                        nodeList.Add(parentNodeId);
                        TryGetFolders(nodeList, parentNodeId);
                        break;
                    }
                }
            }
        }

        private void FillNodes(TreeNode treeNode, NodeId parentNodeId, string resourceName)
        {
            try
            {
                // Array values become one child per element first: a 3-element value gives
                // "Name[0]" to "Name[2]", tagged with the parent id plus the index.
                int arraySize = GetNodeArraySize(parentNodeId);

                for (int i = 0; i < arraySize; i++)
                {
                    TreeNode elementNode = new System.Windows.Forms.TreeNode(treeNode.Text + "[" + i.ToString() + "]");
                    elementNode.Tag = parentNodeId.ToString() + "[" + i.ToString() + "]";
                    elementNode.ImageIndex = 2;
                    elementNode.SelectedImageIndex = 2;
                    treeNode.Nodes.Add(elementNode);
                }

                // Forward browse children are then added after the element nodes.
                BrowseResult[] childNodes = OPCuaClient.Browse(parentNodeId, true, BrowseDirection.Forward);

                if (childNodes.Length > 0)
                    AddBrowseResults(childNodes, treeNode, parentNodeId, resourceName);
            }
            catch (Exception exc)
            {
                // Browse errors are logged as a warning with the node, tree text and server, and
                // leave the tree partly filled.
                MessageData message = new MessageData(string.Format(StringTable.OpcUaClient_Error_Browse,
                    parentNodeId != null ? parentNodeId.ToString() : null,
                    treeNode != null ? treeNode.Text : null,
                    txtServer.Text,
                    exc.Message), "Opc Ua Client");

                Logger.Log(LogLevel.MessageSeverity.Warning, message);
            }
        }

        private void AddBrowseResults(BrowseResult[] childNodes, TreeNode treeNode, NodeId parentNodeId, string resourceName)
        {
            if (childNodes == null)
                return;

            foreach (BrowseResult browseResult in childNodes)
            {
                // Names already added within one browse result are skipped, so only the first
                // reference with a given display name appears; results from BrowseNext start a new
                // list.
                List<string> nodeNames = new List<string>();

                foreach (ReferenceDescription reference in browseResult.Refs)
                {
                    if (reference == null) continue;

                    // Only objects, variables and methods are shown, and the nodes named Root and
                    // Types are hidden.
                    if (reference.NodeClass != NodeClass.Object && reference.NodeClass != NodeClass.Variable && reference.NodeClass != NodeClass.Method)
                        continue;

                    if (reference.DisplayName.Text == "Root" || reference.DisplayName.Text == "Types")
                        continue;

                    if (nodeNames.Contains(reference.DisplayName.Text))
                        continue;

                    TreeNode finalTreeNode = new System.Windows.Forms.TreeNode(reference.DisplayName.Text);
                    finalTreeNode.Tag = (reference.TargetId != null ? reference.TargetId.ToString() : "");

                    // Matching uses the exact TargetId text, so the resource name must be in the
                    // same format as the tags.
                    if (!string.IsNullOrEmpty(resourceName) && reference.TargetId != null && resourceName == reference.TargetId.ToString())
                        foundTreeNode = finalTreeNode;

                    // Branch order matters: a variable always gets index 2, any other child of
                    // namespace 0 node 85 gets index 1, a method elsewhere gets 3, and the rest
                    // get the folder icon 0.
                    if (reference.NodeClass == NodeClass.Variable)
                    {
                        finalTreeNode.ImageIndex = 2;
                        finalTreeNode.SelectedImageIndex = 2;
                    }
                    else if (parentNodeId.NamespaceIndex == 0 && parentNodeId.NumericIdentifier == 85u)
                    {
                        finalTreeNode.ImageIndex = 1;
                        finalTreeNode.SelectedImageIndex = 1;
                    }
                    else if (reference.NodeClass == NodeClass.Method)
                    {
                        finalTreeNode.ImageIndex = 3;
                        finalTreeNode.SelectedImageIndex = 3;
                    }
                    else
                    {
                        finalTreeNode.ImageIndex = 0;
                        finalTreeNode.SelectedImageIndex = 0;
                    }

                    //Creo un nodo fake cosi il nodo puo espandersi ulteriormente
                    TreeNode fakeNode = new System.Windows.Forms.TreeNode("");
                    fakeNode.Tag = "fake";
                    finalTreeNode.Nodes.Add(fakeNode);

                    treeNode.Nodes.Add(finalTreeNode);
                    nodeNames.Add(reference.DisplayName.Text);
                }

                // Further references reported through a continuation point are fetched with
                // BrowseNext and added under the same parent by recursion.
                if (browseResult.ContinuationPoint != null)
                {
                    List<byte[]> continuationPoints = new List<byte[]>() { browseResult.ContinuationPoint };
                    BrowseResult[] nextResults = OPCuaClient.BrowseNext(continuationPoints, false);
                    AddBrowseResults(nextResults, treeNode, parentNodeId, resourceName);
                }
            }
        }

        private int GetNodeArraySize(NodeId nodeId)
        {
            DataValue[] results;

            //Controllo client OPCUA
            if (OPCuaClient == null)
                return 0;

            if (nodeId == null)
                return 0;

            results = OPCuaClient.Read(nodeId);

            if (results == null || results.Length == 0)
                return 0;

            DataValue result = results[0];

            if (result == null)
                return 0;

            System.Array elements = result.Value as System.Array;
            if (elements == null)
                return 0;

            // Any System.Array counts, so the length is the number of elements in the value read.
            return elements.Length;
        }

        private void tvItems_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Reads the tree's current selection rather than the event's node.
            TreeNode treeNode = tvItems.SelectedNode;            

            if (treeNode != null)
            {
                //Estraggo nome del nodo
                txtSelectedNode.Text = treeNode.Tag != null ? treeNode.Tag.ToString() : "";
            }

            //Controllo che il nodo selezionato sia un metodo
            if (IsMethodNode(treeNode))
            {
                btnMethod.Visibility = System.Windows.Visibility.Visible;

                // A trailing "#" marks the selection as a method; buttonMethod_Click appends
                // arguments after it.
                if (!txtSelectedNode.Text.EndsWith("#"))
                    txtSelectedNode.Text += "#";

                return;
            }

            // Non-method selections get the tag image and hide the method button.
            treeNode.ImageIndex = 2;
            btnMethod.Visibility = System.Windows.Visibility.Collapsed;
        }

        private bool IsMethodNode(TreeNode treeNode)
        {
            if (treeNode != null)
            {
                // Methods are recognised only by image index 3, which AddBrowseResults assigns to
                // method references.
                return (treeNode.ImageIndex == 3);
            }

            return false;
        }

        void CloseDialog(bool dlgResult)
        {
            // Disconnects before closing; the Closed handler checks IsConnected, so it does not
            // disconnect twice.
            if (OPCuaClient != null && OPCuaClient.IsConnected())
                OPCuaClient.Disconnect();

            btnRefresh.Click -= buttonRefresh_click;
            btnOk.Click -= btnOK_Click;
            btnCancel.Click -= buttonCancel_Click;
            tvItems.AfterSelect -= tvItems_AfterSelect;
            tvItems.BeforeExpand -= tvItems_BeforeExpand;

            // Setting DialogResult ends the modal loop and reports which button was used.
            DialogResult = dlgResult;
            this.Close();
        }

        #region UI Events

        private void buttonMethod_Click(object sender, RoutedEventArgs e)
        {
            TreeNode treeNode = tvItems.SelectedNode;

            //Controllo che il nodo selezionato sia un metodo
            if ((treeNode == null) || !IsMethodNode(treeNode) || (OPCuaClient == null) || (treeNode.Tag == null))
                return;

            string nodeId = treeNode.Tag.ToString();

            // Gets the method's argument list from the client, in order, for the configuration
            // dialog.
            List<MethodItem> methodList = OPCuaClient.GetMethodInfo(treeNode.Tag.ToString());

            // Reloads earlier values: "ns=2;s=M#5#abc" splits into three parts, so argument 0 gets
            // "5" and argument 1 gets "abc"; parts beyond the list are ignored.
            string[] splitText = txtSelectedNode.Text.Split("#");

            for (int i = 0; i < splitText.Length; i++)
                if (i != 0 && methodList.Count > (i - 1))
                    methodList[i - 1].Value = splitText[i];

            if (new OpcUaMethodConfigDlg(nodeId, methodList).ShowDialog() == true)
            {
                string arguments = "";

                // Rebuilds the text as node id plus "#value" per argument, for example
                // "ns=2;s=M#5#abc"; with no arguments only the id remains.
                foreach (MethodItem methodItem in methodList)
                    arguments = arguments + "#" + methodItem.Value;

                txtSelectedNode.Text = nodeId + arguments;
            }
        }
        #endregion
    }
}
