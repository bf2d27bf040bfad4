/*
 * Supplies the broker dialog's helpers: it derives a default application name, fills the activity
 * filter combo boxes, and handles the activity panel buttons. Settings edits are debounced through
 * StatusTimer. Text changes, selection changes and the polling and broker-enabled clicks restart
 * the timer. Losing focus or a refresh request stops a pending timer and calls LoadIsaFields at
 * once. The isLoadingSettings, isLoading and isBusy2 flags suppress both paths. HookTextBoxEvents
 * and UnhookTextBoxEvents must cover the same boxes so that no handler is left attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.ProjectInfo;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        // ── Private helpers ────────────────────────────────────────────────────

        private static string GetApplicationNameSetting()
        {
            // A saved name that is null, empty or only whitespace counts as unset and falls
            // through to the derived default; otherwise it is returned trimmed.
            var settingsValue = ProjectSettingsHandler.DataExchangeApplicationName ?? "";
            if (!string.IsNullOrWhiteSpace(settingsValue))
                return settingsValue.Trim();

            return GetDefaultApplicationName();
        }

        /// <summary>
        /// Derives a name from the project name, or else the project file path. Only letters and
        /// digits are kept and "App" is appended. For example, "My Project-2" becomes
        /// "MyProject2App", "DemoApp" stays as it is, and "--" becomes "SmartViewApp".
        /// </summary>
        private static string GetDefaultApplicationName()
        {
            var infoName    = ProjectInfo.Info?.ProjectName;
            var projectName = !string.IsNullOrWhiteSpace(infoName)
                ? infoName
                : Kernel.Helpers.Paths.ProjectFile;
            var baseName = string.IsNullOrWhiteSpace(projectName)
                ? "SmartView"
                : projectName.Trim();
            // Dropping every non-alphanumeric character also strips separators and dots when the
            // project file path is the source.
            var safeName = new string(baseName.Where(char.IsLetterOrDigit).ToArray());
            if (string.IsNullOrWhiteSpace(safeName))
                safeName = "SmartView";
            // The suffix test ignores case, so "demoapp" is kept as it is rather than becoming
            // "demoappApp".
            return safeName.EndsWith("App", StringComparison.OrdinalIgnoreCase)
                ? safeName
                : safeName + "App";
        }

        private static void BindFilterOptions(ComboBox? combo, IEnumerable<FilterOption> options)
        {
            if (combo is null)
                return;

            // Items show FilterOption.Label, while SelectedValue yields FilterOption.Value.
            combo.DisplayMemberPath = nameof(FilterOption.Label);
            combo.SelectedValuePath = nameof(FilterOption.Value);
            // ToList enumerates the options once, so a lazy sequence is not re-run by the combo
            // box.
            combo.ItemsSource       = options.ToList();
            combo.SelectedIndex     = 0;
        }

        /// <summary>
        /// Rebuilds the connection filter from the union of configured connections, the given or
        /// current status rows, and the logged activity entries. It then reselects the previous
        /// choice if it still exists, or "All connections" if not.
        /// </summary>
        private void RefreshConnectionFilter(IEnumerable<ConnectionStatusRow>? rowsOverride = null)
        {
            var snapshot = rowsOverride ?? ActivityRecords;
            if (cbActivityConnectionFilter is null)
                return;

            var selected = GetSelectedConnectionName(cbActivityConnectionFilter);
            // The case-insensitive sorted set removes duplicates such as "PLC1" and "plc1",
            // keeping the spelling added first, so configured connections win. It also orders the
            // list alphabetically.
            var names    = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var connection in Connections2 ?? Enumerable.Empty<DataExchangeConnection>())
            {
                if (!string.IsNullOrWhiteSpace(connection?.Name))
                    names.Add(connection.Name);
            }

            foreach (var row in snapshot)
            {
                if (!string.IsNullOrWhiteSpace(row?.ConnectionName))
                    names.Add(row.ConnectionName);
            }

            foreach (var activity in activityEntries)
            {
                if (!string.IsNullOrWhiteSpace(activity?.ConnectionName))
                    names.Add(activity.ConnectionName);
            }

            // "__All__" is always the first option, which lets the reset handler and the fallback
            // below pick it by position.
            var options = new List<FilterOption>
            {
                new("__All__", GetLocalizedText("DataExchangeBroker_StatusActivityAllConnections", "All connections"))
            };
            options.AddRange(names.Select(name => new FilterOption(name, name)));

            cbActivityConnectionFilter.ItemsSource = options;
            // If the previously selected name has disappeared, options[0] ("All connections") is
            // selected instead.
            var match = options.FirstOrDefault(option =>
                string.Equals(option.Value, selected, StringComparison.OrdinalIgnoreCase)) ?? options[0];
            cbActivityConnectionFilter.SelectedItem = match;
        }

        private static string GetSelectedConnectionName(ComboBox? combo)
        {
            // Returns "__All__" when nothing is selected or the selection is not a FilterOption.
            return (combo?.SelectedItem as FilterOption)?.Value ?? "__All__";
        }

        private void OnRefreshTimerTick(object? sender, EventArgs e)
        {
            RefreshActivityEmptyState();
        }

        private void OnToggleActivityLiveClick(object sender, RoutedEventArgs e)
        {
            // The button caption and the empty-state view are refreshed after the flag flips, so
            // both show the new mode.
            isActivityLive = !isActivityLive;
            UpdateActivityLiveButton();
            RefreshActivityEmptyState();
        }

        private void OnClearActivityClick(object sender, RoutedEventArgs e)
        {
            activityEntries.Clear();
            RefreshActivityEmptyState();
        }

        private void OnResetFiltersClick(object sender, RoutedEventArgs e)
        {
            // Each filter is cleared or set to its first entry. For the connection filter, that
            // entry is "All connections".
            if (txtActivitySearch is not null)
                txtActivitySearch.Text = "";
            if (cbActivityConnectionFilter is not null)
                cbActivityConnectionFilter.SelectedIndex = 0;
            if (cbActivityTypeFilter is not null)
                cbActivityTypeFilter.SelectedIndex = 0;
            if (cbActivityLevelFilter is not null)
                cbActivityLevelFilter.SelectedIndex = 0;

            RefreshActivityEmptyState();
        }

        private void OnPollingModeClick(object sender, RoutedEventArgs e)
        {
            UpdatePollingControls();
            UpdateTimerState();
        }

        private void OnBrokerEnabledClick(object sender, RoutedEventArgs e)
        {
            // Only an empty name box is filled with the default, so a name the user typed is kept.
            if (ckBrokerEnabled?.IsChecked == true)
                LoadApplicationName();

            UpdateApplicationNameEnabled();
            UpdateTimerState();
        }

        private void UpdateApplicationNameEnabled()
        {
            // An unset checkbox (null) or a missing checkbox counts as disabled.
            var enabled = ckBrokerEnabled?.IsChecked ?? false;

            if (txtApplicationName is not null) txtApplicationName.IsEnabled = enabled;
            if (lblApplicationName is not null) lblApplicationName.IsEnabled = enabled;
        }

        private void LoadApplicationName()
        {
            if (txtApplicationName is null)
                return;

            if (string.IsNullOrWhiteSpace(txtApplicationName.Text))
                txtApplicationName.Text = GetDefaultApplicationName();
        }

        private void HookTextBoxEvents()
        {
            HookTextBox(txtApplicationName);
            HookTextBox(txtDefaultRemoteTimeoutMs);
            HookTextBox(txtMaxAdaptivePollIntervalMs);
            HookTextBox(txtPollIntervalMs);
            HookTextBox(txtWritePollIntervalMs);
            HookTextBox(txtMaxWriteBatchSize);
            HookTextBox(txtMaxPendingWritesPerSession);
        }

        private void UnhookTextBoxEvents()
        {
            UnhookTextBox(txtApplicationName);
            UnhookTextBox(txtDefaultRemoteTimeoutMs);
            UnhookTextBox(txtMaxAdaptivePollIntervalMs);
            UnhookTextBox(txtPollIntervalMs);
            UnhookTextBox(txtWritePollIntervalMs);
            UnhookTextBox(txtMaxWriteBatchSize);
            UnhookTextBox(txtMaxPendingWritesPerSession);
        }

        private void HookTextBox(TextBox? textBox)
        {
            if (textBox is null)
                return;

            // Edits restart the debounce timer, and leaving the box applies a pending change
            // immediately.
            textBox.TextChanged += OnSettingsTextChanged;
            textBox.LostFocus   += OnTextBoxLostFocus;
        }

        private void UnhookTextBox(TextBox? textBox)
        {
            if (textBox is null)
                return;

            textBox.TextChanged -= OnSettingsTextChanged;
            textBox.LostFocus   -= OnTextBoxLostFocus;
        }

        private void OnSettingsTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateTimerState();
        }

        private void OnSelectionChanged2(object sender, SelectionChangedEventArgs e)
        {
            UpdateTimerState();
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ApplyTimerState();
        }

        private void OnRefreshRequested(object? sender, EventArgs e)
        {
            ApplyTimerState();
        }

        private void UpdateTimerState()
        {
            // Programmatic loads and busy periods must not schedule a reload.
            if (isLoadingSettings || isLoading || isBusy2)
                return;

            // Stopping and then starting restarts the full interval. Each keystroke therefore
            // pushes the firing back, and the timer fires only after input pauses.
            StatusTimer.Stop();
            StatusTimer.Start();
        }

        private void ApplyTimerState()
        {
            // This acts only when a debounce is pending (the timer is enabled). It stops the timer
            // and reloads at once, so the same change is not processed again when the timer would
            // have fired.
            if (!StatusTimer.IsEnabled || isLoadingSettings || isLoading || isBusy2)
                return;

            StatusTimer.Stop();
            LoadIsaFields();
        }
    }
}
