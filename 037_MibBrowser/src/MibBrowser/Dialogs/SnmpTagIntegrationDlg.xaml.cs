/*
 * Collects SNMP objects from a MIB tree into a grid of tag items and lets the user pick a tag
 * document to receive them. Loading a MIB file builds a WinForms tree and gives every MibNode leaf
 * an empty placeholder child so it can be expanded. Expanding or adding a node replaces that
 * placeholder with children found by an SNMP GetNext walk against the agent passed to the
 * constructor. Items come in through the checkbox-and-Add button, a double-click or a drag into
 * the grid, and all three paths go through SearchAllNodes. OK records the chosen document and
 * checks the tag license limit before closing, and both OK and Cancel unhook the expand handler
 * and clear the stored credentials.
 */
namespace MibBrowser.Dialogs
{
    using ConfigSuite.Internationalization;
    using Kernel;
    using Kernel.Helpers;
    using Kernel.Helpers.Drivers;
    using Kernel.ProjectInfo;
    using Kernel.Tag;
    using Microsoft.Win32;
    using MibSharp.Value;
    using MibSharp;
    using MibTreeBuilding;
    using SnmpSharpNet;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using WPFHelpers.Dialogs;
    using TreeView = System.Windows.Forms.TreeView;
    using TreeNode = System.Windows.Forms.TreeNode;

    /// <summary>
    /// Interaction logic for SnmpTagIntegrationDlg.xaml
    /// </summary>
    public partial class SnmpTagIntegrationDlg : Window
    {
        #region local variables

        /// <summary>
        /// Replaced by a new builder on every MIB load, null until the first load, and set back to
        /// null by FinishDialog.
        /// </summary>
        private MibTreeBuilder mibTreeBuilder;
        /// <summary>
        /// Agent address parsed into an IpAddress by WalkTo on every walk; set to null when the
        /// dialog finishes.
        /// </summary>
        private string ip;
        private int port;
        /// <summary>
        /// Used only for version 3 walks, where WalkTo hands it to authPriv together with privPass;
        /// cleared in FinishDialog.
        /// </summary>
        private string authPass;
        private string privPass;
        /// <summary>
        /// Bound to the grid in the constructor, so every add and remove below shows up in the grid
        /// through the collection's change notifications.
        /// </summary>
        private ObservableCollection<TagIntegrationSnmpItem> tags;
        /// <summary>
        /// Holds the document name taken when OK is clicked; stays null before that or when no
        /// document is selected.
        /// </summary>
        private string resultDoc;

        #endregion

        #region properties

        /// <summary>
        /// Creates the collection on demand if it is still null; the constructor normally fills it
        /// before this is read.
        /// </summary>
        public ObservableCollection<TagIntegrationSnmpItem> Tags
        {
            get
            {
                if (this.tags == null)
                    this.tags = new ObservableCollection<TagIntegrationSnmpItem>();

                return this.tags;
            }
        }

        /// <summary>
        /// Read by the caller after the dialog closes to learn which document the tags belong to.
        /// </summary>
        public string TagDocument
        {
            get { return this.resultDoc; }
        }

        #endregion

        #region functions
        
        /// <summary>
        /// The document list is filled before the tags so the combo already has a selection.
        /// Existing driver items are converted, and any that DriverItemToTagItem rejects with null
        /// are dropped.
        /// </summary>
        public SnmpTagIntegrationDlg(string ip, int port, string authPass, string privPass, List<IDriverItem> items)
        {
            InitializeComponent();

            this.ip = ip;
            this.port = port;
            this.authPass = authPass;
            this.privPass = privPass;
            this.FillDocuments();
            this.tags = new ObservableCollection<TagIntegrationSnmpItem>();
            foreach (var item in items)
            {
                TagIntegrationSnmpItem tagItem = this.DriverItemToTagItem(item);
                if (tagItem != null)
                    this.tags.Add(tagItem);
            }

            this.dgItems.ItemsSource = this.tags;
            // Without this handler, expanding a node would show only the empty placeholder and no
            // walk would run.
            this.mibTree.AfterExpand += this.TvMibTreeViewLoader_AfterExpand;
        }

        /// <summary>
        /// Lists every TagManager key except SystemTags, compared by upper-casing both sides. The
        /// first entry is then selected so that OK has a document to use whenever at least one
        /// exists.
        /// </summary>
        private void FillDocuments()
        {
            Dictionary<string, TagManager>.Enumerator tmEnum = TagManager.Managers.GetEnumerator();
            List<string> docs = new List<string>();
            try
            {
                while (tmEnum.MoveNext())
                {
                    if ("SystemTags".ToUpper() != tmEnum.Current.Key.ToUpper())
                        docs.Add(tmEnum.Current.Key);
                }
            }
            finally
            {
                // Disposes the struct enumerator explicitly, which is what a foreach loop would do
                // for it.
                tmEnum.Dispose();
            }

            this.cbDocuments.ItemsSource = docs;
            if (docs.Count > 0)
            {
                this.cbDocuments.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// While checkboxes are shown, MibTree_MouseDown ignores double-clicks and starts no drag,
        /// so selection works only through the Add button.
        /// </summary>
        private void ckbShowCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.mibTree.CheckBoxes = true;
        }

        private void ckbShowCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mibTree.CheckBoxes = false;
        }
        
        /// <summary>
        /// Each checked MibNode is expanded through SearchAllNodes, and its items are added before
        /// the next checked node is handled. That way the name check in SearchAllNodes sees items
        /// that earlier nodes in the same click have already added.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            TreeView tv = this.mibTree;
            List<TreeNode> checkedNodes = GetCheckedNodes(tv);
            if (checkedNodes == null)
                return;

            foreach (TreeNode node in checkedNodes)
            {
                MibNode tag = node as MibNode;
                if (tag == null)
                    continue;

                List<TagIntegrationSnmpItem> items = this.SearchAllNodes(tag);
                if (items == null)
                    continue;

                foreach (var item in items)
                    this.tags.Add(item);
            }

            // Clears all marks afterwards so the next Add does not add the same nodes again.
            this.CleanCheckMarks();
        }

        /// <summary>
        /// Pre-order traversal over all roots, so a parent always appears in the list before its
        /// checked descendants.
        /// </summary>
        public List<TreeNode> GetCheckedNodes(TreeView treeView)
        {
            List<TreeNode> checkedNodes = new List<TreeNode>();
            foreach (TreeNode node in treeView.Nodes)
            {
                GetCheckedNodes(node, checkedNodes);
            }
            return checkedNodes;
        }

        private void GetCheckedNodes(TreeNode node, List<TreeNode> checkedNodes)
        {
            if (node.Checked)
            {
                checkedNodes.Add(node);
            }

            foreach (TreeNode child in node.Nodes)
            {
                GetCheckedNodes(child, checkedNodes);
            }
        }
        
        /// <summary>
        /// Clean check marks
        /// </summary>
        private void CleanCheckMarks()
        {
            // Each root is unchecked and then its whole subtree is unchecked recursively.
            foreach (TreeNode node in this.mibTree.Nodes)
            {
                node.Checked = false;
                this.UncheckChildren(node);
            }
        }

        private void UncheckChildren(TreeNode tn)
        {
            if (tn == null)
                return;

            foreach (TreeNode node in tn.Nodes)
            {
                node.Checked = false;
                this.UncheckChildren(node);
            }
        }

        /// <summary>
        /// The old tree is cleared and the builder replaced before loading, so a failed load leaves
        /// the previous MIB gone and only shows the error.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "MIB and MI2 files (*.mib, *.mi2)|*.mib;*.mi2";
            dlg.InitialDirectory = Paths.DriverPath;
            if (dlg.ShowDialog() != true)
                return;

            this.mibTree.Nodes.Clear();
            this.mibTreeBuilder = new MibTreeBuilder(this.mibTree);
            string MIBFile = dlg.FileName;
            this.tbMibFile.Text = MIBFile;

            try
            {
                this.mibTreeBuilder.LoadMibFile(MIBFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(StringTable.MibBrowser_Load_Error, ex.Message));
                return;
            }

            // Each MibNode without children gets a plain TreeNode with empty text, which gives it
            // an expand glyph. LoadSubTree treats any child that is not a MibNode as such a
            // placeholder.
            foreach (TreeNode leaf in GetLeafNodes(this.mibTree))
            {
                if (!(leaf is MibNode))
                    continue;

                leaf.Nodes.Add(new TreeNode(""));
            }
        }
        
        /// <summary>
        /// Only MibNode expansions trigger a walk; other nodes expand normally.
        /// </summary>
        void TvMibTreeViewLoader_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            MibNode node = e.Node as MibNode;
            if (node == null)
                return;

            this.LoadSubTree(node);
        }
        
        /// <summary>
        /// The SNMP version comes from the combo index: 0 gives v1, 1 gives v2, 2 gives v3, and
        /// anything else, such as -1 with no selection, falls back to v1. An empty community text
        /// becomes "public".
        /// </summary>
        private void LoadSubTree(MibNode node)
        {
            if (node == null)
                return;

            string community;
            SnmpVersion version;
            switch (this.cbWalkVersion.SelectedIndex)
            {
                case 0:
                    version = SnmpVersion.Ver1;
                    break;

                case 1:
                    version = SnmpVersion.Ver2;
                    break;

                case 2:
                    version = SnmpVersion.Ver3;
                    break;

                default:
                    version = SnmpVersion.Ver1;
                    break;
            }

            community = !string.IsNullOrEmpty(this.tbWalkCommunity.Text) ? this.tbWalkCommunity.Text : "public";

            IEnumerable<TreeNode> nodes = node.Nodes.Cast<TreeNode>();
            List<TreeNode> list = nodes.Where(x => !(x is MibNode)).ToList();
            // A node whose placeholder is already gone returns here, so each node is walked at
            // most once per load.
            if (list.Count == 0)
                return;

            // The placeholder is removed before the walk, so a walk that finds nothing leaves the
            // node with no children at all.
            foreach (TreeNode toRemove in list)
            {
                node.Nodes.Remove(toRemove);
                List<Vb> vbs = this.WalkTo(node.Oid, version, community);
                if (vbs == null)
                    continue;

                foreach (Vb vb in vbs)
                {
                    uint lastSubOid;
                    if (vb.Oid == null)
                        continue;

                    if (vb.Oid.Length <= 0)
                        continue;

                    // Only the last sub-identifier of the binding names the child. A binding
                    // ending in .3 under a node named ifIndex becomes ifIndex_3, even when the
                    // binding lies several levels below the node.
                    lastSubOid = vb.Oid[vb.Oid.Length - 1];
                    string objName = node.Value.Name + "_" + lastSubOid.ToString();
                    ObjectIdentifierValue v = new ObjectIdentifierValue(null, node.Value, objName, (int)lastSubOid);
                    MibNode sub = new MibNode(objName, v);
                    // The second line of this text, "Type: ...", is what RemoveTypeFromMibInfo
                    // later extracts as the item type.
                    sub.WalkInfo = string.Format("Value: {0}\nType: {1}\n::= {2}", vb.Value, SnmpSharpNet.AsnTypeHelper.GetAsnTypeName(vb.Value.Type), vb.Oid);
                    node.Nodes.Add(sub);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over all roots that collects every node with no children.
        /// </summary>
        public static List<TreeNode> GetLeafNodes(TreeView treeView)
        {
            List<TreeNode> leafNodes = new List<TreeNode>();
            foreach (object node in treeView.Nodes)
            {
                GetLeafNodes(node, leafNodes);
            }
            return leafNodes;
        }

        private static void GetLeafNodes(object node, List<TreeNode> leafNodes)
        {
            if (((TreeNode)node).Nodes.Count == 0)
            {
                leafNodes.Add((TreeNode)node);
                return;
            }

            foreach (object childNode in ((TreeNode)node).Nodes)
            {
                GetLeafNodes(childNode, leafNodes);
            }
        }

        /// <summary>
        /// Walks with repeated GetNext from initialOid and collects every binding whose OID lies
        /// under the start OID. Any failure ends the walk, and the bindings gathered so far
        /// are returned.
        /// </summary>
        public List<Vb> WalkTo(string initialOid, SnmpVersion version, string community)
        {
            // The previous cursor is saved here and restored in the finally block, whatever path
            // the walk takes out.
            Cursor curWait = Mouse.OverrideCursor;
            List<Vb> list = new List<Vb>();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Oid start = new Oid(initialOid);
                Oid current = (Oid)start.Clone();

                AgentParameters param = null;
                SecureAgentParameters secureParam = null;

                // Version 3 uses secure parameters built from the stored passwords; v1 and v2 send
                // the community string instead.
                if(version == SnmpVersion.Ver3)
                {
                    secureParam = new SecureAgentParameters();
                    secureParam.authPriv("QuamelinSmartView", AuthenticationDigests.None, this.authPass, PrivacyProtocols.None, this.privPass);
                }
                else
                {
                    param = new AgentParameters(new OctetString(community));
                    param.Version = version;
                }

                IpAddress aesAuthPrefer = new IpAddress(this.ip);
                // SnmpSharpNet's UdpTarget takes the timeout in milliseconds and the retry count,
                // so each request waits up to 5000 ms and is retried once.
                using (UdpTarget agent = new UdpTarget((IPAddress)aesAuthPrefer, this.port, 5000, 1))
                {
                    while (current != null)
                    {
                        Pdu pdu = new Pdu(PduType.GetNext);
                        pdu.VbList.Add(current);
                        SnmpPacket result;

                        try
                        {
                            result = null;
                            if (param != null)
                                result = agent.Request(pdu, param);
                            else if (secureParam != null)
                                result = agent.Request(pdu, secureParam);
                            // A null reply or a non-zero error status ends the walk and keeps the
                            // bindings collected so far.
                            if (result == null)
                            {
                                break;
                            }
                            else if (result.Pdu.ErrorStatus != 0)
                            {
                                break;
                            }

                            Vb v = result.Pdu.VbList[0];
                            if (v.Value != null && v.Value.Type == SnmpConstants.SMI_ENDOFMIBVIEW)
                            {
                                break;
                            }
                            // Appending "." to both sides stops false prefix matches. With start
                            // 1.3.6.1.2.1.1, a reply of 1.3.6.1.2.1.10.5 gives
                            // "1.3.6.1.2.1.10.5.", which does not start with "1.3.6.1.2.1.1.", so
                            // the walk stops.
                            if (!(v.Oid + ".").StartsWith(start + ".", StringComparison.Ordinal))
                            {
                                break;
                            }

                            // The next GetNext continues from the OID just returned.
                            current = v.Oid;
                            list.Add(v);
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                }
                
                return list;
            }
            catch
            {
                return list;
            }
            finally
            {
                Mouse.OverrideCursor = curWait;
            }
        }

        /// <summary>
        /// Returns the tag items for a node and its whole subtree, walking the agent where
        /// placeholders remain. It never returns null: the result is empty when the node is null or
        /// its name is already in the grid.
        /// </summary>
        private List<TagIntegrationSnmpItem> SearchAllNodes(MibNode node)
        {
            List<TagIntegrationSnmpItem> resultList = new List<TagIntegrationSnmpItem>();

            if (node == null || this.tags == null)
                return resultList;

            // The name is the node text up to its first space. A text of "sysDescr (1)" gives
            // "sysDescr".
            string tname = node.Text.Trim();
            int spaceIndex = tname.IndexOf(' ');
            if (spaceIndex > 0)
                tname = tname.Substring(0, spaceIndex);
            // The match ignores case. A match ends the search for this whole subtree, not just for
            // this node.
            TagIntegrationSnmpItem search = this.tags.FirstOrDefault(x => x.TagName.ToUpper() == tname.ToUpper());
            if (search != null)
                return resultList;

            if (node.Nodes.Count > 0)
            {
                // Replaces a placeholder with walked children if there is one. If the walk finds
                // nothing, the node is left childless and falls into the else branch as an item of
                // its own.
                this.LoadSubTree(node);
                if (node.Nodes.Count > 0)
                {
                    foreach (object nodeObj in node.Nodes)
                    {
                        MibNode subNode = nodeObj as MibNode;
                        if (subNode == null)
                            continue;

                        resultList.AddRange(this.SearchAllNodes(subNode));
                    }
                }
                else
                {
                    // The type comes from the MIB syntax name when there is one, otherwise from
                    // the walk text, and otherwise it is empty.
                    string type = this.NormalizeMibInfo(node.SnmpObjType == null || node.SnmpObjType.Syntax == null ? string.IsNullOrEmpty(node.WalkInfo) ? "" : node.WalkInfo : node.SnmpObjType.Syntax.Name);
                    resultList.Add(new TagIntegrationSnmpItem(tname, node.Oid, type, this.ConvertMibInfoToStringType(type), "v2"));
                }

                return resultList;
            }

            // A node that had no children from the start, such as a walked instance, becomes a
            // single item with the same type rules as above.
            string itemType = this.NormalizeMibInfo(node.SnmpObjType == null || node.SnmpObjType.Syntax == null ? string.IsNullOrEmpty(node.WalkInfo) ? "" : node.WalkInfo : node.SnmpObjType.Syntax.Name);
            resultList.Add(new TagIntegrationSnmpItem(tname, node.Oid, itemType, this.ConvertMibInfoToStringType(itemType), "v2"));
            return resultList;
        }

        /// <summary>
        /// A single line is returned trimmed, as with a syntax name like "INTEGER". For walk text
        /// "Value: 5\nType: Integer32\n::= 1.3.6" the second line gives "Integer32". A second line
        /// without the "Type:" prefix is returned as it is.
        /// </summary>
        private string RemoveTypeFromMibInfo(string objInfo)
        {
            if (string.IsNullOrWhiteSpace(objInfo))
                return string.Empty;

            string[] objArray = objInfo.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (objArray.Length < 2)
            {
                return objInfo.Trim();
            }

            string typeInfo = objArray[1].Trim();
            if (!typeInfo.StartsWith("Type:", StringComparison.OrdinalIgnoreCase))
                return typeInfo;

            string result = typeInfo.Substring("Type:".Length).Trim();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps spelled-out ASN.1 type names to compact keys, ignoring case. Names it does not list
        /// pass through unchanged; "Counter32" stays "Counter32" and is still matched as COUNTER32
        /// by ConvertMibInfoToStringType.
        /// </summary>
        private string NormalizeMibInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
                return "";

            info = this.RemoveTypeFromMibInfo(info);
            if (info.ToUpper() == "INTEGER")
            {
                info = "INT";
            }
            else if (info.ToUpper() == "OCTET STRING")
            {
                info = "OCTETSTRING";
            }
            else if (info.ToUpper() == "OCTET STRINGHEX" || info.ToUpper() == "OCTET STRING HEX")
            {
                info = "OCTETSTRINGHEX";
            }
            else if (info.ToUpper() == "IP ADDRESS")
            {
                info = "IPADDRESS";
            }
            else if (info.ToUpper() == "GAUGE32")
            {
                info = "GAUGE";
            }
            else if (info.ToUpper() == "OBJECT IDENTIFIER" || info.ToUpper() == "OBJECTID")
            {
                info = "OID";
            }

            return info;
        }
        
        /// <summary>
        /// Reduces a normalized type to "String" or "Integer". Unlisted names fall to Integer, so
        /// "Integer32" and an empty type after stripping both give "Integer". Calling
        /// RemoveTypeFromMibInfo on a single-line key here only trims it.
        /// </summary>
        private string ConvertMibInfoToStringType(string info)
        {
            if (string.IsNullOrEmpty(info))
                return "";

            info = this.RemoveTypeFromMibInfo(info);
            switch (info.ToUpper())
            {
                case "INT":
                    return "Integer";
                case "UINT":
                    return "Integer";
                case "OCTETSTRING":
                    return "String";
                case "OCTETSTRINGHEX":
                    return "String";
                case "OID":
                    return "String";
                case "IPADDRESS":
                    return "String";
                case "GAUGE":
                    return "Integer";
                case "TIMETICKS":
                    return "Integer";
                case "COUNTER32":
                    return "Integer";
                case "COUNTER64":
                    return "Integer";
                case "OPAQUE":
                    return "String";
                default:
                    return "Integer";
            }
        }
        
        /// <summary>
        /// Handles the per-row delete button, whose Tag property carries the row's item.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;

            TagIntegrationSnmpItem item = btn.Tag as TagIntegrationSnmpItem;
            if (item == null)
                return;

            this.tags.Remove(item);
        }

        private void btnDeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteSelectedItems();
        }
        
        private void dgItemsKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                this.DeleteSelectedItems();
            }
        }

        private void DeleteSelectedItems()
        {
            // The selection is copied first because removing rows from tags changes
            // dgItems.SelectedItems while it would still be enumerated.
            var arr = new List<TagIntegrationSnmpItem>();
            foreach (var itemObj in this.dgItems.SelectedItems)
            {
                arr.Add((TagIntegrationSnmpItem)itemObj);
            }

            foreach (var item in arr)
                this.tags.Remove(item);
        }

        private void DgItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The bulk delete button is enabled only while at least one row is selected.
            this.btnDeleteSelected.IsEnabled = this.dgItems.SelectedItems.Count > 0;
        }

        private void MibTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string info;
            TreeNode node;
            MibNode mib;
            TreeView tsender;
            bool? showCheckbox;

            tsender = sender as TreeView;
            if (tsender == null)
                return;

            // Selects the node under the pointer so that clicks and drags act on it.
            node = tsender.GetNodeAt(e.X, e.Y);
            if (node == null)
                return;

            tsender.SelectedNode = node;
            mib = node as MibNode;
            if (mib == null)
                return;

            // A double-click adds the node's items only while checkboxes are hidden; a null
            // checkbox state counts as shown.
            if (e.Clicks == 2)
            {
                showCheckbox = this.ckbShowCheckbox.IsChecked;
                if (showCheckbox == null || showCheckbox.Value)
                    return;

                List<TagIntegrationSnmpItem> items = this.SearchAllNodes(mib);
                if (items == null)
                    return;

                foreach (var item in items)
                    this.tags.Add(item);
                return;
            }

            info = $"{mib.Text.Trim()}\n";
            // Nodes from the MIB file show their trimmed description lines, while walked nodes
            // show their value, type and OID instead.
            if (string.IsNullOrEmpty(mib.WalkInfo))
            {
                info = info + string.Join("\r\n", mib.Description.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
            }
            else
            {
                info = info + string.Join("\r\n", mib.WalkInfo.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
            }
            this.tbNodeInfo.Text = info;

            showCheckbox = this.ckbShowCheckbox.IsChecked;
            if (showCheckbox == null || showCheckbox.Value)
                return;

            // The drag carries the node under the "TreeNode" format name, which DgItemsDrop looks
            // for. No drag starts while checkboxes are shown.
            DataObject dragInfo = new DataObject("TreeNode", node);
            tsender.DoDragDrop(dragInfo, System.Windows.Forms.DragDropEffects.Move);
        }

        private void DgItemsDrop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent("TreeNode"))
            {
                // The dropped node is expanded and added exactly as the Add button would do it.
                MibNode mib = e.Data.GetData("TreeNode") as MibNode;
                if (mib != null)
                {
                    List<TagIntegrationSnmpItem> items = this.SearchAllNodes(mib);
                    if (items == null)
                        return;

                    foreach (var item in items)
                        this.tags.Add(item);
                }
            }
        }

        /// <summary>
        /// Configure the Kernel.Tag Tags
        /// </summary>
        public bool ConfigurateTags()
        {
            // Returns false when no document is selected. Otherwise FillComm is called on every
            // item, and the items whose names the chosen manager does not hold yet are counted as
            // new tags.
            TagManager currManager;
            TagIntegrationSnmpItem currItem;
            int tagNums = 0;

            if (this.cbDocuments.SelectedItem == null)
                return false;

            currManager = TagManager.GetManager(this.cbDocuments.SelectedItem.ToString(), false);
            tagNums = 0;
            foreach (var item in this.Tags)
            {
                currItem = item;
                currItem.FillComm();
                if (currManager.CheckExists(currItem.TagName) == false)
                    tagNums++;
            }

            // If the license does not allow that many new tags, the user is warned: No cancels the
            // OK, while Yes continues.
            if (LicenseInfo.CanCreateNewTag(tagNums) == false)
            {
                if (CustomMessageBox.Show(StringTable.TagIntegrationDlg_TagLimitWarning, StringTable.TagIntegrationDlg_TagLimitTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only items with a non-empty tag name and at least six '¨'-separated fields in
        /// Item. Fields 1, 2 and 5 are used.
        /// </summary>
        private TagIntegrationSnmpItem DriverItemToTagItem(IDriverItem item)
        {
            string[] arr;
            string objID;
            string comm;
            string objLabel;
            ITag fnd;
            string objDef;

            if (item == null)
                return null;

            if (string.IsNullOrEmpty(item.Tag))
                return null;

            arr = item.Item.Split('¨');
            if (arr.Length <= 5)
                return null;

            comm = arr[1];
            objID = arr[2];
            objDef = arr[5];
            // The type label defaults to Integer unless a runtime tag of the same name exists and
            // is not a dummy, in which case its StringType is used.
            objLabel = "Integer";

            fnd = TagManager.GetRuntimeTagFromTagName(item.Tag) as ITag;
            if (fnd != null && TagManager.IsDummyTag(fnd) == false)
                objLabel = fnd.StringType;

            return new TagIntegrationSnmpItem(item.Tag, objDef, objID, objLabel, comm);
        }
        
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // The document is stored before the license check, so TagDocument is set even when the
            // user declines the warning and the dialog stays open.
            this.resultDoc = this.cbDocuments.SelectedItem?.ToString();
            if (this.ConfigurateTags() == true)
            {
                this.DialogResult = true;
                this.FinishDialog();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.FinishDialog();
        }

        /// <summary>
        /// Shared by OK and Cancel. It unhooks the expand handler so the tree no longer calls into
        /// this dialog, and drops the builder, address and passwords before closing.
        /// </summary>
        private void FinishDialog()
        {
            this.mibTree.AfterExpand -= this.TvMibTreeViewLoader_AfterExpand;
            this.mibTreeBuilder = null;
            this.ip = null;
            this.authPass = null;
            this.privPass = null;
            this.Close();
        }
        #endregion
    }
}
