/*
 * Rebuilds the connection status rows from broker entries on a worker thread, then refills
 * ActivityRecords and refreshes the dependent controls. The isAdaptiveActive flag lets only one
 * refresh run at a time. The refresh handler includes remote endpoints, while the stop handler
 * does not.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Suite.Dialogs
{
	/// <summary>
	/// Lógica de interacción para DataExchangeBrokerDlg.xaml
	/// </summary>
	public partial class DataExchangeBrokerDlg : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		private async Task RefreshConnectionsAsync(bool includeRemoteEndpoints)
		{
			UpdateRuntimeIndicator();
			// A call made while another refresh runs returns at once and is not queued.
			if (isAdaptiveActive)
			{
				return;
			}
			isAdaptiveActive = true;
			try
			{
				PlanItemsBuilder builder = new PlanItemsBuilder();
				// The selection is captured before ActivityRecords is cleared so that SelectEntry
				// can restore it by target and role.
				string selectedTarget = (dgStatus.SelectedItem as ConnectionStatusRow)?.Target;
				string selectedRole = (dgStatus.SelectedItem as ConnectionStatusRow)?.Role;
				builder.PlanSources = BuildBrokerEntries(includeRemoteEndpoints);
				// Only BuildPlanItems runs off the UI thread.
				List<ConnectionStatusRow> rows = await Task.Run(new Func<List<ConnectionStatusRow>>(builder.BuildPlanItems));
				PopulateConnectionFields(rows);
				ActivityRecords.Clear();
				foreach (ConnectionStatusRow row in rows)
				{
					ActivityRecords.Add(row);
				}
				SelectEntry(selectedTarget, selectedRole);
				RefreshConnectionFilter(rows);
				ApplyConnections(rows);
				txtStatusSummary.Text = BuildStatusMessage(rows, builder.PlanSources.Count);
				RefreshStatusDisplay();
				UpdateFriendlyHint();
				RefreshConnectionStatuses();
				UpdateStatusRow();
				UpdateRuntimeIndicator();
			}
			finally
			{
				// Clearing the flag here keeps a thrown exception from blocking every later
				// refresh.
				isAdaptiveActive = false;
				UpdateRuntimeIndicator();
			}
		}
		private async void RefreshClick(object sender, EventArgs e)
		{
			await RefreshConnectionsAsync(true);
		}
		private async void StopExchange_Click(object sender, RoutedEventArgs e)
		{
			// Passing false leaves remote endpoints out of the rebuilt list.
			await RefreshConnectionsAsync(false);
		}
	}
}
