/*
 * Handles the broker dialog's bulk-plan buttons: it builds relink and connection-repair previews
 * into the plan list and applies the selected rows. A preview goes through the bulk planner, is
 * added to BulkPlanItems and writes a summary. Applying checks the rows, asks the user to confirm,
 * changes the tags, saves them and then removes the applied rows. Two static helpers sort rows by
 * their Action name.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private void OnApplyConsumeClick(object sender, RoutedEventArgs e)
        {
            // All four flags are computed before any apply step runs, so rows that an earlier step
            // removes or changes cannot alter which later steps run.
            bool hasPublishPlan = BulkPlanItems.Any(IsApplicableSelectedAction);
            bool hasConsumePlan = BulkPlanItems.Any(IsApplicableRemoteAction);
            bool hasRelinkPlan = BulkPlanItems.Any(IsSelectedRelinkRemote);
            bool hasTimeoutPlan = BulkPlanItems.Any(IsSelectedApplyRemoteTimeout);

            if (!hasPublishPlan && !hasConsumePlan && !hasRelinkPlan && !hasTimeoutPlan)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationApplyConsumeRequiresSelection", "DataExchangeBroker_ValidationApplyConsumeRequiresSelection"), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Steps run in a fixed order: publish, consume, relink, then timeouts. Each one runs
            // only when its flag is set.
            if (hasPublishPlan)
                OnApplyPublishClicked(sender, e);
            if (hasConsumePlan)
                ApplyConsume_Click(sender, e);
            if (hasRelinkPlan)
                ApplyRemoteRelink();
            if (hasTimeoutPlan)
                ApplySelectedRemoteTimeouts();
        }

        private void OnRelinkPreviewClick(object sender, RoutedEventArgs e)
        {
            // Returns early when ValidateConnection fails, so a relink preview always has a broker
            // name to pass to the planner.
            if (!ValidateConnection(out BrokerConnectionInfo broker))
                return;
            var nodes = GetFilteredNodeMetadata();
            var final = DataExchangeNamespaceBulkPlanner.BuildRemoteRelinkPlan(GetOpcuaTags(), broker.Name, nodes, NamespaceAliases);
            AddPlanItems(final, ExchangeAction.Advanced, "AdvancedRelinkPreview", true);
            StoreSummaryForMode(MessageSeverity.Info, BuildBulkPlanSummary(final, "consume relink preview " + broker.Name));
            UpdateSelectionSummary();
        }

        private void OnRepairPreviewClick(object sender, RoutedEventArgs e)
        {
            var broker = GetSelectedBroker();
            // Unlike the relink preview, this does not validate a connection, so when no broker is
            // selected the planner gets a null name.
            var final = DataExchangeNamespaceBulkPlanner.BuildRemoteConnectionRepairPlan(GetOpcuaTags(), GetConnectionCandidates(), broker?.Name);
            AddPlanItems(final, ExchangeAction.Advanced, "AdvancedRepairPreview", true);
            // An empty plan shows a fixed message rather than the generic plan summary.
            StoreSummaryForMode(MessageSeverity.Info, final.Count == 0 ? "Remote connection repair preview: all remote tags reference enabled connections." : BuildBulkPlanSummary(final, "remote connection repair preview"));
            UpdateSelectionSummary();
        }

        private void ApplyRemoteRelink()
        {
            var selected = BulkPlanItems.Where(IsRelinkRemoteCandidate).ToList();
            if (selected.Count == 0) { CustomMessageBox.Show(this, "Generate a relink preview and select at least one applicable remote tag before applying.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information); return; }
            // Refuses the whole apply with an error if any plan row matches "RelinkRemote", even
            // when other selected rows are fine.
            if (HasPlanItemMatching("RelinkRemote")) { CustomMessageBox.Show(this, "Fix duplicate, ambiguous or type-mismatched relink rows before applying.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error); return; }
            if (CustomMessageBox.Show(this, $"Relink {selected.Count} existing remote tag(s)? Local tag names will not be changed.", "Data Exchange Broker", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            DataExchangeNamespaceBulkPlanner.ApplyRemoteRelinkPlan(selected, GetOpcuaTags());
            // Saves each relinked local tag and its parents. A row whose local tag name no longer
            // resolves is skipped without error.
            foreach (var item in selected) { var tag = TagManager.GetITag(item.LocalTagName); if (tag != null) SaveTagAndParents(tag); }
            // Removes the applied rows so they cannot be applied a second time.
            RemovePlanItems(item => selected.Contains(item));
            TagManager.SetChanged();
            RefreshPickers();
            StoreSummaryForMode(MessageSeverity.Info, $"Relinked {selected.Count} remote tag(s).");
        }

        private static bool IsCreateAction(DataExchangeBulkPlanItem item)
        {
            if (item == null)
                return false;
            // Matching ignores case but does not trim, unlike GetActionCode, so " CreateDataType"
            // is not a create action here.
            if (string.Equals(item.Action, "CreateDataType", StringComparison.OrdinalIgnoreCase))
                return true;
            if (string.Equals(item.Action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase))
                return true;
            return string.Equals(item.Action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase);
        }

        private static int GetActionCode(string actionName)
        {
            // A null name becomes empty and surrounding spaces are removed, so " importremote "
            // gives 3.
            string action = (actionName ?? "").Trim();
            if (string.Equals(action, "CreateDataType", StringComparison.OrdinalIgnoreCase))
                return 0;
            if (string.Equals(action, "CreateDataTypeField", StringComparison.OrdinalIgnoreCase))
                return 1;
            if (string.Equals(action, "CreateStructuredTag", StringComparison.OrdinalIgnoreCase))
                return 2;
            if (string.Equals(action, "ImportRemote", StringComparison.OrdinalIgnoreCase))
                return 3;
            // LinkExisting and ManualConsume share code 4.
            if (string.Equals(action, "LinkExisting", StringComparison.OrdinalIgnoreCase))
                return 4;
            if (string.Equals(action, "ManualConsume", StringComparison.OrdinalIgnoreCase))
                return 4;
            if (string.Equals(action, "SetConsumeSettings", StringComparison.OrdinalIgnoreCase))
                return 5;
            if (string.Equals(action, "UnlinkConsume", StringComparison.OrdinalIgnoreCase))
                return 6;
            // Any unrecognised or empty action, including null, gives 10.
            return 10;
        }
    }
}
