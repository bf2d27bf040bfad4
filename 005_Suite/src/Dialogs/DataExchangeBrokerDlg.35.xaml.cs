/*
 * Manages the bulk plan of "SetConsumeSettings" items for remote tags. Removing items keeps the
 * result and key indexes in step with the plan list, and removal refreshes every dependent view.
 * It also builds case-insensitive tag lookups and resolves a typed target to a tag through a chain
 * of sources. CreatePlanItem records a tag's current remote settings next to the desired ones, and
 * ApplyPlanItemToTag writes the desired ones back. A null item is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg : Window, IDisposable
{
    private void RemoveItem(DataExchangeBulkPlanItem item)
    {
        if (item == null)
            return;

        // Detaching the handler first keeps a removed item from raising further updates into the
        // dialog.
        item.PropertyChanged -= OnItemPropertyChanged;

        if (BulkItemResults.TryGetValue(item, out ActionContext context))
        {
            BulkItemResults.Remove(item);

            // The key entry is dropped only if it still points to this exact instance, so another
            // item registered under the same category stays indexed.
            if (!string.IsNullOrWhiteSpace(context.GetCategory()) &&
                ItemsByKey.TryGetValue(context.GetCategory(), out DataExchangeBulkPlanItem indexedItem) &&
                ReferenceEquals(indexedItem, item))
            {
                ItemsByKey.Remove(context.GetCategory());
            }
        }

        BulkPlanItems.Remove(item);
    }

    private int RemoveConsumeItemsWhere(Func<DataExchangeBulkPlanItem, bool> predicate)
    {
        // Matches are copied with ToList before removal because RemoveItem changes BulkPlanItems,
        // and removing while enumerating it would throw.
        List<DataExchangeBulkPlanItem> matches = BulkPlanItems
            .Where(predicate)
            .ToList();

        foreach (DataExchangeBulkPlanItem match in matches)
            RemoveItem(match);

        // With zero matches nothing is refreshed and 0 is returned.
        if (matches.Count > 0)
        {
            // Computed from the removed items still held in matches; RebuildRows runs only when
            // one of them had a consume action. Each rebuild step gets its own fresh list of
            // preserved consume tags.
            bool hasConsumeItems = matches.Any(DelegateCache.Instance.HasConsumeAction);
            ApplyNamespaceFilter();
            UpdateSelectionSummary();
            RebuildTagRows(
                GetPreservedConsumeTags().ToList());
            if (hasConsumeItems)
                RebuildRows(
                    GetPreservedConsumeTags().ToList());
            RefreshLinkStatuses(
                GetPreservedConsumeTags().ToList());
            UpdateNodeDetails(GetSelectedNode());
        }

        return matches.Count;
    }

    private void RemoveItemsNamed(string name)
    {
        // Connection names match ignoring case, so "Line1" also removes items named "LINE1".
        RemoveConsumeItemsWhere(item => name.Equals(item.ConnectionName, StringComparison.OrdinalIgnoreCase));
    }

    private static string GetTargetDocumentName(ITag tag) => GetRootTagManager(tag)?.Name ?? "";

    private static string GetLocalPath(ITag tag) => DataExchangeNamespaceBulkPlanner.ResolveLocalTagPath(tag);

    /// <summary>
    /// Null input yields an empty dictionary. Grouping ignores case, so paths differing only in
    /// case form one group and give one entry, and later lookups also ignore case.
    /// </summary>
    private static Dictionary<string, ITag> BuildTagDictionary(IEnumerable<ITag> tags) =>
        (tags ?? Enumerable.Empty<ITag>())
            .Where(DelegateCache.Instance.IsTagPresent2)
            .Select(DelegateCache.Instance.CreateTagPathPair)
            .Where(DelegateCache.Instance.HasPathValue)
            .GroupBy(DelegateCache.Instance.GetPathValue, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(
                DelegateCache.Instance.GetPathGroupKey,
                DelegateCache.Instance.GetFirstTagOfGroup,
                StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Groups by atomic name ignoring case and keeps only the groups that pass the group filter
    /// before building the map. Null input yields an empty dictionary.
    /// </summary>
    private static Dictionary<string, ITag> BuildTagMapByName(IEnumerable<ITag> tags) =>
        (tags ?? Enumerable.Empty<ITag>())
            .Where(DelegateCache.Instance.HasAtomicName)
            .GroupBy(DelegateCache.Instance.GetAtomicName2, StringComparer.OrdinalIgnoreCase)
            .Where(DelegateCache.Instance.IsSingleTagGroup)
            .ToDictionary(
                DelegateCache.Instance.GetTagGroupKey,
                DelegateCache.Instance.GetFirstTagInGroup,
                StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Lookup order is the original index, then the remote index, then the global TagManager; the
    /// first hit wins. The target is trimmed, so "  Tank1 " looks up "Tank1", and blank or null
    /// input returns null.
    /// </summary>
    private static ITag FindTag(
        string localTargetValue,
        IReadOnlyDictionary<string, ITag> originalIndex,
        IReadOnlyDictionary<string, ITag> remoteIndex)
    {
        string key = (localTargetValue ?? "").Trim();
        if (string.IsNullOrWhiteSpace(key))
            return null;

        if (originalIndex != null && originalIndex.TryGetValue(key, out ITag originalTag))
            return originalTag;

        if (remoteIndex != null && remoteIndex.TryGetValue(key, out ITag remoteTag))
            return remoteTag;

        return TagManager.GetITag(key);
    }

    /// <summary>
    /// Same chain as FindTag, but a leaf tag resolved through the structure mapping planner takes
    /// precedence over both index entries for the same key.
    /// </summary>
    private static ITag ResolveTag(
        string localTargetValue,
        IReadOnlyDictionary<string, ITag> originalIndex,
        IReadOnlyDictionary<string, ITag> remoteIndex)
    {
        string key = (localTargetValue ?? "").Trim();
        if (string.IsNullOrWhiteSpace(key))
            return null;

        ITag leafTag = DataExchangeStructureMappingPlanner.ResolveLocalLeafTag(key);
        if (leafTag != null)
            return leafTag;

        if (originalIndex != null && originalIndex.TryGetValue(key, out ITag originalTag))
            return originalTag;

        if (remoteIndex != null && remoteIndex.TryGetValue(key, out ITag remoteTag))
            return remoteTag;

        return TagManager.GetITag(key);
    }

    /// <summary>
    /// A null tag gives an empty key; otherwise the key combines connection name, namespace path
    /// and local path.
    /// </summary>
    private static string BuildMappingKey(ITag tag) => tag == null ? "" : DataExchangeConsumeMappingAnalyzer.BuildLocalMappingKey(
        tag.RemoteConnectionName,
        tag.RemoteNamespacePath,
        GetLocalPath(tag));

    /// <summary>
    /// A null tag makes the first comparison false, so the chain short-circuits before
    /// dereferencing it. Null and empty fallback values count as equal.
    /// </summary>
    private static bool IsTagUnchanged(
        ITag tag,
        bool actualWritable,
        int actualTimeoutMs,
        RemoteQualityBehavior quality,
        string actualFallbackValue) => (tag?.RemoteWriteEnabled == actualWritable &&
            tag.RemoteTimeoutMs == actualTimeoutMs &&
            tag.RemoteQualityBehavior == quality &&
            string.Equals(tag.RemoteFallbackValue ?? "", actualFallbackValue ?? "", StringComparison.Ordinal));

    private DataExchangeBulkPlanItem CreatePlanItem(
        ITag tag,
        bool actualWritable,
        int actualTimeoutMs,
        RemoteQualityBehavior quality,
        string actualFallbackValue)
    {
        // The normalized path fills the existing, target and remote namespace fields alike.
        string namespacePath = NamespacePathValidator.NormalizePath(tag?.RemoteNamespacePath);
        string localTagName = GetLocalPath(tag);
        // The connection is matched by name ignoring case; with no match the protocol is
        // normalized from null.
        DataExchangeConnection dataExchangeConnection = Connections2
            .FirstOrDefault(connection => connection.Name.Equals(tag?.RemoteConnectionName, StringComparison.OrdinalIgnoreCase));
        string protocol = NormalizeProtocol(dataExchangeConnection?.Protocol);
        // Current* fields snapshot the tag's present values while the unprefixed ones hold the
        // desired values. Writable maps to Subscribe, otherwise Inform, and a blank path gets the
        // "Custom" profile. Only remote tags can be applied.
        DataExchangeBulkPlanItem planItem = new DataExchangeBulkPlanItem()
        {
            Action = "SetConsumeSettings",
            LocalTagName = localTagName,
            TargetDocumentName = GetTargetDocumentName(tag),
            ExistingNamespacePath = namespacePath,
            NamespacePath = namespacePath,
            RemoteNamespacePath = namespacePath,
            ConnectionName = tag?.RemoteConnectionName ?? "",
            DataType = tag == null ? "" : DataExchangeValueConverter.ToDataTypeName(tag.Type),
            Protocol = protocol,
            SourceAddress = tag?.RemoteSourceAddress ?? "",
            SourceTagName = tag?.RemoteSourceAddress ?? "",
            AccessMode = actualWritable ? PublishAccess.Subscribe.ToString() : PublishAccess.Inform.ToString(),
            NamespaceProfile = string.IsNullOrWhiteSpace(namespacePath)
                ? "Custom" : Isa95NamespaceHelper.Evaluate(namespacePath).NamespaceProfile,
            IsWritable = actualWritable,
            CurrentRemoteWriteEnabled = tag?.RemoteWriteEnabled ?? false,
            CurrentRemoteTimeoutMs = tag?.RemoteTimeoutMs ?? 0,
            RemoteTimeoutMs = actualTimeoutMs,
            CurrentRemoteQualityBehavior = tag?.RemoteQualityBehavior ?? RemoteQualityBehavior.UseCurrentValue,
            RemoteQualityBehavior = quality,
            CurrentRemoteFallbackValue = tag?.RemoteFallbackValue ?? "",
            RemoteFallbackValue = actualFallbackValue ?? "",
            CanApply = tag?.IsRemoteTag == true,
            IsSelectedForApply = true
        };
        // The summary is computed from the finished item, so it must follow all assignments.
        planItem.SkipReason = BuildChangeSummary(planItem);
        ApplyMappingKeys(planItem);
        return planItem;
    }

    private static void ApplyPlanItemToTag(
        ITag tag,
        DataExchangeBulkPlanItem change)
    {
        if (tag == null || change == null)
            return;
        tag.RemoteWriteEnabled = change.IsWritable;
        tag.RemoteReadOnly = !change.IsWritable;
        // A timeout of zero or below keeps the tag's current value: 0 leaves 5000 as is, 3000
        // replaces it.
        tag.RemoteTimeoutMs = change.RemoteTimeoutMs <= 0 ? tag.RemoteTimeoutMs : change.RemoteTimeoutMs;
        tag.RemoteQualityBehavior = change.RemoteQualityBehavior;
        tag.RemoteFallbackValue = change.RemoteFallbackValue ?? "";
    }
}
