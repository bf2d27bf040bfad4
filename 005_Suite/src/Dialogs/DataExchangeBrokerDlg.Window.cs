/*
 * Refreshes the detail pane of the data exchange broker dialog for the selected namespace browse
 * node, or clears it when the node is null. The node is first classified as a variable leaf, a
 * linkable structure, or neither, and that classification drives which panels are shown and which
 * link controls are enabled. A single mapping analysis of the node is computed once and shared by
 * the link status, consume mapping and structure panel refreshers and by the mapping status texts.
 * LastQuery holds the normalized remote path the link editor was last prepared for, so reselecting
 * the same leaf keeps the local tag entry.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors.Controls;
using Kernel;
using Kernel.DataExchange;
using LanguageEditor;
using Microsoft.Win32;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs;

public partial class DataExchangeBrokerDlg
{
    /// <summary>
    /// Every control is skipped when its field is null, so each assignment below stands on its own
    /// and the rest of the refresh still runs.
    /// </summary>
    private void UpdateNodeDetails(BrowseNode? selectedNode)
    {
        // A null node makes both flags false, which hides the remote point expander and shows the
        // selection hint further down.
        bool leafSelected = selectedNode != null &&
            selectedNode.GetNodeType() == NamespaceNodeType.Variable;
        bool structureSelected = selectedNode != null &&
            DataExchangeStructureMappingPlanner.IsStructureLinkable(selectedNode.GetMetadata());
        bool remotePointSelected = leafSelected || structureSelected;

        if (expSelectedRemotePoint != null)
            expSelectedRemotePoint.Visibility = remotePointSelected ?
                Visibility.Visible : Visibility.Collapsed;

        if (txtBrowseNodePath != null)
            txtBrowseNodePath.Text = selectedNode?.FullPath ?? "";

        if (txtBrowseNodeType != null)
            txtBrowseNodeType.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridType", "Type") + ": " + selectedNode.DataType;

        if (txtBrowseNodeSource != null)
            txtBrowseNodeSource.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridSource", "Source") + ": " +
                ((selectedNode.GetSourceAddress() + " " + selectedNode.GetSourceName()).Trim());

        if (txtBrowseNodeDescription != null)
            txtBrowseNodeDescription.Text = selectedNode == null ? "" :
                GetLocalizedText("DisplayName_Description", "Description") + ": " + selectedNode.Description;

        if (txtBrowseNodeUnit != null)
            txtBrowseNodeUnit.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridUnit", "Unit") + ": " + selectedNode.EngineeringUnit;

        if (txtBrowseNodeAccess != null)
            txtBrowseNodeAccess.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridBrokerAccess", "Broker Access") + ": " +
                selectedNode.GetAccessDisplay();

        if (txtBrowseNodeOnline != null)
            txtBrowseNodeOnline.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridOnline", "Online") + ": " + selectedNode.Online;

        if (txtBrowseNodeRetained != null)
            txtBrowseNodeRetained.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridRetained", "Retained") + ": " + selectedNode.Retained;

        if (txtBrowseNodeLastUpdate != null)
            txtBrowseNodeLastUpdate.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridLastUpdate", "Last update") + ": " +
                selectedNode.GetLastActivityText();

        if (txtBrowseNodeProfile != null)
            txtBrowseNodeProfile.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridProfile", "Profile") + ": " + selectedNode.NamespaceProfile;

        // The null second argument is passed as given; the same analysis feeds the three refresh
        // calls and the status, count, summary and warning texts below.
        DataExchangeSelectedNodeMappingAnalysis analysis = AnalyzeNode(selectedNode, null);
        ApplyLinkStatus(selectedNode, analysis);
        RefreshConsumeMappings(analysis, remotePointSelected);
        RefreshStructurePanel(selectedNode, structureSelected, analysis);

        if (txtCurrentMappingStatus != null)
        {
            // With zero mappings a fixed message is shown, but the foreground is still taken from
            // AggregateStatus.
            txtCurrentMappingStatus.Text = analysis.MappingCount == 0 ?
                GetLocalizedText("DataExchangeBroker_NamespaceNoCurrentMapping",
                    "No local Consume tag is linked to this remote point yet.") :
                GetNamespaceLinkStatusText(analysis);
            txtCurrentMappingStatus.Foreground = GetConsumeStatusForeground(analysis.AggregateStatus);
        }

        if (txtCurrentMappedLocalTag != null)
            txtCurrentMappedLocalTag.Text = analysis.MappingCount == 0 ? "" :
                string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceMappingsCountFormat", "{0} mapping(s)"),
                    analysis.MappingCount);

        // The document, remote source, write enabled, timeout and quality fields are blanked on
        // every selection and are not filled anywhere in this method.
        if (txtCurrentMappedDocument != null)
            txtCurrentMappedDocument.Text = "";

        if (txtCurrentMappedConnection != null)
            txtCurrentMappedConnection.Text = string.IsNullOrWhiteSpace(GetSelectedConnectionName()) ? "" :
                GetLocalizedText("DataExchangeBroker_GridConnection", "Connection") + ": " + GetSelectedConnectionName();

        if (txtCurrentMappedRemoteNamespace != null)
            txtCurrentMappedRemoteNamespace.Text = selectedNode == null ? "" :
                GetLocalizedText("DataExchangeBroker_GridRemoteNamespace", "Remote Namespace") + ": " +
                NamespacePathValidator.NormalizePath(selectedNode.FullPath);

        if (txtCurrentMappedRemoteSource != null)
        {
            txtCurrentMappedRemoteSource.Text = "";
            // The foreground falls back to the system control text brush when ThemeBrushRunning is
            // null.
            txtCurrentMappedRemoteSource.Foreground = ThemeBrushRunning ?? SystemColors.ControlTextBrush;
        }

        if (txtCurrentMappedWriteEnabled != null)
            txtCurrentMappedWriteEnabled.Text = "";
        if (txtCurrentMappedTimeout != null)
            txtCurrentMappedTimeout.Text = "";
        if (txtCurrentMappedQuality != null)
            txtCurrentMappedQuality.Text = "";

        if (txtCurrentMappingWriteWarning != null)
        {
            // The warning appears as soon as the analysis counts at least one mapping with write
            // enabled but no saved remote source.
            txtCurrentMappingWriteWarning.Text = analysis.WriteIncompleteCount > 0 ?
                GetLocalizedText("DataExchangeBroker_NamespaceRemoteSourceWriteWarning",
                    "Write is enabled but Remote Source is not saved. Relink this tag from browse to save source and route writes correctly.") :
                "";
            txtCurrentMappingWriteWarning.Foreground = BrushUnselected;
        }

        if (btnOpenCurrentMappedTag != null)
        {
            // The open button is disabled and its Tag cleared on every refresh, whatever the
            // analysis found.
            btnOpenCurrentMappedTag.Tag = "";
            btnOpenCurrentMappedTag.IsEnabled = false;
        }

        if (txtSelectedRemotePointSummary != null)
        {
            // The summary appends the node's LinkStatus to the count, or an empty string when the
            // node is null.
            txtSelectedRemotePointSummary.Text = analysis.MappingCount != 0 ?
                string.Format(CultureInfo.InvariantCulture,
                    GetLocalizedText("DataExchangeBroker_NamespaceSelectedMappingsSummaryFormat", "{0} mapping(s) | {1}"),
                    analysis.MappingCount, selectedNode?.LinkStatus ?? "") :
                GetLocalizedText("DataExchangeBroker_NamespaceNoCurrentMapping",
                    "No local Consume tag is linked to this remote point yet.");
        }

        if (tpLinkLocalTag != null)
        {
            // Paths are normalized and compared ignoring case, so "Plant/Pump" and "plant/pump"
            // count as the same remote point.
            string remotePath = leafSelected ? NamespacePathValidator.NormalizePath(selectedNode!.FullPath) : "";
            bool remotePathChanged = !string.Equals(LastQuery, remotePath, StringComparison.OrdinalIgnoreCase);
            // A non-leaf clears both the picker and LastQuery; a leaf with a new path clears the
            // picker and records the path; reselecting the same leaf leaves the picker untouched,
            // so a local tag the user already picked survives the refresh.
            if (!leafSelected)
            {
                tpLinkLocalTag.TPNameTag = "";
                LastQuery = "";
            }
            else if (remotePathChanged)
            {
                tpLinkLocalTag.TPNameTag = "";
                LastQuery = remotePath;
            }
        }

        // When the picker exists, the block above has just made LastQuery equal to any selected
        // leaf's path, so the checkbox is reset to the node's IsWritable on each leaf selection;
        // without the picker, LastQuery is left as it was and may not match.
        if (ckLinkWriteEnabled != null && leafSelected &&
            string.Equals(LastQuery, NamespacePathValidator.NormalizePath(selectedNode!.FullPath), StringComparison.OrdinalIgnoreCase))
        {
            ckLinkWriteEnabled.IsChecked = selectedNode?.IsWritable ?? false;
        }

        // The link picker, clear button, write checkbox and preview button are all usable only for
        // variable leaves, not for structures.
        if (tpLinkLocalTag != null)
            tpLinkLocalTag.IsEnabled = leafSelected;
        if (btnLinkTagClear != null)
            btnLinkTagClear.IsEnabled = leafSelected;
        if (ckLinkWriteEnabled != null)
            ckLinkWriteEnabled.IsEnabled = leafSelected;

        if (btnPreviewConsumeMapping != null)
            btnPreviewConsumeMapping.IsEnabled = leafSelected;

        // Structure actions and leaf actions are shown independently, each from its own flag.
        if (pnlStructureActions != null)
            pnlStructureActions.Visibility = structureSelected ? Visibility.Visible : Visibility.Collapsed;

        if (gridLeafActions != null)
            gridLeafActions.Visibility = leafSelected ? Visibility.Visible : Visibility.Collapsed;

        // The hint shows only when the node is neither a leaf nor a linkable structure, the
        // opposite of the consume mapping border and title.
        if (txtBrowseActionSelectionHint != null)
            txtBrowseActionSelectionHint.Visibility = remotePointSelected ?
                Visibility.Collapsed : Visibility.Visible;
        if (brdSelectedConsumeMappings != null)
            brdSelectedConsumeMappings.Visibility = remotePointSelected ?
                Visibility.Visible : Visibility.Collapsed;
        if (txtAddConsumeMappingTitle != null)
            txtAddConsumeMappingTitle.Visibility = remotePointSelected ?
                Visibility.Visible : Visibility.Collapsed;

        // The link document text is refreshed last, after every other field has been updated.
        RefreshLinkDocumentText();
    }
}
