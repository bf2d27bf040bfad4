/*
 * Handles three interactions of the data exchange broker window: re-filtering the namespace tree,
 * opening the manual consume popup, and editing Consume runtime settings for selected rows. The
 * edit path seeds an EditorControls instance from a default row and builds a modal dialog entirely
 * in code. It hands that instance the dialog and its input controls, then wires the instance's
 * handlers to the combo box, the buttons and the dialog's Loaded event. When the modal loop ends,
 * the values held by that instance are copied to the out parameters, and the dialog result becomes
 * the return value.
 */
using FunctionLibrary;
using Kernel;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        private void OnNamespaceFilterTextChanged(
            object sender,
            TextChangedEventArgs e)
        {
            // Runs on every text change and always passes the same BrowseNodes collection, so the
            // tree is rebuilt from that source rather than from the nodes currently shown.
            PopulateNamespaceTree(BrowseNodes);
        }

        private void OnManualConsumeButtonClick(
            object sender,
            RoutedEventArgs e)
        {
            // Only fills an empty selection: a connection already chosen in the popup is kept, and
            // otherwise it takes the namespace connection, or null when that combo is missing.
            if (cbManualConsumeConnection != null && cbManualConsumeConnection.SelectedItem == null)
            {
                cbManualConsumeConnection.SelectedItem = cbNamespaceConnection?.SelectedItem;
            }
            // Makes the namespace input editable before the popup becomes visible.
            SetNamespaceReadOnly(false);
            if (brdManualConsumePopup != null)
            {
                brdManualConsumePopup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows a modal editor for the Consume settings of selectedCount rows, seeded from
        /// defaults, which may be null, and returns true only when the dialog closes with a true
        /// result. The out values are assigned from the editor state whether the user confirmed or
        /// cancelled, so callers should apply them only on a true return.
        /// </summary>
        private bool TryEditSelectedConsumeRows(int selectedCount, ActivityRow defaults, out bool isWritable, out int timeoutMs, out RemoteQualityBehavior qualityBehavior, out string fallbackValue)
        {
            EditorControls controls = new EditorControls();
            // A null defaults row leaves Write Enabled unchecked.
            controls.IsOverrideChecked = defaults?.IsWritable2() ?? false;
            // Clamped to at least 1: a null row falls back to the window's own GetRemoteTimeoutMs,
            // and a value of 0 or -5 becomes 1.
            controls.TimeoutMs2 = Math.Max(defaults?.GetRemoteTimeoutMs() ?? GetRemoteTimeoutMs(), 1);
            // Without a row the behavior starts at HoldLastValue.
            controls.Behavior = defaults != null ? defaults.GetQualityBehavior() : RemoteQualityBehavior.HoldLastValue;
            // Empty string when there is no row or the row yields null.
            controls.NamespacePath2 = defaults?.FallbackValue() ?? "";

            Window dialog = new Window
            {
                Owner = this,
                Title = GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsume", "Edit Selected")
            };
            // The width is fixed while the height follows the content, so the dialog grows when
            // the collapsed error line below becomes visible.
            dialog.Width = 420d;
            dialog.SizeToContent = SizeToContent.Height;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.ShowInTaskbar = false;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The dialog is kept on the controls instance, and later steps set its content and
            // show it through controls.Owner.
            controls.Owner = dialog;

            StackPanel root = new StackPanel
            {
                Margin = new Thickness(14d),
                MinWidth = 360d
            };

            root.Children.Add(new TextBlock
            {
                Text = selectedCount == 1
                    ? GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeSingleHint", "Edit Consume runtime settings for the selected row.")
                    : string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeMultiHintFormat", "Edit Consume runtime settings for {0} selected rows."), selectedCount),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0d, 0d, 0d, 12d)
            });

            controls.OverrideCheckBox = new CheckBox
            {
                Content = GetLocalizedText("DataExchangeBroker_GridWriteEnabled", "Write Enabled"),
                IsChecked = controls.IsOverrideChecked,
                Margin = new Thickness(0d, 0d, 0d, 10d)
            };
            root.Children.Add(controls.OverrideCheckBox);

            Grid timeoutGrid = new Grid { Margin = new Thickness(0d, 0d, 0d, 8d) };
            timeoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            timeoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            Label timeoutLabel = new Label
            {
                Content = GetLocalizedText("DataExchangeBroker_GridTimeoutMs", "Timeout (ms)"),
                Padding = new Thickness(0d),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            Grid.SetColumn(timeoutLabel, 0);
            controls.TimeoutTextBox = new TextBox
            {
                Text = controls.TimeoutMs2.ToString(CultureInfo.InvariantCulture),
                MinWidth = 120d,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Grid.SetColumn(controls.TimeoutTextBox, 1);
            timeoutGrid.Children.Add(timeoutLabel);
            timeoutGrid.Children.Add(controls.TimeoutTextBox);
            root.Children.Add(timeoutGrid);

            Grid behaviorGrid = new Grid { Margin = new Thickness(0d, 0d, 0d, 8d) };
            behaviorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            behaviorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            Label behaviorLabel = new Label
            {
                Content = GetLocalizedText("DataExchangeBroker_GridQualityBehavior", "Quality Behavior"),
                Padding = new Thickness(0d),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            Grid.SetColumn(behaviorLabel, 0);
            ComboBox behaviorComboBox = new ComboBox();
            // FindResource throws if the style key cannot be found in the resource lookup chain.
            behaviorComboBox.Style = (Style)FindResource("DataExchangeBrokerComboBoxStyle");
            // Lists every RemoteQualityBehavior value in declaration order.
            behaviorComboBox.ItemsSource = Enum.GetValues(typeof(RemoteQualityBehavior)).Cast<RemoteQualityBehavior>().ToList();
            behaviorComboBox.SelectedItem = controls.Behavior;
            behaviorComboBox.MinWidth = 180d;
            behaviorComboBox.HorizontalAlignment = HorizontalAlignment.Left;
            behaviorComboBox.VerticalAlignment = VerticalAlignment.Center;
            behaviorComboBox.VerticalContentAlignment = VerticalAlignment.Center;
            controls.BehaviorComboBox = behaviorComboBox;
            Grid.SetColumn(controls.BehaviorComboBox, 1);
            behaviorGrid.Children.Add(behaviorLabel);
            behaviorGrid.Children.Add(controls.BehaviorComboBox);
            // Subscribed after SelectedItem is set, so the initial selection does not raise this
            // handler.
            controls.BehaviorComboBox.SelectionChanged += controls.OnBehaviorSelectionChanged;
            root.Children.Add(behaviorGrid);

            Grid fallbackGrid = new Grid { Margin = new Thickness(0d, 0d, 0d, 8d) };
            fallbackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            fallbackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            controls.OverrideLabel = new Label
            {
                Content = GetLocalizedText("DataExchangeBroker_NamespaceManualFallbackValue", "Fallback"),
                Padding = new Thickness(0d),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            Grid.SetColumn(controls.OverrideLabel, 0);
            controls.NamespaceTextBox = new TextBox
            {
                Text = controls.NamespacePath2,
                MinWidth = 180d,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Grid.SetColumn(controls.NamespaceTextBox, 1);
            fallbackGrid.Children.Add(controls.OverrideLabel);
            fallbackGrid.Children.Add(controls.NamespaceTextBox);
            root.Children.Add(fallbackGrid);

            // Called once the checkbox, the combo box, the fallback label and the fallback textbox
            // are all assigned; the error text block is not assigned yet at this point.
            controls.UpdateEnabledState();

            // Starts collapsed, so it takes no space in the layout until made visible.
            controls.TimeoutErrorText = new TextBlock
            {
                Foreground = Brushes.Firebrick,
                TextWrapping = TextWrapping.Wrap,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(0d, 0d, 0d, 8d)
            };
            root.Children.Add(controls.TimeoutErrorText);

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0d, 8d, 0d, 0d)
            };
            // IsDefault lets Enter trigger this button's Click.
            Button okButton = new Button
            {
                Content = "OK",
                MinWidth = 76d,
                IsDefault = true,
                Margin = new Thickness(0d, 0d, 8d, 0d)
            };
            // IsCancel makes Esc or a click close the modal dialog with a false result.
            Button cancelButton = new Button
            {
                Content = GetLocalizedText("Cancel", "Cancel"),
                MinWidth = 76d,
                IsCancel = true
            };
            // The OK result comes from this handler on controls, since the button itself sets no
            // dialog result.
            okButton.Click += controls.OnOkClicked;
            cancelButton.Click += controls.OnCancelClicked;
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            root.Children.Add(buttons);

            controls.Owner.Content = root;
            // Attached before ShowDialog, so the handler runs once the dialog has loaded.
            controls.Owner.Loaded += controls.OnTimeoutBoxGotFocus;

            // Blocks until the dialog closes; the reads below see the final editor state.
            bool? result = controls.Owner.ShowDialog();
            isWritable = controls.IsOverrideChecked;
            timeoutMs = controls.TimeoutMs2;
            qualityBehavior = controls.Behavior;
            fallbackValue = controls.NamespacePath2;
            // A null result, as when the window closes without a dialog result, counts as false.
            return result.GetValueOrDefault();
        }
    }
}
