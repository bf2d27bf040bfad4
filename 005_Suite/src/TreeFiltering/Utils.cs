/*
 * Filters a tree's collection view by the text in a box, and renames a Studio document node,
 * reporting the outcome as a flag and a message. TreeFilter copies the box text into m_FilterText
 * and refreshes the view on each change, but only while the shared LogicalTreeView.EnableFilter
 * flag is true. The view's predicate clears that flag every time it runs. TryRenameNode decides
 * success by reading the node's name again after the rename.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Suite.Controls;

namespace TreeFiltering
{
    internal class TreeFilter
    {
        private System.ComponentModel.ICollectionView m_CollectionView;
        private TextBox m_TextBox;
        private string m_FilterText;

        public TreeFilter(System.ComponentModel.ICollectionView oColView, TextBox oTxtBox)
        {
            m_CollectionView = oColView;
            m_TextBox = oTxtBox;

            m_TextBox.TextChanged += (a, c) =>
            {
                if (!Suite.Controls.LogicalTreeView.EnableFilter)
                    return;
                m_FilterText = m_TextBox.Text;
                m_CollectionView.Refresh();
            };
            m_FilterText = m_TextBox.Text;
            m_CollectionView.Filter = (obj) =>
            {
                Suite.Controls.LogicalTreeView.EnableFilter = false;
                if (!(obj is Suite.Controls.LogicalTreeNodeBase))
                    return false;
                string sName = (obj as Suite.Controls.LogicalTreeNodeBase).NodeName;
                if (string.IsNullOrEmpty(sName))
                    return false;
                // The match is a case-insensitive substring test, so "doc" keeps "MyDocument". An
                // empty filter keeps every node that has a name.
                return sName.IndexOf(m_FilterText, 0, StringComparison.InvariantCultureIgnoreCase) > -1;
            };
        }
    }
}

namespace DocumentRenaming
{
    internal abstract class DocumentRenamer
    {
        public static bool TryRenameNode(Suite.Controls.StudioTreeNode node, string newName, bool isSave, out string sErrorMessage)
        {
            if (node == null)
            {
                sErrorMessage = "The Studio document node is unavailable.";
                return false;
            }

            string oldName = node.NodeName;
            // A null name becomes empty and surrounding spaces are removed, so "  Report " is
            // applied and compared as "Report".
            string name = (newName ?? "").Trim();

            try
            {
                node.RenameSafely(name, isSave);
                // Success requires an exact ordinal match of the node's name after the call,
                // whatever RenameSafely itself did.
                if (string.Equals(node.NodeName, name, StringComparison.Ordinal))
                {
                    sErrorMessage = "";
                    return true;
                }

                sErrorMessage = node.InvalidName || node.SameName
                    ? "Studio rejected the document name '" + name + "'."
                    : "Studio did not rename '" + oldName + "' to '" + name + "'.";
                return false;
            }
            catch (Exception ex)
            {
                // Outside a save, exceptions propagate to the caller. During a save, the exception
                // becomes the returned error message instead.
                if (!isSave)
                    throw;
                sErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
