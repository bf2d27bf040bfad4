/*
 * A WPF dialog for editing a goal's settings. The constructor fills the connection list from the
 * project's database connections, loads the given goal's values and shows the three table names
 * built from the table prefix. After the dialog closes, the caller reads the edits back into a
 * goal with CopyGoal. The clear-history button asks for confirmation, then truncates those same
 * three tables on the selected connection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel;

namespace RuleBasedSystemEditor.Dialogs
{
    public partial class NewGoalDlg : Window
    {
        private string _tablePrefix;


        public NewGoalDlg(Properties.Goal goal, string tablePrefix)
        {
            _tablePrefix = "";
            InitializeComponent();
            // The prefix must be stored before LoadGoal runs, because LoadGoal builds the
            // displayed table names from it.
            _tablePrefix = tablePrefix;
            LoadGoal(goal);
        }


        private void LoadGoal(Properties.Goal source)
        {
            System.Collections.Generic.List<string> connectionNames;
            int index;
            connectionNames = new System.Collections.Generic.List<string>();
            // Only the connection names (the keys) are listed; the list stored with each
            // connection is ignored.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> connection in ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections)
            {
                connectionNames.Add(connection.Key);
            }
            cbConnectionItems.ItemsSource = connectionNames;
            if (source != null)
            {
                tbName.Text = source.Name;
                tbPurpose.Text = source.Purpose;
                ckSaveHistory.IsChecked = source.SaveHistory;
                ckContinueWhenReached.IsChecked = source.ContinueWhenReached;
                ckResetAssertions.IsChecked = source.ResetAssertions;
                ckNeverDelete.IsChecked = source.NeverDelete;
                tbDaysToKeep.Text = source.DaysToKeep.ToString();
                if (!string.IsNullOrEmpty(source.ConnectionItem))
                {
                    // The match is exact. If the stored connection is no longer in the project,
                    // nothing is selected, and a later CopyGoal will write an empty connection.
                    index = connectionNames.IndexOf(source.ConnectionItem);
                    if (index >= 0)
                    {
                        cbConnectionItems.SelectedIndex = index;
                    }
                }
            }
            // With a prefix of "Rbs_", this shows "Rbs_Goals", "Rbs_GoalHistory" and
            // "Rbs_GoalPath", one per line. These are the tables that btClearHistory_Click
            // empties.
            tbTables.Text = _tablePrefix + "Goals\n";
            tbTables.Text = tbTables.Text + _tablePrefix + "GoalHistory\n";
            tbTables.Text = tbTables.Text + _tablePrefix + "GoalPath";
        }

        public void CopyGoal(Properties.Goal goal)
        {
            int to = 0;
            if (goal == null)
            {
                return;
            }
            // The goal is flagged as selected only while its properties are overwritten, and the
            // flag is cleared at the end.
            goal.IsSelected = true;
            goal.Name = tbName.Text;
            goal.Purpose = tbPurpose.Text;
            goal.NeverDelete = (ckNeverDelete.IsChecked).Value;
            goal.SaveHistory = (ckSaveHistory.IsChecked).Value;
            goal.ContinueWhenReached = (ckContinueWhenReached.IsChecked).Value;
            goal.ResetAssertions = (ckResetAssertions.IsChecked).Value;
            // Text that is not a number, such as "abc", leaves the goal's existing DaysToKeep
            // unchanged.
            if (int.TryParse(tbDaysToKeep.Text, out to))
            {
                goal.DaysToKeep = to;
            }
            // With no selection, the connection is stored as an empty string.
            goal.ConnectionItem = cbConnectionItems.SelectedIndex >= 0 && cbConnectionItems.SelectedItem != null
                ? cbConnectionItems.SelectedItem.ToString() : "";
            goal.IsSelected = false;
        }


        private void btClearHistory_Click(object sender, RoutedEventArgs e)
        {
            Kernel.DataBaseHelper.DatabaseManager value;
            string text;
            // Without a selected connection, the click does nothing and shows no message.
            if (cbConnectionItems.SelectedIndex < 0)
            {
                return;
            }
            if (cbConnectionItems.SelectedItem == null || string.IsNullOrEmpty(cbConnectionItems.SelectedItem.ToString()))
            {
                return;
            }
            if (WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.Rbs_Goal_DeleteHistory_Question, ConfigSuite.Internationalization.StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                value = new Kernel.DataBaseHelper.DatabaseManager(cbConnectionItems.SelectedItem.ToString());
                // If the connection fails, no table is truncated and no message is shown.
                if (value.TryConnect(1))
                {
                    // All three tables are emptied, not only the history table, so the stored
                    // goals themselves are removed as well.
                    text = _tablePrefix + "Goals";
                    value.TruncateTable(text);
                    text = _tablePrefix + "GoalHistory";
                    value.TruncateTable(text);
                    text = _tablePrefix + "GoalPath";
                    value.TruncateTable(text);
                }
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and becomes the
            // return value of ShowDialog.
            base.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }
    }
}
