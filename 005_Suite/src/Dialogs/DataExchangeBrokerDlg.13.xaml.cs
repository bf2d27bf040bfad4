/*
 * Saves the dialog's edited broker connections after checking how the edits affect tag links. A
 * plan is built by comparing the saved list (Connections2) with the draft list (Connections):
 * saved names missing from the draft count as removed, and changed names count as renamed, each
 * with the tags matched to the old name. If any entry has tags, the user must confirm before
 * saving. After a save, the lists reload with the earlier grid and combo-box selections kept, and
 * the dependent views refresh.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        private bool SaveConnections()
        {
            if (!TryCollectConnections(out List<DataExchangeConnection> normalized))
                return false;

            // Names rather than objects are kept, because the reload below replaces the list items
            // and the selections must be found again by name.
            string? selectedConnectionName = (dgConnections.SelectedItem as DataExchangeConnection)?.Name;
            string? selectedNamespaceConnectionName = (cbNamespaceConnection.SelectedItem as DataExchangeConnection)?.Name;
            string? selectedManualConnectionName = (cbManualConsumeConnection.SelectedItem as DataExchangeConnection)?.Name;

            // The plan is built before saving, while Connections2 still holds the previously saved
            // names it is compared against.
            ConnectionDraft2 decision = BuildTagLinkPlan();
            if (!ConfirmLinkImpact(decision, selectedConnectionName, selectedNamespaceConnectionName, selectedManualConnectionName))
                return false;

            // The plan is applied only after the save, so tag links move only when the new
            // connection list has been written.
            ProjectSettingsHandler.SaveDataExchangeConnections(normalized);
            ApplyConnectionChanges(decision);
            SavedConnectionsChanged = true;
            ReloadConnectionLists(selectedConnectionName, selectedNamespaceConnectionName, selectedManualConnectionName);
            RefreshPickers();
            UpdateNodeDetails(GetSelectedBrowseNode());
            UpdateSectionHeaders();
            RefreshStatusDisplay();
            UpdateFriendlyHint();
            return true;
        }

        private bool ConfirmLinkImpact(ConnectionDraft2 decision, string selectedConnectionName, string selectedNamespaceConnectionName, string selectedManualConnectionName)
        {
            // A null plan or one with no tagged entries needs no prompt and counts as approval.
            if (decision == null || !decision.AnyConnectionHasTags())
                return true;

            MessageBoxResult result = CustomMessageBox.Show(
                this,
                BuildSaveImpactMessage(decision),
                GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactTitle", "Data Exchange tag links"),
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
                return true;

            // No restores the previous selections and Cancel leaves the dialog as it is; both stop
            // the save.
            if (result == MessageBoxResult.No)
                RestoreConnectionSelection(selectedConnectionName, selectedNamespaceConnectionName, selectedManualConnectionName, true);
            return false;
        }

        private ConnectionDraft2 BuildTagLinkPlan()
        {
            ConnectionDraft2 decision = new ConnectionDraft2();
            List<Kernel.Tag.ITag> tags = GetAvailableTags().Where(t => t != null).ToList();

            List<string> savedNames = Connections2
                .Where(c => c != null && !string.IsNullOrWhiteSpace(c.Name))
                .Select(c => c.Name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            HashSet<string> draftNames = Connections
                .Where(c => c != null && !string.IsNullOrWhiteSpace(c.Name))
                .Select(c => c.Name.Trim())
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            Dictionary<string, string> renamedConnections = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // A draft whose saved name differs from its trimmed current name is a rename, unless
            // another draft still uses the old name. Example: saved "A", now "C", with no draft
            // named "A" gives A→C. If two drafts share a saved name, the later one wins.
            foreach (DataExchangeConnection connection in Connections.Where(c => c != null))
            {
                string savedName = GetSavedName(connection);
                string currentName = (connection.Name ?? "").Trim();

                if (string.IsNullOrWhiteSpace(savedName) || string.IsNullOrWhiteSpace(currentName))
                    continue;

                if (string.Equals(savedName, currentName, StringComparison.OrdinalIgnoreCase) || draftNames.Contains(savedName))
                    continue;

                renamedConnections[savedName] = currentName;
            }

            // Saved names that are neither kept nor renamed count as removed, for example saved
            // {A, B} with drafts {C (was A)} gives B. Sorting without case keeps the entry order
            // stable.
            foreach (string savedConnectionName in savedNames.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                if (draftNames.Contains(savedConnectionName) || renamedConnections.ContainsKey(savedConnectionName))
                    continue;

                decision.GetGroups().Add(new ConnectionEntry
                {
                    ConnectionName = savedConnectionName,
                    Tags = FilterTagsByName(tags, savedConnectionName)
                });
            }

            foreach (KeyValuePair<string, string> rename in renamedConnections.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
            {
                ConnectionRename renameEntry = new ConnectionRename();
                renameEntry.SetName(rename.Key);
                renameEntry.SetLabel(rename.Value);
                // Tags are matched by the old name, because that is the name the existing links
                // still carry.
                renameEntry.Tags = FilterTagsByName(tags, rename.Key);
                decision.GetNodes().Add(renameEntry);
            }

            return decision;
        }
    }
}
