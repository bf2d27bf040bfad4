/*
 * Applies the selected consume rows of a bulk plan to local tags: it creates data types, their
 * fields and structured tags, imports remote tags, and links, updates or unlinks consume settings.
 * Before any change, the rows must pass per-row error checks, a plan-wide validation, a
 * default-document check and a Yes/No confirmation. Rows then run in a fixed action order, sharing
 * a name-to-type map and a set of handled field rows. The first failing row writes its error onto
 * the row, marks earlier changes and stops the run; a full pass sets the changed flag and stores a
 * created/updated summary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Ookii.Dialogs.Wpf;
using WPFHelpers.Dialogs;
using Kernel.DataExchange;
using Kernel.Tag;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private void ApplyConsume_Click(object sender, RoutedEventArgs e)
        {
            var processedItems = new List<DataExchangeBulkPlanItem>();
            // Only rows whose IsSelected flag is set take part; with none selected the user is
            // told so and nothing else runs.
            List<DataExchangeBulkPlanItem> selectedItems = BulkPlanItems.Where(item => item.IsSelected).ToList();
            if (selectedItems.Count == 0)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationApplyConsumeRequiresSelection", "DataExchangeBroker_ValidationApplyConsumeRequiresSelection"),
                    "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // RefreshPlanItemErrors fills each row's ErrorMessage first, so a single row with any
            // non-blank error blocks the whole apply.
            RefreshPlanItemErrors(selectedItems);
            if (selectedItems.Any(item => !string.IsNullOrWhiteSpace(item.ErrorMessage)))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationConsumeFixRowsBeforeApply", "DataExchangeBroker_ValidationConsumeFixRowsBeforeApply"),
                    "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string validationError;
            if (!ValidateBulkPlan(selectedItems, out validationError))
            {
                CustomMessageBox.Show(this, validationError, 
                    "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The first namespace serves as the default document. It is required only when at
            // least one row imports a remote tag, because those rows have no document of their own
            // here.
            string defaultDocument = GetFirstNamespace();
            if (selectedItems.Any(item => string.Equals(item.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase)) &&
                string.IsNullOrWhiteSpace(defaultDocument))
            {
                CustomMessageBox.Show(this, "Select a tag document for imported remote tags.",
                    "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int importCount = selectedItems.Count(item => string.Equals(item.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase));
            int structureCreateCount = selectedItems.Count(IsCreateAction);
            int unlinkCount = selectedItems.Count(item => string.Equals(item.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase));
            // Everything not counted as import, create or unlink counts as link/update. For
            // example, 10 selected rows with 2 imports, 3 creates and 1 unlink give 4 link/update
            // steps.
            int linkCount = selectedItems.Count - importCount - structureCreateCount - unlinkCount;
            // With structure creation the message shows total, create, link and unlink counts. The
            // other format receives only total, import and link counts, so unlink rows appear only
            // in the total.
            string confirmationText;
            if (structureCreateCount > 0)
                confirmationText = string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ConfirmApplyConsumeStructureFormat",
                        "Apply {0} selected consume change(s)? This includes {1} structure creation step(s), {2} link/update step(s), and {3} unlink step(s)."),
                    selectedItems.Count, structureCreateCount, linkCount, unlinkCount);
            else
                confirmationText = string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_ConfirmApplyConsumeFormat",
                        "DataExchangeBroker_ConfirmApplyConsumeFormat"),
                    selectedItems.Count, importCount, linkCount);

            // Any answer other than Yes cancels before a single tag is touched.
            if (CustomMessageBox.Show(this, confirmationText,
                "Data Exchange Broker", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // The plan is validated a second time after the user confirms; a failure here still
            // stops before any change is made.
            if (!ValidateBulkPlan(selectedItems, out validationError))
            {
                CustomMessageBox.Show(this, validationError,
                    "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int createdCount = 0;
            int updatedCount = 0;
            // Maps each structured tag created in this run (trimmed name, case-insensitive) to its
            // data type, so that later link rows can resolve those tags through ResolveLocalTag.
            var createdTypeByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Field rows already created together with their type, so each one is created and
            // counted only once.
            var handledFields = new HashSet<DataExchangeBulkPlanItem>();

            // Rows run in the order CreateDataType, CreateDataTypeField, CreateStructuredTag,
            // ImportRemote, then all others, with ties broken by RowNumber. For example, a
            // SetConsumeSettings row 2 runs after a CreateStructuredTag row 5, so the tag it
            // targets already exists.
            foreach (DataExchangeBulkPlanItem planItem in selectedItems
                .OrderBy(row => string.Equals(row.Action, "CreateDataType", StringComparison.OrdinalIgnoreCase) ? 0
                    : string.Equals(row.Action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase) ? 1
                    : string.Equals(row.Action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase) ? 2
                    : string.Equals(row.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase) ? 3 : 4)
                .ThenBy(row => row.RowNumber))
            {
                if (string.Equals(planItem.Action, "ImportRemote", StringComparison.OrdinalIgnoreCase))
                {
                    // The default document is written back onto the row, so the row shows where
                    // the tag was created.
                    planItem.TargetDocumentName = defaultDocument;
                    string importError;
                    if (!TryCreateLocalTag(planItem, defaultDocument, out importError))
                    {
                        // Error handling follows one pattern: the error goes onto the row, the
                        // grid refreshes, and rows done so far are selected and marked changed.
                        // Remaining rows are skipped, and already applied steps are not undone.
                        planItem.ErrorMessage = importError;
                        ((CollectionView)dgNamespace.Items).Refresh();
                        SelectGridItems(row => processedItems.Contains(row));
                        MarkAppliedChanges(processedItems);
                        StoreSummaryForMode(MessageSeverity.Consume, $"Import stopped after {createdCount} tag(s): {importError}");
                        return;
                    }

                    createdCount++;
                    processedItems.Add(planItem);
                    continue;
                }

                if (string.Equals(planItem.Action, "CreateDataType", StringComparison.OrdinalIgnoreCase))
                {
                    // The type and the selected field rows gathered for its name are created in
                    // one call.
                    IReadOnlyList<DataExchangeBulkPlanItem> typeFields = SelectPlanItemsForType(selectedItems, planItem.LocalTagName);
                    string typeError;
                    if (!CreateDataTypeFields(planItem.LocalTagName, typeFields, out typeError))
                    {
                        planItem.ErrorMessage = typeError;
                        ((CollectionView)dgNamespace.Items).Refresh();
                        SelectGridItems(row => processedItems.Contains(row));
                        MarkAppliedChanges(processedItems);
                        StoreSummaryForMode(MessageSeverity.Consume, typeError);
                        return;
                    }

                    // The type counts once, and each field not yet handled counts once more. A
                    // type with 3 new fields therefore adds 4 to createdCount.
                    createdCount++;
                    processedItems.Add(planItem);
                    foreach (DataExchangeBulkPlanItem field in typeFields)
                    {
                        if (handledFields.Add(field))
                        {
                            createdCount++;
                            processedItems.Add(field);
                        }
                    }
                    continue;
                }

                if (string.Equals(planItem.Action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase))
                {
                    // This field was already created by its type's row, which is ordered earlier.
                    if (handledFields.Contains(planItem))
                        continue;

                    // A field whose type row is not itself being created makes the first such row
                    // create all gathered fields of that parent. Later sibling rows are then
                    // skipped through handledFields. Only the fields are counted here, not the
                    // parent type.
                    IReadOnlyList<DataExchangeBulkPlanItem> parentFields = SelectPlanItemsForType(selectedItems, planItem.ParentDataTypeName);
                    string fieldError;
                    if (!CreateDataTypeFields(planItem.ParentDataTypeName, parentFields, out fieldError))
                    {
                        planItem.ErrorMessage = fieldError;
                        ((CollectionView)dgNamespace.Items).Refresh();
                        SelectGridItems(row => processedItems.Contains(row));
                        MarkAppliedChanges(processedItems);
                        StoreSummaryForMode(MessageSeverity.Consume, fieldError);
                        return;
                    }

                    foreach (DataExchangeBulkPlanItem field in parentFields)
                    {
                        if (handledFields.Add(field))
                        {
                            createdCount++;
                            processedItems.Add(field);
                        }
                    }
                    continue;
                }

                if (string.Equals(planItem.Action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase))
                {
                    // A blank TargetDocumentName falls back to the default document.
                    string targetDocument = !string.IsNullOrWhiteSpace(planItem.TargetDocumentName)
                        ? planItem.TargetDocumentName
                        : defaultDocument;

                    bool created;
                    // A dimension of zero or less creates a scalar tag; otherwise an array is
                    // created with the three sizes from the row.
                    if (planItem.ArrayDimension <= 0)
                        created = TagManager.CreateTag(targetDocument, planItem.LocalTagName, planItem.DataType);
                    else
                        created = TagManager.CreateArray(targetDocument, planItem.LocalTagName, planItem.DataType,
                            planItem.ArraySize1, planItem.ArraySize2, planItem.ArraySize3);

                    if (!created)
                    {
                        string createError = string.Format(CultureInfo.InvariantCulture,
                            GetLocalizedText("DataExchangeBroker_ValidationStructureRootCreateFailedFormat", "Could not create structured tag '{0}' in '{1}'."),
                            planItem.LocalTagName, targetDocument);
                        planItem.ErrorMessage = createError;
                        ((CollectionView)dgNamespace.Items).Refresh();
                        SelectGridItems(row => processedItems.Contains(row));
                        MarkAppliedChanges(processedItems);
                        StoreSummaryForMode(MessageSeverity.Consume, createError);
                        return;
                    }

                    createdCount++;
                    RefreshDataTypeInstances(planItem.DataType);
                    if (!string.IsNullOrWhiteSpace(planItem.LocalTagName))
                        createdTypeByName[planItem.LocalTagName.Trim()] = planItem.DataType ?? "";
                    processedItems.Add(planItem);
                    continue;
                }

                // Unlink rows skip this resolution step and look up their existing target tag
                // instead; all other rows resolve their local tag with the help of tags created
                // earlier in this run.
                if (!string.Equals(planItem.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase))
                    TryResolveItemTag(planItem);

                ITag localTag;
                if (!string.Equals(planItem.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase))
                    localTag = ResolveLocalTag(planItem, createdTypeByName);
                else
                    localTag = ResolveTargetTag(planItem);

                // A row whose tag cannot be found stops the run with a formatted not-found message
                // built from LocalTagName.
                if (localTag == null)
                {
                    planItem.ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        GetLocalizedText("DataExchangeBroker_ValidationLocalTagNotFoundFormat", "DataExchangeBroker_ValidationLocalTagNotFoundFormat"),
                        planItem.LocalTagName);
                    ((CollectionView)dgNamespace.Items).Refresh();
                    SelectGridItems(row => processedItems.Contains(row));
                    MarkAppliedChanges(processedItems);
                    StoreSummaryForMode(MessageSeverity.Consume, planItem.ErrorMessage);
                    return;
                }

                if (string.Equals(planItem.Action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase))
                {
                    // Unlinking clears the remote settings and saves the tag and its parents; it
                    // counts as an update.
                    ClearRemoteSettings(localTag);
                    SaveTagAndParents(localTag);
                    updatedCount++;
                    processedItems.Add(planItem);
                    continue;
                }

                if (string.Equals(planItem.Action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase))
                {
                    string settingsError;
                    // TryValidatePlanItem checks the row again and hands back the tag to use,
                    // which replaces the one resolved above.
                    if (!TryValidatePlanItem(planItem, out localTag, out settingsError))
                    {
                        planItem.ErrorMessage = settingsError;
                        ((CollectionView)dgNamespace.Items).Refresh();
                        SelectGridItems(row => processedItems.Contains(row));
                        MarkAppliedChanges(processedItems);
                        StoreSummaryForMode(MessageSeverity.Consume, settingsError);
                        return;
                    }

                    ApplyPlanItemToTag(localTag, planItem);
                    SaveTagAndParents(localTag);
                    updatedCount++;
                    processedItems.Add(planItem);
                    continue;
                }

                // Every remaining action, including ManualConsume, goes through the planner's
                // remote proxy settings, which report failure through the ref error string.
                string remoteError = null;
                if (!DataExchangeNamespaceBulkPlanner.ApplyRemoteProxySettings(localTag, planItem, ref remoteError))
                {
                    planItem.ErrorMessage = remoteError;
                    ((CollectionView)dgNamespace.Items).Refresh();
                    SelectGridItems(row => processedItems.Contains(row));
                    MarkAppliedChanges(processedItems);
                    StoreSummaryForMode(MessageSeverity.Consume, remoteError);
                    return;
                }

                // ManualConsume additionally copies the quality behavior and fallback value from
                // the row; a null fallback becomes an empty string.
                if (string.Equals(planItem.Action, "ManualConsume", StringComparison.OrdinalIgnoreCase))
                {
                    localTag.RemoteQualityBehavior = planItem.RemoteQualityBehavior;
                    localTag.RemoteFallbackValue = planItem.RemoteFallbackValue ?? "";
                }

                SaveTagAndParents(localTag);
                updatedCount++;
                processedItems.Add(planItem);
            }

            SelectGridItems(row => processedItems.Contains(row));
            // Reached only when every selected row succeeded. An early return marks earlier
            // changes itself but skips the full summary.
            TagManager.SetChanged();
            RefreshPickers();
            // The summary reports created items (tags, types and fields) and updated tags
            // separately.
            StoreSummaryForMode(MessageSeverity.Consume, string.Format(CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_ApplyConsumeSummaryFormat", "DataExchangeBroker_ApplyConsumeSummaryFormat"), createdCount, updatedCount));
        }

        /// <summary>
        /// Sets the changed flag and refreshes the pickers after a stopped run, but only if at
        /// least one row was applied before the failure; otherwise nothing is flagged.
        /// </summary>
        private void MarkAppliedChanges(List<DataExchangeBulkPlanItem> processedItems)
        {
            if (processedItems.Count == 0)
                return;
            TagManager.SetChanged();
            RefreshPickers();
        }
    }
}
