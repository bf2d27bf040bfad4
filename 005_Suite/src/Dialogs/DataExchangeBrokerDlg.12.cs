/*
 * Helpers for the data exchange broker dialog's bulk plan. One method builds a pending
 * "SetPublishRule" plan item from a tag. The others sort action strings into publish, consume or
 * advanced groups, parse access text, derive consume mapping states, and build or compare mapping
 * keys. GetActionKind prefers an outcome already recorded in BulkItemResults over the item's
 * action string. ApplyMappingKeys stores normalized paths and a key on an item, and
 * ResolveLocalMappingKey returns that stored key or rebuilds it from the same connection, remote
 * path and local path.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Returns an item that is selected for apply but still has to be reviewed. CanApply is
        /// false for a null or remote tag, and the interval is floored at 100 ms, so a requested 50
        /// becomes 100.
        /// </summary>
        private DataExchangeBulkPlanItem BuildNamespaceSetPublishRulePlanItem(ITag tag, string localTagName, bool publishOnChange, int publishIntervalMs, PublishAccess accessMode)
        {
            PlanItemFilter2 filter = new PlanItemFilter2();
            filter.ExpectedTag = localTagName;
            // A null tag or a tag with no path gives a blank normalized path, which triggers the
            // fallback below.
            string normalizedPath = NamespacePathValidator.NormalizePath(tag == null
                ? null
                : tag.NamespacePath);
            // LastOrDefault takes the most recently added plan item that publishes the same local
            // tag, so its path wins over earlier matches.
            DataExchangeBulkPlanItem existingItem = BulkPlanItems
                .LastOrDefault(filter.MatchesPublishLocalTag);
            // The tag's own path is used when present; otherwise the path of the matching earlier
            // item is used, which may also be blank.
            string namespacePath = string.IsNullOrWhiteSpace(normalizedPath)
                ? NamespacePathValidator.NormalizePath(existingItem == null ? null : existingItem.NamespacePath)
                : normalizedPath;
            // Only numeric tags supply an engineering unit; any other tag type leaves it empty.
            ITagNumeric numericTag = tag as ITagNumeric;

            // ExistingNamespacePath keeps the tag's own path even when NamespacePath came from the
            // fallback. A blank path is given the "Custom" profile instead of being evaluated.
            DataExchangeBulkPlanItem item = new DataExchangeBulkPlanItem
            {
                Action = "SetPublishRule",
                LocalTagName = localTagName ?? GetTagName(tag),
                ExistingNamespacePath = normalizedPath,
                NamespacePath = namespacePath,
                DataType = tag == null ? "" : DataExchangeValueConverter.ToDataTypeName(tag.Type),
                Description = tag == null || tag.Description == null ? "" : tag.Description.ValueString ?? "",
                EngineeringUnit = numericTag == null || numericTag.EngUnits == null ? "" : numericTag.EngUnits.ValueString ?? "",
                NamespaceProfile = string.IsNullOrWhiteSpace(namespacePath) ? "Custom" : Isa95NamespaceHelper.Evaluate(namespacePath).NamespaceProfile,
                AccessMode = accessMode.ToString(),
                IsWritable = accessMode == PublishAccess.Write,
                PublishOnChange = publishOnChange,
                PublishIntervalMs = Math.Max(publishIntervalMs, 100),
                CanApply = tag != null && !tag.IsRemoteTag,
                IsSelectedForApply = true,
                SkipReason = GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRulePendingMessage", "Pending publish rule update. Review and apply to save.")
            };
            return item;
        }

        /// <summary>
        /// A null item counts as Publish. An item with a recorded result reports that result's
        /// operation, even if its action string would classify differently.
        /// </summary>
        private ExchangeAction GetActionKind(DataExchangeBulkPlanItem item)
        {
            if (item == null)
                return ExchangeAction.Publish;

            ActionContext context;
            if (BulkItemResults.TryGetValue(item, out context))
                return context.GetOperation();

            return ClassifyAction(item.Action);
        }

        /// <summary>
        /// Matching trims the text and ignores case, so " linkexisting " is Consume. Any
        /// "Skipped..." text is grouped with publish. Empty, null or unknown text falls through to
        /// Advanced.
        /// </summary>
        private static ExchangeAction ClassifyAction(string action)
        {
            string normalizedAction = (action ?? "").Trim();
            if (IsPublishAction(normalizedAction) || normalizedAction.StartsWith("Skipped", StringComparison.OrdinalIgnoreCase))
                return ExchangeAction.Publish;
            if (IsConsumeAction(normalizedAction))
                return ExchangeAction.Consume;
            return ExchangeAction.Advanced;
        }

        private static bool IsPublishAction(string action)
        {
            string normalizedAction = (action ?? "").Trim();
            return string.Equals(normalizedAction, "PublishLocal", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "UnpublishLocal", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "SetPublishRule", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares without trimming, so " PublishLocal" fails here although IsPublishAction
        /// accepts it.
        /// </summary>
        private static bool IsPublishLocalItem(DataExchangeBulkPlanItem item)
        {
            string action = item == null ? null : item.Action;
            return string.Equals(action, "PublishLocal", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Enum.TryParse runs first, so enum member names match in any case, and so do numeric
        /// strings. The display texts "Read" and "Read/Write" are then checked after trimming, and
        /// "Read/Write" maps to Write.
        /// </summary>
        private static bool TryParseAccess(string text, out PublishAccess access)
        {
            if (Enum.TryParse(text, true, out access))
                return true;

            string normalizedText = (text ?? "").Trim();
            if (string.Equals(normalizedText, "Read", StringComparison.OrdinalIgnoreCase))
            {
                access = PublishAccess.Read;
                return true;
            }
            if (string.Equals(normalizedText, "Read/Write", StringComparison.OrdinalIgnoreCase))
            {
                access = PublishAccess.Write;
                return true;
            }

            // On failure the out value is reset to Read, so callers that ignore the return value
            // still get read access.
            access = PublishAccess.Read;
            return false;
        }

        private static bool IsConsumeAction(string action)
        {
            string normalizedAction = (action ?? "").Trim();
            return string.Equals(normalizedAction, "LinkExisting", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "ManualConsume", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "ImportRemote", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "UnlinkConsume", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "CreateDataType", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedAction, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These three actions are also consume actions. They are picked out because they create
        /// types or structures rather than linking to an existing tag.
        /// </summary>
        private static bool IsCreateTypeAction(DataExchangeBulkPlanItem item)
        {
            string action = item == null ? "" : (item.Action ?? "").Trim();
            return string.Equals(action, "CreateDataType", StringComparison.OrdinalIgnoreCase)
                || string.Equals(action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase)
                || string.Equals(action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unlink items start as Missing and create-type items as Partial. Null and every other
        /// action are Unmapped.
        /// </summary>
        private static DataExchangeConsumeMappingState ResolveMappingStateForPlanItem(DataExchangeBulkPlanItem item)
        {
            if (item == null)
                return DataExchangeConsumeMappingState.Unmapped;
            if (string.Equals(item.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase))
                return DataExchangeConsumeMappingState.Missing;
            if (IsCreateTypeAction(item))
                return DataExchangeConsumeMappingState.Partial;
            return DataExchangeConsumeMappingState.Unmapped;
        }

        /// <summary>
        /// Resolved means any state other than these three, including states this file never
        /// assigns.
        /// </summary>
        private static bool IsMappingResolved(DataExchangeConsumeMappingState state)
        {
            return state != DataExchangeConsumeMappingState.Partial
                && state != DataExchangeConsumeMappingState.Unmapped
                && state != DataExchangeConsumeMappingState.Missing;
        }

        /// <summary>
        /// Returns empty when the combo box is absent, nothing is selected, the selection is not a
        /// connection, or the connection has no name.
        /// </summary>
        private string GetSelectedConnectionName()
        {
            ComboBox combo = cbNamespaceConnection;
            DataExchangeConnection connection = combo != null
                ? combo.SelectedItem as DataExchangeConnection
                : null;
            return connection == null ? "" : (connection.Name ?? "").Trim();
        }

        private static void ApplyMappingKeys(DataExchangeBulkPlanItem item)
        {
            if (item == null)
                return;

            // The remote path is normalized and the local name trimmed before both are stored, so
            // the key built from them matches what MatchesSnapshot compares.
            string remotePath = NamespacePathValidator.NormalizePath(item.RemoteNamespacePath);
            string localPath = (item.LocalTagName ?? "").Trim();
            item.MappingRemotePath = remotePath;
            item.MappingLocalPath = localPath;
            item.LocalMappingKey = DataExchangeConsumeMappingAnalyzer.BuildLocalMappingKey(item.ConnectionName, remotePath, localPath);
        }

        private static string ResolveLocalMappingKey(DataExchangeBulkPlanItem item)
        {
            if (item == null)
                return "";

            // A stored key is returned unchanged. It is recomputed only when missing, first from
            // the mapping fields and then from the raw item fields.
            if (!string.IsNullOrWhiteSpace(item.LocalMappingKey))
                return item.LocalMappingKey;

            string remotePath = !string.IsNullOrWhiteSpace(item.MappingRemotePath)
                ? item.MappingRemotePath
                : item.RemoteNamespacePath;
            string localPath = !string.IsNullOrWhiteSpace(item.MappingLocalPath)
                ? item.MappingLocalPath
                : item.LocalTagName;
            return DataExchangeConsumeMappingAnalyzer.BuildLocalMappingKey(item.ConnectionName, remotePath, localPath);
        }

        /// <summary>
        /// All three comparisons ignore case. Names are trimmed and paths are normalized, so the
        /// item matches a snapshot only when connection, remote path and local tag all agree.
        /// </summary>
        private static bool MatchesSnapshot(DataExchangeBulkPlanItem item, DataExchangeConsumeMappingSnapshot mapping)
        {
            if (item == null || mapping == null)
                return false;
            if (!string.Equals((item.ConnectionName ?? "").Trim(), (mapping.ConnectionName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(NamespacePathValidator.NormalizePath(item.RemoteNamespacePath), NamespacePathValidator.NormalizePath(mapping.RemotePath), StringComparison.OrdinalIgnoreCase))
                return false;
            return string.Equals((item.LocalTagName ?? "").Trim(), (mapping.LocalPath ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
