/*
 * Shows a modal dialog, built entirely in code, that edits the publish rule for one or more
 * selected rows: whether to publish on change, the interval in milliseconds and the remote access
 * level. ShowPublishRuleDialog copies the initial values into a DialogState object, builds the
 * controls and keeps references to the interactive ones on that state, and wires the buttons and
 * the window's Loaded event to handlers on the state. After ShowDialog returns, the out values are
 * read back from the state only when the dialog result is true; otherwise the method returns
 * false.
 */
using ServiceCommonTypes.DataExchange;
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private bool ShowPublishRuleDialog(int selectedCount, bool initialPublishOnChange, int initialIntervalMs,
            PublishAccess initialAccess, out bool publishOnChange, out int intervalMs, out PublishAccess access)
        {
            // The state object carries the current values and the controls the handlers work on,
            // so the layout code below only has to build and place elements.
            DialogState state = new DialogState();
            state.IsRuleEnabled = initialPublishOnChange;
            // Raises the interval to at least 100 ms: an initial 50 becomes 100, while 250 stays
            // 250.
            state.IntervalMs = Math.Max(initialIntervalMs, 100);
            state.Access3 = initialAccess;

            // Out parameters must be assigned before any return, so they are set here to the
            // starting values; a cancelled dialog returns these, including the clamped interval.
            publishOnChange = state.IsRuleEnabled;
            intervalMs = state.IntervalMs;
            access = state.Access3;

            // FindResource throws if a style key is not found in the resource lookup from this
            // window, so each key used below must exist there.
            state.IntervalTextBox = new TextBox
            {
                Text = state.IntervalMs.ToString(CultureInfo.InvariantCulture),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0),
                Style = (Style)FindResource("OpDlgTextBoxStyle")
            };

            // SelectedValuePath makes the box select the option whose Access equals state.Access3;
            // a value matching neither ReadOnly nor ReadWrite leaves nothing selected.
            state.AccessComboBox = new ComboBox
            {
                Style = (Style)FindResource("DataExchangeBrokerComboBoxStyle"),
                ItemsSource = new[] {
                    new AccessOption(PublishAccess.ReadOnly),
                    new AccessOption(PublishAccess.ReadWrite)
                },
                DisplayMemberPath = "DisplayName",
                SelectedValuePath = "Access",
                SelectedValue = state.Access3,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0)
            };

            state.PublishOnChangeCheckBox = new CheckBox
            {
                Content = GetLocalizedText("DataExchangeBroker_GridPublishOnChange", "Publish on Change"),
                IsChecked = state.IsRuleEnabled,
                Margin = new Thickness(0, 0, 0, 10.0)
            };

            // Exactly one row gets the single-row hint; any other count, zero included, uses the
            // format, so 3 gives "Set the publish rule for 3 selected rows." with the fallback
            // text.
            TextBlock infoTextBlock = new TextBlock
            {
                Text = selectedCount == 1
                    ? GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleSingleHint", "Edit the publish rule for the selected row.")
                    : string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleMultiHintFormat", "Set the publish rule for {0} selected rows."), selectedCount),
                TextWrapping = TextWrapping.Wrap
            };

            // Starts collapsed, so it takes no space until it is made visible.
            state.IntervalErrorText = new TextBlock
            {
                Foreground = (Brush)FindResource("OpDlgDangerBrush"),
                TextWrapping = TextWrapping.Wrap,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(0, 10.0, 0, 0)
            };

            Grid contentGrid = new Grid
            {
                Margin = new Thickness(8.0),
                MinWidth = 370d
            };

            // Rows alternate content and fixed 8-pixel gaps: row 0 holds the info card, row 2 the
            // settings card and row 4 the buttons, with rows 1 and 3 as spacers.
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(8) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(8) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            Border infoCard = new Border
            {
                Style = (Style)FindResource("OpDlgHeaderCardStyle"),
                Padding = new Thickness(12.0, 10.0, 12.0, 10.0),
                Child = infoTextBlock
            };
            Grid.SetRow(infoCard, 0);
            contentGrid.Children.Add(infoCard);

            // Stacks the checkbox, the interval row, the access row and the error text in that
            // order inside the settings card.
            StackPanel panel = new StackPanel();
            panel.Children.Add(state.PublishOnChangeCheckBox);

            Label cycleTimeLabel = new Label
            {
                Content = GetLocalizedText("DataExchangeBroker_GridIntervalMs", "Interval (ms)"),
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 12.0, 0),
                Style = (Style)FindResource("OpDlgLabelStyle")
            };

            Grid cycleTimeGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10.0)
            };

            // A fixed 120-pixel label column, shared with the access row below, keeps the two
            // inputs aligned; the star column gives each input the remaining width.
            cycleTimeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120) });
            cycleTimeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(cycleTimeLabel, 0);
            Grid.SetColumn(state.IntervalTextBox, 1);
            cycleTimeGrid.Children.Add(cycleTimeLabel);
            cycleTimeGrid.Children.Add(state.IntervalTextBox);
            panel.Children.Add(cycleTimeGrid);

            Label accessLabel = new Label
            {
                Content = GetLocalizedText("DataExchangeBroker_GridRemoteAccess", "Remote Access"),
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 12.0, 0),
                Style = (Style)FindResource("OpDlgLabelStyle")
            };

            Grid accessGrid = new Grid();

            accessGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120) });
            accessGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(accessLabel, 0);
            Grid.SetColumn(state.AccessComboBox, 1);
            accessGrid.Children.Add(accessLabel);
            accessGrid.Children.Add(state.AccessComboBox);
            panel.Children.Add(accessGrid);

            // Added last, so an error message appears under the access row.
            panel.Children.Add(state.IntervalErrorText);

            Border detailCard = new Border
            {
                Style = (Style)FindResource("OpDlgHeaderCardStyle"),
                Padding = new Thickness(14.0),
                Child = panel
            };
            Grid.SetRow(detailCard, 2);
            contentGrid.Children.Add(detailCard);

            // IsDefault lets Enter trigger this button, but in WPF it does not set DialogResult or
            // close the window itself, so a true result depends on the Click handler wired below.
            Button okButton = new Button
            {
                Content = "OK",
                Width = 90.0,
                IsDefault = true,
                Margin = new Thickness(0, 0, 8.0, 0),
                Style = (Style)FindResource("OpDlgPrimaryButtonStyle")
            };

            // IsCancel lets Escape trigger this button, and in a window shown with ShowDialog, WPF
            // then sets DialogResult to false and closes it.
            Button cancelButton = new Button
            {
                Content = GetLocalizedText("Cancel", "Cancel"),
                Width = 90.0,
                IsCancel = true,
                Style = (Style)FindResource("OpDlgGhostButtonStyle")
            };

            StackPanel buttonsPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            buttonsPanel.Children.Add(okButton);
            buttonsPanel.Children.Add(cancelButton);

            Border buttonsCard = new Border
            {
                Style = (Style)FindResource("OpDlgHeaderCardStyle"),
                Padding = new Thickness(10.0, 8.0, 10.0, 8.0),
                Child = buttonsPanel
            };

            Grid.SetRow(buttonsCard, 4);
            contentGrid.Children.Add(buttonsCard);

            // With this window as Owner, CenterOwner centres the dialog over it; the width is
            // fixed at 420 while the height follows the content.
            state.Owner = new Window
            {
                Owner = this,
                Title = GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRule", "Set Publish Rule"),
                Width = 420.0,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = (Brush)FindResource("OpDlgWindowBrush"),
                Foreground = (Brush)FindResource("OpDlgTextBrush"),
                Content = contentGrid
            };

            // Handlers are attached only after the window exists, since the state keeps it as
            // Owner.
            okButton.Click += state.OnSaveClicked;
            cancelButton.Click += state.OnCancelClicked;
            // Runs the state's handler once the dialog has been laid out and shown.
            state.Owner.Loaded += state.OnIntervalBoxGotFocus;

            // ShowDialog returns a nullable bool, so both false and null, such as from closing
            // through the title bar, count as cancelled.
            if (state.Owner.ShowDialog() != true)
            {
                return false;
            }

            // Reads the values the state holds after the dialog closes, replacing the starting
            // values assigned earlier.
            publishOnChange = state.IsRuleEnabled;
            intervalMs = state.IntervalMs;
            access = state.Access3;
            return true;
        }
    }
}
