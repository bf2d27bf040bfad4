/*
 * Selects the tree node that matches the current item. It finds the editor node for sPath, moves
 * down to that path's document node when the editor shows documents in the logical tree, and
 * derives an editor reference from oItem. It then scans the children for a node whose reference
 * compares equal. It reads the sPath and oItem fields, so they must be set before it runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using AvalonDock;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Model;
using Tunnel.Nodes;

namespace Suite.Controls {
  /// <summary>
  /// Logica di interazione per LogicalTreeView.xaml
  /// </summary>
  public partial class LogicalTreeView : Grid {
    void SelectDocumentNode() {
      // If no editor node matches sPath, the method returns and the selection stays as it was.
      LogicalTreeNodeEditor root = getEditorNode(sPath);
      if (root == null)
        return;
      LogicalTreeNodeBase scenario = root;
      // When documents are included, objects sit under a document node instead of directly under
      // the editor node, so the search starts one level lower.
      if (root.Editor.IncludeDocsInLogicalTree) {
        LogicalTreeNodeDocument docNode = getDocNode(root, sPath);
        if (docNode == null)
          return;
        scenario = docNode;
      }
      Kernel.Messages.EditorReference an = null;
      if (oItem != null) {
        // A document property wraps a document, and the reference comes from that wrapped
        // document. The reference stays null when neither shape applies.
        if (oItem is GenericDocProperty) {
          if (((GenericDocProperty)oItem).Document is Kernel.Tag.IReferencedObject)
            an = ((Kernel.Tag.IReferencedObject)((GenericDocProperty)oItem).Document).GetEditorReference();
        }
        else if (oItem is Kernel.Tag.IReferencedObject)
          an = ((Kernel.Tag.IReferencedObject)oItem).GetEditorReference();
      }
      LogicalTreeNodeBase found = null;

      using (IEnumerator<LogicalTreeNodeBase> nodeEnumerator = scenario.Items.GetEnumerator()) {
        while (nodeEnumerator.MoveNext()) {
          LogicalTreeNodeBase treeNode = nodeEnumerator.Current;
          if (treeNode is LogicalTreeNodeLogicalObject) {
            if (((LogicalTreeNodeLogicalObject)treeNode).LogicalObjectReference.CompareTo(an) == 0) {
              found = treeNode;
              break;
            }
          }
          if (treeNode is TunnelItemNode) {
            if (((TunnelItemNode)treeNode).GetReference().CompareTo(an) == 0) {
              found = treeNode;
              break;
            }
          }
          // A matching tag vector is never selected itself; only its direct children are compared.
          if (treeNode is TagVectorNode && ((TagVectorNode)treeNode).GetEditorReference().CompareTo(an) == 0)
            foreach (LogicalTreeNodeBase ltn in treeNode.Items) {
              if (ltn is LogicalTreeNodeLogicalObject) {
                if (((LogicalTreeNodeLogicalObject)ltn).LogicalObjectReference.CompareTo(an) == 0) {
                  found = ltn;
                  // This break leaves only the inner foreach, and the outer scan keeps running.
                  break;
                }
              }
              if (ltn is TagVectorNode) {
                if (((TagVectorNode)ltn).GetEditorReference().CompareTo(an) == 0) {
                  found = ltn;
                  break;
                }
              }
            }
        }
      }
      // showItem runs before the node is marked selected.
      if (found != null) {
        showItem(found);
        found.IsSelected = true;
      }
    }
  }
}
