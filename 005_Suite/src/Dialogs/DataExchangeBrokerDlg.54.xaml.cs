/*
 * Flattens a namespace node tree into a pre-order list tagged by depth, keeping only nodes that
 * match the search text or have a matching descendant.
 */
using System.Collections.Generic;
using System.Linq;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        private static IEnumerable<BrowseNode> WalkNodes(IEnumerable<ServiceCommonTypes.DataExchange.NamespaceNodeMetadata> nodes, int depth, string searchText)
        {
            foreach (var node in nodes ?? Enumerable.Empty<ServiceCommonTypes.DataExchange.NamespaceNodeMetadata>())
            {
                if (node == null)
                    continue;
                var item = new BrowseNode(node, depth);
                // Children are materialized first so their count can decide whether this node is
                // kept, even when the node itself does not match.
                var children = WalkNodes(node.Children, depth + 1, searchText).ToList();
                if (MatchesNamespaceNode(item, searchText) || children.Count > 0)
                {
                    // Parent comes before its kept descendants, which sit one depth level deeper.
                    yield return item;
                    foreach (var child in children)
                        yield return child;
                }
            }
        }
    }
}
