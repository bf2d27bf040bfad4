/*
 * Keeps one summary string per dialog section and shows the active section's string in a summary
 * text block. StoreSummaryForMode saves into its mode's slot and calls RefreshSummary, which reads
 * the active section itself, so storing for another section changes only the saved text. A click
 * handler opens the review tab.
 */
using System;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private void StoreSummaryForMode(MessageSeverity mode, string value)
        {
            // Null becomes empty, so the summary never shows null.
            value = value ?? "";

            // A mode with no case stores nothing but still refreshes.
            switch (mode)
            {
                case MessageSeverity.Local:
                    LocalSummary = value;

                    break;

                case MessageSeverity.Error:
                    ErrorText = value;

                    break;

                case MessageSeverity.Connection:
                    SelectedConnectionName = value;

                    break;

                case MessageSeverity.Export:
                    ExportSummary = value;

                    break;
            }

            RefreshSummary();
        }

        private void RefreshSummary()
        {
            if (txtNamespaceSummary is null)
            {
                return;
            }

            MessageSeverity mode = GetActiveSection();

            string text;

            switch (mode)
            {
                case MessageSeverity.Error:
                    text = ErrorText;

                    break;

                case MessageSeverity.Connection:
                    text = SelectedConnectionName;

                    break;

                case MessageSeverity.Export:
                    text = ExportSummary;

                    break;

                // Any other section, Local included, shows the local summary.
                default:
                    text = LocalSummary;

                    break;
            }

            if (mode == MessageSeverity.Local
                && IsNamespaceWarningVisible)
            {
                string warning = GetLocalizedText
                (
                 "DataExchangeBroker_NamespacePublishTargetWarning",
                 "The local gRPC broker is disabled and no enabled Publish Target connection is configured. Tags in Publish mode will not be published until at least one destination is available."
                );

                // Example: with local summary "3 tags", the block shows the warning, a line break,
                // then "3 tags"; blank text shows only the warning.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    text = warning + System.Environment.NewLine + text;
                }

                else
                {
                    text = warning;
                }

                // The warning colour applies only while the warning shows; otherwise the saved
                // default returns, or the current colour stays if none is saved.
                txtNamespaceSummary.Foreground = BrushUnselected;
            }

            else if (DefaultForeground is not null)
            {
                txtNamespaceSummary.Foreground = DefaultForeground;
            }

            txtNamespaceSummary.Text = text;
        }

        private void ShowReviewSection(object sender, RoutedEventArgs e)
        {
            // If either control is missing, the click does nothing.
            if (tabNamespaceSections is null || tabNamespaceReviewSection is null)
            {
                return;
            }

            tabNamespaceSections.SelectedItem = tabNamespaceReviewSection;
        }
    }
}
