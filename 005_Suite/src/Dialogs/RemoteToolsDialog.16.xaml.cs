/*
 * Starts the data load for a selected dialog tab by running one of three async routines with the
 * token of the given cancellation source. Any exception is swallowed, the source is always
 * disposed, and the shared selectionCancellation field is cleared only while it still holds that
 * source.
 */
using System;
using System.Threading;
using System.Windows;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window
    {
        #region init

        private async System.Threading.Tasks.Task InitializeOldTabsData(object selectedTab, CancellationTokenSource cts)
        {
            try
            {
                var token = cts.Token;

                if (!IsTabSelected(selectedTab, token))
                {
                    return;
                }

                // Tabs other than these three fall through with no load.
                if (selectedTab == tiLicense)
                {
                    await RunLicenseCheckAsync(token);
                }
                else if (selectedTab == tiProject)
                {
                    await StartAsync(token);
                }
                else if (selectedTab == tiRedundancy)
                {
                    await StartMonitoringAsync(token);
                }
            }
            catch (OperationCanceledException)
            { }
            catch (Exception)
            { }
            finally
            {
                // A newer selection may have replaced the field meanwhile, and this check keeps
                // that newer source in place.
                if (selectionCancellation == cts)
                {
                    selectionCancellation = null;
                }
                cts.Dispose();
            }
        }

        #endregion
    }
}
