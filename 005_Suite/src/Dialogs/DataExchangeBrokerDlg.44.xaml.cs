/*
 * Nested row types for the data exchange broker dialog turn consume-mapping snapshots into values
 * that can be bound for display. ConsumeMappingRow works out a status once through
 * DataExchangeConsumeMappingAnalyzer. It then derives its status text, brushes, summary and button
 * label from that status using the dialog's static helpers, and keeps all of them in fields.
 * ConsumeMappingRow2 builds a flat, text-only view of the same snapshot. ActivityRow holds
 * read-only per-tag values, including a bulk plan item.
 */
using ServiceCommonTypes.DataExchange;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Kernel.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private sealed partial class ConsumeMappingRow
        {
            /// <summary>
            /// Every value is computed once in a fixed order and then exposed through getter-only
            /// properties, so a row does not follow later changes to its snapshot.
            /// </summary>
            public ConsumeMappingRow(Kernel.DataExchange.DataExchangeConsumeMappingSnapshot snapshot)
            {
                // A null snapshot is replaced by a default instance, so every later line that
                // reads Snapshot can read its members without a null check.
                this.snapshot = snapshot ?? new Kernel.DataExchange.DataExchangeConsumeMappingSnapshot();
                // Status must be set before the text and brush lines below, because they read the
                // Status property.
                mappingStatus = Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.ResolveIndividualStatus(Snapshot);
                localPath = ResolveLocalPath(Snapshot);
                remotePath = ResolveRemotePath(Snapshot);
                namespaceText = DataExchangeBrokerDlg.GetConsumeStatusText(Status);
                statusBrush = DataExchangeBrokerDlg.GetConsumeStatusForeground(Status);
                accentBrush = DataExchangeBrokerDlg.GetConsumeStatusBackground(Status);
                modeText = DataExchangeBrokerDlg.BuildMappingSummary(Snapshot, Status);
                // The border reuses the status foreground brush, so this line has to stay after
                // statusBrush is assigned.
                borderBrush = StatusForeground;
                detailsLabel = DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_Details", "Details");
                // An Unassigned mapping is labelled Unlink and any other state is labelled Cancel;
                // the value is stored in summaryText and exposed as UnlinkLabel.
                summaryText = Snapshot.State == Kernel.DataExchange.DataExchangeConsumeMappingState.Unassigned
                    ? DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_NamespaceUnlinkConsumeMapping", "Unlink")
                    : DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_Cancel", "Cancel");
                // The action stays off only when the mapping is Unassigned and both local paths
                // are blank. For example, Unassigned with LocalPath "" and LocalRootPath "  "
                // gives false, while Unassigned with LocalPath "A" gives true.
                canUnlinkOrCancel = Snapshot.State != Kernel.DataExchange.DataExchangeConsumeMappingState.Unassigned ||
                    !string.IsNullOrWhiteSpace(Snapshot.LocalPath) ||
                    !string.IsNullOrWhiteSpace(Snapshot.LocalRootPath);
            }

            public Kernel.DataExchange.DataExchangeConsumeMappingSnapshot Snapshot { get { return snapshot; } }
            public Kernel.DataExchange.DataExchangeConsumeMappingStatus Status { get { return mappingStatus; } }
            public string LocalPath { get { return localPath; } }
            public string RemotePath { get { return remotePath; } }
            public string Summary { get { return modeText; } }
            public string StatusText { get { return namespaceText; } }
            public Brush StatusForeground { get { return statusBrush; } }
            public Brush StatusBackground { get { return accentBrush; } }
            public Brush BorderBrush { get { return borderBrush; } }
            public string DetailsLabel { get { return detailsLabel; } }
            public string UnlinkLabel { get { return summaryText; } }
            public bool CanUnlinkOrCancel { get { return canUnlinkOrCancel; } }

            /// <summary>
            /// Folder mappings show the local root path, and all other kinds show the item path;
            /// null input or a null path gives "".
            /// </summary>
            private static string ResolveLocalPath(Kernel.DataExchange.DataExchangeConsumeMappingSnapshot snapshot)
            {
                if (snapshot == null)
                    return "";

                if (snapshot.Kind == Kernel.DataExchange.DataExchangeConsumeMappingKind.Folder)
                    return snapshot.LocalRootPath ?? "";

                return snapshot.LocalPath ?? "";
            }

            /// <summary>
            /// Follows the same rule as ResolveLocalPath, using RemoteRootPath for Folder mappings
            /// and RemotePath otherwise.
            /// </summary>
            private static string ResolveRemotePath(Kernel.DataExchange.DataExchangeConsumeMappingSnapshot snapshot)
            {
                if (snapshot == null)
                    return "";

                if (snapshot.Kind == Kernel.DataExchange.DataExchangeConsumeMappingKind.Folder)
                    return snapshot.RemoteRootPath ?? "";

                return snapshot.RemotePath ?? "";
            }
        }

        private sealed class ConsumeMappingRow2
        {
            /// <summary>
            /// Every value is fixed at construction; it shows status as text only, with no brushes.
            /// </summary>
            public ConsumeMappingRow2(Kernel.DataExchange.DataExchangeConsumeMappingSnapshot snapshot)
            {
                if (snapshot == null)
                    snapshot = new Kernel.DataExchange.DataExchangeConsumeMappingSnapshot();

                // Reads RemotePath whatever the Kind and passes it through
                // NamespacePathValidator.NormalizePath, unlike ConsumeMappingRow, which switches
                // to the root path for folders.
                RemotePath = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(snapshot.RemotePath);
                LocalPath = snapshot.LocalPath ?? "";
                // A non-blank LocalDataType wins over DataType. For example, LocalDataType " "
                // with DataType "Double" gives "Double", and when both are null the result is "".
                DataType = !string.IsNullOrWhiteSpace(snapshot.LocalDataType) ? snapshot.LocalDataType : snapshot.DataType ?? "";
                WriteEnabled = DataExchangeBrokerDlg.GetStateText(snapshot.WriteEnabled);
                RemoteSourceAddress = snapshot.RemoteSourceAddress ?? "";
                Status = DataExchangeBrokerDlg.GetConsumeStatusText(
                    Kernel.DataExchange.DataExchangeConsumeMappingAnalyzer.ResolveIndividualStatus(snapshot));
                Message = snapshot.StatusReason ?? "";
            }

            public string RemotePath { get; }
            public string LocalPath { get; }
            public string DataType { get; }
            public string WriteEnabled { get; }
            public string RemoteSourceAddress { get; }
            public string Status { get; }
            public string Message { get; }
        }

        private sealed partial class ActivityRow
        {
            /// <summary>
            /// All fields are readonly, so an ActivityRow's values can be assigned only while it is
            /// being constructed.
            /// </summary>
            private readonly string localTagName;
            private readonly string documentName;
            private readonly string dataType;
            private readonly string connectionName;
            private readonly string remoteNamespacePath;
            private readonly string remoteSourceAddress;
            private readonly bool isSelected;
            private readonly int remoteTimeoutMs;
            private readonly ServiceCommonTypes.DataExchange.RemoteQualityBehavior qualityBehavior;
            private readonly string fallbackValue;
            private readonly string localRoot;
            private readonly string remotePath;
            private readonly string localPath;
            private readonly string message;
            private readonly Kernel.DataExchange.DataExchangeBulkPlanItem planItem;
            private readonly bool isRemoteTag;
        }
    }
}
