/*
 * Rebuilds the dialog's list of consumed tags by merging the project's remote tags with pending
 * bulk-plan items, and builds the per-tag detail and unpublish entries. RebuildRows indexes plan
 * items by action and local tag name. It then adds one row per remote tag, with a note naming any
 * pending change and any missing connection. Finally it adds rows for pending mappings whose
 * target is not already a remote tag. After both passes it calls the filtering, header and button
 * refresh routines, so they see the final list. BuildTagDetails lets a pending plan item override
 * the tag's current settings, and BuildUnpublishItem turns a published tag into a pre-selected
 * removal item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using Kernel.DataExchange;
using Ookii.Dialogs.Wpf;
using ConfigSuite.ProjectSettings.Classes;
using ConfigSuite.Internationalization;
using Kernel.Tag;

namespace Suite.Dialogs
{
	public partial class DataExchangeBrokerDlg : Window
	{
		/// <summary>
		/// A null argument is treated as an empty tag list, so only rows from pending mapping items
		/// can appear.
		/// </summary>
		private void RebuildRows(IReadOnlyList<ITag> namespaceTags)
		{
			if(namespaceTags == null)
				namespaceTags = Array.Empty<ITag>();

			// Names are trimmed and compared case-insensitively, and blank names are dropped. A
			// tag or mapping with an empty connection name therefore always gets the
			// missing-connection note.
			HashSet<string> knownConnections = Connections2
				.Where(connection => !string.IsNullOrWhiteSpace(connection?.ConnectionName))
				.Select(connection => connection.ConnectionName.Trim())
				.ToHashSet(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, ITag> localTags = BuildTagDictionary(namespaceTags);
			Dictionary<string, ITag> remoteTags = BuildTagMapByName(namespaceTags);
			// Each lookup keeps only the last plan item per local tag name. For example,
			// "LinkLocalTag" items for "Pump1" and "pump1 " collapse to the later one. This first
			// lookup also drives the second pass below.
			Dictionary<string, DataExchangeBulkPlanItem> consumeMappings = BulkPlanItems
				.Where(row => row != null && string.Equals(row.Action, "LinkLocalTag", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(row.LocalTagName))
				.GroupBy(row => (row.LocalTagName ?? "").Trim(), StringComparer.OrdinalIgnoreCase)
				.ToDictionary(group => group.Key, group => group.Last(), StringComparer.OrdinalIgnoreCase);
			Dictionary<string, DataExchangeBulkPlanItem> consumeSettings = BulkPlanItems
				.Where(row => row != null && string.Equals(row.Action, "LinkRemoteTag", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(row.LocalTagName))
				.GroupBy(row => (row.LocalTagName ?? "").Trim(), StringComparer.OrdinalIgnoreCase)
				.ToDictionary(group => group.Key, group => group.Last(), StringComparer.OrdinalIgnoreCase);
			// Unlike the two lookups above, this key is the stored local tag name without
			// trimming. A name with surrounding spaces only matches a lookup with the same spaces.
			Dictionary<string, DataExchangeBulkPlanItem> consumeUnlinks = BulkPlanItems
				.Where(row => row != null && string.Equals(row.Action, "UpdateRemoteTag", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(row.LocalTagName))
				.GroupBy(row => row.LocalTagName ?? "", StringComparer.OrdinalIgnoreCase)
				.ToDictionary(group => group.Key, group => group.Last(), StringComparer.OrdinalIgnoreCase);

			ActivityRows.Clear();
			HashSet<string> emittedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Only remote tags get rows here, ordered by node path so the list order is stable
			// between rebuilds.
			foreach(ITag tag in namespaceTags
				.Where(tag => tag != null && tag.IsRemoteTag)
				.OrderBy(tag => NodePath(tag), StringComparer.OrdinalIgnoreCase))
			{
				string tagKey = NodePath(tag);
				// Each lookup tries the full node path first, then the atomic name. A tag at
				// "Area/Pump1" with atomic name "Pump1" still finds an item keyed "Pump1".
				consumeMappings.TryGetValue(tagKey, out DataExchangeBulkPlanItem consumeMappingRow);
				if(consumeMappingRow == null && !string.IsNullOrWhiteSpace(tag.AtomicName))
					consumeMappings.TryGetValue(tag.AtomicName, out consumeMappingRow);
				consumeSettings.TryGetValue(tagKey, out DataExchangeBulkPlanItem consumeSettingsRow);
				if(consumeSettingsRow == null && !string.IsNullOrWhiteSpace(tag.AtomicName))
					consumeSettings.TryGetValue(tag.AtomicName, out consumeSettingsRow);
				consumeUnlinks.TryGetValue(tagKey, out DataExchangeBulkPlanItem consumeUnlinkRow);
				if(consumeUnlinkRow == null && !string.IsNullOrWhiteSpace(tag.AtomicName))
					consumeUnlinks.TryGetValue(tag.AtomicName, out consumeUnlinkRow);

				string note = "";
				string effectiveConnectionName = (consumeMappingRow?.ConnectionName ?? tag.RemoteConnectionName ?? "").Trim();
				if(!knownConnections.Contains(effectiveConnectionName))
				{
					note = string.Format(
						CultureInfo.InvariantCulture,
						GetLocalizedText("DataExchangeBroker_StatusMissingConnectionFormat", "DataExchangeBroker_StatusMissingConnectionFormat"),
						effectiveConnectionName);
				}
				// Only one pending message is shown, chosen in the order unlink, mapping,
				// settings, and the missing-connection text follows it. The same order picks which
				// plan item is attached to the row.
				if(consumeUnlinkRow != null)
				{
					string message = GetLocalizedText("DataExchangeBroker_NamespaceConsumePendingUnlinkMessage", "Pending unlink: Consume will be removed after Review & Apply.");
					note = string.IsNullOrWhiteSpace(note) ? message : message + " " + note;
				}
				else if(consumeMappingRow != null)
				{
					string message = GetLocalizedText("DataExchangeBroker_NamespaceConsumePendingMappingMessage", "Pending consume mapping: review and apply to save.");
					note = string.IsNullOrWhiteSpace(note) ? message : message + " " + note;
				}
				else if(consumeSettingsRow != null)
				{
					string message = GetLocalizedText("DataExchangeBroker_NamespaceConsumePendingSettingsMessage", "Pending consume settings update: review and apply to save.");
					note = string.IsNullOrWhiteSpace(note) ? message : message + " " + note;
				}

				ActivityRows.Add(new ActivityRow(
					tag,
					note,
					consumeUnlinkRow ?? consumeMappingRow ?? consumeSettingsRow));
				// The node paths recorded here let the second pass skip mappings already shown.
				if(!string.IsNullOrWhiteSpace(tagKey))
					emittedKeys.Add(tagKey);
			}

			// Adds mapping items whose local tag got no row above, meaning targets that are not
			// remote tags or cannot be resolved.
			foreach(DataExchangeBulkPlanItem consumeMappingRow in consumeMappings.Values
				.Where(row => !string.IsNullOrWhiteSpace(row.LocalTagName))
				.OrderBy(row => row.LocalTagName, StringComparer.OrdinalIgnoreCase))
			{
				string localTagName = (consumeMappingRow.LocalTagName ?? "").Trim();
				// emittedKeys.Add returns false for a name already present, which also skips
				// repeats within this pass.
				if(string.IsNullOrWhiteSpace(localTagName) || !emittedKeys.Add(localTagName))
					continue;

				ITag localTag = ResolveTag(localTagName, localTags, remoteTags);
				// A mapping that resolves to a remote tag is skipped. An unresolved name still
				// gets a row, with a null tag.
				if(localTag != null && localTag.IsRemoteTag)
					continue;

				string note = "";
				// The connection comes only from the plan item, since there may be no tag to fall
				// back on.
				string effectiveConnectionName = (consumeMappingRow.ConnectionName ?? "").Trim();
				if(!knownConnections.Contains(effectiveConnectionName))
				{
					note = string.Format(
						CultureInfo.InvariantCulture,
						GetLocalizedText("DataExchangeBroker_StatusMissingConnectionFormat", "DataExchangeBroker_StatusMissingConnectionFormat"),
						effectiveConnectionName);
				}
				string message = GetLocalizedText("DataExchangeBroker_NamespaceConsumePendingMappingMessage", "Pending consume mapping: review and apply to save.");
				note = string.IsNullOrWhiteSpace(note) ? message : message + " " + note;
				ActivityRows.Add(new ActivityRow(localTag, note, consumeMappingRow));
			}

			// These run after both passes so that filtering, headers and buttons reflect the
			// complete row set.
			FilterExistingConsumeTags();
			UpdateSectionHeaders();
			UpdateConsumeButtons();
		}

		private static DataExchangeBrokerDlg.BrokerRow BuildTagDetails(
			ITag tag,
			DataExchangeBulkPlanItem consumeSettingsRow)
		{
			// The mode is derived in order: no tag gives None, remote gives Consume, publishing
			// enabled gives Publish, and anything else gives None.
			string currentMode = tag == null ? "None" : tag.IsRemoteTag ? "Consume" : tag.PublishEnabled ? "Publish" : "None";
			string currentNamespacePath = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(tag?.NamespacePath);
			string suggestedNamespacePath = string.IsNullOrWhiteSpace(consumeSettingsRow?.NamespacePath) ? "" : consumeSettingsRow.NamespacePath;
			string statusMessage = consumeSettingsRow?.Message ?? "";
			// Pending plan values win over the tag's own. If both are null the column is left
			// blank.
			bool? publishOnChange = consumeSettingsRow?.PublishOnChange ?? tag?.PublishOnChange;
			int? publishIntervalMs = consumeSettingsRow?.PublishIntervalMs ?? tag?.PublishIntervalMs;
			// The access column shows when the plan item's access parses or a tag exists. If
			// parsing fails, the tag's access is used, or ReadOnly when there is no tag.
			bool hasRemoteAccess = TryParseAccess(consumeSettingsRow?.AccessMode, out _) || tag != null;
			ServiceCommonTypes.DataExchange.PublishAccess remoteAccessMode = TryParseAccess(consumeSettingsRow?.AccessMode, out ServiceCommonTypes.DataExchange.PublishAccess parsedAccess)
				? parsedAccess
				: (tag?.PublishAccess ?? ServiceCommonTypes.DataExchange.PublishAccess.ReadOnly);

			// TagName prefers the plan item's name, while DataType prefers the tag. The interval
			// uses invariant culture, so 1500 becomes "1500" in any locale.
			BrokerRow row = new BrokerRow
			{
				TagName = consumeSettingsRow?.LocalTagName ?? NodePath(tag),
				DocumentName = GetTargetDocumentName(tag),
				DataType = tag != null ? Kernel.DataExchange.DataExchangeValueConverter.ToDataTypeName(tag.Type) : (consumeSettingsRow?.DataType ?? ""),
				CurrentMode = currentMode,
				CurrentNamespace = currentNamespacePath,
				SuggestedNamespace = suggestedNamespacePath,
				RemoteAccess = hasRemoteAccess ? Kernel.DataExchange.DataExchangeAccessDisplayHelper.Format(remoteAccessMode) : "",
				PublishOnChange = publishOnChange.HasValue ? (publishOnChange.Value ? StringTable.DataExchangeBroker_StateOn : StringTable.DataExchangeBroker_StateOff) : "",
				PublishIntervalMs = publishIntervalMs.HasValue ? publishIntervalMs.Value.ToString(CultureInfo.InvariantCulture) : "",
				StatusMessage = statusMessage,
			};
			// The plan item is attached to the row even when it is null.
			row.SetPlanItem(consumeSettingsRow);
			return row;
		}

		private static DataExchangeBulkPlanItem BuildUnpublishItem(
			ITag tag,
			string localTagName)
		{
			string currentNamespacePath = ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(tag?.NamespacePath);

			// NamespacePath is emptied as the target, while ExistingNamespacePath keeps the
			// normalized current path. The profile is "Custom" when there is no current path. The
			// item is pre-selected, but CanApply holds only for an existing tag that publishes and
			// is not remote. IsWritable holds only for ReadWrite access.
			DataExchangeBulkPlanItem pendingUnpublish = new DataExchangeBulkPlanItem
			{
				Action = "UnpublishLocal",
				LocalTagName = localTagName ?? NodePath(tag),
				ExistingNamespacePath = currentNamespacePath,
				NamespacePath = "",
				DataType = tag != null ? Kernel.DataExchange.DataExchangeValueConverter.ToDataTypeName(tag.Type) : "",
				Description = tag?.Description?.ValueString ?? "",
				EngineeringUnit = tag is ITagNumeric numericTag ? (numericTag.EngUnits?.ValueString ?? "") : "",
				NamespaceProfile = string.IsNullOrWhiteSpace(currentNamespacePath)
					? "Custom"
					: Kernel.DataExchange.Isa95NamespaceHelper.Evaluate(currentNamespacePath).NamespaceProfile,
				AccessMode = (tag?.PublishAccess ?? ServiceCommonTypes.DataExchange.PublishAccess.ReadOnly).ToString(),
				IsWritable = tag != null && tag.PublishAccess == ServiceCommonTypes.DataExchange.PublishAccess.ReadWrite,
				CanApply = tag != null && tag.PublishEnabled && !tag.IsRemoteTag,
				IsSelectedForApply = true,
				SkipReason = GetLocalizedText("DataExchangeBroker_NamespaceUnpublishPendingMessage", "Pending delete: Publish will be removed after Review & Apply."),
			};
			return pendingUnpublish;
		}
	}
}
