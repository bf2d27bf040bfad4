/*
 * Builds two modal prompts in code and handles the buttons that edit and test the remote-write
 * permission rules of the data exchange broker dialog. The password prompt and the save-changes
 * prompt each create a throwaway window owned by this dialog, block on ShowDialog, and turn the
 * way it closed into a return value. The rule handlers work on the shared writeAclRules collection
 * shown in dgWriteAcl, either adding a rule directly or through AddWriteAclRule with wildcard
 * connection or namespace values, and call UpdateHeaders after changing the list. The test handler
 * picks a connection name and a namespace path from the current selections and runs them through
 * DataExchangeAclEvaluator.EvaluateWrite, then reports the verdict in a message box.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel;
using Kernel.DataExchange;
using Ookii.Dialogs.Wpf;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : System.Windows.Window, System.IDisposable
    {
        /// <summary>
        /// Returns true with the entered password only when OK is clicked, and false with an empty
        /// string for Cancel, Escape or closing the window. The whole window is built in code and
        /// styled from the OpDlg resources, so FindResource throws if any of those keys is missing.
        /// </summary>
        private bool PromptConnectionPassword(out string a) {
            var passwordBox = new System.Windows.Controls.PasswordBox { MinWidth = 320, Margin = new System.Windows.Thickness(0), Style = (System.Windows.Style)FindResource("OpDlgPasswordBoxStyle") };
            var okButton = new System.Windows.Controls.Button { Content = GetLocalizedText("btnOK", "OK"), Width = 90, IsDefault = true, Margin = new System.Windows.Thickness(0, 0, 8, 0), Style = (System.Windows.Style)FindResource("OpDlgPrimaryButtonStyle") };
            var cancelButton = new System.Windows.Controls.Button { Content = GetLocalizedText("btnCancel", "Cancel"), Width = 90, IsCancel = true, Style = (System.Windows.Style)FindResource("OpDlgGhostButtonStyle") };
            var inputPanel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            inputPanel.Children.Add(okButton);
            inputPanel.Children.Add(cancelButton);
            var contentPanel = new System.Windows.Controls.StackPanel();
            contentPanel.Children.Add(new System.Windows.Controls.TextBlock { Text = GetLocalizedText("DataExchangeBroker_ConnectionPasswordPrompt", "Enter the connection password."), Margin = new System.Windows.Thickness(0, 0, 0, 8) });
            contentPanel.Children.Add(passwordBox);
            var inputHeader = new System.Windows.Controls.Border { Style = (System.Windows.Style)FindResource("OpDlgHeaderCardStyle"), Padding = new System.Windows.Thickness(14) };
            inputHeader.Child = contentPanel;
            var inputFooter = new System.Windows.Controls.Border { Style = (System.Windows.Style)FindResource("OpDlgHeaderCardStyle"), Padding = new System.Windows.Thickness(10, 8, 10, 8) };
            inputFooter.Child = inputPanel;
            var inputRoot = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(8) };
            inputRoot.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = System.Windows.GridLength.Auto });
            // Row 1 is an empty 8-pixel gap between the header card in row 0 and the button footer
            // in row 2.
            inputRoot.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new System.Windows.GridLength(8) });
            inputRoot.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = System.Windows.GridLength.Auto });
            inputRoot.Children.Add(inputHeader);
            System.Windows.Controls.Grid.SetRow(inputHeader, 0);
            inputRoot.Children.Add(inputFooter);
            System.Windows.Controls.Grid.SetRow(inputFooter, 2);

            var inputDialog = new System.Windows.Window
            {
                Owner = this,
                Title = GetLocalizedText("DataExchangeBroker_ConnectionPasswordTitle", "Set Data Exchange Password"),
                Content = inputRoot,
                Width = 400,
                SizeToContent = System.Windows.SizeToContent.Height,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Background = (System.Windows.Media.Brush)FindResource("OpDlgWindowBrush"),
                Foreground = (System.Windows.Media.Brush)FindResource("OpDlgTextBrush")
            };
            // IsDefault only makes Enter trigger this button, so OK needs a handler to set
            // DialogResult. Cancel needs none because an IsCancel button closes a modal window
            // with DialogResult false.
            okButton.Click += (sender, args) =>
            {
                inputDialog.DialogResult = true;
                inputDialog.Close();
            };

            var result = inputDialog.ShowDialog();
            // ShowDialog returns a nullable bool. Both false and null count as a refusal, so only
            // an explicit OK reads the password.
            if (result != true) {
                a = "";
                return false;
            }

            // The null-coalesce keeps the out value non-null, matching the empty string returned
            // on cancel.
            a = passwordBox.Password ?? "";
            return true;
        }

        /// <summary>
        /// Asks what to do with unsaved connection changes and returns Save, Discard or Cancel.
        /// Closing the window from its title bar yields Cancel.
        /// </summary>
        private DataExchangeBrokerDlg.DialogAction PromptSaveConnections() {
            var addButton = new System.Windows.Controls.Button { Content = GetLocalizedText("DataExchangeBroker_SaveConnectionsButton", "Save"), Width = 90, IsDefault = true, Margin = new System.Windows.Thickness(0, 0, 8, 0) };
            var discardButton = new System.Windows.Controls.Button { Content = GetLocalizedText("DataExchangeBroker_DontSaveConnectionsButton", "Don't Save"), Width = 100, Margin = new System.Windows.Thickness(0, 0, 8, 0) };
            var cancelButton = new System.Windows.Controls.Button { Content = GetLocalizedText("DataExchangeBroker_Cancel", "Cancel"), Width = 90, IsCancel = true };
            var inputPanel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            inputPanel.Children.Add(addButton);
            inputPanel.Children.Add(discardButton);
            inputPanel.Children.Add(cancelButton);
            var contentPanel = new System.Windows.Controls.StackPanel { Margin = new System.Windows.Thickness(14) };
            contentPanel.Children.Add(new System.Windows.Controls.TextBlock { Text = GetLocalizedText("DataExchangeBroker_SaveConnectionsPromptMessage", "You have unsaved connection changes. Save them before closing the Broker dialog?"), TextWrapping = System.Windows.TextWrapping.Wrap, Margin = new System.Windows.Thickness(0, 0, 0, 12) });
            contentPanel.Children.Add(inputPanel);

            var inputDialog = new System.Windows.Window
            {
                Title = GetLocalizedText("DataExchangeBroker_SaveConnectionsPromptTitle", "Unsaved Data Exchange Connections"),
                Content = contentPanel,
                Width = 420,
                Height = 150,
                Owner = this,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };

            // Each button handler overwrites this captured local before closing. It starts as
            // Cancel so that any exit without a click maps to Cancel.
            var result = DataExchangeBrokerDlg.DialogAction.Cancel;
            addButton.Click += (sender, args) =>
            {
                result = DataExchangeBrokerDlg.DialogAction.Save;
                inputDialog.DialogResult = true;
                inputDialog.Close();
            };
            discardButton.Click += (sender, args) =>
            {
                result = DataExchangeBrokerDlg.DialogAction.Discard;
                inputDialog.DialogResult = true;
                inputDialog.Close();
            };
            cancelButton.Click += (sender, args) =>
            {
                result = DataExchangeBrokerDlg.DialogAction.Cancel;
                inputDialog.DialogResult = false;
                inputDialog.Close();
            };

            var shown = inputDialog.ShowDialog();

            // Save and Discard both set DialogResult true, so only they reach this return. Cancel
            // sets false, and the title-bar close leaves it false, so both fall through to Cancel.
            if (shown == true)
                return result;
            return DataExchangeBrokerDlg.DialogAction.Cancel;
        }

        private void OnAddWriteAclRuleClick(object a, System.Windows.RoutedEventArgs c)
        {
            ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule dataExchangeWriteAclRule;
            // A rule being edited in the grid is committed first. If that commit fails, nothing is
            // added, so the list never changes under a half-finished edit.
            if (!CommitWriteAclEdit())
                return;
            // The new rule starts enabled and allows writes for every connection and every
            // namespace, using "*" for both fields.
            dataExchangeWriteAclRule = new ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule { Enabled = true, ConnectionName = "*", NamespacePattern = "*", AllowWrite = true, Description = GetLocalizedText("DataExchangeBroker_WriteAclDescriptionAllowWrites", "Allow remote writes") };
            writeAclRules.Add(dataExchangeWriteAclRule);
            // Selecting the new row and scrolling it into view puts it in front of the user for
            // immediate editing.
            dgWriteAcl.SelectedItem = dataExchangeWriteAclRule;
            dgWriteAcl.ScrollIntoView(dataExchangeWriteAclRule);
            UpdateHeaders();
        }

        private void OnRemoveWriteAclRuleClick(object a, System.Windows.RoutedEventArgs c)
        {
            ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule dataExchangeWriteAclRule;
            // When nothing is selected, or the selected item is not a write rule, the handler does
            // nothing.
            dataExchangeWriteAclRule = dgWriteAcl.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeWriteAclRule;
            if (dataExchangeWriteAclRule == null)
                return;
            writeAclRules.Remove(dataExchangeWriteAclRule);
            UpdateHeaders();
        }

        private void OnAllowSelectedConnectionClick(object a, System.Windows.RoutedEventArgs c)
        {
            ConfigSuite.ProjectSettings.Classes.DataExchangeConnection dataExchangeConnection;
            string text;
            dataExchangeConnection = dgConnections.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
            // With no selected connection, or a blank name, the rule uses "*" for all connections.
            // Otherwise the name is trimmed, so " Line1 " becomes "Line1".
            text = dataExchangeConnection?.Name;
            AddWriteAclRule(string.IsNullOrWhiteSpace(text) ? "*" : text.Trim(), "*", true, GetLocalizedText("DataExchangeBroker_WriteAclDescriptionAllowSelectedConnection", "Allow selected connection"));
        }

        private void OnAllowNamespacePrefixClick(object a, System.Windows.RoutedEventArgs c)
        {
            string text;
            // The namespace pattern comes from BuildNamespacePattern and applies to every
            // connection through the "*" connection name.
            text = BuildNamespacePattern();
            AddWriteAclRule("*", text, true, GetLocalizedText("DataExchangeBroker_WriteAclDescriptionAllowNamespacePrefix", "Allow ISA-95 namespace prefix"));
        }

        private void OnDenyAllWritesClick(object a, System.Windows.RoutedEventArgs c)
        {
            // Adds an explicit deny rule with wildcards for both the connection and the namespace.
            AddWriteAclRule("*", "*", false, GetLocalizedText("DataExchangeBroker_WriteAclDescriptionDenyAll", "Deny all remote writes"));
        }

        private void OnAllowAllWritesForTestClick(object a, System.Windows.RoutedEventArgs c)
        {
            // Any answer other than Yes leaves the rules untouched. This guards the broad
            // allow-all rule added below.
            if (WPFHelpers.Dialogs.CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_WriteAclAllowAllWritesForTestConfirmMessage", "This creates a broad allow rule for all connections and all namespaces. Use it only for testing. Continue?"), GetLocalizedText("DataExchangeBroker_WriteAclAllowAllWritesForTestConfirmTitle", "Allow All Writes for Test"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return;
            AddWriteAclRule("*", "*", true, GetLocalizedText("DataExchangeBroker_WriteAclDescriptionAllowAllForTest", "Allow all remote writes for test"));
        }

        private void OnTestWriteAclClick(object a, System.Windows.RoutedEventArgs c)
        {
            string text;
            string obj;
            string text2;
            DataExchangeBrokerDlg.BrowseNode browseNode;
            // The connection name falls back to "*" when no connection is selected or the selected
            // one has a null name.
            text = (dgConnections.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection)?.Name ?? "*";
            // The namespace path is chosen in order: the full path of the selected browse node,
            // then the path of the first selected bulk plan item, then the built pattern. Each
            // step falls through when the one before yields null.
            browseNode = GetSelectedBrowseNode();
            if (browseNode != null)
                obj = browseNode.FullPath;
            else
                obj = null;
            if (obj == null)
                obj = BulkPlanItems.FirstOrDefault(DataExchangeBrokerDlg.DelegateCache.Instance.IsPlanItemSelected)?.NamespacePath ?? BuildNamespacePattern().TrimEnd('*').TrimEnd('/');
            text2 = obj;
            ServiceCommonTypes.DataExchange.DataExchangeAclEvaluationResult dataExchangeAclEvaluationResult;
            // The current rule list is converted to the service rule type and evaluated for this
            // one connection and path. The result carries the allow or deny verdict and an
            // explanatory message.
            dataExchangeAclEvaluationResult = ServiceCommonTypes.DataExchange.DataExchangeAclEvaluator.EvaluateWrite(ToServiceWriteAclRules(), text, text2);
            // The localized format joins the verdict word and the evaluator's message. A denial is
            // shown with a warning icon, and an allowed write with an information icon.
            WPFHelpers.Dialogs.CustomMessageBox.Show((System.Windows.Window)this, string.Format(CultureInfo.CurrentCulture, GetLocalizedText("DataExchangeBroker_WriteAclTestResultFormat", "{0}: {1}"), dataExchangeAclEvaluationResult.Allowed ? GetLocalizedText("DataExchangeBroker_WriteAclTestAllowed", "Allowed") : GetLocalizedText("DataExchangeBroker_WriteAclTestDenied", "Denied"), dataExchangeAclEvaluationResult.Message), GetLocalizedText("DataExchangeBroker_WriteAclTestTitle", "Data Exchange Write Permission Test"), System.Windows.MessageBoxButton.OK, dataExchangeAclEvaluationResult.Allowed ? System.Windows.MessageBoxImage.Information : System.Windows.MessageBoxImage.Warning);
        }
    }
}
