/*
 * Turns mapping analysis results and per-mapping status values into the labels, brush pairs and
 * summary lines that the broker dialog shows for namespace links. GetNamespaceLinkStatusText
 * reduces an analysis's counts to one label. It checks pending work first, then partial links,
 * then states shared by every mapping, and falls back to a mixed label. The status switches map
 * each DataExchangeConsumeMappingStatus to a label and a foreground and background brush, and
 * BuildMappingSummary formats one mapping's detail line. Visible text comes from GetLocalizedText
 * with an English fallback, and numbers are formatted with the invariant culture.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Kernel.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// The order of checks sets priority: any pending count beats every linked state, and one
        /// partially linked mapping beats the uniform states. For example, PendingCreateCount 2
        /// with the other pending counts at 0 gives "Pending create (2)".
        /// </summary>
        private static string GetNamespaceLinkStatusText(DataExchangeSelectedNodeMappingAnalysis mappingAnalysis)
        {
            int mappingCount;
            bool hasPendingCreate;
            bool hasPendingLink;
            bool hasPendingUnlink;
            int statusClassCount;

            // A null analysis is swapped for a default instance, so the checks below read its
            // counts instead of failing on null.
            if (mappingAnalysis == null)
            {
                mappingAnalysis = new DataExchangeSelectedNodeMappingAnalysis();
            }

            mappingCount = mappingAnalysis.MappingCount;

            // A count of zero or less returns "Not linked" before pending counts are looked at, so
            // pending work on an analysis with no mappings is not reported.
            if (mappingCount <= 0)
            {
                return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusNotLinked", "Not linked");
            }

            if (mappingAnalysis.PendingCreateCount + mappingAnalysis.PendingLinkCount + mappingAnalysis.PendingUnlinkCount > 0)
            {
                hasPendingCreate = mappingAnalysis.PendingCreateCount > 0;
                hasPendingLink = mappingAnalysis.PendingLinkCount > 0;
                hasPendingUnlink = mappingAnalysis.PendingUnlinkCount > 0;
                // Counts how many kinds of pending work exist, not how many items. PendingCreate 1
                // plus PendingLink 1 gives 2, which skips the three specific branches and ends at
                // "Pending changes".
                statusClassCount = (hasPendingCreate ? 1 : 0) + (hasPendingLink ? 1 : 0) + (hasPendingUnlink ? 1 : 0);

                if (statusClassCount == 1 && hasPendingCreate)
                {
                    // A single item gets the plain label, and more than one gets the count in
                    // brackets, e.g. 4 gives "Pending create (4)".
                    if (mappingAnalysis.PendingCreateCount == 1)
                    {
                        return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingCreate", "Pending create");
                    }

                    return string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingCreateCountFormat", "Pending create ({0})"),
                        mappingAnalysis.PendingCreateCount);
                }

                if (statusClassCount == 1 && hasPendingLink)
                {
                    if (mappingAnalysis.PendingLinkCount == 1)
                    {
                        return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingLink", "Pending link");
                    }

                    return string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingLinkCountFormat", "Pending link ({0})"),
                        mappingAnalysis.PendingLinkCount);
                }

                if (statusClassCount == 1 && hasPendingUnlink)
                {
                    if (mappingAnalysis.PendingUnlinkCount == 1)
                    {
                        return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingUnlink", "Pending unlink");
                    }

                    return string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingUnlinkCountFormat", "Pending unlink ({0})"),
                        mappingAnalysis.PendingUnlinkCount);
                }

                // Reached only when two or three kinds of pending work are present at once.
                return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingChanges", "Pending changes");
            }

            // The predicate is created on the first call and stored in the static field, so later
            // calls reuse the same delegate. The label shows the total mapping count, not how many
            // mappings are partial.
            if (mappingAnalysis.Mappings.Any(DelegateCache.IsMappingSnapshotActive ?? (DelegateCache.IsMappingSnapshotActive = DelegateCache.Instance.IsPartiallyLinked)))
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPartiallyLinkedCountFormat", "Partially linked ({0} mappings)"),
                    mappingCount);
            }

            // Only when every mapping is fully linked, e.g. 3 of 3 gives "Fully linked (3)".
            if (mappingAnalysis.FullyLinkedCount == mappingCount)
            {
                if (mappingCount == 1)
                {
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusFullyLinked", "Fully linked");
                }

                return string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusFullyLinkedCountFormat", "Fully linked ({0})"),
                    mappingCount);
            }

            // The singular text ("write metadata missing") differs in wording from the plural
            // format ("write incomplete"), so a translation must keep both keys.
            if (mappingAnalysis.WriteIncompleteCount == mappingCount)
            {
                if (mappingCount == 1)
                {
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusWriteIncomplete", "Linked, write metadata missing");
                }

                return string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusWriteIncompleteCountFormat", "Linked, write incomplete ({0})"),
                    mappingCount);
            }

            // No singular form here, so one linked mapping shows "Linked (1)".
            if (mappingAnalysis.LinkedCount == mappingCount)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusLinkedCountFormat", "Linked ({0})"),
                    mappingCount);
            }

            // Fallback when the counts do not all agree, e.g. 3 mappings with 2 fully linked and 1
            // linked give "Mixed (3 mappings)".
            return string.Format(
                CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusMixedCountFormat", "Mixed ({0} mappings)"),
                mappingCount);
        }

        /// <summary>
        /// Reuses the same resource keys as the namespace label, so a per-mapping label reads like
        /// the matching namespace label. Values not listed fall to "Not linked".
        /// </summary>
        private static string GetConsumeStatusText(DataExchangeConsumeMappingStatus status)
        {
            switch (status)
            {
                case DataExchangeConsumeMappingStatus.Linked:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusLinked", "Linked");
                case DataExchangeConsumeMappingStatus.PendingLink:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingLink", "Pending link");
                case DataExchangeConsumeMappingStatus.WriteIncomplete:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusWriteIncomplete", "Linked, write metadata missing");
                case DataExchangeConsumeMappingStatus.FullyLinked:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusFullyLinked", "Fully linked");
                case DataExchangeConsumeMappingStatus.PendingCreate:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingCreate", "Pending create");
                case DataExchangeConsumeMappingStatus.PendingUnlink:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingUnlink", "Pending unlink");
                case DataExchangeConsumeMappingStatus.PendingChanges:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusPendingChanges", "Pending changes");
                default:
                    return GetLocalizedText("DataExchangeBroker_NamespaceLinkStatusNotLinked", "Not linked");
            }
        }

        /// <summary>
        /// Uses the same status grouping as the background switch below. The four pending statuses
        /// share one brush, so a new status added to one switch should be added to the other as
        /// well.
        /// </summary>
        private static Brush GetConsumeStatusForeground(DataExchangeConsumeMappingStatus status)
        {
            switch (status)
            {
                case DataExchangeConsumeMappingStatus.Linked:
                    return BrushPending;

                case DataExchangeConsumeMappingStatus.FullyLinked:
                    return BrushStale;

                case DataExchangeConsumeMappingStatus.WriteIncomplete:
                    return BrushUnselected;

                case DataExchangeConsumeMappingStatus.PendingLink:
                case DataExchangeConsumeMappingStatus.PendingUnlink:
                case DataExchangeConsumeMappingStatus.PendingCreate:
                case DataExchangeConsumeMappingStatus.PendingChanges:
                    return ActiveSectionBrush;

                default:
                    return BrushOnline;
            }
        }

        /// <summary>
        /// Pairs with GetConsumeStatusForeground. Unlisted statuses get the default pair from both
        /// methods.
        /// </summary>
        private static Brush GetConsumeStatusBackground(DataExchangeConsumeMappingStatus status)
        {
            switch (status)
            {
                case DataExchangeConsumeMappingStatus.Linked:
                    return BrushFaulted;

                case DataExchangeConsumeMappingStatus.FullyLinked:
                    return BrushSelected;

                case DataExchangeConsumeMappingStatus.WriteIncomplete:
                    return BrushWrite;

                case DataExchangeConsumeMappingStatus.PendingLink:
                case DataExchangeConsumeMappingStatus.PendingUnlink:
                case DataExchangeConsumeMappingStatus.PendingCreate:
                case DataExchangeConsumeMappingStatus.PendingChanges:
                    return BrushLink;

                default:
                    return BrushOffline;
            }
        }

        /// <summary>
        /// A null mapping gives an empty string. The status reason is added only when the caller's
        /// effective status allows it.
        /// </summary>
        private static string BuildMappingSummary(DataExchangeConsumeMappingSnapshot mapping, DataExchangeConsumeMappingStatus effectiveStatus)
        {
            string localDataType;
            string remoteEndpoint;
            string commonText;

            if (mapping == null)
            {
                return string.Empty;
            }

            // Falls back to DataType when LocalDataType is null, empty or only whitespace.
            localDataType = string.IsNullOrWhiteSpace(mapping.LocalDataType)
                ? mapping.DataType
                : mapping.LocalDataType;
            remoteEndpoint = mapping.Kind == DataExchangeConsumeMappingKind.Structure
                ? mapping.RemoteRootPath
                : mapping.RemotePath;

            // A structure summary shows leaf coverage, e.g. MappedLeafCount 3, LeafCount 5 and
            // type "X" give "3/5 leaf tag(s) | X". Any other kind shows the type and RemotePath.
            if (mapping.Kind == DataExchangeConsumeMappingKind.Structure)
            {
                commonText = string.Format(
                CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_NamespaceMappingStructureSummaryFormat", "{0}/{1} leaf tag(s) | {2}"),
                mapping.MappedLeafCount,
                mapping.LeafCount,
                localDataType);
            }
            else
            {
                commonText = string.Format(
                CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_NamespaceMappingLeafSummaryFormat", "{0} | {1}"),
                localDataType,
                remoteEndpoint);
            }

            // Uses the effectiveStatus argument rather than a status read from the mapping, so a
            // fully linked result hides any leftover reason text.
            if (string.IsNullOrWhiteSpace(mapping.StatusReason) || effectiveStatus == DataExchangeConsumeMappingStatus.FullyLinked)
            {
                return commonText;
            }

            // The separator here is fixed and not localized, unlike the format strings above.
            commonText = string.Format(
                CultureInfo.InvariantCulture,
                "{0} | {1}",
                commonText,
                mapping.StatusReason);

            return commonText;
        }
    }
}
