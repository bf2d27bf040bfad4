/*
 * Small helper objects for the broker dialog hold values in public fields, which must be set
 * before their predicate method is called. They cover text search over grid rows, picking remote
 * tags and bulk-plan items by connection name and normalized namespace path, snapshot lookup by
 * key, action-name checks and generated connection names.
 */
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Suite.Dialogs
{
	/// <summary>
	/// Отдельное окно сервисов обмена данными.
	/// </summary>
	public partial class DataExchangeBrokerDlg : Window
	{
		private sealed partial class PublishFilterContext
		{
			/// <summary>
			/// Returns false for anything that is not a BrokerRow. Otherwise it is true when
			/// SearchText is found, ignoring case, in any of the eight listed row columns.
			/// </summary>
			internal bool Matches(object item)
			{
				var row = item as BrokerRow;
				if (row == null)
				{
					return false;
				}

				return ContainsIgnoreCase(row.TagName, SearchText)
					|| ContainsIgnoreCase(row.DocumentName, SearchText)
					|| ContainsIgnoreCase(row.DataType, SearchText)
					|| ContainsIgnoreCase(row.CurrentMode, SearchText)
					|| ContainsIgnoreCase(row.CurrentNamespace, SearchText)
					|| ContainsIgnoreCase(row.SuggestedNamespace, SearchText)
					|| ContainsIgnoreCase(row.RemoteAccess, SearchText)
					|| ContainsIgnoreCase(row.StatusMessage, SearchText);
			}
		}

		private sealed class ConnectionRowFilter
		{
			public string SearchText;

			/// <summary>
			/// Works the same way for ActivityRow items, checking ten columns, including the remote
			/// address, timeout and quality settings.
			/// </summary>
			internal bool Matches(object item)
			{
				var row = item as ActivityRow;
				if (row == null)
				{
					return false;
				}

				return ContainsIgnoreCase(row.LocalTagName, SearchText)
					|| ContainsIgnoreCase(row.DocumentName, SearchText)
					|| ContainsIgnoreCase(row.DataType, SearchText)
					|| ContainsIgnoreCase(row.ConnectionName, SearchText)
					|| ContainsIgnoreCase(row.RemoteNamespacePath, SearchText)
					|| ContainsIgnoreCase(row.RemoteSourceAddress, SearchText)
					|| ContainsIgnoreCase(row.WriteEnabled, SearchText)
					|| ContainsIgnoreCase(row.TimeoutMs, SearchText)
					|| ContainsIgnoreCase(row.QualityBehavior, SearchText)
					|| ContainsIgnoreCase(row.StatusMessage, SearchText);
			}
		}

		private sealed class ConnectionNameFilter2
		{
			public string ConnectionName;
			public HashSet<string> NamespacePaths;
			public Func<ITag, bool> TagPredicate;

			/// <summary>
			/// Null and non-remote tags never match. A null connection name counts as empty and is
			/// trimmed, but ConnectionName itself is not trimmed, so it must be stored trimmed.
			/// NamespacePaths must hold paths already passed through NormalizePath, because the
			/// tag's path is normalized before the lookup.
			/// </summary>
			internal bool IsMatch(ITag tag)
			{
				if ((object)tag == null || !tag.IsRemoteTag)
				{
					return false;
				}

				string connectionName = tag.RemoteConnectionName ?? "";
				if (!string.Equals(connectionName.Trim(), ConnectionName, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}

				return NamespacePaths.Contains(NamespacePathValidator.NormalizePath(tag.RemoteNamespacePath));
			}
		}

		private sealed class PlanContext
		{
			public string ConnectionName3;
			public HashSet<string> NamespacePaths;
			public string RootPath;

			/// <summary>
			/// An item must pass four checks in order: it can be applied, its action is a consume
			/// action, its trimmed connection name matches, and its normalized namespace is in the
			/// set. Only then is its remote path checked against RootPath.
			/// </summary>
			internal bool IsApplicable(DataExchangeBulkPlanItem item)
			{
				if ((object)item == null || !item.CanApply || !IsConsumeAction(item.Action))
				{
					return false;
				}

				string connectionName = item.ConnectionName ?? "";
				if (!string.Equals(connectionName.Trim(), ConnectionName3, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}

				if (!NamespacePaths.Contains(NamespacePathValidator.NormalizePath(item.RemoteNamespacePath)))
				{
					return false;
				}

				return MatchesRemotePath(item, RootPath);
			}

			/// <summary>
			/// Unlike IsApplicable, this ignores the action and the namespace. The path tested
			/// under RootPath is MappingRemotePath, unless that is blank or whitespace, in which
			/// case StructureRootPath is used.
			/// </summary>
			internal bool MatchesMappedRoot(DataExchangeBulkPlanItem item)
			{
				if ((object)item == null || !item.CanApply)
				{
					return false;
				}

				string connectionName = item.ConnectionName ?? "";
				if (!string.Equals(connectionName.Trim(), ConnectionName3, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}

				return IsPathUnder(RootPath, string.IsNullOrWhiteSpace(item.MappingRemotePath) ? item.StructureRootPath : item.MappingRemotePath);
			}
		}

		private sealed class MappingSnapshotLookup
		{
			public Dictionary<string, DataExchangeConsumeMappingSnapshot> Snapshots;

			/// <summary>
			/// The dictionary indexer throws KeyNotFoundException when the key is absent.
			/// </summary>
			internal DataExchangeConsumeMappingSnapshot GetSnapshot(string key)
			{
				return Snapshots[key];
			}
		}

		private sealed class ActionNameMatcher
		{
			public string ExpectedName;

			internal bool Matches(string item)
			{
				return string.Equals(item, ExpectedName, StringComparison.OrdinalIgnoreCase);
			}
		}

		private sealed class PlanItemMatcher
		{
			public DataExchangeBulkPlanItem PlanItem;
			public Func<BrokerRow, bool> ItemPredicate;

			/// <summary>
			/// Matches by reference, not by value. A null row yields a null plan item, which
			/// matches only when PlanItem is also null.
			/// </summary>
			internal bool MatchesPlanItem(BrokerRow item)
			{
				DataExchangeBulkPlanItem planItem = item == null ? null : item.GetPlanItem();
				return (object)planItem == (object)PlanItem;
			}
		}

		private sealed class BlockingActionFilter
		{
			public string ActionName;

			/// <summary>
			/// True only when the action equals ActionName, ignoring case, and the planner also
			/// reports the item as blocking.
			/// </summary>
			internal bool IsBlockingAction(DataExchangeBulkPlanItem item)
			{
				if ((object)item == null)
				{
					return false;
				}

				if (string.Equals(item.Action, ActionName, StringComparison.OrdinalIgnoreCase))
				{
					return DataExchangeNamespaceBulkPlanner.IsBlockingApplyRow(item);
				}

				return false;
			}
		}

		private sealed class NameState
		{
			public int Index;

			/// <summary>
			/// Builds the name from Index, so Index 3 gives "Remote_3". A null item throws here.
			/// </summary>
			internal bool MatchesRemoteName(DataExchangeConnection item)
			{
				return string.Equals(item.Name, $"Remote_{Index}", StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
