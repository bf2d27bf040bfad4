/*
 * Validates a selected bulk data-exchange plan before it is applied, and keeps the per-row error
 * state in the plan grid in step with the current tags and DataTypes. ValidateBulkPlan first
 * checks that structure creation groups are fully selected. It then walks the rows by Level and
 * then Order, remembering DataTypes and structured-tag roots that earlier rows will create, so
 * later rows may refer to them. It stops at the first failing row and returns a localized message
 * in the out parameter. RefreshPlanItemErrors re-checks link, consume and settings rows and
 * redraws the grid only when a flag or message changed. Static helpers check type availability and
 * tag existence, and create a DataType field, confirming it through IsFieldDefined.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
	public partial class DataExchangeBrokerDlg : Window
	{
		/// <summary>
		/// Returns true only when every non-null row passes the check for its action. On the first
		/// failure it returns false with the message in error. Rows are checked against the live
		/// TagManager state plus what earlier rows in the same batch will create.
		/// </summary>
		private bool ValidateBulkPlan(
		IReadOnlyList<DataExchangeBulkPlanItem> items,
		out string error)
		{
			error = "";
			// An empty or null selection is rejected outright, so callers never apply an empty
			// plan.
			if (items == null || items.Count == 0)
			{
				error = GetLocalizedText(
					"DataExchangeBroker_ValidationApplyConsumeRequiresSelection",
					"DataExchangeBroker_ValidationApplyConsumeRequiresSelection");
				return false;
			}
			// Known DataType names, compared case-insensitively so "motor" and "Motor" count as
			// the same type; a null list is treated as no types.
			HashSet<string> existingDataTypes =
				new HashSet<string>(
					TagManager.UDTList ?? Array.Empty<string>(),
					StringComparer.OrdinalIgnoreCase);
			// Names that rows earlier in the sorted order will create: DataTypes, structured-tag
			// roots, and fields per parent DataType.
			HashSet<string> pendingDataTypes =
				new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> pendingRoots =
				new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, HashSet<string>> pendingFields =
				new Dictionary<string, HashSet<string>>(
					StringComparer.OrdinalIgnoreCase);
			// Group completeness is checked before any row, so a partially selected structure
			// fails even if each of its rows would pass alone.
			if (!ValidateCreateGroups(items, out error))
			{
				return false;
			}

			// The sort decides what counts as pending: a row sees only creations from rows sorted
			// before it. For example, a field row whose parent DataType "Pump" is created by a row
			// sorted later fails as a missing parent.
			foreach (DataExchangeBulkPlanItem item in items.Where(
				planItem =>
					planItem != null)
				.OrderBy(planItem => planItem.Level)
				.ThenBy(planItem => planItem.Order))
			{
				// A null action becomes empty, matches no named action and falls to the final else
				// branch.
				string action = (item.Action ?? "").Trim();
				if (string.Equals(
					action,
					"CreateDataType",
					StringComparison.OrdinalIgnoreCase))
				{
					if (string.IsNullOrWhiteSpace(
						item.LocalTagName))
					{
						error =
							GetLocalizedText(
								"DataExchangeBroker_ValidationStructureDataTypeRequired",
								"DataType name is required.");
						return false;
					}
					if (existingDataTypes.Contains(item.LocalTagName))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureDataTypeExistsFormat",
									"DataType '{0}' already exists. " +
									"Preview the structure again."),
								item.LocalTagName);
						return false;
					}
					// HashSet.Add returns false when the name is already pending, which catches
					// two creation rows for the same DataType in one batch.
					if (!pendingDataTypes.Add(item.LocalTagName))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureDuplicateDataTypeFormat",
									"DataType '{0}' is duplicated in " +
									"the pending batch."),
								item.LocalTagName);
						return false;
					}
					continue;
				}
				if (string.Equals(
					action,
					"CreateDataTypeField",
					StringComparison.OrdinalIgnoreCase))
				{
					if (string.IsNullOrWhiteSpace(
						item.ParentDataTypeName) ||
						string.IsNullOrWhiteSpace(item.FieldName) ||
						string.IsNullOrWhiteSpace(
							item.FieldTypeName))
					{
						error =
							GetLocalizedText(
								"DataExchangeBroker_ValidationStructureFieldRequired",
								"DataType field, parent, and type " +
								"are required.");
						return false;
					}
					// The parent may already exist or be created earlier in this batch; either is
					// enough.
					bool parentExists =
						existingDataTypes.Contains(item.ParentDataTypeName);
					bool parentPending =
						pendingDataTypes.Contains(item.ParentDataTypeName);
					if (!parentExists && !parentPending)
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureParentDataTypeMissingFormat",
									"Parent DataType '{0}' is no longer " +
									"available."),
								item.ParentDataTypeName);
						return false;
					}
					// The field type may be a primitive name, an existing DataType or a DataType
					// pending in this batch.
					if (!IsDataTypeAvailable(
						item.FieldTypeName,
						existingDataTypes,
						pendingDataTypes))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureFieldTypeMissingFormat",
									"Field type '{0}' is no longer " +
									"available."),
								item.FieldTypeName);
						return false;
					}
					// Field names are tracked per parent, so the same field name under two
					// different DataTypes is allowed.
					if (!pendingFields.TryGetValue(
						item.ParentDataTypeName,
						out HashSet<string> fields))
					{
						fields =
							new HashSet<string>(
								StringComparer.OrdinalIgnoreCase);
						pendingFields[item.ParentDataTypeName] = fields;
					}
					if (!fields.Add(item.FieldName))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureDuplicateFieldFormat",
									"Field '{0}' is duplicated in DataType " +
									"'{1}'."),
								item.FieldName,
								item.ParentDataTypeName);
						return false;
					}
					// Only an existing parent can already hold the field; a pending parent has no
					// members yet, so members stays null and the row passes.
					Dictionary<string, string>? members =
						parentExists
							? TagManager.GetUDTMembersType(
								item.ParentDataTypeName)
							: null;
					if (members == null ||
						!members.ContainsKey(item.FieldName))
					{
						continue;
					}
					error =
						string.Format(
							CultureInfo.InvariantCulture,
							GetLocalizedText(
								"DataExchangeBroker_ValidationStructureFieldExistsFormat",
								"Field '{0}' already exists in DataType " +
								"'{1}'. Preview the structure again."),
							item.FieldName,
							item.ParentDataTypeName);
					return false;
				}
				if (string.Equals(
					action,
					"CreateStructuredTag",
					StringComparison.OrdinalIgnoreCase))
				{
					if (string.IsNullOrWhiteSpace(
						item.TargetDocumentName))
					{
						error =
							GetLocalizedText(
								"DataExchangeBroker_ValidationStructureDocumentRequired",
								"Select a tag document for the new " +
								"structured tag.");
						return false;
					}
					// A structured tag must not reuse a local tag name that already exists.
					if (TagExists(item.LocalTagName))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureRootExistsFormat",
									"Local tag '{0}' already exists. Preview " +
									"the structure again."),
								item.LocalTagName);
						return false;
					}
					if (!IsDataTypeAvailable(
						item.DataType,
						existingDataTypes,
						pendingDataTypes))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationStructureFieldTypeMissingFormat",
									"Field type '{0}' is no longer " +
									"available."),
								item.DataType);
						return false;
					}
					// The root name is recorded so later LinkExisting or ManualConsume rows whose
					// tag starts with it are accepted before the tag exists.
					pendingRoots.Add(item.LocalTagName);
				}
				else if (string.Equals(
					action,
					"ImportRemote",
					StringComparison.OrdinalIgnoreCase))
				{
					// The remote type must map to a local tag type, otherwise the import cannot
					// create a tag.
					if (!DataExchangeNamespaceBulkPlanner
						.TryMapDataTypeToTagTypeName(
							item.DataType,
							out _))
					{
						error =
							string.Format(
								CultureInfo.InvariantCulture,
								GetLocalizedText(
									"DataExchangeBroker_ValidationUnsupportedRemoteTypeFormat",
									"Remote data type '{0}' cannot be " +
									"created as a SmartView tag."),
								item.DataType);
						return false;
					}
					// The row passes only when neither lookup finds a tag with that name; a hit
					// from either one rejects it.
					if (TagManager.GetITag(item.LocalTagName) == null &&
						!TagExists(item.LocalTagName))
					{
						continue;
					}
					error =
						string.Format(
							CultureInfo.InvariantCulture,
							GetLocalizedText(
								"DataExchangeBroker_ValidationLocalTagAlreadyExistsFormat",
								"Local tag '{0}' already exists. Preview" +
								" again."),
							item.LocalTagName);
					return false;
				}
				else if (string.Equals(
					action,
					"UnlinkConsume",
					StringComparison.OrdinalIgnoreCase))
				{
					// Unlinking is valid only for a local tag that resolves and is marked as
					// remote.
					ITag? targetTag = ResolveTargetTag(item);
					if (targetTag != null && targetTag.IsRemoteTag)
					{
						continue;
					}
					error =
						string.Format(
							CultureInfo.InvariantCulture,
							GetLocalizedText(
								"DataExchangeBroker_ValidationLocalTagNotFoundFormat",
								"DataExchangeBroker_ValidationLocalTagNotFoundFormat"),
							item.LocalTagName);
					return false;
				}
				else if (string.Equals(
					action,
					"SetConsumeSettings",
					StringComparison.OrdinalIgnoreCase))
				{
					// Settings rows use the single-row validator, and its message passes straight
					// through to the caller.
					if (TryValidatePlanItem(
						item,
						out _,
						out error))
					{
						continue;
					}
					return false;
				}
				else
				{
					// Actions other than LinkExisting and ManualConsume also reach this branch,
					// but they are accepted without further checks.
					ITag? localTag =
						ResolveLocalTag(item, null);
					if (string.Equals(
						action,
						"LinkExisting",
						StringComparison.OrdinalIgnoreCase) ||
						string.Equals(
							action,
							"ManualConsume",
							StringComparison.OrdinalIgnoreCase))
					{
						if (localTag == null)
						{
							// A missing tag is still accepted when its name falls under a
							// structured-tag root created earlier in the batch.
							if (IsLocalTagPendingCreation(
								item,
								pendingRoots))
							{
								continue;
							}
							error =
								string.Format(
									CultureInfo.InvariantCulture,
									GetLocalizedText(
										"DataExchangeBroker_ValidationLocalTagNotFoundFormat",
										"DataExchangeBroker_ValidationLocalTagNotFoundFormat"),
									item.LocalTagName);
							return false;
						}
						// The tag exists, but its type must still fit the remote data type, since
						// the tag may have changed after preview.
						if (!DataExchangeNamespaceBulkPlanner
							.IsTagTypeCompatible(
								localTag,
								item.DataType))
						{
							error =
								string.Format(
									CultureInfo.InvariantCulture,
									GetLocalizedText(
										"DataExchangeBroker_ValidationStructureTypeMismatchFormat",
										"Local tag '{0}' is no longer " +
										"compatible with remote type " +
										"'{1}'."),
									item.LocalTagName,
									item.DataType);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Re-evaluates error flags and messages on the given rows without blocking anything. The
		/// grid is redrawn once at the end and only if any row changed.
		/// </summary>
		private void RefreshPlanItemErrors(
		IEnumerable<DataExchangeBulkPlanItem> items)
		{
			bool changed = false;
			foreach (DataExchangeBulkPlanItem item in items ??
				Enumerable.Empty<DataExchangeBulkPlanItem>())
			{
				// Creation rows carry no live-state errors here, so a leftover message is cleared
				// unless a duplicate, ambiguity or type-mismatch flag still explains it.
				if (item != null &&
					IsCreateAction(item) &&
					!item.IsDuplicate &&
					!item.IsAmbiguous &&
					!item.IsTypeMismatch &&
					!string.IsNullOrWhiteSpace(
						item.ErrorMessage))
				{
					item.ErrorMessage = "";
					changed = true;
				}
				// Only LinkExisting, ManualConsume and SetConsumeSettings rows are re-checked
				// against current tags.
				if (item == null ||
					!(string.Equals(
						item.Action,
						"LinkExisting",
						StringComparison.OrdinalIgnoreCase) ||
						string.Equals(
							item.Action,
							"ManualConsume",
							StringComparison.OrdinalIgnoreCase) ||
						string.Equals(
							item.Action,
							"SetConsumeSettings",
							StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}
				if (string.Equals(
					item.Action,
					"SetConsumeSettings",
					StringComparison.OrdinalIgnoreCase))
				{
					if (!TryValidatePlanItem(
						item,
						out _,
						out string validationError))
					{
						// Setting the message only when it differs keeps changed false for rows
						// whose result is unchanged, which avoids needless grid refreshes.
						if (!string.Equals(
							item.ErrorMessage,
							validationError,
							StringComparison.Ordinal))
						{
							item.ErrorMessage = validationError;
							changed = true;
						}
					}
					else if (!string.IsNullOrWhiteSpace(
						item.ErrorMessage))
					{
						item.ErrorMessage = "";
						changed = true;
					}
					continue;
				}
				ITag? localTag =
					ResolveLocalTag(item, null);
				// An unresolved tag keeps its existing flags and message.
				if (localTag == null)
				{
					continue;
				}
				if (!DataExchangeNamespaceBulkPlanner
					.IsTagTypeCompatible(
						localTag,
						item.DataType))
				{
					string mismatchMessage =
						string.Format(
							CultureInfo.InvariantCulture,
							GetLocalizedText(
								"DataExchangeBroker_ValidationStructureTypeMismatchFormat",
								"Local tag '{0}' is no longer compatible " +
								"with remote type '{1}'."),
							item.LocalTagName,
							item.DataType);
					// Updated only if the flag was off or the text differs, so repeated refreshes
					// of an unchanged mismatch do not count as changes.
					if (!item.IsTypeMismatch ||
						!string.Equals(
							item.ErrorMessage,
							mismatchMessage,
							StringComparison.Ordinal))
					{
						item.IsTypeMismatch = true;
						item.ErrorMessage = mismatchMessage;
						changed = true;
					}
				}
				else if (item.IsTypeMismatch ||
					!string.IsNullOrWhiteSpace(item.ErrorMessage))
				{
					item.IsTypeMismatch = false;
					item.ErrorMessage = "";
					changed = true;
				}
			}
			if (changed)
			{
				dgNamespace?.Items.Refresh();
			}
		}

		/// <summary>
		/// Rejects a selection that takes only part of a structure's creation rows. For each group
		/// key from the selected creation rows, it fails if any unselected row in BulkPlanItems has
		/// that StructureGroupId, or creates a DataType or structured tag named like the key.
		/// Example: group "Pump" with CreateDataType Pump and CreateStructuredTag Pump fails when
		/// only the tag row is selected.
		/// </summary>
		private bool ValidateCreateGroups(
		IReadOnlyList<DataExchangeBulkPlanItem> items,
		out string error)
		{
			error = "";
			HashSet<DataExchangeBulkPlanItem> selected =
				new HashSet<DataExchangeBulkPlanItem>(
					items ??
						Array.Empty<DataExchangeBulkPlanItem>());
			foreach (string groupKey in selected
				.Where(planItem => IsCreateAction(planItem))
				.Select(planItem => planItem.StructureGroupId.Trim())
				.Where(key =>
					!string.IsNullOrWhiteSpace(key))
				.Distinct(
					StringComparer.OrdinalIgnoreCase))
			{
				if (!BulkPlanItems.Any(planItem =>
					!selected.Contains(planItem) &&
					(string.Equals(
						planItem.StructureGroupId?.Trim(),
						groupKey,
						StringComparison.OrdinalIgnoreCase) ||
					(planItem.CreatesDataType &&
						string.Equals(
							planItem.LocalTagName,
							groupKey,
							StringComparison.OrdinalIgnoreCase)) ||
					(planItem.CreatesStructuredTag &&
						string.Equals(
							planItem.LocalTagName,
							groupKey,
							StringComparison.OrdinalIgnoreCase)))))
				{
					continue;
				}
				error =
					GetLocalizedText(
						"DataExchangeBroker_ValidationStructureCreateGroupIncomplete",
						"Select all DataType and structured-tag " +
						"creation rows for this structure, or discard " +
						"and preview it again.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Case-insensitive prefix test of the trimmed local tag name against each pending root.
		/// For example, root "Pump1" makes "Pump1.Speed" count as pending. An empty name or an
		/// empty root set gives false.
		/// </summary>
		private static bool IsLocalTagPendingCreation(
		DataExchangeBulkPlanItem? item,
		HashSet<string>? pendingRoots)
		{
			string tagName =
				(item?.LocalTagName ?? "").Trim();
			return
				!string.IsNullOrWhiteSpace(tagName) &&
				pendingRoots != null &&
				pendingRoots.Count > 0 &&
				Enumerable.Any(
					pendingRoots,
					root =>
						tagName.StartsWith(root, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// A blank name is never available; otherwise a primitive name, an existing DataType or a
		/// pending DataType counts, all compared case-insensitively.
		/// </summary>
		private static bool IsDataTypeAvailable(
		string? typeName,
		HashSet<string> existingDataTypes,
		HashSet<string> pendingDataTypes)
		{
			string name = (typeName ?? "").Trim();
			if (string.IsNullOrWhiteSpace(name))
			{
				return false;
			}
			return
				IsPrimitiveTypeName(name) ||
				existingDataTypes?.Contains(name) == true ||
				pendingDataTypes?.Contains(name) == true;
		}

		/// <summary>
		/// The five built-in type names are accepted without regard to case or surrounding
		/// whitespace.
		/// </summary>
		private static bool IsPrimitiveTypeName(string? typeName)
		{
			string name =
				(typeName ?? "").Trim();
			return
				string.Equals(name, "Boolean", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "String", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "Integer", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "Float", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "DateTime", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Looks the trimmed name up in TagsMap by its upper-invariant form; a blank name or a null
		/// map gives false.
		/// </summary>
		private static bool TagExists(string? tagName)
		{
			string name =
				(tagName ?? "").Trim();
			return
				!string.IsNullOrWhiteSpace(name) &&
				TagManager.TagsMap != null &&
				TagManager.TagsMap.ContainsKey(name.ToUpperInvariant());
		}

		/// <summary>
		/// Creates one field in a DataType and succeeds if, afterwards, the field is defined with
		/// the requested type. If the field is already present, only the DataType's instances are
		/// refreshed and nothing is created.
		/// </summary>
		private static bool TryCreateDataTypeField(
		string? dataTypeName,
		string? fieldName,
		string? fieldTypeName,
		out string error)
		{
			error = "";
			string dataType = (dataTypeName ?? "").Trim();
			string field = (fieldName ?? "").Trim();
			string fieldType = (fieldTypeName ?? "").Trim();
			if (string.IsNullOrWhiteSpace(dataType) ||
				string.IsNullOrWhiteSpace(field) ||
				string.IsNullOrWhiteSpace(fieldType))
			{
				error = "DataType field, parent, and type are required.";
				return false;
			}
			if (IsFieldDefined(dataType, field, fieldType))
			{
				RefreshDataTypeInstances(dataType);
				return true;
			}
			// A false return from creation is not treated as failure by itself; the field is
			// checked again and counts as created if it is now defined.
			if (!TagManager.CreateDataTypeTag(
				dataType,
				field,
				fieldType) &&
				!IsFieldDefined(dataType, field, fieldType))
			{
				error =
					string.Format(
						CultureInfo.InvariantCulture,
						"Could not create field '{0}' in DataType '{1}'.",
						field,
						dataType);
				return false;
			}
			// Even after a reported success the definition must be readable, otherwise a distinct
			// error tells that creation was reported but the field cannot be loaded.
			if (IsFieldDefined(dataType, field, fieldType))
			{
				RefreshDataTypeInstances(dataType);
				return true;
			}
			error =
				string.Format(
					CultureInfo.InvariantCulture,
					"Field '{0}' was reported as created in " +
					"DataType '{1}', but could not be loaded.",
					field,
					dataType);
			return false;
		}

		private static bool IsFieldDefined(
		string? dataTypeName,
		string? fieldName,
		string? fieldTypeName)
		{
			// The field counts as defined when FieldTypeMatches accepts the DataType, field name
			// and field type with these fixed arguments.
			return
				FieldTypeMatches(
					dataTypeName,
					fieldName,
					fieldTypeName,
					0,
					0,
					0,
					0);
		}
	}
}
