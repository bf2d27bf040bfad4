/*
 * Runs dialog style smoke cases from button clicks. Each case's factory builds a window, which is
 * shown, awaited and measured, and the results are copied onto the case as sizes, flags, notes and
 * a Passed or Failed status. Run All hands Cases to RunSmokeCasesAsync, while Run Selected keeps
 * its dialog open afterwards. Errors at each step are recorded on the case instead of being
 * thrown.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        private async void RunAll_Click(object sender, RoutedEventArgs e) {
            await RunSmokeCasesAsync(Cases);
        }

        /// <summary>
        /// A null SelectedCase makes this a no-op through the check below.
        /// </summary>
        private async void RunSelected_Click(object sender, RoutedEventArgs e) {
            await RunSmokeCaseAsync(SelectedCase, true);
        }

        private async Task RunSmokeCaseAsync(DialogStyleSmokeCase smokeCase, bool keepOpen) {
            if (smokeCase == null) {
                return;
            }

            if (smokeCase.Factory == null) {
                smokeCase.Status = "Skipped";
                // Notes already on the case are kept, and only blank notes get the default text.
                smokeCase.Notes = string.IsNullOrWhiteSpace(smokeCase.Notes) ? "Factory unavailable." : smokeCase.Notes;
                return;
            }

            smokeCase.Status = "Running";
            smokeCase.Notes = "Opening dialog...";

            Window dialog = null;

            // A throwing factory marks the case Failed instead of letting the exception escape the
            // async void click handler.
            try {
                dialog = smokeCase.Factory.Invoke();
            }
            catch (Exception ex) {
                smokeCase.Status = "Failed";
                smokeCase.Notes = "Factory failed: " + GetInnermostMessage(ex);
                return;
            }

            // A null dialog counts as Skipped rather than Failed.
            if (dialog == null) {
                smokeCase.Status = "Skipped";
                smokeCase.Notes = "Factory returned null.";
                return;
            }

            ConfigureOwner(dialog);

            try {
                dialog.Show();

                await ShowDialogAsync(dialog);

                var measurements = MeasureDialog(dialog);

                smokeCase.LastWidth = measurements.WindowWidth;
                smokeCase.LastHeight = measurements.WindowHeight;
                smokeCase.Occupancy = measurements.Occupancy;
                smokeCase.HasOverflow = measurements.HasOverflow;
                smokeCase.HasClipping = measurements.HasClipping;
                smokeCase.VisibleElements = measurements.VisibleElements;
                smokeCase.Notes = measurements.Note;
                smokeCase.Status = measurements.Passed ? "Passed" : "Failed";

                if (!keepOpen) {
                    dialog.Close();
                }
                else {
                    // CloseDialogWindow runs before hostWindow is replaced, and only after that
                    // call does the field hold this dialog.
                    CloseDialogWindow();
                    hostWindow = dialog;
                }
            }
            catch (Exception ex) {
                smokeCase.Status = "Failed";
                smokeCase.Notes = "Open/measure failed: " + GetInnermostMessage(ex);

                // An error while closing is swallowed, so the Failed status and notes set above
                // stay as they are.
                try {
                    dialog?.Close();
                }
                catch {
                }
            }
        }
    }
}
