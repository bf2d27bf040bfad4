/*
 * Runs a live test of every enabled Data Exchange connection when the test-all button is clicked.
 * The handler commits pending grid edits, filters Connections with IsConnectionEnabled, marks
 * those rows as testing and runs TestConnections on a thread-pool task so the window stays
 * responsive. Back on the UI thread it applies each result to its connection, rebuilds the
 * validation rows from all results, and reports a coloured summary plus a message box whose icon
 * depends on whether any test failed.
 */
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {

        #region Private members
        private async void TestAllConnectionsButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns early while isBusy is set, so this click starts no further test.
            if (isBusy)
                return;

            // A failed commit stops the run, so connections are never tested with half-edited
            // values.
            if (!CommitConnectionsEdit())
                return;

            // ToList takes a snapshot, so the background task and the later steps all work on the
            // same fixed list of connections.
            var visibleConnections = Connections.
                Where(entity => IsConnectionEnabled(entity)).
                ToList();

            // With nothing enabled, the user gets an informational box and no testing state or
            // button change is applied.
            if (visibleConnections.Count == 0)
            {
                CustomMessageBox.Show(
                    this,
                    GetLocalizedText(
                        "DataExchangeBroker_TestAllNoEnabledConnections",
                        "There are no enabled connections to test."),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            SetConnectionsTestingState(visibleConnections);
            SetTestButtonsEnabled(true);

            // The finally passes false to SetTestButtonsEnabled even when a test or the result
            // handling throws, undoing the true set just above.
            try
            {
                var results = await Task.Run(
                    () => TestConnections(visibleConnections));

                foreach (var (connection, testResult) in results)
                    ApplyTestResult(connection, testResult);

                // Example: 5 results with 2 not Succeeded gives failureCount 2, a Firebrick
                // summary and a Warning icon.
                var failureCount = results.Count(result => !result.TestResult.Succeeded);

                ReplaceValidationRows(
                    results.SelectMany(result => CreateValidationRows(result.Connection, result.TestResult)));

                // The invariant culture makes the counts render the same whatever the user's
                // locale settings are.
                var summaryText = failureCount == 0
                    ? string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText(
                            "DataExchangeBroker_TestAllSummarySuccessFormat",
                            "Live connection test succeeded for {0} connection(s)."),
                        results.Count)
                    : string.Format(
                        CultureInfo.InvariantCulture,
                        GetLocalizedText(
                            "DataExchangeBroker_TestAllSummaryIssuesFormat",
                            "Live connection test finished for {0} connection(s). Failures: {1}."),
                        results.Count,
                        failureCount);
                SetValidationMessage(
                    summaryText,
                    failureCount == 0
                        ? Brushes.SeaGreen
                        : Brushes.Firebrick);

                var messageText = failureCount == 0
                    ? $"All {results.Count} Data Exchange connection tests succeeded."
                    : $"Tested {results.Count} connection(s). {failureCount} failed. Review the grid on the right for details.";

                CustomMessageBox.Show(
                    this,
                    messageText,
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    failureCount == 0
                        ? MessageBoxImage.Information
                        : MessageBoxImage.Warning);
            }
            finally
            {
                SetTestButtonsEnabled(false);
            }
        }

        #endregion
    }
}
