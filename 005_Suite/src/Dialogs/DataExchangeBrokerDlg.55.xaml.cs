/*
 * Lazily walks a namespace node tree depth-first, yielding only Variable nodes in pre-order.
 */
using ServiceCommonTypes;
using ServiceCommonTypes.DataExchange;
using Ookii.Dialogs.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private static IEnumerable<NamespaceNodeMetadata> FlattenNodes(IEnumerable<NamespaceNodeMetadata> nodes)
        {
            // A null collection, whether top-level or a node's Children, yields nothing rather
            // than failing.
            foreach (var node in nodes ?? Enumerable.Empty<NamespaceNodeMetadata>())
            {
                if (node == null)
                    continue;

                if (node.NodeType == NamespaceNodeType.Variable)
                    yield return node;

                // Children of every node are searched, so Variables under non-Variable parents are
                // still found.
                foreach (var child in FlattenNodes(node.Children))
                {
                    yield return child;
                }
            }
        }
    }
}
