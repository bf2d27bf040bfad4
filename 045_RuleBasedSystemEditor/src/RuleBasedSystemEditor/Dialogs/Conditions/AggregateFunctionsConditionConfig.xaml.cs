using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using WPFHelpers.Controls;

namespace RuleBasedSystemEditor.Dialogs.Conditions
{
    /// <summary>
    /// Interaktionslogik für AggregateFunctionsConditionConfig.xaml
    /// </summary>
    public partial class AggregateFunctionsConditionConfig : Window
    {
        #region Member

        private RBSDocument _rbsDocument;

        private List<string> _dataConnections;

        private ObservableCollection<Properties.AggregateFunction> _aggregateFunctions = new ObservableCollection<Properties.AggregateFunction>();

        public Properties.AggregateFunction SelectedAggregateFunction;

        private bool _isTextChangedEventFired = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rsDoc"></param>
        /// <param name="aggregateFunctionId"></param>
        public AggregateFunctionsConditionConfig(RBSDocument rsDoc, Guid aggregateFunctionId)
        {
            // Initialize component content
            InitializeComponent();

            // Selected aggregate function
            Properties.AggregateFunction selectedAggregateFunction = null;
            // Without a document or a rule set config, the list stays empty and ApplyChanges does
            // nothing, so edits are never saved.
            if (rsDoc != null)
            {
                if (rsDoc.RuleSetsConfig != null)
                {
                    // Store document
                    _rbsDocument = rsDoc;

                    // Create aggregate functions list        
                    foreach (var item in rsDoc.RuleSetsConfig.AggregateFunctions)
                    {
                        // Add item
                        _aggregateFunctions.Add(item);

                        // Get selected item
                        if (aggregateFunctionId != Guid.Empty)
                        {
                            // If aggregateFunctionId is empty or not found, nothing is selected
                            // and the edit group stays hidden until New or a selection.
                            if (item.Id == aggregateFunctionId)
                            {
                                selectedAggregateFunction = item;
                            }
                        }
                    }
                }
            }

            // Create data connection to aggregate function connection
            _dataConnections = new List<string>();
            // The keys are copied once, so a connection added while the dialog is open does not
            // appear. An index in this list is what the combo box and IsDirty compare.
            foreach (var item in ProjectSettingsHandler.DataBaseConnections)
            {
                _dataConnections.Add(item.Key);
            }

            // Set data connection listbox items source
            cbConnectionItem.ItemsSource = _dataConnections;

            // Set aggregate functions listbox items source
            lbAggregatesFunctions.ItemsSource = _aggregateFunctions;

            // Select aggregate function
            if (selectedAggregateFunction != null)
            {
                // Setting this raises SelectionChanged, which calls UpdateView to fill and show
                // the edit fields.
                lbAggregatesFunctions.SelectedItem = selectedAggregateFunction;
            }
            else
            {
                gbAggregateFunction.Visibility = Visibility.Collapsed;
            }

            // Register QueryEditorControl RtfTextChanged event
            tbQuery.ACBox.RegisterTextBoxChanged(new AutoCompleteBox.TextBoxChangedDelegate(tbQuery_TextChanged));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// TextChanged Event Handler
        /// </summary>
        private void tbQuery_TextChanged()
        {
            // This runs on every text change, because the text box may be recreated or reset by
            // the control. Reapplying the size and multiline settings each time keeps the query
            // box usable.
            tbQuery.HasRbsFacts = _rbsDocument == null ? false : _rbsDocument.IsAdvancedRuleSet;

            if (tbQuery.ACBox != null && tbQuery.ACBox.TextBox != null)
            {
                // Set text box properties
                tbQuery.ACBox.TextBox.Height = tbQuery.Height;
                tbQuery.ACBox.TextBox.VerticalContentAlignment = VerticalAlignment.Top;
                tbQuery.ACBox.TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                tbQuery.ACBox.TextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                tbQuery.ACBox.TextBox.AcceptsReturn = true;
            }
        }

        /// <summary>
        /// Event handler: Will be fired after listbox selected item changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbAggregatesFunctions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex while restoring the previous item raises SelectionChanged
            // again. This flag makes that nested call return at once, so the prompt is not shown
            // twice. Every exit path below must reset the flag, or later selections are ignored.
            if (_isTextChangedEventFired)
            {
                return;
            }

            _isTextChangedEventFired = true;

            Properties.AggregateFunction newAggregateFunction = null;
            Properties.AggregateFunction oldAggregateFunction = null;

            if (e.AddedItems.Count > 0)
            {
                newAggregateFunction = e.AddedItems[0] as Properties.AggregateFunction;
            }

            if (e.RemovedItems.Count > 0)
            {
                oldAggregateFunction = e.RemovedItems[0] as Properties.AggregateFunction;
            }

            // Clearing the selection (for example from New or Delete) adds no item, so the fields
            // are left as they are and are not reloaded.
            if (newAggregateFunction != null)
            {

                // Edits are compared against the item being left, not the new one. When nothing
                // was selected before (oldAggregateFunction is null), IsDirty returns false and no
                // prompt appears.
                if (IsDirty(oldAggregateFunction))
                {
                    var result = MessageBox.Show(StringTable.Rbs_AggregateFunction_LoseChanges, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No)
                    {
                        // Restore selected item
                        lbAggregatesFunctions.SelectedIndex = _aggregateFunctions.IndexOf(oldAggregateFunction);
                        e.Handled = true;
                        _isTextChangedEventFired = false;
                        return;
                    }
                }

                // Update view with new aggregate function
                UpdateView(newAggregateFunction);
            }

            _isTextChangedEventFired = false;
        }

        /// <summary>
        /// Update view
        /// </summary>
        /// <param name="a"></param>
        private void UpdateView(Properties.AggregateFunction a)
        {
            if (a != null)
            {
                // Show group box
                gbAggregateFunction.Visibility = Visibility.Visible;

                bool valuesSet = false;

                // Connection item
                if (!string.IsNullOrEmpty(a.ConnectionItem))
                {
                    // A connection name that is not in the project settings is shown as no
                    // selection. SetProperties then stores "" for it on the next apply.
                    var index = _dataConnections.IndexOf(a.ConnectionItem);
                    if (index >= 0)
                    {
                        cbConnectionItem.SelectedIndex = index;
                        valuesSet = true;
                    }
                }

                if (!valuesSet)
                {
                    cbConnectionItem.SelectedIndex = -1;
                }

                // Description
                tbDescription.Text = a.Description;

                // Query
                tbQuery.Text = a.Query;
            }
        }

        /// <summary>
        /// Set properties
        /// </summary>
        /// <param name="a">The Aggregatefunction</param>
        private void SetProperties(Properties.AggregateFunction a)
        {
            if (a != null)
            {
                // Descrirption
                a.Description = tbDescription.Text;

                // Connection item
                if ((cbConnectionItem.SelectedItem != null) && (cbConnectionItem.SelectedIndex >= 0))
                {
                    a.ConnectionItem = cbConnectionItem.SelectedItem.ToString();
                }
                else
                {
                    a.ConnectionItem = "";
                }

                // Query
                a.Query = tbQuery.Text;
            }
        }

        /// <summary>
        /// Check if aggregate function is dirty
        /// </summary>
        /// <param name="aggregateFunction">The aggregate function</param>
        /// <returns></returns>
        private bool IsDirty(Properties.AggregateFunction aggregateFunction)
        {
            if (aggregateFunction == null)
            {
                return false;
            }

            // Connection item index
            var connectionItemIndex = -1;
            if (!string.IsNullOrEmpty(aggregateFunction.ConnectionItem))
            {
                connectionItemIndex = _dataConnections.IndexOf(aggregateFunction.ConnectionItem);
            }

            // A null Description or Query on the item is compared with the text box value, which
            // may be an empty string, so such an item can count as dirty before it is edited.
            if ((tbDescription.Text != aggregateFunction.Description)
                || (cbConnectionItem.SelectedIndex != connectionItemIndex)
                || (tbQuery.Text != aggregateFunction.Query))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// New button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btNew_Click(object sender, RoutedEventArgs e)
        {
            // Clear selection
            lbAggregatesFunctions.SelectedIndex = -1;

            // Init textboxes
            tbDescription.Text = "";
            cbConnectionItem.SelectedIndex = -1;
            tbQuery.Text = "";

            // Show group box
            gbAggregateFunction.Visibility = Visibility.Visible;

            // Set focus
            tbDescription.Focus();
        }

        /// <summary>
        /// Apply button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            var selectedItem = lbAggregatesFunctions.SelectedItem as Properties.AggregateFunction;

            if (selectedItem != null)
            {
                // Set properties
                SetProperties(selectedItem);

                // Update af
                ApplyChanges(selectedItem, false);
            }
            else
            {
                var newItem = new Properties.AggregateFunction();

                // Set properties
                SetProperties(newItem);

                // Add and select new item
                _aggregateFunctions.Add(newItem);
                lbAggregatesFunctions.SelectedItem = newItem;

                // Add af
                ApplyChanges(newItem, false);
            }
        }

        /// <summary>
        /// Apply changes: add or remove the aggregate function and save the document
        /// </summary>
        /// <param name="a"></param>
        /// <param name="remove"></param>
        private void ApplyChanges(Properties.AggregateFunction a, bool remove)
        {
            if (a == null || _rbsDocument == null || _rbsDocument.RuleSetsConfig == null)
            {
                return;
            }

            // Get stored item
            var tmp = _rbsDocument.RuleSetsConfig.AggregateFunctions.FirstOrDefault(x => x.Id == a.Id);

            if (tmp != null)
            {
                if (remove)
                {
                    // Remove stored item
                    _rbsDocument.RuleSetsConfig.AggregateFunctions.Remove(tmp);
                }
            }
            else if (!remove)
            {
                // Add new item
                _rbsDocument.RuleSetsConfig.AggregateFunctions.Add(a);
            }

            // Save document
            _rbsDocument.Save();
        }

        /// <summary>
        /// Delete button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            // Get control
            Button b = sender as Button;

            if (b != null)
            {
                // Get item
                var tmp = b.DataContext as Properties.AggregateFunction;

                if (tmp != null)
                {
                    // Remove item
                    _aggregateFunctions.Remove(tmp);

                    // Apply changes
                    ApplyChanges(tmp, true);

                    // Reset view
                    gbAggregateFunction.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// OK button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            var selectedAggregateFunction = lbAggregatesFunctions.SelectedItem as Properties.AggregateFunction;
            if (selectedAggregateFunction != null)
            {
                // Apply chnages
                if (IsDirty(selectedAggregateFunction))
                {
                    // Set properties
                    SetProperties(selectedAggregateFunction);

                    // Apply chnages
                    ApplyChanges(selectedAggregateFunction, false);
                }

                SelectedAggregateFunction = selectedAggregateFunction;

                // Remove events
                tbQuery.ACBox.UnregisterTextBoxChanged(new AutoCompleteBox.TextBoxChangedDelegate(tbQuery_TextChanged));

                // Close window
                this.DialogResult = true;
            }
            else
            {
                // Close window
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Cancel button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Remove events
            tbQuery.ACBox.UnregisterTextBoxChanged(new AutoCompleteBox.TextBoxChangedDelegate(tbQuery_TextChanged));

            // Close window
            this.DialogResult = false;
        }

        #endregion
    }
}
