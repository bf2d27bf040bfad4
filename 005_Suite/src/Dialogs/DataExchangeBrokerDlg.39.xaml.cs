/*
 * Refreshes the parts of this dialog that depend on the selected remote browse node: the list of
 * local consume mappings with its summary, and the structure panel with its three modes (use
 * existing, create, unlink). Callers pass a mapping analysis for the selection.
 * RefreshStructurePanel keeps the normalized remote path in UserFilter so that it resets suggested
 * names and selections only when the selected path changes. The mode buttons set the shared fields
 * structureMode and dataTypeMode, then re-run UpdateStructurePanelVisibility or
 * UpdateDataTypeControls. Those methods read the fields to show one field panel and highlight the
 * active buttons. Each named control is null-checked before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Kernel;
using Kernel.DataExchange;
using Ookii.Dialogs.Wpf;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        private void RefreshConsumeMappings(DataExchangeSelectedNodeMappingAnalysis analysis, bool hasSelection)
        {
            // Rows are cleared first so that no row from an earlier selection survives, even on
            // the early returns below.
            FilterRows.Clear();
            if (!hasSelection)
            {
                if (txtSelectedConsumeMappingsSummary != null)
                {
                    txtSelectedConsumeMappingsSummary.Text = GetLocalizedText(
                       "DataExchangeBroker_SelectedMappingsNoSelection",
                       "Select one remote node to see its local consume mappings.");
                }
                // With no selection the list stays empty and only the summary text changes.
                return;
            }

            // A selection without an analysis leaves the rows empty and the summary text
            // unchanged.
            if (analysis == null)
            {
                return;
            }

            // A null Mappings list is treated as empty, so the loop adds no rows.
            IReadOnlyList<DataExchangeConsumeMappingSnapshot> mappings = analysis.Mappings ?? Array.Empty<DataExchangeConsumeMappingSnapshot>();
            // Rows are ordered case-insensitively by local path, then by remote path. For example,
            // local paths "Tank/B" and "tank/A" come out as tank/A, Tank/B.
            foreach (DataExchangeConsumeMappingSnapshot mapping in mappings
               .OrderBy(snapshot => snapshot.LocalItemPath, StringComparer.OrdinalIgnoreCase)
               .ThenBy(snapshot => snapshot.RemoteItemPath, StringComparer.OrdinalIgnoreCase))
            {
                FilterRows.Add(new ConsumeMappingRow(mapping));
            }

            if (txtSelectedConsumeMappingsSummary != null)
            {
                // The text uses analysis.MappingCount, not the number of rows added. Zero gives
                // the "no mapping" text; 3 gives "3 mapping(s)" with the fallback format.
                txtSelectedConsumeMappingsSummary.Text = analysis.MappingCount == 0
                   ? GetLocalizedText("DataExchangeBroker_NamespaceNoCurrentMapping", "No local Consume tag is linked to this remote point yet.")
                   : string.Format(
                      CultureInfo.InvariantCulture,
                      GetLocalizedText("DataExchangeBroker_NamespaceMappingsCountFormat", "{0} mapping(s)"),
                      analysis.MappingCount);
            }
        }

        private void RefreshStructurePanel(BrowseNode node, bool hasSelection, DataExchangeSelectedNodeMappingAnalysis analysis)
        {
            if (!hasSelection)
            {
                // Clearing UserFilter makes the next selected node count as a change, so its
                // suggestions are applied again.
                UserFilter = "";
                return;
            }

            if (node == null)
            {
                UserFilter = "";
                return;
            }

            // The size of this flattened list is the child tag count shown in the summary below.
            List<NamespaceNodeMetadata> descendants = FlattenNodes(new NamespaceNodeMetadata[] { node.GetMetadata() }).ToList();
            if (analysis == null)
            {
                // When the caller supplies no analysis, one is computed here so the later reads of
                // analysis.Mappings have a value.
                analysis = AnalyzeNode(node, null);
            }

            // Runs before the summary text below, which reads node.LinkStatus.
            ApplyLinkStatus(node, analysis);
            string normalizedRemotePath = NamespacePathValidator.NormalizePath(node.FullPath);
            // Suggestions are reset only when the normalized path differs, ignoring case.
            // Refreshing the same node keeps whatever the user typed or picked in the create
            // fields.
            if (!string.Equals(UserFilter, normalizedRemotePath, StringComparison.OrdinalIgnoreCase))
            {
                UserFilter = normalizedRemotePath;
                string suggestedLocalRootName = DataExchangeStructureMappingPlanner.BuildSuggestedLocalRootName(node.GetMetadata());
                string suggestedDataTypeName = DataExchangeStructureMappingPlanner.BuildSuggestedDataTypeName(node.GetMetadata());
                if (txtStructureCreateLocalTag != null)
                {
                    txtStructureCreateLocalTag.Text = suggestedLocalRootName;
                }

                if (txtStructureCreateDataType != null)
                {
                    txtStructureCreateDataType.Text = suggestedDataTypeName;
                }

                if (cbStructureCreateExistingDataType != null)
                {
                    cbStructureCreateExistingDataType.SelectedItem = null;
                }

                // Takes the first non-blank document number among the mappings, or null if there
                // is none. It drives the root name list and the root preselection.
                string suggestedCreateDocument = analysis.Mappings
                   .Select(mapping => mapping.DocumentNumber)
                   .FirstOrDefault(value => !string.IsNullOrWhiteSpace(value));
                PopulateRootNames(suggestedCreateDocument);
                if (cbStructureExistingRoot != null)
                {
                    // Selects the SearchTags entry that equals the document number, ignoring case.
                    // A blank number or no match leaves nothing selected.
                    cbStructureExistingRoot.SelectedItem = string.IsNullOrWhiteSpace(suggestedCreateDocument)
                       ? null
                       : SearchTags.FirstOrDefault(tag => string.Equals(tag, suggestedCreateDocument, StringComparison.OrdinalIgnoreCase));
                }

                // Defaults to the first namespace path only when nothing is selected, so an
                // earlier document choice survives node changes.
                if (cbStructureCreateDocument != null && cbStructureCreateDocument.SelectedItem == null)
                {
                    cbStructureCreateDocument.SelectedItem = NamespacePaths.FirstOrDefault();
                }
            }

            int structureNodeCount = descendants.Count;
            if (txtStructureActionSummary != null)
            {
                txtStructureActionSummary.Text = string.Format(
                       CultureInfo.InvariantCulture,
                       GetLocalizedText("DataExchangeBroker_NamespaceStructureSummaryFormat", "{0} | {1} child tag(s) | {2}"),
                       string.IsNullOrWhiteSpace(node.Name) ? normalizedRemotePath : node.Name,
                       structureNodeCount,
                       node.LinkStatus ?? "");
            }

            if (txtStructureUnlinkSummary != null)
            {
                // The removable count is the sum of MappedLeafCount over all mappings. For
                // example, mappings with 2 and 3 leaves give 5.
                txtStructureUnlinkSummary.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceStructureUnlinkSummaryFormat", "{0} linked child tag(s) can be removed from this structure."),
                    analysis.Mappings.Sum(mapping => mapping.MappedLeafCount));
            }

            // Re-applies mode visibility after the texts are set, so the panel matches
            // structureMode.
            UpdateStructurePanelVisibility();
        }

        /// <summary>
        /// Highlights the mode button that matches structureMode and shows only that mode's field
        /// panel. It then refreshes the data-type controls, because they depend on whether create
        /// mode is active.
        /// </summary>
        private void UpdateStructurePanelVisibility()
        {
            SetModeButtonState(btnStructureUseExistingMode, structureMode == StructureMode.UseExistingStructure);
            SetModeButtonState(btnStructureCreateMode, structureMode == StructureMode.CreateStructure);
            SetModeButtonState(btnStructureUnlinkMode, structureMode == StructureMode.UnlinkStructure);

            if (pnlStructureExistingFields != null)
            {
                pnlStructureExistingFields.Visibility = structureMode == StructureMode.UseExistingStructure
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            if (pnlStructureCreateFields != null)
            {
                pnlStructureCreateFields.Visibility = structureMode == StructureMode.CreateStructure
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            if (pnlStructureUnlinkFields != null)
            {
                pnlStructureUnlinkFields.Visibility = structureMode == StructureMode.UnlinkStructure
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            UpdateDataTypeControls();
        }

        /// <summary>
        /// Inside create mode this shows either the new data type text field or the existing data
        /// type combo, according to dataTypeMode. Outside create mode it hides both.
        /// </summary>
        private void UpdateDataTypeControls()
        {
            bool isCreateMode = structureMode == StructureMode.CreateStructure;
            bool isNewDataType = dataTypeMode == CreateMode.New;
            bool showLocalRootPanel = isCreateMode && isNewDataType;
            bool showDataTypePanel = isCreateMode && dataTypeMode == CreateMode.Existing;

            // Choosing Existing with no PublishTags falls back to New, and the field itself is
            // changed so the fallback persists. Example: create mode, Existing, 0 tags gives New,
            // with the local root fields shown and the combo hidden.
            if (dataTypeMode == CreateMode.Existing && PublishTags.Count == 0)
            {
                dataTypeMode = CreateMode.New;
                showLocalRootPanel = isCreateMode;
                showDataTypePanel = false;
            }

            if (btnStructureCreateNewDataTypeMode != null)
            {
                SetModeButtonState(btnStructureCreateNewDataTypeMode, showLocalRootPanel);
            }

            if (btnStructureCreateExistingDataTypeMode != null)
            {
                // The Existing button is enabled only while at least one publish tag exists.
                btnStructureCreateExistingDataTypeMode.IsEnabled = PublishTags.Count > 0;
            }

            if (lblStructureCreateDataType != null)
            {
                lblStructureCreateDataType.Visibility = showLocalRootPanel
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            if (txtStructureCreateDataType != null)
            {
                txtStructureCreateDataType.Visibility = showLocalRootPanel
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            if (lblStructureCreateExistingDataType != null)
            {
                lblStructureCreateExistingDataType.Visibility = showDataTypePanel
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            if (cbStructureCreateExistingDataType != null)
            {
                cbStructureCreateExistingDataType.Visibility = showDataTypePanel
                   ? Visibility.Visible
                   : Visibility.Collapsed;
            }

            // Set after the fallback above, so the Existing button is never highlighted while its
            // combo is hidden.
            SetModeButtonState(btnStructureCreateExistingDataTypeMode, showDataTypePanel);
        }

        /// <summary>
        /// An active button gets the fixed brushes. An inactive one has its local brush values
        /// cleared, so the style or default values apply again.
        /// </summary>
        private static void SetModeButtonState(Button button, bool isActive)
        {
            if (button == null)
            {
                return;
            }

            if (isActive)
            {
                button.Background = BrushAlert;
                button.BorderBrush = BrushNeutral;
                button.Foreground = BrushUnlink;
            }
            else
            {
                button.ClearValue(BackgroundProperty);
                button.ClearValue(BorderBrushProperty);
                button.ClearValue(ForegroundProperty);
            }

            button.FontWeight = isActive ? FontWeights.SemiBold : FontWeights.Normal;
        }

        private void OnUseExistingModeClick(object sender, RoutedEventArgs e)
        {
            SetStructureMode(StructureMode.UseExistingStructure);
        }

        private void OnCreateModeClick(object sender, RoutedEventArgs e)
        {
            SetStructureMode(StructureMode.CreateStructure);
        }

        private void OnCreateNewDataTypeClick(object sender, RoutedEventArgs e)
        {
            // Changes only the data-type choice; structureMode stays as it is.
            dataTypeMode = CreateMode.New;
            UpdateDataTypeControls();
        }

        private void OnCreateExistingDataTypeClick(object sender, RoutedEventArgs e)
        {
            dataTypeMode = CreateMode.Existing;
            UpdateDataTypeControls();
        }

        private void OnUnlinkModeClick(object sender, RoutedEventArgs e)
        {
            SetStructureMode(StructureMode.UnlinkStructure);
        }

        /// <summary>
        /// dataTypeMode is not reset here, so the data-type choice carries over when the user
        /// switches structure modes.
        /// </summary>
        private void SetStructureMode(StructureMode mode)
        {
            structureMode = mode;
            UpdateStructurePanelVisibility();
        }
    }
}
