/*
 * Small stateless predicates, key selectors and projections that the broker dialog passes to LINQ
 * calls over bulk-plan items, broker rows, activity rows, tags and connections. Action tests
 * compare the item's Action string case-insensitively with fixed names, or defer to the dialog's
 * IsPublishAction, IsConsumeAction and GetActionCode and to DataExchangeNamespaceBulkPlanner. The
 * grouping helpers pair a key selector with a group.Last() selector, so when one key occurs more
 * than once the latest row in source order wins. Null handling differs per method: some return
 * false for a null item, others read properties directly and expect callers to filter nulls first.
 */
using System;
using System.Linq;
using System.Windows;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Keeps items that are ticked for apply, marked applicable, and whose action the
            /// dialog treats as a publish action. A null item yields false before any property is
            /// read. IsApplicableSelectedAction performs the same test.
            /// </summary>
            internal bool IsSelectedAndApplicable(DataExchangeBulkPlanItem item)
            {
                if (item == null)
                {
                    return false;
                }

                // Because && short-circuits, IsPublishAction is only called for rows that are both
                // selected and applicable.
                return item.IsSelectedForApply &&
                                        item.CanApply &&
                                        DataExchangeBrokerDlg.IsPublishAction(item.Action);
            }

            /// <summary>
            /// The comparison is exact apart from case, so "publishlocal" matches but "
            /// PublishLocal" with padding does not. A null Action gives false, but a null item
            /// throws.
            /// </summary>
            internal bool IsPublishLocalAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "PublishLocal", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsUnpublishLocalAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "UnpublishLocal", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsSetPublishRuleAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "SetPublishRule", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Finds selected publish rows that the planner flags as blocking. Unlike
            /// IsSelectedAndApplicable it does not require CanApply, so a row already marked
            /// unappliable still counts as a blocker.
            /// </summary>
            internal bool IsBlockingItem(DataExchangeBulkPlanItem item)
            {
                if (item == null)
                {
                    return false;
                }

                return item.IsSelectedForApply &&
                                    DataExchangeBrokerDlg.IsPublishAction(item.Action) &&
                                    DataExchangeNamespaceBulkPlanner.IsBlockingApplyRow(item);
            }

            /// <summary>
            /// There is no null guard, so callers must remove null items first.
            /// </summary>
            internal bool IsBreakingRenameItem(DataExchangeBulkPlanItem item)
            {
                return item.IsBreakingRename;
            }

            /// <summary>
            /// True only when an existing path is present and differs from the new one, ignoring
            /// case. For example, "Plant/Line1" against "plant/line1" is not a change. A blank
            /// existing path never counts, so a first publish is not reported as a move.
            /// </summary>
            internal bool HasNamespacePathChange(DataExchangeBulkPlanItem item)
            {
                return !string.IsNullOrWhiteSpace(item.ExistingNamespacePath) &&
                        !string.Equals(item.ExistingNamespacePath, item.NamespacePath, StringComparison.OrdinalIgnoreCase);
            }

            internal string NormalizeExistingNamespacePath(DataExchangeBulkPlanItem item)
            {
                return NamespacePathValidator.NormalizePath(item.ExistingNamespacePath);
            }

            /// <summary>
            /// Returns the grouping key so grouped results can be projected back to their key.
            /// </summary>
            internal string GetItemGroupKey2(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }

            /// <summary>
            /// The path reported for the whole group comes from its first member only. First()
            /// would throw on an empty group, but GroupBy never produces one.
            /// </summary>
            internal string GetGroupNamespacePath(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return NamespacePathValidator.NormalizePath(group.First().NamespacePath);
            }

            /// <summary>
            /// Identical to IsSelectedAndApplicable: selected, applicable and publish-type.
            /// </summary>
            internal bool IsApplicableSelectedAction(DataExchangeBulkPlanItem item)
            {
                if (item == null)
                {
                    return false;
                }

                return item.IsSelectedForApply && item.CanApply &&
                                    DataExchangeBrokerDlg.IsPublishAction(item.Action);
            }

            /// <summary>
            /// The consume-side counterpart of IsApplicableSelectedAction; CanApplyWithRemoteAction
            /// performs the same test.
            /// </summary>
            internal bool IsApplicableRemoteAction(DataExchangeBulkPlanItem item)
            {
                if (item == null)
                {
                    return false;
                }

                return item.IsSelectedForApply && item.CanApply &&
                                    DataExchangeBrokerDlg.IsConsumeAction(item.Action);
            }

            /// <summary>
            /// Delegates to the planner with the fixed "RelinkRemote" name; IsRelinkRemoteCandidate
            /// gives the same result.
            /// </summary>
            internal bool IsSelectedRelinkRemote(DataExchangeBulkPlanItem item)
            {
                return DataExchangeNamespaceBulkPlanner.IsSelectedApplicableAction(item, "RelinkRemote");
            }

            /// <summary>
            /// IsApplyRemoteTimeoutSelected makes the same call with "ApplyRemoteTimeout".
            /// </summary>
            internal bool IsSelectedApplyRemoteTimeout(DataExchangeBulkPlanItem item)
            {
                return DataExchangeNamespaceBulkPlanner.IsSelectedApplicableAction(item, "ApplyRemoteTimeout");
            }

            internal bool IsRelinkRemoteCandidate(DataExchangeBulkPlanItem item)
            {
                return DataExchangeNamespaceBulkPlanner.IsSelectedApplicableAction(item, "RelinkRemote");
            }

            /// <summary>
            /// Serves as a Where filter that drops null entries before selectors without null
            /// guards run.
            /// </summary>
            internal bool IsItemPresent(DataExchangeBulkPlanItem item)
            {
                return item != null;
            }

            /// <summary>
            /// Maps the action name to its integer from GetActionCode so items can be ordered by
            /// action. GetActionRank returns the same value.
            /// </summary>
            internal int GetActionOrder(DataExchangeBulkPlanItem item)
            {
                return DataExchangeBrokerDlg.GetActionCode(item.Action);
            }

            /// <summary>
            /// GetSortPosition and GetItemSortOrder return the same SortOrder, for use as ordering
            /// keys.
            /// </summary>
            internal int GetSortOrder(DataExchangeBulkPlanItem item)
            {
                return item.SortOrder;
            }

            internal string GetReviewGroupKey(DataExchangeBulkPlanItem item)
            {
                return item.ReviewGroupKey;
            }

            /// <summary>
            /// Null, empty and whitespace-only strings are all rejected. IsNonBlankValue,
            /// IsNonBlankName2, HasText2 and IsNonBlankEntry apply the same test.
            /// </summary>
            internal bool IsNonBlankText(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal int GetSortPosition(DataExchangeBulkPlanItem item)
            {
                return item.SortOrder;
            }

            /// <summary>
            /// Throws on a null part, so IsNonBlankPart must filter first. Trimming a null before
            /// filtering would fail, whereas filtering first drops it.
            /// </summary>
            internal string TrimPart(string part)
            {
                return part.Trim();
            }

            internal bool IsNonBlankPart(string part)
            {
                return !string.IsNullOrWhiteSpace(part);
            }

            internal string TrimItemText(string item)
            {
                return item.Trim();
            }

            internal bool CanApplyWithRemoteAction(DataExchangeBulkPlanItem item)
            {
                if (item == null)
                {
                    return false;
                }

                return item.IsSelectedForApply && item.CanApply &&
                                    DataExchangeBrokerDlg.IsConsumeAction(item.Action);
            }

            /// <summary>
            /// Any one flag is enough to mark the item. An ErrorMessage holding only spaces is not
            /// treated as an error.
            /// </summary>
            internal bool HasBlockingError(DataExchangeBulkPlanItem item)
            {
                return item.IsDuplicate || item.IsTypeMismatch || item.IsAmbiguous || !string.IsNullOrWhiteSpace(item.ErrorMessage);
            }

            /// <summary>
            /// IsImportRemoteItem applies the same case-insensitive "ImportRemote" test.
            /// </summary>
            internal bool IsImportRemoteAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsImportRemoteItem(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsUnlinkConsumeAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase);
            }

            internal int GetActionRank(DataExchangeBulkPlanItem item)
            {
                return DataExchangeBrokerDlg.GetActionCode(item.Action);
            }

            internal int GetItemSortOrder(DataExchangeBulkPlanItem item)
            {
                return item.SortOrder;
            }

            /// <summary>
            /// There is no null guard; a null row throws here.
            /// </summary>
            internal bool IsNotSelected(BrokerRow item)
            {
                return !item.IsSelectedForApply;
            }

            /// <summary>
            /// Together with GetTagName and GetLastBrokerRow, this drops unnamed rows, groups by
            /// tag name and keeps the last row per name. If "T1" appears twice, the later row is
            /// the one kept.
            /// </summary>
            internal bool HasTagName(BrokerRow item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.TagName);
            }

            internal string GetTagName(BrokerRow item)
            {
                return item.TagName;
            }

            /// <summary>
            /// LINQ to Objects keeps source order inside a group, so Last() is the most recent
            /// occurrence.
            /// </summary>
            internal BrokerRow GetLastBrokerRow(IGrouping<string, BrokerRow> group)
            {
                return group.Last();
            }

            internal string GetRemotePath(DataExchangeConsumeMappingSnapshot item)
            {
                return item.RemotePath;
            }

            /// <summary>
            /// Wraps each consume mapping snapshot in a display row; GetRemotePath supplies the
            /// matching key.
            /// </summary>
            internal ConsumeMappingRow2 CreateMappingRow(DataExchangeConsumeMappingSnapshot item)
            {
                return new ConsumeMappingRow2(item);
            }

            internal bool IsNonBlankValue(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            /// <summary>
            /// Unlike GetReviewGroupKey, this tolerates a null item and returns null for it.
            /// </summary>
            internal string GetReviewGroupKeyOrNull(DataExchangeBulkPlanItem item)
            {
                return item == null ? null : item.ReviewGroupKey;
            }

            internal bool IsNonBlankName2(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal bool IsApplicable(DataExchangeBulkPlanItem item)
            {
                return item.CanApply;
            }

            /// <summary>
            /// Always returns false, so a filter built on it keeps nothing and an Any over it is
            /// always false.
            /// </summary>
            internal bool NeverMatches(DataExchangeBulkPlanItem item)
            {
                return false;
            }

            /// <summary>
            /// Combines CanApply with the inverse of HasBlockingError. For example, CanApply true,
            /// every flag false and ErrorMessage " " gives true.
            /// </summary>
            internal bool IsApplyWithoutError(DataExchangeBulkPlanItem item)
            {
                return item.CanApply && !item.IsDuplicate && !item.IsAmbiguous && !item.IsTypeMismatch &&
                       string.IsNullOrWhiteSpace(item.ErrorMessage);
            }

            internal bool IsSelected(DataExchangeBulkPlanItem item)
            {
                return item.IsSelectedForApply;
            }

            /// <summary>
            /// Matches "SetConsumeSettings" rows that name a local tag. HasConsumeSettingsTag
            /// performs the same test.
            /// </summary>
            internal bool HasConsumeLocalTag(DataExchangeBulkPlanItem item)
            {
                return item != null &&
                        string.Equals(item.Action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase) &&
                        !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            /// <summary>
            /// The name is null-coalesced before Trim, so a null becomes an empty string instead of
            /// throwing. GetLocalTagTrimmed and GetTrimmedLocalTagValue behave the same way.
            /// </summary>
            internal string GetTrimmedLocalTagName(DataExchangeBulkPlanItem item)
            {
                return (item.LocalTagName ?? string.Empty).Trim();
            }

            internal bool IsRemoteTagItem(ITag item)
            {
                return item != null && item.IsRemoteTag;
            }

            internal bool IsApplyRemoteTimeoutSelected(DataExchangeBulkPlanItem item)
            {
                return DataExchangeNamespaceBulkPlanner.IsSelectedApplicableAction(item, "ApplyRemoteTimeout");
            }

            /// <summary>
            /// Casting to object forces a reference null check and bypasses any == operator that
            /// DataExchangeConnection may overload.
            /// </summary>
            internal bool IsConnectionPresent2(DataExchangeConnection item)
            {
                return (object)item != null;
            }

            /// <summary>
            /// Copies the name and enabled flag and passes the protocol through NormalizeProtocol.
            /// There is no null guard, so pair this with IsConnectionPresent2.
            /// </summary>
            internal DataExchangeConnectionCandidate CreateConnectionCandidate(DataExchangeConnection item)
            {
                return new DataExchangeConnectionCandidate
                {
                    Name = item.Name,
                    Enabled = item.Enabled,
                    Protocol = DataExchangeBrokerDlg.NormalizeProtocol(item.Protocol)
                };
            }

            /// <summary>
            /// Null tags and tags that TagManager reports as dummies are excluded.
            /// </summary>
            internal bool IsNotDummyTag(ITag item)
            {
                return item != null &&
                       !TagManager.IsDummyTag(item);
            }

            /// <summary>
            /// Rejects blank names and any name that IsSystemTagsName flags.
            /// </summary>
            internal bool IsNotReservedName(string item)
            {
                return !string.IsNullOrWhiteSpace(item) &&
                       !DataExchangeBrokerDlg.IsSystemTagsName(item);
            }

            /// <summary>
            /// Identity selector; PassThroughValue and PassThroughEntry do the same.
            /// </summary>
            internal string PassThroughText(string item)
            {
                return item;
            }

            internal bool HasText2(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal string PassThroughValue(string item)
            {
                return item;
            }

            internal string GetTypeAtomicName(ITypeString item)
            {
                return item.AtomicName;
            }

            internal bool IsNonBlankEntry(string item)
            {
                return !string.IsNullOrWhiteSpace(item);
            }

            internal string PassThroughEntry(string item)
            {
                return item;
            }

            /// <summary>
            /// Works like the BrokerRow helpers: filter out blank local names, group by name, then
            /// keep the group's last ActivityRow.
            /// </summary>
            internal bool HasLocalTagName(ActivityRow item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            internal string GetLocalTagName(ActivityRow item)
            {
                return item.LocalTagName;
            }

            internal ActivityRow GetLastLocalTagItem(IGrouping<string, ActivityRow> group)
            {
                return group.Last();
            }

            internal bool IsLocalTagItemPresent(ActivityRow item)
            {
                return item != null;
            }

            /// <summary>
            /// Excludes rows that report unlink or manual consume, leaving the other consume
            /// activity.
            /// </summary>
            internal bool IsLocalTagItemEligible(ActivityRow item)
            {
                return item != null && !item.IsUnlinkConsume() && !item.IsManualConsume();
            }

            internal bool HasTagNameValue(BrokerRow item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.TagName);
            }

            internal string GetTagGroupKey3(IGrouping<string, BrokerRow> group)
            {
                return group.Key;
            }

            /// <summary>
            /// Reports only the last row's selection, so the ticks on earlier duplicates of the
            /// same tag are ignored.
            /// </summary>
            internal bool IsLastTagSelected(IGrouping<string, BrokerRow> group)
            {
                return group.Last().IsSelectedForApply;
            }

            internal bool IsDataExchangeActionItem(DataExchangeBulkPlanItem item)
            {
                return item != null && DataExchangeBrokerDlg.IsPublishAction(item.Action);
            }

            internal string GetLocalTagNameValue(DataExchangeBulkPlanItem item)
            {
                return item.LocalTagName;
            }

            internal string GetActionGroupKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }

            internal DataExchangeBulkPlanItem GetLastPlanItem2(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Last();
            }

            /// <summary>
            /// Keeps tags with publishing enabled that are not remote.
            /// </summary>
            internal bool IsPublishableLocalTag2(ITag item)
            {
                return item != null && item.PublishEnabled && !item.IsRemoteTag;
            }

            internal bool HasNonBlankLocalTag(DataExchangeBulkPlanItem item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            internal string GetPlanLocalTagName(DataExchangeBulkPlanItem item)
            {
                return item.LocalTagName;
            }

            internal bool HasConnectionName2(DataExchangeConnection item)
            {
                return item != null && !string.IsNullOrWhiteSpace(item.Name);
            }

            /// <summary>
            /// HasConnectionName2 guarantees a non-null Name before this Trim runs.
            /// </summary>
            internal string GetTrimmedConnectionName(DataExchangeConnection item)
            {
                return item.Name.Trim();
            }

            /// <summary>
            /// Matches "ManualConsume" rows with a non-blank local tag name.
            /// </summary>
            internal bool HasManualConsumeLocalTag(DataExchangeBulkPlanItem item)
            {
                return item != null &&
                       string.Equals(item.Action, "ManualConsume", StringComparison.OrdinalIgnoreCase) &&
                       !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            internal string GetLocalTagTrimmed(DataExchangeBulkPlanItem item)
            {
                return (item.LocalTagName ?? string.Empty).Trim();
            }

            internal string GetConsumeGroupKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }

            /// <summary>
            /// Keeps the last plan item per consume key, so later rows override earlier ones.
            /// </summary>
            internal DataExchangeBulkPlanItem GetLastConsumeItem(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Last();
            }

            internal bool HasConsumeSettingsTag(DataExchangeBulkPlanItem item)
            {
                return item != null && string.Equals(item.Action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase) &&
                       !string.IsNullOrWhiteSpace(item.LocalTagName);
            }

            internal string GetTrimmedLocalTagValue(DataExchangeBulkPlanItem item)
            {
                return (item.LocalTagName ?? string.Empty).Trim();
            }

            internal string GetPlanGroupKey(IGrouping<string, DataExchangeBulkPlanItem> group)
            {
                return group.Key;
            }
        }
    }
}
