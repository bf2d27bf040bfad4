/*
 * Tests the connection selected in the dialog's connections grid. It first checks that no other
 * operation is running and commits any pending grid edits. It then marks that one connection as
 * testing, runs the holder's test on a thread-pool task, and reports the result as connection
 * state, validation rows, a coloured summary and a message box. Private enums declare the dialog's
 * save/cancel, create and exchange actions.
 */
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using Kernel.Tag;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Suite.Properties;
using WPFHelpers.Dialogs;
using Forms = System.Windows.Forms;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private enum DialogAction
        {
            Save = 0,
            Cancel = 2
        }

        private enum CreateMode
        {
            New
        }

        private enum ExchangeAction
        {
            Publish,
            Consume,
            Advanced
        }

        private async void TestSelectedConnection()
        {
            // Returns without any feedback while another operation holds isBusy.
            if (isBusy)
                return;

            // If pending edits in the connections grid cannot be committed, the test stops before
            // any connection is marked as testing.
            if (!CommitConnectionsEdit())
                return;

            var holder = new ConnectionHolder();
            holder.Connection2 = dgConnections.SelectedItem as DataExchangeConnection;
            if (holder.Connection2 == null)
            {
                CustomMessageBox.Show(this, "Select a connection to test.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            SetConnectionsTestingState(new[] { holder.Connection2 });
            SetTestButtonsEnabled(true);
            try
            {
                // Task.Run moves the test off the UI thread. After the await, WPF resumes on the
                // dispatcher, so the UI updates below run on the UI thread.
                DataExchangeConnectionTestResult result = await Task.Run<DataExchangeConnectionTestResult>(holder.RunTest);
                ApplyTestResult(holder.Connection2, result);
                ReplaceValidationRows(CreateResultRows(holder.Connection2, result));
                // The count is fixed at 1 because only the selected connection is tested; the
                // summary is green on success and red on failure.
                SetValidationMessage(
                    result.Success
                        ? GetLocalizedText("DataExchangeBroker_TestConnectionSummarySuccess", "Live connection test succeeded for 1 connection.")
                        : GetLocalizedText("DataExchangeBroker_TestConnectionSummaryError", "Live connection test failed for 1 connection."),
                    result.Success ? Brushes.SeaGreen : Brushes.Firebrick);
                CustomMessageBox.Show(this, result.Message, "Data Exchange Broker", MessageBoxButton.OK,
                    result.Success ? MessageBoxImage.Information : MessageBoxImage.Warning);
            }
            finally
            {
                // Runs even when the test or the result display throws, so the call with true
                // above is always matched by this call with false.
                SetTestButtonsEnabled(false);
            }
        }
    }
}
