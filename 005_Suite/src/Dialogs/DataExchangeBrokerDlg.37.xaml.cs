/*
 * Works out how namespace nodes in the browse grid relate to consume mappings and bulk plans for
 * the selected connection, and shows the result as a link status on each row. RefreshLinkStatuses
 * sends each row through AnalyzeNode, which collects matching snapshots, removes duplicates and
 * passes them to the leaf or structure analyzer, then ApplyLinkStatus sets the row's text and
 * colours. The static helpers compare slash-separated paths without regard to case, and turn paths
 * into dotted names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Kernel.DataExchange;
using Kernel.Tag;
using Ookii.Dialogs.Wpf;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Expands each selected row into its whole metadata subtree, then keeps one entry per
        /// normalized path, ignoring case. This way a node covered by two selected parents, or
        /// selected directly, appears only once.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ServiceCommonTypes.DataExchange.NamespaceNodeMetadata> GetGroupedSelectedNodes()
        {
            return dgNamespaceBrowse.SelectedItems.OfType<BrowseNode>()
                .SelectMany(a => FlattenNodes(new[] { a.GetMetadata() }))
                .GroupBy(a => ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(a?.FullPath), StringComparer.OrdinalIgnoreCase)
                .Select(a => a.First())
                .ToList();
        }

        private System.Collections.Generic.IReadOnlyList<ServiceCommonTypes.DataExchange.NamespaceNodeMetadata> GetFilteredNodeMetadata()
        {
            return BrowseRows
                .Where(a => a?.GetNodeType() == ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable && a.GetMetadata() != null)
                .Select(a => a.GetMetadata())
                .ToList();
        }

        /// <summary>
        /// Uses the focused row if it is a variable; otherwise it takes the first variable in the
        /// multi-selection, or null if there is none.
        /// </summary>
        private BrowseNode GetFirstVariableSelection()
        {
            BrowseNode a = dgNamespaceBrowse.SelectedItem as BrowseNode;
            if (a?.GetNodeType() == ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable)
            {
                return a;
            }

            return dgNamespaceBrowse.SelectedItems.OfType<BrowseNode>()
                .FirstOrDefault(a => a?.GetNodeType() == ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable);
        }

        /// <summary>
        /// Same order as GetFirstVariableSelection, but it tests whether the structure is linkable
        /// instead of whether the node is a variable.
        /// </summary>
        private BrowseNode GetFirstLinkableSelection()
        {
            BrowseNode a = dgNamespaceBrowse.SelectedItem as BrowseNode;
            if (a != null && Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(a.GetMetadata()))
            {
                return a;
            }

            return dgNamespaceBrowse.SelectedItems.OfType<BrowseNode>()
                .FirstOrDefault(a => Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(a.GetMetadata()));
        }

        /// <summary>
        /// Loads the project tags once when none are passed, so the analysis of each row does not
        /// reload them.
        /// </summary>
        private void RefreshLinkStatuses(System.Collections.Generic.IReadOnlyList<Kernel.Tag.ITag> a = null)
        {
            if (a == null)
            {
                a = GetProjectTags().ToList();
            }

            foreach (var b in BrowseRows)
            {
                Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis c = AnalyzeNode(b, a);
                ApplyLinkStatus(b, c);
            }

            // Calling Refresh is needed because the rows' status properties are changed in place,
            // and the grid would otherwise keep showing the old values.
            dgNamespaceBrowse?.Items.Refresh();
        }

        /// <summary>
        /// Returns an empty analysis for a null node, when no connection is selected, or for a
        /// structure that cannot be linked. Variables get a leaf analysis. Linkable structures get
        /// a structure analysis over the non-blank full paths of their flattened subtree.
        /// </summary>
        private Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis AnalyzeNode(BrowseNode a, System.Collections.Generic.IReadOnlyList<Kernel.Tag.ITag> c = null)
        {
            if (a == null)
            {
                return new Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis();
            }

            string d = GetSelectedConnectionName();
            if (string.IsNullOrWhiteSpace(d))
            {
                return new Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis();
            }

            System.Collections.Generic.IReadOnlyList<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot> e = CollectConsumeSnapshots(
                a,
                d,
                c ?? GetProjectTags().ToList());
            if (a.GetNodeType() == ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable)
            {
                return Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.AnalyzeLeaf(d, a.FullPath, e);
            }

            if (!Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(a.GetMetadata()))
            {
                return new Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis();
            }

            var i = FlattenNodes(new[] { a.GetMetadata() })
                .Select(a => a.FullPath)
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .ToList();
            return Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.AnalyzeStructure(
                d,
                a.FullPath,
                i,
                e);
        }

        /// <summary>
        /// Joins direct consume mappings with bulk-plan entries for the node, so the same local
        /// mapping may come from both sources; DeduplicateSnapshots merges them.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot> CollectConsumeSnapshots(BrowseNode a, string c, System.Collections.Generic.IReadOnlyList<Kernel.Tag.ITag> d)
        {
            if (a == null || string.IsNullOrWhiteSpace(c))
            {
                return System.Array.Empty<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot>();
            }

            var e = new System.Collections.Generic.List<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot>();
            e.AddRange(ConsumeMappings(a, c, d));
            e.AddRange(BulkPlans(a, c));
            return DeduplicateSnapshots(e);
        }

        /// <summary>
        /// A bulk plan item with a blank remote path matches every path. Otherwise the path in c
        /// must equal the item's remote path or lie under it.
        /// </summary>
        private static bool MatchesRemotePath(Kernel.DataExchange.DataExchangeBulkPlanItem a, string c)
        {
            if (a == null)
            {
                return false;
            }

            string d = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(a.MappingRemotePath);
            if (string.IsNullOrWhiteSpace(d))
            {
                return true;
            }

            return IsPathUnder(c, d);
        }

        /// <summary>
        /// Keeps one snapshot per local mapping key, ignoring case, and keeps the order in which
        /// keys first appear. A later snapshot replaces the stored one unless the stored one is
        /// resolved and the new one is not. So among duplicates the last resolved one wins, or the
        /// last one if none is resolved.
        /// </summary>
        private static System.Collections.Generic.IReadOnlyList<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot> DeduplicateSnapshots(System.Collections.Generic.IEnumerable<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot> a)
        {
            var c = new Dictionary<string, Kernel.DataExchange.DataExchangeConsumeMappingSnapshot>(StringComparer.OrdinalIgnoreCase);
            var d = new List<string>();
            foreach (Kernel.DataExchange.DataExchangeConsumeMappingSnapshot i in a ?? Enumerable.Empty<Kernel.DataExchange.DataExchangeConsumeMappingSnapshot>())
            {
                if (i is null)
                {
                    continue;
                }

                // Works on a clone that carries a key. When that key is blank, it is built from
                // the connection, the remote path and the local path.
                Kernel.DataExchange.DataExchangeConsumeMappingSnapshot l = Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.CloneWithKey(i);
                string p = l.LocalMappingKey;
                if (string.IsNullOrWhiteSpace(p))
                {
                    p = Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.BuildLocalMappingKey(l.ConnectionName, l.RemotePath, l.LocalPath);
                }
                if (!c.ContainsKey(p))
                {
                    d.Add(p);
                }

                if (!c.TryGetValue(p, out Kernel.DataExchange.DataExchangeConsumeMappingSnapshot s) ||
                    IsMappingResolved(l.State) ||
                    !IsMappingResolved(s.State))
                {
                    c[p] = l;
                }
            }

            return d.Where(c.ContainsKey).Select(a => c[a]).ToList();
        }

        /// <summary>
        /// Returns the part of path c below base a. An empty string means c is blank, equal to a,
        /// or outside a, and a blank base returns c whole. For example, base "Plant/Line1" with
        /// "Plant/Line1/Temp" gives "Temp".
        /// </summary>
        private static string GetRelativePath(string a, string c)
        {
            string d = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(a);
            string e = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(c);
            if (string.IsNullOrWhiteSpace(e))
            {
                return "";
            }

            if (string.IsNullOrWhiteSpace(d))
            {
                return e;
            }

            if (string.Equals(d, e, System.StringComparison.OrdinalIgnoreCase))
            {
                return "";
            }

            // Adding "/" makes sure a base such as "Line1" does not match the sibling "Line10".
            if (!e.StartsWith(d + "/", System.StringComparison.OrdinalIgnoreCase))
            {
                return "";
            }

            return e.Substring(d.Length + 1);
        }

        /// <summary>
        /// Removes the name c from the end of a and returns what stands before it. A name
        /// containing "/" is first turned into a dotted namespace. A name starting with "[" is
        /// matched as an index suffix; any other name needs a leading dot. For example,
        /// "Tank.Level" with "Level" gives "Tank".
        /// </summary>
        private static bool TryExtractTrailingSegment(string a, string c, out string d)
        {
            d = "";
            string e = (a ?? "").Trim();
            string i = (c ?? "").Contains("/")
                ? BuildSanitizedNamespace(c)
                : (c ?? "").Trim();
            if (string.IsNullOrWhiteSpace(e) ||
                string.IsNullOrWhiteSpace(i))
            {
                return false;
            }

            string l = i.StartsWith("[", System.StringComparison.Ordinal)
                ? i
                : "." + i;
            if (!e.EndsWith(l, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            d = e.Substring(0, e.Length - l.Length);
            // Returns false when the name takes up all of a, so nothing is left before it.
            return !string.IsNullOrWhiteSpace(d);
        }

        /// <summary>
        /// Normalizes the path, splits it on "/", sanitizes each segment, drops the ones that come
        /// out empty, and joins the rest with ".".
        /// </summary>
        private static string BuildSanitizedNamespace(string a)
        {
            string[] c = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(a)
                .Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            return c
                .Select(SanitizeSegmentName)
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .Aggregate("", (a, c) => string.IsNullOrWhiteSpace(a) ? c : a + "." + c);
        }

        private static string SanitizeSegmentName(string a)
        {
            string c = Kernel.DataExchange.Isa95NamespaceHelper.SanitizeSegment(a);
            if (string.IsNullOrWhiteSpace(c))
            {
                return "";
            }

            // Adds "n_" to a segment that begins with a digit, so "1st" becomes "n_1st", provided
            // SanitizeSegment returns it unchanged.
            if (char.IsDigit(c[0]))
            {
                return "n_" + c;
            }

            return c;
        }

        /// <summary>
        /// True when a equals c or lies beneath it, ignoring case. A blank value on either side
        /// never matches.
        /// </summary>
        private static bool IsPathUnder(string a, string c)
        {
            string d = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(a);
            string e = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(c);
            if (string.IsNullOrWhiteSpace(d) ||
                string.IsNullOrWhiteSpace(e))
            {
                return false;
            }

            return string.Equals(d, e, System.StringComparison.OrdinalIgnoreCase) ||
                d.StartsWith(e + "/", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rows that are neither variables nor linkable structures get a fixed "Structure node"
        /// label instead of an analysis. A null analysis is treated as an empty one, so the status
        /// text and colours always come from AggregateStatus.
        /// </summary>
        private void ApplyLinkStatus(BrowseNode a, Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis c)
        {
            if (a == null)
            {
                return;
            }

            if (a.GetNodeType() != ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable &&
                !Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(a.GetMetadata()))
            {
                a.LinkStatus = GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusStructure", "Structure node");
                a.LinkStatusForeground = BrushOnline;
                a.LinkStatusBackground = BrushOffline;
                return;
            }

            if (c is null)
            {
                c = new Kernel.DataExchange.DataExchangeSelectedNodeMappingAnalysis();
            }

            a.LinkStatus = GetNamespaceLinkStatusText(c);
            a.LinkStatusForeground = GetConsumeStatusForeground(c.AggregateStatus);
            a.LinkStatusBackground = GetConsumeStatusBackground(c.AggregateStatus);
        }
    }
}
