/*
 * Builds a TreeView hierarchy from MIB files read through a MibSharp loader. Loading a file adds
 * its directory to the loader's search directories. Each symbol holding an object identifier value
 * then becomes a node under its OID parent, and any ancestors defined in the same MIB are created
 * recursively. Values whose parent lies outside that MIB hang directly under the single "Mibs"
 * root. The root is reused, so nodes accumulate across loads until ClearTree empties everything.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MibBrowser;

namespace MibTreeBuilding
{
	internal class MibTreeBuilder
	{
		private TreeView treeView;
		private MibNode rootNode;
		private Dictionary<global::MibSharp.MibValueSymbol, global::MibBrowser.MibNode> symbolNodes;
		private global::MibSharp.MibLoader loader;

		protected internal MibTreeBuilder(TreeView n)
		{
			this.rootNode = new global::MibBrowser.MibNode("Mibs", null);
			this.symbolNodes = new Dictionary<global::MibSharp.MibValueSymbol, global::MibBrowser.MibNode>();
			this.loader = new global::MibSharp.MibLoader();
			this.treeView = n;
		}

		protected internal void LoadMibFile(string n)
		{
			// The root is re-attached only when the view no longer shows it, so nodes from earlier
			// loads stay visible.
			this.ResetTree();
			string directory = Directory.GetParent(n).FullName;
			if (!this.loader.HasDir(directory))
			{
				this.loader.AddDir(directory);
			}
			global::MibSharp.Mib mib;
			if (File.Exists(n))
			{
				using (StreamReader reader = new StreamReader(n))
				{
					mib = this.loader.Load(reader);
				}
			}
			else
			{
				// A string that is not an existing file goes to the loader's string overload of
				// Load instead.
				mib = this.loader.Load(n);
			}
			// Repainting is suspended while many nodes are added.
			this.treeView.BeginUpdate();
			foreach (global::MibSharp.MibSymbol symbol in mib.Symbols)
			{
				this.AddSymbol(symbol);
			}
			this.treeView.EndUpdate();
		}

		private void ResetTree()
		{
			if (this.treeView.Nodes.Count == 0 || !this.treeView.Nodes[0].Equals(this.rootNode))
			{
				this.treeView.Nodes.Clear();
				this.symbolNodes.Clear();
				this.treeView.Nodes.Add(this.rootNode);
			}
		}

		public void ClearTree()
		{
			this.treeView.Nodes.Clear();
			// The root object is kept but emptied, so the next ResetTree finds an empty view and
			// re-adds the empty root.
			this.rootNode.Nodes.Clear();
			this.symbolNodes.Clear();
		}

		private void AddSymbol(global::MibSharp.MibSymbol n)
		{
			global::MibSharp.MibValueSymbol mibValueSymbol = n as global::MibSharp.MibValueSymbol;
			if (mibValueSymbol == null)
				return;
			global::MibSharp.Value.ObjectIdentifierValue objectIdentifierValue = mibValueSymbol.Value as global::MibSharp.Value.ObjectIdentifierValue;
			if (objectIdentifierValue == null)
				return;
			this.GetOrCreateNode(objectIdentifierValue);
		}

		private MibNode GetOrCreateNode(global::MibSharp.Value.ObjectIdentifierValue n)
		{
			MibNode parentNode;
			if (this.HasParentInSameMib(n))
			{
				parentNode = this.GetOrCreateNode(n.Parent);
			}
			else
			{
				parentNode = this.rootNode;
			}
			// An existing child with an equal value is returned before the Add into symbolNodes,
			// so reloading the same symbol reuses its node.
			foreach (MibNode childNode in parentNode.Nodes)
			{
				if (childNode.Value.Equals(n))
				{
					return childNode;
				}
			}
			MibNode newNode = new MibNode(n.Name + " (" + n.Value + ")", n);
			parentNode.Nodes.Add(newNode);
			this.symbolNodes.Add(n.Symbol, newNode);
			return newNode;
		}

		/// <summary>
		/// Returns true only when both values have symbols bound to MIBs and those MIBs are equal;
		/// otherwise the recursion stops and the node attaches to the root.
		/// </summary>
		private bool HasParentInSameMib(global::MibSharp.Value.ObjectIdentifierValue n)
		{
			global::MibSharp.Value.ObjectIdentifierValue parent = n.Parent;
			if (n.Symbol == null || n.Symbol.Mib == null)
			{
				return false;
			}
			if (parent == null || parent.Symbol == null || parent.Symbol.Mib == null)
			{
				return false;
			}
			return parent.Symbol.Mib.Equals(n.Symbol.Mib);
		}
	}
}
