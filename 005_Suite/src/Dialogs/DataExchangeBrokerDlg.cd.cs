/*
 * Helper methods for the data exchange broker dialog: null-tolerant predicates, selectors and
 * converters over connections, write ACL rules, tags, connection status rows, bulk plan items and
 * validation issues. Each takes one argument and returns a bool or a derived value, so each can be
 * passed directly to LINQ operators such as Where and Select. The class holds no fields, so the
 * methods share no state and can be called in any order. Apart from TestConnection, which runs a
 * connection test through DataExchangeConnectionTestClient, the methods read their argument or
 * pass it to a static helper. Several methods duplicate the same test under different names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using DataExchangeConnection = ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
using DataExchangeWriteAclRule = ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg
{
	private sealed partial class DelegateCache
	{
		/// <summary>
		/// Copies the five rule properties one by one into a new instance, so editing the copy
		/// leaves the original untouched; unlike NormalizeWriteRule, values are copied as they are,
		/// with no trimming or defaults, and a null item throws.
		/// </summary>
		internal DataExchangeWriteAclRule CloneWriteRule(DataExchangeWriteAclRule item)
		{
			DataExchangeWriteAclRule writeAclRule = new DataExchangeWriteAclRule();
			writeAclRule.Enabled = item.Enabled;
			writeAclRule.ConnectionName = item.ConnectionName;
			writeAclRule.NamespacePattern = item.NamespacePattern;
			writeAclRule.AllowWrite = item.AllowWrite;
			writeAclRule.Description = item.Description;
			return writeAclRule;
		}

		/// <summary>
		/// A null connection counts as disabled because the null-conditional read falls through to
		/// false.
		/// </summary>
		internal bool IsEnabledConnection(DataExchangeConnection item)
		{
			return item?.Enabled ?? false;
		}

		internal bool IsPublishEnabled(DataExchangeConnection item)
		{
			return item?.PublishEnabled ?? false;
		}

		internal bool IsRuleEnabled(DataExchangeWriteAclRule item)
		{
			return item?.Enabled ?? false;
		}

		/// <summary>
		/// True only for a non-null tag that has PublishEnabled set and is not remote, so a remote
		/// tag with publishing switched on is excluded; IsNonRemotePublished and
		/// IsPublishedLocalTag apply the same test.
		/// </summary>
		internal bool IsPublishableLocalTag(ITag item)
		{
			if (item != null && item.PublishEnabled)
			{
				return !item.IsRemoteTag;
			}
			return false;
		}

		/// <summary>
		/// Requires both Enabled and PublishEnabled, whereas IsPublishEnabled checks only
		/// PublishEnabled and passes a publishing connection that is disabled.
		/// </summary>
		internal bool CanPublishConnection(DataExchangeConnection item)
		{
			if (item != null && item.Enabled)
			{
				return item.PublishEnabled;
			}
			return false;
		}

		internal bool IsConnectionPresent(DataExchangeConnection item)
		{
			return item != null;
		}

		/// <summary>
		/// Passes the row's Target to the dialog's static GetTargetName; the row itself must be
		/// non-null.
		/// </summary>
		internal string GetTargetName(ConnectionStatusRow item)
		{
			return DataExchangeBrokerDlg.GetTargetName(item.Target);
		}

		internal bool IsItemPresent(ConnectionStatusRow item)
		{
			return item != null;
		}

		/// <summary>
		/// Filter with this before GetTrimmedRole, which calls Trim on Role and throws when Role is
		/// null.
		/// </summary>
		internal bool HasRole(ConnectionStatusRow item)
		{
			return !string.IsNullOrWhiteSpace(item.Role);
		}

		internal string GetTrimmedRole(ConnectionStatusRow item)
		{
			return item.Role.Trim();
		}

		internal string GetLastError(ConnectionStatusRow item)
		{
			return item.LastError;
		}

		/// <summary>
		/// Whitespace-only text counts as empty; HasContent, IsNotBlankText, IsFilled and the other
		/// string checks below apply the same test.
		/// </summary>
		internal bool HasText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal string GetKeyText(ConnectionStatusRow item)
		{
			return item.GetBrokerName();
		}

		internal bool HasContent(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		/// <summary>
		/// The comparison ignores case, so a status of "connected" also matches.
		/// </summary>
		internal bool IsConnected(ConnectionStatusRow item)
		{
			return string.Equals(item.Status, "Connected", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Trace: "Degraded" returns true whatever the broker name; "Connected" with a blank broker
		/// name returns false; "Connected" with a broker name returns true; every other status
		/// returns false.
		/// </summary>
		internal bool IsHealthyStatus(ConnectionStatusRow item)
		{
			if (string.Equals(item.Status, "Degraded", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (!string.IsNullOrWhiteSpace(item.GetBrokerName()))
			{
				return string.Equals(item.Status, "Connected", StringComparison.OrdinalIgnoreCase);
			}
			return false;
		}

		/// <summary>
		/// True for "Failed" or "Disconnected" in any letter case; every other status, including
		/// "Connected" and "Disabled", gives false, and a null row throws.
		/// </summary>
		internal bool IsActiveStatus(ConnectionStatusRow item)
		{
			if (!string.Equals(item.Status, "Failed", StringComparison.OrdinalIgnoreCase))
			{
				return string.Equals(item.Status, "Disconnected", StringComparison.OrdinalIgnoreCase);
			}
			return true;
		}

		internal bool IsDisabledStatus(ConnectionStatusRow item)
		{
			return string.Equals(item.Status, "Disabled", StringComparison.OrdinalIgnoreCase);
		}

		internal bool IsNotBlankText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		/// <summary>
		/// A null node gives false instead of throwing.
		/// </summary>
		internal bool IsNamespaceFolder(BrowseNode item)
		{
			if (item != null)
			{
				return item.GetNodeType() == NamespaceNodeType.Folder;
			}
			return false;
		}

		internal bool CanApplyPlanItem(DataExchangeBulkPlanItem item)
		{
			return item?.CanApply ?? false;
		}

		/// <summary>
		/// All three conditions must hold, so an item that is selected but cannot be applied is
		/// left out.
		/// </summary>
		internal bool IsSelectedAndApplicable3(DataExchangeBulkPlanItem item)
		{
			if (item != null && item.CanApply)
			{
				return item.IsSelectedForApply;
			}
			return false;
		}

		/// <summary>
		/// Unlike IsConnected, this accepts a null row: the status becomes null, and
		/// string.Equals(null, "Connected") is false.
		/// </summary>
		internal bool HasConnectedStatus(ConnectionStatusRow item)
		{
			string status;
			if (item == null)
			{
				status = null;
			}
			else
			{
				status = item.Status;
			}
			return string.Equals(status, "Connected", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The row counts as having detail when its Failures value passes IsNumeric, or else when
		/// LastError is not blank; for a null row, IsNumeric receives null.
		/// </summary>
		internal bool HasFailureDetail(ConnectionStatusRow item)
		{
			if (!IsNumeric((item != null) ? item.Failures : null))
			{
				if (item != null)
				{
					return !string.IsNullOrWhiteSpace(item.LastError);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// The same string serves as both constructor arguments of FilterOption.
		/// </summary>
		internal FilterOption CreateNamedChoice(string name)
		{
			return new FilterOption(name, name);
		}

		/// <summary>
		/// Returns the latest stage that has a time: completed, then sent, then queued. Example:
		/// Completed null, Sent 10:05, Queued 10:00 gives 10:05. An event with no times gets
		/// DateTime.MinValue, which sorts before every real time.
		/// </summary>
		internal DateTime GetLatestEventTime(DataExchangeWriteEventSnapshot item)
		{
			DateTime? completedUtc = item.CompletedUtc;
			if (!completedUtc.HasValue)
			{
				DateTime? sentUtc = item.SentUtc;
				if (!sentUtc.HasValue)
				{
					DateTime? queuedUtc = item.QueuedUtc;
					if (queuedUtc.HasValue)
					{
						return queuedUtc.GetValueOrDefault();
					}
					return DateTime.MinValue;
				}
				return sentUtc.GetValueOrDefault();
			}
			return completedUtc.GetValueOrDefault();
		}

		internal bool HasLastError(ConnectionStatusRow item)
		{
			return !string.IsNullOrWhiteSpace(item.LastError);
		}

		internal bool IsRulePresent(DataExchangeWriteAclRule item)
		{
			return item != null;
		}

		/// <summary>
		/// Blank or whitespace ConnectionName and NamespacePattern become "*" and all other values
		/// are trimmed; a null Description becomes "" but a non-null one is kept untrimmed.
		/// Example: ConnectionName " plc1 " and NamespacePattern "   " give "plc1" and "*".
		/// </summary>
		internal DataExchangeWriteAclRule NormalizeWriteRule(DataExchangeWriteAclRule item)
		{
			DataExchangeWriteAclRule rule = new DataExchangeWriteAclRule();
			rule.Enabled = item.Enabled;
			string connectionName;
			if (!string.IsNullOrWhiteSpace(item.ConnectionName))
			{
				connectionName = item.ConnectionName.Trim();
			}
			else
			{
				connectionName = "*";
			}
			rule.ConnectionName = connectionName;
			string namespacePattern;
			if (!string.IsNullOrWhiteSpace(item.NamespacePattern))
			{
				namespacePattern = item.NamespacePattern.Trim();
			}
			else
			{
				namespacePattern = "*";
			}
			rule.NamespacePattern = namespacePattern;
			rule.AllowWrite = item.AllowWrite;
			string description = item.Description;
			if (description == null)
			{
				description = "";
			}
			rule.Description = description;
			return rule;
		}

		internal bool IsRemote(ITag item)
		{
			return item?.IsRemoteTag ?? false;
		}

		internal bool HasConnectionName(DataExchangeConnection item)
		{
			if (item != null)
			{
				return !string.IsNullOrWhiteSpace(item.Name);
			}
			return false;
		}

		/// <summary>
		/// Throws when Name is null, so filter with HasConnectionName or IsNamedConnection first.
		/// </summary>
		internal string GetTrimmedName(DataExchangeConnection item)
		{
			return item.Name.Trim();
		}

		internal bool IsNamedConnection(DataExchangeConnection item)
		{
			if (item != null)
			{
				return !string.IsNullOrWhiteSpace(item.Name);
			}
			return false;
		}

		internal string GetConnectionName2(DataExchangeConnection item)
		{
			return item.Name.Trim();
		}

		internal bool IsConnectionSet(DataExchangeConnection item)
		{
			return item != null;
		}

		/// <summary>
		/// Returns its input unchanged, for calls that need a selector which keeps the value as it
		/// is.
		/// </summary>
		internal string Identity(string item)
		{
			return item;
		}

		internal string GetPairKey(KeyValuePair<string, string> item)
		{
			return item.Key;
		}

		/// <summary>
		/// Tags must be non-null, or the Count read throws.
		/// </summary>
		internal bool HasTags(ConnectionEntry item)
		{
			return item.Tags.Count > 0;
		}

		internal bool HasTagSources(ConnectionRename item)
		{
			return item.Tags.Count > 0;
		}

		internal string GetAtomicName(ITag item)
		{
			return item?.AtomicName;
		}

		internal bool IsFilled(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal string GetTagAtomicName(ITag item)
		{
			return item.AtomicName;
		}

		internal bool IsConnectionAvailable(DataExchangeConnection item)
		{
			return item != null;
		}

		internal bool IsConnectionDefined(DataExchangeConnection item)
		{
			return item != null;
		}

		internal bool IsEnabledForUse(DataExchangeConnection item)
		{
			if (item != null)
			{
				return item.Enabled;
			}
			return false;
		}

		/// <summary>
		/// Every severity except Info passes; HasIssueSeverity applies the same test.
		/// </summary>
		internal bool HasSeverity(DataExchangeValidationIssue item)
		{
			return item.Severity != DataExchangeValidationIssueSeverity.Info;
		}

		internal string GetIssueText(DataExchangeValidationIssue item)
		{
			return item.ToString();
		}

		internal bool IsConnectionNonNull(DataExchangeConnection item)
		{
			return item != null;
		}

		internal bool HasIssueSeverity(DataExchangeValidationIssue item)
		{
			return item.Severity != DataExchangeValidationIssueSeverity.Info;
		}

		internal bool IsConnectionReady(DataExchangeConnection item)
		{
			return item != null;
		}

		internal bool IsConnectionToggleOn(DataExchangeConnection item)
		{
			if (item != null)
			{
				return item.Enabled;
			}
			return false;
		}

		/// <summary>
		/// Builds broker connection info for the connection and runs the test synchronously. The
		/// connection is returned alongside its result so that a failure can be traced back to its
		/// connection; IsTestFailed reads this tuple.
		/// </summary>
		internal (DataExchangeConnection, DataExchangeConnectionTestResult) TestConnection(DataExchangeConnection connection)
		{
			return (connection, DataExchangeConnectionTestClient.Test(BuildBrokerConnectionInfo(connection, true, false)));
		}

		internal bool IsTestFailed((DataExchangeConnection connection, DataExchangeConnectionTestResult result) item)
		{
			return !item.result.Success;
		}

		internal bool IsConnectionAssigned(DataExchangeConnection item)
		{
			return item != null;
		}

		internal ValidationRow CreateIssueRow(DataExchangeValidationIssue issue)
		{
			return new ValidationRow(issue);
		}

		internal bool IsIssuePresent(DataExchangeValidationIssue item)
		{
			return item != null;
		}

		internal ValidationRow WrapIssue(DataExchangeValidationIssue item)
		{
			return new ValidationRow(item);
		}

		internal bool IsPlanItemSelected(DataExchangeBulkPlanItem item)
		{
			return item.IsSelectedForApply;
		}

		internal bool IsTextPresent(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		/// <summary>
		/// Converts the settings rule into the service-layer type of the same name by copying the
		/// five properties unchanged, so any trimming or defaults must come from NormalizeWriteRule
		/// before this call.
		/// </summary>
		internal ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule ToServiceWriteRule(DataExchangeWriteAclRule item)
		{
			return new ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule
			{
				Enabled = item.Enabled,
				ConnectionName = item.ConnectionName,
				NamespacePattern = item.NamespacePattern,
				AllowWrite = item.AllowWrite,
				Description = item.Description
			};
		}

		internal bool IsNonRemotePublished(ITag item)
		{
			if (item != null && item.PublishEnabled)
			{
				return !item.IsRemoteTag;
			}
			return false;
		}

		internal string GetNamespacePath(ITag item)
		{
			return item.NamespacePath;
		}

		/// <summary>
		/// The action is compared with "PublishLocal" ignoring case; for a null item the action is
		/// null and the result is false.
		/// </summary>
		internal bool IsPublishLocalAction2(DataExchangeBulkPlanItem item)
		{
			return string.Equals(item?.Action, "PublishLocal", StringComparison.OrdinalIgnoreCase);
		}

		internal bool IsTagPresent(ITag item)
		{
			return item != null;
		}

		/// <summary>
		/// First throws when the group has no elements.
		/// </summary>
		internal ITag GetFirstTag(IGrouping<string, ITag> group)
		{
			return group.First();
		}

		/// <summary>
		/// A null LocalTagName becomes "" so that Trim cannot throw; the item itself must be
		/// non-null. GetPlanTagName is identical.
		/// </summary>
		internal string GetLocalTagName(DataExchangeBulkPlanItem item)
		{
			string localTagName = item.LocalTagName;
			if (localTagName == null)
			{
				localTagName = "";
			}
			return localTagName.Trim();
		}

		/// <summary>
		/// Pairs the tag with the label returned by GetDataExchangeRoleLabel for that tag.
		/// </summary>
		internal TagLabelPair<ITag, string> CreateTagLabelPair(ITag tag)
		{
			return new TagLabelPair<ITag, string>(tag, GetDataExchangeRoleLabel(tag));
		}

		/// <summary>
		/// A null row gives false; otherwise the result is the row's IsUnlinkConsume.
		/// </summary>
		internal bool IsTagCandidateValid(ActivityRow item)
		{
			if (item != null)
			{
				return item.IsUnlinkConsume();
			}
			return false;
		}

		/// <summary>
		/// Returns only the fourth tuple element, alternate, and ignores the other three.
		/// </summary>
		internal string GetResolvedText((ActivityRow connection, ITag tag, string requested, string alternate) item)
		{
			return item.alternate;
		}

		internal bool IsNotEmptyText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal bool HasNonBlankText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal string GetPlanTagName(DataExchangeBulkPlanItem item)
		{
			string localTagName = item.LocalTagName;
			if (localTagName == null)
			{
				localTagName = "";
			}
			return localTagName.Trim();
		}

		internal bool HasMeaningfulText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal bool IsContentText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		/// <summary>
		/// Requires the row to be selected and to have a non-blank TagName; after this filter,
		/// GetRowTagName returns non-blank names only.
		/// </summary>
		internal bool HasSelectedTagName(BrokerRow item)
		{
			if (item != null && item.IsSelectedForApply)
			{
				return !string.IsNullOrWhiteSpace(item.TagName);
			}
			return false;
		}

		internal string GetRowTagName(BrokerRow item)
		{
			return item.TagName;
		}

		/// <summary>
		/// Excludes null tags and any tag that TagManager.IsDummyTag reports as a dummy.
		/// </summary>
		internal bool IsRealTag(ITag item)
		{
			if (item != null)
			{
				return !TagManager.IsDummyTag(item);
			}
			return false;
		}

		internal bool IsPublishedLocalTag(ITag item)
		{
			if (item != null && item.PublishEnabled)
			{
				return !item.IsRemoteTag;
			}
			return false;
		}

		internal string GetTagNamespace(ITag item)
		{
			return item.NamespacePath;
		}

		internal bool HasValueText(string item)
		{
			return !string.IsNullOrWhiteSpace(item);
		}

		internal bool IsPlanItemPresent2(DataExchangeBulkPlanItem item)
		{
			return item != null;
		}
	}
}
