/*
 * Runs dialog smoke cases from button handlers: refresh runs the selected case and every case
 * after it, one at a time, while next-case moves the selection forward and runs that case alone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Diagnostics;

public partial class DialogStyleSmokeWindow : Window
{
    private async void OnRefresh(object sender, RoutedEventArgs e)
    {
        int startIndex = SelectedCase == null ? 0 : Cases.IndexOf(SelectedCase);
        // IndexOf gives -1 when the selection is not in Cases, so the run falls back to the whole
        // list.
        if (startIndex < 0)
        {
            startIndex = 0;
        }

        await this.RunSmokeCasesAsync(Cases.Skip(startIndex));
    }

    private async void OnNextCase(object sender, RoutedEventArgs e)
    {
        if (Cases.Count == 0)
        {
            return;
        }

        int currentIndex = SelectedCase == null ? -1 : Cases.IndexOf(SelectedCase);
        // With no selection this picks index 0; on the last case it stays there and reruns it.
        int nextIndex = Math.Min(currentIndex + 1, Cases.Count - 1);

        SelectedCase = Cases[nextIndex];
        CasesList.SelectedItem = SelectedCase;

        await RunSmokeCaseAsync(SelectedCase, false);
    }

    private async void OnOpenDialog(object sender, RoutedEventArgs e)
    {
        await RunSmokeCaseAsync(SelectedCase, false);
    }

    private async System.Threading.Tasks.Task RunSmokeCasesAsync(System.Collections.Generic.IEnumerable<DialogStyleSmokeCase> targetCases)
    {
        foreach (DialogStyleSmokeCase smokeCase in targetCases)
        {
            await RunSmokeCaseAsync(smokeCase, false);
        }
    }
}
