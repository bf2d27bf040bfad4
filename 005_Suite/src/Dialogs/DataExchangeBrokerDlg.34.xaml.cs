/*
 * Maintains the dialog's bulk plan list. It builds a text key for each plan item and adds incoming
 * items, replacing any existing item with the same key. It also removes or counts items that match
 * a consume mapping or a plan item. AddPlanItems keeps BulkPlanItems, BulkItemResults and
 * ItemsByKey in step, then refreshes the filter, the selection summary, the tag rows and the
 * status row. Removal and counting pass a context object's match method as the predicate to a
 * helper.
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
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Returns 0 for a null snapshot; otherwise returns whatever RemoveConsumeItemsWhere
        /// reports for the context's IsRowIncluded predicate.
        /// </summary>
        private int RemoveItemsForSnapshot(DataExchangeConsumeMappingSnapshot tag)
        {
            ConsumeMappingContext context = new ConsumeMappingContext();
            context.MappingSnapshot = tag;
            if (context.MappingSnapshot == null)
            {
                return 0;
            }

            // A null LocalMappingKey becomes an empty string, so the expected key is never null.
            context.ExpectedKey = (context.MappingSnapshot.LocalMappingKey ?? "").Trim();
            context.ExpectedValue = "";

            // ExpectedValue is filled only for a Tag mapping whose remote root differs from its
            // remote path after normalization (compared ignoring case) and that has a local root.
            // For example, a root and path that normalize to the same text leave ExpectedValue
            // empty.
            if (context.MappingSnapshot.Kind == DataExchangeConsumeMappingKind.Tag
                && !string.IsNullOrWhiteSpace(context.MappingSnapshot.RemoteRootPath)
                && !string.Equals(
                    NamespacePathValidator.NormalizePath(context.MappingSnapshot.RemoteRootPath),
                    NamespacePathValidator.NormalizePath(context.MappingSnapshot.RemotePath),
                    StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(context.MappingSnapshot.LocalRootPath))
            {
                context.ExpectedValue = DataExchangeConsumeMappingAnalyzer.BuildLocalMappingKey(
                    context.MappingSnapshot.ConnectionName,
                    context.MappingSnapshot.RemoteRootPath,
                    context.MappingSnapshot.LocalRootPath);
            }

            return RemoveConsumeItemsWhere(context.IsRowIncluded);
        }

        private int CountItemsForPlanItem(DataExchangeBulkPlanItem item)
        {
            ItemFilterContext context = new ItemFilterContext();
            if (item == null)
            {
                return 0;
            }

            // Plan items are matched on the local mapping key that ResolveLocalMappingKey derives
            // from the item.
            context.ExpectedRowKey = ResolveLocalMappingKey(item);
            return CountPlanItemsWhere(context.MatchesRow);
        }

        private int CountBulkPlanItems()
        {
            // Counts only the items for which the cached IsSelectedForConsume delegate returns
            // true.
            return BulkPlanItems.Count(DelegateCache.Instance.IsSelectedForConsume);
        }

        private static string FormatOperationLabel(ExchangeAction direction, string localRootPath)
        {
            // Example: direction Consume with root " /Plant " gives "Consume:/Plant", and a null
            // root gives "Consume:".
            return $"{direction}:{(localRootPath ?? "").Trim()}";
        }

        private static string BuildPlanItemKey(DataExchangeBulkPlanItem item)
        {
            if (item == null)
            {
                return "";
            }

            // Every part is trimmed and null becomes empty, so values that differ only in
            // surrounding whitespace give the same key.
            string action = (item.Action ?? "").Trim();
            string tag = (item.LocalTagName ?? "").Trim();
            string connection = (item.ConnectionName ?? "").Trim();
            string ns = NamespacePathValidator.NormalizePath(item.RemoteNamespacePath);
            string source = (item.SourceAddress ?? "").Trim();

            // Actions are recognized ignoring case, but the key keeps the action as written, so
            // "importremote" and "ImportRemote" still produce different keys.
            if (string.Equals(action, "ImportRemote", StringComparison.OrdinalIgnoreCase))
            {
                // The local tag name is left out, so two imports of the same connection, namespace
                // and source address collapse to one key and the later one replaces the earlier.
                return action + "|" + connection + "|" + ns + "|" + source;
            }

            if (string.Equals(action, "CreateDataType", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + ResolveLocalMappingKey(item) + "|" + tag;
            }

            if (string.Equals(action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + ResolveLocalMappingKey(item) + "|" + (item.ParentDataTypeName ?? "").Trim()
                    + "|" + (item.FieldName ?? "").Trim();
            }

            if (string.Equals(action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + ResolveLocalMappingKey(item) + "|" + tag;
            }

            // These four actions share one key shape: mapping key, namespace and tag.
            if (string.Equals(action, "LinkExisting", StringComparison.OrdinalIgnoreCase)
                || string.Equals(action, "ManualConsume", StringComparison.OrdinalIgnoreCase)
                || string.Equals(action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase)
                || string.Equals(action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + ResolveLocalMappingKey(item) + "|" + ns + "|" + tag;
            }

            // Keyed by tag alone, so a later RelinkRemote for the same tag replaces the earlier
            // one.
            if (string.Equals(action, "RelinkRemote", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + tag;
            }

            if (string.Equals(action, "ApplyRemoteTimeout", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + tag;
            }

            if (IsPublishAction(action))
            {
                return action + "|" + tag;
            }

            // Any action that starts with "Skipped" is keyed by action and tag.
            if (action.StartsWith("Skipped", StringComparison.OrdinalIgnoreCase))
            {
                return action + "|" + tag;
            }

            // Actions not recognized above fall back to action, tag, connection and namespace.
            return action + "|" + tag + "|" + connection + "|" + ns;
        }

        private void AddPlanItems(
            IEnumerable<DataExchangeBulkPlanItem> incomingPlan,
            ExchangeAction direction,
            string localRootPathInput,
            bool clearDirection)
        {
            AddItemsContext context = new AddItemsContext();
            context.Owner = this;
            context.ExpectedKind = direction;
            context.ExpectedLookupValue = FormatOperationLabel(context.ExpectedKind, localRootPathInput);
            // A null sequence is treated as empty and null entries are dropped before processing.
            var incoming = (incomingPlan ?? Enumerable.Empty<DataExchangeBulkPlanItem>()).Where(q => q != null).ToList();

            if (clearDirection)
            {
                // The matching items are copied with ToList before any RemoveItem call, so removal
                // does not run during the enumeration.
                foreach (DataExchangeBulkPlanItem existing in BulkPlanItems.Where(context.MatchesLookupItem).ToList())
                {
                    RemoveItem(existing);
                }
            }

            foreach (DataExchangeBulkPlanItem row in incoming)
            {
                string key = BuildPlanItemKey(row);
                // An existing item with the same key is removed first, so the incoming row takes
                // its place in ItemsByKey. Blank keys are never looked up or indexed.
                if (!string.IsNullOrWhiteSpace(key) && ItemsByKey.TryGetValue(key, out DataExchangeBulkPlanItem existing))
                {
                    RemoveItem(existing);
                }

                row.PropertyChanged += OnItemPropertyChanged;
                BulkPlanItems.Add(row);

                // Each row's result entry records the direction, the operation label and the row's
                // key.
                ActionContext view = new ActionContext();
                view.SetDirection(context.ExpectedKind);
                view.SetName(context.ExpectedLookupValue);
                view.SetCategory(key);
                view.Action = row.Action ?? "";
                ActionContext stub = view;
                BulkItemResults[row] = stub;
                if (!string.IsNullOrWhiteSpace(key))
                {
                    ItemsByKey[key] = row;
                }
            }

            // The view is refreshed only after every row is added. Consume rows are rebuilt only
            // for the Consume direction.
            ApplyNamespaceFilter();
            UpdateSelectionSummary();
            RebuildTagRows(((IEnumerable<ITag>)GetCurrentTags()).ToList());
            if (context.ExpectedKind == ExchangeAction.Consume)
            {
                RebuildRows(((IEnumerable<ITag>)GetCurrentTags()).ToList());
            }

            UpdateStatusRow();
        }
    }
}
