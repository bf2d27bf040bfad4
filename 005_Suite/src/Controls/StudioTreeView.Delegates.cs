/*
 * Declares the delegate types the tree view uses to report document creation, deletion and
 * renaming, name updates, HTML export progress and project opening, plus a private helper that
 * walks every node below a given parent.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Collections.Generic;



using ConfigSuite;

using AvalonDock;


namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        public delegate void DocCreatedDelegate(string sPath);
        public delegate void DocDeletedDelegate(string sPath, bool bIsFolder);
        public delegate void DocRenamedDelegate(string sOldPath, string sNewPath, bool bIsFolder);


        public delegate void UpdateDocName(StudioTreeNode node);



        /// <summary>
        /// Yields descendants depth-first in pre-order, each child before its own subtree. The
        /// parent itself is not yielded, a leaf yields nothing, and items that are not
        /// StudioTreeNode are skipped along with everything beneath them.
        /// </summary>
        private static IEnumerable<StudioTreeNode> EnumerateNodes(StudioTreeNode parent)
        {
            foreach (StudioTreeNode child in parent.Items.OfType<StudioTreeNode>())
            {
                yield return child;
                foreach (StudioTreeNode d in EnumerateNodes(child))
                {
                    yield return d;
                }
            }
        }

        /// <summary>
        /// The finalize flag defaults to false when callers omit it.
        /// </summary>
        public delegate void UpdateSaveHTMLDocsHandler(string documentName, string obejctName, bool finalize = false);
        public delegate void StartSaveHTMLDocsHandler(int numberOfDocuments);


        public delegate void OpenProjectEventHandler(object sender, RoutedEventArgs args);
    }
}
