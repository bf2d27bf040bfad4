/*
 * Loads the redundancy target's address, project path and logger path on a worker task and shows
 * them in the redundancy tab. Disabled controls skip the load entirely, and missing clients hide
 * the section and reset both statuses.
 */
using Kernel.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Suite.Dialogs
{
	public partial class RemoteToolsDialog : Window, IDisposable
	{
		private async Task RefreshRedundancyInfoAsync(CancellationToken token)
		{
			RedundancyInfoLoader loader = new RedundancyInfoLoader();
			loader.cancelToken = token;
			loader.owner = this;

			if (!controlsEnabled)
			{
				return;
			}

			if (remoteToolsClient == null || masterListenerClient == null)
			{
				SetRedundancyInfoVisible(false);
				TargetRedundancyStatus = RedundancyHelper.StatusOfServer.Disconnected;
				currentRedundancyStatus = RedundancyHelper.StatusOfRedundancy.None;
				return;
			}

			(string TargetIP, string TargetProjectPath, string LogTargetPath) tuple = await Task.Run(loader.GetRedundancyInfo, loader.cancelToken);

			// The tab can change during the awaited load, so results for a deselected tab are
			// dropped rather than written.
			if (!IsTabSelected(tiRedundancy, loader.cancelToken))
			{
				return;
			}

			tbRedundancyTargetPort.Text = tuple.TargetIP;
			tbRedundancyTargetProjectPath.Text = tuple.TargetProjectPath;
			tbRedundancyTargetLoggerPath.Text = tuple.LogTargetPath;
		}
	}

}
