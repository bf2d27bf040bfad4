/*
 * Flattens a tree of namespace node metadata lazily into a depth-first, pre-order sequence of
 * BrowseNode items, each tagged with its nesting depth.
 */
using ServiceCommonTypes;
using ServiceCommonTypes.DataExchange;
using Suite.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private static IEnumerable<BrowseNode> EnumerateNodes(
            IEnumerable<NamespaceNodeMetadata> nodes,
            int depth)
        {
            // A null collection yields nothing.
            foreach (var node in nodes ?? Enumerable.Empty<NamespaceNodeMetadata>())
            {
                // Null entries are skipped, and so are any subtrees under them.
                if (node == null)
                    continue;

                yield return new BrowseNode(node, depth);

                // Children get depth + 1, so a root passed at 0 gives its child 1 and its
                // grandchild 2.
                foreach (var child in EnumerateNodes(node.Children, depth + 1))
                    yield return child;
            }
        }
    }
}
