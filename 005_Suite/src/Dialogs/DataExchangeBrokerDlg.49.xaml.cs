/*
 * Holds small predicates, key selectors and projections shaped to be passed to the broker dialog's
 * LINQ queries. They work over bulk plan items, tags, browse nodes, consume mapping snapshots and
 * connection status rows. DelegateCache keeps no state: each method maps one element or one
 * grouping to a bool, string, number or item, so a caller can filter, group by a key, then keep
 * the first or last member of each group. FilterContext holds the owning dialog and a target key,
 * and both must be set before MatchesItemKey is used as a filter callback.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Returns the last element in the group's enumeration order, so after grouping plan
            /// items by key the last one seen wins; three items keyed "A" yield the third.
            /// </summary>
            internal DataExchangeBulkPlanItem GetLastItemInGroup(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Last();
            }

            /// <summary>
            /// True only for a non-null item whose Action is "UnlinkConsume" in any casing and
            /// whose local tag name is not null, empty or whitespace.
            /// </summary>
            internal bool IsUnlinkConsumeWithLocalTag(DataExchangeBulkPlanItem item)
            {
                return item != null
                    && string.Equals(item.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            /// <summary>
            /// A null local tag name becomes an empty string, and surrounding whitespace is
            /// trimmed, so "  T1 " and "T1" produce the same key.
            /// </summary>
            internal string GetLocalTagNameOrEmpty(DataExchangeBulkPlanItem item)
            {
                return (item.LocalTagName ?? string.Empty).Trim();
            }

            internal string GetGroupKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }

            /// <summary>
            /// Same result as GetLastItemInGroup: the last item of each group is kept and earlier
            /// ones are dropped.
            /// </summary>
            internal DataExchangeBulkPlanItem GetLastPlanItem(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Last();
            }

            /// <summary>
            /// Null-safe filter that passes only tags flagged as remote.
            /// </summary>
            internal bool IsRemoteTagItem2(ITag item)
            {
                return item != null && item.IsRemoteTag;
            }

            internal bool HasLocalTagName(DataExchangeBulkPlanItem item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            /// <summary>
            /// A null item throws NullReferenceException; HasLocalTagName is the null-checking
            /// filter that rejects nulls and blank names.
            /// </summary>
            internal string GetLocalTagName2(DataExchangeBulkPlanItem item)
            {
                return item.LocalTagName;
            }

            /// <summary>
            /// All four conditions must hold: non-null, selected, applicable, and an action that
            /// IsConsumeAction accepts.
            /// </summary>
            internal bool IsSelectedForConsume(DataExchangeBulkPlanItem item)
            {
                return item != null
                    && item.IsSelectedForApply
                    && item.CanApply
                    && IsConsumeAction(item.Action);
            }

            internal bool IsPlanItemPresent(DataExchangeBulkPlanItem item)
            {
                return item != null;
            }

            /// <summary>
            /// No null check, unlike IsSelectedForConsume; a null item throws.
            /// </summary>
            internal bool HasConsumeAction(DataExchangeBulkPlanItem item)
            {
                return IsConsumeAction(item.Action);
            }

            internal bool IsTagPresent2(ITag item)
            {
                return item != null;
            }

            /// <summary>
            /// Pairs each tag with the path that GetTagPath computes for it, so later steps can
            /// filter and group on Path while still reaching the tag.
            /// </summary>
            internal KeyedTag<string, ITag> CreateTagPathPair(ITag item)
            {
                return new KeyedTag<string, ITag>(GetTagPath(item), item);
            }

            internal bool HasPathValue(KeyedTag<string, ITag> item)
            {
                return !string.IsNullOrWhiteSpace(item.Path);
            }

            internal string GetPathValue(KeyedTag<string, ITag> item)
            {
                return item.Path;
            }

            internal string GetPathGroupKey(IGrouping<string, KeyedTag<string, ITag>> group)
            {
                return group.Key;
            }

            /// <summary>
            /// Keeps only the first tag for each path, so later tags that share a path are
            /// discarded.
            /// </summary>
            internal ITag GetFirstTagOfGroup(IGrouping<string, KeyedTag<string, ITag>> group)
            {
                return group.First().Tag;
            }

            /// <summary>
            /// Null tags are rejected, but a non-null tag that does not implement ITypeString makes
            /// the explicit cast throw InvalidCastException.
            /// </summary>
            internal bool HasAtomicName(ITag item)
            {
                return item != null && !string.IsNullOrWhiteSpace(((ITypeString)item).AtomicName);
            }

            internal string GetAtomicName2(ITag item)
            {
                return ((ITypeString)item).AtomicName;
            }

            /// <summary>
            /// Count enumerates the whole group; only names held by exactly one tag pass, and
            /// groups of two or more are skipped.
            /// </summary>
            internal bool IsSingleTagGroup(IGrouping<string, ITag> group)
            {
                return group.Count() == 1;
            }

            internal string GetTagGroupKey(IGrouping<string, ITag> group)
            {
                return group.Key;
            }

            internal ITag GetFirstTagInGroup(IGrouping<string, ITag> group)
            {
                return group.First();
            }

            internal bool IsFolderNode(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder;
            }

            internal IEnumerable<NamespaceNodeMetadata> GetNodeMetadataSequence(BrowseNode item)
            {
                // Wraps the node's metadata in a one-element array so FlattenNodes receives a
                // sequence; the result suits SelectMany over many nodes.
                return FlattenNodes(new NamespaceNodeMetadata[] { item.GetMetadata() });
            }

            internal string GetNodeFullPath(NamespaceNodeMetadata item)
            {
                // The grouping key is whatever BuildEndpointKey derives from the metadata.
                return BuildEndpointKey(item);
            }

            /// <summary>
            /// Keeps the first metadata entry per key, dropping later ones that share it.
            /// </summary>
            internal NamespaceNodeMetadata GetFirstNodeInGroup(IGrouping<string, NamespaceNodeMetadata> group)
            {
                return group.First();
            }

            internal bool IsFolderNodeForSelection(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder;
            }

            internal NamespaceNodeMetadata GetNodeMetadata2(BrowseNode item)
            {
                return item.GetMetadata();
            }

            internal bool IsFolderNodeForMapping(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder;
            }

            /// <summary>
            /// The linkability decision is delegated entirely to
            /// DataExchangeStructureMappingPlanner.IsStructureLinkable on the node's metadata.
            /// </summary>
            internal bool IsStructureLinkableNode(BrowseNode item)
            {
                return DataExchangeStructureMappingPlanner.IsStructureLinkable(item.GetMetadata());
            }

            /// <summary>
            /// Null metadata passes a null FullPath to NormalizePath rather than throwing here.
            /// </summary>
            internal string GetNormalizedNodePath(NamespaceNodeMetadata item)
            {
                return NamespacePathValidator.NormalizePath(item?.FullPath);
            }

            internal bool IsNonBlankText2(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal string GetNormalizedFullPath(NamespaceNodeMetadata item)
            {
                return NamespacePathValidator.NormalizePath(item?.FullPath);
            }

            internal bool IsNonBlankPath(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal string GetNormalizedNodeFullPath(NamespaceNodeMetadata item)
            {
                return NamespacePathValidator.NormalizePath(item?.FullPath);
            }

            internal bool IsNonBlankName(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            /// <summary>
            /// Rejects groups whose key is null, empty or whitespace.
            /// </summary>
            internal bool HasNonBlankKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return !string.IsNullOrWhiteSpace(group.Key);
            }

            internal string GetItemGroupKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }

            /// <summary>
            /// Accepts every group; it fits a call site that expects a predicate but applies no
            /// condition.
            /// </summary>
            internal bool AlwaysTrue(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return true;
            }

            /// <summary>
            /// Matches four action names in any casing. Item is not null-checked, but a null Action
            /// only yields false.
            /// </summary>
            internal bool IsConsumeMappingAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "LinkExisting", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(item.Action, "ManualConsume", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(item.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(item.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase);
            }

            internal string GetPlanItemLocalTagName(DataExchangeBulkPlanItem item)
            {
                return item.LocalTagName;
            }

            internal bool IsNonBlankSegment(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            /// <summary>
            /// Intended as an accumulator over path segments. Starting from "" the segments "A"
            /// then "B" give "A" then "A.B". A blank current value returns the segment alone, so no
            /// leading dot appears.
            /// </summary>
            internal string JoinPathSegment(string current, string segment)
            {
                return string.IsNullOrWhiteSpace(current) ? segment : current + "." + segment;
            }

            /// <summary>
            /// A structure mapping counts as partial when it has at least one leaf and fewer mapped
            /// leaves than leaves: 3 of 5 is true, 5 of 5 is false, and 0 leaves is false.
            /// </summary>
            internal bool IsPartiallyMapped(DataExchangeConsumeMappingSnapshot item)
            {
                return item != null
                    && item.Kind == DataExchangeConsumeMappingKind.Structure
                    && item.LeafCount > 0
                    && item.MappedLeafCount < item.LeafCount;
            }

            internal string GetLocalRootPath(DataExchangeConsumeMappingSnapshot item)
            {
                return item.LocalRootPath;
            }

            internal string GetLocalPath(DataExchangeConsumeMappingSnapshot item)
            {
                return item.LocalPath;
            }

            /// <summary>
            /// Null-safe variant of GetLocalRootPath: a null snapshot yields null instead of
            /// throwing.
            /// </summary>
            internal string GetSnapshotLocalRootPath(DataExchangeConsumeMappingSnapshot item)
            {
                return item?.LocalRootPath;
            }

            /// <summary>
            /// A null snapshot counts as zero, so summing over a sequence that contains nulls does
            /// not throw.
            /// </summary>
            internal int GetMappedLeafCount(DataExchangeConsumeMappingSnapshot item)
            {
                return item != null ? item.MappedLeafCount : 0;
            }

            internal bool CanApplyItem(DataExchangeBulkPlanItem item)
            {
                return item != null && item.CanApply;
            }

            /// <summary>
            /// Same three conditions as IsApplicableSelection, with an added null check.
            /// </summary>
            internal bool IsSelectedAndApplicable2(DataExchangeBulkPlanItem item)
            {
                return item != null && item.CanApply && item.IsSelectedForApply;
            }

            internal bool IsSelectedItem(DataExchangeBulkPlanItem item)
            {
                return item != null && item.IsSelectedForApply;
            }

            /// <summary>
            /// Compares the namespace profile to "ISA95" in any casing; a null profile gives false.
            /// </summary>
            internal bool HasIsa95Profile(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.NamespaceProfile, "ISA95", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsDuplicateItem(DataExchangeBulkPlanItem item)
            {
                return item.IsDuplicate;
            }

            internal bool IsAmbiguousItem(DataExchangeBulkPlanItem item)
            {
                return item.IsAmbiguous;
            }

            internal bool HasErrorMessage(DataExchangeBulkPlanItem item)
            {
                return !string.IsNullOrWhiteSpace(item.ErrorMessage);
            }

            /// <summary>
            /// No null check; a null item throws.
            /// </summary>
            internal bool IsApplicableSelection(DataExchangeBulkPlanItem item)
            {
                return item.IsSelectedForApply && item.CanApply;
            }

            /// <summary>
            /// True when the item cannot be applied, or when IsSkippedMessage accepts its action.
            /// </summary>
            internal bool RequiresConsumeAction(DataExchangeBulkPlanItem item)
            {
                return !item.CanApply || IsSkippedMessage(item.Action);
            }

            /// <summary>
            /// True only for a "PublishLocal" action, in any casing, that is both selected and
            /// applicable.
            /// </summary>
            internal bool IsPublishLocalApplicable(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "PublishLocal", StringComparison.OrdinalIgnoreCase)
                    && item.IsSelectedForApply
                    && item.CanApply;
            }

            /// <summary>
            /// Together with IsTagPublishEnabled this splits remote tags by publish state; null or
            /// non-remote tags fail both tests.
            /// </summary>
            internal bool IsTagPublishDisabled(ITag item)
            {
                return item != null && item.IsRemoteTag && !item.PublishEnabled;
            }

            internal bool IsTagPublishEnabled(ITag item)
            {
                return item != null && item.IsRemoteTag && item.PublishEnabled;
            }

            internal bool IsBreakingRenameFlag(DataExchangeBulkPlanItem item)
            {
                return item.IsBreakingRename;
            }

            internal bool IsDuplicateFlag(DataExchangeBulkPlanItem item)
            {
                return item.IsDuplicate;
            }

            internal bool HasErrorMessage2(DataExchangeBulkPlanItem item)
            {
                return !string.IsNullOrWhiteSpace(item.ErrorMessage);
            }

            internal bool IsFolderNodeMatch(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder;
            }

            /// <summary>
            /// Stricter than the plain folder checks: the folder node must also be writable.
            /// </summary>
            internal bool IsWritableFolderNode(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder && item.IsWritable;
            }

            internal bool IsFolderNodeKind(BrowseNode item)
            {
                return item.GetNodeType() == NamespaceNodeType.Folder;
            }

            internal NamespaceNodeMetadata GetNodeMetadataOf(BrowseNode item)
            {
                return item.GetMetadata();
            }

            internal bool IsNonBlankLabel(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            /// <summary>
            /// Status comparisons ignore case, so "connected" also counts; a null Status matches
            /// neither this nor IsDegradedStatus.
            /// </summary>
            internal bool IsConnectedStatus(ConnectionStatusRow item)
            {
                return string.Equals(item.Status, "Connected", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsDegradedStatus(ConnectionStatusRow item)
            {
                return string.Equals(item.Status, "Degraded", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Returns the row's maximum latency in milliseconds.
            /// </summary>
            internal double GetLatencyMetric(ConnectionStatusRow item)
            {
                return item.GetMaxLatencyMs();
            }

            /// <summary>
            /// Returns the row's minimum latency in milliseconds.
            /// </summary>
            internal double GetErrorRateMetric(ConnectionStatusRow item)
            {
                return item.GetMinLatencyMs();
            }

            internal int GetRemoteTagCount(ConnectionStatusRow item)
            {
                return item.RemoteTagCount;
            }

            internal int GetReconnectCount(ConnectionStatusRow item)
            {
                return item.ReconnectCount;
            }

            /// <summary>
            /// Returns the row's connected-since ticks.
            /// </summary>
            internal long GetTotalBytesRead(ConnectionStatusRow item)
            {
                return item.GetConnectedSinceTicks();
            }

            internal long GetLastEventTicks(ConnectionStatusRow item)
            {
                return item.GetLastEventTicks();
            }

            internal int GetPendingCount(ConnectionStatusRow item)
            {
                return item.GetPendingWriteCount();
            }

            internal long GetFailureCount(ConnectionStatusRow item)
            {
                return item.GetRejectedWriteCount();
            }

            internal long GetQueueDepth(ConnectionStatusRow item)
            {
                return item.GetQueuedWriteCount();
            }

            /// <summary>
            /// Returns the row's applied write count.
            /// </summary>
            internal long GetLastSyncTicks(ConnectionStatusRow item)
            {
                return item.GetAppliedWriteCount();
            }

            /// <summary>
            /// Returns the value of the row's GetRetryCount2.
            /// </summary>
            internal long GetUptimeTicks(ConnectionStatusRow item)
            {
                return item.GetRetryCount2();
            }

            /// <summary>
            /// Returns the row's failed write count.
            /// </summary>
            internal long GetSampleCount(ConnectionStatusRow item)
            {
                return item.GetFailedWriteCount();
            }

            internal long GetTimeoutCount(ConnectionStatusRow item)
            {
                return item.GetTimeoutCount();
            }

            /// <summary>
            /// Returns the row's batch count.
            /// </summary>
            internal long GetRetryCount(ConnectionStatusRow item)
            {
                return item.GetBatchCount();
            }

            /// <summary>
            /// Passes only rows with an average latency above zero, so rows reporting 0 are left
            /// out of any average built with GetRate.
            /// </summary>
            internal bool HasPositiveRate(ConnectionStatusRow item)
            {
                return item.GetAvgLatencyMs() > 0d;
            }

            internal double GetRate(ConnectionStatusRow item)
            {
                return item.GetAvgLatencyMs();
            }
        }

        /// <summary>
        /// Captures the dialog and the key to match, so MatchesItemKey can be handed on as an
        /// object-based filter callback.
        /// </summary>
        private sealed class FilterContext
        {
            public DataExchangeBrokerDlg owner;
            public string targetKey;

            /// <summary>
            /// Non-plan objects, including null, are rejected. The action kind comes from the
            /// owner's GetActionKind and its enum name is compared to targetKey ignoring case. A
            /// null owner throws once a plan item arrives.
            /// </summary>
            internal bool MatchesItemKey(object item)
            {
                if (!(item is DataExchangeBulkPlanItem planItem))
                {
                    return false;
                }

                ExchangeAction action = owner.GetActionKind(planItem);
                return string.Equals(targetKey, action.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
