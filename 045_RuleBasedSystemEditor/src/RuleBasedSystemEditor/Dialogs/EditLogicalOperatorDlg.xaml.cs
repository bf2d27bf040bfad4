/*
 * Lets the user pick the logical operator "AND" or "OR". The caller passes the current operator,
 * shows the dialog and reads SelectedOperator once DialogResult is true.
 */
using System.Collections.Generic;
using System.Windows;

namespace RuleBasedSystemEditor.Dialogs
{
  /// <summary>
  /// Interaction logic for EditLogicalOperatorDlg.xaml
  /// </summary>
  public partial class EditLogicalOperatorDlg : Window
  {
    private List<string>  operators = new List<string> { "AND", "OR" };
    public  string        SelectedOperator;

    public EditLogicalOperatorDlg (string logicalOperator)
    {
      InitializeComponent();
      cbOperators.ItemsSource = operators;
      // Uppercasing lets "or" match "OR"; an unknown operator gives index -1 and no selection, and
      // null throws.
      cbOperators.SelectedIndex = operators.IndexOf(logicalOperator.ToUpper());
    }

    private void OnOK (object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      // Stays null if nothing is selected when OK is pressed.
      SelectedOperator = cbOperators.SelectedItem?.ToString();
    }

    private void OnCancel (object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
  }
}
