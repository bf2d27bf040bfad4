/*
 * Sets the display text of the broker dialog's connection, publish, review, consume, browse,
 * structure and manual-consume controls, and of four grids' column headers. Each string comes from
 * GetLocalizedText, given a resource key and a second string. The method first handles the
 * connection buttons, then calls two helper groups, then sets the namespace-related controls and
 * InitializeFilterGroup. It sets column headers by position and finishes by recomputing button
 * states. Each direct property assignment sits behind a null check, so a missing control is
 * skipped and the rest are still set.
 */
using System;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Runs top to bottom with no early exit, so a control that is null only loses its own
        /// text. Helpers such as SetLocalizedButton, SetGridColumnHeader and the Update methods are
        /// called without a guard on the controls passed to them. Any null handling for those
        /// controls depends on the helpers.
        /// </summary>
        private void LocalizeControls()
        {
            // The null guard here and on every later direct assignment means this method does not
            // throw on a missing named control. This matters if it runs before the controls exist
            // or if an element is renamed in the markup.
            if (btnSaveConnections != null)
                btnSaveConnections.Content = GetLocalizedText("DataExchangeBroker_SaveConnectionsButton", "Save");

            // Braces group Content and ToolTip under one null check, so both are set or neither
            // is. The same pattern is used for the publish buttons further down.
            if (btnCancelConnectionChanges != null)
            {
                // A second string of readable English ("Cancel Changes") is passed here. Many
                // later calls pass the key itself instead, so which text appears when a key has no
                // entry depends on GetLocalizedText.
                btnCancelConnectionChanges.Content = GetLocalizedText("DataExchangeBroker_CancelConnectionChangesButton", "Cancel Changes");
                btnCancelConnectionChanges.ToolTip = GetLocalizedText("DataExchangeBroker_CancelConnectionChangesTooltip", "Discard unsaved connection changes and restore the last saved connection list.");
            }

            // The resource key says Mqtt while the field is btnConnectionSecurity. Renaming either
            // one does not affect the other, because they are matched only by this line.
            if (btnConnectionSecurity != null)
                btnConnectionSecurity.Content = GetLocalizedText("DataExchangeBroker_MqttSecurityButton", "Security...");

            if (btnCheckConnectionSettings != null)
                btnCheckConnectionSettings.Content = GetLocalizedText("DataExchangeBroker_CheckConnectionSettingsButton", "Check Settings");

            if (btnCheckAllConnectionSettings != null)
                btnCheckAllConnectionSettings.Content = GetLocalizedText("DataExchangeBroker_CheckAllConnectionSettingsButton", "Check All");

            if (btnTestConnection != null)
                btnTestConnection.Content = GetLocalizedText("DataExchangeBroker_TestConnectionButton", "Test Connection");

            if (btnTestAllConnections != null)
                btnTestAllConnections.Content = GetLocalizedText("DataExchangeBroker_TestAllConnectionsButton", "Test All");

            // Write-ACL and extra controls are localized here, between the connection buttons and
            // the namespace section. If those helpers set any control also set below, the
            // assignment below runs later and its text is the one left.
            LocalizeWriteAclControls();
            LocalizeExtraControls();

            // From here on several calls pass the resource key as both arguments. If
            // GetLocalizedText returns its second argument when a key is missing, the raw key
            // would be shown, and nothing here prevents that.
            if (lblPublishAddLocalTag != null)
                lblPublishAddLocalTag.Content = GetLocalizedText("DataExchangeBroker_NamespaceAddLocalTagLabel", "DataExchangeBroker_NamespaceAddLocalTagLabel");

            if (btnAddAsPublish != null)
            {
                btnAddAsPublish.Content = GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublish", "DataExchangeBroker_NamespaceAddAsPublish");
                btnAddAsPublish.ToolTip = GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublishTooltip", "DataExchangeBroker_NamespaceAddAsPublishTooltip");
            }

            // Uses the same key and text as btnConsumeOpenReview below, so both buttons always
            // show identical text. Changing that resource entry changes both.
            if (btnApplyPublishChanges != null)
                btnApplyPublishChanges.Content = GetLocalizedText("DataExchangeBroker_NamespaceOpenReviewApply", "Open Review & Apply");

            if (btnConsumeOpenReview != null)
                btnConsumeOpenReview.Content = GetLocalizedText("DataExchangeBroker_NamespaceOpenReviewApply", "Open Review & Apply");

            // Review-grid selection buttons follow. The Select All key here is shared with
            // btnPublishSelectAll, so one resource entry labels both grids' buttons.
            if (btnApplySelectedReview != null)
                btnApplySelectedReview.Content = GetLocalizedText("DataExchangeBroker_NamespaceApplySelectedChanges", "DataExchangeBroker_NamespaceApplySelectedChanges");

            if (btnReviewSelectAll != null)
                btnReviewSelectAll.Content = GetLocalizedText("DataExchangeBroker_GridSelectAll", "Select All");

            if (btnReviewClearSelection != null)
                btnReviewClearSelection.Content = GetLocalizedText("DataExchangeBroker_NamespaceClearSelection", "Clear Selection");

            if (btnReviewSelectValid != null)
                btnReviewSelectValid.Content = GetLocalizedText("DataExchangeBroker_NamespaceSelectValid", "Select Valid");

            if (btnReviewSelectPublish != null)
                btnReviewSelectPublish.Content = GetLocalizedText("DataExchangeBroker_NamespaceSelectPublish", "Select Publish");

            if (btnReviewSelectConsume != null)
                btnReviewSelectConsume.Content = GetLocalizedText("DataExchangeBroker_NamespaceSelectConsume", "Select Consume");

            if (btnReviewSelectAdvanced != null)
                btnReviewSelectAdvanced.Content = GetLocalizedText("DataExchangeBroker_NamespaceSelectAdvanced", "Select Advanced");

            if (btnReviewDiscardSelected != null)
                btnReviewDiscardSelected.Content = GetLocalizedText("DataExchangeBroker_NamespaceDiscardSelectedPending", "Discard Selected Pending");

            if (btnPublishSelectAll != null)
                btnPublishSelectAll.Content = GetLocalizedText("DataExchangeBroker_GridSelectAll", "Select All");

            if (btnPublishClearAll != null)
                btnPublishClearAll.Content = GetLocalizedText("DataExchangeBroker_GridClearAll", "Clear All");

            if (btnDeleteSelectedPublish != null)
            {
                // Content and ToolTip are set together under one guard. The tooltip text describes
                // deletion as a pending change in Review & Apply rather than an immediate delete.
                btnDeleteSelectedPublish.Content = GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublish", "Delete Selected");
                btnDeleteSelectedPublish.ToolTip = GetLocalizedText("DataExchangeBroker_NamespaceDeleteSelectedPublishTooltip", "Adds selected Publish tags as pending delete changes in Review & Apply.");
            }

            if (btnSetPublishRule != null)
            {
                btnSetPublishRule.Content = GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRule", "Set Publish Rule");
                btnSetPublishRule.ToolTip = GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleTooltip", "Changes Publish on Change and Interval for the selected Publish rows after Review & Apply.");
            }

            // Three search labels (this one, lblExistingConsumeSearch and lblBrowseResultsSearch)
            // reuse a key from the GView context-menu area. Editing that shared entry relabels all
            // three.
            if (lblPublishSearch != null)
                lblPublishSearch.Content = GetLocalizedText("GView_ContextMenuItem_Search", "Search");

            // Uses Text rather than Content, unlike the neighbouring labels. The element must
            // expose a Text property, so changing its type in the markup means changing this
            // property too.
            if (lblReviewFilter != null)
                lblReviewFilter.Text = GetLocalizedText("DataExchangeBroker_NamespaceReviewFilterLabel", "Filter");

            if (lblExistingConsumeSearch != null)
                lblExistingConsumeSearch.Content = GetLocalizedText("GView_ContextMenuItem_Search", "Search");

            // Unlike the surrounding lines, this control is passed straight to SetLocalizedButton
            // with no null check here. The arguments are, in order, content key, content text,
            // tooltip key and tooltip text.
            SetLocalizedButton(btnEditSelectedConsume, "DataExchangeBroker_NamespaceEditSelectedConsume", "Edit Selected", "DataExchangeBroker_NamespaceEditSelectedConsumeTooltip", "Edits write, timeout, quality, and fallback for the selected Consume rows after Review & Apply.");

            if (btnUnlinkSelectedConsume != null)
                btnUnlinkSelectedConsume.Content = GetLocalizedText("DataExchangeBroker_NamespaceUnlinkSelectedConsume", "Unlink Selected");

            if (lblNamespaceConnection != null)
                lblNamespaceConnection.Content = GetLocalizedText("DataExchangeBroker_GridConnection", "Connection");

            // Built from two lookups joined by a space. With both second strings in use it reads
            // "Source Scope"; the word order is fixed here, not by either resource entry.
            if (lblNamespaceScope != null)
                lblNamespaceScope.Content = GetLocalizedText("DataExchangeBroker_GridSource", "Source") + " " + GetLocalizedText("DataExchangeBroker_NamespaceScopeLabel", "Scope");

            if (lblNamespaceFilter != null)
                lblNamespaceFilter.Content = GetLocalizedText("DataExchangeBroker_NamespaceFilterLabel", "Filter");

            if (lblBrowseResultsSearch != null)
                lblBrowseResultsSearch.Content = GetLocalizedText("GView_ContextMenuItem_Search", "Search");

            // Only the tooltip is set on these two search boxes. Their texts separate a filter
            // sent with the remote browse request from a search over rows already loaded.
            if (txtNamespaceSearch != null)
                txtNamespaceSearch.ToolTip = GetLocalizedText("DataExchangeBroker_NamespaceBrowseFilterTooltip", "Filter applied to remote browse request.");

            if (txtBrowseResultsSearch != null)
                txtBrowseResultsSearch.ToolTip = GetLocalizedText("DataExchangeBroker_NamespaceBrowseResultsSearchTooltip", "Search only in rows already loaded in Remote Browse Results.");

            if (btnOpenManualConsumeMapping != null)
                btnOpenManualConsumeMapping.Content = GetLocalizedText("DataExchangeBroker_NamespaceAddManualConsumeMapping", "Add Manual Consume Mapping");

            if (txtSelectedRemotePointTitle != null)
                txtSelectedRemotePointTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceSelectedRemotePoint", "Selected Remote Point");

            if (txtRemotePointDetailsTitle != null)
                txtRemotePointDetailsTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceRemotePointDetails", "Remote Point Details");

            // Shares its key with txtSelectedConsumeMappingsTitle below, so both titles always
            // match.
            if (txtCurrentMappingTitle != null)
                txtCurrentMappingTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceMappings", "Mappings");

            if (txtBrowseActionsTitle != null)
                txtBrowseActionsTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceConsumeActions", "Actions");

            if (txtSelectedConsumeMappingsTitle != null)
                txtSelectedConsumeMappingsTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceMappings", "Mappings");

            if (txtAddConsumeMappingTitle != null)
                txtAddConsumeMappingTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceAddMapping", "Add mapping");

            if (lblLinkLocalTag != null)
                lblLinkLocalTag.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualLocalTag", "Local tag");

            // A colon is appended after the lookup, giving e.g. "Document:". The colon therefore
            // does not belong in the resource entry, or it would appear twice.
            if (txtLinkDocumentLabel != null)
                txtLinkDocumentLabel.Text = GetLocalizedText("DataExchangeBroker_GridDocument", "Document") + ":";

            if (ckLinkWriteEnabled != null)
                ckLinkWriteEnabled.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualWriteEnabled", "Write enabled");

            if (btnLinkTagClear != null)
                btnLinkTagClear.Content = GetLocalizedText("DataExchangeBroker_Clear", "Clear");

            if (btnPreviewConsumeMapping != null)
                btnPreviewConsumeMapping.Content = GetLocalizedText("DataExchangeBroker_NamespaceLinkRemotePointToLocalTag", "Link Remote Point to Local Tag");

            // Structure-mode buttons and their fields follow. Only their text is set here; which
            // mode is active is not touched.
            if (btnStructureUseExistingMode != null)
                btnStructureUseExistingMode.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureUseExisting", "Use Existing");

            if (btnStructureCreateMode != null)
                btnStructureCreateMode.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureCreateNew", "Create New");

            if (btnStructureUnlinkMode != null)
                btnStructureUnlinkMode.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureUnlink", "Unlink");

            if (lblStructureExistingRoot != null)
                lblStructureExistingRoot.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureExistingRoot", "Structured tag");

            if (btnPreviewStructureExisting != null)
                btnPreviewStructureExisting.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewExisting", "Preview Link Structure");

            if (lblStructureCreateLocalTag != null)
                lblStructureCreateLocalTag.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureLocalTagName", "Local tag name");

            if (lblStructureCreateDataTypeSource != null)
                lblStructureCreateDataTypeSource.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureDataTypeSource", "Datatype source");

            if (btnStructureCreateNewDataTypeMode != null)
                btnStructureCreateNewDataTypeMode.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureDataTypeModeNew", "New datatype");

            if (btnStructureCreateExistingDataTypeMode != null)
                btnStructureCreateExistingDataTypeMode.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureDataTypeModeExisting", "Existing datatype");

            if (lblStructureCreateDataType != null)
                lblStructureCreateDataType.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureDataTypeName", "DataType name");

            if (lblStructureCreateExistingDataType != null)
                lblStructureCreateExistingDataType.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructureExistingDataType", "Existing datatype");

            if (lblStructureCreateDocument != null)
                lblStructureCreateDocument.Content = GetLocalizedText("DataExchangeBroker_GridDocument", "Document");

            if (btnPreviewStructureCreate != null)
                btnPreviewStructureCreate.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewCreate", "Preview Create Structure");

            if (btnPreviewStructureUnlink != null)
                btnPreviewStructureUnlink.Content = GetLocalizedText("DataExchangeBroker_NamespaceStructurePreviewUnlink", "Preview Unlink Structure");

            // Sets only the initial prompt text. Any later code that rewrites this hint once a
            // point is selected will replace it.
            if (txtBrowseActionSelectionHint != null)
                txtBrowseActionSelectionHint.Text = GetLocalizedText("DataExchangeBroker_NamespaceSelectRemotePointPrompt", "Please select a remote point.");

            if (btnOpenCurrentMappedTag != null)
                btnOpenCurrentMappedTag.Content = GetLocalizedText("DataExchangeBroker_GridOpen", "Open");

            if (btnCloseManualConsumePopup != null)
                btnCloseManualConsumePopup.Content = GetLocalizedText("DataExchangeBroker_Close", "Close");

            // From here to the manual-consume add button, every second argument is the key itself.
            if (txtExistingConsumeTagsTitle != null)
                txtExistingConsumeTagsTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceExistingConsumeTags", "DataExchangeBroker_NamespaceExistingConsumeTags");

            if (txtManualConsumeTitle != null)
                txtManualConsumeTitle.Text = GetLocalizedText("DataExchangeBroker_NamespaceAddManualConsumeMapping", "DataExchangeBroker_NamespaceAddManualConsumeMapping");

            if (lblManualLocalTag != null)
                lblManualLocalTag.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualLocalTag", "DataExchangeBroker_NamespaceManualLocalTag");

            if (lblManualConnection != null)
                lblManualConnection.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualConnection", "DataExchangeBroker_NamespaceManualConnection");

            if (lblManualRemoteNamespace != null)
                lblManualRemoteNamespace.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualRemoteNamespace", "DataExchangeBroker_NamespaceManualRemoteNamespace");

            if (lblManualRemoteSourceAddress != null)
                lblManualRemoteSourceAddress.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualRemoteSourceAddress", "DataExchangeBroker_NamespaceManualRemoteSourceAddress");

            if (ckManualConsumeWriteEnabled != null)
                ckManualConsumeWriteEnabled.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualWriteEnabled", "DataExchangeBroker_NamespaceManualWriteEnabled");

            if (lblManualConsumeTimeout != null)
                lblManualConsumeTimeout.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualTimeoutMs", "DataExchangeBroker_NamespaceManualTimeoutMs");

            if (lblManualConsumeQuality != null)
                lblManualConsumeQuality.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualQualityBehavior", "DataExchangeBroker_NamespaceManualQualityBehavior");

            if (lblManualConsumeFallback != null)
                lblManualConsumeFallback.Content = GetLocalizedText("DataExchangeBroker_NamespaceManualFallbackValue", "DataExchangeBroker_NamespaceManualFallbackValue");

            if (btnAddManualConsumeMapping != null)
                btnAddManualConsumeMapping.Content = GetLocalizedText("DataExchangeBroker_NamespaceAddManualConsumeMappingButton", "DataExchangeBroker_NamespaceAddManualConsumeMappingButton");

            // Runs after all label and button text is set and before any grid column header.
            InitializeFilterGroup();

            // Headers are set by column index, so indexes 0 to 11 must match the column order
            // declared for dgPublishLocalTags. Inserting or moving a column in the markup shifts
            // every later header onto the wrong column unless these indexes are updated.
            SetGridColumnHeader(dgPublishLocalTags, 0, "DataExchangeBroker_GridApply", "DataExchangeBroker_GridApply");
            SetGridColumnHeader(dgPublishLocalTags, 1, "DataExchangeBroker_GridTag", "DataExchangeBroker_GridTag");
            SetGridColumnHeader(dgPublishLocalTags, 2, "DataExchangeBroker_GridDocument", "DataExchangeBroker_GridDocument");
            SetGridColumnHeader(dgPublishLocalTags, 3, "DataExchangeBroker_GridType", "DataExchangeBroker_GridType");
            SetGridColumnHeader(dgPublishLocalTags, 4, "DataExchangeBroker_GridCurrentMode", "DataExchangeBroker_GridCurrentMode");
            SetGridColumnHeader(dgPublishLocalTags, 5, "DataExchangeBroker_GridCurrentNamespace", "DataExchangeBroker_GridCurrentNamespace");
            SetGridColumnHeader(dgPublishLocalTags, 6, "DataExchangeBroker_GridSuggestedNamespace", "DataExchangeBroker_GridSuggestedNamespace");
            // Unlike its neighbours, this call passes readable text ("Remote Access") as the
            // second argument. Index 7 is labelled with the same key used for dgNamespace column
            // 10 below.
            SetGridColumnHeader(dgPublishLocalTags, 7, "DataExchangeBroker_GridRemoteAccess", "Remote Access");
            SetGridColumnHeader(dgPublishLocalTags, 8, "DataExchangeBroker_GridPublishOnChange", "DataExchangeBroker_GridPublishOnChange");
            SetGridColumnHeader(dgPublishLocalTags, 9, "DataExchangeBroker_GridIntervalMs", "DataExchangeBroker_GridIntervalMs");
            SetGridColumnHeader(dgPublishLocalTags, 10, "DataExchangeBroker_GridStatusMessage", "DataExchangeBroker_GridStatusMessage");
            SetGridColumnHeader(dgPublishLocalTags, 11, "DataExchangeBroker_GridOpen", "DataExchangeBroker_GridOpen");

            // Only columns 10, 16 and 17 of dgNamespace are set here. All its other headers keep
            // whatever text they had before this method ran.
            SetGridColumnHeader(dgNamespace, 10, "DataExchangeBroker_GridRemoteAccess", "Remote Access");
            SetGridColumnHeader(dgNamespace, 16, "DataExchangeBroker_GridPublishOnChange", "Publish on Change");
            SetGridColumnHeader(dgNamespace, 17, "DataExchangeBroker_GridIntervalMs", "Interval (ms)");

            // Eleven headers, indexes 0 to 10, for the existing-consume grid. Index 3's key
            // matches lblNamespaceConnection's key, so both share one resource entry.
            SetGridColumnHeader(dgExistingConsumeTags, 0, "DataExchangeBroker_GridLocalTag", "DataExchangeBroker_GridLocalTag");
            SetGridColumnHeader(dgExistingConsumeTags, 1, "DataExchangeBroker_GridDocument", "DataExchangeBroker_GridDocument");
            SetGridColumnHeader(dgExistingConsumeTags, 2, "DataExchangeBroker_GridType", "DataExchangeBroker_GridType");
            SetGridColumnHeader(dgExistingConsumeTags, 3, "DataExchangeBroker_GridConnection", "DataExchangeBroker_GridConnection");
            SetGridColumnHeader(dgExistingConsumeTags, 4, "DataExchangeBroker_GridRemoteNamespace", "DataExchangeBroker_GridRemoteNamespace");
            SetGridColumnHeader(dgExistingConsumeTags, 5, "DataExchangeBroker_GridRemoteSource", "DataExchangeBroker_GridRemoteSource");
            SetGridColumnHeader(dgExistingConsumeTags, 6, "DataExchangeBroker_GridWriteEnabled", "DataExchangeBroker_GridWriteEnabled");
            SetGridColumnHeader(dgExistingConsumeTags, 7, "DataExchangeBroker_GridTimeoutMs", "DataExchangeBroker_GridTimeoutMs");
            SetGridColumnHeader(dgExistingConsumeTags, 8, "DataExchangeBroker_GridQualityBehavior", "DataExchangeBroker_GridQualityBehavior");
            SetGridColumnHeader(dgExistingConsumeTags, 9, "DataExchangeBroker_GridStatusMessage", "DataExchangeBroker_GridStatusMessage");
            SetGridColumnHeader(dgExistingConsumeTags, 10, "DataExchangeBroker_GridOpen", "DataExchangeBroker_GridOpen");

            // All six browse-grid headers pass readable English as the second argument, for
            // example "Link Status" at index 5.
            SetGridColumnHeader(dgNamespaceBrowse, 0, "DataExchangeBroker_GridNode", "Node");
            SetGridColumnHeader(dgNamespaceBrowse, 1, "DataExchangeBroker_GridDevice", "Device");
            SetGridColumnHeader(dgNamespaceBrowse, 2, "DataExchangeBroker_GridName", "Name");
            SetGridColumnHeader(dgNamespaceBrowse, 3, "DataExchangeBroker_GridNamespace", "Namespace");
            SetGridColumnHeader(dgNamespaceBrowse, 4, "DataExchangeBroker_GridType", "Type");
            SetGridColumnHeader(dgNamespaceBrowse, 5, "DataExchangeBroker_GridLinkStatus", "Link Status");

            // These two calls run last, after all text is assigned. If either sets Content or
            // ToolTip on a control handled above, its value wins because it runs afterwards.
            UpdateConsumeButtons();
            UpdateButtonStates2();
        }
    }
}
