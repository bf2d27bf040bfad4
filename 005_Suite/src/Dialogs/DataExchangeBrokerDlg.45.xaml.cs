/*
 * Adapts data-exchange metadata and tags into rows for the broker dialog's lists. BrowseNode wraps
 * one namespace node and its tree depth, and returns an empty string wherever a metadata text
 * field is null. ActivityRow merges a local tag with an optional bulk plan item into display
 * values. The plan's Action decides which remote consume settings replace the tag's own settings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Kernel;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        private sealed partial class BrowseNode
        {
            /// <summary>
            /// Never null after construction, so the getters below dereference it without checks.
            /// </summary>
            private readonly NamespaceNodeMetadata metadata;
            private readonly int level;
            private string linkStatus;
            private System.Windows.Media.Brush linkStatusBackground;
            private System.Windows.Media.Brush linkStatusBackground2;

            public BrowseNode(NamespaceNodeMetadata node, int depth)
            {
                // A null node becomes an empty metadata object, and each getter's ?? "" then
                // covers fields that were left unset.
                metadata = node ?? new NamespaceNodeMetadata();
                level = depth;
                LinkStatus = "";
                LinkStatusBackground = BrushOffline;
                LinkStatusForeground = BrushOnline;
            }

            public NamespaceNodeMetadata GetMetadata() { return metadata; }
            public int GetLevel() { return level; }

            public string Name { get { return GetMetadata().Name ?? ""; } }
            public string FullPath { get { return GetMetadata().FullPath ?? ""; } }
            public NamespaceNodeType GetNodeType() { return GetMetadata().NodeType; }
            public string DataType { get { return GetMetadata().DataType ?? ""; } }
            public string EngineeringUnit { get { return GetMetadata().EngineeringUnit ?? ""; } }
            public string Description { get { return GetMetadata().Description ?? ""; } }
            public string NamespaceProfile { get { return GetMetadata().NamespaceProfile ?? ""; } }
            /// <summary>
            /// The access mode is formatted by the helper and not read as raw text.
            /// </summary>
            public string GetAccessDisplay() { return DataExchangeAccessDisplayHelper.Format(GetMetadata().AccessMode); }
            public string GetSourceAddress() { return GetMetadata().SourceAddress ?? ""; }
            public string SourceTagName { get { return GetMetadata().SourceTagName ?? ""; } }
            public string GetSourceGroupId() { return GetMetadata().SourceGroupId ?? ""; }
        }

        private sealed partial class ActivityRow
        {
            public ActivityRow(ITag tag, string statusMessage, DataExchangeBulkPlanItem planItem = null)
            {
                // Empty when there is no plan item or its Action is null. The value is trimmed and
                // then compared case-insensitively, so " manualconsume " selects the first branch
                // below.
                string action = ((planItem == null ? null : planItem.Action) ?? "").Trim();
                string tagName = GetTagName(tag);
                string tagDocumentName = GetTargetDocumentName(tag);
                // With a null tag, every tag-derived value falls back to a default: empty text,
                // timeout 0, not writable, and UseFallback quality.
                string tagDataType = tag != null ? DataExchangeValueConverter.ToDataTypeName(tag.Type) : "";
                string connection = tag != null ? tag.RemoteConnectionName ?? "" : "";
                string namespacePath = NamespacePathValidator.NormalizePath(tag != null ? tag.RemoteNamespacePath : null);
                string sourceAddress = tag != null ? tag.RemoteSourceAddress ?? "" : "";
                bool writable = tag != null && tag.RemoteWriteEnabled;
                int timeout = tag != null ? tag.RemoteTimeoutMs : 0;
                RemoteQualityBehavior quality = tag != null ? tag.RemoteQualityBehavior : RemoteQualityBehavior.UseFallback;
                string fallback = tag != null ? tag.RemoteFallbackValue ?? "" : "";

                // A non-empty action implies planItem is non-null, so the branch can dereference
                // it. ManualConsume replaces the connection and address only when the plan's
                // values are non-null, and it always replaces the four consume settings.
                if (string.Equals(action, "ManualConsume", StringComparison.OrdinalIgnoreCase))
                {
                    connection = planItem.ConnectionName ?? connection;
                    // Unlike connection and address, the namespace path is taken from the plan
                    // even when the plan's value is null, after normalization.
                    namespacePath = NamespacePathValidator.NormalizePath(planItem.RemoteNamespacePath);
                    sourceAddress = planItem.SourceAddress ?? sourceAddress;
                    writable = planItem.IsWritable;
                    timeout = planItem.RemoteTimeoutMs;
                    quality = planItem.RemoteQualityBehavior;
                    fallback = planItem.RemoteFallbackValue ?? "";
                }
                else if (string.Equals(action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase))
                {
                    writable = planItem.IsWritable;
                    timeout = planItem.RemoteTimeoutMs;
                    quality = planItem.RemoteQualityBehavior;
                    fallback = planItem.RemoteFallbackValue ?? "";
                }

                // The local tag name prefers the plan's value, while document name and data type
                // prefer the tag's values. For example, a null tag and a plan DataType of "Float"
                // give dataType "Float".
                localTagName = !string.IsNullOrWhiteSpace(planItem == null ? null : planItem.LocalTagName) ? planItem.LocalTagName : tagName;
                documentName = !string.IsNullOrWhiteSpace(tagDocumentName) ? tagDocumentName : (planItem == null ? null : planItem.TargetDocumentName) ?? "";
                dataType = !string.IsNullOrWhiteSpace(tagDataType) ? tagDataType : (planItem == null ? null : planItem.DataType) ?? "";
                connectionName = connection;
                remoteNamespacePath = namespacePath;
                remoteSourceAddress = sourceAddress;
                // isSelected holds the writable flag, which IsWritable2 returns.
                isSelected = writable;
                remoteTimeoutMs = timeout;
                qualityBehavior = quality;
                fallbackValue = fallback;
                // These are the display forms of the settings, exposed as WriteEnabled, TimeoutMs
                // and QualityBehavior. A timeout of 1500 shows as "1500", and a timeout of 0 or
                // less shows as blank.
                localRoot = GetStateText(writable);
                remotePath = timeout > 0 ? timeout.ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
                localPath = quality.ToString();
                message = statusMessage ?? "";
                this.planItem = planItem;
                isRemoteTag = tag != null && tag.IsRemoteTag;
            }

            public string LocalTagName { get { return localTagName; } }
            public string DocumentName { get { return documentName; } }
            public string DataType { get { return dataType; } }
            public string ConnectionName { get { return connectionName; } }
            public string RemoteNamespacePath { get { return remoteNamespacePath; } }
            public string RemoteSourceAddress { get { return remoteSourceAddress; } }
            public bool IsWritable2() { return isSelected; }
            public int GetRemoteTimeoutMs() { return remoteTimeoutMs; }
            public RemoteQualityBehavior GetQualityBehavior() { return qualityBehavior; }
            public string FallbackValue() { return fallbackValue; }
            public string WriteEnabled { get { return localRoot; } }
            public string TimeoutMs { get { return remotePath; } }
            public string QualityBehavior { get { return localPath; } }
            public string StatusMessage { get { return message; } }
            public DataExchangeBulkPlanItem PlanItem() { return planItem; }
            public bool IsRemoteTag() { return isRemoteTag; }
            /// <summary>
            /// Reads the stored Action without trimming, case-insensitively. A null plan or null
            /// Action gives false.
            /// </summary>
            public bool IsManualConsume()
            {
                DataExchangeBulkPlanItem plan = PlanItem();
                return string.Equals(plan == null ? null : plan.Action, "ManualConsume", StringComparison.OrdinalIgnoreCase);
            }
            public bool IsSetConsumeSettings()
            {
                DataExchangeBulkPlanItem plan = PlanItem();
                return string.Equals(plan == null ? null : plan.Action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase);
            }
            public bool IsUnlinkConsume()
            {
                DataExchangeBulkPlanItem plan = PlanItem();
                return string.Equals(plan == null ? null : plan.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase);
            }
            /// <summary>
            /// True for any of the three plan actions. UnlinkConsume leaves every field in the
            /// constructor unchanged, yet it still counts as a pending change.
            /// </summary>
            public bool HasPendingConsumeChange
            {
                get { return IsManualConsume() || IsSetConsumeSettings() || IsUnlinkConsume(); }
            }
            public string OpenLabel
            {
                // The resource key is passed again as the fallback text.
                get { return GetLocalizedText("DataExchangeBroker_GridOpen", "DataExchangeBroker_GridOpen"); }
            }
        }
    }
}
