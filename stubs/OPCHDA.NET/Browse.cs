// Stand-in for the OPC HDA client library's browsing (see OPCHDA.NET.csproj): the list of the servers
// this machine has, a browser over a server's item IDs, and the tree that shows them in a Windows Forms
// TreeView, one node a part of the dotted item ID ("Tank1.Level": node Tank1 holding Level).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OPC;

namespace OPCHDA.NET
{
    public class OpcHDAServerBrowser
    {
        private readonly string host;

        public OpcHDAServerBrowser() : this("")
        {
        }

        public OpcHDAServerBrowser(string host)
        {
            this.host = host;
        }

        /// <summary>
        /// The ProgIDs of this machine's servers; another host can't be reached.
        /// </summary>
        public int GetServerList(ref string[] servers)
        {
            if (!OpcHDAServer.IsLocalHost(host))
                return HRESULTS.RPC_S_SERVER_UNAVAILABLE;
            servers = OpcHDAServer.ProgIds;
            return HRESULTS.S_OK;
        }
    }

    public class OPCHDABrowser
    {
        internal OPCHDABrowser(string[] itemIDs)
        {
            ItemIDs = itemIDs;
        }

        internal string[] ItemIDs { get; }
    }

    public class ShowHDABrowseTree : IDisposable
    {
        private OPCHDABrowser browser;
        private TreeView tree;

        public ShowHDABrowseTree(OPCHDABrowser browser, TreeView tree)
        {
            this.browser = browser;
            this.tree = tree;
        }

        /// <summary>
        /// Fills the tree with the browser's items.
        /// </summary>
        public int Show()
        {
            if (browser == null || tree == null)
                return HRESULTS.E_FAIL;
            tree.BeginUpdate();
            tree.Nodes.Clear();
            foreach (string itemID in browser.ItemIDs.OrderBy(id => id, StringComparer.Ordinal))
            {
                TreeNodeCollection nodes = tree.Nodes;
                foreach (string part in itemID.Split('.'))
                {
                    TreeNode node = null;
                    foreach (TreeNode child in nodes)
                    {
                        if (child.Text == part)
                            node = child;
                    }
                    if (node == null)
                        nodes.Add(node = new TreeNode(part));
                    nodes = node.Nodes;
                }
            }
            tree.EndUpdate();
            return HRESULTS.S_OK;
        }

        public void Dispose()
        {
            browser = null;
            tree = null;
        }
    }
}
