/*
 * Finds and selects the logical-tree node for an editor path and an item. Each selectItem overload
 * gets the editor node from getEditorNode. When the editor includes documents in the tree, it
 * narrows the search to a document or comm-host child. It then builds an EditorReference from the
 * item and compares it with the child nodes. A match is passed to showItem and selected. DoWork is
 * a background polling loop that forwards changes of the path or item to SelectDocumentNode on the
 * UI dispatcher.
 */
using AvalonDock;
using ConfigSuite.Configuration;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Tunnel.Nodes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using System.Threading;
using System.Windows.Threading;

namespace Suite.Controls
{
	/// <summary>
	/// Interaction logic for LogicalTreeView.xaml
	/// </summary>
	public partial class LogicalTreeView : Grid
	{
		/// <summary>
		/// Document children are looked up by the converted full name with backslashes turned into
		/// forward slashes, so a full name of "Folder\Doc" is searched as "Folder/Doc".
		/// </summary>
		public LogicalTreeNodeDocument getDocNode(LogicalTreeNodeEditor editorNode, string sPath)
		{
			string text = Paths.GetFullNameFromPath(sPath).Replace('\\', '/');
			return editorNode.FindChildByName(text) as LogicalTreeNodeDocument;
		}

		/// <summary>
		/// Unlike getDocNode, the name is passed to FindChildByName exactly as given, with no path
		/// conversion.
		/// </summary>
		public LogicalTreeNodeCommHost getNodeCommHost(LogicalTreeNodeEditor editorNode, string sPath)
		{
			return editorNode.FindChildByName(sPath) as LogicalTreeNodeCommHost;
		}

		public void selectItem(string sPath)
		{
			LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
			if (editorNode == null)
			{
				return;
			}
			// Returns early when the editor is missing or keeps documents out of the logical tree.
			if (!editorNode.Editor.IncludeDocsInLogicalTree)
			{
				return;
			}
			getDocNode(editorNode, sPath);
		}

		public void selectItem(string sPath, object oItem)
		{
			LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
			if (editorNode == null)
			{
				return;
			}
			// Without document nodes in the tree, items are searched directly under the editor
			// node.
			LogicalTreeNodeBase parentNode = editorNode;
			if (editorNode.Editor.IncludeDocsInLogicalTree)
			{
				LogicalTreeNodeDocument docNode = getDocNode(editorNode, sPath);
				if (docNode == null)
				{
					return;
				}
				parentNode = docNode;
			}
			EditorReference editorReference = null;
			// For a GenericDocProperty, the reference comes from its Document, not from the
			// property itself; any other item yields a reference only if it is an
			// IReferencedObject, else it stays null.
			if (oItem is GenericDocProperty)
			{
				if (((GenericDocProperty)oItem).Document is IReferencedObject)
				{
					editorReference = ((IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();
				}
			}
			else if (oItem is IReferencedObject)
			{
				editorReference = ((IReferencedObject)oItem).GetEditorReference();
			}
			LogicalTreeNodeBase logicalTreeNodeBase = null;
			// Scans direct children only, and the first logical object or tunnel item whose
			// reference compares equal wins.
			foreach (LogicalTreeNodeBase item in parentNode.Items)
			{
				if (item is LogicalTreeNodeLogicalObject && ((LogicalTreeNodeLogicalObject)item).LogicalObjectReference.CompareTo(editorReference) == 0)
				{
					logicalTreeNodeBase = item;
					break;
				}
				if (item is TunnelItemNode && ((TunnelItemNode)item).GetReference().CompareTo(editorReference) == 0)
				{
					logicalTreeNodeBase = item;
					break;
				}
			}
			if (logicalTreeNodeBase != null)
			{
				showItem(logicalTreeNodeBase);
				logicalTreeNodeBase.IsSelected = true;
			}
		}

		/// <summary>
		/// Runs until ConfigHelper.threadState turns false, checking every 10 ms.
		/// </summary>
		private void DoWork(object sender, DoWorkEventArgs e)
		{
			string text = "";
			object lastItem = null;
			while (ConfigHelper.threadState)
			{
				if (ThreadHelper.CanExecuteSecondaryThreads)
				{
					// Tracks the last path and item it saw, so SelectDocumentNode is queued once
					// per change rather than on every pass; an empty path alone never triggers it.
					if ((!string.IsNullOrEmpty(sPath) && text != sPath) || (oItem != null && lastItem != oItem))
					{
						text = sPath;
						lastItem = oItem;
						// BeginInvoke queues the selection on the control's UI thread, because
						// this loop runs on a secondary thread.
						base.Dispatcher.BeginInvoke(new Action(SelectDocumentNode));
					}
				}
				Thread.Sleep(10);
			}
		}

		public void selectItem(string sPath, string serverName, object oItem)
		{
			LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
			if (editorNode == null)
			{
				return;
			}
			LogicalTreeNodeBase parentNode = editorNode;
			if (editorNode.Editor.IncludeDocsInLogicalTree)
			{
				// With documents included, serverName picks the comm-host node, and its document
				// children are searched one level deeper.
				LogicalTreeNodeCommHost logicalTreeNodeCommHost = getNodeCommHost(editorNode, serverName);
				if (logicalTreeNodeCommHost == null)
				{
					return;
				}
				parentNode = logicalTreeNodeCommHost;
			}
			EditorReference editorReference = null;
			if (oItem is GenericDocProperty)
			{
				if (((GenericDocProperty)oItem).Document is IReferencedObject)
				{
					editorReference = ((IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();
				}
			}
			else if (oItem is IReferencedObject)
			{
				editorReference = ((IReferencedObject)oItem).GetEditorReference();
			}
			LogicalTreeNodeBase logicalTreeNodeBase = null;
			foreach (LogicalTreeNodeBase childNode in parentNode.Items)
			{
				LogicalTreeNodeDocument logicalTreeNodeDocument = childNode as LogicalTreeNodeDocument;
				if (logicalTreeNodeDocument == null)
				{
					continue;
				}
				foreach (LogicalTreeNodeBase documentChild in logicalTreeNodeDocument.Items)
				{
					LogicalTreeNodeLogicalObject logicalObject = documentChild as LogicalTreeNodeLogicalObject;
					if (logicalObject != null && logicalObject.LogicalObjectReference.CompareTo(editorReference) == 0)
					{
						logicalTreeNodeBase = logicalObject;
						// This break leaves only the inner loop, so later documents are still
						// scanned, and a match found there replaces an earlier one; the
						// tunnel-item loop can also overwrite a logical-object match.
						break;
					}
				}
				for (int num = 0; num < logicalTreeNodeDocument.Items.Count; num++)
				{
					TunnelItemNode tunnelItemNode = logicalTreeNodeDocument.Items[num] as TunnelItemNode;
					if (tunnelItemNode != null && tunnelItemNode.GetReference().CompareTo(editorReference) == 0)
					{
						logicalTreeNodeBase = tunnelItemNode;
						break;
					}
				}
			}
			if (logicalTreeNodeBase != null)
			{
				showItem(logicalTreeNodeBase);
				logicalTreeNodeBase.IsSelected = true;
			}
		}

		protected void showItem(LogicalTreeNodeBase item)
		{
			// Only nodes with a parent that are logical objects or tunnel items are scrolled into
			// view; callers still set IsSelected on any other node.
			if (item.Parent != null && (item is LogicalTreeNodeLogicalObject || item is TunnelItemNode))
			{
				scrollItemIntoView(item);
			}
		}
	}
}
